/*
 * On Start, looks up the mission record for characterName and activates either the max-level
 * content or the default content, deactivating the other; either reference may be left unassigned.
 * If no record is found, it logs an error and leaves both objects as they are.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.PopUps;

public class CharacterLevelContentSelector : MonoBehaviour
{
    public string characterName;
    public RectTransform defaultContent;
    public RectTransform maxLevelContent;

    void Start()
    {
        Core.Json.Missions.CharacterMission characterMission = Singleton<DordaTo>.Instance.missionsManager.GetCharacter(this.characterName);

        // The choice is made only once, in Start, so reaching max level while this object is alive
        // does not switch the content.
        if(characterMission == null)
        {
            Debug.LogError("Unknown character " + this.characterName);
            return;
        }

        bool isInMaxLevel = characterMission.GetIsInMaxLevel();

        if (isInMaxLevel)
        {
            if(this.maxLevelContent != null)
            {
                this.maxLevelContent.gameObject.SetActive(true);
            }

            if(this.defaultContent != null)
            {
                this.defaultContent.gameObject.SetActive(false);
            }
        }
        else
        {
            if(this.maxLevelContent != null)
            {
                this.maxLevelContent.gameObject.SetActive(false);
            }

            if(this.defaultContent != null)
            {
                this.defaultContent.gameObject.SetActive(true);
            }
        }

    }

}
