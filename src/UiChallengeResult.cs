/*
 * Shows the outcome of one asynchronous friend or host challenge and lets the player accept,
 * reject, delete or re-issue it. InitUI fills every label from a CGChallengeData. For Rejected or
 * Completed challenges it also applies money, medal and stat changes, so each call repeats those
 * effects. The accept and reject handlers work on a clone: host challenges go to
 * HostChallengeSystem, while friend challenges are deleted on the server and sent back with
 * challenger and receiver swapped. Server deletion is asynchronous, and OnDeleteChallenge hides
 * the panel and runs the close callback that InitUI stored.
 */
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using UnityEngine;

public class UiChallengeResult : GuiPanel
{

	public UITexture _PlayerIcon;
	public UILabel _MyName;
	public UILabel _MyScore;
	public SelneRa.UI.UIProfilePicture2D _OtherPlayerIcon;
	public UILabel _OtherPlayerName;
	public UILabel _OtherPlayerScore;

	public UILabel _StageName;
	public UILabel _BetAmount;
	public UILabel _Reward;

	public UILabel _Title;
	public UILabel _ChallengeCompleteGroupResult;

	public GameObject _ReplyGroup;
	public GameObject _ChallengeCompleteGroup;

	public UIButton _ChallengeAgainButton;
	public UIButton _Continue;

	public GameObject _PlayerWinEffects;
	public GameObject _OpponentWinEffects;

	/// <summary>
	/// Set by InitUI and read by every click handler later, so InitUI must run before any of them.
	/// </summary>
	CGChallengeData mChallengeData;
	/// <summary>
	/// Invoked only after a successful delete, from OnDeleteChallenge.
	/// </summary>
	System.Action OnCloseCallback;

