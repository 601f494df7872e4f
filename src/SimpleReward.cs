/*
 * Displays one reward as an icon, background and quantity text, and stores its name and family in
 * the BaseReward fields; SetReward is the entry point and SetTrigger drives its animator.
 */
using UnityEngine;
using ObnoNex.Utils;
using DG.Tweening;
using ElmeNex.Core.Utils;
using TMPro;

public class SimpleReward : BaseReward
{
    public SpriteRenderer icon;
    public SpriteRenderer background;
    public MeshRenderer quantityMesh;
    public TextMeshPro quantityText;
    public LocalizeNonRomanicSelector3D quantitySelector;

    private Animator animator;

    public virtual void SetReward(string _rewardName, int quantity, string _family, bool isUI = false)
    {
        // For UI use all three renderers move to the UI sorting layer, with the quantity mesh at
        // sorting order 1.
        if (isUI)
        {
            icon.sortingLayerName = "UI";
            background.sortingLayerName = "UI";
            quantityMesh.sortingLayerName = "UI";
            quantityMesh.sortingOrder = 1;
        }

        SetQuantity(_rewardName, quantity);
        family = _family;
        rewardName = _rewardName;
    }

    public void SetTrigger(string trigger)
    {
        // The Animator is fetched on first use and reused afterwards.
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.SetTrigger(trigger);
    }

    private void SetQuantity(string _rewardName, int quantity)
    {
        string text = string.Empty;

        switch(_rewardName)
        {
            // Unlimitedlives quantities are minutes shown as a period string; any other name shows
            // the plain number.
            case "Unlimitedlives":
                text = TextUnlimitedLives(quantity);
            break;
            default:
                text = quantity.ToString();
            break;
        }

        // The localized selector takes priority; quantityText is written only when no selector is
        // set.
        if (quantitySelector != null)
        {
            quantitySelector.text = text;
        }
        else
        {
            quantityText.text = text;
        }
    }

    string TextUnlimitedLives(int quantity)
    {
        return Singleton<RenneZoUtils>.Instance.GetPeriodStringFromMinutes(quantity);
    }
}
