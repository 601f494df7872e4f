// Stand-in for JsonFx.Json's JsonWriterSettings: the output options the scripts set (PrettyPrint).
namespace JsonFx.Json
{
	public class JsonWriterSettings
	{
		public bool PrettyPrint { get; set; }

		// Nesting deeper than this is taken for a cycle in the object graph.
		internal int MaxDepth = 25;
	}
}
