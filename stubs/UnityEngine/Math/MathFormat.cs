// Part of the Unity engine stand-in: formats vector components as Unity's ToString does
// (invariant culture; a value that rounds to zero is printed without a minus sign).
using System.Globalization;

namespace UnityEngine
{
	internal static class MathFormat
	{
		internal static string F(float value, string format)
		{
			string s = value.ToString(format, CultureInfo.InvariantCulture);
			if (s.Length > 1 && s[0] == '-')
			{
				bool zero = true;
				for (int i = 1; i < s.Length; i++)
					if (s[i] != '0' && s[i] != '.') { zero = false; break; }
				if (zero) s = s.Substring(1);
			}
			return s;
		}
	}
}
