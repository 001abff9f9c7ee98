/*
 * Pause panel for single-player matches that stops play while shown and routes its buttons to
 * continue, restart or give up. Showing it calls PauseManager.Pause, syncs the sound and music
 * checkboxes, and fills the restart-cost widget by match type. Hiding it unpauses, and it saves
 * data only if a toggle was used. mKickTaken is set by ScenarioLogic.OnKick, cleared on each
 * scenario start, and feeds the quest restart rule. Restarts go through RestartRound, which hides
 * the panel, raises OnRestarting and reshuffles the scenarios of every round in the match's quest
 * data.
 */
using System;
using UnityEngine;
using SelneRa;

public class PauseMenu : GuiPanel
{
	/// <summary>
	/// Static events, so subscribers hear restarts and give-ups from any instance of the panel.
	/// </summary>
	public static event Action	OnRestarting;
	public static event Action	OnGivingUp;

	public SinglePlayerLogic	_PlayerLogic;
	public CGWidget				_ContinueBtn;
	public CGWidget				_RestartBtn;
	public CGWidget 			_RestartLivesWidget;
	public CGWidget				_GiveUpBtn;
	public CGWidget				_CloseBtn;
	public UICheckbox			_Sounds;
	public UICheckbox			_Music;
	public GameObject			_UnlimitedLifeWidget;

	/// <summary>
	/// Set by the toggle handlers and cleared on each show, so OnHidden saves at most once per
	/// pause, and only after a sound or music change.
	/// </summary>
	private bool				mSettingsChanged		= false;
	/// <summary>
	/// True once a kick has happened in the current scenario. It decides whether a quest restart
	/// may go ahead without enough energy.
	/// </summary>
	private bool				mKickTaken				= false;

	void Start ()
	{
		if (_ContinueBtn != null)
		{
			UIEventListener.Get(_ContinueBtn.gameObject).onClick += OnClick;
		}

		if (_CloseBtn != null)
		{
			UIEventListener.Get(_CloseBtn.gameObject).onClick += OnClick;
		}
		
		UIEventListener.Get(_RestartBtn.gameObject).onClick += OnClick;
		UIEventListener.Get(_GiveUpBtn.gameObject).onClick += OnClick;
		ScenarioLogic.OnKick += HandleOnKick;
		ScenarioLogic.OnScenarioStart += HandleOnScenarioStart;
	}

	private void HandleOnScenarioStart (string arg1, bool arg2)
	{
		mKickTaken = false;
	}

	void HandleOnKick ()
	{
		mKickTaken = true;
	}

	protected override void OnShown ()
	{
		base.OnShown();

		UpdateUI();

		mSettingsChanged = false;

		if (PauseManager.Instance != null)
		{
			PauseManager.Pause();
		}

		// Change the wording for quest and challenges
		if (StageManager.CurrentMatchType == MatchData.Type.Quest)
		{
			if (_RestartBtn != null &&
				_RestartBtn._Label != null)
			{
				if (QuestManager.Instance != null && QuestManager.Instance.IsRoundBasedLevel())
				{
					_RestartBtn._Label.text = Localization.Get("restartRound");
				}
				else
				{
					_RestartBtn._Label.text = Localization.Get("restart");
				}
			}
		}
		else
		{
			// Every non-quest match gets the plain restart label.
			_RestartBtn._Label.text = Localization.Get("restart");
		}

		// Stays 0 when there is no StageManager instance.
		int livesLeft = 0;
		if (StageManager.Instance != null)
		{
			livesLeft = StageManager.Instance.GetLivesForCurrentRound( StageManager.currentMatch );
		}

		EnergyManager em = EnergyManager.GetInstance();
		if ( _RestartLivesWidget != null )
		{
			if (em != null)
			{
				if (_RestartLivesWidget != null)
				{
					_RestartLivesWidget.gameObject.SetActive(!em.pIsUnlimitedEnergyOn);
					_UnlimitedLifeWidget.SetActive(em.pIsUnlimitedEnergyOn);
				}
			}

			// Blitz and Challenge matches show an energy cost instead of the lives count.
			bool isTournament = StageManager.CurrentMatchType == MatchData.Type.Blitz || StageManager.CurrentMatchType == MatchData.Type.Challenge;
			if (isTournament)
			{
				// Used only when there is no pre-match logic. Otherwise the cost comes from
				// config, with the replay cost defaulting to 2 and the normal cost to 5.
				int energyCost = 2;
                if (BlitzLogic.Instance != null && BlitzLogic.Instance._BlitzPreMatchLogic != null)
                {
                    energyCost = BlitzLogic.Instance._BlitzPreMatchLogic.pIsReplaying ? GameDataConfig.GetInt("TournamentReplayCost", 2) : GameDataConfig.GetInt("TournamentCost", 5);                    
                }

                // Until the quest timer has started, the widget shows 0 instead of the cost.
                if (QuestTimer.pStartTimer)
                {
                   _RestartLivesWidget.SetText(energyCost.ToString(), true);
                }
                else
                {
                    _RestartLivesWidget.SetText("0", true);
                }
			}
			else if (StageManager.CurrentMatchType == MatchData.Type.Quest)
			{
				RoundData roundData = null;
				if (QuestManager.Instance != null)
				{
					roundData = QuestManager.Instance.GetRoundData();
				}

				// The lives count is shown only once the round has recorded a goal, a miss or a
				// mulligan. An untouched round shows 0.
				if ( roundData != null && (roundData.GetRoundGoals() > 0 || roundData.GetRoundMisses() > 0 || roundData.GetMulliganRecordCount() > 0) )
				{
					_RestartLivesWidget.SetText(livesLeft.ToString(), true);
				}
				else
				{
					_RestartLivesWidget.SetText("0", true);
				}
			}
		}
	}

