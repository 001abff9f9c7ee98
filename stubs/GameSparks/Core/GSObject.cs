// Stand-in for the GameSparks SDK's GSObject: the data object a server answer arrives as.
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public class GSObject : GSData
	{
		public GSObject() : base(new JObject())
		{
		}

		internal GSObject(JObject data) : base(data)
		{
		}
	}
}
