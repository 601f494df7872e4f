/*
 * Board actor that plays its Expand animation trigger when the board extender announces it is
 * about to wake the expandable board pieces, calling Unsubscribe first. It subscribes in
 * InitComponent and removes the handler in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

using ElmeNex.Core;
using ElmeNex.Core.Utils;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
  public class InBoardActorController : AbstractIdleActorController
  {
    [Header("InBoard Configuration")]
    public string onExpand = "Expand";

    protected override void InitComponent()
    {
      base.InitComponent();
      BoardExtenderController.OnPreAwakeAllExpandableBoardPieces += HandleOnPreAwakeAllExpandableBoardPieces;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();

      BoardExtenderController.OnPreAwakeAllExpandableBoardPieces -= HandleOnPreAwakeAllExpandableBoardPieces;
    }

    /// <summary>
    /// Virtual so subclasses can react differently; the board piece list is not used here.
    /// </summary>
    public virtual void HandleOnPreAwakeAllExpandableBoardPieces(List<ExpandableBoardPiece> boardPieces)
    {
      Unsubscribe();
      myAnimator.SetTrigger(onExpand);
    }
  }
}
