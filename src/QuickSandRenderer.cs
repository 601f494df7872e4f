/*
 * Draws a quicksand blocker with two kinds of layers: regenerating layers shown as one sprite
 * chosen by their count, and non-regenerating layers shown as a stack of sprite renderers hidden
 * from the top index down. Init reads the layer counts and owner tile, picks the stack's sprites
 * and subscribes to the regenerator's one-turn-to-regen event, which OnDestroy removes. Hits
 * remove regenerating layers first and regen adds them back; both refresh the graphic through
 * SetGraphicToShow and cancel the looping pre-regen effect started by the event or by
 * OneTurnFromRegenerating. One-shot particles are copied into the FX pool and destroyed after
 * three seconds.
 */
using ElmeNex.Core.Utils;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.Rendering;

public class QuickSandRenderer : AbstractBlockerRenderer
{
    public float topLayerRegenAnimTime = 0.2f;
    public Sprite[] sandSprites;
    public Sprite[] nonRegenSprites;
    public SpriteRenderer[] nonRegenSpriteRenderers;

    [SerializeField]
    private GameObject regenHitParticle;
    [SerializeField]
    private GameObject nonRegenHitParticle;

    public GameObject regenParticle;
    public GameObject readyToRegenParticle;
    public GameObject destroyEffectParticle;
    public SpriteRenderer topLayerAppearRenderer;

    /// <summary>
    /// Regenerating layers left; once this is zero RegenBlocker does nothing, so a blocker that
    /// lost all of them never grows back.
    /// </summary>
    protected int layersRegen;
    protected int layersNonRegen;
    protected int totalLayers;
    /// <summary>
    /// Live ready-to-regen effect, or null; at most one exists at a time.
    /// </summary>
    protected GameObject preRegenPart;

    public string removeAudioEvent = "Quicksand_Remove";
    
    /// <summary>
    /// Asset bundle key format; {0} takes the current map name in lower case.
    /// </summary>
    protected const string QUICKSAND_KEY = "tiles/{0}/quicksand";

    // Use this for initialization
    protected override void Start ()
	{
        base.Start();
                
	}

    void OnDestroy()
    {
        // Removes the static event handler so the controller stops calling into a destroyed
        // renderer.
        BlockersRegeneratorController.OnBlockerIsOneTurnToRegen -= HandleOnBlockerIsOneTurnToRegen;
    }

    public override void Init(params object[] initParameters)
    {
        // Parameter layout: index 0 total layers, index 2 non-regenerating layers, index 3 the
        // owning tile.
        totalLayers = (int)initParameters[0];                
        layersNonRegen = (int) initParameters[2];
        ownerTile = (AbstractTile)initParameters[3];
        layersRegen = totalLayers - layersNonRegen;
        preRegenPart = null;
        
        if (layersNonRegen > totalLayers)
            layersNonRegen = totalLayers;

        for (int i = 0; i < nonRegenSpriteRenderers.Length; i++)
        {                        
            // Each stack renderer gets sprite i or i+3 with roughly even chance, so
            // nonRegenSprites needs at least three more entries than there are renderers; renderer
            // 1 gets entry 1 or 4.
            nonRegenSpriteRenderers[i].sprite = nonRegenSprites[i + (Random.Range(0, 10000) % 2 == 0 ? 0 : 3)];
        }

        // Hides stack renderers whose index is at or above the non-regenerating count; with 2 such
        // layers and 3 renderers only index 2 is hidden.
        for (int i = nonRegenSpriteRenderers.Length-1; i >=0; i--)
        {
            if (layersNonRegen > i)
                continue;
            
            if (nonRegenSpriteRenderers[i].gameObject.activeSelf)
                nonRegenSpriteRenderers[i].gameObject.SetActive(false);
        }                
        
        SetGraphicToShow();

        BlockersRegeneratorController.OnBlockerIsOneTurnToRegen += HandleOnBlockerIsOneTurnToRegen;
    }

    void UpdateSprites()
    {

        // Replaces each sprite with the atlas sprite of the same name, so the arrays must already
        // hold sprites whose names exist in the atlas.
        for (int i = 0; i < this.sandSprites.Length; i++)
        {
            this.sandSprites[i] = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(this.sandSprites[i].name);
        }
        for (int i = 0; i < this.nonRegenSprites.Length; i++)
        {
            this.nonRegenSprites[i] = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(this.nonRegenSprites[i].name);
        }
    }

    IEnumerator UpdateParticles()
    {
        string bundle = string.Format(QUICKSAND_KEY, DordaTo.Instance.memoryCard.user.GetCurrentMap().ToLower());

        // When this map's prefabs are excluded from bundles, the currently assigned particles stay
        // in use.
        if (DordaTo.Instance.configuration.assetBundles.IsPrefabsExcluded(bundle))
            yield break;

         // Loads run one after another; each replaces a particle prefab only when the bundle
         // returns an object for that prefab's name, otherwise the current one is kept.
         yield return StartCoroutine(StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, regenParticle.name, (go) =>
                                                                                    {
                                                                                        if (go != null)
                                                                                            regenParticle = go;
                                                                                    }));
        
