using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A full-screen background that fades in to cover a change of screen and fades out again.
/// </summary>
public class UiFadeInOutTransition : MonoBehaviour
{
	/// <summary>
	/// The background whose alpha is faded.
	/// </summary>
	public UIWidget _Background;

	/// <summary>
	/// Length of one fade in seconds, in real time.
	/// </summary>
	public float _Duration = 0.5f;

	/// <summary>
	/// Fades the background in (inAnimateIn) or out and then calls inCallback. The object is
	/// switched on for the fade and switched off once a fade out has ended.
	/// </summary>
	public void AnimateBackground(bool inAnimateIn, Action inCallback)
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(Fade(inAnimateIn ? 0f : 1f, inAnimateIn ? 1f : 0f, inCallback, !inAnimateIn));
	}

	IEnumerator Fade(float inFrom, float inTo, Action inCallback, bool inDeactivate)
	{
		float lStart = Time.realtimeSinceStartup;
		while (true)
		{
			float lProgress = _Duration > 0f ? (Time.realtimeSinceStartup - lStart) / _Duration : 1f;
			if (_Background != null)
			{
				_Background.alpha = Mathf.Lerp(inFrom, inTo, lProgress);
			}
			if (lProgress >= 1f)
			{
				break;
			}
			yield return null;
		}

		if (inCallback != null)
		{
			inCallback();
		}

		if (inDeactivate)
		{
			gameObject.SetActive(false);
		}
	}
}
