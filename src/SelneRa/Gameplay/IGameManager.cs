/*
 * Contract for a game session manager that exposes room properties and a mode, is set up with Init
 * and torn down with DeInit, runs a game between StartGame and EndGame, and receives room updates,
 * room instantiations and the room-full signal from the network layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;
using SelneRa.Networking;

namespace SelneRa.Gameplay
{
    public enum GameMode
    {
        Singleplayer,
        RealTimeMultiplayer,
        TurnbasedMultiplayer,
        KOTournament
    }

    public interface IGameManager
    {
        Hashtable RoomProperties { get; }
        GameMode Mode { get; }

        void SetRoomProperties(Dictionary<string, object> properties);

        void Init(params object[] inObject);
        void DeInit();

        void StartGame(params object[] inObjects);
        void EndGame();

        //Callbacks from NetworkManager
        void OnRoomPropertiesUpdated(Hashtable properties);
        GameObject InstantiateGOInRoom(string inPrefabName, Vector3 inPosition, Quaternion inRotation, byte inGroup, object[] inData);
        void OnGameObjectInstantiatedInRoom(object info);
        void OnRoomFull();
    }
}
