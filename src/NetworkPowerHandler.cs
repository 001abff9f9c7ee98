using UnityEngine;

/// <summary>
/// Sits on a power-up effect: tells whether this copy of the effect belongs to the local player
/// (true) or shows the opponent's power-up to an observer (false).
/// </summary>
public class NetworkPowerHandler : MonoBehaviour
{
	public bool _IsMine;
}
