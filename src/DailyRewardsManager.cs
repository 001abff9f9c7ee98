using UnityEngine;

/// <summary>
/// Counts the matches played today toward the daily rewards; present only while its object is
/// in the scene.
/// </summary>
public class DailyRewardsManager : MonoBehaviour
{
	public static DailyRewardsManager pInstance { get; private set; }

	/// <summary>
	/// Matches played since the object was made.
	/// </summary>
	public int pMatchesPlayed { get; set; }

	void Awake()
	{
		pInstance = this;
	}

	void OnDestroy()
	{
		if (pInstance == this)
		{
			pInstance = null;
		}
	}
}
