/*
 * Drives the droid bay's album. It reads the unseen-card count on the album button, taps the
 * button and waits for the popup's configurator to report it is filled. It then compares the first
 * chapter's character data with the card objects in the scene, opens an unlocked card's detail and
 * expects the count to fall to zero back in the bay.
 */
using System.Collections.Generic;
using ObnoNex.UI.Album;
using StandInPlayer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The album shows a card per character of the chapters; an unlocked card opens its detail.</summary>
    public class AlbumTests : MenuTest
    {
        [Fact]
        public void TheAlbumShowsTheCharactersAndAnUnlockedCardOpensItsDetail()
        {
            ToDroidBay();
            AlbumUIController badge = Device.Find("DroidBayMain/albumUiController").GetComponent<AlbumUIController>();
            int newCards = badge.NewCards;
            // At least one new card is needed, or the final check for zero would prove nothing.
            Assert.True(newCards > 0);

            bool configured = false;
            System.Action done = () => configured = true;
            // The handler is attached before the tap so that a fill finishing during the tap is
            // still seen; the finally detaches it from the static event even when the wait fails.
            AlbumPopupWindowConfigurator.OnConfigured += done;
            try
            {
                Tap("DroidBayMain/albumUiController/button");
                WaitFor("album cards", () => configured);
            }
            finally
            {
                AlbumPopupWindowConfigurator.OnConfigured -= done;
            }
            EngineHost.RunSeconds(1f);
            List<AlbumCharacterData> cards = Device.Find("AlbumPopup").GetComponent<AlbumPopupWindowConfigurator>().albumChapterInfoList[0].albumCharacterDataList;
            // This counts every AlbumCharacterItem in the scene against chapter 0's list only, so
            // items spawned for any other chapter would break the equality.
            Assert.Equal(cards.Count, Object.FindObjectsOfType<AlbumCharacterItem>().Length);
            Assert.NotEmpty(cards);

            AlbumCharacterData unlocked = cards.Find(card => card.iconState == AlbumCharacterData.IconState.unlocked);
            Assert.NotNull(unlocked);
            Assert.True(unlocked.albumCharacterItem.animator.GetCurrentAnimatorStateInfo(0).IsName("Unlocked"));
            ExecuteEvents.Execute(unlocked.albumCharacterItem.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            WaitFor("character detail", () => Shows(WindowId.CharacterDetailPopup));
            Assert.True(Device.Find("levelSlot1/unlockedItem").activeInHierarchy);
            // The slot's progress text joins current and total XP with a slash, for example 40/100
            // for 40 of 100.
            Assert.Equal(unlocked.currentXP + "/" + unlocked.totalXP, Device.Find("levelSlot1/unlockedItem/progressText").GetComponent<TMPro.TextMeshProUGUI>().text);

            // Cards seen once are news no more: the album button's badge clears when the bay comes back.
            Tap("closeButton");
            Tap("backButton");
            WaitFor("album closed", () => !Shows(WindowId.AlbumPopup) && Shows(WindowId.DroidBayMain));
            EngineHost.RunSeconds(1f);
            // The same component captured before the album opened is read again, so its count must
            // have dropped to 0 in place.
            Assert.Equal(0, badge.NewCards);
        }
    }
}
