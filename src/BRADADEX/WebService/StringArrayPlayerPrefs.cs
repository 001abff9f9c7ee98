using Newtonsoft.Json;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Keeps a string array in PlayerPrefs under one key, as JSON text.
	/// </summary>
	public static class StringArrayPlayerPrefs
	{
		/// <summary>
		/// The array stored under the key; empty, never null, when there is none.
		/// </summary>
		public static string[] GetStringArray(string key)
		{
			string json = PlayerPrefs.GetString(key, string.Empty);
			if (string.IsNullOrEmpty(json))
			{
				return new string[0];
			}

			string[] values = JsonConvert.DeserializeObject<string[]>(json);
			return values ?? new string[0];
		}

		public static void SetStringArray(string key, string[] values)
		{
			PlayerPrefs.SetString(key, JsonConvert.SerializeObject(values ?? new string[0]));
			PlayerPrefs.Save();
		}
	}
}
