using UnityEngine;

/// <summary>
/// Class MessagesBase.
/// </summary>
public class MessagesBase : MonoBehaviour
{
  /// <summary>
  /// Start this instance.
  /// </summary>
  private void Start()
  {

  }

  /// <summary>
  /// Update this instance.
  /// </summary>
  private void Update()
  {
  }
}
