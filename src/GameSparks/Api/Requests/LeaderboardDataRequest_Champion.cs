/*
 * Sends a "LeaderboardDataRequest" bound to the "Champion" leaderboard. The constructor records
 * the request type and short code. The setters each add one named option to the inherited request
 * object and return the same instance for chaining. Besides the around-me options, this request
 * accepts challengeInstanceId and offset. BuildResponse wraps the reply as
 * LeaderboardDataResponse_Champion.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	
	public class LeaderboardDataRequest_Champion : GSTypedRequest<LeaderboardDataRequest_Champion, LeaderboardDataResponse_Champion>
	{
        public LeaderboardDataRequest_Champion() : 
				base("LeaderboardDataRequest")
		{
			// The short code is set once, and the class has no setter to change it.
			request.AddString("leaderboardShortCode", "Champion");
		}
		
		/// <summary>
		/// The challenge id goes in as a string, exactly as passed.
		/// </summary>
		public LeaderboardDataRequest_Champion SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LeaderboardDataRequest_Champion SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public LeaderboardDataRequest_Champion SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_Champion SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_Champion SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		/// <summary>
		/// offset is a long stored without validation, for example 50 is sent as "offset": 50.
		/// </summary>
		public LeaderboardDataRequest_Champion SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_Champion SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_Champion SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_Champion SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
		/// <summary>
		/// Returns the reply in its Champion-typed form.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_Champion(response);
		}
	}
}