	public void InitUI(CGChallengeData challengeData, System.Action closeCallback)
	{
		mChallengeData = challengeData;
		OnCloseCallback = closeCallback;

		_MyName.text = Localization.Get("you");
		_PlayerIcon.mainTexture = UserData.pPicture;

		// ChallengerScore belongs to the challenge owner, so the owner sees it as their own score
		// and a receiver sees OpponentScore as theirs.
		if (challengeData.ChallengeOwnerUUID == UserData.GetPlayerID())
		{
			_MyScore.text = challengeData.ChallengerScore.ToString();
			_OtherPlayerScore.text = challengeData.OpponentScore.ToString();
		}
		else
		{
			_MyScore.text = challengeData.OpponentScore.ToString();
			_OtherPlayerScore.text = challengeData.ChallengerScore.ToString();
		}

		// Only host challenges get the Continue button below; friend challenges get Challenge
		// Again instead.
		bool isHostChallenge = mChallengeData.ChallengeOwnerUUID == HostSystem.GetHostUserID();
		if (isHostChallenge)
		{
			_OtherPlayerIcon.SetTexture(HostSystem.GetHostIcon(mChallengeData.ChallengerName));
		}
		else
		{
			// Get the UUID of the person other than the challenger (opponent) to set the icon:
			string uuid = mChallengeData.Challenger == UserData.GetPlayerID() ? challengeData.Receivers[0] : challengeData.Challenger;
			// If the local player is the challenger, the other side is the first receiver;
			// otherwise it is the challenger. Setting UserID lets the picture widget load that
			// user's image.
			_OtherPlayerIcon.UserID = uuid;
		}

		_ChallengeAgainButton.gameObject.SetActive(!isHostChallenge);
		_Continue.gameObject.SetActive(    isHostChallenge);

		// Set Bet and Reward amount based on its mode
		if (!PWFModeManager.CanDeductMedalsAgainstParticipant(mChallengeData.ChallengeID))
		{
			// Coin mode shows the bet raw and the reward through the US number formatter; medal
			// mode shows the medal amounts instead.
			_BetAmount.text = mChallengeData.BetAmount.ToString();
			_Reward.text = Utilities.GetNumInUSFormat(mChallengeData.RewardAmount);
		}
		else
		{
			_BetAmount.text = mChallengeData.BetMedalAmount.ToString();
			_Reward.text = mChallengeData.RewardMedalAmount.ToString();
		}

		// Set the Stage
		Stage matchType = (Stage) mChallengeData.MatchData._Stage;

		//Temporary
		if (matchType == Stage.OverSea)
			matchType = Stage.SnowCliff;
		else if (matchType == Stage.SnowCliff)
			matchType = Stage.OverSea;

		// The stage id is cast to Stage, and OverSea and SnowCliff are swapped before the lookup,
		// so each of those two shows the other's display name.
		_StageName.text = StageManager.Instance.Database.GetDisaplayName(matchType);
		
		// Set Title
		if (mChallengeData.IsComplete())
		{
			// The completing side sees its own message when it is the challenger or the host;
			// anyone else gets the opponent's name in the text. The title is overwritten further
			// down for rejected challenges.
			if (mChallengeData.Challenger.Equals(UserData.GetPlayerID()) || mChallengeData.Challenger.Equals(HostSystem.GetHostUserID()))
			{
				_Title.text = Localization.Get("you_completed_challenge");
			}
			else
			{
				_Title.text = string.Format(Localization.Get("challenge_complete_text"), mChallengeData.OpponentName);
			}
		}
		else
		{
			
			// A challenge that is not yet complete is titled with the challenger's name.
			_Title.text = string.Format(Localization.Get("challenge_text"), mChallengeData.ChallengerName);
		}
		
		string youActuallyWon = "youWin";
		// Equal scores count as a draw here and leave both win-effect objects untouched; otherwise
		// the winner's effects are switched on and the other side's off.
		if (mChallengeData.ChallengerScore == mChallengeData.OpponentScore)
		{
			youActuallyWon = "matchDraw";
		}
		else
		{
			bool hasLocalPlayerWon = mChallengeData.HasLocalPlayerWonChallenge();

			_PlayerWinEffects.SetActive(hasLocalPlayerWon);
			_OpponentWinEffects.SetActive(!hasLocalPlayerWon);

			youActuallyWon = hasLocalPlayerWon ? "youWin" : "you_lose";
			// The won counter and the ChallengeFriends streak change only for state Completed, not
			// for a challenge that merely passes IsComplete.
			bool isResultFinal = mChallengeData.State == CGChallengeData.ChallengeState.Completed;
			if (hasLocalPlayerWon && isResultFinal)
			{
				UserData.pInstance.TotalPWFWon++;
			}

			if (isResultFinal)
				UserData.UpdateStreakFor("ChallengeFriends", hasLocalPlayerWon, true);
		}
		
		// Finished challenges swap the reply buttons for the result group; for a rejection the
		// reject text replaces any win or loss text.
		if (mChallengeData.State == CGChallengeData.ChallengeState.Rejected ||
			mChallengeData.State == CGChallengeData.ChallengeState.Completed
			)
		{
			_ChallengeCompleteGroup.SetActive(true);
			_ReplyGroup.SetActive(false);

			string resultText = "youWin";

			if (mChallengeData.State == CGChallengeData.ChallengeState.Rejected)
			{
				_OtherPlayerName.text = challengeData.OpponentName;
				resultText = "challenge_reject_text";
			}
			else
			{
				// Names are compared here, not ids: if the local name matches the challenger name,
				// the name shown is the opponent's.
				_OtherPlayerName.text = challengeData.ChallengerName == UserData.GetName() ? challengeData.OpponentName : challengeData.ChallengerName;
				resultText = youActuallyWon;
			}

			_ChallengeCompleteGroupResult.text = Localization.Get(resultText);
			
		}
		else
		{
			_ChallengeCompleteGroup.SetActive(false);
			// Pending challenges show the reply group only while IsComplete is false.
			_ReplyGroup.SetActive(!mChallengeData.IsComplete());

			_OtherPlayerName.text = challengeData.ChallengerName;
		}

		if (mChallengeData.State == CGChallengeData.ChallengeState.Rejected)
		{
			// Replaces the title set above and refunds the bet in the currency the mode uses,
			// coins or medals.
			_Title.text = string.Format(Localization.Get("challenge_reject_text"), mChallengeData.OpponentName);

			// Add Coin back
			if (!PWFModeManager.CanDeductMedalsAgainstParticipant(mChallengeData.ChallengeID))
			{
				UserData.pInstance.AddCurrency(CurrencyType.SoftCurrency,
					mChallengeData.BetAmount);
			}
			else
			{
				MedalSystemManager.AddOrDeductCurrentAmount(mChallengeData.BetMedalAmount, true);
			}
		}
		else if (mChallengeData.State == CGChallengeData.ChallengeState.Completed)
		{
			// Add the the stats

			string uuid = mChallengeData.Challenger;
			// Stats are kept per other participant: the challenger, or the first receiver when the
			// local device is the challenger.
			if (mChallengeData.Challenger == Utilities.GetUUID())
			{
				uuid = mChallengeData.Receivers[0];
			}

			// Loaded here, changed by exactly one of the win, draw or loss branches below, and
			// written back at the end under the same uuid.
			PWFStats stats = PWFStats.Load(uuid);
			// Counted as a completed match for the stage whatever the result.
			UserData.pInstance.AddTieredMatchesCompleatedForMode(mChallengeData.MatchData._Stage, 1, GameType.WithFriends);

			// Win: the reward is paid in coins, which also add to the friend-match winnings total,
			// or in medals.
			if (mChallengeData.HasLocalPlayerWonChallenge())
			{
				// Add coin play against friend

				if (!PWFModeManager.CanDeductMedalsAgainstParticipant(mChallengeData.ChallengeID))
				{
					UserData.pInstance.AddCurrency(CurrencyType.SoftCurrency,
												   mChallengeData.RewardAmount);
					UserData.pInstance.TotalSCWinningsFM += mChallengeData.RewardAmount;
				}
				else
				{
					MedalSystemManager.AddOrDeductCurrentAmount(mChallengeData.RewardMedalAmount, true);
				}

				stats.Wins++;
				UserData.pInstance.AddTieredMatchesWonForMode(mChallengeData.MatchData._Stage, 1, GameType.WithFriends);

				// Fires only when wins against this participant reach exactly 3, so later wins do
				// not increment achievement 16 again.
				if (stats.Wins == 3)
				{
					CGGooglePlayAchievementManager.Instance.IncrementAchievement(16, 1);
				}

			}
			else if (mChallengeData.ChallengerScore == mChallengeData.OpponentScore) // Draw
			{
				// Draw: the bet is refunded in the mode's currency, and the match counts toward
				// the total rather than as won or lost.
				stats.Draws++;

				UserData.pInstance.AddTieredTotalMatchesForMode(mChallengeData.MatchData._Stage, 1, GameType.WithFriends);

				if (!PWFModeManager.CanDeductMedalsAgainstParticipant(mChallengeData.ChallengeID))
				{
					UserData.pInstance.AddCurrency(CurrencyType.SoftCurrency, mChallengeData.BetAmount);
				}
				else
				{
					MedalSystemManager.AddOrDeductCurrentAmount(mChallengeData.BetMedalAmount, true);
				}
			}
			else
			{
				// Loss: nothing is refunded, and the bet is recorded as soft currency spent even
				// in medal mode.
				UserData.pInstance.AddTieredMatchesLostForMode(mChallengeData.MatchData._Stage, 1, GameType.WithFriends);


				// Global lost-match counter kept in PlayerPrefs and saved immediately.
				PlayerPrefs.SetInt("MatchLost", PlayerPrefs.GetInt("MatchLost", 0) + 1);
				PlayerPrefs.Save();

				stats.Losses++;
				CGAnalyticEventsData.pInstance.RecordCurrencySpentEvent(CurrencyType.SoftCurrency, mChallengeData.BetAmount, "OfflineMatchLost");
			}

			stats.Save(uuid);
		}

		// The panel is shown only after all labels and side effects are applied.
		Show();
	}

