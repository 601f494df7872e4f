/*
 * Relays two parameterless calls to the CharacterProgressWindowConfigurator found in Awake on this
 * object or an ancestor, and does nothing when none was found.
 */
using ObnoNex.UI.PopUps;
using UnityEngine;

public class ChangeCurrentLevelTextFromAnimation : MonoBehaviour
{
    private CharacterProgressWindowConfigurator characterProgressWindowConfigurator;

    private void Awake()
    {
        // Looked up once, so a configurator added to the hierarchy after Awake is never used.
        characterProgressWindowConfigurator = GetComponentInParent<CharacterProgressWindowConfigurator>();
    }

    public void ChangeCurrentLevelText()
    {
        if (characterProgressWindowConfigurator != null)
        {
            characterProgressWindowConfigurator.ChangeCurrentLevelText();
        }
    }

    public void BarAnimationsFinished()
    {
        if (characterProgressWindowConfigurator != null)
        {
            characterProgressWindowConfigurator.BarAnimationsFinished();
        }
    }
}
