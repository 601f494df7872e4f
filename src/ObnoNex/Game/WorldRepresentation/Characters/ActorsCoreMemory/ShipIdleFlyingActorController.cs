/*
 * Idle flying ship whose Configure reads only the first entry, in any letter case. "shortflight"
 * sets the ShortFlight Animator bool. "still" sets Still and deactivates every engine object.
 * Other values change nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

using ElmeNex.Core;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
  public class ShipIdleFlyingActorController : AbstractIdleActorController
  {
    public List<GameObject> engineObjects;

    public override void Configure(List<string> _configuration)
    {
      if (!CheckConfigurationValid(_configuration))
      {
        return;
      }
      if (_configuration[0].ToLower() == "shortflight")
      {
        myAnimator.SetBool("ShortFlight", true);
      }
      else if (_configuration[0].ToLower() == "still")
      {
        myAnimator.SetBool("Still", true);
        DisableEngine();
      }
    }

    protected void DisableEngine()
    {
      foreach (var engine in engineObjects)
      {
        engine.SetActive(false);
      }
    }
  }
}
