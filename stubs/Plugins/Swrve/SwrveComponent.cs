// Stand-in for the Swrve Unity SDK's SwrveComponent: holds the SDK object and, one frame after Init, fires its resources-updated callback.
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
    public static SwrveComponent Instance;

    public SwrveSDK SDK;
    public SwrveUnity.SwrveConfig Config;
    public bool InitialiseOnStart = true;

    private bool resourcesPending;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        if (InitialiseOnStart && SDK == null)
        {
            Init(-1, string.Empty, Config);
        }
    }

    /// <summary>Creates the SDK and loads the user resources from the local file; the callback fires on the next frame.</summary>
    public void Init(int gameId, string apiKey, SwrveUnity.SwrveConfig config)
    {
        Instance = this;
        Config = config ?? new SwrveUnity.SwrveConfig();
        SDK = new SwrveSDK();
        SDK.Init(gameId, apiKey, Config);
        resourcesPending = true;
    }

    private void Update()
    {
        if (resourcesPending && SDK != null)
        {
            resourcesPending = false;
            SDK.RaiseResourcesUpdated();
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
