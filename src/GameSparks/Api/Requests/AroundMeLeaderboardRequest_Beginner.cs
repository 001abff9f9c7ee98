/*
 * Sends an "AroundMeLeaderboardRequest" for the "Beginner" leaderboard. The constructor stores the
 * request type and the fixed short code. The setters each add one named field to the inherited
 * request object and return this instance so they can be chained. BuildResponse wraps the reply as
 * AroundMeLeaderboardResponse_Beginner, which reads its entry lists as _LeaderboardEntry_Beginner.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	
	public class AroundMeLeaderboardRequest_Beginner : GSTypedRequest<AroundMeLeaderboardRequest_Beginner, AroundMeLeaderboardResponse_Beginner>
	{
        public AroundMeLeaderboardRequest_Beginner() : 
				base("AroundMeLeaderboardRequest")
		{
			// This class has no setter for the short code, so every instance asks for "Beginner".
			request.AddString("leaderboardShortCode", "Beginner");
		}
		
		public AroundMeLeaderboardRequest_Beginner SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		/// <summary>
		/// The list setters pass their list straight to AddStringList under "friendIds", "teamIds"
		/// or "teamTypes".
		/// </summary>
		public AroundMeLeaderboardRequest_Beginner SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public AroundMeLeaderboardRequest_Beginner SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_Beginner SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public AroundMeLeaderboardRequest_Beginner SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_Beginner SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public AroundMeLeaderboardRequest_Beginner SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
		/// <summary>
		/// Gives back the reply in its Beginner-typed form.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response){
            return new AroundMeLeaderboardResponse_Beginner(response);
		}
	}
}
