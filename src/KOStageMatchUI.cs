using System;
using SelneRa.Gameplay;
using UnityEngine;

/// <summary>
/// One match of the knock-out bracket (UIKOTournamentTree): the stage and group it shows and
/// its two player slots. A slot fills when a player is added to the match; once both are filled
/// the bracket hears that the match is ready.
/// </summary>
[Serializable]
public class KOStageMatchUI
{
	/// <summary>
	/// One player's place in the bracket.
	/// </summary>
	[Serializable]
	public class PlayerSlot
	{
		public CGWidget _ParentWidget;

		/// <summary>
		/// Runs while the slot waits for its player.
		/// </summary>
		[NonSerialized]
		public KOTreePlayerSearchAnim _SearchAnim;

		[NonSerialized]
		public KOTournamentPlayer pPlayer;

		public void Set(KOTournamentPlayer player)
		{
			pPlayer = player;
			if (_SearchAnim != null)
			{
				_SearchAnim.gameObject.SetActive(false);
			}
			if (_ParentWidget != null)
			{
				if (_ParentWidget._Label != null)
				{
					_ParentWidget._Label.text = player.Name;
				}
				if (_ParentWidget._Texture != null && player.pAvatarPicture != null)
				{
					_ParentWidget._Texture.mainTexture = player.pAvatarPicture;
				}
			}
		}

		public void Reset()
		{
			pPlayer = null;
			if (_SearchAnim != null)
			{
				_SearchAnim.gameObject.SetActive(true);
			}
		}
	}

	public TournamentStages Stage;

	/// <summary>
	/// Group within the stage, from 1.
	/// </summary>
	public int _Group;

	public PlayerSlot _Player1 = new PlayerSlot();
	public PlayerSlot _Player2 = new PlayerSlot();

	[NonSerialized]
	KOTournamentStageMatch mMatch;

	public void OnStageMatchAdded(KOTournamentStageMatch match)
	{
		if (mMatch != null)
		{
			mMatch.OnAddingPlayerToMatch -= OnAddingPlayerToMatch;
		}
		mMatch = match;
		mMatch.OnAddingPlayerToMatch += OnAddingPlayerToMatch;
		foreach (KOTournamentPlayer player in match.GetPlayersInMatch<KOTournamentPlayer>())
		{
			AddPlayer(player);
		}
	}

	public void Reset()
	{
		if (mMatch != null)
		{
			mMatch.OnAddingPlayerToMatch -= OnAddingPlayerToMatch;
			mMatch = null;
		}
		_Player1.Reset();
		_Player2.Reset();
	}

	void OnAddingPlayerToMatch(Player player)
	{
		AddPlayer(player as KOTournamentPlayer);
	}

	void AddPlayer(KOTournamentPlayer player)
	{
		if (player == null || _Player1.pPlayer == player || _Player2.pPlayer == player)
		{
			return;
		}
		if (_Player1.pPlayer == null)
		{
			_Player1.Set(player);
		}
		else if (_Player2.pPlayer == null)
		{
			_Player2.Set(player);
		}
		else
		{
			return;
		}

		if (_Player1.pPlayer != null && _Player2.pPlayer != null && GuiSingleton<UIKOTournamentTree>.Instance != null)
		{
			GuiSingleton<UIKOTournamentTree>.Instance.OnMatchReadyAnimDone(this);
		}
	}
}
