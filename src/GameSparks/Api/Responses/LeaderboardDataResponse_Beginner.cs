/*
 * Defines the typed row and the typed reply for the "Beginner" leaderboard.
 * _LeaderboardEntry_Beginner adds getters for score, date, leagueTier and lastUploadUrl on top of
 * the base row. LeaderboardDataResponse_Beginner exposes the "data", "first" and "last" lists as
 * sequences of those rows. The around-me Beginner response reuses this entry type.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses{
	
	public class _LeaderboardEntry_Beginner : LeaderboardDataResponse._LeaderboardData{
		public _LeaderboardEntry_Beginner(GSData data) : base(data){
		}
		
		/// <summary>
		/// score is a nullable long, so callers must handle null.
		/// </summary>
		public long? score{
			get{return response.GetNumber("score");}
		}

        public string date
        {
            get { return response.GetString("date"); }
        }

        public string leagueTier
        {
            get { return response.GetString("leagueTier"); }
        }

        public string lastUploadUrl
        {
            get { return response.GetString("lastUploadUrl"); }
        }
    }
	
	public class LeaderboardDataResponse_Beginner : LeaderboardDataResponse{
		public LeaderboardDataResponse_Beginner(GSData data) : base(data){
		}
		/// <summary>
		/// A new GSEnumerable is built on each get, with each list element wrapped as a Beginner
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
