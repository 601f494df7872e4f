/*
 * Holds a named behavior template, which is a list of action names that can be flagged as a group,
 * and a list wrapper around such templates. ToFormatedString writes one template as a JSON-like
 * fragment, logs it and returns it.
 */
using System.Collections.Generic;

public class BehaviorsTemplate {
	public string name;
	public List<string> actions;
	public bool isActionsGroup;

	public BehaviorsTemplate() {
		name = string.Empty;
		actions = new List<string>();
		isActionsGroup = false;
	}

	public BehaviorsTemplate(string name) : this() {
		this.name = name;
	}

	public BehaviorsTemplate(BehaviorsTemplate other) {
		this.name = other.name;
		// The copy gets its own actions list, so adding or removing actions on it leaves the
		// source template unchanged.
		this.actions = new List<string>(other.actions);
		this.isActionsGroup = other.isActionsGroup;
	}

	public string ToFormatedString() {
		string actionsText = "\"";
		for (int i = 0; i < actions.Count; i++) {
			actionsText += actions[i];
			if (i < actions.Count - 1) {
				actionsText += "\",";
			}
			actionsText += "\"";
		}

		// Actions "a" and "b" become {"name": ["a","b"]}. The bracketed part appears only when the
		// template is a group with at least one action; otherwise the result is just {"name"}.
		string group = (isActionsGroup && actions.Count > 0) ? ": [" + actionsText + "]" : string.Empty;
		string formated = "{\"" + name + "\"" + group + "}";
		Debug.Log(formated);
		return formated;
	}
}

public class BehaviorsTemplateList {
	public List<BehaviorsTemplate> behaviors;

	public BehaviorsTemplateList() {
		behaviors = new List<BehaviorsTemplate>();
	}

	public BehaviorsTemplateList(List<BehaviorsTemplate> _behaviors) : this() {
		behaviors = _behaviors;
	}

	public void Add(BehaviorsTemplate behavior) {
		behaviors.Add(behavior);
	}
}
