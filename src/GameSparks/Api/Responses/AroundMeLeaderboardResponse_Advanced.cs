/*
 * Extends AroundMeLeaderboardResponse so the data, first and last lists of the reply can be read
 * as _LeaderboardEntry_Advanced entries with extra fields. Each property builds a new GSEnumerable
 * on every read, wrapping the object list under its key and mapping each element through the entry
 * constructor.
 */
namespace GameSparks.Api.Responses
{
    using GameSparks.Core;
	using GameSparks.Api.Requests;

	public class AroundMeLeaderboardResponse_Advanced : AroundMeLeaderboardResponse
	{
        public AroundMeLeaderboardResponse_Advanced(GSData data) : base(data){}
        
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
