/*
 * Defines the extended leaderboard entry and a leaderboard data response whose data, first and
 * last lists yield those entries. The entry reads score, date, league tier and last upload url by
 * key from its own data. The response properties wrap each object list in a new GSEnumerable on
 * every read, mapping elements through the entry constructor.
 */
namespace GameSparks.Api.Responses
{
    using GameSparks.Core;
	using GameSparks.Api.Requests;

    public class _LeaderboardEntry_Advanced : LeaderboardDataResponse._LeaderboardData
    {
      public _LeaderboardEntry_Advanced(GSData data) : base(data){}
      /// <summary>
      /// Typed long?, so callers must handle a null score.
      /// </summary>
      public long? score
      {
      	get{return response.GetNumber("score");}
      }

      public string date
      {
      	get{return response.GetString("date");}
      }

      public string leagueTier
      {
      	get{return response.GetString("leagueTier");}
      }

      public string lastUploadUrl
      {
      	get{return response.GetString("lastUploadUrl");}
      }
    }

	
	public class LeaderboardDataResponse_Advanced : LeaderboardDataResponse
	{
        public LeaderboardDataResponse_Advanced(GSData data) : base(data){}
        
        public GSEnumerable<_LeaderboardEntry_Advanced> Data_Advanced
        {
        	get{return new GSEnumerable<_LeaderboardEntry_Advanced>(response.GetObjectList("data"), (data) => new _LeaderboardEntry_Advanced(data));}
        }

        public GSEnumerable<_LeaderboardEntry_Advanced> First_Advanced
        {
        	get{return new GSEnumerable<_LeaderboardEntry_Advanced>(response.GetObjectList("first"), (data) => new _LeaderboardEntry_Advanced(data));}
        }

        public GSEnumerable<_LeaderboardEntry_Advanced> Last_Advanced
        {
        	get{return new GSEnumerable<_LeaderboardEntry_Advanced>(response.GetObjectList("last"), (data) => new _LeaderboardEntry_Advanced(data));}
        }
		
	}
}
