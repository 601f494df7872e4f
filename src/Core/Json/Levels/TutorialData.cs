/*
 * Tutorial entries that name a prefab and a chapter, with level and map subclasses that add
 * difficulty or level. The base class builds editor paths from Application.dataPath plus the
 * chapter folder. It can list the prefab names found in the bundle folder and then in the in-build
 * Resources folder.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using Core.Json.Levels;
using System.IO;

namespace Core.Json.Levels
{
	[Serializable]
	public abstract class TutorialDataAbstract : ICloneable
	{
		public static string TUTORIALS_BUNDLE_PATH = "/Data/Assets Bundles Data/Tutorials/";
		public static string TUTORIALS_IN_BUILD_PATH = "/Data/InBuild/Tutorials/";

		public string prefab;
		public string groupId;
		public string chapter;

		
		/// <summary>
		/// GetCurrentPrefabTutorialIndex searches this array and returns 0 while it is null.
		/// </summary>
		string[] tutorialPrefabNames;
		int tutorialPrefabPopUpIndex = -1;
		string lastSavedGroupId;
		
		public TutorialDataAbstract () {}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		private string[] GetTutorialPrefabNames()
		{
			if (string.IsNullOrEmpty (this.chapter)) 
			{
				return null;
			}

			List<string> tutorialsNamesData = new List<string>();
			// Index 0 is an empty entry, so a missing or unmatched prefab corresponds to index 0,
			// the value GetCurrentPrefabTutorialIndex falls back to.
			tutorialsNamesData.Add(string.Empty);

			string path = GetTutorialsPath(true);
			if(Directory.Exists(path))
			{
				DirectoryInfo folder = new DirectoryInfo(path);
				
				FileInfo[] files = folder.GetFiles("*.prefab");
				
				for (int i = 0; i < files.Length; ++i) 
				{
					tutorialsNamesData.Add(files[i].Name.Replace(".prefab", string.Empty));
				}
			}

			// Names from the in-build folder are appended after the bundle names, and names found
			// in both folders are kept twice.
			path = GetTutorialsPath(false);
			if(Directory.Exists(path))
			{
				DirectoryInfo folder = new DirectoryInfo(path);
				
				FileInfo[] files = folder.GetFiles("*.prefab");
				
				for (int i = 0; i < files.Length; ++i) 
				{
					tutorialsNamesData.Add(files[i].Name.Replace(".prefab", string.Empty));
				}
			}
			
			return tutorialsNamesData.ToArray();
		}
		
		private int GetCurrentPrefabTutorialIndex()
		{
			if(tutorialPrefabNames == null)
			{
				return 0;
			}
			for(int i = 0; i < tutorialPrefabNames.Length; i++)
			{
				if(tutorialPrefabNames[i] == this.prefab)
				{
					return i;
				}
			}
			
			return 0;
		}

		protected string GetTutorialsPath(bool isBundle)
		{
			if (string.IsNullOrEmpty (this.chapter)) 
			{
				return null;
			}

			if (isBundle) 
			{
				// Example: chapter "C1" gives dataPath + /Data/Assets Bundles Data/Tutorials/C1,
				// while the in-build path ends in /C1/Resources under the InBuild tree.
				return UnityEngine.Application.dataPath + TUTORIALS_BUNDLE_PATH + this.chapter;
			}

			return UnityEngine.Application.dataPath + TUTORIALS_IN_BUILD_PATH + this.chapter + "/Resources";
		}

		protected string GetTutorialsAssetPath()
		{
			if (string.IsNullOrEmpty(this.chapter) || string.IsNullOrEmpty(this.prefab)) 
			{
				return null;
			}

			// Project-relative asset path under Assets, null unless both chapter and prefab are
			// set.
			return "Assets" + TUTORIALS_BUNDLE_PATH + this.chapter + "/" + this.prefab + ".prefab";
		}
	}


	[Serializable]
	public class LevelTutorialData : TutorialDataAbstract
	{
		public int difficulty;

		public LevelTutorialData() : base() {}

		public override object Clone()
		{
			return MemberwiseClone();
		}

	}


	[Serializable]
	public class MapTutorialData : TutorialDataAbstract
	{
		public int level;
		public int difficulty = -1;

		int lastSavedDifficulty;
		int lastSavedLevel;
		string lastSavedChapter;


		public MapTutorialData() : base() {}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}


}
