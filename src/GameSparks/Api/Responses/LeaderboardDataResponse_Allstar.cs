/*
 * Defines the typed row and the typed reply for the "Allstar" leaderboard.
 * _LeaderboardEntry_Allstar extends the base leaderboard row with getters that read score, date,
 * leagueTier and lastUploadUrl from the row's data. LeaderboardDataResponse_Allstar exposes the
 * reply's "data", "first" and "last" lists as sequences of those rows. The around-me Allstar
 * response uses the same entry type.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses{
	
	/// <summary>
	/// Each getter reads its key from the inherited response data on every access, and nothing is
	/// stored.
	/// </summary>
	public class _LeaderboardEntry_Allstar : LeaderboardDataResponse._LeaderboardData{
		public _LeaderboardEntry_Allstar(GSData data) : base(data){
		}
		
		/// <summary>
		/// GetNumber returns long?, so the score can be null.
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
	
	public class LeaderboardDataResponse_Allstar : LeaderboardDataResponse{
		public LeaderboardDataResponse_Allstar(GSData data) : base(data){
		}
		/// <summary>
		/// Each read builds a new GSEnumerable, and the lambda wraps every element of "data" as an
		/// Allstar entry.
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
