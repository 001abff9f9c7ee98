using System.Collections.Generic;
using GameSparks.Api.Requests;
using SelneRa;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Profile picture addresses of real Facebook players, which the bots show as theirs.
	/// </summary>
	public static class GSFBProfilePicData
	{
		/// <summary>
		/// Null until GetProfilePicURLs has an answer.
		/// </summary>
		public static List<string> _URLs { get; private set; }

		public static void GetProfilePicURLs()
		{
			new LogEventRequest()
				.SetEventKey("getFBProfilePicURLs")
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						CGDebug.LogException("GSFBProfilePicData::GetProfilePicURLs failed : " + response.Errors.JSON, CGDebug.Priority.High);
						return;
					}

					List<string> urls = response.ScriptData.GetStringList("urls");
					if (urls != null)
					{
						_URLs = urls;
					}
				});
		}
	}
}
