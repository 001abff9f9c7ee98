using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using SelneRa.Networking;

namespace SelneRa.Gameplay
{
	public class Player : EntityBase
	{
#region Unity

#endregion

#region Implementation

		public enum AppStatus
		{
			None = 0,
			OutOfFocus,
			Disconnected,
			// The app in the background is out of focus.
			Background = OutOfFocus,
		}

		public enum Status
		{
			None = 0,
			Initialising,
			InitCompleted,
			WaitingGamePlaySetup,
			GamePlaySetupDone,
			EnteringGamePlay,
			ReadyToPlay,
			PlayerCountDownDone,
			StartedPlaying,
			InMenu,
			Exited,
			Ended,
			PostGamePlay,
			RematchAccepted,
			RematchRejected
		}

		virtual public bool IsLocal { get; private set; }

		virtual public bool IsMaster { get; protected set; }

		virtual public bool IsBot { get; set; }

		virtual public string NickName { get; private set; }

		virtual public bool IsInactive { get; set; }

		public const string GMPY_PROPKEY_Score = "scr";

		public const string PROPKEY_PlayerStatus = "pst";

		public const string PROPKEY_AppStatus = "appst";

		public const string PROPKEY_DisconnectedTime = "disconnected_time";

		public const string PROPKEY_LastOutOfFocusEpoch = "last_out_of_focus";

		public const string CURRENT_TURN_KEY = "CurrentTurnKey";

		public System.Action<Player> OnPlayerStatusChange;

		public System.Action<Player> OnAppStatusChange;

		public System.Action<Player, Dictionary<string, object>> OnPlayerPropertiesChanged;

		virtual public int Score
		{
			get
			{
				return GetScore();
			}

			set
			{
				SetScore(value);
			}
		}

		virtual public bool pIsCurrentTurn
		{
			get
			{
               return GetProperty<bool>(CURRENT_TURN_KEY);
			}
			set
			{
				SetProperty(Player.CURRENT_TURN_KEY, value);
			}
		}

		virtual public Player.Status pStatus
		{
			get
			{
				return GetProperty<Player.Status>(PROPKEY_PlayerStatus , Player.Status.Initialising);
			}

			set
			{
				Log(string.Format("Status set to: {0}", value), CGDebug.Mask.Gameplay);
				SetProperty(PROPKEY_PlayerStatus, value);
				
			}
		}

		virtual public Player.AppStatus pAppStatus
		{
			get
			{
				return mFocusStall ? Player.AppStatus.OutOfFocus : GetProperty<Player.AppStatus>(PROPKEY_AppStatus , Player.AppStatus.None);
			}

			set
			{
				if(value == Player.AppStatus.Disconnected)
				{
					pDisconnectedTime = DateTime.UtcNow;
				}

				Log(string.Format("App Status set to: {0}", value), CGDebug.Mask.Gameplay);
				SetProperty(PROPKEY_AppStatus, value);
				
			}
		}

        public System.DateTime pLastOutOfFocus
        {
            get
            {
                return DateTime.Parse(GetProperty<string>(PROPKEY_LastOutOfFocusEpoch , DateTime.MinValue.ToString()));
            }

            set
            {
                Log("pLastOutOfFocus Set: " + value, CGDebug.Mask.Gameplay);
                SetProperty(PROPKEY_LastOutOfFocusEpoch, value.ToString());
            }
        }

		public System.DateTime pDisconnectedTime
		{
			get
			{
				return DateTime.Parse(GetProperty<string>(PROPKEY_DisconnectedTime, DateTime.MinValue.ToString()));
			}

			private set
			{
				Log("Disconnected Time Set: " + value, CGDebug.Mask.Gameplay);
				SetProperty(PROPKEY_DisconnectedTime, value.ToString());
			}
		}

		public int pPlayerTtl
		{
			get
			{
				return CGMultiplayerManager.pPlayerTTL / 1000;
			}
		}

