using System;
using System.Collections.Generic;
using SelneRa;
using SelneRa.Gameplay;

/// <summary>
/// The match manager of the friend challenges (PWFModeManager): a private tournament played
/// live with the friend (sync, more than one player per match) or alone against the friend's
/// score to beat (async). When the local match ends it reports to the mode manager.
/// </summary>
public class PWFMatchManager : KOTournamentManager
{
	/// <summary>
	/// A live match with the friend has ended: the match and its players.
	/// </summary>
	public static Action<KOTournamentStageMatch, List<KOTournamentPlayer>> OnSyncMatchEnds;

	/// <summary>
	/// A match against the friend's score has ended.
	/// </summary>
	public Action<KOTournamentStageMatch> OnAsyncMatchEnds;

	bool mIsSyncMatch = true;
	CGChallengeData mChallengedMatchData;

	/// <summary>
	/// The friend's challenge being answered; null when the local player sent the challenge or
	/// plays live.
	/// </summary>
	public CGChallengeData pChallengedMatchData
	{
		get { return mChallengedMatchData; }
	}

	public bool pIsSyncMatch
	{
		get { return mIsSyncMatch; }
	}

	public override void CreatePrivateTournament(CGMatchArenaSettings.CGMatchAreana arena, string privateTournamentName, string[] expectedUserIds, bool online = true)
	{
		mIsSyncMatch = online;
		mChallengedMatchData = null;
		CurrentGameType = GameType.WithFriends;
		base.CreatePrivateTournament(arena, privateTournamentName, expectedUserIds, online);
	}

	/// <summary>
	/// Joining a friend's room is always a live match.
	/// </summary>
	public override void JoinPrivateTournament(string privateTournamentName, CGMatchArenaSettings.CGMatchAreana arena)
	{
		mIsSyncMatch = true;
		mChallengedMatchData = null;
		CurrentGameType = GameType.WithFriends;
		base.JoinPrivateTournament(privateTournamentName, arena);
	}

	public void SetChallengedMatchData(CGChallengeData challengeData)
	{
		mChallengedMatchData = challengeData;
	}

	/// <summary>
	/// The player is done with the challenge's result: the match is left and the friends' screen
	/// shown again.
	/// </summary>
	public void OnContinueClicked()
	{
		mChallengedMatchData = null;
		DeInit();
		if (BullyFSM.pInstance != null && BullyFSM.pInstance.current != null && BullyFSM.pInstance.current.name == "ChallengeFriends")
		{
			UiPlayWithFriends.ShowUI("World");
		}
	}

	protected override void OnLocalPlayerMatchEnded(CGMatch match)
	{
		base.OnLocalPlayerMatchEnded(match);

		KOTournamentStageMatch stageMatch = match as KOTournamentStageMatch;
		if (mIsSyncMatch)
		{
			if (OnSyncMatchEnds != null)
			{
				OnSyncMatchEnds(stageMatch, match.GetPlayersInMatch<KOTournamentPlayer>());
			}
		}
		else if (OnAsyncMatchEnds != null)
		{
			OnAsyncMatchEnds(stageMatch);
		}
	}
}
