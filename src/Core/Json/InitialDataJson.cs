/*
 * Serializable starting data: soft and hard coin amounts and, for each named power-up, its initial
 * amount.
 */
using System.Collections.Generic;

namespace Core.Json
{
    [System.Serializable]
    public class InitialDataJson
    {
		public int softCoins;
		public int hardCoins;
		[UnityEngine.Space(5)] public List<InitialPowerUp> powerUps;		
    }

    [System.Serializable]
	public class InitialPowerUp
	{
        public string name;
        public int initialAmmount;
    }
}
