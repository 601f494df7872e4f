/*
 * Shows one goal entry as a sprite, a "count/target" label and one of two completion markers. The
 * first Configure overload works out the label and the completion state from numbers. The second
 * takes ready-made text and a completion flag. Each reference is checked before use, so any that
 * are left unassigned are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoalUIItem : MonoBehaviour
{
    public Image image;
    public TMPro.TextMeshProUGUI countTextMeshPro;
    public GameObject completedImage;
    public GameObject notCompletedImage;

    public void Configure(Sprite sprite, int currentCount ,int targetCount, bool remainCount = true)
    {
        if (image != null)
        {
            image.sprite = sprite;
        }
        
        int count = currentCount;
        // With remainCount left at its default of true, the label shows what is left rather than
        // what is done. For example, current 3 and target 10 gives count 7 and "7/10".
        if (remainCount)
        {
           count = targetCount - currentCount;
        }

        string text = count.ToString() + "/" + targetCount.ToString();
        if (countTextMeshPro)
        {
            countTextMeshPro.text = text;
        }

        // Completion compares the shown count, not currentCount, against the target. For example,
        // with remainCount false, current 10 and target 10 gives 10 >= 10, which counts as
        // completed.
        bool completed = (count >= targetCount) ? true : false;

        if (completed)
        {
            if(completedImage != null)
            {
                completedImage.gameObject.SetActive(true);
            }
            if (notCompletedImage != null)
            {
                notCompletedImage.gameObject.SetActive(false);
            }
        }
        else
        {
            if (completedImage != null)
            {
                completedImage.gameObject.SetActive(false);
            }
            if (notCompletedImage != null)
            {
                notCompletedImage.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Does no arithmetic: the caller supplies the final label text and decides the completion
    /// state.
    /// </summary>
    public void Configure(Sprite sprite, string text, bool completed = false)
    {
        if (image != null)
        {
            image.sprite = sprite;
        }

        if (countTextMeshPro)
        {
            countTextMeshPro.text = text;
        }

        if (completed)
        {
            if (completedImage != null)
            {
                completedImage.gameObject.SetActive(true);
            }
            if (notCompletedImage != null)
            {
                notCompletedImage.gameObject.SetActive(false);
            }
        }
        else
        {
            if (completedImage != null)
            {
                completedImage.gameObject.SetActive(false);
            }
            if (notCompletedImage != null)
            {
                notCompletedImage.gameObject.SetActive(true);
            }
        }
    }
}
