/*
 * Typed row for the "Champion" leaderboard. It extends the base row with getters that read score
 * as a nullable long, and date, leagueTier and lastUploadUrl as strings, on every access.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses{
	
	public class _LeaderboardEntry_Champion : LeaderboardDataResponse._LeaderboardData{
		public _LeaderboardEntry_Champion(GSData data) : base(data){
		}
		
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
}
