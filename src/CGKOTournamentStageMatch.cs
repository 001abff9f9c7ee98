using System.Collections.Generic;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Networking;

/// <summary>
/// One match of a knock-out tournament: the stage it belongs to and the group of that stage.
/// Players added to it have reached its stage.
/// </summary>
public class CGKOTournamentStageMatch : CGMatch
{
	public TournamentStages pStage { get; set; }

	/// <summary>
	/// Group within the stage, from 1.
	/// </summary>
	public int pGroupId { get; set; }

	/// <summary>
	/// The player's stage becomes this match's stage; written by the master (for everyone, bots
	/// included) or by the player's own client. A player moving on from an earlier stage waits
	/// for this match's setup again: the local player before its pairing is complete (which
	/// readies it), a bot once in the match (where the master readies it).
	/// </summary>
	public override void AddPlayersToMatch<T>(T inPlayer)
	{
		CGKOTournamentPlayer koPlayer = inPlayer as CGKOTournamentPlayer;
		bool movingOn = koPlayer != null && koPlayer.pCurrentStage != TournamentStages.None && koPlayer.pCurrentStage != pStage;
		if (movingOn && koPlayer.IsLocal)
		{
			koPlayer.pStatus = Player.Status.WaitingGamePlaySetup;
		}

		base.AddPlayersToMatch<T>(inPlayer);

		if (koPlayer != null && (CGMultiplayerManager.pIsMaster || koPlayer.IsLocal) && koPlayer.pCurrentStage != pStage)
		{
			if (movingOn && koPlayer.IsBot)
			{
				koPlayer.pStatus = Player.Status.WaitingGamePlaySetup;
			}
			koPlayer.pCurrentStage = pStage;
		}
	}

	/// <summary>
	/// Once the players of this match are ready for it they enter gameplay: each client moves its
	/// own player on, the master the bots; when all have, the match is beginning. In a tie replay
	/// only the tied players take part.
	/// </summary>
	protected override void EnterGamePlay()
	{
		base.EnterGamePlay();

		List<Player> players = new List<Player>(mScoreTiedPlayers.Count > 0 ? mScoreTiedPlayers : mPlayers);
		foreach (Player player in players)
		{
			if ((player.IsLocal || (player.IsBot && CGMultiplayerManager.pIsMaster)) && player.pStatus < Player.Status.EnteringGamePlay)
			{
				player.pStatus = Player.Status.EnteringGamePlay;
			}
		}
	}

	/// <summary>
	/// The player with the highest score wins (of the tied players in a tie replay; when the match
	/// was aborted, of those still in it); a turn-based match is won on goals, as its turns are counted.
	/// Players level at the top are the match's tied players and there is no winner; KOTournamentStageMatch
	/// settles ties between them.
	/// </summary>
	protected override void IdentifyWinner(bool isMatchAborted)
	{
		base.IdentifyWinner(isMatchAborted);

		List<Player> players = new List<Player>(mScoreTiedPlayers.Count > 0 ? mScoreTiedPlayers : mPlayers);
		if (isMatchAborted)
			players.RemoveAll(p => p.pStatus == Player.Status.Exited);
		if (players.Count == 0)
			return;

		System.Func<Player, int> points = p => pGameMode == GameMode.TurnBased && p is KOTournamentPlayer ? ((KOTournamentPlayer)p).GoalsScored : p.Score;
		int best = points(players[0]);
		foreach (Player player in players)
			if (points(player) > best)
				best = points(player);
		List<Player> top = players.FindAll(p => points(p) == best);
		if (top.Count == 1)
		{
			SetWinner(top[0]);
		}
		else
		{
			mScoreTiedPlayers.Clear();
			mScoreTiedPlayers.AddRange(top);
		}
	}

	/// <summary>
	/// Called by the tournament manager with the room properties that changed.
	/// </summary>
	public virtual void OnRoomPropertiesUpdated(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
	}

	public override string ToString()
	{
		return "Stage match " + pStage + " group " + pGroupId + " (" + GetStatus() + ", " + mPlayers.Count + " players)";
	}
}