		public static List<Player> Players
		{
			get
			{
				return PlayerManager.Players;
			}
		}

        public static T GetLocalPlayer<T>() where T : Player
        {
            return PlayerManager.GetLocalPlayer<T>();
        }

        public static List<T> GetPlayersAs<T>() where T : Player
		{
			return PlayerManager.GetPlayersAs<T>();
		}

		private Player.Status mPrevStatus;

		private Player.AppStatus mPrevAppStatus;

		private bool mFocusStall;

		public override void Init ()
		{
			pLastOutOfFocus = DateTime.MinValue;
            pAppStatus = AppStatus.None; // Reset app status, as most cases when Player gets initialised the player would be is active state, and the application if opened would be least likely to be in focus.

			ConnectivityMonitor.AddListener(OnInternetStateChange);
		}

			virtual public void StartOutOfFocusSimulation(DateTime focusLost)
			{
				if ((int)pAppStatus < (int)Player.AppStatus.OutOfFocus)
				{
					pLastOutOfFocus = focusLost;
					pAppStatus = Player.AppStatus.OutOfFocus;
				}
			}

			virtual public void StopOutOfFocusSimulation()
			{
				if ((int)pAppStatus < (int)Player.AppStatus.Disconnected)
				{
					pLastOutOfFocus = DateTime.MinValue;
					pAppStatus = Player.AppStatus.None;
				}
			}
		
		override public void Reset ()
		{
			base.Reset ();
			Score = 0;
		}

		void StartOutOfFocusCounter()
		{
		float outOfFocusTimeOut = CommonData.GetFloat("OutOfFocusTimeOut" , 15.0f);
			StopCoroutine("SimulationOutOfFocusCounter");
		StartCoroutine(SimulationOutOfFocusCounter(outOfFocusTimeOut));
		}

		virtual protected IEnumerator SimulationOutOfFocusCounter(float sec)
		{
			if (pLastOutOfFocus == DateTime.MinValue)
			{
				if (CGDebug.CanLog(CGDebug.Mask.Gameplay))
				{
					Log("pLastOutOfFocus set to min value, cancelling out of focus counter!", CGDebug.Mask.Gameplay);
				}
				yield break;
			}

			Log("Starting Out Of Focus Counter, with: sec " + sec, CGDebug.Mask.Gameplay);

			DateTime timeout = pLastOutOfFocus.AddSeconds(sec);

			bool isCancelled = false;

			while(CGMultiplayerManager.pRoomTime < timeout)
			{
				if (!PhotonNetwork.isMasterClient)
				{
					isCancelled = true;
					Log("Not master anymore cancelling simulation, Out Of Focus Time Out Counter", CGDebug.Mask.Gameplay);
					yield break;
				}
				if (pAppStatus < Player.AppStatus.OutOfFocus)
				{
					isCancelled = true;
					Log("Player has return before time out cancelling counter, Out Of Focus Time Out", CGDebug.Mask.Gameplay);

					yield break;
				}

				if (pAppStatus == Player.AppStatus.Disconnected)
				{
					isCancelled = true;
					Log("Player has disconnected cancelling counter, Out Of Focus Time Out", CGDebug.Mask.Gameplay);

					yield break;
				}

				yield return new WaitForSeconds(1);
			}

			if (!isCancelled)
			{
				MasterSimulationLog("Player, " + Name + " Out Of Focus Time Out, declaring disconnected permanently");
				OnOutOfFocusTimedOut();
			}
		}

		virtual protected void OnPlayerDisconnectedPermanently()
		{
		}

		virtual protected void OnOutOfFocusTimedOut()
		{
		}



		virtual protected void OnStatusChanged()
		{

		}

