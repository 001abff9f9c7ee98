/*
 * Serializable record of a buddy's code, status and player id.
 */
using System;
using GameSparks.Core;
using SelneRa;

namespace BRADADEX
{
	[Serializable]
	public class GSBuddyData
	{	
		public string buddyCode;
		public string status;
		public string playerId;
	}  
}
