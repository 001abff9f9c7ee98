using System;
using System.Collections.Generic;
using UnityEngine;
using SelneRa.Gameplay.KOTournament;

/// <summary>
/// Runs the quest of the career match being played: which round is on, whether its objectives
/// (goals, score, stars, items) are reached, the round's clock, the items collected, and the
/// score of the rounds. The rounds and their scenarios come from the stage packs (MatchData),
/// the energy and leaderboard of a level from the server's campaign levels.
/// </summary>
public class QuestManager : Singleton<QuestManager>
{
    /// <summary>
    /// Raised when a round starts: true when it is played against the clock (the timer is
    /// shown), false when it has a number of kicks.
    /// </summary>
    public static event Action<bool> OnLifeStatus;

    /// <summary>
    /// Raised for each item collected in a career round.
    /// </summary>
    public event Action<CollectibleType> OnItemCollect;

    /// <summary>
    /// Where each collectible's object and its icon are loaded from.
    /// </summary>
    public List<QuestItemBundlePath> _QuestItemBundlePaths = new List<QuestItemBundlePath>();

    /// <summary>
    /// Collected items of these types give the round's timer seconds.
    /// </summary>
    public int _Timer5Seconds = 5;
    public int _Timer10Seconds = 10;

    private bool mIsQuestDataReady;
    private IQuest mCurrentQuest;

    /// <summary>
    /// Set once the stage packs (and with them the quests) have loaded.
    /// </summary>
    public bool pIsQuestDataReady
    {
        get { return mIsQuestDataReady; }
    }

    /// <summary>
    /// A quest that also follows the match's quest events (a tournament round); null for none.
    /// </summary>
    public IQuest pCurrentQuest
    {
        get { return mCurrentQuest; }
        set { mCurrentQuest = value; }
    }

    void Awake()
    {
        RegisterSingleton(this);
        MatchLogic.OnDeinit += HandleOnMatchDeinit;
    }

    void OnDestroy()
    {
        MatchLogic.OnDeinit -= HandleOnMatchDeinit;
    }

    void Update()
    {
        RoundData round = GetRoundData();
        if (round != null && round._Type == Quest_Type.TIMER)
        {
            QuestTimer.Tick(Time.deltaTime);
        }
    }

    void HandleOnMatchDeinit()
    {
        QuestTimer.Reset(0f);
    }

    /// <summary>
    /// The stage packs have loaded: the quests can be played.
    /// </summary>
    public void HandleOnLevelReady()
    {
        mIsQuestDataReady = true;
    }

    #region Quest data
    /// <summary>
    /// Number of career matches over all loaded stage packs.
    /// </summary>
    public int GetTotalQuestMatches()
    {
        if (StageManager.Instance == null || StageManager.Instance.mMatches == null)
            return 0;

        int total = 0;
        foreach (MatchData[] pack in StageManager.Instance.mMatches.Values)
        {
            if (pack != null)
                total += pack.Length;
        }
        return total;
    }

    /// <summary>
    /// The quest of the career match being played; null outside career or without a quest.
    /// </summary>
    public CGQuestData GetXMLQuestData()
    {
        if (StageManager.Instance == null || StageManager.CurrentMatchType != MatchData.Type.Career)
            return null;

        MatchData match = GetCurrentMatch();
        return match != null ? match._QuestData : null;
    }

    /// <summary>
    /// The server's campaign level inMatchID (1-based, as the server counts): its energy cost and
    /// leaderboard. Null when the configuration has not loaded or has no such level.
    /// </summary>
    public BRADADEX.WebService.CampaignLevel GetXMLQuestData(int inMatchID)
    {
        BRADADEX.WebService.Catalog catalog = BRADADEX.WebService.GSConfiguration.mCatalog;
        if (catalog == null || catalog.campaignLevels == null)
            return null;

        int index = inMatchID - 1;
        if (index < 0 || index >= catalog.campaignLevels.Count)
            return null;

        return catalog.campaignLevels[index];
    }

