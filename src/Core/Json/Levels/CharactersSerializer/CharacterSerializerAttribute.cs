using UnityEngine;

namespace Core.Json.Levels.CharactersSerializer
{
	/// <summary>
	/// Marks a string field that names a character serializer class (an actionType).
	/// </summary>
	public class CharacterSerializerAttribute : PropertyAttribute
	{
	}
}
