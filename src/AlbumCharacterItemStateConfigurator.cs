/*
 * Holds the UI references for one visual state of an album character card and fills them in on
 * request. Each setter writes only when its target reference is assigned, so a state prefab that
 * lacks a coin, bar or label simply ignores that value. Configure applies five values in one call,
 * while the next-reward sprite and hiding the progress panel are set separately.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlbumCharacterItemStateConfigurator : MonoBehaviour
{
    public Image character;
    public Image coin;
    public RectTransform progressInfoContent;
    public Image progressBar;
    public Text progressText;
    public LocalizeNonRomanicSelector level;
    public Image nextReward;
    /// <summary>
    /// Parent under which AlbumCharacterItem instantiates the next-reward item; no setter here
    /// touches it.
    /// </summary>
    public Transform nextRewardTransform;

    #region CONFIGURATION API
    public void Configure(Sprite character, Sprite coin, float progressBarFill, string progressText, string levelText)
    {
        SetCharacter(character);
        SetCoin(coin);
        SetProgressBar(progressBarFill);
        SetProgressText(progressText);
        SetLevelText(levelText);
    }

    public void SetLevelText(string levelText)
    {
        if (level != null)
            level.text = levelText;
    }

    public void SetProgressText(string progressText)
    {
        if (this.progressText != null)
            this.progressText.text = progressText;
    }

    /// <summary>
    /// The value goes straight into Image.fillAmount, which uses the 0..1 range; for example, 30 of
    /// 120 XP gives 0.25.
    /// </summary>
    public void SetProgressBar(float progressBar)
    {
        if (this.progressBar != null)
            this.progressBar.fillAmount = progressBar;
    }


    public void SetCoin(Sprite coin)
    {
        if (this.coin != null)
            this.coin.sprite = coin;
    }

    public void SetCharacter(Sprite character)
    {
        if (this.character != null)
            this.character.sprite = character;
    }

    public void SetNextReward(Sprite nextReward)
    {
        if (this.nextReward != null)
            this.nextReward.sprite = nextReward;
    }

    /// <summary>
    /// Hides the whole progress block instead of clearing its fields one by one.
    /// </summary>
    public void DisableProgressInfo()
    {
        if (progressInfoContent != null)
            progressInfoContent.gameObject.SetActive(false);
    }
    #endregion
}
