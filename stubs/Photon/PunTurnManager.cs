// Stand-in for PunTurnManager, IPunTurnManagerCallbacks and TurnExtensions (Photon PUN classic utilities):
// turn-based play on top of room properties and events. The turn number and its start time are room
// properties; moves are events (reaching this client only, offline); the turn timer runs on PhotonNetwork's
// server clock; the listener hears of each turn begun, move, finish, completed turn and timed-out turn.
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public interface IPunTurnManagerCallbacks
{
    /// <summary>A new turn began (the room's turn property changed).</summary>
    void OnTurnBegins(int turn);

    /// <summary>Every player in the room finished the turn.</summary>
    void OnTurnCompleted(int turn);

    /// <summary>A player moved without finishing the turn.</summary>
    void OnPlayerMove(PhotonPlayer player, int turn, object move);

    /// <summary>A player made the final move of the turn.</summary>
    void OnPlayerFinished(PhotonPlayer player, int turn, object move);

    /// <summary>The turn's time ran out.</summary>
    void OnTurnTimeEnds(int turn);
}

public class PunTurnManager : Photon.PunBehaviour
{
    public const byte TurnManagerEventOffset = 0;
    public const byte EvMove = 1 + TurnManagerEventOffset;
    public const byte EvFinalMove = 2 + TurnManagerEventOffset;

    /// <summary>Seconds a turn lasts.</summary>
    public float TurnDuration = 20f;

    public IPunTurnManagerCallbacks TurnManagerListener;

    private readonly HashSet<PhotonPlayer> finishedPlayers = new HashSet<PhotonPlayer>();
    private bool mIsOverCallProcessed;
    private bool mListening;

    /// <summary>The room's current turn; 0 before the first BeginTurn.</summary>
    public int Turn
    {
        get { return PhotonNetwork.room != null ? PhotonNetwork.room.GetTurn() : 0; }
        private set
        {
            mIsOverCallProcessed = false;
            if (PhotonNetwork.room != null)
            {
                PhotonNetwork.room.SetTurn(value, true);
            }
        }
    }

    /// <summary>Seconds since the current turn began, on the server clock.</summary>
    public float ElapsedTimeInTurn
    {
        get
        {
            if (PhotonNetwork.room == null)
            {
                return 0f;
            }
            return (PhotonNetwork.ServerTimestamp - PhotonNetwork.room.GetTurnStart()) / 1000.0f;
        }
    }

    public float RemainingSecondsInTurn
    {
        get { return Mathf.Max(0f, TurnDuration - ElapsedTimeInTurn); }
    }

    /// <summary>Every player in the room finished the current turn.</summary>
    public bool IsCompletedByAll
    {
        get { return PhotonNetwork.room != null && Turn > 0 && finishedPlayers.Count == PhotonNetwork.room.PlayerCount; }
    }

    public bool IsFinishedByMe
    {
        get { return finishedPlayers.Contains(PhotonNetwork.player); }
    }

    /// <summary>The current turn's time ran out.</summary>
    public bool IsOver
    {
        get { return RemainingSecondsInTurn <= 0f; }
    }

    public void Start()
    {
        Listen();
    }

    public void Update()
    {
        if (Turn > 0 && IsOver && !mIsOverCallProcessed)
        {
            mIsOverCallProcessed = true;
            if (TurnManagerListener != null)
            {
                TurnManagerListener.OnTurnTimeEnds(Turn);
            }
        }
    }

    public void OnDestroy()
    {
        if (mListening)
        {
            PhotonNetwork.OnEventCall -= OnEvent;
            mListening = false;
        }
    }

    /// <summary>Starts the next turn: the room's turn goes up by one and its start time is now.</summary>
    public void BeginTurn()
    {
        Turn = Turn + 1;
    }

    /// <summary>
    /// Sends a move of the current turn; finished marks the local player's final move of the turn. A player
    /// who finished the turn can send no more moves in it.
    /// </summary>
    public void SendMove(object move, bool finished)
    {
        if (IsFinishedByMe)
        {
            Debug.LogWarning("Can't SendMove. Turn is finished by this player.");
            return;
        }
        Listen();
        Hashtable moveHt = new Hashtable();
        moveHt["turn"] = Turn;
        moveHt["move"] = move;
        byte evCode = finished ? EvFinalMove : EvMove;
        // To the others in the room (nobody, offline); the sender handles its own move below.
        PhotonNetwork.RaiseEvent(evCode, moveHt, true, null);
        if (finished)
        {
            PhotonNetwork.player.SetFinishedTurn(Turn);
        }
        OnEvent(evCode, moveHt, PhotonNetwork.player.ID);
    }

