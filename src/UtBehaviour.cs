using System;
using UnityEngine;

/// <summary>
/// Passes the application's pause and quit messages on to static events, so that classes that are
/// not in the scene (UserData, TimeLogger) can react to them. One of these lives in the scene.
/// </summary>
public class UtBehaviour : MonoBehaviour
{
	/// <summary>
	/// Raised with true when the application goes to the background and false when it returns.
	/// </summary>
	public static event Action<bool> OnAppPauseEvent;

	/// <summary>
	/// Raised when the application quits.
	/// </summary>
	public static event Action OnAppQuit;

	void OnApplicationPause(bool inPaused)
	{
		if (OnAppPauseEvent != null)
		{
			OnAppPauseEvent(inPaused);
		}
	}

	void OnApplicationQuit()
	{
		if (OnAppQuit != null)
		{
			OnAppQuit();
		}
	}
}
