using System;
using System.Collections.Generic;
using BRADADEX.WebService;

/// <summary>
/// How many of its kicks a bot of one stage plays with an ability ball, and the chance (percent)
/// of each ability.
/// </summary>
[Serializable]
public class AbilityUsageData
{
	[Serializable]
	public class UsageProbability
	{
		public GameItem.AbilityType _Ability;
		public float _Probability;
	}

	public Stage _Stage;
	public int _Usage;
	public List<UsageProbability> _UsageProbability = new List<UsageProbability>();
}