	/// <summary>
	/// Deletable challenges go through the server delete, which hides the panel on success; others
	/// are just hidden.
	/// </summary>
	public void OnClickBack()
	{
		if (mChallengeData.CanDelete())
		{
			DeleteChallenge();
		}
		else
		{
			Hide();
		}
	}

	public void OnClickAccept()
	{
		// Check if the selected arena is disabled then don't let him play
		if (PWFModeManager.pInstance == null || PWFModeManager.pInstance.pArenaInfo == null)
		{
			// Without arena settings the challenge cannot be checked, so the panel just closes.
			Hide();
			return;
		}

		for (int i = 0; i < PWFModeManager.pInstance.pArenaInfo._Arena.Length; i++)
		{
			CGMatchArenaSettings.CGMatchAreana arena = PWFModeManager.pInstance.pArenaInfo._Arena[i];
			// An arena that matches the challenge stage but is not playable blocks the match and
			// offers an update instead.
			if (arena._Id == mChallengeData.MatchData._Stage && !arena._IsAvailableToPlay)
			{
				//Show Pop Up That Don't let him play

				PopupData popData = new PopupData();
				popData.title = Localization.Get("app_update_recommendation");

				
				popData.message = Localization.Get("offline_challenge_version_recommendation");
				popData.okayText = Localization.Get("update_now");
				popData.showOk = true;

				popData.onOkayClicked = () =>
				{
					// The OK handler looks up the entry for the current platform and opens its
					// update URL; if none matches, nothing opens.
					VersionUpdateInfo platformVersion = System.Array.Find(ProductConfig.PlatformVersions, e => e.PlatformName == PlatformUtilities.GetCurrentPlatform());

					if (platformVersion != null)
					{
						Application.OpenURL(platformVersion.UpdateURL);
					}
				};
				popData._ShowClose = true;
				Singleton<GuiManager>.Instance.Popup.ShowPanel(popData);
				
				Hide();

				return;
			}
		}

		// Read before the host branch below writes the flag. With no stored flag (default -1), the
		// first host challenge still needs enough coins, while a flag of 1 lets the player in
		// regardless of coins.
		bool canPlayByCoin = (UserData.GetInt("PlayedFTUEHostChallenge", -1) == 1 || UserData.GetSoftcurrency() >= mChallengeData.BetAmount);
		if (mChallengeData.ChallengeOwnerUUID == HostSystem.GetHostUserID())
		{
			if (!UserData.HasKey("PlayedFTUEHostChallenge"))
			{
				UserData.AddData("PlayedFTUEHostChallenge", 1);
			}

			if (canPlayByCoin)
			{
				// Counts only host matches the player can actually start.
				int totalPlayed = PlayerPrefs.GetInt("TotalHostChallengeMatches", 0);
				PlayerPrefs.SetInt("TotalHostChallengeMatches", ++totalPlayed);
			}
			PlayerPrefs.Save();
		}

		if (canPlayByCoin)
		{
			// Changes go to a clone so mChallengeData keeps its original roles. Completion time is
			// server time plus ChallengeCompletionTime minutes, default 5.
			CGChallengeData cData = mChallengeData.Clone();
			cData.State = CGChallengeData.ChallengeState.Accepted;
			cData.ChallengeCompletionTime = ServerTime.pCurrentTime.AddMinutes(GameDataConfig.GetInt("ChallengeCompletionTime", 5));

			// Check if the challenge is host's one - send the update data to host
			if (mChallengeData.ChallengeOwnerUUID == HostSystem.GetHostUserID())
			{
				HostChallengeSystem.UpdateHostChallengeRespone(cData);
			}
			else
			{
				// Delete the original challenge and send new one to him

				WSChallengeSystem.DeleteChallenge(null, mChallengeData.ChallengeID, null);

				cData.ExpiryTime = 12*60*60; // 12 hours
				// For example, when A challenged B, B's reply is sent with Challenger B and
				// Receivers {A}, after the original was deleted without a callback.
				cData.Receivers = new string[] { cData.Challenger };
				cData.Challenger = UserData.GetPlayerID();

				WSChallengeSystem.SendChallenge(OnChallengeSent, cData.ToJson(), null);
			}


			if (GuiSingleton<UiInbox>.HasInstance())
			{
				// Records which screen launched the match, the inbox or play-with-friends.
				PWFModeManager.pInstance._MatchStartUiType = PWFModeManager.MatchStartUI.Inbox;
			}
			else
			{
				PWFModeManager.pInstance._MatchStartUiType = PWFModeManager.MatchStartUI.PlayWithFriends;
			}
			//Start the game
			PWFModeManager.pInstance.OnAcceptingAsyncChallenge(cData);

			// The result panel and surrounding menus are hidden only after the match has been
			// started.
			Hide();
			if (GuiSingleton<UiPlayWithFriends>.HasInstance())
			{
				GuiSingleton<UiPlayWithFriends>.Instance.Hide();
			}
			if (GuiSingleton<UiInbox>.HasInstance())
			{
				GuiSingleton<UiInbox>.Instance.Hide();
			}
			GuiSingleton<UiTopBar>.Instance.Hide();
			GuiSingleton<UiBottomBar>.Instance.Hide();
		}
		else
		{
			// With too few coins, the panel closes with no message.
			Hide();
		}
	}

