using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using Core.Json.Levels;
using Core.Json.Levels.CharactersSerializer;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Turns;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Utils;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    /// <summary>
    /// The scenery around the board of a level and the characters of its boards. LoadNextCharacters
    /// loads the characters of the next board of the level: each character of its "characters" data
    /// (a prefab with a CharacterBehaviour, from its "characters/name" bundle, or Resources when the
    /// bundle is excluded or missing) is put in the layout slot of its position and initialised with
    /// its data; each of its "charactersV2" templates becomes a Character built from the template
    /// (its animator prefab and actions). A later board's characters replace them when that board
    /// starts.
    /// </summary>
    public class BaseLayout : MonoBehaviour
    {
        private const string CHARACTERS_BUNDLE_PREFIX = "characters/";

        [Header("References")]
        public Camera firstPlaneCamera;
        /// <summary>
        /// Where the characters stand, by position.
        /// </summary>
        public List<Transform> charactersSlots = new List<Transform>();

        private readonly List<GameObject> characters = new List<GameObject>();
        private AbstractLevel level;
        private int nextBoard;
        private bool initialized;

        #region MonoBehaviour
        private void OnDestroy()
        {
            Match3Logic.OnStartGame -= HandleOnStartGame;
            StopAllCoroutines();
        }
        #endregion

        #region Public
        /// <summary>
        /// The layout becomes the game's world representation (when the scene has none) and the
        /// characters get their director.
        /// </summary>
        public void Initialize()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;

            if (Singleton<SWGame>.IsInstanceValid && SWGame.Instance.worldRepresentation == null)
            {
                SWGame.Instance.worldRepresentation = transform;
            }
            if (firstPlaneCamera == null)
            {
                firstPlaneCamera = GetComponentInChildren<Camera>();
            }
            if (firstPlaneCamera == null && Match3Manager.IsInstanceValid)
            {
                firstPlaneCamera = Match3Manager.Instance.layoutCamera;
            }
            if (FindObjectOfType<CharactersDirector>() == null)
            {
                GameObject director = new GameObject("CharactersDirector");
                director.transform.SetParent(transform, false);
                director.AddComponent<CharactersDirector>();
            }
            Match3Logic.OnStartGame += HandleOnStartGame;
        }

        /// <summary>
        /// Loads the characters of the level's next board (in place of the ones shown); onLoaded
        /// follows.
        /// </summary>
        public IEnumerator LoadNextCharacters(AbstractLevel level, Action onLoaded)
        {
            this.level = level;
            int board = nextBoard;
            nextBoard++;

            ClearCharacters();
            if (level != null && level.puzzle != null && board < level.puzzle.Count && level.puzzle[board] != null && level.puzzle[board].characters != null)
            {
                foreach (AbstractCharacterSerializer characterData in level.puzzle[board].characters)
                {
                    if (characterData != null && !string.IsNullOrEmpty(characterData.prefab))
                    {
                        yield return StartCoroutine(LoadCharacter(characterData, board));
                    }
                }
                if (level.puzzle[board].charactersTemplate != null)
                {
                    foreach (CharacterTemplate template in level.puzzle[board].charactersTemplate)
                    {
                        CreateCharacter(template);
                    }
                }
            }

            if (onLoaded != null)
            {
                onLoaded();
            }
        }
        #endregion

        #region Private
        private IEnumerator LoadCharacter(AbstractCharacterSerializer characterData, int board)
        {
            string prefabName = characterData.prefab;
            string bundle = CHARACTERS_BUNDLE_PREFIX + prefabName.ToLower();
            GameObject prefab = null;

            bool excluded = !DordaTo.IsInstanceValid || DordaTo.Instance.configuration == null || DordaTo.Instance.configuration.assetBundles == null
                || DordaTo.Instance.configuration.assetBundles.IsCharacterExcluded(bundle);
            if (!excluded)
            {
                yield return StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, prefabName.ToLower(), (GameObject obj) =>
                {
                    prefab = obj;
                });
            }
            if (prefab == null)
            {
                prefab = Resources.Load(prefabName) as GameObject;
            }
            if (prefab == null)
            {
                Debug.LogError("[BaseLayout] Character prefab not found: " + prefabName);
                yield break;
            }

            GameObject instance = Instantiate(prefab, GetSlot(characterData.position));
            instance.name = prefab.name;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            characters.Add(instance);

            CharacterBehaviour character = instance.GetComponentInChildren<CharacterBehaviour>();
            if (character != null)
            {
                character.InitComponent(characterData, board);
            }
        }

        private void CreateCharacter(CharacterTemplate template)
        {
            if (template == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(template.model) && Resources.Load<CharacterAnimator>(template.model) == null)
            {
                Debug.LogError("[BaseLayout] Character animator prefab not found: " + template.model);
                return;
            }
            GameObject instance = new GameObject(string.IsNullOrEmpty(template.name) ? template.templateName : template.name);
            instance.transform.SetParent(GetSlot(template.position), false);
            characters.Add(instance);
            Character character = instance.AddComponent<Character>();
            character.characterName = template.name;
            character.animatorPrefabName = template.model;
            character.InitComponent(template);
        }

        private Transform GetSlot(int position)
        {
            return position >= 0 && position < charactersSlots.Count && charactersSlots[position] != null ? charactersSlots[position] : transform;
        }

        private void ClearCharacters()
        {
            foreach (GameObject character in characters)
            {
                if (character != null)
                {
                    Destroy(character);
                }
            }
            characters.Clear();
        }

        /// <summary>
        /// A later board of the level brings its own characters.
        /// </summary>
        private void HandleOnStartGame(int boardIndex)
        {
            if (level != null && boardIndex >= nextBoard && level.puzzle != null && boardIndex < level.puzzle.Count)
            {
                nextBoard = boardIndex;
                StartCoroutine(LoadNextCharacters(level, null));
            }
        }
        #endregion
    }
}