        yield return StartCoroutine(StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, regenHitParticle.name, (go) =>
                                                                                {
                                                                                    if (go != null)
                                                                                        regenHitParticle = go;
                                                                                }));

        yield return StartCoroutine(StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, nonRegenHitParticle.name, (go) =>
                                                                                   {
                                                                                       if (go != null)
                                                                                           nonRegenHitParticle = go;
                                                                                   }));

        yield return StartCoroutine(StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, readyToRegenParticle.name, (go) =>
                                                                                {
                                                                                    if (go != null)
                                                                                        readyToRegenParticle = go;
                                                                                }));

        yield return StartCoroutine(StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, destroyEffectParticle.name, (go) =>
                                                                                {
                                                                                    if (go != null)
                                                                                        destroyEffectParticle = go;
                                                                                }));
    }

    public override void HitBlocker()
    {
        // Regenerating layers go first; with 2 regenerating and 1 non-regenerating layer, the
        // third hit is the first to reach the stack and also fires the destroy effect.
        if (layersRegen > 0)
        {
            LaunchParticle(regenHitParticle);
            layersRegen--;
        }
        else
        {
            LaunchParticle(nonRegenHitParticle);
            layersNonRegen--;
            if(layersNonRegen == 0)
                LaunchParticle(destroyEffectParticle);
        }

        AudioEventsBroadcaster.SendAudioEvent(this.removeAudioEvent, MasterSoundManager.EventOption.PLAY);
        
        // Once no layers remain the graphic is left as it is.
        if(layersRegen + layersNonRegen > 0)
            SetGraphicToShow();

        StopPreRegenerateEffect();
    }

    public override void RegenBlocker()
    {
        if (layersRegen > 0)
        {
            layersRegen++;
            LaunchParticle(regenParticle);
               
            // Reaching the number of sand sprites means the top layer is back, so the overlay
            // fades in and the sprite is swapped at the end of that animation instead of now.
            if (layersRegen == this.sandSprites.Length)
                StartCoroutine(AnimateTopLayerRegeneration());
            else
                SetGraphicToShow();
            StopPreRegenerateEffect();
        }
    }

    public override void SilentChangeOfLayers(int newLayers)
    {
        // Sets only the regenerating count, with no particles or sound.
        layersRegen = newLayers;
        SetGraphicToShow();
        StopPreRegenerateEffect();
    }

    public override void OneTurnFromRegenerating()
    {
        base.OneTurnFromRegenerating();
        // Starts the warning only while regenerating layers remain and the blocker is below its
        // full layer count.
        if (layersRegen > 0 && layersRegen + layersNonRegen < totalLayers)
            StartPreRegenerateEffect();
    }

    void HandleOnBlockerIsOneTurnToRegen(BlockerTile obj)
    {
        // Only the event for the owner tile starts the effect; unlike OneTurnFromRegenerating this
        // path does not check layer counts.
        if (obj == ownerTile)
            StartPreRegenerateEffect();
    }

    protected void SetGraphicToShow ()
    {
        // The sprite index is the count minus one, so 2 regenerating layers show sandSprites[1].
        // When the count reaches zero, the first call only disables the main sprite; later calls
        // hide stack renderers at or above the remaining non-regenerating count.
        if(layersRegen>0)
        {            
            spriteRenderer.sprite = sandSprites[layersRegen - 1];
        }
        else if(spriteRenderer.enabled)
        {
            spriteRenderer.enabled = false;          
        }
        else
        {
            for (int i = nonRegenSpriteRenderers.Length - 1; i >= 0; i--)
            {
                if (layersNonRegen > i)
                    continue;
                
                if (nonRegenSpriteRenderers[i].gameObject.activeSelf)
                    nonRegenSpriteRenderers[i].gameObject.SetActive(false);
            }
        }
    }

    protected IEnumerator AnimateTopLayerRegeneration()
    {
        float value = 0;
        float originTime = Time.fixedTime;
        while (value < 1)
        {
            float currentTime = Time.fixedTime - originTime;
            // Lerp clamps to 1, so the overlay's _Alpha rises linearly over one second of
            // fixedTime and then the loop ends.
            value =  Mathf.Lerp(0, 1, currentTime);
            if (topLayerAppearRenderer != null && topLayerAppearRenderer.material != null)
            {
                topLayerAppearRenderer.material.SetFloat("_Alpha", value);
            }
            yield return null;
        } 

        yield return new WaitForSeconds(topLayerRegenAnimTime);

        // Checked again because the layer count may have changed during the wait.
        if (layersRegen > 0)
            spriteRenderer.sprite = sandSprites[layersRegen - 1];
        if (topLayerAppearRenderer != null && topLayerAppearRenderer.material != null)
        {
            topLayerAppearRenderer.material.SetFloat("_Alpha", 0f);
        }
    }

    protected void StartPreRegenerateEffect()
    {
        if(preRegenPart == null)
        {
            preRegenPart = Instantiate(this.readyToRegenParticle);
            preRegenPart.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
            preRegenPart.transform.position = transform.position;
        }
    }

    protected void StopPreRegenerateEffect()
    {
        if(preRegenPart != null)
        {
            var particleEmmitors = preRegenPart.GetComponentsInChildren<ParticleSystem>();
            foreach (var partSys in particleEmmitors)
            {
                var emm = partSys.emission;
                // Stopping emission instead of destroying at once lets particles already emitted
                // finish before the object is removed three seconds later.
                emm.rate = new ParticleSystem.MinMaxCurve() { constantMin = 0, constantMax = 0 };
            }
            Destroy(preRegenPart, 3);
            // Cleared so the next start creates a fresh effect while this one fades out.
            preRegenPart = null;
        }
    }

    protected void LaunchParticle(GameObject goParticle)
    {
        if (goParticle != null)
        {
            GameObject pDestroyed = (GameObject)Instantiate(goParticle);
            pDestroyed.transform.parent = Singleton<Match3Manager>.Instance.fxPool;
            pDestroyed.transform.position = transform.position;
            // Activated explicitly so the copy plays even if the prefab is stored inactive.
            pDestroyed.SetActive(true);
            Destroy(pDestroyed,3);
        }
    }

}
