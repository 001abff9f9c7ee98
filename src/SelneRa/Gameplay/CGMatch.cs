/*
 * Tracks one multiplayer match: its players, its status and its winner. AddPlayersToMatch wires
 * each player's status event to OnPlayerStatusChanged. That handler moves the match to the next
 * stage once every counted player reaches the changed status, and it aborts or re-checks the match
 * when a player exits. Every transition goes through SetStatus, which raises OnMatchStatusChanged.
 * Local players also subscribe the match to network events, so a failed room join can mark it
 * disconnected or end it.
 */
using System.Collections.Generic;

using System;

using UnityEngine;
using SelneRa.Networking;


namespace SelneRa.Gameplay
{
	public class CGMatch
	{
		/// <summary>
		/// Raised by SetStatus after every status change, with this match as the argument.
		/// </summary>
		public System.Action<CGMatch> OnMatchStatusChanged;
		public System.Action<Player> OnAddingPlayerToMatch;

#region Unity
#endregion

#region Implementation 

		public enum GameMode
		{
			Synchronous,
			Asynchronous,
			TurnBased,
		}

		/// <summary>
		/// Checks such as mStatus &lt; Status.BeginningMatch depend on this declaration order, so
		/// reordering members changes which transitions are allowed.
		/// </summary>
		public enum Status
		{
			WaitingForPlayers,
			PlayersReadyForMatch,
			BeginningMatch,
			PlayersReadyToPlay,
			Started,
			Aborted,
			Ended,
			Tied,
			Disconnected,
		}

		public int pPlayersCountInMatch { get { return mPlayersCountInMatch; } }
		
