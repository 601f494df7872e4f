/*
 * Tutorial step that darkens either every currently highlighted character or only the one named by
 * characterName, and finishes at once.
 */
using UnityEngine;
using ObnoNex;

public class DarkenCharacterTutorialItem : AbstractTutorialItem
{
    public string characterName;
    public bool darkenAllCharacters = true;

    public override void PlayTutorial()
    {
        if (darkenAllCharacters)
        {
            TutorialWorldRepresentationController.Instance.DarkenAllHighlightedCharacters();
        }
        else
        {
            TutorialWorldRepresentationController.Instance.DarkenCharacter(characterName);
        }
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
