/*
 * Shared network enums for property targets, message receivers, server kinds and view
 * synchronization modes.
 */
using System;

[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0,
    Game = 1,
    Actor = 2,
    /// <summary>
    /// GameAndActor is 3, the bitwise OR of Game (1) and Actor (2).
    /// </summary>
    GameAndActor = 3
}

public enum ReceiverGroup : byte
{
    Others,
    All,
    MasterClient
}

public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}

public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}
