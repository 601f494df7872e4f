/*
 * Keeps a character's name, model, position and template name together with its actions, which are
 * held in two forms. One form is live action objects, which JSON ignores. The other is a list of
 * one-entry dictionaries that map an action's outer class name to its serialized payload.
 * SerializeContent rebuilds the dictionary form from the live objects before saving.
 * DeserializeContent and GetCopyActions use reflection to rebuild live objects from that form
 * after loading.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class CharacterTemplate
{
	public string name;
	public string model;
	public int position;
	public string templateName;
	public List<Dictionary<string, object>> actionsSerialized;
	[JsonIgnore]
	public List<AbstractAction.AbstractActionData>	actions;
	
	public CharacterTemplate() {
		name = string.Empty;
		model = string.Empty;
		templateName = string.Empty;
		position = 0;
		actions = new List<AbstractAction.AbstractActionData>();
		actionsSerialized = new List<Dictionary<string, object>>();
	}

	public CharacterTemplate(string name, string modelName, string templateName) : this() {
		this.name = name;
		this.model = modelName;
		this.templateName = templateName;
	}

	public CharacterTemplate(CharacterTemplate original) : this(original.name, original.model, original.templateName)
	{
		// New action objects are built from the original's serialized dictionaries, so the copy
		// shares no action with the original. Changes the original made after its last
		// SerializeContent are not carried over.
		actions =  original.GetCopyActions();
	}

	public void SerializeContent()
	{
		actionsSerialized.Clear();
		foreach(AbstractAction.AbstractActionData data in actions){
			string dataType = data.GetType().ToString();
			// The data classes are nested, so their type names look like "Foo+FooData", and the
			// key stored is "Foo". Loading rebuilds "Foo+FooData" from that key.
			string name = dataType.Split('+')[0];

			Dictionary<string, object> action = new Dictionary<string, object>();
			action.Add(name, data.Serialize());

			actionsSerialized.Add(action);
		}
	}

	public void DeserializeContent()
	{
		// Entries are appended to the current actions list without clearing it first, so running
		// this twice on the same template adds each action twice.
		foreach(Dictionary<string, object> actionData in actionsSerialized)
		{
			foreach(KeyValuePair<string, object> action in actionData)
			{
				string className = action.Key;
				Type classType = Type.GetType(className+"+"+ className +"Data");
				AbstractAction.AbstractActionData data = null;
				try{
					// Type.GetType returns null when no class matches the key, and CreateInstance
					// then throws. That action is logged and skipped, and the rest still load.
					data = (AbstractAction.AbstractActionData)Activator.CreateInstance(classType);
				}catch (Exception e){
					Debug.LogError("The class named '"+className + "' not found on proyect - " + e.Message);
				}

				if(data!=null) {
					data.Deserialize(action.Value);
					data.InitFlags();
					actions.Add(data);
				}
			}
		}
	}

	public List<AbstractAction.AbstractActionData> GetCopyActions()
	{
		List<AbstractAction.AbstractActionData> newActions = new List<AbstractAction.AbstractActionData>();

		foreach(Dictionary<string, object> actionData in actionsSerialized)
		{
			foreach(KeyValuePair<string, object> action in actionData)
			{
				string className = action.Key;
				Type classType = Type.GetType(className+"+"+ className +"Data");
				try{								
					AbstractAction.AbstractActionData data = (AbstractAction.AbstractActionData)Activator.CreateInstance(classType);
					data.Deserialize(action.Value);
					data.InitFlags();
					newActions.Add(data);
				}catch{
					Debug.LogError("The class named '"+classType + "' not found on proyect");
				}
			}
		}

		return newActions;
	}

	public void ResetList()
	{
		// Both lists are replaced with new instances rather than cleared, so lists already handed
		// out by earlier calls keep their contents.
		actions = new List<AbstractAction.AbstractActionData>();
		actionsSerialized = new List<Dictionary<string, object>>();
	}

	public void SetActions(List<AbstractAction.AbstractActionData> _actions)
	{
		ResetList();
		// The caller's list itself is stored. The serialized form stays empty until
		// SerializeContent runs.
		actions = _actions;
	}
}
