/*
 * Singleton that finds characters in the world representation by name and, for tutorials, sets
 * their counters and brings them to the front. HighlightCharacter either moves a character onto
 * the tutorials layer with its dedicated camera, or raises the depth of the camera rendering its
 * layer. It also reparents the character's UI counter to the upper canvas. The original depth,
 * layer and parent are stored in dictionaries and the name in a list. DarkenCharacter restores
 * those values and removes the entries, so it relies on an earlier highlight of the same
 * character.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Utils;
using ObnoNex;

public class TutorialWorldRepresentationController : Singleton<TutorialWorldRepresentationController>
{
    private const string LAYER_PERSPECTIVE_BACK_VFX_FRONT = "Perspective Background VFX Front";
    private const string LAYER_TUTORIALS = "TutorialsPerspectiveVFX";
    /// <summary>
    /// Depth given to a character's layer camera while highlighted, so it renders after cameras
    /// with lower depth.
    /// </summary>
    private const int CAMERA_DEPH_TUTORIALS = 55;

    public GameObject worldRepresentation;
    public Camera tutorialCharacterCamera;

    /// <summary>
    /// Names passed to HighlightCharacter, in order; a name highlighted twice appears twice.
    /// DarkenAllHighlightedCharacters walks this list.
    /// </summary>
    private List<string> highligterCharacterNames = new List<string>();
    /// <summary>
    /// Originals are keyed by camera or counter and stored only on the first highlight, so a
    /// repeated highlight cannot overwrite them with tutorial values.
    /// </summary>
    private Dictionary<Camera, float> characterCameraOriginalDepthByCamera = new Dictionary<Camera, float>();
    private Dictionary<UICounter, int> characterUICounterOriginalLayerByUICounter = new Dictionary<UICounter, int>();
    private Dictionary<UICounter, Transform> characterUICounterOriginalParentByUICounter = new Dictionary<UICounter, Transform>();

    private void Awake()
    {
        // Falls back to the game's world representation when none is assigned.
        if (worldRepresentation == null && SWGame.Instance.worldRepresentation != null) worldRepresentation = SWGame.Instance.worldRepresentation.gameObject;
    }

    public GameObject GetCharacter(string name)
    {
        if (worldRepresentation == null) return null;
        // Only active children are searched, since includeInactive is left at its default; the
        // search is repeated on every call.
        Character[] characters = worldRepresentation.GetComponentsInChildren<Character>();
        if (characters != null && characters.Length > 0)
        {
            for (int i = 0; i < characters.Length; ++i)
            {
                Character character = characters[i];
                // A match on either the characterName field or the GameObject name wins; the first
                // match in hierarchy order is returned.
                if ((character.characterName == name) || (character.gameObject.name == name))
                {
                    return character.gameObject;
                }
            }
        }
        // Fallback for objects without a Character component, matched by GameObject name only.
        var behaviours = worldRepresentation.GetComponentsInChildren<CharacterBehaviour>();
        if (behaviours == null) return null;
        for (int i = 0; i < behaviours.Length; ++i)
        {
            var behaviour = behaviours[i];
            if ((behaviour.gameObject.name == name))
            {
                return behaviour.gameObject;
            }
        }
        return null;
    }

    public void SetCharacterDestroyCurrentTiles(string characterName, int tilesNumber)
    {
        if (string.IsNullOrEmpty(characterName)) return;
        GameObject characterGameObject = GetCharacter(characterName);
        if (characterGameObject == null) return;

        // A CollectTileAction takes the value directly. Otherwise both the controller and the
        // counter panel must exist, or nothing is set.
        CollectTileAction cta = characterGameObject.GetComponentInChildren<CollectTileAction>();
        if (cta != null)
        {
            cta.SetCollectorValue(tilesNumber);
        }
        else
        {
            CollectTilesActionController ctac = characterGameObject.GetComponentInChildren<CollectTilesActionController>();
            UICounterPanelConfigurator uicpc = characterGameObject.GetComponentInChildren<UICounterPanelConfigurator>();
            if (ctac == null || uicpc == null) return;
            ctac.SetCurrentDestroyTiles(tilesNumber);
            uicpc.SetCurrentDestroyTiles(tilesNumber);
        }
    }

    public void SetCharacterActionCount(string characterName, CharacterActionType actionType, int count)
    {
        if (string.IsNullOrEmpty(characterName)) return;
        GameObject characterGameObject = GetCharacter(characterName);
        // Unlike SetCharacterDestroyCurrentTiles, a missing character is logged here.
        if (characterGameObject == null)
        {
            Debug.LogError(string.Format("[TutorialWorldRepresentationController] character {0} doesn't exists", characterName));
            return;
        }

        switch (actionType)
        {
            case CharacterActionType.COLLECTTILEACTION:
                CollectTileAction collectTileAction = characterGameObject.GetComponentInChildren<CollectTileAction>();
                if (collectTileAction != null)
                {
                    collectTileAction.SetCollectorValue(count);
                }
                else
                {
                    Debug.LogError(string.Format("[TutorialWorldRepresentationController] character {0} isn't {1} type", characterName, actionType.ToString()));
                }
                break;
            case CharacterActionType.MATCHESACTION:
                MatchesListenerAction matchesListenerAction = characterGameObject.GetComponentInChildren<MatchesListenerAction>();
                if (matchesListenerAction != null)
                {
                    matchesListenerAction.SetTargetCount(count);
                }
                else
                {
                    Debug.LogError(string.Format("[TutorialWorldRepresentationController] character {0} isn't {1} type", characterName, actionType.ToString()));
                }
                break;
            case CharacterActionType.TURNACTION:
                TurnActionController turnActionController = characterGameObject.GetComponentInChildren<TurnActionController>();
                UICounterPanelConfigurator uiCounterPanelConfigurator = characterGameObject.GetComponentInChildren<UICounterPanelConfigurator>();
                WaitForBoardEventAction waitForBoardEventAction = characterGameObject.GetComponentInChildren<WaitForBoardEventAction>();

                // Each of the three turn components is updated on its own if present, so a
                // character with only some of them still gets the count.
                if (turnActionController != null)
                {
                    turnActionController.SetTurnsNumber(count);
                }
                if (uiCounterPanelConfigurator != null)
                {
                    uiCounterPanelConfigurator.SetCurrentTurns(count);
                }
                if (waitForBoardEventAction != null)
                {
                    waitForBoardEventAction.SetCurrentTurns(count);
                }
                break;
            // Other action types change nothing and log nothing.
            default:
                break;
        }
    }

    public void SetCharacterTurnNumber(string characterName, int turnNumber)
    {
        if (string.IsNullOrEmpty(characterName)) return;
        GameObject characterGameObject = GetCharacter(characterName);
        if (characterGameObject == null) return;

        TurnActionController turnActionController = characterGameObject.GetComponentInChildren<TurnActionController>();
        UICounterPanelConfigurator uiCounterPanelConfigurator = characterGameObject.GetComponentInChildren<UICounterPanelConfigurator>();
        WaitForBoardEventAction waitForBoardEventAction = characterGameObject.GetComponentInChildren<WaitForBoardEventAction>();

        if (turnActionController != null)
        {
            turnActionController.SetTurnsNumber(turnNumber);
        }
        if (uiCounterPanelConfigurator != null)
        {
            uiCounterPanelConfigurator.SetCurrentTurns(turnNumber);
        }
        if (waitForBoardEventAction != null)
        {
            waitForBoardEventAction.SetCurrentTurns(turnNumber);
        }
    }

    public int GetCharacterCurrentTurns(string characterName)
    {
        // Returns -1 for a missing name, character or counter panel, so the return value alone
        // does not tell these cases apart.
        if (string.IsNullOrEmpty(characterName)) return -1;
        GameObject characterGameObject = GetCharacter(characterName);
        if (characterGameObject == null) return -1;

        UICounterPanelConfigurator uiCounterPanelConfigurator = characterGameObject.GetComponentInChildren<UICounterPanelConfigurator>();
        if (uiCounterPanelConfigurator == null) return -1;
        return uiCounterPanelConfigurator.GetCurrentTurns();
    }

    public List<AbstractBaseBehaviour> GetCharacterBehaviours(string characterName)
    {
        if (string.IsNullOrEmpty(characterName)) return null;
        GameObject characterGameObject = GetCharacter(characterName);
        if (characterGameObject == null) return null;

        // Components are collected from the character's hierarchy and returned as a new list.
        AbstractBaseBehaviour[] behaviours = characterGameObject.GetComponentsInChildren<AbstractBaseBehaviour>();
        if (behaviours == null) return null;
        return new List<AbstractBaseBehaviour>(behaviours);
    }

    public void HighlightCharacter(string characterName)
    {
        if (string.IsNullOrEmpty(characterName)) return;
        GameObject characterGameObject = GetCharacter(characterName);
        if (characterGameObject == null)
        {
            Debug.LogError(string.Format("[TutorialWorldRepresentationController] character {0} doesn't exists", characterName));
            return;
        }

        // The layer of the character's animator object decides which highlight path is taken.
        int characterLayer = GetCharacterLayer(characterGameObject);
        string layerName = LayerMask.LayerToName(characterLayer);

        // Characters on the perspective VFX layer move wholesale onto the tutorial layer and are
        // drawn by the tutorial camera. Others keep their layer, and the camera rendering that
        // layer is raised to depth 55.
        if (layerName == LAYER_PERSPECTIVE_BACK_VFX_FRONT)
        {
            ActivateTutorialCharacterCamera();
            characterGameObject.SetLayerRecursively(LAYER_TUTORIALS);
        }
        else
        {
            Camera characterCamera = RenneZoUtils.Instance.GetCameraLayer(characterLayer, false);
            // The original depth is stored once: a camera at depth 10 highlighted twice still
            // records 10, not 55.
            if (!characterCameraOriginalDepthByCamera.ContainsKey(characterCamera)) characterCameraOriginalDepthByCamera.Add(characterCamera, characterCamera.depth);
            characterCamera.depth = CAMERA_DEPH_TUTORIALS;
        }

        UICounter characterUICounter = GetCharacterUICounter(characterGameObject);
        if (characterUICounter != null)
        {
            // The counter takes the upper canvas's layer and parent so it is drawn with that
            // canvas; its originals are stored once, as with camera depth.
            GameObject upperCanvas = SWGame.Instance.UI.upperCanvas;
            if (!characterUICounterOriginalLayerByUICounter.ContainsKey(characterUICounter)) characterUICounterOriginalLayerByUICounter.Add(characterUICounter, characterUICounter.gameObject.layer);
            if (!characterUICounterOriginalParentByUICounter.ContainsKey(characterUICounter)) characterUICounterOriginalParentByUICounter.Add(characterUICounter, characterUICounter.transform.parent);
            characterUICounter.gameObject.layer = upperCanvas.layer;
            characterUICounter.transform.SetParent(upperCanvas.transform);
        }

        // Added even if already present, so DarkenAllHighlightedCharacters attempts one darken per
        // highlight.
        highligterCharacterNames.Add(characterName);
    }

    public void DarkenCharacter(string characterName)
    {
        if (string.IsNullOrEmpty(characterName)) return;
        GameObject characterGameObject = GetCharacter(characterName);
        if (characterGameObject == null)
        {
            Debug.LogError(string.Format("[TutorialWorldRepresentationController] character {0} doesn't exists", characterName));
            return;
        }

        int characterLayer = GetCharacterLayer(characterGameObject);
        string layerName = LayerMask.LayerToName(characterLayer);

        // Returns the character to the perspective VFX layer and deactivates the tutorial camera
        // whenever such a character is darkened.
        if (layerName == LAYER_TUTORIALS)
        {
            characterGameObject.SetLayerRecursively(LAYER_PERSPECTIVE_BACK_VFX_FRONT);
            DeactivateTutorialCharacterCamera();
        }
        else
        {
            Camera characterCamera = RenneZoUtils.Instance.GetCameraLayer(characterLayer, false);
            float originalDepth;
            // If no depth is stored, the error is logged and the method returns before touching
            // the counter, so the name stays in the highlighted list.
            if (characterCamera != null && characterCameraOriginalDepthByCamera.TryGetValue(characterCamera, out originalDepth))
            {
                characterCamera.depth = originalDepth;
                characterCameraOriginalDepthByCamera.Remove(characterCamera);
            }
            else
            {
                Debug.LogError(string.Format("[TutorialWorldRepresentationController] character {0} can't restore camera depth.", characterName));
                return;
            }
        }

        UICounter characterUICounter = GetCharacterUICounter(characterGameObject);
        if (characterUICounter != null)
        {
            int originalLayer;
            // Each restore step returns on failure, so the layer can be restored while the parent
            // is not.
            if (characterUICounterOriginalLayerByUICounter.TryGetValue(characterUICounter, out originalLayer))
            {
                characterUICounter.gameObject.layer = originalLayer;
                characterUICounterOriginalLayerByUICounter.Remove(characterUICounter);
            }
            else
            {
                Debug.LogError(string.Format("[TutorialWorldRepresentationController] character {0} can't restore ui counter layer.", characterName));
                return;
            }
            Transform originalParent;
            if (characterUICounterOriginalParentByUICounter.TryGetValue(characterUICounter, out originalParent))
            {
                characterUICounter.transform.SetParent(originalParent);
                characterUICounterOriginalParentByUICounter.Remove(characterUICounter);
            }
            else
            {
                Debug.LogError(string.Format("[TutorialWorldRepresentationController] character {0} can't restore ui counter parent.", characterName));
                return;
            }
        }

        // List.Remove drops only the first occurrence of a name highlighted more than once.
        if (highligterCharacterNames.Contains(characterName)) highligterCharacterNames.Remove(characterName);
    }

    public void DarkenAllHighlightedCharacters()
    {
        // Walking from the end keeps unvisited indexes valid as DarkenCharacter removes names; a
        // failed darken leaves its name, and the loop still ends after Count steps.
        for (int i = highligterCharacterNames.Count - 1; i >= 0; --i)
        {
            DarkenCharacter(highligterCharacterNames[i]);
        }
    }

    private void ActivateTutorialCharacterCamera()
    {
        if (tutorialCharacterCamera != null) tutorialCharacterCamera.gameObject.SetActive(true);
    }

    private void DeactivateTutorialCharacterCamera()
    {
        if (tutorialCharacterCamera != null) tutorialCharacterCamera.gameObject.SetActive(false);
    }

    private int GetCharacterLayer(GameObject characterGameObject)
    {
        Character character = characterGameObject.GetComponent<Character>();
        // Returns -1 for objects matched only through CharacterBehaviour, which have no Character
        // component on themselves.
        if (character == null) return -1;
        // The animator object's layer is used, not the root's layer.
        return character.Animator.gameObject.layer;
    }

    private UICounter GetCharacterUICounter(GameObject characterGameObject)
    {
        // The first IUICounterOwner in the hierarchy supplies the counter. Characters without one
        // skip the counter steps in highlight and darken.
        IUICounterOwner uiCounterOwner = characterGameObject.GetComponentInChildren<IUICounterOwner>();
        if (uiCounterOwner == null) return null;
        return uiCounterOwner.GetUICounter();
    }
}
