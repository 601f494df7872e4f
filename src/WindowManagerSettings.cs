/*
 * ScriptableObject holding the window system's asset paths, default animation durations, memory
 * management modes, downsampling factor and teardown flags. It is read through a lazily loading
 * static accessor.
 */
using DebugTools;
using UnityEngine;

[System.Serializable]
public class WindowManagerSettings : ScriptableObject
{
    public string databasePath;
    public string databaseFullPath;
    public string flowChartPath;
    public string flowChartFullPath;
    public string canvasPath;
    public string canvasFullPath;
    public string windowsPath;
    public string animationCommonNavigationPath;
    public string animationCommonPopupPath;
    public string animationsSubfolderName;
    public float navigationDefaultDuration;
    public float popupDefaultDuration;
    public Vector3 initPosition;
    public MemoryManagement preloadManagement;
    public MemoryManagement unloadManagement;
    public int effectDownSampleFactor;
    public bool stopAllCoroutines;
    public bool cancelAllInvokes;
}

public static class WindowManagerSettingsManager
{
    public const string resources = "Assets/ElmeNex/GUI/Resources";

    private static WindowManagerSettings _settings;
    public static WindowManagerSettings Settings
    {
        get
        {
            // If loading fails, _settings stays null, so every later access retries and logs an
            // error again.
            if (_settings == null) LoadSettings();
            return _settings;
        }
        private set { _settings = value; }
    }

    public static void LoadSettings()
    {
        Debugger.LogInfo("Loading settings from scriptable object.");
        // Loads an asset named WindowManagerSettings from a Resources folder. The as cast yields
        // null if the asset is missing or of another type.
        _settings = Resources.Load("WindowManagerSettings", typeof(WindowManagerSettings)) as WindowManagerSettings;
        if (_settings == null)
        {
            Debugger.LogError("There are no settings to load.");
        }
    }
}
