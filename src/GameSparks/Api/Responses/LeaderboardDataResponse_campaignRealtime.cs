/*
 * Defines the typed row and the typed reply for the "campaignRealtime" leaderboard. Unlike the
 * other boards, its row exposes only level and score, both read as nullable longs. The response
 * wraps the "data", "first" and "last" lists as sequences of these rows, and the around-me
 * response for this board uses them too.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses{
	
	public class _LeaderboardEntry_campaignRealtime : LeaderboardDataResponse._LeaderboardData{
		public _LeaderboardEntry_campaignRealtime(GSData data) : base(data){
		}
		
		/// <summary>
		/// Both getters return long?, so each can be null.
		/// </summary>
		public long? level{
			get{return response.GetNumber("level");}
		}
		public long? score{
			get{return response.GetNumber("score");}
		}
	}
	
	public class LeaderboardDataResponse_campaignRealtime : LeaderboardDataResponse{
		public LeaderboardDataResponse_campaignRealtime(GSData data) : base(data){
		}
		/// <summary>
		/// Each read creates a fresh GSEnumerable over "data", so the result is not cached.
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
