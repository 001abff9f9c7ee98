/*
 * Wraps an around-me leaderboard reply for the "Allstar" board. The three properties expose the
 * reply's "data", "first" and "last" lists, with each element wrapped as
 * _LeaderboardEntry_Allstar.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses{
	
	public class AroundMeLeaderboardResponse_Allstar : AroundMeLeaderboardResponse{
		public AroundMeLeaderboardResponse_Allstar(GSData data) : base(data){
		}
		/// <summary>
		/// Every read builds a fresh GSEnumerable over the "data" list, so the result is not
		/// cached.
		/// </summary>
		public GSEnumerable<_LeaderboardEntry_Allstar> Data_Allstar{
			get{return new GSEnumerable<_LeaderboardEntry_Allstar>(response.GetObjectList("data"), (data) => {return new _LeaderboardEntry_Allstar(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_Allstar> First_Allstar{
			get{return new GSEnumerable<_LeaderboardEntry_Allstar>(response.GetObjectList("first"), (data) => {return new _LeaderboardEntry_Allstar(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_Allstar> Last_Allstar{
			get{return new GSEnumerable<_LeaderboardEntry_Allstar>(response.GetObjectList("last"), (data) => {return new _LeaderboardEntry_Allstar(data);});}
		}
	}
}
