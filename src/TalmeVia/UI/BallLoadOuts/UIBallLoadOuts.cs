/*
 * Drives the row of ball loadout buttons for a match. Init fills the BallTemplate slots from the
 * player's loadout ids through the catalog indexer, and on the first tutorial run reorders those
 * ids first. SetupLoadouts picks the first ball still usable before a shot. OnKick marks the
 * current ball used, hides it and counts its use. Selecting a ball pushes its level and id to the
 * room and local player. When that player reports the new ball, its ability may fire a matching
 * power-up. mInitDone, set only once population succeeds, gates kick handling and template
 * teardown.
 */
namespace TalmeVia.UI.BallLoadOuts
{
	using System.Collections;
	using System.Collections.Generic;
	using BRADADEX;
	using BRADADEX.WebService;
	using UnityEngine;
	using SelneRa;
	using SelneRa.Gameplay;
	using SelneRa.Networking;
	using SelneRa.SoccerHeroes.Gameplay.Ball;
	using System;
	using static BRADADEX.WebService.GameItem;

	public class UIBallLoadOuts : MonoBehaviour
	{
		[SerializeField] private BallTemplate[] mLoadOuts;

		[SerializeField] private Anim3D mAnim;
		[SerializeField] private UIAbilityProgressTracker mUIAbilityProgressTracker;
		[SerializeField] private UIGrid mBallGrid;
		[SerializeField] private CGWidget mLblBallSpeed;
		[SerializeField] private CGWidget mLblBallCurve;
        [SerializeField] private CGWidget mLblBallAccuracy;
		[SerializeField] private UIWidget mBallStatsWidget;
		[SerializeField] private GameObject mAbilityBarRoot;
		[SerializeField] private LoudOutBallBadge mLoudOutBallBadge;
		/// <summary>
		/// Index of the last selected ball, or -1 when none. OnEnable and OnDisable use it to swap
		/// mFirstBall with that slot's position once, then clear it.
		/// </summary>
		int id = -1;
		Vector3 mCurrentBallPosition = Vector3.zero;
		/// <summary>
		/// Blocks touches on all the balls as soon as one is kicked
		/// </summary>
		public Collider _BallTouchBlockCollider;

		public static System.Action OnPowerUpActivated = null;

		public BallTemplate[] pLoadOuts
		{
			get
			{
				return mLoadOuts;
			}
		}
		bool mInitDone;
        private void OnDisable()
        {
            if (id != -1)
            {
                mFirstBall.transform.localPosition = mCurrentBallPosition;
                mLoadOuts[id].transform.localPosition = mFirstBallPosition;
                id = -1;
            }
            mBallGrid.repositionNow = true;
            // The grid handler removes itself after one call, so each reposition request adds a
            // single subscription.
            mBallGrid.onReposition += OnReposition;
        }

        private void OnEnable()
        {
            if (id != -1)
            {
                mFirstBall.transform.localPosition = mCurrentBallPosition;
                mLoadOuts[id].transform.localPosition = mFirstBallPosition;
                id = -1;
            }
            mBallGrid.repositionNow = true;
            mBallGrid.onReposition += OnReposition;
        }

        /// <summary>
        /// Registers for kicks only after the slots are built, then hides any slot already marked
        /// unusable.
        /// </summary>
        public void Init()
		{
			PopulateLoadOuts();
			ScenarioLogic.OnKick += OnPlayerKicked;
			HideUsedBallsIfAny();
		}

		/// <summary>
		/// Restores ability status on every slot and stops running stat fades. Slots are torn down
		/// only if population finished, so calling this twice does not deinit them twice.
		/// </summary>
		public void DeInit()
		{
			ScenarioLogic.OnKick -= OnPlayerKicked;
			for (int i = 0; i < mLoadOuts.Length; i++)
			{
				mLoadOuts[i].SetAbilityStatus(true);
			}
			StopAllCoroutines();
			if (mInitDone)
			{
				mInitDone = false;
				for (int i = 0; i < mLoadOuts.Length; i++)
				{
					mLoadOuts[i].DeInit();
				}
			}
			Hide();
		}

