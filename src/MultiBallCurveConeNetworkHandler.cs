using UnityEngine;

/// <summary>
/// Shows the multi-ball curve cone to the other players of the room: the kicking player's client
/// asks them, through this object's PhotonView, to show their copy of it.
/// </summary>
public class MultiBallCurveConeNetworkHandler : Photon.MonoBehaviour
{
	/// <summary>
	/// The cone shown on the other clients.
	/// </summary>
	public GameObject _Cone;

	public void SendOpponentsMessageToInstantiateMe()
	{
		if (!PhotonNetwork.inRoom || photonView == null)
		{
			return;
		}
		photonView.RPC("RPCInstantiateMultiBallCurveCone", PhotonTargets.Others);
	}

	[PunRPC]
	public void RPCInstantiateMultiBallCurveCone()
	{
		GameObject cone = _Cone != null ? _Cone : gameObject;
		cone.SetActive(true);
	}
}
