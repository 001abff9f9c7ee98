using System;

namespace SelneRa
{
	/// <summary>
	/// A friend challenge as it travels between the two players: who owns it, who sent this copy
	/// (Challenger) and to whom (Receivers), the bet and reward, both scores (ChallengerScore is
	/// the owner's), the match to replay, and its deadlines in server time.
	/// </summary>
	[Serializable]
	public class CGChallengeData
	{
		public enum ChallengeState
		{
			New,
			Idle,
			Waiting,
			Accepted,
			Completed,
			Rejected
		}

		public string ChallengeID;
		public string ChallengeOwnerUUID;
		public string ChallengeOwnerCountry;
		public string Challenger;
		public string ChallengerName;
		public string OpponentName;
		public string[] Receivers;
		public ChallengeState State;
		public int ChallengerScore;
		public int OpponentScore;
		public int BetAmount;
		public int RewardAmount;
		public int BetMedalAmount;
		public int RewardMedalAmount;

		/// <summary>
		/// Life of this copy on the server, as the sender sets it.
		/// </summary>
		public int ExpiryTime;

		public DateTime ChallengeExpiryTime;
		public DateTime ChallengeCompletionTime;

		/// <summary>
		/// Until this time the challenger may not nudge (buzz) the opponent again.
		/// </summary>
		public DateTime BuzzExpireTime;

		public MultiplayerMatchData MatchData;

		public bool HasExpired()
		{
			return ChallengeExpiryTime < ServerTime.pCurrentTime;
		}

		public bool HasBuzzExpired()
		{
			return BuzzExpireTime < ServerTime.pCurrentTime;
		}

		public bool IsComplete()
		{
			return State == ChallengeState.Completed;
		}

		/// <summary>
		/// The local player won when the side they are on has the higher score; the owner's side
		/// scores ChallengerScore.
		/// </summary>
		public bool HasLocalPlayerWonChallenge()
		{
			if (ChallengeOwnerUUID == UserData.GetPlayerID())
			{
				return ChallengerScore > OpponentScore;
			}
			return OpponentScore > ChallengerScore;
		}

		/// <summary>
		/// A finished, refused or expired challenge may be deleted.
		/// </summary>
		public bool CanDelete()
		{
			return IsComplete() || State == ChallengeState.Rejected || HasExpired();
		}

		/// <summary>
		/// A copy to change and send on; arrays and the match data are shared with the original.
		/// </summary>
		public CGChallengeData Clone()
		{
			return (CGChallengeData)MemberwiseClone();
		}
	}
}
