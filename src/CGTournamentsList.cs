using System;
using UnityEngine;

/// <summary>
/// The knock-out tournaments on offer (data object: tournamentsettings/Tournaments): each is an
/// arena with its id, the medals won or lost, and how it is unlocked; plus the ids of past
/// tournaments whose trophies the profile shows.
/// </summary>
[Serializable]
public class CGTournamentsList : ScriptableObject
{
	[Serializable]
	public class CGTournament : CGMatchArenaSettings.CGMatchAreana
	{
		public enum UnlockType
		{
			/// <summary>
			/// Unlocked at pUnlockValue medals in total.
			/// </summary>
			MEDAL,
			/// <summary>
			/// Unlocked in the league whose index (in the "LeagueNames" list) is pUnlockValue.
			/// </summary>
			LEAGUE
		}

		public string _TournamentID;
		public UnlockType _UnlockType = UnlockType.MEDAL;
		public int _UnlockValue;
		public int _WinMedals;
		public int _LoseMedals;

		public int pUnlockValue
		{
			get { return _UnlockValue; }
		}

		public int pWinMedals
		{
			get { return _WinMedals; }
		}

		public int pLoseMedals
		{
			get { return _LoseMedals; }
		}
	}

	public CGTournament[] _Tournaments = new CGTournament[0];

	public string[] _TournamentIdsHistory = new string[0];
}