		/// <summary>
		/// Seconds since OnMatchStart, both sides measured from DateTime.MinValue; started at S and
		/// read 90 s later gives 90. Aborted, Ended, Tied and Disconnected also sort after Started,
		/// so the value keeps growing once play stops; before Started it is 0.
		/// </summary>
		protected double mMatchElapsedTime
		{
			get
			{
				return mStatus >= CGMatch.Status.Started
                    ? (DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds / 1000 - mMatchStartedTime
					: 0;
			}
		}

		protected List<Player> mPlayers = new List<Player>();

		protected List<Player> mScoreTiedPlayers = new List<Player>();

		private int mPlayersCountInMatch = 0;

		protected int mMaxPlayersCount;

		/// <summary>
		/// Stays -1 until OnMatchStart sets it; the exit handler adds mMatchDuration to it to get
		/// the scheduled end.
		/// </summary>
		protected double mMatchStartedTime = -1;

		protected CGMatch.Status mStatus;
		protected CGMatch.GameMode mGameType;
		protected CGMatchArenaSettings.CGMatchAreana mArena;

		protected float mMatchDuration;
		/// <summary>
		/// Shared by all instances; set by PrivateSetLocalMatch, read by pCurrentMatch and cleared
		/// by ResetLocalMatch.
		/// </summary>
		private static CGMatch mLocalMatch;

		private Player mWinner;
		
		protected void SetWinner(Player winner)
		    {
				mWinner = winner;
			}

		public void StartMatch()
		{
			OnMatchStart();
		}
		
		/// <summary>
		/// Stops at the first player below InitCompleted; an empty player list returns true.
		/// </summary>
		public bool ArePlayersInitialised()
		{
			bool retVal = true;

			foreach (Player p in mPlayers)
			{
				retVal &= p.pStatus >= Player.Status.InitCompleted;
				if (!retVal) break;
			}

			return retVal;
		}

		public CGMatch.Status GetStatus()
		{
			return mStatus;
		}

		public CGMatch.GameMode pGameMode
		{
			get { return mGameType; }
		}

		public Player GetWinner()
		{
			return mWinner;
		}

		/// <summary>
		/// Uses as T, so a player that is not a T is added as null and the list still has one entry
		/// per player.
		/// </summary>
		public List<T> GetPlayersInMatch<T>() where T : Player
		{
			List<T> players = new List<T>();

			foreach (Player p in mPlayers)
			{
				players.Add(p as T);
			}

			return players;
		}

		public List<T> GetTiedPlayersInMatch<T>() where T : Player
		{
			List<T> players = new List<T>();

			foreach (Player p in mScoreTiedPlayers)
			{
				players.Add(p as T);
			}

			return players;
		}

		public virtual void Init(params object[] initParams)
		{			
			mStatus  = Status.WaitingForPlayers;
		}

		/// <summary>
		/// Always removes the first player, so RemovePlayerFromMatch must drop it from mPlayers or
		/// this loop never ends; a local player unsubscribes the network callback first.
		/// </summary>
		public virtual void DeInit()
		{
			while (mPlayers.Count > 0)
			{
				if (mPlayers[0].IsLocal)
				{
					CGMultiplayerManager.OnNetworkEventCall -= NetworkEventsCallback;
				}

				RemovePlayerFromMatch(mPlayers[0]);
			}

			mPlayers.Clear();
		}

		public void ResetLocalMatch()
		{
			mLocalMatch = null;
		}

		public virtual void OnUpdate()
		{

		}
#region ADD_REMOVE_PLAYERS

		/// <summary>
		/// The player is reset and hooked before it is listed; a local player also subscribes this
		/// match to network events, which DeInit undoes.
		/// </summary>
		public virtual void AddPlayersToMatch<T>(T inPlayer) where T : Player
		{
			inPlayer.OnPlayerStatusChange += OnPlayerStatusChanged;
			inPlayer.Reset();

			mPlayers.Add(inPlayer);
			if(OnAddingPlayerToMatch!=null)
				OnAddingPlayerToMatch(inPlayer);

			mPlayersCountInMatch++;
			
			if (inPlayer.IsLocal)
			{
				CGMultiplayerManager.OnNetworkEventCall += NetworkEventsCallback;
			}
		}

		public virtual void RemovePlayerFromMatch(Player player)
		{
			player.OnPlayerStatusChange -= OnPlayerStatusChanged;
			mPlayers.Remove(player);
		}

		public virtual void OnPlayersReadyToPlay()
		{
			SetStatus(Status.PlayersReadyToPlay);
		}

		public virtual void OnPlayersCountDownDone()
		{
			
		}

#endregion

		protected void SetStatus(Status status)
		{
			mStatus = status;

			Log("Status set: " + mStatus, CGDebug.Mask.Gameplay);

			if(OnMatchStatusChanged!=null)
				OnMatchStatusChanged(this);
		}

		protected void SetGameMode(CGMatch.GameMode type)
		{
			mGameType = type;
		}

		protected virtual int MaxPlayersCount
		{
			get { return mMaxPlayersCount; }
		}

		protected virtual void IdentifyWinner(bool isMatchAborted)
		{
		}

		protected virtual void EnterGamePlay()
		{

		}

		protected virtual void OnPlayersReadyForMatch()
		{
			SetStatus(Status.PlayersReadyForMatch);
		}

		protected virtual void OnPlayersEnteringGamePlay()
		{
			SetStatus(Status.BeginningMatch);
		}

		/// <summary>
		/// Stores the start time before switching to Started so elapsed time counts from here; when
		/// tied players exist only they are notified.
		/// </summary>
		protected virtual void OnMatchStart()
		{
            mMatchStartedTime = (DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds / 1000;
			SetStatus(Status.Started);

			List<Player> players = mScoreTiedPlayers.Count > 0 ? mScoreTiedPlayers : mPlayers;

			foreach (Player p in players)
			{
				p.OnMatchStarted();
			}
		}

		protected virtual void OnMatchAborted(Player playerAborted)
		{
			SetStatus(Status.Aborted);

			foreach (Player p in mPlayers)
			{
				p.OnPlayerStatusChange -= OnPlayerStatusChanged;
			}
		}

		/// <summary>
		/// Each player is unhooked before being notified, so status changes it makes in
		/// OnMatchEnded no longer reach this match.
		/// </summary>
		protected virtual void OnMatchEnded()
		{
			SetStatus(Status.Ended);

			for (int i = 0; i < mPlayers.Count; i++)
			{
				Player p = mPlayers[i];
				p.OnPlayerStatusChange -= OnPlayerStatusChanged;
				p.OnMatchEnded();
			}
		}

		/// <summary>
		/// Players stay hooked here, so their later status changes still drive the handler, which
		/// accepts GamePlaySetupDone and exits while Tied.
		/// </summary>
		protected virtual void OnMatchTied()
		{
			SetStatus(Status.Tied);

			for (int i = 0; i < mPlayers.Count; i++)
			{
				Player p = mPlayers[i];
				p.OnMatchTied();
			}
		}
		/// <summary>
		/// Works on the tied players if there are any, otherwise on all players. It advances only
		/// when the changed player is among them, their count equals MaxPlayersCount, and each has
		/// reached the changed status (the exact same status while Tied). For example, with A at
		/// ReadyToPlay and B moving to ReadyToPlay, OnPlayersReadyToPlay runs if the match is still
		/// below PlayersReadyToPlay.
		/// </summary>
		protected virtual void OnPlayerStatusChanged(Player playerChanged)
		{
			
			List<Player> players = mScoreTiedPlayers.Count > 0 ? mScoreTiedPlayers : mPlayers;
			Log($"OnPlayerStatusChanged {playerChanged.Name}\t{playerChanged.pStatus}\t{players.Count}\t{mPlayers.Count}\t{MaxPlayersCount}", CGDebug.Mask.Gameplay);

			if (players.Find(p => p == playerChanged) != null && players.Count == MaxPlayersCount)
			{
				var retVal = true;

                foreach (Player player in players)
				{
                    Log("Player : " + player.Name + "\t" + player.pStatus, CGDebug.Mask.Gameplay);
                    retVal &= (mStatus == Status.Tied )? player.pStatus == playerChanged.pStatus : player.pStatus >= playerChanged.pStatus;
				}

                Log("are players in same state" + retVal, CGDebug.Mask.Gameplay);
				if (retVal)
				{
					switch(playerChanged.pStatus)
					{
						case Player.Status.GamePlaySetupDone:
						if(mStatus < Status.PlayersReadyForMatch || mStatus == Status.Tied)
						{
							OnPlayersReadyForMatch();
						}
					break;

						case Player.Status.EnteringGamePlay:
                        if(mStatus < Status.BeginningMatch)
                        {
                            OnPlayersEnteringGamePlay();
                        }
						break;

						case Player.Status.ReadyToPlay:
						if(mStatus < Status.PlayersReadyToPlay)
						{
							OnPlayersReadyToPlay();
						}
						break;

						case Player.Status.PlayerCountDownDone:
						if(mStatus == Status.PlayersReadyToPlay)
						{
							OnPlayersCountDownDone();
						}
						break;

						// A winner is looked for only with two or more players. With no winner
						// outside TurnBased the match ties; otherwise it ends, so a lone player
						// always ends it.
						case Player.Status.Ended:
						if(mStatus < Status.Ended)
						{
							if(players.Count > 1){
							IdentifyWinner(false);
							}

							if(players.Count > 1 && mWinner == null && pGameMode != GameMode.TurnBased)
							{ 
							OnMatchTied();
							}
							else
							{
							OnMatchEnded();
							}
						}
						break;
					}

				}
			}

			// Runs whether or not the all-players check above passed, but only before Aborted or
			// while Tied.
			if (playerChanged.pStatus == Player.Status.Exited)
			{
				if (mStatus < Status.Aborted || mStatus == Status.Tied)
				{
					int exitedCount = 0;

					if (players != null) { exitedCount = players.FindAll(p => p.pStatus == Player.Status.Exited).Count; }

					// For example, three players with two exited gives 3 - 2 = 1, so only one is
					// left.
					bool isOnlyPlayerLeft = players.Count - exitedCount <= 1;
					// The match aborts when at most one player remains or the local player left.
					// The top score among AppStatus None players, whether it is shared, and
					// whether the disconnect came within one second of the scheduled end are only
					// logged here.
					if (isOnlyPlayerLeft || playerChanged.IsLocal)
					{
						bool isAbortedAferStart = mStatus >= Status.Started;
						int highestScore = 0;

						foreach (Player player in players)
						{
							if (player.pAppStatus == Player.AppStatus.None)
							{
								if (mGameType != GameMode.TurnBased)
								{
									if (player.Score > highestScore)
									{
										highestScore = player.Score;
									}
								}
                                else
                                {
									// TurnBased matches expect KOTournamentPlayer instances and
									// compare GoalsScored instead of Score.
									KOTournamentPlayer koPlayer = player as KOTournamentPlayer;

									if (koPlayer.GoalsScored > highestScore)
									{
										highestScore = koPlayer.GoalsScored;
									}
								}
							}
						}

						bool isTiedAbort = mGameType != GameMode.TurnBased ? players.FindAll(x => x.Score == highestScore).Count > 1 : players.FindAll(x => (x as KOTournamentPlayer).GoalsScored == highestScore).Count > 1;
						// Scheduled end in seconds from DateTime.MinValue, clamped at 0 because
						// MinValue.AddSeconds with a negative value throws.
						double mtimeDuration = mMatchStartedTime + mMatchDuration;

						mtimeDuration = mtimeDuration < 0 ? 0 : mtimeDuration;

						bool isMatchEndServerAbort = (playerChanged.pDisconnectedTime - DateTime.MinValue.AddSeconds(mtimeDuration)).TotalSeconds > -1;
						bool isAborted = true;
						

						Log(string.Format("Match Ended By Player Exit: \n\t\t Was Aborted: \t{0} \n\t\t Aborted After Game Start: \t{1} \n\t\t Was Disconnected After Match End: \t{2} \n\t\t Was Tied: \t{3} \n\t\t Player Who Disconnected: \t{4}", isAborted, isAbortedAferStart, isMatchEndServerAbort, isTiedAbort, playerChanged.ToStringFull()), CGDebug.Mask.Gameplay);

						if (players.Count > 1 && isOnlyPlayerLeft)
						{
							IdentifyWinner(isAborted);
						}

						OnMatchAborted(playerChanged);
					}

					if (!isOnlyPlayerLeft && CGMultiplayerManager.pIsMaster)
					{
						playerChanged.pStatus = Player.Status.Ended;
					}

					// With three or more players, the one who left may have been holding back the
					// next stage, so the remaining players are checked again. A stage advances
					// when every remaining player has reached its threshold, for example
					// ReadyToPlay before BeginningMatch.
					if (!isOnlyPlayerLeft && players.Count > 2)
					{
						var retVal = true;
						List<Player> remainingPlayers = players.FindAll(player => player.pStatus < Player.Status.Exited);

						if (mStatus < Status.BeginningMatch)
						{
							foreach (Player player in remainingPlayers)
							{
								List<Player> playersMinusCurrentPlayer = remainingPlayers.FindAll(ap => ap != player);
								retVal &= (mStatus == Status.Tied)? playersMinusCurrentPlayer.Find(op => (op.pStatus != player.pStatus)) == null : playersMinusCurrentPlayer.Find(op => (op.pStatus < Player.Status.ReadyToPlay)) == null;
							}

							if (retVal)
							{
								OnPlayersEnteringGamePlay();
							}
						}
						else if (mStatus < Status.PlayersReadyToPlay)
						{
							foreach (Player player in remainingPlayers)
							{
								List<Player> playersMinusCurrentPlayer = remainingPlayers.FindAll(ap => ap != player);
								retVal &= (mStatus == Status.Tied)? playersMinusCurrentPlayer.Find(op => (op.pStatus != player.pStatus)) == null : playersMinusCurrentPlayer.Find(op => (op.pStatus < Player.Status.PlayerCountDownDone)) == null;
							}

							if (retVal)
							{
								OnPlayersReadyToPlay();
							}
						}
						else if (mStatus == Status.PlayersReadyToPlay)
						{
							foreach (Player player in remainingPlayers)
							{
								List<Player> playersMinusCurrentPlayer = remainingPlayers.FindAll(ap => ap != player);
								retVal &= (mStatus == Status.Tied)? playersMinusCurrentPlayer.Find(op => (op.pStatus != player.pStatus)) == null : playersMinusCurrentPlayer.Find(op => (op.pStatus < Player.Status.StartedPlaying)) == null;
							}

							if (retVal)
							{
								OnPlayersCountDownDone();
							}
						}
					}
				}
			}
		}

		protected virtual void LogError(string message, string prefix = "CGMatch")
		{
			string output = prefix + " : " + message;
			Debug.LogError(output);
		}

		protected virtual void LogVital(string message, string prefix = "CGMatch")
		{
			string output = prefix + " : " + message;
			Debug.Log(output);
		}

		protected virtual void Log(string message, CGDebug.Mask mask = CGDebug.Mask.Gameplay, string prefix = "CGMatch")
		{
			string output = prefix + " : " + message;
		}

		/// <summary>
		/// Handles only JoinRoomFailed, and only for statuses 1 to 4 in declaration order
		/// (PlayersReadyForMatch through Started). With more than one player the match becomes
		/// Disconnected; otherwise it ends.
		/// </summary>
		void NetworkEventsCallback(CGNetworkEventCode inEventCode, params object[] eventObjects)
		{
		  if (inEventCode == CGNetworkEventCode.JoinRoomFailed)
			{
				int currentStatus = (int) GetStatus();
				
				if(currentStatus > 0 && currentStatus < 5)
				{
					if(mPlayers.Count > 1)
					{
						SetStatus(Status.Disconnected);
					}
					else
					OnMatchEnded();

				}
			}
		}

		void OnLocalPlayerFailedToRejoinMatch()
		{
			ErrorFailingToJoinRoom();

			LogVital("Aborting to main menu, local client has disconnected permanently.");
		}

		/// <summary>
		/// Tears down the player manager, returns the UI and state machine to the main menu, shows
		/// a localized connectivity-lost popup with an OK button, and hides the fade transition if
		/// it is active.
		/// </summary>
		void ErrorFailingToJoinRoom()
		{
			PlayerManager.DeInit();
			GuiSingleton<UiMainMenu>.Instance.ShowScreenType(UiMainMenu.MainScreenType.MAINMENU);
			BullyFSM.pInstance.ChangeState("MainMenu");
            PopupData popupData              =  new PopupData();
			popupData.title                  = Localization.Get("error_photon_connectivity_lost_title");
            popupData.message                = Localization.Get("error_photon_connectivity_lost_message");

				popupData.showOk                 = true;
			
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(popupData);

			if(Singleton<GuiManager>.Instance._FadeInOutTransition.gameObject.activeInHierarchy)
			{
				GuiManager.ShowFadingTransition(false);
			}
		}

		#endregion

		#region Static API

		public static void PrivateSetLocalMatch(CGMatch match)
		{
			mLocalMatch = match;
		}

		static public CGMatch pCurrentMatch
		{
			get { return mLocalMatch; }
		}

		public bool IsLocalPlayerTied()
		{
			if (mScoreTiedPlayers.Count > 0)
			{
				return mScoreTiedPlayers.Find(p => p.IsLocal) != null;
			}

			return false;
		}

		#endregion
	}
}
