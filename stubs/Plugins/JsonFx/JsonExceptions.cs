// Stand-in for JsonFx.Json's exceptions: malformed JSON or an unmappable value on read, a cycle on write.
using System;

namespace JsonFx.Json
{
	public class JsonSerializationException : InvalidOperationException
	{
		public JsonSerializationException(string message) : base(message)
		{
		}

		public JsonSerializationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class JsonDeserializationException : JsonSerializationException
	{
		public JsonDeserializationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