    public bool GetPlayerFinishedTurn(PhotonPlayer player)
    {
        return player != null && finishedPlayers.Contains(player);
    }

    /// <summary>Handles a move event: tells the listener of the move or finish, and of the completed turn.</summary>
    public void OnEvent(byte eventCode, object content, int senderId)
    {
        if (eventCode != EvMove && eventCode != EvFinalMove)
        {
            return;
        }
        Hashtable evTable = content as Hashtable;
        if (evTable == null)
        {
            return;
        }
        PhotonPlayer sender = PhotonPlayer.Find(senderId);
        int turn = evTable["turn"] is int ? (int)evTable["turn"] : 0;
        object move = evTable["move"];
        if (eventCode == EvMove)
        {
            if (TurnManagerListener != null)
            {
                TurnManagerListener.OnPlayerMove(sender, turn, move);
            }
            return;
        }
        if (turn == Turn && sender != null)
        {
            finishedPlayers.Add(sender);
            if (TurnManagerListener != null)
            {
                TurnManagerListener.OnPlayerFinished(sender, turn, move);
            }
        }
        if (IsCompletedByAll && TurnManagerListener != null)
        {
            TurnManagerListener.OnTurnCompleted(Turn);
        }
    }

    /// <summary>A changed turn property begins a new turn: finishes are cleared and the listener told.</summary>
    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged != null && propertiesThatChanged.ContainsKey(TurnExtensions.TurnPropKey))
        {
            mIsOverCallProcessed = false;
            finishedPlayers.Clear();
            if (TurnManagerListener != null)
            {
                TurnManagerListener.OnTurnBegins(Turn);
            }
        }
    }

    private void Listen()
    {
        if (!mListening)
        {
            PhotonNetwork.OnEventCall += OnEvent;
            mListening = true;
        }
    }
}

public static class TurnExtensions
{
    /// <summary>Room property holding the current turn.</summary>
    public static readonly string TurnPropKey = "Turn";

    /// <summary>Room property holding the server time (ms) at which the turn began.</summary>
    public static readonly string TurnStartPropKey = "TStart";

    /// <summary>Prefix of the room property holding the last turn a player finished (followed by the player's ID).</summary>
    public static readonly string FinishedTurnPropKey = "FToA";

    public static void SetTurn(this Room room, int turn, bool setStartTime = false)
    {
        if (room == null || room.CustomProperties == null)
        {
            return;
        }
        Hashtable turnProps = new Hashtable();
        turnProps[TurnPropKey] = turn;
        if (setStartTime)
        {
            turnProps[TurnStartPropKey] = PhotonNetwork.ServerTimestamp;
        }
        room.SetCustomProperties(turnProps);
    }

    public static int GetTurn(this RoomInfo room)
    {
        if (room == null || room.CustomProperties == null || !room.CustomProperties.ContainsKey(TurnPropKey))
        {
            return 0;
        }
        return (int)room.CustomProperties[TurnPropKey];
    }

    public static int GetTurnStart(this RoomInfo room)
    {
        if (room == null || room.CustomProperties == null || !room.CustomProperties.ContainsKey(TurnStartPropKey))
        {
            return 0;
        }
        return (int)room.CustomProperties[TurnStartPropKey];
    }

    public static int GetFinishedTurn(this PhotonPlayer player)
    {
        Room room = PhotonNetwork.room;
        if (room == null || player == null)
        {
            return 0;
        }
        object turn = room.CustomProperties[FinishedTurnPropKey + player.ID];
        return turn is int ? (int)turn : 0;
    }

    public static void SetFinishedTurn(this PhotonPlayer player, int turn)
    {
        Room room = PhotonNetwork.room;
        if (room == null || player == null)
        {
            return;
        }
        Hashtable finishedTurnProp = new Hashtable();
        finishedTurnProp[FinishedTurnPropKey + player.ID] = turn;
        room.SetCustomProperties(finishedTurnProp);
    }
}
