// Stand-in for the GameSparks SDK's GSRequestData: the data object a request is built in.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public class GSRequestData : GSData
	{
		public GSRequestData() : base(new JObject())
		{
		}

		public GSRequestData(IDictionary<string, object> data) : base(data)
		{
		}

		internal GSRequestData(JObject data) : base(data)
		{
		}

		/// <summary>Adds any value: a GSData as its object, anything else as JSON would hold it.</summary>
		public GSRequestData Add(string name, object value)
		{
			GSData data = value as GSData;
			if (data != null)
				mData[name] = data.mData;
			else
				mData[name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
			return this;
		}
	}
}
