/*
 * Reads a flat string array from game config under one key and splits it into notification entries
 * of five strings each: ID, day of week, hour of day, offset and localisation key. The nested
 * Notify class holds one parsed entry, and its int constructor casts the day number to DayOfWeek.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using SelneRa;
using SelneRa.Notifications;

public class LNotificationDayOfWeek: MonoBehaviour 
{
	private class Notify
	{
		/// <summary>
		/// Casts the number straight to DayOfWeek, where 0 is Sunday and 6 is Saturday; other
		/// numbers pass through unchecked.
		/// </summary>
		public Notify(int id, int dayofweek, float hourofday, int offset, string localisationkey) : this(id, (DayOfWeek)dayofweek, hourofday, offset, localisationkey)
		{
		}
		public Notify(int id, DayOfWeek dayofweek, float hourofday, int offset, string localisationkey)
		{
			ID = id;
			Offset = offset;
			DayOfWeek = dayofweek;
			HourOfDay = hourofday;
			LocalisationKey = localisationkey;
		}

		public int ID { get; private set; }
		public int Offset { get; private set; }
		public float HourOfDay { get; private set; }
		public DayOfWeek DayOfWeek { get; private set; }
		public string LocalisationKey { get; private set; }

		public DateTime GetLocalFireDate(DateTime current_local_time)
		{
			return DateTime.MinValue;
		}

		public string ToString(DateTime current_local_time)
		{
			// The fire time is printed as day/month/year on a 12-hour clock with AM/PM.
			return 	"ID: " + ID + 
					"\t\tLocal Time: " + GetLocalFireDate(current_local_time).ToString("dd/MM/yyyy hh:mm tt") + 
					"\t\tMessage Key: " + LocalisationKey;
		}
	}

	private const int SIZE_PER_SET = 5;

	/// <summary>
	/// Key read by pData, with Default_Data passed as the fallback.
	/// </summary>
	private const string KEY_GDATA 		= "LNotifDayOfWeek";

	private string[] Default_Data = new string[]{"201714", "Monday",	"10",		"lnotif_test"};
	//id, dayofweek, hourofday	offset	local_string_key
	//201714, Monday,  10, 		0, 		some_text

	private string[] pData
	{
		get
		{
			return GameDataConfig.GetStringArray(KEY_GDATA, Default_Data); 
		}
	}

	private List<Notify> GetNotifies(string[] data)
	{
		List<Notify> notifies = new List<Notify>();

		// A length that is not a whole number of five-string entries returns null, not an empty
		// list, so callers must check for null.
		if(data.Length % SIZE_PER_SET != 0)
		{
			return null;
		}
		 
		int count = data.Length / SIZE_PER_SET; 

		// Example: ten strings give two entries, read from indexes 0-4 and 5-9. The day must be
		// written as a number; an entry whose ID, day, hour or offset fails to parse is skipped,
		// and the other entries still load.
		for(int i = 0; i < count; i++)
		{
			var start = i * SIZE_PER_SET;
			int id, dayofweek, offset;
			float timeofday;
			string message;

			if(!int.TryParse(data[start], out id))
			{
				continue;
			}
			
			if(!int.TryParse(data[start + 1], out dayofweek))
			{
				continue;
			}
			
			if(!float.TryParse(data[start + 2], out timeofday))
			{
				continue;
			}

			if(!int.TryParse(data[start + 3], out offset))
			{
				continue;
			}

			// The fifth string is taken as-is, with no check, as the localisation key.
			message = data[start + 4];

			Notify not = new Notify(id, dayofweek, timeofday, offset, message);
			notifies.Add(not);
		}

		return notifies;
	}
}
