/*
 * Enums, constants and two interfaces for networking with Photon. They cover connection and join
 * states, lobby and matchmaking options, encryption settings, sync choices for transforms and
 * rigidbodies, ownership and log levels. IPunObservable is the per-component hook that receives a
 * PhotonStream and message info. IPunPrefabPool pairs creating a GameObject from a prefab id with
 * destroying it.
 */
using UnityEngine;

public enum AuthModeOption {
    Auth = 0,
    AuthOnce = 1,
    AuthOnceWss = 2,
}

public enum ConnectionState {
    Disconnected = 0,
    Connecting = 1,
    Connected = 2,
    Disconnecting = 3,
    InitializingApplication = 4,
}

public static class EncryptionDataParameters {
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}

/// <summary>
/// Jumps from 0 to 10, so don't treat the named values as a contiguous range.
/// </summary>
public enum EncryptionMode {
    PayloadEncryption = 0,
    DatagramEncryption = 10,
}

public interface IPunObservable {
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public interface IPunPrefabPool {
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    void Destroy(GameObject gameObject);
}

/// <summary>
/// Backed by byte, like LobbyType and MatchmakingMode, so each value fits in a single byte.
/// </summary>
public enum JoinMode : byte {
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3,
}

/// <summary>
/// Internal, unlike the other enums here, so it is visible only inside its own assembly.
/// </summary>
internal enum JoinType {
    CreateRoom = 0,
    JoinRoom = 1,
    JoinRandomRoom = 2,
    JoinOrCreateRoom = 3,
}

/// <summary>
/// The values skip 1; code must not assume every number from 0 to 3 is a named member.
/// </summary>
public enum LobbyType : byte {
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3,
}

public enum MatchmakingMode : byte {
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2,
}

public enum OnSerializeRigidBody {
    OnlyVelocity = 0,
    OnlyAngularVelocity = 1,
    All = 2,
}

public enum OnSerializeTransform {
    OnlyPosition = 0,
    OnlyRotation = 1,
    OnlyScale = 2,
    PositionAndRotation = 3,
    All = 4,
}

public enum OwnershipOption {
    Fixed = 0,
    Takeover = 1,
    Request = 2,
}

public enum PhotonLogLevel {
    ErrorsOnly = 0,
    Informational = 1,
    Full = 2,
}
