/*
 * Builds a counter from optional child UI parts (panel, image, text, bar and arrow) and forwards
 * data and fades to whichever parts exist. Init applies the inspector values and registers with
 * the game logic, so the counter fades in after the tiles are on the board and fades out before
 * free fall. UpdateData renders a value once for each entry of renderTypes, in order, so one list
 * can drive both the text and the bar. While Block(true) is in effect, the setters and FadeIn
 * change nothing, but FadeOut still runs.
 */
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;

/// <summary>
/// Counter responsible to:
/// 1) Compose all UI Objects related to a Counter on a Sub Panel. (Instrument Panel)
/// 2) Set and Render Data on requested Counter UI Type Objects.
/// </summary>
public class UICounter : UIObject
{
    public enum RenderType
    {
        None,                                   //Shows nothing. 
        Counter,                                //Shows only the value - "X"
        Bar,                                    //Shows Dividers and Progress Bar.
        RangedCounter,                          //Counter with range - "X/Y"
        DescendentCounter,                      //Counter that descends validating the range.  only use in "X"
    }

    [Header("UICounter")]
    public Sprite background = null;
    public Sprite image = null;
    public string text = "";
    [Range(0, 1)] public float progress = 0F;
    /// <summary>
    /// Each entry renders the value once, in list order. Among the text types the last one in the
    /// list wins, because each one overwrites the text.
    /// </summary>
    public List<RenderType> renderTypes = null;

    protected UIPanel uiPanel = null;
    protected UIImage uiImage = null;
    protected UIText uiText = null;
    protected UIBar uiBar = null;
    protected UIArrow uiArrow = null;
    /// <summary>
    /// Set only by Block; it gates every setter, SetPosition, SetArrowRotation and FadeIn.
    /// </summary>
    protected bool isBlocked;
    protected Vector3 transformOffset;

    public override void Awake()
    {
        base.Awake();
        // Each lookup returns the first match on this object or its children. A missing part stays
        // null and is skipped by every later call.
        uiPanel = GetComponentInChildren<UIPanel>();
        uiImage = GetComponentInChildren<UIImage>();
        uiText = GetComponentInChildren<UIText>();
        uiBar = GetComponentInChildren<UIBar>();
        uiArrow = GetComponentInChildren<UIArrow>();
    }

    public override void Init()
    {
        base.Init();
        // SetData calls only the setters for parts that exist, so a counter without a bar leaves
        // its progress field as it is.
        SetData(background, image, text, progress);
        Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.Logic.AddActionSpecified(
            ObnoNex.Game.Match3Engine.GameFlow.ActionMoments.AfterTheTilesAreOnTheBoard, FadeInAfterTIlesOnBoard, 0);
        Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.Logic.AddActionSpecified(
            ObnoNex.Game.Match3Engine.GameFlow.ActionMoments.BeforeFreeFall, FadeOutBeforeFreeFall, 0);
    }

    private bool FadeInAfterTIlesOnBoard()
    {
        FadeIn();
        return true;
    }

    private bool FadeOutBeforeFreeFall()
    {
        FadeOut();
        return true;
    }

    public override void FadeIn()
    {
        // A blocked counter ignores FadeIn but not FadeOut, so blocking while visible still lets
        // it hide.
        if (!isBlocked)
        {
            base.FadeIn();
            if (uiPanel != null)
            {
                uiPanel.FadeIn();
            }
            if (uiImage != null)
            {
                uiImage.FadeIn();
            }
            if (uiText != null)
            {
                uiText.FadeIn();
            }
            if (uiBar != null)
            {
                uiBar.FadeIn();
            }

            if(uiArrow != null)
            {
                uiArrow.FadeIn();
            }
        }
    }

