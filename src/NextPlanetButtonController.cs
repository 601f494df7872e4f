/*
 * Button that takes the player from the mission popup to the next planet. Start looks up that
 * planet once for the user's current map and writes it into the description. A tap loads that
 * planet's chapter and hides the missions popup.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using Core.Json.Levels;
using UnityEngine;

public class NextPlanetButtonController : MissionButtonController
{
    private string nextPlanetName;

    private void Start()
    {
        this.nextPlanetName = LevelDataController.GetNextPlanet(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap());
        if (this.descriptionText != null && !string.IsNullOrEmpty(this.nextPlanetName))
        {
            // DeathStarI maps to the key memory_deathstar1, and every other name is lowercased, so
            // Alpha gives memory_alpha.
            string arg0 = Singleton<DordaTo>.Instance.localization.Get("memory_" + ((this.nextPlanetName == "DeathStarI") ? "deathstar1" : this.nextPlanetName.ToLower()));
            this.descriptionText.text = Singleton<DordaTo>.Instance.localization.GetFormatted("to_to_planet", arg0);
        }
    }

    public override void TapButton()
    {
        // The tap does nothing when Start found no next planet, whether the result was null or
        // empty.
        if (!string.IsNullOrEmpty(this.nextPlanetName))
        {
            Singleton<DroidBayFSM>.Instance.LoadNextChapter(this.nextPlanetName);
            Singleton<DordaTo>.Instance.missionsManager.HideMissionsPopup();
        }
    }
}
