using UnityEngine;

/// <summary>
/// The wind readout of the match HUD; the wind console shows and hides it.
/// </summary>
public class UiWindInfo : MonoBehaviour
{
}