	/// <summary>
	/// Runs the accept tutorial once the reply tutorial is done, pointing it at the accept button's
	/// collider if no target is set; its finish handler then accepts the challenge. Otherwise a
	/// stored flag of 0 is raised to 1 and saved.
	/// </summary>
	void CheckForTutorial()
	{
		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialReplyHostChallenge") &&
			!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialAcceptHostChallenge"))
		{
			Tutorial tutorial = Singleton<TutorialManager>.Instance.GetTutorial("TutorialAcceptHostChallenge");
			if (tutorial != null)
			{
				if (tutorial.target == null)
				{
					tutorial.target = _ReplyGroup.transform.Find("Button-AcceptGroup").GetComponent<BoxCollider>();
				}
			}
			Singleton<TutorialManager>.Instance.StartTutorial("TutorialAcceptHostChallenge");
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OnTutorialFinished;
		}
		else if(UserData.GetInt("PlayedFTUEHostChallenge", -1) == 0)
		{
            UserData.AddData("PlayedFTUEHostChallenge", 1);
            UserData.Save();
		}
	}

	void OnTutorialFinished(Tutorial inTutorial)
	{
		if (inTutorial.name == "TutorialAcceptHostChallenge")
		{
			// Unsubscribes first so the handler fires once, then stores flag 0 and accepts as if
			// the button had been pressed.
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OnTutorialFinished;
            UserData.AddData("PlayedFTUEHostChallenge", 0);
			UserData.Save();
			
			OnClickAccept();
		}
	}

