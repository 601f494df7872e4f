// Stand-in for JsonFx.Json's JsonWriter: writes public fields and read/write properties (not [JsonIgnore]),
// nulls included, enums by name, dates as ISO-8601 UTC strings, dictionaries as objects, lists as arrays.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace JsonFx.Json
{
	public class JsonWriter : IDisposable
	{
		private readonly TextWriter output;
		private readonly JsonWriterSettings settings;
		private int depth;

		public JsonWriter(string outputFileName, JsonWriterSettings settings)
			: this(new StreamWriter(outputFileName, false, new UTF8Encoding(false)), settings)
		{
		}

		/// <summary>
		/// Internal here, while JsonFx offers writing to a TextWriter through a public constructor.
		/// </summary>
		internal JsonWriter(TextWriter output, JsonWriterSettings settings)
		{
			this.output = output;
			this.settings = settings ?? new JsonWriterSettings();
		}

		public static string Serialize(object value)
		{
			var text = new StringWriter(CultureInfo.InvariantCulture);
			new JsonWriter(text, null).Write(value);
			return text.ToString();
		}

		public void Write(object value)
		{
			WriteValue(value);
			output.Flush();
		}

		public void Dispose()
		{
			output.Dispose();
		}

		private void WriteValue(object value)
		{
			if (value == null || value is DBNull)
			{
				output.Write("null");
				return;
			}
			switch (value)
			{
				case string s: WriteString(s); return;
				case bool b: output.Write(b ? "true" : "false"); return;
				case char c: WriteString(c.ToString()); return;
				case Enum e: WriteString(e.ToString()); return;
				case float f: WriteFloat(f, f.ToString("R", CultureInfo.InvariantCulture)); return;
				case double d: WriteFloat(d, d.ToString("R", CultureInfo.InvariantCulture)); return;
				case DateTime date: WriteString(date.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'", CultureInfo.InvariantCulture)); return;
				case TimeSpan span: output.Write(span.Ticks.ToString(CultureInfo.InvariantCulture)); return;
				case Guid guid: WriteString(guid.ToString("D")); return;
				case Uri uri: WriteString(uri.OriginalString); return;
				case Version version: WriteString(version.ToString()); return;
			}
			if (value.GetType().IsPrimitive || value is decimal)
			{
				output.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
				return;
			}
			if (++depth > settings.MaxDepth)
				throw new JsonSerializationException("The maximum depth of " + settings.MaxDepth + " was exceeded. Check for cycles in the object graph.");
			try
			{
				if (value is IDictionary dict)
					WriteDictionary(dict);
				else if (value is IEnumerable list)
					WriteArray(list);
				else
					WriteObject(value);
			}
			finally
			{
				depth--;
			}
		}

		private void WriteFloat(double number, string text)
		{
			output.Write(double.IsNaN(number) || double.IsInfinity(number) ? "null" : text);
		}

		private void WriteDictionary(IDictionary dict)
		{
			output.Write('{');
			bool first = true;
			foreach (DictionaryEntry entry in dict)
			{
				WriteMemberStart(ref first, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				WriteValue(entry.Value);
			}
			WriteClose('}', first);
		}

		private void WriteObject(object value)
		{
			output.Write('{');
			bool first = true;
			foreach (MemberInfo member in JsonTypeCoercion.SerializableMembers(value.GetType()))
			{
				object memberValue = member is FieldInfo field ? field.GetValue(value) : ((PropertyInfo)member).GetValue(value);
				WriteMemberStart(ref first, member.Name);
				WriteValue(memberValue);
			}
			WriteClose('}', first);
		}

		private void WriteArray(IEnumerable list)
		{
			output.Write('[');
			bool first = true;
			foreach (object item in list)
			{
				if (!first)
					output.Write(',');
				first = false;
				WriteLine();
				WriteValue(item);
			}
			WriteClose(']', first);
		}

		private void WriteMemberStart(ref bool first, string name)
		{
			if (!first)
				output.Write(',');
			first = false;
			WriteLine();
			WriteString(name);
			output.Write(settings.PrettyPrint ? " : " : ":");
		}

		private void WriteClose(char close, bool empty)
		{
			depth--;
			if (!empty)
				WriteLine();
			depth++;
			output.Write(close);
		}

		private void WriteLine()
		{
			if (!settings.PrettyPrint)
				return;
			output.Write(Environment.NewLine);
			for (int i = 0; i < depth; i++)
				output.Write('\t');
		}

		private void WriteString(string value)
		{
			output.Write('"');
			foreach (char c in value)
			{
				switch (c)
				{
					case '"': output.Write("\\\""); break;
					case '\\': output.Write("\\\\"); break;
					case '\b': output.Write("\\b"); break;
					case '\f': output.Write("\\f"); break;
					case '\n': output.Write("\\n"); break;
					case '\r': output.Write("\\r"); break;
					case '\t': output.Write("\\t"); break;
					default:
						if (c < ' ' || c > '~')
							output.Write("\\u" + ((int)c).ToString("X4", CultureInfo.InvariantCulture));
						else
							output.Write(c);
						break;
				}
			}
			output.Write('"');
		}
	}
}