    public override void FadeOut()
    {
        base.FadeOut();
        if (uiPanel != null)
        {
            uiPanel.FadeOut();
        }
        if (uiImage != null)
        {
            uiImage.FadeOut();
        }
        if (uiText != null)
        {
            uiText.FadeOut();
        }
        if (uiBar != null)
        {
            uiBar.FadeOut();
        }
        if(uiBar != null)
        {
            uiBar.FadeOut();
        }

        if (uiArrow != null)
        {
            uiArrow.FadeOut();
        }
    }

    public void SetData(Sprite bgSprite, Sprite sprite, string text, float progress01)
    {

        if (uiPanel != null)
        {
            SetBackground(bgSprite);
        }
        if (uiImage != null)
        {
            SetImage(sprite);
        }
        if (uiText != null)
        {
            SetText(text);
        }
        if (uiBar != null)
        {
            SetProgress(progress01);
        }
    }

    public void UpdateData(int value, int counterRange = 0)
    {
        RenderData(value, counterRange);
    }

    private void RenderData(int value, int counterRange)
    {
        foreach (RenderType type in renderTypes)
        {
            switch (type)
            {
                case RenderType.None:
                    break;
                case RenderType.Counter:
                    SetText(value.ToString());
                    break;
                case RenderType.Bar:
                    // Example: value 3 with range 4 gives progress 0.75. A range of 0 makes the
                    // float division give Infinity, or NaN when the value is also 0.
                    SetProgress(((float)value) / ((float)counterRange));
                    // The range also sets the separator count, which UIBar handles only for 2 and
                    // 3.
                    PlaceProgressSeparators(counterRange);
                    break;
                case RenderType.RangedCounter:
                    // Example: value 3 with range 10 shows "3/10".
                    SetText(value.ToString() + "/" + counterRange.ToString());
                    break;
                case RenderType.DescendentCounter:
                    // Shows the remaining count: value 3 with range 10 shows 7, and value 12
                    // clamps to 0. A negative value of -2 gives 12, which clamps back to 10.
                    SetText(Mathf.Clamp(counterRange - value, 0, counterRange).ToString());
                    break;
                default:
                    break;
            }
        }
    }


    //Methods to be used after initiation
    #region UI MODIFY OUTSIDE
    public void SetBackground(Sprite sprite)
    {
        if (!isBlocked)
        {
            // Unlike SetImage, a null background is stored and passed on.
            background = sprite;
            if (uiPanel != null)
            {
                uiPanel.SetBackground(background);
            }
        }
    }

    public void SetImage(Sprite sprite)
    {
        if (!isBlocked)
        {
            // A null sprite is ignored, so the previous image stays.
            if(sprite != null)
            {
                image = sprite;
                if (uiImage != null)
                {
                    uiImage.SetImage(image);
                }
            }
        }
    }

    public void SetText(string _text)
    {
        if (!isBlocked)
        {
            text = _text;
            if (uiText != null)
            {
                uiText.SetText(text);
            }
        }
    }

    public void SetProgress(float value01)
    {
        if (!isBlocked)
        {
            // The field is updated even when no bar exists.
            progress = value01;
            if (uiBar != null)
            {
                uiBar.SetProgress(progress);
            }
        }
    }

    public void SetPosition(Vector3 pos)
    {
        if(!isBlocked)
        {
            // Sets the local position, relative to the parent.
            transform.localPosition = pos;
        }
    }

    public void SetArrowRotation(float rotation)
    {
        if(!isBlocked)
        {
            if (uiArrow != null)
            {
                uiArrow.SetArrowRotation(rotation);
            }
        }
    }
    #endregion

    #region SPECIAL METHODS
    protected void PlaceProgressSeparators(int counterRange)
    {
        if (uiBar != null)
        {
            uiBar.PlaceSeparators(counterRange);
        }
    }
    #endregion

    /// <summary>
    /// For when need to reassure counter doesnt change without a solid and premeditated reason.
    /// </summary>
    public void Block(bool val)
    {
        // Only sets the flag; values and fades already applied stay as they are.
        isBlocked = val;
    }
}