		override protected void OnPropertiesUpdated (Dictionary<string, object> properties)
		{
			if (properties.ContainsKey(PROPKEY_AppStatus) && mPrevAppStatus != pAppStatus)
			{
				mPrevAppStatus = pAppStatus;

				if (OnAppStatusChange != null)
				{
					OnAppStatusChange(this);
				}

				if (pAppStatus == AppStatus.OutOfFocus && CGMultiplayerManager.pIsMaster)
				{
					StartOutOfFocusCounter();
				}
			}

			if (properties != null && properties.ContainsKey(PROPKEY_PlayerStatus))
			{
				Player.Status value = (Player.Status)properties[PROPKEY_PlayerStatus];

				if (mPrevStatus != value)
				{
					mPrevStatus = value;
					Log ("Status Updated to: " + value, CGDebug.Mask.Gameplay);

					OnStatusChanged();

					if (OnPlayerStatusChange != null)
					{
						OnPlayerStatusChange(this);
					}
				}
			}
			if (OnPlayerPropertiesChanged != null)
			{
				OnPlayerPropertiesChanged(this, properties);
			}
		}

		virtual public void OnMatchStarted()
		{

		}

		virtual public void OnMatchEnded()
		{

		}

		virtual public void OnMatchTied()
		{

		} 

		virtual public bool HasProperty(string key)
		{
			return false;
		}

		public T GetAs<T>() where T : Player
		{
			return (T)this;
		}

		virtual protected void OnApplicationFocus(bool infocus)
		{
			if (IsLocal)
			{
				if (infocus)
				{
					StartCoroutine(StallFocusReturnFor(0.5f));
				}
			}
		}

		virtual protected void SetScore(int score)
		{
			SetProperty(GMPY_PROPKEY_Score, score);
		}

		private int GetScore()
		{
			return GetProperty<int>(GMPY_PROPKEY_Score);
		}

		virtual protected void LogError(string message, string prefix = "Player")
		{
			string output = LogFormatter(message, prefix);
			Debug.LogError(output);
		}

		virtual protected void Log(string message, CGDebug.Mask mask = CGDebug.Mask.Gameplay, string prefix = "Player")
		{
			string output = LogFormatter(message, prefix);
		}

		virtual protected void UniversalLog(string message, CGDebug.Mask mask = CGDebug.Mask.Gameplay,string prefix = "Player")
		{
		}

		virtual protected void MasterSimulationLog (string message, string prefix = "Player")
		{

		}

		string LogFormatter(string message, string prefix)
		{
			string retVal = "UTC: " + CGMultiplayerManager.pRoomTime + ", " + prefix + ": " +  (IsLocal ? "Loc" : "Rem") + " " + ToString  (	) + " : " + message ;
			return retVal;
		}

		public override string ToString ()
		{
			string retVal = (IsMaster ? " *Mas" : string.Empty);

            retVal += (IsBot ? " *Bot" : string.Empty);
            retVal += " ID: " + ID + ", name: " + (string.IsNullOrEmpty(Name) ? "-" : Name);

			return retVal;
        }

		public string ToStringFull()
		{
			return ToString () + $" \n\t\t App Status: {pAppStatus}, \n\t\t Status: {pStatus}";
		}

		IEnumerator StallFocusReturnFor(float sec)
		{
			mFocusStall = true;

			WaitUntil wait_till_connection_establishment =  new WaitUntil(() => CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom );
			yield return wait_till_connection_establishment;

			yield return new WaitForSeconds(sec);
			mFocusStall = false;

			if(this!=null && gameObject!=null)
			{
				ConnectivityMonitor.IsNetworkAvailable((result)=>{

				if(result 
#if GS_AVAILABLE 
				|| GameSparks.Core.GS.Available
#endif
				)
				{
					StopOutOfFocusSimulation();
				}

				});
			}
		}

		private void OnInternetStateChange(ConnectivityMonitor.Status status)
		{
			if (IsLocal)
			{
				mFocusStall = status != ConnectivityMonitor.Status.Online;
			}
		}
#endregion
	}

}
