using System;
using System.Collections.Generic;

/// <summary>
/// One round of a career quest: how it is played (a number of shots, or against a timer), its
/// objectives (goals, score, stars, items to collect) and its scenarios; and, while it is played,
/// the shots recorded in it.
/// </summary>
[Serializable]
public class RoundData
{
    #region Round setup (data)
    public Quest_Type _Type = Quest_Type.SHOOT;
    /// <summary>
    /// Shots of a SHOOT round.
    /// </summary>
    public int _NumberOfShots;
    /// <summary>
    /// Seconds of a TIMER round.
    /// </summary>
    public float _Timer;
    /// <summary>
    /// Objectives; 0 means the round has no such objective.
    /// </summary>
    public int _Goals;
    public int _Score;
    public int _CollectStarsCount;
    public List<QuestCollectData> _CollectData = new List<QuestCollectData>();
    /// <summary>
    /// A training round: training dummies are set up and the crowd stays quiet.
    /// </summary>
    public bool _TrainingRound;
    /// <summary>
    /// Energy a try of this round costs.
    /// </summary>
    public int _EnergyData;
    public List<ScenarioData> _Scenarios = new List<ScenarioData>();
    #endregion

    #region Round state (run time)
    /// <summary>
    /// Why the round was given up, shown on the fail panel.
    /// </summary>
    [NonSerialized]
    public string _FailReason = string.Empty;
    /// <summary>
    /// Kicks that were left when the round ended (SHOOT rounds).
    /// </summary>
    [NonSerialized]
    public int _KicksLeft;
    /// <summary>
    /// Seconds that were left when the round ended (TIMER rounds).
    /// </summary>
    [NonSerialized]
    public float _TimeLeft;

    [NonSerialized]
    private List<ScenarioData> mScenariosData = new List<ScenarioData>();
    [NonSerialized]
    private List<ScenarioData> mFailedScenarios = new List<ScenarioData>();
    [NonSerialized]
    private List<ScenarioData> mSuccessfulScenarios = new List<ScenarioData>();
    [NonSerialized]
    private List<ScenarioScoreRecord> mRoundScenarios = new List<ScenarioScoreRecord>();
    [NonSerialized]
    private List<ScenarioScoreRecord> mMulligans = new List<ScenarioScoreRecord>();
    [NonSerialized]
    private int mCollectedStarsCount;
    #endregion

    /// <summary>
    /// The scenarios in the order they are played this time (set up when the round starts).
    /// </summary>
    public List<ScenarioData> pScenariosData
    {
        get
        {
            if (mScenariosData == null)
                mScenariosData = new List<ScenarioData>();
            return mScenariosData;
        }
    }

    /// <summary>
    /// Scenarios played and missed this round, kept to hand out again as extra kicks.
    /// </summary>
    public List<ScenarioData> pFailedScenarios
    {
        get
        {
            if (mFailedScenarios == null)
                mFailedScenarios = new List<ScenarioData>();
            return mFailedScenarios;
        }
    }

    /// <summary>
    /// Scenarios played and scored this round.
    /// </summary>
    public List<ScenarioData> pSuccessfulScenarios
    {
        get
        {
            if (mSuccessfulScenarios == null)
                mSuccessfulScenarios = new List<ScenarioData>();
            return mSuccessfulScenarios;
        }
    }

    public int pCollecedtStarsCount
    {
        get { return mCollectedStarsCount; }
        set { mCollectedStarsCount = value; }
    }

    List<ScenarioScoreRecord> pRoundScenarios
    {
        get
        {
            if (mRoundScenarios == null)
                mRoundScenarios = new List<ScenarioScoreRecord>();
            return mRoundScenarios;
        }
    }

    List<ScenarioScoreRecord> pMulligans
    {
        get
        {
            if (mMulligans == null)
                mMulligans = new List<ScenarioScoreRecord>();
            return mMulligans;
        }
    }

    /// <summary>
    /// Records the result of a shot of this round.
    /// </summary>
    public void AddRoundScenario(ScenarioScoreRecord inRecord)
    {
        if (inRecord != null)
            pRoundScenarios.Add(inRecord);
    }

    /// <summary>
    /// Drops the (last) result recorded for the scenario, as a retake does.
    /// </summary>
    public void RemoveRoundScenario(int inScenarioID)
    {
        int index = pRoundScenarios.FindLastIndex(p => p.scenarioID == inScenarioID);
        if (index >= 0)
            pRoundScenarios.RemoveAt(index);
    }

    /// <summary>
    /// Files the scenario just played with the scored or the missed ones.
    /// </summary>
    public void AddScenario(ScenarioData inScenario, bool inSuccess)
    {
        if (inScenario == null)
            return;

        if (inSuccess)
            pSuccessfulScenarios.Add(inScenario);
        else
            pFailedScenarios.Add(inScenario);
    }

    public void RecordRoundsMulligan(ScenarioScoreRecord inRecord)
    {
        if (inRecord != null)
            pMulligans.Add(inRecord);
    }

    public int GetMulliganRecordCount()
    {
        return pMulligans.Count;
    }

    public int GetRoundGoals()
    {
        int goals = 0;
        foreach (ScenarioScoreRecord record in pRoundScenarios)
        {
            if (record.Goal)
                goals++;
        }
        return goals;
    }

    public int GetRoundMisses()
    {
        int misses = 0;
        foreach (ScenarioScoreRecord record in pRoundScenarios)
        {
            if (!record.Goal)
                misses++;
        }
        return misses;
    }

    public int GetRoundScore()
    {
        int score = 0;
        foreach (ScenarioScoreRecord record in pRoundScenarios)
        {
            score += record.score;
        }
        return score;
    }

    /// <summary>
    /// True once every objective the round has is reached: the goals, the score, the stars and
    /// each item to collect. A round without objectives is complete.
    /// </summary>
    public bool IsRoundCompleted()
    {
        if (_Goals > 0 && GetRoundGoals() < _Goals)
            return false;

        if (_Score > 0 && GetRoundScore() < _Score)
            return false;

        if (_CollectStarsCount > 0 && pCollecedtStarsCount < _CollectStarsCount)
            return false;

        if (_CollectData != null)
        {
            foreach (QuestCollectData collect in _CollectData)
            {
                if (collect != null && collect.collectCount > 0 && collect.GetCollectCount() < collect.collectCount)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Forgets what was played in the round (a restart): the shots, retakes, items and stars
    /// collected, and the leftovers.
    /// </summary>
    public void Clear()
    {
        pRoundScenarios.Clear();
        pMulligans.Clear();
        pFailedScenarios.Clear();
        pSuccessfulScenarios.Clear();
        if (_CollectData != null)
        {
            foreach (QuestCollectData collect in _CollectData)
            {
                if (collect != null)
                    collect.Reset();
            }
        }
        mCollectedStarsCount = 0;
        _FailReason = string.Empty;
        _KicksLeft = 0;
        _TimeLeft = 0f;
    }
}
