using UnityEngine;
using SelneRa.Gameplay;

/// <summary>
/// Shows, on a player's HUD slot, that the player cannot be reached (its app is out of focus or
/// disconnected), following the player's app status.
/// </summary>
public class UIHUDPlayerReachabilityIndicator : MonoBehaviour
{
	/// <summary>
	/// Shown while the player cannot be reached.
	/// </summary>
	public GameObject _Indicator;

	KOTournamentPlayer mPlayer;

	public void Init(KOTournamentPlayer player)
	{
		DeInit();
		mPlayer = player;
		if (mPlayer != null)
		{
			mPlayer.OnAppStatusChange += OnAppStatusChange;
			OnAppStatusChange(mPlayer);
		}
	}

	public void DeInit()
	{
		if (mPlayer != null)
		{
			mPlayer.OnAppStatusChange -= OnAppStatusChange;
			mPlayer = null;
		}
		SetShown(false);
	}

	void OnAppStatusChange(Player player)
	{
		SetShown(player != null && player.pAppStatus != Player.AppStatus.None);
	}

	void SetShown(bool shown)
	{
		if (_Indicator != null)
		{
			_Indicator.SetActive(shown);
		}
	}

	void OnDestroy()
	{
		if (mPlayer != null)
		{
			mPlayer.OnAppStatusChange -= OnAppStatusChange;
		}
	}
}
