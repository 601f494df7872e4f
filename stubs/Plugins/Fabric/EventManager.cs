// Stand-in for Fabric's EventManager: records every posted event (PostedEvents, for tests) and plays,
// stops or switches the live Fabric components named after the event; notifies completion callbacks.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
	public enum EventAction
	{
		PlaySound,
		StopSound,
		SetSwitch,
	}

	public enum EventNotificationType
	{
		COMPLETE,
		STOP,
	}

	public delegate void OnEventNotify(EventNotificationType type, string eventName, object info, GameObject gameObject);

	public class PostedEvent
	{
		public string eventName;
		public EventAction action;
		public object parameter;
		public GameObject gameObject;
	}

	public class EventManager
	{
		private static readonly EventManager instance = new EventManager();

		/// <summary>
		/// Every event posted since the engine was last reset, in order.
		/// </summary>
		public static readonly List<PostedEvent> PostedEvents = new List<PostedEvent>();

		private readonly Dictionary<string, string> switches = new Dictionary<string, string>();
		private readonly List<KeyValuePair<string, OnEventNotify>> notifications = new List<KeyValuePair<string, OnEventNotify>>();

		static EventManager()
		{
			EngineHost.OnReset += () =>
			{
				PostedEvents.Clear();
				instance.switches.Clear();
				instance.notifications.Clear();
			};
		}

		public static EventManager Instance
		{
			get { return instance; }
		}

		public static bool IsInitialised()
		{
			return true;
		}

		public bool PostEvent(string eventName)
		{
			return PostEvent(eventName, EventAction.PlaySound, null, null);
		}

		public bool PostEvent(string eventName, EventAction eventAction)
		{
			return PostEvent(eventName, eventAction, null, null);
		}

		public bool PostEvent(string eventName, EventAction eventAction, object parameter)
		{
			return PostEvent(eventName, eventAction, parameter, null);
		}

		public bool PostEvent(string eventName, EventAction eventAction, GameObject parentGameObject)
		{
			return PostEvent(eventName, eventAction, null, parentGameObject);
		}

		/// <summary>
		/// Registers a one-shot callback for the next completion or stop of the named event.
		/// </summary>
		public bool PostEventNotify(string eventName, GameObject parentGameObject, OnEventNotify notifyCallback)
		{
			notifications.Add(new KeyValuePair<string, OnEventNotify>(eventName, notifyCallback));
			return true;
		}

		/// <summary>
		/// Plays the components named eventName and those named by a string parameter; stops those,
		/// and those named by the event's switch; SetSwitch selects the component named by the
		/// parameter, moving playback over if the event plays. Returns false when no component answers.
		/// </summary>
		public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
		{
			PostedEvents.Add(new PostedEvent { eventName = eventName, action = eventAction, parameter = parameter, gameObject = parentGameObject });

			string current;
			switches.TryGetValue(eventName, out current);
			List<Component> events = Find(eventName);
			switch (eventAction)
			{
				case EventAction.SetSwitch:
					string next = parameter as string;
					switches[eventName] = next;
					if (events.Exists(c => c.IsPlaying()) && next != current)
					{
						Find(current).ForEach(c => c.Stop());
						Find(next).ForEach(c => c.Play());
					}
					return events.Count > 0;
				case EventAction.StopSound:
					events.AddRange(Find(current));
					events.AddRange(Find(parameter as string));
					events.ForEach(c => c.Stop());
					return events.Count > 0;
				default:
					events.AddRange(Find(parameter as string));
					events.ForEach(c => c.Play());
					return events.Count > 0;
			}
		}

		internal void Notify(EventNotificationType type, string eventName, GameObject gameObject)
		{
			for (int i = 0; i < notifications.Count; i++)
			{
				if (notifications[i].Key != eventName)
					continue;
				OnEventNotify callback = notifications[i].Value;
				notifications.RemoveAt(i);
				if (callback != null)
					callback(type, eventName, null, gameObject);
				return;
			}
		}

		private static List<Component> Find(string name)
		{
			var found = new List<Component>();
			if (string.IsNullOrEmpty(name))
				return found;
			foreach (Component component in Object.FindObjectsOfType<Component>())
			{
				if (component.gameObject.name == name)
					found.Add(component);
			}
			return found;
		}
	}
}
