// Stand-in for FriendInfo (Photon PUN classic): online state of a friend found with PhotonNetwork.FindFriends.
// Offline nobody else is connected, so every friend reads as offline and not in a room.
public class FriendInfo
{
    public string Name { get; internal set; }

    public bool IsOnline { get; internal set; }

    public string Room { get; internal set; }

    public bool IsInRoom
    {
        get { return IsOnline && !string.IsNullOrEmpty(Room); }
    }

    public override string ToString()
    {
        return string.Format("{0}\t is: {1}", Name, !IsOnline ? "offline" : (IsInRoom ? "playing" : "on master"));
    }
}
