/*
 * Tracks a match in progress around a MatchScoreRecord: the current scenario index, a blitz
 * countdown and a one-use mulligan flag. GoalKickResult and MissedKickResult append a shot record
 * and mirror it into quest round data when a round exists. They then clear the pending powerups
 * and raise OnChange. ScenariosPerMatch and GetScenarios choose their scenario source from
 * StageManager.CurrentMatchType and the current round. DoMulligan undoes or skips a shot and locks
 * further mulligans until ResetMulligan.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

[System.Serializable]
public class MatchStateData {
	public MatchScoreRecord matchScoreRecord;
	public List<ItemListData> itemsReceived;
	public int _currentScenario;
    /// <summary>
    /// Holds -1 until ResetBlitzTime loads the configured limit.
    /// </summary>
    private float timeRemaining = -1;
    private bool canMulligan = true;

	public MatchStateData(int matchID, MatchData.Type type)
	{
		matchScoreRecord = new MatchScoreRecord();
		matchScoreRecord.matchType = type;
		// Match and stage come from StageManager's current values.
		matchScoreRecord.matchID = StageManager.currentMatch;
		matchScoreRecord.stage = StageManager.currentStage;
		matchScoreRecord.scenarioScores = new List<ScenarioScoreRecord>();
		matchScoreRecord.mulligans = new List<ScenarioScoreRecord>();
		itemsReceived = new List<ItemListData>();
		currentScenario = 0;
		// Only round 0 resets quest round scenarios, so later rounds skip this call.
		if (StageManager.pCurrentRound == 0)
		{
			QuestManager.Instance.ResetRoundScenarios();
		}
	}

	public event System.Action<MatchChangeType> OnChange;
	public int currentScenario
	{
		get
		{
			return _currentScenario;
		}
		set
		{
			int newValue = value;
			// Floors at -1, e.g. DoMulligan stepping back from 0 gives -1, and a value of -5 is
			// stored as -1.
			_currentScenario = Mathf.Max(-1, newValue);
		}
	}
	public int ScenariosPerMatch
	{
		get
		{
			if (StageManager.CurrentMatchType == MatchData.Type.Quest)
			{

				MatchData mD = StageManager.GetMatch(matchScoreRecord.matchID);
				if (mD != null && mD._QuestData != null)
				{
					if (mD._QuestData._RoundData != null)
					{
						List<RoundData> roundInfo = mD._QuestData._RoundData;
						// When the current round has no entry (e.g. round 2 of 2), the quest
						// branch falls through to the blitz data below.
						if(roundInfo.Count > StageManager.pCurrentRound)
						{
							if(roundInfo[StageManager.pCurrentRound]._Type == Quest_Type.SHOOT)
							{
								return roundInfo[StageManager.pCurrentRound]._NumberOfShots;
							}
							else
							return roundInfo[StageManager.pCurrentRound]._Scenarios.Count;
						}
					}
				}
			}
			// These four modes read custom match data; any other type, Quest included, reads blitz
			// data.
			if (StageManager.CurrentMatchType == MatchData.Type.RealTimeMultiplayer 
				|| StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer 
				|| StageManager.CurrentMatchType == MatchData.Type.FREEKICK 
				|| StageManager.CurrentMatchType == MatchData.Type.FTUE)
			{
				return StageManager.GetCustomMatchData().scenarios.Count;
			}
			else return StageManager.GetBlitzMatchData().scenarios.Count;
		}
	}

	public List<ScenarioData> GetScenarios()
	{
		if (StageManager.CurrentMatchType == MatchData.Type.Quest)
		{
			MatchData mD = StageManager.GetMatch();
			if(mD != null && mD._QuestData != null)
			{
				if (mD._QuestData._RoundData != null)
				{
					List<RoundData> roundInfo = mD._QuestData._RoundData;
					if(roundInfo.Count > StageManager.pCurrentRound)
					{
						return roundInfo[StageManager.pCurrentRound].pScenariosData;
					}
				}
			}

			// Unlike ScenariosPerMatch, a quest with no data for this round returns null instead
			// of falling back to blitz data.
			return null;
		}
		if (StageManager.CurrentMatchType == MatchData.Type.RealTimeMultiplayer 
			|| StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer 
			|| StageManager.CurrentMatchType == MatchData.Type.FREEKICK 
			|| StageManager.CurrentMatchType == MatchData.Type.FTUE)
		{
			return StageManager.GetCustomMatchData().scenarios;
		}
		else 
			return StageManager.GetBlitzMatchData().scenarios;
	}

	public int goals
	{
		get
		{
			return matchScoreRecord.Goals;
		}
	}

	[JsonIgnore]
	public int goalStreak
	{
		get
		{
            // Counts goals backward from the latest shot until the first miss, e.g. miss, goal,
            // goal gives 2; an empty list gives 0.
            int goalStreak = 0;
            for (int i = matchScoreRecord.scenarioScores.Count - 1; i >= 0; --i)
            {
                if (matchScoreRecord.scenarioScores[i].Goal)
                {
                    goalStreak++;
                }
                else
                {
                    break;
                }
            }
            return goalStreak;
		}
	}

	public int misses
	{
		get
		{
            return matchScoreRecord.Misses;
		}
    }

    /// <summary>
    /// Reads the static StageManager.matchStateData, not this instance. Counts shots after the
    /// latest goal, e.g. goal, miss, miss gives 2; with no goal at all it returns total, which is
    /// 0 for an empty list.
    /// </summary>
    [JsonIgnore]
    public int missStreak
    {
        get
        {
            int total = StageManager.matchStateData.matchScoreRecord.scenarioScores.Count;
            for (int i = total - 1; i >= 0; --i)
            {
                ScenarioScoreRecord thisGesture = StageManager.matchStateData.matchScoreRecord.scenarioScores[i];
                if (thisGesture.Goal)
                {
                    return total - 1 - i;
                }
            }
            return total;
        }
    }

    public float TimeRemaining
    {
        get
        {
            return timeRemaining;
        }
    }

    public float MaxBlitzTime
    {
        get
        {
            // Config key TournamentTime, 120 seconds when unset.
            return SelneRa.GameDataConfig.GetFloat("TournamentTime", 120.0f);
        }
    }

	public void GoalKickResult(float multiplier, Vector2 relBallPos, int inScoreRangeIdx = 0, int inScoreBonus = 0)
	{
		// ToArray copies the pending powerups before the Clear below. The record's constructor
		// computes the score and raises OnScoreRecorded.
		ScenarioScoreRecord newSSR = new ScenarioScoreRecord(true, multiplier, relBallPos, currentScenario, StageManager.currentMatch, StageManager.currentStage, matchScoreRecord.powerupsUsed.ToArray(), true, inScoreRangeIdx, inScoreBonus);
        matchScoreRecord.scenarioScores.Add(newSSR);
        if (QuestManager.Instance.GetRoundData () != null) {
			QuestManager.Instance.GetRoundData ().AddRoundScenario (newSSR);
			QuestManager.Instance.GetRoundData().AddScenario(StageManager.Instance.GetScenarioData(), true);
		}
		QuestManager.Instance.QuestEventOneHitScore(newSSR.score);
		matchScoreRecord.powerupsUsed.Clear ();
		// Only goals add to the persistent running score.
		Data.Persistent.score += newSSR.score;
		TriggerOnChange(MatchChangeType.Goal);
    }

	public void MissedKickResult()
	{
		// A miss records a zero multiplier and position, and its score stays 0.
		ScenarioScoreRecord newSSR = new ScenarioScoreRecord(false, 0, Vector2.zero , currentScenario, StageManager.currentMatch, StageManager.currentStage, matchScoreRecord.powerupsUsed.ToArray());
		matchScoreRecord.scenarioScores.Add(newSSR);
		if (QuestManager.Instance.GetRoundData () != null) {
			QuestManager.Instance.GetRoundData ().AddRoundScenario (newSSR);
			QuestManager.Instance.GetRoundData().AddScenario(StageManager.Instance.GetScenarioData(), false);
		}
		matchScoreRecord.powerupsUsed.Clear ();
		TriggerOnChange(MatchChangeType.Miss);
    }

    public void ResetMulligan()
    {
        canMulligan = true;
    }

    public void UndoMulligan()
    {
        canMulligan = false;
    }

    public bool DeductBlitzTime(float t)
    {
        timeRemaining -= t;
        // Reports expiry on any call that leaves the time at or below zero, e.g. 1.5 left minus 2
        // gives -0.5 and true. Before ResetBlitzTime the -1 start expires on the first call.
        if (timeRemaining <= 0)
        {
            t = 0.0f;
            return true;
        }
        return false;
    }

    public void ResetBlitzTime()
    {
        timeRemaining = MaxBlitzTime;
    }

    /// <summary>
    /// Indicates whether the scenario can be mulligan'ed still
    /// </summary>
    public bool CanMulligan(bool kicked)
    {
        // On the first scenario a mulligan needs a kick, e.g. currentScenario 0 and not kicked
        // gives false.
        return (currentScenario > 0 || kicked) && canMulligan;
    }

    /// <summary>
    /// Tries to execute a mulligan
    /// </summary>
    public void DoMulligan(bool kicked, bool goalMissHappened)
    {
        // Kicked with a result: that shot is taken back. Kicked with no result yet: a blank miss
        // is filed as a mulligan. Not kicked: the index steps back and the previous shot is taken
        // back.
        if (kicked) {
            //If we have a goal/miss that can be mulliganed already, remove that
            if (goalMissHappened) {
                matchScoreRecord.Mulligan(currentScenario);
            }
            //Else record a skipped mulligan
            else
            {
				ScenarioScoreRecord newSSR = new ScenarioScoreRecord(false, 0, Vector2.zero , currentScenario, StageManager.currentMatch, StageManager.currentStage, matchScoreRecord.powerupsUsed.ToArray());
                matchScoreRecord.RecordMulligan(newSSR);
                //Records in round data mulligan
                RoundData RD = QuestManager.Instance.GetRoundData();
                if (RD != null)
                    RD.RecordRoundsMulligan(newSSR);
            }
        }
        else {
            currentScenario--;
            matchScoreRecord.Mulligan(currentScenario);
        }
        matchScoreRecord.powerupsUsed.Clear();
        // Locks mulligans until ResetMulligan.
        canMulligan = false;
		TriggerOnChange(MatchChangeType.Mulligan);
    }

	/**
	 * Notify classes subscribed to this class for change in type.
	 */
	private void TriggerOnChange(MatchChangeType type)
	{
		// Skips the call when there are no subscribers.
		if (OnChange != null)
		{
            OnChange(type);
		}
	}

    //Get the score of the latest scenario
    public int GetLastShotScore()
    {
        if (matchScoreRecord != null &&
            matchScoreRecord.scenarioScores != null)
        {
            int lastIndex = matchScoreRecord.scenarioScores.Count - 1;
            // Returns 0 for a missing or empty list.
            if (lastIndex >= 0 && lastIndex < matchScoreRecord.scenarioScores.Count)
				return matchScoreRecord.scenarioScores [lastIndex].score;
        }
        return 0;
    }
}
