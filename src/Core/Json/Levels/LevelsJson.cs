/*
 * Root of the levels data: a version number and chapters keyed by name; Clone is shallow and
 * shares the chapter dictionary.
 */
using System;
using System.Collections.Generic;

namespace Core.Json.Levels
{
	[Serializable]
	public class LevelsJson : ICloneable
	{
		public int version;
		public Dictionary<string, AbstractChapter> chapter;

		public LevelsJson()
		{
			this.chapter = new Dictionary<string, AbstractChapter>();
			this.version = 0;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

	}

}
