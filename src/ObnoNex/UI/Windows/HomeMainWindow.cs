/*
 * Drives the home menu. Awake switches the music to musicAudioEvent and, once DordaTo is ready,
 * swaps the logo. Readiness comes either immediately or through OnDordaToReady after InitDordaTo.
 * When the system language is not English, the logo is replaced by a localized one loaded from a
 * downloaded asset bundle. Update maps Escape to opening or closing a quit-app dialog. The public
 * button methods navigate to other windows, start the play scene, or wipe all local data and quit.
 * OnDestroy stops the music and removes the ready handler if it was added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using ObnoNex.Menu.Loading;

using System.IO;

namespace ObnoNex.UI.Windows
{
  public class HomeMainWindow : StarWarsWindowLogic 
  {
    public static event System.Action OnPlayButton;

    public Image spriteLogo;

    public string musicAudioEvent = "MusicSplash";

    #region bundles
    private const string LOGO_NAME_PREFIX = "SWPD_Logo_";

    private string bundleName = "textures/logos/{0}";
    /// <summary>
    /// Records whether the ready handler was subscribed, so OnDestroy removes it only in that case.
    /// </summary>
    private bool isDordaToRegistered = false;
    #endregion

    #region Unity methods
    private void Awake()
    {
      AudioEventsBroadcaster.SendMusicEvent(musicAudioEvent, MasterSoundManager.EventOption.SWITCH, null);

      if (Singleton<DordaTo>.IsInstanceValid && DordaTo.isReady)
      {
        InitComponent();
      }
      else
      {
        // The handler is attached before InitDordaTo runs, so a ready event raised during that
        // call still reaches InitComponent.
        isDordaToRegistered = true;
        DordaTo.OnDordaToReady += HandleOnDordaToReady;
        Singleton<DordaTo>.Instance.InitDordaTo();
      }
    }

    /// <summary>
    /// Handles the on sw manager ready.
    /// </summary>
    private void HandleOnDordaToReady()
    {
       InitComponent();
    }

    private void InitComponent()
    {
      // English keeps the current sprite; other languages try the bundle.
      if (Singleton<DordaTo>.Instance.localization.systemLanguage != Localization.ForceLanguagesEnum.English.ToString())
      {
        GetLanguageLogo(delegate(Sprite logo){
					if (logo != null) 
					{
						spriteLogo.sprite = logo;
					}
				});
      }
    }

    private void Update()
    {
      if (Input.GetKeyDown(KeyCode.Escape))
      {
        // Escape is ignored until the window manager exists, is initialized and is ready.
        if ((Singleton<WindowManager>.IsInstanceValid) && (Singleton<WindowManager>.Instance.Initialized) && (Singleton<WindowManager>.Instance.IsReady))
        {
          // Escape toggles: with no popup it opens the quit dialog, and if the quit dialog is the
          // current popup it closes it; any other popup is left alone.
          if (Singleton<WindowManager>.Instance.CurrentPopup == null)
          {
            NavigationAction action = Singleton<WindowManager>.Instance.NavigateTo(
              WindowId.DialogPopup, 
              new WindowViewConfiguration(
              WindowContext.Dialog_QuitApp,
              new List<object>()
            ), 
            NavigationActionPriority.ExecuteWhenReady);
          }
          else if (Singleton<WindowManager>.Instance.CurrentPopup.WindowId == WindowId.DialogPopup)
          {
            if (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator.Configuration.Context == WindowContext.Dialog_QuitApp)
            {
              Singleton<WindowManager>.Instance.ClosePopup(WindowId.DialogPopup, NavigationActionPriority.ExecuteIfReady);
            }
          }
        }
      }
    }

    private void OnDestroy()
    {
      if(isDordaToRegistered)
      {
        DordaTo.OnDordaToReady -= HandleOnDordaToReady;
      }
      AudioEventsBroadcaster.SendMusicEvent(musicAudioEvent, MasterSoundManager.EventOption.STOP, null);
    }
    #endregion

    public void BackButton()
    {
      Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);
    }

    public void PlayButton()
    {
		// The scene load is requested before OnPlayButton subscribers are notified.
		LoadingScreen.Instance.LoadScene("2_DroidBay", ScreenOrientation.Portrait, -1, true, true);

		if (OnPlayButton != null) 
		{
			OnPlayButton.Invoke();
		}
    }

    public void ResetAndShutDown()
    {
      // Everything under persistentDataPath is deleted recursively, then the asset bundle cache
      // and all PlayerPrefs are cleared. The emptied prefs are saved to disk before quitting so
      // the reset persists.
      if (Directory.Exists(Application.persistentDataPath))
      {
        Directory.Delete(Application.persistentDataPath, true);
      }

      Caching.CleanCache();

      PlayerPrefs.DeleteAll();
      PlayerPrefs.Save();

      Application.Quit();
    }

    #region Opening Windows
    public void FacebookButton()
    {
      Singleton<WindowManager>.Instance.NavigateTo(
        WindowId.FacebookLogin, 
        null,
        NavigationActionPriority.ExecuteIfReady
      );
    }

    public void OptionsButton()
    {
      Singleton<WindowManager>.Instance.NavigateTo(
        WindowId.OptionsPopup, 
        new WindowViewConfiguration(
        WindowContext.UI_Android,
        new List<object>()), 
        NavigationActionPriority.ExecuteWhenReady
      );
    }
    #endregion
    #region bundles functions
    /// <summary>
    /// Gets the language logo.
    /// </summary>
    /// <returns>The language logo.</returns>
    /// <param name="callback">Callback.</param>
    private void GetLanguageLogo(System.Action<Sprite> callback)
    {
      // An empty systemLanguage is refreshed first so the names below are not built from an empty
      // suffix.
      if (Singleton<DordaTo>.Instance.localization.systemLanguage == string.Empty)
      {
        Singleton<DordaTo>.Instance.localization.UpdateLanguage();
      }
      string logoName = LOGO_NAME_PREFIX + Singleton<DordaTo>.Instance.localization.systemLanguage;
      // For example, if systemLanguage were "French", the asset name would be LOGO_NAME_PREFIX
      // followed by French, and the bundle name would be textures/logos/french.
      string currentBundleName = string.Format(bundleName, Singleton<DordaTo>.Instance.localization.systemLanguage.ToLower());
      if (Singleton<DordaTo>.Instance.externalDataController.bundlesController.IsBundleDownloaded(currentBundleName))
      {
        Singleton<StarWarsUtils>.Instance.GetAssetFromBundleAsync<Texture2D>(
          currentBundleName, logoName, delegate(Texture2D texture) 
        {
          if (texture != null) 
          {
						// Wraps the whole texture in a sprite with a centered pivot.
						Sprite imageSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f,0.5f));
            if (callback != null)
            {
              callback(imageSprite);
            }
          }
          else if (callback != null)
          {
            // A missing texture falls back to the current sprite, so the caller's assignment
            // leaves the logo unchanged.
            callback(spriteLogo.sprite);
          }
        }
        );
      }
      else if (callback != null)
      {
        // Without a downloaded bundle nothing is loaded and the current sprite is passed back.
        callback(spriteLogo.sprite);
      }
    }
    #endregion
    public void CyteraButton()
    {
    }

    public void OnEnable()
    {
    }
  }
}
