/*
 * Sends a LogChallengeEventRequest with event key buyRotatingItem for one challenge instance,
 * carrying the item and slot ids as string attributes, and wraps the reply in
 * LogChallengeEventResponse. Every setter writes one field into the shared request data and
 * returns this, so the ids and the challenge id can be set in any order.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_buyRotatingItem : GSTypedRequest<LogChallengeEventRequest_buyRotatingItem, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_buyRotatingItem() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "buyRotatingItem");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        public LogChallengeEventRequest_buyRotatingItem SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        public LogChallengeEventRequest_buyRotatingItem Set_itemId(string value)
		{
			request.AddString("itemId", value);
			return this;
		}

		public LogChallengeEventRequest_buyRotatingItem Set_slotId(string value)
		{
			request.AddString("slotId", value);
			return this;
		}
	}
}
