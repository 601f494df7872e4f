/*
 * Drives the 3D side of the character detail popup and builds its reward widgets.
 * InstantiateCharacter first lines up the character and base anchors with a 2D marker and stores
 * the asset names. The next Update then starts a single coroutine that takes the prefab from
 * Resources or from an asset bundle and parents a copy under characterReference. ConfigureReward
 * is called by each level row; it picks a reward prefab by reward count and attaches it to that
 * row.
 */
namespace ObnoNex.UI.PopUps
{
    using System.Collections;
    using System.Collections.Generic;
    using Album;
    using AppManager;
    using ElmeNex.Core.Utils;
    using RewardsSystem;
    using UI.Windows;
    using UnityEngine;
    using UnityEngine.Profiling;
    using UnityEngine.UI;
    using Utils;

    public class CharacterDetailPopupWindowLogic : StarWarsWindowLogic
    {
        [Header("References Character Dialogue")]
        public Transform characterReference;
        public Transform baseReference;
        [Space(5)]
        public Transform basePosition2D;
        public Camera camera3D;
        
        [Space(5)]
        public Sprite[] albumSprite;

        private GameObject characterInstance;
        /// <summary>
        /// isConfigured is set by InstantiateCharacter. isLaunched lets the load start only once
        /// per instance, even if InstantiateCharacter is called again.
        /// </summary>
        private bool isConfigured = false;
        private bool isLaunched = false;

        private string bundle;
        private string prefabName;

        /// <summary>
        /// The resource name is this prefix plus the reward count, so three rewards load
        /// AlbumDetailItem_x3.
        /// </summary>
        private const string ALBUM_DETAIL_ITEM_PREFIX = "AlbumDetailItem_x";

        /// <summary>
        /// The anchors are moved right away, but loading waits for Update so that it starts in a
        /// later frame rather than inside the configurator's call.
        /// </summary>
        public void InstantiateCharacter(string bundle, string prefabName)
        {
            UpdateCharacterReference();
            
            this.bundle = bundle;
            this.prefabName = prefabName;

            isConfigured = true;
        }

        private void Update()
        {
            if (isConfigured && !isLaunched)
            {
                isLaunched = true;
                StartCoroutine(LoadBundle(bundle, prefabName));
            }
        }
        
        /// <summary>
        /// Projects the 2D marker through the canvas camera to a viewport point, then back into the
        /// world through camera3D. Only the y values change. If the marker is at y 2 and the
        /// projected point at y 5, newY is 3 and the character anchor goes to 2 + 3 = 5, which is
        /// the projected y. The base anchor takes the marker's y.
        /// </summary>
        private void UpdateCharacterReference()
        {
            Vector3 position2D = WindowManager.Instance.Canvas.worldCamera.WorldToViewportPoint(basePosition2D.position);
            float prevY = basePosition2D.position.y;
            Debug.Log(prevY + ", " + position2D.y);
            // The viewport z holds the depth from the canvas camera, so camera3D resolves the
            // point at that same distance from itself.
            Vector3 position3D = camera3D.ViewportToWorldPoint(position2D);
            float newY = position3D.y - prevY;
            characterReference.position = new Vector3(characterReference.position.x, basePosition2D.position.y + newY, characterReference.position.z); 
            baseReference.position = new Vector3(baseReference.position.x, basePosition2D.position.y, baseReference.position.z);
        }

        /// <summary>
        /// Excluded characters are loaded from Resources by prefab name; all others wait on the
        /// bundle loader, which passes the asset to the callback. A null prefab ends the coroutine
        /// without creating anything.
        /// </summary>
        private IEnumerator LoadBundle(string bundle, string prefabName)
        {
            GameObject characterInstance = null;
            GameObject prefab = null;

            if (DordaTo.Instance.configuration.assetBundles.IsCharacterExcluded(bundle))
            {
                prefab = Resources.Load(prefabName) as GameObject;
            }
            else
            {
                yield return StartCoroutine(StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, prefabName, delegate (GameObject go)
                    {
                        prefab = go;
                    }));
            }
                
            if(prefab != null)
            {
                // The prefab's local transform is copied after parenting, so the character sits
                // under characterReference where the prefab was authored.
                characterInstance = Instantiate(prefab, transform.position, transform.rotation);
                // Removes the "(Clone)" suffix that Unity adds, so the instance name matches the
                // prefab name.
                characterInstance.name = characterInstance.name.Replace("(Clone)", string.Empty);
                characterInstance.transform.SetParent(characterReference);
                characterInstance.transform.localPosition = prefab.transform.localPosition;
                characterInstance.transform.localRotation = prefab.transform.localRotation;
                characterInstance.transform.localScale = prefab.transform.localScale;
            }
        }

        public List<List<Reward>> GetRewardsPerLevel(string characterName, string chapter)
        {
            return DordaTo.Instance.missionsManager.GetRewardsPerLevelForCharacter(characterName, chapter);
        }

        public void ConfigureReward(List<Reward> rewards, bool wasOpened, Transform parent)
        {
            // A reward count with no matching resource logs an error and adds nothing to the row.
            GameObject prefab = Resources.Load<GameObject>($"{ALBUM_DETAIL_ITEM_PREFIX}{rewards.Count}");
            if (prefab == null)
            {
                Debug.LogError("No existe AlbumDetailItem con la cantidad de items de" + rewards.Count);
                return;
            }

            GameObject albumDetailItemGO = Instantiate(prefab);
            if (albumDetailItemGO == null)
            {
                Debug.LogError("No existe AlbumDetailItem con la cantidad de items de" + rewards.Count);
                return;
            }

            // The widget gets the rewards, the shared albumSprite set and the opened flag before
            // it is placed.
            AlbumDetailItem albumDetailItem = albumDetailItemGO.GetComponent<AlbumDetailItem>();
            albumDetailItem.InitComponent(rewards, albumSprite, wasOpened);
            // SetParent keeps the world placement, so anchored position, size and scale are then
            // copied from the prefab to lay the widget out as authored inside the row.
            albumDetailItemGO.transform.SetParent(parent);
            (albumDetailItemGO.transform as RectTransform).anchoredPosition3D = (prefab.transform as RectTransform).anchoredPosition3D;
            (albumDetailItemGO.transform as RectTransform).sizeDelta = (prefab.transform as RectTransform).sizeDelta;
            (albumDetailItemGO.transform as RectTransform).localScale = (prefab.transform as RectTransform).localScale;
        }
    }
}
