// Stand-in for the GameSparks SDK's PushRegistrationRequest: registers a device push id.
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
	{
		public PushRegistrationRequest() : base("PushRegistrationRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new PushRegistrationResponse(response);
		}

		public PushRegistrationRequest SetDeviceOS(string deviceOS)
		{
			request.AddString("deviceOS", deviceOS);
			return this;
		}

		public PushRegistrationRequest SetPushId(string pushId)
		{
			request.AddString("pushId", pushId);
			return this;
		}
	}
}
