/*
 * Counts the characters in every chapter of the missions manager whose current album state has not
 * yet been shown to the player, and puts that count on the badge. The badge changes only when
 * UpdateNotification is called.
 */
using System.Collections.Generic;
using Core.Json.Missions;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

/// <summary>
/// Album button: its badge shows how many album cards have news the player has not seen (a card
/// newly unlocked, or newly shown locked).
/// </summary>
public class AlbumUIController : TopBarCounter
{
    [SerializeField]
    private GameObject notification;

    public int NewCards { get; private set; }

    public void UpdateNotification()
    {
        NewCards = CountNewCards();
        if (notification != null)
        {
            notification.SetActive(NewCards > 0);
        }
        // Zero shows an empty label rather than "0".
        SetCounterText(NewCards > 0 ? NewCards.ToString() : string.Empty);
    }

    private static int CountNewCards()
    {
        // With no DordaTo or missions manager, the count is zero and the badge hides.
        if (!Singleton<DordaTo>.IsInstanceValid || DordaTo.Instance.missionsManager == null)
        {
            return 0;
        }
        List<string> chapters = DordaTo.Instance.missionsManager.GetChapterNames();
        if (chapters == null)
        {
            return 0;
        }
        int count = 0;
        for (int i = 0; i < chapters.Count; i++)
        {
            List<CharacterMission> characters = DordaTo.Instance.missionsManager.GetCharactersByChapterName(chapters[i]);
            if (characters == null)
            {
                continue;
            }
            for (int j = 0; j < characters.Count; j++)
            {
                CharacterAlbumState state = characters[j].GetAlbumState();
                // States other than UNLOCKED and LOCKED never count. For example, two unseen
                // unlocked cards and one unseen locked card give a badge of 3.
                if ((state == CharacterAlbumState.UNLOCKED && !characters[j].GetShowedUnlockedInAlbum())
                    || (state == CharacterAlbumState.LOCKED && !characters[j].GetShowedLockedInAlbum()))
                {
                    count++;
                }
            }
        }
        return count;
    }
}
