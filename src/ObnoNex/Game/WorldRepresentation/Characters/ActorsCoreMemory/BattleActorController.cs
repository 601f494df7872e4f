/*
 * Battle actor that plays its serialized hit particle system when PlayHitParticle is called.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

using ElmeNex.Core;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
  public class BattleActorController : AbstractIdleActorController
  {
    [SerializeField]
    [Header("Fx")]
    [Space(5)]
    protected ParticleSystem hitParticle;

    public void PlayHitParticle()
    {
      hitParticle.Play();
    }
  }
}
