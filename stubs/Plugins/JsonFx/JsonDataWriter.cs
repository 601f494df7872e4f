// Stand-in for JsonFx.Json's JsonDataWriter: serializes an object to a TextWriter with the given settings.
using System.IO;

namespace JsonFx.Json
{
	public class JsonDataWriter
	{
		private readonly JsonWriterSettings settings;

		public JsonDataWriter(JsonWriterSettings settings)
		{
			this.settings = settings;
		}

		public void Serialize(TextWriter output, object data)
		{
			new JsonWriter(output, settings).Write(data);
		}
	}
}
