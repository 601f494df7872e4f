using System;

namespace ObnoNex.RewardsSystem
{
	/// <summary>
	/// One reward: what (name), how many (quantity), its family name (a FamilyRewards name such as
	/// "Currency" or "PowerUp") and the chapter that granted it. Level data, missions and the inbox
	/// of the save game all hold rewards in this form.
	/// </summary>
	[Serializable]
	public class Reward
	{
		public string name;
		public int quantity;
		public string family;
		public string chapterName;

		public Reward()
		{
		}

		public Reward(string name, int quantity, string family)
		{
			this.name = name;
			this.quantity = quantity;
			this.family = family;
		}

		public Reward(string name, int quantity, string family, string chapterName) : this(name, quantity, family)
		{
			this.chapterName = chapterName;
		}

		/// <summary>
		/// A separate copy, so a stored reward never shares its quantity with level or mission data.
		/// </summary>
		public Reward Clone()
		{
			return new Reward(name, quantity, family, chapterName);
		}
	}
}
