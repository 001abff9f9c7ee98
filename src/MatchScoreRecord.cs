/*
 * Keeps one match's per-shot results and the shots taken back by mulligan, and derives totals from
 * them. Goals and Misses count entries in scenarioScores, while UsedPowerupCount tallies powerups
 * across both lists. Score picks its formula from StageManager's current match type, not from the
 * matchType field: stage bonus data, the quest total or the persisted challenge score. It caches
 * the result in _score. The string constructor rebuilds a record from a JSON dictionary. Mulligan
 * moves one shot from scenarioScores to mulligans and updates quest round data when a round is
 * active.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

[System.Serializable]
public class MatchScoreRecord
{
    [JsonIgnore]
	public const float MATCH_BASE_SCORE = 0;
    [JsonIgnore]
	public const float MATCH_BONUS_MULTIPLIER = 1.5f;

	/// <summary>
	/// Shots in the order they were recorded; Mulligan removes entries from here, and Goals, Misses
	/// and Score all read it.
	/// </summary>
	public List<ScenarioScoreRecord> scenarioScores;
	/// <summary>
	/// Shots taken back by Mulligan, plus blank records that MatchStateData.DoMulligan adds when a
	/// mulligan comes before any result.
	/// </summary>
	public List<ScenarioScoreRecord> mulligans;
	public MatchData.Type matchType;
	public int matchID;
    [JsonIgnore]
    public Stage stage;
	[JsonIgnore]
	public List<PowerupType> powerupsUsed = new List<PowerupType>();
    [JsonIgnore]
	private int? _score;

	public MatchScoreRecord()
	{
	}

	/// <summary>
	/// Needs the keys scenarioScores and mulligans (object arrays), StageInt, Score, matchType (an
	/// enum name string) and matchID. A missing key throws KeyNotFoundException, and a value of the
	/// wrong type fails its cast.
	/// </summary>
	public MatchScoreRecord(string json)
	{
		Dictionary<string, object> data = ExtensionMethods.FromJson<Dictionary<string, object>>(json);
		List<object> records = new List<object>((object[])data["scenarioScores"]);
		scenarioScores = new List<ScenarioScoreRecord>();
		foreach (var item in records)
		{
			scenarioScores.Add(new ScenarioScoreRecord(item));
		}
		records.Clear();
		records = new List<object>((object[])data["mulligans"]);
		mulligans = new List<ScenarioScoreRecord>();
		foreach (var item in records)
		{
			mulligans.Add(new ScenarioScoreRecord(item));
		}
		records.Clear();
		// Goes through the StageInt setter, which casts the int back to Stage.
		StageInt = (int)data["StageInt"];
		Score = (int)data["Score"];
		matchType = (MatchData.Type)Enum.Parse(typeof(MatchData.Type), (string)(data["matchType"]));
		matchID = (int)data["matchID"];
		data.Clear();
	}

	/// <summary>
	/// Counts every powerup except GoldenBall over both lists, e.g. a shot with [A, A] and a
	/// mulligan with [A, GoldenBall] give {A: 3}.
	/// </summary>
	public Dictionary<PowerupType,int> UsedPowerupCount{
	get{
		Dictionary<PowerupType,int> ret = new Dictionary<PowerupType, int>();
		foreach(var x in scenarioScores)
		{
			foreach(var y in x.powerupsUsed)
			{
				if (y != PowerupType.GoldenBall)
				{
					if (ret.ContainsKey (y))
						ret [y]++;
					else
						ret.Add (y, 1);
				}
			}
		}
		foreach(var mulligan in mulligans)
		{
			foreach(var mulliganPowerup in mulligan.powerupsUsed)
			{
				if (mulliganPowerup != PowerupType.GoldenBall)
				{
					if (ret.ContainsKey(mulliganPowerup))
						ret [mulliganPowerup]++;
					else
						ret.Add (mulliganPowerup, 1);
				}
			}
		}
		return ret;
	}
	set{}
	}

    [JsonIgnore]
    public int Goals
    {
        get
        {
            int goals = 0;
            foreach (var x in scenarioScores)
            {
                if (x != null && x.Goal)
                {
                    goals++;
                }
            }
            return goals;
        }
    }

    [JsonIgnore]
    public int Misses
    {
        get
        {
            int misses = 0;
            foreach (var x in scenarioScores)
            {
                if (x != null && x.miss)
                {
                    misses++;
                }
            }
            return misses;
        }
    }

    public int StageInt
    {
        get
        {
            return (int)stage;
        }
        set
        {
            stage = (Stage)value;
        }
    }

    public int Score
    {
        get
        {
            // Uses the global current match type, so a record read back while another mode is
            // active is scored by that mode's rule.
            if (StageManager.CurrentMatchType == MatchData.Type.Blitz)
            {
                float newScore = StageManager.CurrentMatchType == MatchData.Type.Blitz ? MATCH_BASE_SCORE : MATCH_BASE_SCORE;
                foreach (var x in scenarioScores)
                {
                    newScore += x.score;
                }
                // Stage bonus spread over the match's scenarios, e.g. shot scores 20+30+10 with 2
                // goals, scoreBonus 100 and 4 scenarios give 60 + 2*100*1.5/4 = 135.
                newScore += Goals * StageManager.GetMatch(this.stage, this.matchID).scoreBonus * MATCH_BONUS_MULTIPLIER / StageManager.GetMatch(this.stage, this.matchID).scenarios.Count;
                _score = Mathf.RoundToInt(newScore);
            }
            else if (StageManager.CurrentMatchType == MatchData.Type.Quest)
            {
                float newScore = 0;
                newScore += QuestManager.Instance.GetTotalScenarioScore();
                _score = Mathf.RoundToInt(newScore);
            }
			else if (StageManager.CurrentMatchType == MatchData.Type.Challenge)
			{
				// Score is set in Challenge.OnGameEnded, where we know the score required to win, and can work out a score for a loss.
				_score = Data.Persistent.challengeScore;
			}
            else
            {
                _score = 0;
            }
            // Every branch sets _score before this, so the cast never meets null.
            return (int)_score;
        }
        set
        {
            _score = Score;
        }
    }

	public string ToJson(bool debug = false)
	{
        string ret = ExtensionMethods.ToJson(this, false);
	return ret;
	}

    /// <summary>
    /// Without a break in the loop, the last record with a matching scenarioID wins; with no match,
    /// nothing changes.
    /// </summary>
    public void Mulligan(int scenarioID)
    {
        ScenarioScoreRecord mulligan = null;
        foreach (var x in scenarioScores)
        {
            if (x.scenarioID == scenarioID)
            {
                mulligan = x;
            }
        }
        if (mulligan != null)
        {
            // Removed from the live list before being filed as a mulligan, so Goals, Misses and
            // Score stop counting it.
            scenarioScores.Remove(mulligan);
            RecordMulligan(mulligan);
            RoundData RD = QuestManager.Instance.GetRoundData();
            if (RD != null)
                RD.RecordRoundsMulligan(mulligan);
            if (QuestManager.Instance.GetRoundData() != null)
            {
                QuestManager.Instance.GetRoundData().RemoveRoundScenario(scenarioID);
            }
        }
    }
    public void RecordMulligan(ScenarioScoreRecord ssr)
    {
        mulligans.Add(ssr);
    }
}
