/*
 * Wraps a list of character templates and runs SerializeContent or DeserializeContent on each one.
 * A whole list can thus be made ready for JSON output, or rebuilt after it is read.
 */
using System.Collections.Generic;

public class CharacterTemplateList
{
	public List<CharacterTemplate> templates;

	public CharacterTemplateList() {
		templates = new List<CharacterTemplate>();
	}

	public CharacterTemplateList(List<CharacterTemplate> _behaviors) : this() {
		templates = _behaviors;
	}

	public void Add(CharacterTemplate behavior)	{
		templates.Add(behavior);
	}

	public void SerializeList() {
		foreach(CharacterTemplate template in templates) {
			template.SerializeContent();
		}
	}

	public void DeserializeList() {
		foreach(CharacterTemplate template in templates) {
			template.DeserializeContent();
		}
	}
}
