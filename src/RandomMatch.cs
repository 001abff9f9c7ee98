/*
 * Pairs a stage number with a set of scenarios, empty by default.
 */
using UnityEngine;

using SelneRa;

public class RandomMatch
{
    public int _Stage;
    public MatchScenarioData[] _RandomScenarios = new MatchScenarioData[0];
}