	void UpdateUI()
	{
		if (_Sounds != null)
		{
			_Sounds.isChecked = ! AudioController.SoundMuted;
		}

		_Music.isChecked = ! AudioController.MusicMuted;
	}

	protected override void OnHidden ()
	{
		base.OnHidden();
		// Runs for every hide, including the hide inside RestartRound and the give-up path.
		PauseManager.Unpause();

		if (mSettingsChanged)
		{
			Data.Instance.Save();
		}
	}

		
	/// <summary>
	/// One handler serves all four buttons and tells them apart by the clicked GameObject.
	/// </summary>
	void OnClick(GameObject inObject)
	{
		if (inObject == _ContinueBtn.gameObject || inObject == _CloseBtn.gameObject)
		{
			Hide(true);
			return;
		}
		else if (inObject == _RestartBtn.gameObject)
		{
			if (StageManager.CurrentMatchType == MatchData.Type.Quest)
			{
				RoundData roundData = QuestManager.Instance.GetRoundData();
				if (roundData != null)
				{
					roundData._FailReason = "restart";
				}

				// These lives are checked against the player's energy. A restart also goes ahead
				// without that energy while still on scenario 0 with no kick taken.
				int livesLeft = StageManager.Instance.GetLivesForCurrentRound(StageManager.currentMatch);
			
				// Restart quest if player has enough energy to begin.
				if (PlayerIOManager.Energy.HasEnergy(livesLeft) || (StageManager.matchStateData.currentScenario == 0 && !mKickTaken) )
				{
					RoundData roundData2 = QuestManager.Instance.GetRoundData();
					if ( mKickTaken || StageManager.matchStateData.currentScenario > 0 || roundData2.GetMulliganRecordCount() > 0)
					{
						if (StageManager.pCurrentRound > 0)
						{
							RestartRound();
						}
						else
						{
							RestartRound();
						}
					}
					else
					{
						RestartRound();
					}

					// Cleared so the next restart decision in this scenario does not count the
					// earlier kick.
					mKickTaken = false;
				}
				else
				{
					ShowOutOfEnergyPopUp();
				}
			}
			// Checked separately from the quest branch. A match has one type, so at most one of
			// the two runs. The Blitz energy check applies only when the timer has started and the
			// pre-match logic exists; otherwise the restart is immediate.
			if(StageManager.CurrentMatchType == MatchData.Type.Blitz)
			{
                if (BlitzLogic.Instance != null && BlitzLogic.Instance._BlitzPreMatchLogic != null && QuestTimer.pStartTimer)
                {
                     int energyCost = BlitzLogic.Instance._BlitzPreMatchLogic.pIsReplaying ? GameDataConfig.GetInt("TournamentReplayCost", 2) : GameDataConfig.GetInt("TournamentCost", 5);
                    if (!PlayerIOManager.Energy.HasEnergy(energyCost))
                    {
                        ShowOutOfEnergyPopUp();
                    }
                    else
                    {
                        RestartRound();
                    }
                }
                else
                {
                    RestartRound();
                }
			}
		}
		else if (inObject == _GiveUpBtn.gameObject)
		{
			// The fail reason is set before OnGivingUp is raised and before the quest fail
			// handling runs.
			RoundData roundData = QuestManager.Instance.GetRoundData();
			if (roundData != null)
			{
				roundData._FailReason = "gaveup";
			}
			if(OnGivingUp != null)
			{
				OnGivingUp();
			}			

			Hide(true);			

			if (StageManager.CurrentMatchType == MatchData.Type.Quest)
			{
				if(_PlayerLogic != null)
				{
					// Only quest matches send giving up through the player logic's fail handling.
					_PlayerLogic.HandleFail();
				}
				else
				{
					Debug.LogError("Player logic is not set in pausemenu for giving up");
				}
			}
		}
	}

	void RestartRound()
	{
		Hide(true);

		// Set before OnRestarting fires, so listeners already see the flag set.
		StageManager.shouldIntroduceStage = true;
        
		if(OnRestarting != null)
		{
			OnRestarting();
		}

		MatchData md = StageManager.GetMatch();
		if (md != null && md._QuestData != null && md._QuestData._RoundData != null)
		{
			// Each round's scenario list is shuffled in place, so the restarted match gets a new
			// scenario order.
			foreach (RoundData roundData in md._QuestData._RoundData)
			{
				Utilities.ShuffleList<ScenarioData>(roundData._Scenarios);
			}
		}
	}
	
	void ShowOutOfEnergyPopUp()
	{
		LivesRefillPanel.ShowEnergyPanel();
	}

	public void OnToggleSound()
	{
		AudioController.ToggleSoundMute();
		// Flags the change so OnHidden saves the new mute state.
		mSettingsChanged = true;
	}

	public void OnToggleMusic()
	{
		AudioController.ToggleMusicMute();
		mSettingsChanged = true;
	}

}
