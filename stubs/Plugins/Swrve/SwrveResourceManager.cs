// Stand-in for the Swrve Unity SDK's SwrveUnity.ResourceManager: user resources read from the local file
// Assets/Resources/Swrve/resources.json, a JSON array of objects whose properties are the resource's attributes
// (keyed by their "uid"); the file holds [] by default, so there are no resources.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SwrveUnity.ResourceManager
{
    public class SwrveResource
    {
        public Dictionary<string, string> Attributes;

        public SwrveResource(Dictionary<string, string> attributes)
        {
            Attributes = attributes;
        }
    }

    public class SwrveResourceManager
    {
        public const string RESOURCES_PATH = "Swrve/resources";

        public Dictionary<string, SwrveResource> UserResources = new Dictionary<string, SwrveResource>();

        internal void LoadFromResources()
        {
            UserResources = new Dictionary<string, SwrveResource>();
            TextAsset file = Resources.Load<TextAsset>(RESOURCES_PATH);
            if (file == null || string.IsNullOrEmpty(file.text))
            {
                return;
            }
            foreach (JToken token in JArray.Parse(file.text))
            {
                JObject resource = token as JObject;
                if (resource == null)
                {
                    continue;
                }
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                foreach (JProperty property in resource.Properties())
                {
                    attributes[property.Name] = property.Value.Type == JTokenType.String ? (string)property.Value : property.Value.ToString(Newtonsoft.Json.Formatting.None);
                }
                string uid;
                if (attributes.TryGetValue("uid", out uid) && !string.IsNullOrEmpty(uid))
                {
                    UserResources[uid] = new SwrveResource(attributes);
                }
            }
        }
    }
}
