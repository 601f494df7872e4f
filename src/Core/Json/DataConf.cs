using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Core.Json.Areas;

namespace Core.Json
{
    /// <summary>
    /// The game's configuration (DordaTo.configuration): the Configuration read from the
    /// configuration JSON, seen through one area for each part. The remote content updates replace
    /// single parts with the Set methods; GetDataConfiguration gives the data as it is now, to be
    /// stored again.
    /// </summary>
    public class DataConf
    {
        private Configuration data;

        public Settings settings { get; private set; }
        public Initial initial { get; private set; }
        public Items items { get; private set; }
        public Store store { get; private set; }
        public Analytics analytics { get; private set; }
        public FTUE ftue { get; private set; }
        public Tutorials tutorials { get; private set; }
        public Characters characters { get; private set; }
        public AssetsBundles assetBundles { get; private set; }
        public ProgressionConf progression { get; private set; }
        public SwrvePromotionConf swrvePromotionConf { get; private set; }

        public DataConf(Configuration data)
        {
            this.data = data;
            SetSettings(data.settings);
            SetInitial(data.initialData);
            SetItems(data.itemsData);
            SetStore(data.storeData);
            SetAnalytics(data.analyticsData);
            SetFTUE(data.ftueData);
            SetTutorials(data.tutorialsData);
            SetCharacters(data.characters);
            assetBundles = new AssetsBundles(data.assetBundles);
            progression = new ProgressionConf(data.progression);
            // The promotions list is edited in place by the promotion area, so it must exist.
            if (data.swrvePromotions == null)
            {
                data.swrvePromotions = new List<SwrvePromotionJson>();
            }
            swrvePromotionConf = new SwrvePromotionConf(data.swrvePromotions);
        }

        public Configuration GetDataConfiguration
        {
            get { return data; }
        }

        public void SetSettings(SettingsDataJson settingsData)
        {
            data.settings = settingsData;
            settings = new Settings(settingsData);
        }

        public void SetInitial(InitialDataJson initialData)
        {
            data.initialData = initialData;
            initial = new Initial(initialData);
        }

        public void SetItems(ItemsDataJson itemsData)
        {
            data.itemsData = itemsData;
            items = new Items(itemsData);
        }

        public void SetStore(StoreDataJson storeData)
        {
            data.storeData = storeData;
            store = new Store(storeData);
        }

        public void SetAnalytics(AnalyticsDataJson analyticsData)
        {
            data.analyticsData = analyticsData;
            analytics = new Analytics(analyticsData);
        }

        public void SetFTUE(FTUEJson ftueData)
        {
            data.ftueData = ftueData;
            ftue = new FTUE(ftueData);
        }

        public void SetTutorials(TutorialsDataJson tutorialsData)
        {
            data.tutorialsData = tutorialsData;
            tutorials = new Tutorials(tutorialsData);
        }

        public void SetCharacters(CharactersJson charactersData)
        {
            data.characters = charactersData;
            characters = new Characters(charactersData);
        }

        /// <summary>
        /// Single values sent by the remote content service: each key names a field of the
        /// settings, the initial data or the progression data (in that order, any case), and its
        /// text is converted to the field's type. Unknown keys and unconvertible texts are skipped.
        /// </summary>
        public void UpdateValues(Dictionary<string, string> values)
        {
            if (values == null)
                return;

            object[] parts = { data.settings, data.initialData, data.progression };
            foreach (KeyValuePair<string, string> value in values)
            {
                foreach (object part in parts)
                {
                    if (part != null && SetValue(part, value.Key, value.Value))
                        break;
                }
            }
        }

        static bool SetValue(object part, string name, string text)
        {
            FieldInfo field = part.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (field == null)
                return false;

            try
            {
                Type type = field.FieldType;
                object value = type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                field.SetValue(part, value);
                return true;
            }
            catch (Exception)
            {
                Debug.LogWarning("[DataConf] Value not applied: " + name + " = " + text);
                return false;
            }
        }

        /// <summary>
        /// The map node positions, kept in the progression data the progression area reads.
        /// </summary>
        public void SetMapNodeSettings(List<MapNodesSetting> mapNodesSettings)
        {
            data.progression.mapNodesSettings = mapNodesSettings;
        }
    }
}
