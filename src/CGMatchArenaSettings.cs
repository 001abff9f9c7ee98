using System;
using UnityEngine;

/// <summary>
/// The arenas a multiplayer mode offers (data object: onevsonedata/OneVsOne, OneVsThree,
/// tournamentsettings/KOTournament2Rounds, KOTournament3Rounds): for each arena its stake and
/// rewards, how many players it takes, the match timings and how its button looks.
/// </summary>
[Serializable]
public class CGMatchArenaSettings : ScriptableObject
{
	[Serializable]
	public class CGMatchAreana
	{
		/// <summary>
		/// The stage (tier) of the arena.
		/// </summary>
		public int _Id;
		public string _Name;
		public string _IconPath;
		public MatchData.Type _MatchType = MatchData.Type.TurnBasedMultiplayer;
		public bool _IsAvailableToPlay = true;

		/// <summary>
		/// Players in the room (the whole tournament) and players in one match.
		/// </summary>
		public int _PlayersCount = 2;
		public int _PlayersPerMatch = 2;

		public int _BetAmount;
		public int _WinnerAmount;
		public int _RunnerUpAmount;

		/// <summary>
		/// Seconds; extra time is played when a match ends tied, at most _MaxExtraTimeAllowed
		/// times.
		/// </summary>
		public int _PlayDuration;
		// Quick play's arena (TurnBasedStateLogic) leaves it unset, and the bots only finish their
		// countdown when it is above 0: the arenas that set it use 3.
		public int _CountDownTime = 3;
		public int _ExtraTimeOnMatchTie;
		public int _MaxExtraTimeAllowed;

		/// <summary>
		/// Seconds the room waits for players before the tournament starts, and between bots
		/// joining it.
		/// </summary>
		public float _PreMatchDuration;
		public FloatRange _BotJoinFrequency = new FloatRange();

		/// <summary>
		/// The range of the "players online" figure shown on the arena's button.
		/// </summary>
		public int _MinOnlinePlayers;
		public int _MaxOnlinePlayers;

		public Color _NormalColor = Color.white;
		public Color _HoverColor = Color.white;
		public Color _PressedColor = Color.white;

		/// <summary>
		/// A copy that can be changed without touching these settings.
		/// </summary>
		public CGMatchAreana Clone()
		{
			CGMatchAreana clone = (CGMatchAreana)MemberwiseClone();
			if (_BotJoinFrequency != null)
			{
				clone._BotJoinFrequency = new FloatRange(_BotJoinFrequency._Min, _BotJoinFrequency._Max);
			}
			return clone;
		}
	}

	public CGMatchAreana[] _Arena = new CGMatchAreana[0];

	/// <summary>
	/// How often (seconds) the "players online" figures are drawn again.
	/// </summary>
	public double _RefreshOnlinePlayersTimerInSeconds = 30;
}
