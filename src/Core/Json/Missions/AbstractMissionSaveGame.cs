using System;
using System.Collections.Generic;

using ObnoNex.Utils;

namespace Core.Json.Missions
{
	/// <summary>
	/// Mission information to be save in saveGame
	/// </summary>
	[Serializable]
	public abstract class AbstractMissionSaveGame
	{
		/// <summary>
		/// Class of the instance
		/// </summary>
		public string assembly;
		/// <summary>
		/// Id of the mission associated with this savegame
		/// </summary>
		public string id;
		/// <summary>
		/// Shows if the promotion board had been shown to indicates the new missions for the character
		/// </summary>
		public bool appearedInMissionsPopup;
		/// <summary>
		/// saved previous percentage
		/// </summary>
		public float previousPercentage;
		/// <summary>
		/// Shows if the activation of the mission had been processed
		/// </summary>
		public bool processedActivation;
		/// <summary>
		/// Shows if the completion of the mission had been processed
		/// </summary>
		public bool processedCompletion;
		/// <summary>
		/// Shows if the mission reward has been collected by the user
		/// </summary>
		public bool isCollected;

		//---------- Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="AbstractMissionSaveGame"/> class
		/// </summary>
		public AbstractMissionSaveGame()
		{
			// The concrete type's assembly-qualified name is stored so CreateInstance can rebuild
			// the right subclass from saved data.
			assembly = GetType().AssemblyQualifiedName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AbstractMissionSaveGame"/> class
		/// </summary>
		/// <param name="id">identifier associated with the mission</param>
		public AbstractMissionSaveGame(string id) : this()
		{
			this.id = id;
		}

		//---------- Methods

		/// <summary>
		/// Deserialize the object from the specified dictionary
		/// </summary>
		/// <param name="missionDict">Mission dictionary</param>
		public virtual void Deserialize(Dictionary<string, object> missionDict)
		{
			assembly = missionDict.TryGetValue<string>("assembly", string.Empty);
			id = missionDict.TryGetValue<string>("id", string.Empty);
			appearedInMissionsPopup = missionDict.TryGetValue<bool>("appearedInMissionsPopup", false);
			// Missing keys fall back to false or 0, so an entry missing from older saves reads as
			// untouched progress.
			previousPercentage = missionDict.TryGetValue<float>("previousPercentage", 0);
			processedActivation = missionDict.TryGetValue<bool>("processedActivation", false);
			processedCompletion = missionDict.TryGetValue<bool>("processedCompletion", false);
			isCollected = missionDict.TryGetValue<bool>("isCollected", false);
		}

		/// <summary>
		/// Create an instance based on the property assembly
		/// </summary>
		/// <param name="missionDict">Mission dictionary</param>
		/// <returns>
		/// The instance.
		/// </returns>
		public static AbstractMissionSaveGame CreateInstance(Dictionary<string, object> missionDict)
		{
			if (missionDict.ContainsKey("assembly"))
			{
				var instanceName = missionDict.TryGetValue<string>("assembly", string.Empty);
				Type t = Type.GetType(instanceName);
				// The type needs a public parameterless constructor. Type.GetType returns null for
				// an unknown name, and Activator then throws, so a renamed subclass breaks loading
				// of older saves.
				AbstractMissionSaveGame mission = (AbstractMissionSaveGame) Activator.CreateInstance(t);
				mission.Deserialize(missionDict);
				return mission;
			}
			// Entries without an "assembly" key give null, and callers must handle that.
			return null;
		}
	}
}
