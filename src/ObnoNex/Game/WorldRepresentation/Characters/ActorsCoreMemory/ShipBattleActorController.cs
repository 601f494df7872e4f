/*
 * Battle ship actor that can explode. InitComponent makes one inactive copy of the explosion
 * prefab, parented under ExplosionDummy (or this transform) with zero local offset and this
 * object's layer. Explode creates that copy if it is missing, activates it, plays its particles
 * and sends the explosion audio event. Configure sets the Animator's Anim alt bool when the first
 * entry is "anim alt", in any letter case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ElmeNex.Core;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
  public class ShipBattleActorController : BattleActorController
  {
    [SerializeField]
    [Header("Explosion fx")]
    protected GameObject dieEffectPrefab;
    private GameObject explosionInstance;

    [SerializeField]
    protected Transform explosionDummy;
    /// <summary>
    /// Falls back to this transform when no dummy is assigned.
    /// </summary>
    public Transform ExplosionDummy
      { get { return explosionDummy ?? this.transform;} }

    [SerializeField]
    protected string explosionAudioEvent = "TieFighterExplosionLayout";

    protected override void InitComponent()
    {
      base.InitComponent();
      InitExplosion();
    }

    public override void Configure(List<string> _configuration)
    {
      if (!CheckConfigurationValid(_configuration))
      {
        return;
      }
      if (_configuration[0].ToLower() == "anim alt")
      {
        myAnimator.SetBool("Anim alt", true);
      }
    }

    private void InitExplosion()
    {
      if (dieEffectPrefab == null)
      {
        // Without a prefab nothing is created, and Explode then does nothing.
        return;
      }

      explosionInstance = Instantiate(dieEffectPrefab);
      explosionInstance.transform.SetParent(ExplosionDummy);
      explosionInstance.transform.localPosition = Vector3.zero;
      explosionInstance.layer = this.gameObject.layer;
      explosionInstance.SetActive(false);
    }

    public void Explode()
    {
      if (explosionInstance == null)
      {
        InitExplosion();
      }
      if (explosionInstance != null)
      {
        explosionInstance.SetActive(true);
        // Play(true) also plays the child particle systems of the first ParticleSystem found.
        explosionInstance.GetComponentInChildren<ParticleSystem>().Play(true);
        AudioEventsBroadcaster.SendAudioEvent(explosionAudioEvent, MasterSoundManager.EventOption.PLAY);
      }
    }
  }
}
