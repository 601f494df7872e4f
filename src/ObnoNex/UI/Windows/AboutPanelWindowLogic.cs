using System.Collections.Generic;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
public class AboutPanelWindowLogic : StarWarsWindowLogic
{
    public const string VERSION_TRANSLATION_KEY = "popup_about_title_version_number";

    public Text versionNumber;

    private delegate void VisitLink();

    public void OpenCyteraWebsite()
    {
        if (!IsRestrictedProfile()) WindowManager.Instance.NavigateTo(WindowId.DialogPopup, new WindowViewConfiguration(WindowContext.Dialog_ExitApp, new List<object>() { "cytera_website" }), NavigationActionPriority.ExecuteIfReady);
    }

    public void OpenCyteraTerms()
    {
        if (!IsRestrictedProfile()) WindowManager.Instance.NavigateTo(WindowId.DialogPopup, new WindowViewConfiguration(WindowContext.Dialog_ExitApp, new List<object>() { "cytera_terms" }), NavigationActionPriority.ExecuteIfReady);
    }

    public void OpenCyteraPrivacy()
    {
        if (!IsRestrictedProfile()) 
        {
            WindowManager.Instance.NavigateTo(WindowId.DialogPopup, new WindowViewConfiguration(WindowContext.Dialog_ExitApp, new List<object>() { "cytera_privacy" }), NavigationActionPriority.ExecuteIfReady);
        }
    }

    public void OpenCyteraSupport()
    {
        if (!IsRestrictedProfile()) WindowManager.Instance.NavigateTo(WindowId.DialogPopup, new WindowViewConfiguration(WindowContext.Dialog_ExitApp, new List<object>() { "cytera_support" }), NavigationActionPriority.ExecuteIfReady);

    }
    
    private bool IsRestrictedProfile()
    {
        bool isRestricted = false;

        #if UNITY_ANDROID
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivityObject = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass receiverClass = new AndroidJavaClass("com.cytera.starwars.GetRestrictionsReceiver");

        isRestricted = receiverClass.CallStatic<bool>("isRestrictedProfile", currentActivityObject);
                
        if (isRestricted)
        {
            receiverClass.CallStatic("showRestrictedProfileDialog", currentActivityObject, DordaTo.Instance.localization.Get("restriction_open_external_link_title"), DordaTo.Instance.localization.Get("restriction_open_external_message"));
        }
        #endif

        return isRestricted;
    }

    protected override void WindowPreShow(Window window, bool forward)
    {
        this.versionNumber.text = DordaTo.Instance.localization.GetFormatted(VERSION_TRANSLATION_KEY, Application.version);
        base.WindowPreShow(window, forward);
    }
}
}
