using UnityEngine;

/// <summary>
/// The field camera's swipe area (the camera holds a reference to it).
/// </summary>
public class FieldCamSwipeRecognizer : MonoBehaviour
{
}
