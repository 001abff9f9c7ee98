using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The blitz tournament played on the device: it draws the blitz (a stage and random scenarios
/// of the career matches) and keeps the player's best blitz score as the leaderboard.
/// </summary>
public class OfflineBlitzServer
{
    /// <summary>
    /// Scenarios drawn for a blitz.
    /// </summary>
    public int _NumScenarios = 10;

    private int mBestScore;

    /// <summary>
    /// Draws a blitz: a loaded stage pack and _NumScenarios scenarios of its matches (match
    /// indices over all packs). The blitz has no scenarios when no pack is loaded.
    /// </summary>
    public void GetBlitzdData(Action<BlitzData> inCallback)
    {
        BlitzData data = new BlitzData();
        data.randomBlitz = new RandomBlitz();

        List<int> stages = new List<int>();
        if (StageManager.Instance != null && StageManager.Instance.mMatches != null)
        {
            for (int stage = 0; stage < StageManager.Instance._NumStages; stage++)
            {
                MatchData[] pack;
                if (StageManager.Instance.mMatches.TryGetValue(stage, out pack) && pack != null && pack.Length > 0)
                    stages.Add(stage);
            }
        }

        if (stages.Count > 0)
        {
            int stage = stages[UnityEngine.Random.Range(0, stages.Count)];
            data.randomBlitz.stage = stage;

            // Match indices count over all packs, as ScenarioData.GetScenarioData reads them.
            int firstMatch = 0;
            for (int s = 0; s < stage; s++)
            {
                MatchData[] before;
                if (StageManager.Instance.mMatches.TryGetValue(s, out before) && before != null)
                    firstMatch += before.Length;
            }

            MatchData[] matches = StageManager.Instance.mMatches[stage];
            List<RandomScenarioData> pool = new List<RandomScenarioData>();
            for (int m = 0; m < matches.Length; m++)
            {
                int count = ScenarioData.GetAllScenarios(matches[m]).Count;
                for (int sc = 0; sc < count; sc++)
                {
                    RandomScenarioData pick = new RandomScenarioData();
                    pick.match = firstMatch + m;
                    pick.scenario = sc;
                    pool.Add(pick);
                }
            }

            for (int i = 0; i < _NumScenarios && pool.Count > 0; i++)
            {
                data.randomBlitz.randomScenarios.Add(pool[UnityEngine.Random.Range(0, pool.Count)]);
            }
        }

        if (inCallback != null)
        {
            inCallback(data);
        }
    }

    /// <summary>
    /// Records the blitz score; calls back with true and the leaderboard: the player with the
    /// best blitz score so far.
    /// </summary>
    public void MatchFinish(Action<bool, List<PostBlitzUserData>> inCallback, MatchScoreRecord inRecord)
    {
        int score = inRecord != null ? inRecord.Score : 0;
        mBestScore = Mathf.Max(mBestScore, score);

        PostBlitzUserData player = new PostBlitzUserData();
        player.username = PlayerIOManager.Instance != null && PlayerIOManager.Database != null ? PlayerIOManager.Database.GetJersyName() : string.Empty;
        player.rank = 1;
        player.score = mBestScore;

        List<PostBlitzUserData> leaderboard = new List<PostBlitzUserData>();
        leaderboard.Add(player);

        if (inCallback != null)
        {
            inCallback(true, leaderboard);
        }
    }
}
