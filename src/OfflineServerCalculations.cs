using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Works out on the device what a server would for a finished career match: whether the quest
/// was won, the match balls earned (the first for winning, the second for reaching the stage's
/// share of the match's top score, the third for the top score itself), and the player's record
/// of the match (balls kept, best score), which it saves with the user data.
/// </summary>
public static class OfflineServerCalculations
{
    public const int NUM_MATCH_BALLS = 3;

    /// <summary>
    /// Records the match in the player's career progress and calls back with the balls this
    /// match earned (1 earned, 0 not) and true.
    /// </summary>
    public static void MatchFinish(Action<byte[], bool> inCallback, MatchScoreRecord inRecord)
    {
        int matchID = inRecord != null ? inRecord.matchID : StageManager.currentMatch;
        int score = GetMatchScore(inRecord);
        bool won = QuestManager.Instance == null || QuestManager.Instance.GetCurrentQuestStatus();

        bool[] balls = GetMatchBalls(won, score);
        RecordMatch(matchID, score, won, balls);

        byte[] result = new byte[NUM_MATCH_BALLS];
        for (int i = 0; i < NUM_MATCH_BALLS; i++)
        {
            result[i] = (byte)(balls[i] ? 1 : 0);
        }

        if (inCallback != null)
        {
            inCallback(result, true);
        }
    }

    /// <summary>
    /// The match's score: the quest's rounds added up, or for a match without a quest its shots.
    /// </summary>
    public static int GetMatchScore(MatchScoreRecord inRecord)
    {
        if (QuestManager.Instance != null && QuestManager.Instance.GetXMLQuestData() != null)
        {
            return QuestManager.Instance.GetTotalScenarioScore();
        }

        int score = 0;
        if (inRecord != null && inRecord.scenarioScores != null)
        {
            foreach (ScenarioScoreRecord record in inRecord.scenarioScores)
            {
                if (record != null)
                    score += record.score;
            }
        }
        return score;
    }

    /// <summary>
    /// The balls a score earns: none without a win; with one, the first, the second from the
    /// stage's share (StageManager.GetMatchBallHighScorePercent) of the top score
    /// (StageManager.GetMatchBallHighScoreTarget), the third from the top score.
    /// </summary>
    public static bool[] GetMatchBalls(bool inWon, int inScore)
    {
        bool[] balls = new bool[NUM_MATCH_BALLS];
        if (!inWon)
            return balls;

        balls[0] = true;

        int target = 0;
        float percent = 1f;
        if (StageManager.Instance != null && StageManager.GetMatch() != null)
        {
            target = StageManager.Instance.GetMatchBallHighScoreTarget();
            percent = StageManager.Instance.GetMatchBallHighScorePercent();
        }

        balls[1] = inScore >= Mathf.RoundToInt(target * percent);
        balls[2] = inScore >= target;
        return balls;
    }

    /// <summary>
    /// Keeps the best of the old and new record of the match. A won match the player had not yet
    /// passed becomes the next entry of the career progress; a lost one adds nothing.
    /// </summary>
    static void RecordMatch(int inMatchID, int inScore, bool inWon, bool[] inBalls)
    {
        UserData userData = PlayerIOManager.UserData;
        if (userData == null)
            return;

        List<MatchInfo> progress = userData.pCareerProgress;
        MatchInfo info = progress.Find(p => p != null && p.index == inMatchID);
        if (info == null)
        {
            if (!inWon || inMatchID > progress.Count)
                return;

            info = new MatchInfo();
            info.index = inMatchID;
            info.matchBalls = new bool[NUM_MATCH_BALLS];
            progress.Add(info);
        }

        if (info.matchBalls == null || info.matchBalls.Length < NUM_MATCH_BALLS)
        {
            bool[] balls = new bool[NUM_MATCH_BALLS];
            if (info.matchBalls != null)
                Array.Copy(info.matchBalls, balls, info.matchBalls.Length);
            info.matchBalls = balls;
        }

        for (int i = 0; i < NUM_MATCH_BALLS; i++)
        {
            info.matchBalls[i] = info.matchBalls[i] || inBalls[i];
        }

        if (inScore > 0 && (uint)inScore > info.highScore)
        {
            info.highScore = (uint)inScore;
        }

        UserData.Save();
    }
}
