// Stand-in for the GameSparks SDK's sign-in requests: DeviceAuthenticationRequest,
// AuthenticationRequest and FacebookConnectRequest, all answered as an AuthenticationResponse.
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builds GameSparks sign-in requests, each setter adding one named field and returning the
	/// request for chaining, with every reply read as an AuthenticationResponse. Unlike the SDK's,
	/// DeviceAuthenticationRequest here has no device id or OS setters.
	/// </summary>
	public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
	{
		public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AuthenticationResponse(response);
		}

		public DeviceAuthenticationRequest SetSegments(GSRequestData segments)
		{
			request.AddObject("segments", segments);
			return this;
		}
	}

	public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
	{
		public AuthenticationRequest() : base("AuthenticationRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AuthenticationResponse(response);
		}

		public AuthenticationRequest SetUserName(string userName)
		{
			request.AddString("userName", userName);
			return this;
		}

		public AuthenticationRequest SetPassword(string password)
		{
			request.AddString("password", password);
			return this;
		}
	}

	public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
	{
		public FacebookConnectRequest() : base("FacebookConnectRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AuthenticationResponse(response);
		}

		public FacebookConnectRequest SetAccessToken(string accessToken)
		{
			request.AddString("accessToken", accessToken);
			return this;
		}

		public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer)
		{
			request.AddBoolean("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer);
			return this;
		}

		public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible)
		{
			request.AddBoolean("switchIfPossible", switchIfPossible);
			return this;
		}

		public FacebookConnectRequest SetSyncDisplayName(bool syncDisplayName)
		{
			request.AddBoolean("syncDisplayName", syncDisplayName);
			return this;
		}

		public FacebookConnectRequest SetSegments(GSRequestData segments)
		{
			request.AddObject("segments", segments);
			return this;
		}
	}
}
