// Stand-in for the GameSparks SDK's GSTypedResponse: the base of every typed answer, over the
// answer's data object ("scriptData", "error" and the fields of the answer type).
using System.Collections.Generic;

namespace GameSparks.Core
{
	public class GSTypedResponse
	{
		protected readonly GSData response;

		public GSTypedResponse(GSData response)
		{
			this.response = response ?? new GSData();
		}

		/// <summary>The whole answer.</summary>
		public GSData BaseData
		{
			get { return response; }
		}

		public string JSONString
		{
			get { return response.JSON; }
		}

		/// <summary>The whole answer as plain .NET values.</summary>
		public IDictionary<string, object> JSONData
		{
			get { return response.ToDictionary(); }
		}

		/// <summary>True when the answer carries an "error" entry.</summary>
		public bool HasErrors
		{
			get { return response.mData["error"] != null && response.mData["error"].Type != Newtonsoft.Json.Linq.JTokenType.Null; }
		}

		public GSData Errors
		{
			get { return response.GetGSData("error"); }
		}

		public GSData ScriptData
		{
			get { return response.GetGSData("scriptData"); }
		}
	}
}