    /// <summary>
    /// The round being played (StageManager.pCurrentRound) of the career quest; null outside
    /// career, without a quest or past its last round.
    /// </summary>
    public RoundData GetRoundData()
    {
        CGQuestData quest = GetXMLQuestData();
        if (quest == null || quest._RoundData == null)
            return null;

        int round = StageManager.pCurrentRound;
        if (round < 0 || round >= quest._RoundData.Count)
            return null;

        return quest._RoundData[round];
    }

    MatchData GetCurrentMatch()
    {
        MatchData[] matches = null;
        try
        {
            matches = StageManager.GetMatches();
        }
        catch (Exception)
        {
            // Stage packs not (all) loaded.
            return null;
        }

        int index = StageManager.currentMatch;
        if (matches == null || index < 0 || index >= matches.Length)
            return null;

        return matches[index];
    }
    #endregion

    #region Round state
    /// <summary>
    /// A round played with a number of kicks (SHOOT), not against the clock.
    /// </summary>
    public bool IsKickQuest()
    {
        RoundData round = GetRoundData();
        return round != null && round._Type == Quest_Type.SHOOT;
    }

    /// <summary>
    /// The quest has more than one round.
    /// </summary>
    public bool IsRoundBasedLevel()
    {
        CGQuestData quest = GetXMLQuestData();
        return quest != null && quest.GetNumberOfRounds() > 1;
    }

    /// <summary>
    /// Every objective of the round being played is reached.
    /// </summary>
    public bool IsRoundComplete()
    {
        RoundData round = GetRoundData();
        return round != null && round.IsRoundCompleted();
    }

    /// <summary>
    /// The objectives of the round being played are reached (the quest's part for this round).
    /// </summary>
    public bool IsQuestCompleted()
    {
        return IsRoundComplete();
    }

    /// <summary>
    /// The round is won and another one follows.
    /// </summary>
    public bool CanStartNextRound()
    {
        CGQuestData quest = GetXMLQuestData();
        return IsRoundComplete() && quest != null && StageManager.pCurrentRound < quest.GetNumberOfRounds() - 1;
    }

    /// <summary>
    /// The match is won: every round of the quest has reached its objectives. Outside career
    /// (no quest) nothing is failed.
    /// </summary>
    public bool GetCurrentQuestStatus()
    {
        CGQuestData quest = GetXMLQuestData();
        if (quest == null || quest._RoundData == null)
            return true;

        foreach (RoundData round in quest._RoundData)
        {
            if (round != null && !round.IsRoundCompleted())
                return false;
        }
        return true;
    }

    /// <summary>
    /// Starts the round being played: its clock is set, the kick or timer layout chosen.
    /// </summary>
    public void UpdateCurrentQuestList()
    {
        RoundData round = GetRoundData();
        QuestTimer.Reset(round != null && round._Type == Quest_Type.TIMER ? round._Timer : 0f);

        if (OnLifeStatus != null)
        {
            OnLifeStatus(round != null && round._Type == Quest_Type.TIMER);
        }

        if (mCurrentQuest != null && round != null)
        {
            mCurrentQuest.OnAccepted(round);
        }
    }

    /// <summary>
    /// A new match starts at the first round: what every round recorded before is forgotten.
    /// </summary>
    public void ResetRoundScenarios()
    {
        CGQuestData quest = GetXMLQuestData();
        if (quest == null || quest._RoundData == null)
            return;

        foreach (RoundData round in quest._RoundData)
        {
            if (round != null)
                round.Clear();
        }
    }
    #endregion

    #region Objectives and score
    /// <summary>
    /// The score of the round being played.
    /// </summary>
    public int GetScore()
    {
        RoundData round = GetRoundData();
        return round != null ? round.GetRoundScore() : 0;
    }

    /// <summary>
    /// The score of every round of the quest added up: the match's score.
    /// </summary>
    public int GetTotalScenarioScore()
    {
        CGQuestData quest = GetXMLQuestData();
        if (quest == null || quest._RoundData == null)
            return 0;

        int score = 0;
        foreach (RoundData round in quest._RoundData)
        {
            if (round != null)
                score += round.GetRoundScore();
        }
        return score;
    }

