/*
 * Serializable data for blitz progress: BlitzData wraps one RandomBlitz, which holds a stage
 * number and a list of match-to-scenario pairs.
 */
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;
using SelneRa;

#region New Blitz Data
[Serializable]
public class BlitzData
{
    public RandomBlitz randomBlitz;
}

[Serializable]
public class RandomBlitz
{
    public int stage;
    public List<RandomScenarioData> randomScenarios = new List<RandomScenarioData>();
}

[Serializable]
public class RandomScenarioData
{
    public int match;
    public int scenario;
}
#endregion
