/*
 * Tracks the player's level and, when the game state machine enters "MainMenu" with a higher level
 * than the cached one, queues a reward popup for the new level if the catalog awards hard currency
 * for it. Start hooks the state machine, either now or once it is created, and seeds the cached
 * level. A linked-account sync reseeds that cache. The popup's collect callback turns top-bar
 * currency updates back on and raises the static OnNotifiedWithReward with the level.
 */
using UnityEngine;
using SelneRa;
using static BRADADEX.WebService.Catalog;
using System;

namespace Bradadex.PlayerLevelUpNotifier
{
	public class LevelUpRewardNotifier : MonoBehaviour 
	{
		public static Action<int> OnNotifiedWithReward;
		/// <summary>
		/// Lazily reads the cached level, filling it from the player on first access; it yields -1
		/// while there is no player and nothing is cached.
		/// </summary>
		int pCurrentLevel
		{
			get
			{
				if(mCurrentLevel.HasValue) return mCurrentLevel.Value;
				
				if(UserData.pPlayer != null)
				{
					mCurrentLevel = UserData.pPlayer.level;
					return mCurrentLevel.Value;
				}
				return -1;
			}
			set
			{
				mCurrentLevel = value;
			}
		}
		
		[SerializeField]
		UILevelUpPopup levelUpPopup = null;

		int? mCurrentLevel = null;

		void Start () 
		{
			// BullyFSM may not exist yet when this starts, so the listener path subscribes later
			// in OnBullyFSMAvailable.
			if(BullyFSM.pInstance != null)
			{
				BullyFSM.pInstance.OnStateChange += OnStateChanged;
			}
			else
			{
				BullyFSM.AddOnCreateListener(OnBullyFSMAvailable);
			}
						
			if(UserData.pPlayer != null) mCurrentLevel = UserData.pPlayer.level;
			
			UserData.OnFacebookLinkedWithGamesparks += OnFBSyncWithGameSparks;
		}
		
		void OnBullyFSMAvailable(BullyFSM fsm)
		{
			if(BullyFSM.pInstance != null)
			{
				// Removing the create listener first means the state-change handler is attached
				// only once, even if more create notifications follow.
				BullyFSM.RemoveOnCreateListener(OnBullyFSMAvailable);
				BullyFSM.pInstance.OnStateChange += OnStateChanged;
			}
		}
		
		void OnFBSyncWithGameSparks()
		{
			// One-shot handler: it unsubscribes itself, then resets the baseline so a level change
			// loaded by the link is not treated as a level-up at the next MainMenu.
			UserData.OnFacebookLinkedWithGamesparks -= OnFBSyncWithGameSparks;
			
			pCurrentLevel = UserData.pPlayer.level;
		}
		
		void OnStateChanged()
		{
			if(BullyFSM.pInstance.current.name == "MainMenu")
			{
				// Example: a cached level of 4 and a player level of 6 give diff 2, so the cache
				// becomes 6 and only level 6's hcAwarded is checked; level 5's award is never
				// looked up here.
				int prevLevel = pCurrentLevel;
				int diff = UserData.pPlayer.level - prevLevel;
				if(diff > 0)
				{
					pCurrentLevel = UserData.pPlayer.level;
					if(BRADADEX.WebService.GSConfiguration.mCatalog != null 
					   && BRADADEX.WebService.GSConfiguration.mCatalog.levelData != null
					   && BRADADEX.WebService.GSConfiguration.mCatalog.levelData.ContainsKey(UserData.pPlayer.level))
					{
						int creditsAwarded = BRADADEX.WebService.GSConfiguration.mCatalog.levelData[UserData.pPlayer.level].hcAwarded;
						if(creditsAwarded > 0)
						{
							// Hide the currency on the top bar. It will get updated once user collect the reward.
							if(GuiSingleton<UiTopBar>.HasInstance())
								GuiSingleton<UiTopBar>.Instance.pUpdateCurrency = false;
							
							// The popup goes to UserNotifyManager instead of being shown directly;
							// until it is collected, the top-bar currency stays frozen.
							UserNotifyManager.pInstance.AddUserNotifyActionList(ShowRewardPopup, 800);
						}
					}
				}
			}
		}
		
		void ShowRewardPopup()
		{
			if(BRADADEX.WebService.GSConfiguration.mCatalog != null 
			   && BRADADEX.WebService.GSConfiguration.mCatalog.levelData != null
			   && BRADADEX.WebService.GSConfiguration.mCatalog.levelData.ContainsKey(UserData.pPlayer.level))
			{
				// The level data is looked up again because the player's level is read when the
				// queued action runs, not when it was queued.
				int creditsAwarded = BRADADEX.WebService.GSConfiguration.mCatalog.levelData[UserData.pPlayer.level].hcAwarded;
				if(levelUpPopup != null)
				{
					levelUpPopup.ShowPopUp(OnCollectingReward, creditsAwarded);
					// hookup on hide method to unity popup event OnHide when user decides to hide the popup.
					levelUpPopup.OnHide += OnRewardPopupHidden;
				}
			}
			else
			{
				CGDebug.LogException( "Failed to show level up pop up for level, missing level data for level " + UserData.pPlayer.level + "" , CGDebug.Priority.High);
			}
		}
		
		void OnCollectingReward()
		{
			if(GuiSingleton<UiTopBar>.HasInstance())
			{
				GuiSingleton<UiTopBar>.Instance.pUpdateCurrency = true;
		       	// The animation runs only when a top bar exists, but Notify below runs either way.
		       	UserData.pInstance.UpdateCurrencyWithAnimation(1f);
			}
			
			Notify();
		}
		
		void Notify()
		{
			if(OnNotifiedWithReward != null)
			{
				OnNotifiedWithReward(UserData.pPlayer.level);
			}
		}
		
		void OnRewardPopupHidden()
		{
			Singleton<GuiManager>.Instance.popupPanel.OnHide -= OnRewardPopupHidden;
		}
	}
}
