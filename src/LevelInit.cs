using System;
using UnityEngine;
using SelneRa;

/// <summary>
/// Lives in a level and raises OnLevelReady with the level's name once every WaitList in the level
/// is ready (at once if it has none). It reports once per level load.
/// </summary>
public class LevelInit : MonoBehaviour
{
	/// <summary>
	/// Raised with the name of the level (ResourceManager.pCurrentLevel, e.g. "mainscene") when it
	/// is ready.
	/// </summary>
	public static event Action<string> OnLevelReady;

	private bool mReported = false;

	void Update()
	{
		if (mReported)
		{
			return;
		}

		WaitList[] lWaitLists = FindObjectsOfType<WaitList>();
		for (int i = 0; i < lWaitLists.Length; i++)
		{
			if (!lWaitLists[i].IsReady())
			{
				return;
			}
		}

		mReported = true;
		enabled = false;

		if (OnLevelReady != null)
		{
			OnLevelReady(ResourceManager.pCurrentLevel);
		}
	}
}
