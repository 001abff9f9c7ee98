using UnityEngine;

/// <summary>
/// A gate between two stages on the career map panel; the player walks past it when the next stage
/// opens.
/// </summary>
public class GateSlot : MonoBehaviour
{
}
