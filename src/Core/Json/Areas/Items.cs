/*
 * Read-only view of the items JSON section. It exposes item rewards, power-ups, boxes and the
 * droid power-up name used in save games, each read straight from the underlying data object.
 */
using System.Collections.Generic;

namespace Core.Json.Areas
{
    public class Items
    {
        private ItemsDataJson itemsData;

        public Items(ItemsDataJson itemsData)
        {
            this.itemsData = itemsData;
        }

        public List<ItemReward> ItemRewards
        {
            get { return itemsData.itemRewards; }
        }

        public List<BasicItemDataJson> PowerUps
        {
            get { return itemsData.powerUps; }
        }

        public List<BoxesJson> Boxes
        {
            get { return itemsData.boxes; }
        }

        public string DroidPowerUpName
        {
            get
            {
                return itemsData.droidsPowerUpNameForSaveGame;
            }
        }
    }
}
