/*
 * Turns board and turn events into named audio events. Awake subscribes five more static events
 * before the base class's setup runs, and OnDestroy removes them before the base teardown. The
 * overridden base handlers send fixed event names: some send several times, others send nothing.
 * Blocker regeneration goes through a one-frame delay, so requests raised in the same frame
 * produce one send.
 */
using ElmeNex.Core.Utils;
using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Respons to the Match3Logic events and calls the audio event for each one. The events triggered will not have
/// any control over the audio components, therefore it can not apply effects to the sounds.
/// </summary>
public class SwGameplayAudioEventsBroadcaster : GameplayAudioEventsBroadcaster {

	public string[] directionalAudioEvents;
	/// <summary>
	/// True while a delayed send is waiting for the next frame; requests made in that window send
	/// nothing.
	/// </summary>
	protected bool audioFlag;
	protected override void Awake ()
	{
		QuickSandBlockerTile.OnQuickSandTileDestroyed+=HandleOnQuickSandTileDestroyed;
		SurpriseBlockerTile.OnSurpriseBlockerTileDestroyed+=HandleOnSurpriseBlockerTileDestroyed;
		MetalGemBlockerTile.OnMetalGemBlockerTileDestroyed+=HandleOnMetalGemBlockerTileDestroyed;
		BlockerTile.OnHasBlockerRegenerated+=HandleOnHasBlockerRegenerated;
		BattleController.OnTurnChanged+=HandleOnTurnChanged;
		base.Awake ();
	}

	void HandleAction (MetalGemBlockerTile obj)
	{
	}
	protected override void OnDestroy ()
	{
		QuickSandBlockerTile.OnQuickSandTileDestroyed-=HandleOnQuickSandTileDestroyed;
		SurpriseBlockerTile.OnSurpriseBlockerTileDestroyed-=HandleOnSurpriseBlockerTileDestroyed;
		MetalGemBlockerTile.OnMetalGemBlockerTileDestroyed-=HandleOnMetalGemBlockerTileDestroyed;
		BlockerTile.OnHasBlockerRegenerated-=HandleOnHasBlockerRegenerated;
		BattleController.OnTurnChanged-=HandleOnTurnChanged;
		base.OnDestroy ();
	}
	
	void HandleOnQuickSandTileDestroyed (QuickSandBlockerTile obj)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_QuickSand_Destroyed"); 
	}
	void HandleOnSurpriseBlockerTileDestroyed (SurpriseBlockerTile obj)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_SurpriseBlocker_Destroyed"); 
	}
	void HandleOnMetalGemBlockerTileDestroyed (MetalGemBlockerTile obj)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_MetalGemBlocker_Destroyed"); 
	}
	
	void HandleOnHasBlockerRegenerated (BlockerTile obj)
	{
		// Regenerations in one frame collapse into one sound; e.g. three blockers regenerating
		// together give a single send on the next frame.
		StartCoroutine(WaitAndListenThisFrame("Board_Effect_RegenerateSand_Quicksand"));
	}
	/// <summary>
	/// Every turn change plays the same sound; state is not used.
	/// </summary>
	void HandleOnTurnChanged (BattleController.TurnStates state)
	{
		AudioEventsBroadcaster.SendAudioEvent("UI_ChangeTurn"); 
	}

	/// <summary>
	/// A coroutine runs synchronously up to its first yield, so the first caller sets audioFlag at
	/// once, waits one frame, sends and clears the flag. Callers that arrive while the flag is set
	/// only yield, and their event names are dropped.
	/// </summary>
	protected IEnumerator WaitAndListenThisFrame(string audioEvent){
		//Wait until the end of frame to play the sound of the different directional adjacent tiles separately with a levelTune in the volume
		if(!audioFlag){
			audioFlag = true;
			//Esperamos hasta casi el final del frame para poder escuchar complejo de directionales adjacentes
			yield return null;
			AudioEventsBroadcaster.SendAudioEvent(audioEvent);
			audioFlag = false;
		}else{
			yield return null;
		}
	}
	
	/// <summary>
	/// Maps 1..5 to the names of those TileTypes values; any other number gives an empty string.
	/// </summary>
	protected string ConvertTileTypeIntToTileTypeString(int type)
	{
		var result = string.Empty;
		switch (type)
		{
		case 1:
			result = ((TileTypes)1).ToString();
			break;
		case 2:
			result = ((TileTypes)2).ToString();
			break;
		case 3:
			result = ((TileTypes)3).ToString();
			break;
		case 4:
			result = ((TileTypes)4).ToString();
			break;
		case 5:
			result = ((TileTypes)5).ToString();
			break;
		default:
			break;
		}
		return result;
	}


	
	
	#region EVENT HANDLERS

	
	//Directional efects
	protected override void HandleOnDirectionalWithDirectionalDestroyed(AbstractTile directionalOne, AbstractTile directionalTwo)
	{
		// The same event is sent twice, once for each directional tile.
		AudioEventsBroadcaster.SendAudioEvent("Board_DirectionalActivate"); 
		AudioEventsBroadcaster.SendAudioEvent("Board_DirectionalActivate");
	}
	protected override void HandleOnCBombCBombDestroyed()
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_ColorBombColorBombDestroyed"); 
	}
	protected override void HandleOnDirectWithBombDestroyed()
	{
		// A directional-with-bomb combination sends the directional sound six times.
		for(int i=0;i<6;i++){
			AudioEventsBroadcaster.SendAudioEvent("Board_DirectionalActivate"); 
		}
	}

	protected override void HandleOnUserTilesSwitchBad(AbstractTile arg1, AbstractTile arg2)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_Switch_Back");
	}

	protected override void HandleOnUserStartedTilesSwitch(AbstractTile arg1, AbstractTile arg2)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_Switch_Forward");
	}

	/// <summary>
	/// This override and the next three are empty, so a completed fall, destroyed matches, a win or
	/// a loss send no sound from this class.
	/// </summary>
	protected override void HandleOnCompletedFall()
	{
	}

	protected override void HandleOnDestroyLastFoundMatches()
	{
	}

	protected override void HandleOnWinGame()
	{
	}

	protected override void HandleOnLoseGame()
	{
	}

	protected override void HandleOnBoardShuffleRequired()
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_BoardShuffleRequired");
	}
	
	protected override void HandleOnTileBounced (TileBounceEffect bounce)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_TileBounced");

	}

	#endregion

}
