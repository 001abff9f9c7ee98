// Stand-in for the GameSparks SDK's GSTypedRequest: the base of every typed request. The request
// body is built in `request`; Send hands it to the in-process server stand-in (GSLocalServer) and
// the callback gets the typed answer on a later engine frame, never inside Send.
using System;

namespace GameSparks.Core
{
	public abstract class GSTypedRequest<TRequest, TResponse>
		where TRequest : GSTypedRequest<TRequest, TResponse>
		where TResponse : GSTypedResponse
	{
		protected readonly GSRequestData request;

		protected GSTypedRequest(string requestType)
		{
			request = new GSRequestData();
			request.AddString("@class", "." + requestType);
		}

		/// <summary>Turns the server's answer into the typed response.</summary>
		protected abstract GSTypedResponse BuildResponse(GSObject response);

		public TRequest SetScriptData(GSRequestData scriptData)
		{
			request.AddObject("scriptData", scriptData);
			return (TRequest)this;
		}

		public void Send(Action<TResponse> callback)
		{
			Send(callback, 0);
		}

		/// <summary>The timeout (seconds) is not needed: the stand-in always answers on the next frame.</summary>
		public void Send(Action<TResponse> callback, int timeoutSeconds)
		{
			GSObject answer = GSLocalServer.Handle(request);
			GSLocalServer.Deliver(() =>
			{
				TResponse response = (TResponse)BuildResponse(answer);
				if (callback != null)
					callback(response);
			});
		}
	}
}
