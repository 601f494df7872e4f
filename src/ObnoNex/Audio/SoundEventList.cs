/*
 * Keeps a list of sound events stored as an asset, together with the scenes it belongs to, a
 * context name and a reference to another list of the same type.
 */
namespace ObnoNex.Audio
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[Serializable]
	public class SoundEventList : ScriptableObject
	{
		public List<SoundEvent> SoundEvents = new List<SoundEvent>();
		public List<SceneLifeSpan> lifeSpan;
		public string contextName;
		public SoundEventList pointerToList;


		[Serializable]
		public class SceneLifeSpan
		{
			public enum Scene
			{				
				Splash = 0,
				Main = 1,
				DroidBay = 2,
				Game = 3,
				Jakku = 50,
				Takodana = 51
			}

			public Scene scene;

			/// <summary>
			/// Maps each scene to a fixed label; for example, Scene.Game gives "3_Game". Any other
			/// value, such as an integer 7 cast to Scene, logs an error and returns an empty
			/// string.
			/// </summary>
			public override string ToString ()
			{
				switch (scene)
				{
					case Scene.Splash:
						return "0_Splash";
					case Scene.Main:
						return "1_Main";
					case Scene.DroidBay:
						return "2_DroidBay";
					case Scene.Game:
						return "3_Game";
					case Scene.Jakku:
						return "Jakku";
					case Scene.Takodana:
						return "Takodana";
					default:
						Debug.LogError("[SoundEventList] SCENE NOT DEFINED " + scene.ToString());
						return string.Empty;
				}
			}
		}
	}
}
