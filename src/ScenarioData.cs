using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One free-kick setup: where the ball, the player and the goalie stand, the kick type, the
/// defenders and other obstacles, the collectibles, the wind, the bullet-time gesture and, for
/// bots, the shots they take. Kept as data objects (in the stage and bot scenario bundles).
/// </summary>
public class ScenarioData : ScriptableObject
{
    public Vector3 playerPosition = Vector3.zero;
    public Vector3 lookAt = Vector3.zero;
    public Vector3 goaliePos = Vector3.zero;
    /// <summary>
    /// Positions are absolute; otherwise the field is moved 53 units back.
    /// </summary>
    public bool positionFixed = true;
    public KickType kickType = KickType.FreeKick;
    /// <summary>
    /// 0 plays without a goalie.
    /// </summary>
    public int goalieDifficulty;
    public List<ObstacleData> obstacles = new List<ObstacleData>();
    public List<CollectibleData> _CollectibleData = new List<CollectibleData>();

    public bool HasBulletTimeGesture;
    /// <summary>
    /// 0 (easy) .. 1 (hard): blends the bullet time rate curves.
    /// </summary>
    public float gestureDifficulty;

    public float _WindForce;
    public float _WindAngle;

    /// <summary>
    /// Player platform of sea and cliff stages, and the animation it plays.
    /// </summary>
    public Vector3 _PlayerPlatformPosition = Vector3.zero;
    public string _PlatformAnimName = string.Empty;

    /// <summary>
    /// Audible cards that may be drawn in this scenario, with their weights.
    /// </summary>
    public List<BRADADEX.Webservice.AudibleCardsProbability> _CardValues = new List<BRADADEX.Webservice.AudibleCardsProbability>();

    /// <summary>
    /// The shots a bot takes in this scenario.
    /// </summary>
    public TalmeVia.GamePlay.BotLogic.KickData.BotKickData _BotKickData;

    private ScenarioCamSettings.CamSetting mCamSetting;

    /// <summary>
    /// The camera setting of this scenario's kick type, taken from the scene's list.
    /// </summary>
    public ScenarioCamSettings.CamSetting pCamSetting
    {
        get { return mCamSetting; }
    }

    /// <summary>
    /// Takes the camera setting for this scenario's kick type out of the scene's settings (none
    /// when the list has none for it).
    /// </summary>
    public void GrabCamSettings(List<ScenarioCamSettings.CamSetting> inCamSettings)
    {
        mCamSetting = null;
        if (inCamSettings != null)
        {
            mCamSetting = inCamSettings.Find(p => p != null && p._KickType == kickType);
        }
    }

    /// <summary>
    /// Scenario inScenario of career match inMatch (both 0-based, over all stage packs): null when
    /// the packs are not loaded or either index is out of range.
    /// </summary>
    public static ScenarioData GetScenarioData(int inMatch, int inScenario)
    {
        if (StageManager.Instance == null || StageManager.Instance.mMatches == null)
            return null;

        List<MatchData> matches = new List<MatchData>();
        for (int stage = 0; stage < StageManager.Instance._NumStages; stage++)
        {
            MatchData[] pack;
            if (StageManager.Instance.mMatches.TryGetValue(stage, out pack) && pack != null)
                matches.AddRange(pack);
        }

        if (inMatch < 0 || inMatch >= matches.Count || matches[inMatch] == null)
            return null;

        List<ScenarioData> scenarios = GetAllScenarios(matches[inMatch]);
        if (inScenario < 0 || inScenario >= scenarios.Count)
            return null;

        return scenarios[inScenario];
    }

    /// <summary>
    /// The match's own scenarios, then those of its quest rounds.
    /// </summary>
    public static List<ScenarioData> GetAllScenarios(MatchData inMatch)
    {
        List<ScenarioData> scenarios = new List<ScenarioData>();
        if (inMatch == null)
            return scenarios;

        if (inMatch.scenarios != null)
            scenarios.AddRange(inMatch.scenarios);

        if (inMatch._QuestData != null && inMatch._QuestData._RoundData != null)
        {
            foreach (RoundData round in inMatch._QuestData._RoundData)
            {
                if (round != null && round._Scenarios != null)
                    scenarios.AddRange(round._Scenarios);
            }
        }
        scenarios.RemoveAll(p => p == null);
        return scenarios;
    }
}
