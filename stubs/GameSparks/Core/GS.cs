// Stand-in for the GameSparks SDK's static GS entry point. The server is the in-process stand-in
// (GSLocalServer), so it is available from the start; Authenticated turns true once an
// authentication request is answered without error.
using System;

namespace GameSparks.Core
{
	public static class GS
	{
		public static event Action<bool> GameSparksAvailable;

		public static bool Available
		{
			get { return GSLocalServer.Available; }
		}

		public static bool Authenticated
		{
			get { return GSLocalServer.Authenticated; }
		}

		/// <summary>Reports the current availability again, on the next frame.</summary>
		public static void Reconnect()
		{
			GSLocalServer.Deliver(() => RaiseAvailable(GSLocalServer.Available));
		}

		internal static void RaiseAvailable(bool available)
		{
			Action<bool> handler = GameSparksAvailable;
			if (handler != null)
				handler(available);
		}
	}
}
