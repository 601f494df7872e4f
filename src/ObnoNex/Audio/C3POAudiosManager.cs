/*
 * Plays voice-over lines in response to gameplay and shop events, tracks one current line, and
 * keeps per-user flags in PlayerPrefs. InitComponent subscribes the handlers and OnDestroy removes
 * them. Each handler picks an event name and routes it through PlayVO (stops the previous line,
 * skips repeats), PlayVORandom (chance-gated) or PlayIfNeeded (once per PlayerPrefs key). Play
 * checks that the event exists and sends it after a delay through a utility timer. A language
 * change sets the VO mute state from the stored preference or, if there is none, from the
 * disableOnLanguage list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using Core.Json.Levels;
using Core.Json;
using ObnoNex.AppManager;
using UnityEngine.SocialPlatforms;
using ObnoNex.UI.Windows;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.DroidBay;
using ObnoNex.blackBoard;

namespace ObnoNex.Audio
{
	public class C3POAudiosManager : MonoBehaviour
	{
		/// <summary>
		/// Languages, matched by the enum's ToString against the language string, that mute VO when
		/// no stored preference exists.
		/// </summary>
		public List<Localization.ForceLanguagesEnum> disableOnLanguage;
		/// <summary>
		/// Stores 1 for VO on and 0 for muted; an absent key means no choice has been made yet.
		/// </summary>
		const string playerPrefskey_VO = "Sound_VO_Enabled";
		/// <summary>
		/// Name of the current line, empty when none; PlayVO and StopVO use it to skip repeats and
		/// to stop the previous line.
		/// </summary>
		string lastVOEvent = string.Empty;
		private bool isEnabled = true;
		public bool IsEnabled { get { return isEnabled;} }

		public void InitComponent(){
			PowerUpEffect.OnPUPUsed += PowerUpEffect_OnPUPUsed;
			PaymentsManager.OnVirtualItemAdded += PaymentsManager_OnVirtualItemAdded;
			AbstractLevelButton.OnNewAnimatedStars += AbstractLevelButton_OnNewAnimatedStars;
			MoreLivesWindowConfigurator.OnShowNoLifesPopup += MoreLivesWindowConfigurator_OnShowNoLifesPopup;
			SoftLosePanelWindowLogic.OnSoftLoseGame += SoftLosePanelWindowLogic_OnSoftLoseGame;
			SoftLosePanelWindowLogic.OnLoseGame += SoftLosePanelWindowLogic_OnLoseGame;
			Match3Logic.OnWinGame += Match3Logic_OnWinGame;
			DroidBayFSM.OnStartLoadingPlanet += DroidBayFSM_OnStartLoadingPlanet;
			Localization.OnLanguageSetted+=HandleOnLanguageSetted;
			// Leaves VO unmuted until a language is set and HandleOnLanguageSetted decides.
			isEnabled = false;
			Singleton<MasterSoundManager>.Instance.SetVOMute(false);
		}

		void HandleOnLanguageSetted (string language)
		{
			// With no stored key, muting comes from the language list and nothing is written to
			// PlayerPrefs, so the language rule applies again on the next language change. Once a
			// preference is stored, it is reapplied instead.
			bool exitsKey = PlayerPrefs.HasKey(playerPrefskey_VO);
			if(!exitsKey){
				bool muteByLanguage = false;
				for (int i = 0; i < disableOnLanguage.Count; i++) {
					Localization.ForceLanguagesEnum _enum = disableOnLanguage [i];
					if(_enum.ToString().Equals(language)){
						isEnabled=false;
						muteByLanguage = true;
						Debug.LogWarning("DISABLE VO BY LANGUAGE!!!!!");
						break;
					}
				}
				if(Singleton<MasterSoundManager>.IsInstanceValid){
					Singleton<MasterSoundManager>.Instance.SetVOMute(muteByLanguage);
				}
			}else{
				//set value: muted
				SetVOMuted( this.IsVOMuted ());
			}


		}

		private void OnDestroy () {
			PowerUpEffect.OnPUPUsed -= PowerUpEffect_OnPUPUsed;
			PaymentsManager.OnVirtualItemAdded -= PaymentsManager_OnVirtualItemAdded;
			AbstractLevelButton.OnNewAnimatedStars -= AbstractLevelButton_OnNewAnimatedStars;
			MoreLivesWindowConfigurator.OnShowNoLifesPopup -= MoreLivesWindowConfigurator_OnShowNoLifesPopup;
			SoftLosePanelWindowLogic.OnSoftLoseGame -= SoftLosePanelWindowLogic_OnSoftLoseGame;
			SoftLosePanelWindowLogic.OnLoseGame -= SoftLosePanelWindowLogic_OnLoseGame;
			Match3Logic.OnWinGame -= Match3Logic_OnWinGame;
			DroidBayFSM.OnStartLoadingPlanet -= DroidBayFSM_OnStartLoadingPlanet;
			Localization.OnLanguageSetted-=HandleOnLanguageSetted;
		}

		public bool IsVOMuted(){
			// A missing key defaults to 1, so VO counts as unmuted until SetVOMuted(true) stores
			// 0.
			int enabled =  PlayerPrefs.GetInt(playerPrefskey_VO,1);
			return enabled == 0;
		}
		public void SetVOMuted(bool muted){
			if(Singleton<MasterSoundManager>.IsInstanceValid){
				Singleton<MasterSoundManager>.Instance.SetVOMute(muted);
			}
			// The preference is saved even when no MasterSoundManager exists to apply it.
			PlayerPrefs.SetInt(playerPrefskey_VO, muted? 0 : 1);
		}

		private void PlayVORandom(string key,int percent_0_100,float delay = 0){
			if(percent_0_100>0){
				// Range(0, 101) yields 0..100 inclusive. For a percent of 60, the line plays when
				// rnd is 0..60, which is 61 of 101 outcomes (about 60.4%). A percent of 100 always
				// plays; 0 or less never does.
				int rnd = UnityEngine.Random.Range(0, 101);
				if(percent_0_100 >= rnd){
					PlayVO (key,delay);
				}
			}
		}
		public void PlayVO(string audioEvent, float delay = 0){
			// Asking for the line that is already current does nothing. Otherwise the previous
			// line is stopped with the same delay before the new one is queued, and lastVOEvent is
			// updated at once, even though Play sends later and may find no such event.
			if(!string.IsNullOrEmpty(audioEvent) && !audioEvent.Equals(lastVOEvent)){
				if(!string.IsNullOrEmpty(lastVOEvent)){
					StopVO (lastVOEvent,delay);
				}
				Play(audioEvent, delay);
				lastVOEvent = audioEvent;
			}
		}

		public void StopVO(string audioEvent, float delay = 0){
			// Only the current line can be stopped; any other name is ignored. Clearing
			// lastVOEvent lets the same line be played again.
			if(!string.IsNullOrEmpty(audioEvent) && audioEvent.Equals(lastVOEvent)){
				Stop(audioEvent, delay);
				lastVOEvent = string.Empty;
			}
		}

		#region EVENT HANDLERS
		
		void Match3Logic_OnWinGame ()
		{
			LevelWin ();			
		}
		void SoftLosePanelWindowLogic_OnSoftLoseGame ()
		{
			LevelNoMoves ();
		}	
		void SoftLosePanelWindowLogic_OnLoseGame ()
		{
			LevelDeclineMoreMoves();
		}
		void PowerUpEffect_OnPUPUsed (PowerUpEffect pup)
		{
			// A power-up used during a tutorial plays no line and doesn't consume its first-use
			// flag.
			if(!Singleton<DordaTo>.Instance.tutorialsManager.IsPlayingTutorial()){
				FirstPUPUse (pup);
			}
		}
		void PaymentsManager_OnVirtualItemAdded (VirtualItemData.VirtualItemIds itemId, int cost)
		{
			ManageVirtualItemId(itemId);
		}
		void MoreLivesWindowConfigurator_OnShowNoLifesPopup ()
		{
			NoLifes ();
		}
		void AbstractLevelButton_OnNewAnimatedStars (int stars)
		{
			PlanetLevel _level = Singleton<BlackBoard>.Instance.Level as PlanetLevel;
			// Only planet levels with more than one tier qualify, and stars == 2 selects the
			// gold-star line.
			if(_level!=null && !_level.isOnlyOneTier){
				//3Stars VO
				if(stars==2){
					FirstGoldStars ();
				}
			}
		}
		void DroidBayFSM_OnStartLoadingPlanet (string planetName)
		{
			FirstPlanetWelcome(planetName);
		}
		#endregion
		private void ManageVirtualItemId(VirtualItemData.VirtualItemIds itemId)
		{
			switch (itemId) {
			// Every power-up purchase shares one first-buy flag; lives and moves play their lines
			// on every purchase; other items are ignored.
			case VirtualItemData.VirtualItemIds.PU_BLASTER:case VirtualItemData.VirtualItemIds.PU_MOTIVATOR:case VirtualItemData.VirtualItemIds.PU_SAW:case VirtualItemData.VirtualItemIds.PU_RAY:case VirtualItemData.VirtualItemIds.PU_BB8POWERUP:case VirtualItemData.VirtualItemIds.PU_R2D2:	
				FirstPUPBuy ();
				break;
			case VirtualItemData.VirtualItemIds.LIFES:
				LifeBuy ();
				break;
			case VirtualItemData.VirtualItemIds.MOVES:
				LevelBuyMoreMoves ();
				break;
			default:
				break;
			}
		}
		//First Section
		/// <summary>
		/// Checks if is the first time the user buy the PUP to play the VO.
		/// </summary>
		private void FirstPUPBuy(){
			//3CPO first powerup buy
			string key = "FirstTime_Buy_PUP";
			string audioEvent = "SWP_VO_3CPO_Line_36";
			PlayIfNeeded(key,audioEvent);
		}
		
		private void FirstPUPUse(PowerUpEffect pupEffect){
			// The key comes from the effect object's name with " Action(Clone)" removed, e.g. "Saw
			// Action(Clone)" → "FirstTime_Use_PUP_Saw", so each power-up type gets its own
			// first-use flag.
			string key = string.Format("FirstTime_Use_PUP_{0}",pupEffect.gameObject.name.Replace (" Action(Clone)", string.Empty));
			string audioEvent = pupEffect.firstTimeC3POAudio;
			PlayIfNeeded(key,audioEvent);
		}
		private void FirstGoldStars(){
			//SWP_VO_3CPO_Line_42
			string key = "FirstTime_GoldStars";
						string audioEvent = "SWP_VO_3CPO_Line_42";
			PlayIfNeeded(key,audioEvent);
		}

		//Second Section
		private void NoLifes(){
			//2nd section SWP_VO_3CPO_Line_45
			string audioEvent = "SWP_VO_3CPO_Line_45";
			PlayVO(audioEvent, 0.0f);
		}
		private void LifeBuy(){
			//2nd section SWP_VO_3CPO_Line_46
			string audioEvent = "SWP_VO_3CPO_Line_46";
			PlayVO(audioEvent, 0.0f);
		}
		
		
		//Third and 4th section
		private void LevelWin(){
			//4th SWP_VO_3CPO_BeatsALevel
			string audioEvent = "SWP_VO_3CPO_BeatsALevel";
			int	percentage = 60;
			PlayVORandom(audioEvent, percentage,0.0f);
		}
		private void LevelNoMoves(){
			//3rd section SWP_VO_3CPO_RunsOutOfMoves
			string audioEvent = "SWP_VO_3CPO_RunsOutOfMoves";
			PlayVO(audioEvent, 0.0f);
		}
		private void LevelBuyMoreMoves(){
			//4th  SWP_VO_3CPO_BuysMoreMoves
			string audioEvent = "SWP_VO_3CPO_BuysMoreMoves";
			PlayVO(audioEvent, 0.0f);
		}
		private void LevelDeclineMoreMoves(){
			//SWP_VO_3CPO_DeclinesToBuyMoreMoves
			string audioEvent = "SWP_VO_3CPO_DeclinesToBuyMoreMoves";
			PlayVO(audioEvent, 0.0f);
		}
		private void FirstPlanetWelcome(string planetName){
			//					SWP_VO_3CPO_Tatooine
			string key = string.Format("FirstTime_Planet_{0}", planetName);
			// The planet name goes into both key and event, e.g. "Hoth" → key
			// "FirstTime_Planet_Hoth", event "SWP_VO_3CPO_Hoth". A planet with no matching event
			// only logs a warning, yet PlayIfNeeded still marks it as heard.
			string audioEvent = string.Format("SWP_VO_3CPO_{0}", planetName);
			PlayIfNeeded(key,audioEvent);
		}
		
		
		private void PlayIfNeeded(string key, string audioEvent){
			
			// The flag is written as soon as the line is queued, not after it plays. These lines
			// bypass PlayVO, so they neither stop nor update lastVOEvent.
			if(PlayerPrefs.GetInt(key, 0) == 0){
				Play (audioEvent, 0.0f);
				PlayerPrefs.SetInt( key, 1);
			}
		}


		private void Play(string audioEvent, float delay =0f){
			if(!string.IsNullOrEmpty(audioEvent)){
				if(AudioEventsBroadcaster.ExistAudioEvent(audioEvent)){
					// Existence is checked at call time; the send itself runs after delay seconds.
					Singleton<StarWarsUtils>.Instance.DoAfterSeconds (delay, () => { 
						AudioMixerManager.SnapshotType snap = Singleton<MasterSoundManager>.Instance.audioMixerManager.GetCurrentSnapshot();
						AudioEventsBroadcaster.SendVOEvent(audioEvent);
					});
				}else{
					Debug.LogWarning("---- NOT FOUND - AudioEvent '"+ audioEvent +"'");	
				}
			}
		}
		private void Stop(string audioEvent, float delay){
			if(!string.IsNullOrEmpty(audioEvent)){
				// Unlike Play, Stop does no existence check and sends STOP after the delay.
				Singleton<ObnoNex.Utils.StarWarsUtils>.Instance.DoAfterSeconds (delay, () => { 
					AudioEventsBroadcaster.SendVOEvent(audioEvent,MasterSoundManager.EventOption.STOP);
				});
			}
		}
	}
}
