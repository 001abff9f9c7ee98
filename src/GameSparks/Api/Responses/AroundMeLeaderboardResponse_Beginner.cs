/*
 * Wraps an around-me leaderboard reply for "Beginner". Its "data", "first" and "last" lists are
 * exposed as sequences of _LeaderboardEntry_Beginner.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses{
	
	public class AroundMeLeaderboardResponse_Beginner : AroundMeLeaderboardResponse{
		public AroundMeLeaderboardResponse_Beginner(GSData data) : base(data){
		}
		/// <summary>
		/// Each get creates a new GSEnumerable, and a lambda wraps every element as a Beginner
		/// entry.
		/// </summary>
		public GSEnumerable<_LeaderboardEntry_Beginner> Data_Beginner{
			get{return new GSEnumerable<_LeaderboardEntry_Beginner>(response.GetObjectList("data"), (data) => {return new _LeaderboardEntry_Beginner(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_Beginner> First_Beginner{
			get{return new GSEnumerable<_LeaderboardEntry_Beginner>(response.GetObjectList("first"), (data) => {return new _LeaderboardEntry_Beginner(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_Beginner> Last_Beginner{
			get{return new GSEnumerable<_LeaderboardEntry_Beginner>(response.GetObjectList("last"), (data) => {return new _LeaderboardEntry_Beginner(data);});}
		}
	}
}
