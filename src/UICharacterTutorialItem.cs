/*
 * UI tutorial step whose popup configuration adds a character's bundle, prefab name and dialog
 * lines on top of the base popup settings.
 */
using UnityEngine;
using ObnoNex.UI.PopUps;

public class UICharacterTutorialItem : UITutorialItem
{
	[Header("Character config")]
	public string characterBundle = string.Empty;
	public string characterPrefabName = string.Empty;
	public string[] characterDialog = null;
	
	protected override UITutorialViewConfiguration GeneratePopupInfo ()
	{
		UITutorialViewConfiguration popUpInfo = base.GeneratePopupInfo();
		// The character configuration is built from the base one, and the character fields are
		// then filled in from the inspector.
		CharacterTutorialViewConfiguration genericPopUpInfo = new CharacterTutorialViewConfiguration(popUpInfo);
		genericPopUpInfo.characterBundle = this.characterBundle;
		genericPopUpInfo.characterPrefabName = this.characterPrefabName;
		genericPopUpInfo.characterDialog = this.characterDialog;
		return genericPopUpInfo;
	}
}
