// Stand-in for the Swrve Unity SDK's SwrveSDK: events, purchases, currency given and user updates are recorded in
// SwrveSDK.Records and written to the log (nothing is sent); user resources come from Assets/Resources/Swrve/resources.json; no in-app messages.
using System;
using System.Collections.Generic;
using UnityEngine;
using SwrveUnity.ResourceManager;

public class SwrveSDK
{
    /// <summary>One call the game made to the SDK: its kind ("event", "iap", "purchase", "currency_given", "user_update"), name and payload.</summary>
    public class Record
    {
        public string Kind;
        public string Name;
        public Dictionary<string, string> Payload;

        public override string ToString()
        {
            return Kind + ":" + Name;
        }
    }

    public delegate void ResourcesUpdatedDelegate();

    private const string USER_ID_KEY = "Swrve.UserId";

    /// <summary>Everything the game sent, oldest first; cleared when the engine host resets the world.</summary>
    public static readonly List<Record> Records = new List<Record>();

    public ResourcesUpdatedDelegate ResourcesUpdatedCallback;
    public SwrveUnity.Messaging.ISwrveCustomButtonListener GlobalCustomButtonListener;
    public SwrveResourceManager ResourceManager = new SwrveResourceManager();
    public int GameId { get; private set; }
    public string UserId { get; private set; }

    static SwrveSDK()
    {
        EngineHost.OnReset += () => Records.Clear();
    }

    internal void Init(int gameId, string apiKey, SwrveUnity.SwrveConfig config)
    {
        GameId = gameId;
        // The SDK keeps a generated user id between sessions.
        UserId = PlayerPrefs.GetString(USER_ID_KEY, string.Empty);
        if (string.IsNullOrEmpty(UserId))
        {
            UserId = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(USER_ID_KEY, UserId);
            PlayerPrefs.Save();
        }
        ResourceManager.LoadFromResources();
    }

    internal void RaiseResourcesUpdated()
    {
        if (ResourcesUpdatedCallback != null)
        {
            ResourcesUpdatedCallback();
        }
    }

    public void NamedEvent(string name, Dictionary<string, string> payload = null)
    {
        Add("event", name, payload == null ? null : new Dictionary<string, string>(payload));
    }

    public void UserUpdate(Dictionary<string, string> attributes)
    {
        Add("user_update", string.Empty, attributes == null ? null : new Dictionary<string, string>(attributes));
    }

    public void Iap(int quantity, string productId, double productPrice, string currency)
    {
        Add("iap", productId, new Dictionary<string, string>
        {
            { "quantity", quantity.ToString(System.Globalization.CultureInfo.InvariantCulture) },
            { "product_id", productId },
            { "price", productPrice.ToString(System.Globalization.CultureInfo.InvariantCulture) },
            { "currency", currency },
        });
    }

    public void Purchase(string item, string currency, int cost, int quantity)
    {
        Add("purchase", item, new Dictionary<string, string>
        {
            { "item", item },
            { "currency", currency },
            { "cost", cost.ToString(System.Globalization.CultureInfo.InvariantCulture) },
            { "quantity", quantity.ToString(System.Globalization.CultureInfo.InvariantCulture) },
        });
    }

    public void CurrencyGiven(string givenCurrency, double amount)
    {
        Add("currency_given", givenCurrency, new Dictionary<string, string>
        {
            { "given_currency", givenCurrency },
            { "given_amount", amount.ToString(System.Globalization.CultureInfo.InvariantCulture) },
        });
    }

    private static void Add(string kind, string name, Dictionary<string, string> payload)
    {
        Records.Add(new Record { Kind = kind, Name = name, Payload = payload });
        Debug.Log("[Swrve] " + kind + " " + name + (payload == null ? "" : " {" + string.Join("; ", System.Linq.Enumerable.Select(payload, p => p.Key + "=" + p.Value)) + "}"));
    }
}
