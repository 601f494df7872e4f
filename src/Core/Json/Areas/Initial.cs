/*
 * Read-only view of the initial data JSON, exposing the starting soft coin amount and the initial
 * power-up list.
 */
namespace Core.Json.Areas
{
    using System.Collections.Generic;

    public class Initial
    {
        private InitialDataJson initialData;

        public Initial(InitialDataJson initialData)
        {
            this.initialData = initialData;
        }

        public int SoftCoins
        {
            get { return initialData.softCoins; }
        }

        public List<InitialPowerUp> GetPowerUps()
        {
            return initialData.powerUps;
        }

    }
}
