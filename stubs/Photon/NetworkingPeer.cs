// Stand-in for NetworkingPeer (Photon PUN classic), reached through PhotonNetwork.networkingPeer: the list of
// registered PhotonViews by view ID and the players of the current room (offline: the local player only).
using System.Collections.Generic;
using UnityEngine;

public class NetworkingPeer
{
    /// <summary>Every view with a view ID, by that ID.</summary>
    public readonly Dictionary<int, PhotonView> photonViewList = new Dictionary<int, PhotonView>();

    internal NetworkingPeer()
    {
    }

    public PhotonPlayer GetPlayerWithId(int number)
    {
        PhotonPlayer local = PhotonNetwork.player;
        if (PhotonNetwork.inRoom && local.ID == number)
        {
            return local;
        }
        return null;
    }

    public PhotonView GetPhotonView(int viewID)
    {
        PhotonView view;
        if (photonViewList.TryGetValue(viewID, out view) && view != null)
        {
            return view;
        }
        return null;
    }

    /// <summary>Takes the view out of the list (it keeps its view ID).</summary>
    public void LocalCleanPhotonView(PhotonView view)
    {
        UnregisterPhotonView(view);
    }

    internal void RegisterPhotonView(PhotonView view)
    {
        PhotonView listed;
        if (photonViewList.TryGetValue(view.viewID, out listed) && listed != null && !ReferenceEquals(listed, view))
        {
            Debug.LogError(string.Format("PhotonView ID duplicate found: {0}. New: {1} old: {2}. Maybe one wasn't destroyed on scene load?!", view.viewID, view, listed));
            return;
        }
        photonViewList[view.viewID] = view;
    }

    internal void UnregisterPhotonView(PhotonView view)
    {
        PhotonView listed;
        if (photonViewList.TryGetValue(view.viewID, out listed) && (ReferenceEquals(listed, view) || listed == null))
        {
            photonViewList.Remove(view.viewID);
        }
    }
}