		/// <summary>
		/// If every ball was used, all are made usable again first. Then the first interactable
		/// slot becomes current; with slots 0 and 1 used, slot 2 is chosen.
		/// </summary>
		public void SetupLoadouts()
		{
			ResetBallsIfNoneLeft();
			HideUsedBallsIfAny();
			_BallTouchBlockCollider.enabled = false;
			for (int i = 0; i < mLoadOuts.Length; i++)
			{
				if (mLoadOuts[i].pIsInteractable)
				{
					UpdateCurrentBall(i);
                    break;
				}
			}
		}

		public void OnKick()
		{
			ImplOnKick();
		}

		public void Show()
		{
			ImplShow();
			StartCoroutine(HideOrShowBallStats(false));
		}

		/// <summary>
		/// The object must be active for the "Out" animation to play. OnAnimationOutComplete
		/// deactivates it afterwards. An animation named "Out" must exist in mAnim.
		/// </summary>
		public void Hide()
		{
			if (mAnim != null)
			{
				if (!gameObject.activeInHierarchy)
				{
					gameObject.SetActive(true);
				}

				mAnim._Anims.Find((p) => { return p._Name == "Out"; })._OnAnimationDone.AddListener(OnAnimationOutComplete);

				mAnim.Play("Out");
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		public void SwapBall(int id)
		{
			OnBallClicked(pLoadOuts[id].pGameItemData, id);
		}



		string[] pLoadouts { get { return UserData.pPlayer.loadout; } }
		/// <summary>
		/// Looks up a catalog item by id and returns null for ids the catalog lacks.
		/// </summary>
		GameItem this[string id]
		{
			get
			{
				if (GSConfiguration.mCatalog.gameItems.ContainsKey(id))
				{
					return GSConfiguration.mCatalog.gameItems[id];
				}
				if (SelneRa.CGDebug.CanLog(SelneRa.CGDebug.Mask.Gameplay))
				{
				}

				return null;
			}
		}

		private void OnPlayerKicked()
		{
			if (gameObject.activeSelf)
			{
				StartCoroutine(HideOrShowBallStats(true));
			}
		}

		/// <summary>
		/// Moves alpha by 0.05 per frame for 21 frames, clamped to 0..1. Since 21 × 0.05 exceeds 1,
		/// the widget always ends fully hidden or fully shown.
		/// </summary>
		IEnumerator HideOrShowBallStats(bool needToHide)
		{
			for (int i=0; i<21; i++)
			{
				if (needToHide)
				{
					mBallStatsWidget.alpha -= 0.05f;
				}
				else 
				{
					mBallStatsWidget.alpha += 0.05f;
				}

				mBallStatsWidget.alpha = Mathf.Clamp01(mBallStatsWidget.alpha);

				yield return new WaitForEndOfFrame();
			}
		}

		void PopulateLoadOuts()
		{
			// NOTE: Implemented this Logic for the Balls to be swap on the Explore Tutorial Mode
			//       Reorder the Loadouts if the main tutorial is incomplete.
			if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
			{
				// The ability ball is the first one whose unlock level is at or below the owned
				// level. Until it is found, the ball with the highest curve at its owned level is
				// tracked; levels are 1-based, hence level - 1.
				int ballWithAbilityLevel1Id = -1;
				int faster5Currve7BallId = -1;
				float suitableCurveValue = -1.0f;
				for (int i = 0; i < pLoadouts.Length; i++)
				{
					GameItem gameItem = this[pLoadouts[i]];
					
					if (ballWithAbilityLevel1Id == -1)
					{
						if (gameItem.unlockAbilityLevel <= UserData.pPlayer.inventory[gameItem._id].level)
						{
							ballWithAbilityLevel1Id = i;
						}
						else if (gameItem.levels[UserData.pPlayer.inventory[gameItem._id].level - 1].curve > suitableCurveValue)
						{
							faster5Currve7BallId = i;
							suitableCurveValue = gameItem.levels[UserData.pPlayer.inventory[gameItem._id].level - 1].curve;
						}
					}
				}

				if (ballWithAbilityLevel1Id != -1)
				{
					// pLoadouts returns the player's own array, so these swaps reorder
					// UserData.pPlayer.loadout itself. With [A,B,C], where A has curve and B has
					// an ability, B goes to slot 0 and A follows to index 1. The second swap then
					// yields [B,C,A].
					string temp = pLoadouts[0];
					pLoadouts[0] = pLoadouts[ballWithAbilityLevel1Id];
					pLoadouts[ballWithAbilityLevel1Id] = temp;
					if (faster5Currve7BallId == 0)
					{
						faster5Currve7BallId = ballWithAbilityLevel1Id;
					}
				}

				if (faster5Currve7BallId != -1)
				{
					string temp = pLoadouts[2];
					pLoadouts[2] = pLoadouts[faster5Currve7BallId];
					pLoadouts[faster5Currve7BallId] = temp;
				}
			}

			if (mLoadOuts == null)
			{
				return;
			}

			// On a count mismatch nothing is built and mInitDone stays false, so kicks are
			// ignored.
			if (mLoadOuts.Length != pLoadouts.Length)
			{
				return;
			}

			for (int i = 0; i < pLoadouts.Length; i++)
			{
				GameItem gameItem = this[pLoadouts[i]];
				// Slots whose id is missing from the catalog are left untouched.
				if (gameItem != null)
				{
					mLoadOuts[i].gameObject.SetActive(true);
					mLoadOuts[i].Init(gameItem, i);
					mLoadOuts[i].SubscribeOnClick(OnBallClicked);
				}
			}

			OnLoadoutsInitialized();
		}

		private void OnLoadoutsInitialized()
		{
			mInitDone = true;
			InitBallsUsedCollection();
			ImplShow();
			mLoudOutBallBadge.Init();
		}

		/// <summary>
		/// Loads the per-ball usage counts from public data only once per component lifetime.
		/// </summary>
		private void InitBallsUsedCollection()
		{
			if (ballsUsed == null)
			{
				OnReceivedPlayerData(UserData.pPlayer.publicData);
			}
		}

		void ImplShow()
		{
			gameObject.SetActive(true);
			if (mAnim != null)
			{
				mAnim.Play("In");
			}
		}


		/// <summary>
		/// Selects by slot index and highlights the slot whose template _Id matches.
		/// </summary>
		private void UpdateCurrentBall(int id)
		{
			mCurrentBall = id;
			OnBallSelect(this[pLoadouts[id]], mCurrentBall);
			SetBallState(mLoadOuts[mCurrentBall]._Id);
		}

		/// <summary>
		/// The handler unsubscribes itself when it fires, so one click yields one ability check.
		/// </summary>
		private void OnBallClicked(GameItem ball, int id)
		{
			KOTournamentPlayer localPlayer = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();

			if (localPlayer != null)
			{
				localPlayer.OnNewBallSelect += OnPlayerSelectingNewBall;
			}

			OnBallSelect(ball, id);
		}

		/// <summary>
		/// Highlights the matching slot with the tracker's total mana and resets every other slot
		/// to default.
		/// </summary>
		private void SetBallState(int activeBallId)
		{
			for (int index = 0; index < mLoadOuts.Length; index++)
			{
				if (mLoadOuts[index]._Id == activeBallId)
				{
					mLoadOuts[index]._SelectionCircle.SetActive(true);
					mLoadOuts[index].MarkBallToActivatedState(mUIAbilityProgressTracker.pTotalMana);
				}
				else
				{
					mLoadOuts[index]._SelectionCircle.SetActive(false);
					mLoadOuts[index].MarkBallToDefaultState();
				}
			}
		}
        
		/// <summary>
		/// A null item changes nothing. Otherwise the level goes to the room, the index becomes
		/// current and pending for the position swap, and the local player is told the item id.
		/// </summary>
		private void OnBallSelect(GameItem ball, int id)
		{
            if (ball == null)
            {
                return;
            }
            CGMultiplayerManager.SetRoomProperty("SelectedBallLevel", UserData.pPlayer.inventory[ball._id].level.ToString());

			UpdateBallStats(ball);

			this.id = id;
			if (id != mCurrentBall)
			{
				mCurrentBall = id;
			}
            

			KOTournamentPlayer player = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
			if (player != null)
			{
				player.SetProperty("new_ball_equipped", ball._id);
            }
		}
        
		/// <summary>
		/// Each bar fills with stat divided by its maximum. A curve of 7 against a maximum of 10
		/// gives 0.7 and the label "7".
		/// </summary>
		private void UpdateBallStats(GameItem ball)
		{
            mLblBallCurve._Sprite.fillAmount = ball.levels[UserData.pPlayer.inventory[ball._id].level - 1].curve / BallSystemManager.GetMaxCurveStat();
            mLblBallSpeed._Sprite.fillAmount = ball.levels[UserData.pPlayer.inventory[ball._id].level - 1].speed / BallSystemManager.GetMaxSpeedStat();
            mLblBallAccuracy._Sprite.fillAmount = ball.levels[UserData.pPlayer.inventory[ball._id].level - 1].accuracy / BallSystemManager.GetMaxAccuracy();

            mLblBallCurve._Label.text = ball.levels[UserData.pPlayer.inventory[ball._id].level - 1].curve.ToString("0");
			mLblBallSpeed._Label.text = ball.levels[UserData.pPlayer.inventory[ball._id].level - 1].speed.ToString("0");
            mLblBallAccuracy._Label.text = ball.levels[UserData.pPlayer.inventory[ball._id].level - 1].accuracy.ToString("0");
		}

		void OnPlayerSelectingNewBall(KOTournamentPlayer player)
		{
			player.OnNewBallSelect -= OnPlayerSelectingNewBall;
			// Ability readiness is read before SetBallState resets the slot's visuals.
			bool ballActivated = mLoadOuts[mCurrentBall].pCanAbilityActivate && PowerupManager.Initialized;
			SetBallState(mLoadOuts[mCurrentBall]._Id);

			if (ballActivated)
			{
				if (mUIAbilityProgressTracker.CanConsumeAbilityAndUse())
				{
					GameItem item = GSConfiguration.GetItem(player.pNewEquippedBallID);
					if (item != null)
					{
						// Ability types not listed stay Undefined and activate nothing.
						PowerupType type = PowerupType.Undefined;
						if (item.abilityType == AbilityType.EagleEye)
						{
							type = PowerupType.EagleEye;
						}
						else if (item.abilityType == AbilityType.Freeze)
						{
							type = PowerupType.FreezeBall;
						}
						else if (item.abilityType == AbilityType.Ghost)
						{
							type = PowerupType.FireBall;
						}
						else if (item.abilityType == AbilityType.MirrorImage)
						{
							type = PowerupType.Mirror;
						}
						else if (item.abilityType == AbilityType.MultiBall)
						{
							type = PowerupType.MultiBallCurveCone;
						}
						else if (item.abilityType == AbilityType.Slow)
						{
							type = PowerupType.Slacken;
						}
						else if (item.abilityType == AbilityType.AeroDynamic)
						{
							type = PowerupType.AeroDynamic;
						}
						else if (item.abilityType == AbilityType.Banana)
						{
							type = PowerupType.Banana;
						}
						else if (item.abilityType == AbilityType.Teleport)
						{
							type = PowerupType.Teleport;
						}
						if (type != PowerupType.Undefined)
						{
							PowerupManager.ActivatePowerup(type, 0, true, false);
							
							// Only the local player's own turn counts toward abilities used.
							if (player && player.IsLocal && player.pIsCurrentTurn)
							{
								player.TotalAbilitiesUsed++;
							}
							// Touches stay blocked after activation until SetupLoadouts re-enables
							// them.
							_BallTouchBlockCollider.enabled = true;
							if (OnPowerUpActivated != null)
								OnPowerUpActivated();
						}
					}
				}

			}
		}

		void OnAnimationOutComplete(Anim3D anim, string name)
		{
			if (name == "Out")
			{
				// Removing the listener keeps repeated Hide calls from stacking handlers.
				mAnim._Anims.Find((p) => { return p._Name == "Out"; })._OnAnimationDone.RemoveListener(OnAnimationOutComplete);
				gameObject.SetActive(false);
			}
		}

		void ImplOnKick()
		{
			if (mInitDone)
			{
				
				_BallTouchBlockCollider.enabled = true;
			
				// In turn-based match types the ball is used up only on the local player's turn.
				// In every other type it is always used up.
				if (StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || StageManager.CurrentMatchType == MatchData.Type.TurnbasedTargetShooting)
				{
					if (PlayerManager.GetLocalPlayer<KOTournamentPlayer>().pIsCurrentTurn)
					{
                        mLoadOuts[mCurrentBall].pIsInteractable = false;
					}
				}
				else
				{
					mLoadOuts[mCurrentBall].pIsInteractable = false;
				}
				mLoadOuts[mCurrentBall].SetAbilityStatus(false);
				HideUsedBallsIfAny();
				UpdateBallUsed();
			}
		}

		#region Manage Balls Used
		/// <summary>
		/// Usage count per ball item id. It stays null until the slots are first populated.
		/// </summary>
		Dictionary<string, int> ballsUsed;
		void OnReceivedPlayerData(Dictionary<string, object> data)
		{
			if (data != null && data.ContainsKey("BALLS_USE_KEY"))
			{
				try
				{
					// Missing data or a failed parse both leave an empty dictionary, so later
					// increments never hit null.
					ballsUsed = ExtensionMethods.FromJson<Dictionary<string, int>>(data["BALLS_USE_KEY"].ToString());
				}
				catch (System.Exception error)
				{
					CGDebug.LogException("Failed to convert object to dictionary of ballsUsed with error : " + error.Message, CGDebug.Priority.High);
					ballsUsed = new Dictionary<string, int>();
				}
			}
			else
			{
				ballsUsed = new Dictionary<string, int>();
			}
		}

		void UpdateBallUsed()
		{
			try
			{
				// Counts the kick under the current ball's id and saves the whole map as JSON in
				// PlayerPrefs. Any exception skips the save silently.
				if (ballsUsed.ContainsKey(pLoadouts[mCurrentBall]))
				{
					ballsUsed[pLoadouts[mCurrentBall]]++;
				}
				else
				{
					ballsUsed.Add(pLoadouts[mCurrentBall], 1);
				}

				PlayerPrefs.SetString("BALLS_USE_KEY", ballsUsed.ToJson());
			}
			catch (System.Exception)
			{
				return;
			}
		}

		/// <summary>
		/// Used balls are deactivated and the rest reactivated before the grid relayouts them.
		/// </summary>
		void HideUsedBallsIfAny()
		{
			for (int i = 0; i < mLoadOuts.Length; i++)
			{
				if (!mLoadOuts[i].pIsInteractable)
				{
					mLoadOuts[i].gameObject.SetActive(false);
				} else
				{
					mLoadOuts[i].gameObject.SetActive(true);
				}
			}
			mBallGrid.repositionNow = true;
			mBallGrid.onReposition += OnReposition;
		}
		void OnReposition()
		{
			for (int i = 0; i < mLoadOuts.Length; i++)
			{
				mLoadOuts[i].OnReposition();
			}
			mBallGrid.onReposition -= OnReposition;
		}

		/// <summary>
		/// Shows the ability bar if at least one slot has an ability available.
		/// </summary>
		private void HideAbilityBarIfNoAbilityBall()
		{
			bool isAnyAbilityBall = false;
			for (int i = 0; i < mLoadOuts.Length; i++)
			{
				if (mLoadOuts[i]._isAbilityAvailable)
				{
					isAnyAbilityBall = true;
					break;
				}
			}
			mAbilityBarRoot.SetActive(isAnyAbilityBall);
		}

		void ResetBallsIfNoneLeft()
		{
			for (int i = 0; i < mLoadOuts.Length; i++)
			{
				if (mLoadOuts[i].pIsInteractable)
				{
					return;
				}
			}

			ResetBalls();
		}

		/// <summary>
		/// Makes every ball usable again and sets its ability status back to whether it has one.
		/// </summary>
		void ResetBalls()
		{
			for (int i = 0; i < mLoadOuts.Length; i++)
			{
				mLoadOuts[i].pIsInteractable = true;
				mLoadOuts[i].SetAbilityStatus(mLoadOuts[i]._isAbilityAvailable);
                HideUsedBallsIfAny();
			}
		}
		#endregion

	/// <summary>
	/// Index of the current ball, shared by mLoadOuts and pLoadouts.
	/// </summary>
	private int mCurrentBall;
	/// <summary>
	/// Home position of the first slot, swapped with the selected ball's slot in OnEnable and
	/// OnDisable.
	/// </summary>
	[SerializeField] private Vector3 mFirstBallPosition;

	[SerializeField] private BallTemplate mFirstBall;
	}
}
