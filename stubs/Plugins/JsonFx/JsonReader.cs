// Stand-in for JsonFx.Json's JsonReader: Newtonsoft.Json tokenizes, the untyped tree takes JsonFx's shapes
// (objects as Dictionary<string, object>, whole numbers as int/long, others as double, arrays typed by their items).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		public static object Deserialize(string value)
		{
			return ReadUntyped(value);
		}

		public static T Deserialize<T>(string value)
		{
			object untyped = ReadUntyped(value);
			if (untyped == null)
				return default(T);
			return (T)JsonTypeCoercion.Coerce(typeof(T), untyped);
		}

		private static object ReadUntyped(string value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			using (var reader = new JsonTextReader(new StringReader(value)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				reader.MaxDepth = null;
				try
				{
					if (!NextToken(reader))
						return null;
					return ReadValue(reader);
				}
				catch (JsonException e)
				{
					throw new JsonDeserializationException(e.Message, e);
				}
			}
		}

		// Moves to the next token that is not a comment; false at the end of the input.
		private static bool NextToken(JsonTextReader reader)
		{
			while (reader.Read())
			{
				if (reader.TokenType != JsonToken.Comment)
					return true;
			}
			return false;
		}

		private static object ReadValue(JsonTextReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					return ReadObject(reader);
				case JsonToken.StartArray:
					return ReadArray(reader);
				case JsonToken.Integer:
					return Whole(reader.Value);
				case JsonToken.Float:
					return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
				case JsonToken.String:
				case JsonToken.Boolean:
					return reader.Value;
				case JsonToken.Null:
				case JsonToken.Undefined:
					return null;
				default:
					throw new JsonDeserializationException("Unexpected token " + reader.TokenType + " at " + reader.Path, null);
			}
		}

		// Whole numbers: int when they fit, then long, then decimal, then double.
		private static object Whole(object value)
		{
			if (value is long l)
			{
				if (l >= int.MinValue && l <= int.MaxValue)
					return (int)l;
				return l;
			}
			if (value is BigInteger big)
			{
				if (big >= new BigInteger(decimal.MinValue) && big <= new BigInteger(decimal.MaxValue))
					return (decimal)big;
				return (double)big;
			}
			return value;
		}

		private static Dictionary<string, object> ReadObject(JsonTextReader reader)
		{
			var result = new Dictionary<string, object>();
			while (NextToken(reader))
			{
				if (reader.TokenType == JsonToken.EndObject)
					return result;
				string key = (string)reader.Value;
				if (!NextToken(reader))
					break;
				result[key] = ReadValue(reader);
			}
			throw new JsonDeserializationException("Unterminated object", null);
		}

		// An array comes back typed by the most specific type its items share (int[], string[],
		// Dictionary<string, object>[], Dictionary<string, object>[][] ...); otherwise object[].
		private static Array ReadArray(JsonTextReader reader)
		{
			var items = new List<object>();
			Type itemType = null;
			bool sawNull = false;
			bool mixed = false;
			while (NextToken(reader))
			{
				if (reader.TokenType == JsonToken.EndArray)
				{
					if (mixed || itemType == null || (sawNull && itemType.IsValueType))
						itemType = typeof(object);
					Array array = Array.CreateInstance(itemType, items.Count);
					for (int i = 0; i < items.Count; i++)
						array.SetValue(items[i], i);
					return array;
				}
				object item = ReadValue(reader);
				items.Add(item);
				if (item == null)
				{
					sawNull = true;
					continue;
				}
				Type type = item.GetType();
				if (itemType == null)
					itemType = type;
				else if (itemType != type)
				{
					if (type.IsAssignableFrom(itemType))
						itemType = type;
					else if (!itemType.IsAssignableFrom(type))
						mixed = true;
				}
			}
			throw new JsonDeserializationException("Unterminated array", null);
		}
	}
}
