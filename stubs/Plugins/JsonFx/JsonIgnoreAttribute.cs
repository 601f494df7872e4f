// Stand-in for JsonFx.Json's JsonIgnoreAttribute: the member is neither written nor read.
using System;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class JsonIgnoreAttribute : Attribute
	{
	}
}