	private void OnChallengeSent(WebServiceEvent inEvent, string inData, object inUserData)
	{
	}

	public void OnClickReject()
	{
		// Set the State as Reject, Update the Opponent side first

		CGChallengeData cData = mChallengeData.Clone();

		// As with accept, only the clone changes state.
		cData.State = CGChallengeData.ChallengeState.Rejected;

		// Check if the challenge is host's one - send the update data to host
		if (mChallengeData.ChallengeOwnerUUID == HostSystem.GetHostUserID())
		{
			HostChallengeSystem.UpdateHostChallengeRespone(cData);
			// Host challenges have nothing to delete on the server, so the success handler is
			// called directly to hide the panel and run the close callback.
			OnDeleteChallenge(WebServiceEvent.COMPLETE, string.Empty, null);
		}
		else
		{
			// Deletion completes asynchronously; meanwhile the rejected copy is sent back to the
			// challenger with roles swapped, as in OnClickAccept.
			DeleteChallenge(); // Delete your challenge

			cData.ExpiryTime = 12 * 60 * 60; // 12 hours
			cData.Receivers = new string[] { cData.Challenger };
			cData.Challenger = UserData.GetPlayerID();
			WSChallengeSystem.SendChallenge(OnChallengeSent, cData.ToJson(), null);
		}
	}

	/// <summary>
	/// The loading cursor stays up until OnDeleteChallenge runs.
	/// </summary>
	public void DeleteChallenge()
	{
		UiLoadingCursor.Show();
		WSChallengeSystem.DeleteChallenge(OnDeleteChallenge, mChallengeData.ChallengeID, null);
	}

	private void OnDeleteChallenge(WebServiceEvent inEvent, string inData, object inUserData)
	{
		UiLoadingCursor.Show(false);
		// Only success hides the panel and runs the close callback; a failure keeps it open and
		// shows an error popup.
		if (inEvent == WebServiceEvent.COMPLETE)
		{
			if (this.gameObject != null)
			{
				Hide();
			}

			if (OnCloseCallback != null)
			{
				OnCloseCallback();
			}
		}
		else
		{
			UiLoadingCursor.Show(false);
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("challenge_delete_failed"));
		}
	}

	public void OnChallengeAgain()
	{
		// Starts the server delete, then opens a new challenge to the other participant, chosen as
		// in InitUI, and deactivates the panel at once.
		DeleteChallenge();
		// Challenge the player again
		UiPlayWithFriends.ChallengeOfflineAgain(mChallengeData.Challenger == UserData.GetPlayerID() ? mChallengeData.Receivers[0] : mChallengeData.Challenger);
		gameObject.SetActive(false);
	}

	private void OnReChallengeSent(WebServiceEvent inEvent, string inData, object inUserData)
	{
		UiLoadingCursor.Show(false);

		// A successful re-send deletes the current challenge; a failure shows the send-failed
		// popup.
		if (inEvent == WebServiceEvent.COMPLETE)
		{
			DeleteChallenge();
		}
		else
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("challenge_send_failed"));
		}
	}
}
