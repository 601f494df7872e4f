/*
 * Animator base for a character. InitController hooks into the update manager and loads a renderer
 * prefab, either from Resources or asynchronously from an asset bundle. The prefab is instantiated
 * as a child, and the subclass finishes setup in InitCustomRenderer. Anchor transforms left empty
 * in the inspector are filled from the model's RootInformation. Helpers read shared temporal data
 * from the character's actions, spawn board effects from bundles, and let animator code end the
 * current action.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using System;
using UnityEngine;

public abstract partial class CharacterAnimator : CharacterController
{
    #region Variables

    private const string defaultLayer = "FirstLayer";

    [Header("Character Renderer")]
    public string rendererPrefab;
    /// <summary>
    /// When this is empty, or the app configuration excludes its prefabs, the renderer is loaded
    /// from Resources instead.
    /// </summary>
    public string rendererBundle;

    [Space]
    public Vector2 sizeOnBoard = new Vector2(1, 1);

    // board stuffs
    [Space]
    public Transform UITransform;
    public Transform characterTranform;
    public Transform spawnTransform;

    protected GameObject modelGo;
    protected RootInformation rootInformation;

    private Animator myAnimator;


    /// <summary>
    /// Set true in this class only when there is no renderer prefab to load.
    /// </summary>
    public bool wasRendererInitializated { get; protected set; }

    #endregion

    #region Initialization and Destroy Methods

    public override void InitController(Character _character)
    {
        base.InitController(_character);
        InitUpdateController(_character);

        // Through a bundle the renderer arrives later in a callback, so InitCustomRenderer can run
        // after InitController returns. If the prefab is not found, InitCustomRenderer is not
        // called.
        if (!string.IsNullOrEmpty(rendererPrefab))
        {
            LoadRenderer();
        }
        else
        {
            wasRendererInitializated = true;
            InitCustomRenderer();
        }
    }

    private void LoadRenderer()
    {
        if(string.IsNullOrEmpty(rendererBundle) || Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(rendererBundle))
        {
            GameObject characterRenderer = Resources.Load<GameObject>(rendererPrefab);
            if (characterRenderer != null)
            {
                InitRenderer(characterRenderer);
            }
        }
        else
        {
            StarWarsUtils.Instance.GetAssetFromBundleAsync<GameObject>(rendererBundle, rendererPrefab, (go) =>
            {
                if (go != null)
                {
                    InitRenderer(go);
                }
            });
        }
    }

    private void InitRenderer(GameObject renderer)
    {
        modelGo = Instantiate<GameObject>(renderer, transform);
        modelGo.name = rendererPrefab;

        // Copies the prefab root's transform values onto the instance as local values.
        modelGo.transform.localPosition = renderer.transform.position;
        modelGo.transform.localScale = renderer.transform.localScale;
        modelGo.transform.localRotation = renderer.transform.rotation;
        // The model prefab needs a RootInformation component for the anchor lookups below.
        rootInformation = modelGo.GetComponent<RootInformation>();
        rootInformation.InitComponent();

        // Anchors assigned in the inspector take priority over the model's.
        if (UITransform == null)
        {
            UITransform = rootInformation.GetUITransform();
        }
        if (characterTranform == null)
        {
            characterTranform = rootInformation.GetCharacterTransform();
        }
        if (spawnTransform == null)
        {
            spawnTransform = rootInformation.GetSpawnTransform();
        }

        InitCustomRenderer();
    }


    protected abstract void InitCustomRenderer();

    #endregion

    #region Public and Overrdien Methods

    public Animator MyAnimator
    {
        get
        {
            if (myAnimator == null)
            {
                myAnimator = GetComponentInChildren<Animator>();
            }
            return myAnimator;
        }
    }


    // a method to get from what we know of the character's actions the temporal data
    protected T GetTemporalData<T>(string key, T defaultValue = default(T))
    {
        // Any missing link in the chain, or an absent key, yields defaultValue.
        object value = (MyCharacter != null && MyCharacter.Actions != null && MyCharacter.Actions.LogicData != null && MyCharacter.Actions.LogicData.ContainsKey(key)) ? MyCharacter.Actions.LogicData[key] : null;
        // The stored object is cast to T, so its type must match exactly; for example, a boxed int
        // read as float throws.
        T finalValue = value != null ? (T)value : defaultValue;
        return finalValue;
    }

    protected T GetTemporalData<T>(AbstractAction.AbstractActionData.ActionKey boardKey, T defaultValue = default(T))
    {
        string key = AbstractAction.GetKeyString(boardKey);
        return GetTemporalData<T>(key, defaultValue);
    }

    /// <summary>
    /// Each path ends in one callback call. The callback gets null when a name is missing, the
    /// prefab isn't found or the prefab has no BoardEffect. The effect is instantiated without a
    /// parent.
    /// </summary>
    protected void InstantiateBoardEffect(string bundle, string effectPrefabName, Action<BoardEffect> callback, bool activated = true)
    {
        if (!string.IsNullOrEmpty(effectPrefabName) && !string.IsNullOrEmpty(bundle))
        {
            StarWarsUtils.Instance.GetAssetFromBundleAsync<GameObject>(bundle, effectPrefabName, (go) =>
            {
                if (go != null)
                {
                    BoardEffect effect = Instantiate<GameObject>(go).GetComponent<BoardEffect>();
                    if (effect != null)
                    {
                        effect.gameObject.SetActive(activated);
                        if (callback != null)
                        {
                            callback(effect);
                        }
                    }
                    else
                    {
                        Debug.LogError("Effect is null");
                        if (callback != null)
                        {
                            callback(null);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Effect Prefab is null: " + effectPrefabName);
                    if (callback != null)
                    {
                        callback(null);
                    }
                }
            });
        }
        else
        {
            if (callback != null)
            {
                callback(null);
            }
        }
    }

    /// <summary>
    /// Lets animator code end ManualFinish actions; RaiseOnFinishAction ignores an action that
    /// isn't executing.
    /// </summary>
    protected void RaiseManualFinish()
    {
        if(MyCharacter != null && MyCharacter.Actions != null && MyCharacter.Actions.CurrentAction != null)
        {
            MyCharacter.Actions.CurrentAction.RaiseOnFinishAction();
        }
    }

    #endregion
}