    public int GetGoalsToMake()
    {
        RoundData round = GetRoundData();
        return round != null ? round._Goals : 0;
    }

    public int GetStarsToCollectCount()
    {
        RoundData round = GetRoundData();
        return round != null ? round._CollectStarsCount : 0;
    }

    public int GetStarsCollectedCount()
    {
        RoundData round = GetRoundData();
        return round != null ? round.pCollecedtStarsCount : 0;
    }

    /// <summary>
    /// The items the round asks for, each with the count collected so far.
    /// </summary>
    public List<QuestCollectData> GetItemsCollectedCount()
    {
        RoundData round = GetRoundData();
        return round != null ? round._CollectData : null;
    }
    #endregion

    #region Collectibles and timer
    public string GetBundlePathByType(CollectibleType inType)
    {
        QuestItemBundlePath path = FindBundlePath(inType);
        return path != null ? path._BundlePath : string.Empty;
    }

    public string GetIconPath(CollectibleType inType)
    {
        QuestItemBundlePath path = FindBundlePath(inType);
        return path != null ? path._IconPath : string.Empty;
    }

    QuestItemBundlePath FindBundlePath(CollectibleType inType)
    {
        if (_QuestItemBundlePaths == null)
            return null;
        return _QuestItemBundlePaths.Find(p => p != null && p._Type == inType);
    }

    /// <summary>
    /// A collectible was hit: it counts toward the round's items (a target board is a star),
    /// timer items give the clock seconds.
    /// </summary>
    public void ItemCollected(CollectibleData inData)
    {
        if (inData == null)
            return;

        RoundData round = GetRoundData();
        if (round != null)
        {
            if (round._CollectData != null)
            {
                QuestCollectData collect = round._CollectData.Find(p => p != null && p.collectibleType == inData._Type);
                if (collect != null)
                    collect.OnCollect();
            }

            if (inData._Type == CollectibleType.TARGET_BOARD)
                round.pCollecedtStarsCount++;

            if (round._Type == Quest_Type.TIMER)
            {
                if (inData._Type == CollectibleType.TIMER_5)
                    OnTimerCollected(_Timer5Seconds, true);
                else if (inData._Type == CollectibleType.TIMER_10)
                    OnTimerCollected(_Timer10Seconds, true);
            }
        }

        if (mCurrentQuest != null)
        {
            mCurrentQuest.OnItemCollect(inData._Type, 1);
        }

        if (OnItemCollect != null)
        {
            OnItemCollect(inData._Type);
        }
    }

    /// <summary>
    /// Gives (or with a negative value takes) seconds of the round's clock.
    /// </summary>
    public void OnTimerCollected(int inValue, bool inCollected = false)
    {
        QuestTimer.AddTime(inValue, inCollected);

        if (mCurrentQuest != null)
        {
            mCurrentQuest.OnTimerCollected(inValue, inCollected, true);
        }
    }
    #endregion

    #region Quest events
    // The match's events, passed on to the quest that follows them (if any).

    public void QuestEventOneHitScore(int inScore)
    {
        SendQuestEvent("OneHitScore", inScore);
    }

    public void QuestEventMiss()
    {
        SendQuestEvent("Miss", 1);
    }

    public void QuestEventRetry()
    {
        if (mCurrentQuest != null)
        {
            mCurrentQuest.OnMulliganDone();
        }
    }

    public void QuestEventTotalGoals(int inGoals)
    {
        SendQuestEvent("TotalGoals", inGoals);
    }

    public void QuestEventTotalScore(int inScore)
    {
        SendQuestEvent("TotalScore", inScore);
    }

    void SendQuestEvent(string inEvent, int inValue)
    {
        if (mCurrentQuest != null)
        {
            mCurrentQuest.OnUpdateStatus(inEvent, inValue);
        }
    }
    #endregion
}
