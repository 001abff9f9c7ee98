/*
 * Wraps an around-me leaderboard reply for "campaignRealtime". Its "data", "first" and "last"
 * lists are exposed as _LeaderboardEntry_campaignRealtime sequences that carry level and score.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses{
	
	public class AroundMeLeaderboardResponse_campaignRealtime : AroundMeLeaderboardResponse{
		public AroundMeLeaderboardResponse_campaignRealtime(GSData data) : base(data){
		}
		/// <summary>
		/// Each read builds a new GSEnumerable over the "data" list, with a lambda that wraps each
		/// element.
		/// </summary>
		public GSEnumerable<_LeaderboardEntry_campaignRealtime> Data_campaignRealtime{
			get{return new GSEnumerable<_LeaderboardEntry_campaignRealtime>(response.GetObjectList("data"), (data) => {return new _LeaderboardEntry_campaignRealtime(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_campaignRealtime> First_campaignRealtime{
			get{return new GSEnumerable<_LeaderboardEntry_campaignRealtime>(response.GetObjectList("first"), (data) => {return new _LeaderboardEntry_campaignRealtime(data);});}
		}
		public GSEnumerable<_LeaderboardEntry_campaignRealtime> Last_campaignRealtime{
			get{return new GSEnumerable<_LeaderboardEntry_campaignRealtime>(response.GetObjectList("last"), (data) => {return new _LeaderboardEntry_campaignRealtime(data);});}
		}
	}
}
