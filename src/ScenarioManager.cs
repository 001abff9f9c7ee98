using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the scenarios of multiplayer and tutorial matches from a stage's pack of career matches:
/// a scenario is named by its match (index in the stage's pack) and its index in that match. A
/// stage without a loaded pack draws from the first loaded pack. Easy and hard scenarios are the
/// lower and upper half of the pack ordered by difficulty (goalie difficulty plus obstacles).
/// </summary>
public class ScenarioManager
{
    private static ScenarioManager mInstance;

    private Dictionary<int, MatchData[]> mPacks;
    private StageManager mPacksStageManager;

    /// <summary>
    /// Scenarios drawn for a match.
    /// </summary>
    public int _ScenariosPerMatch = 5;

    public static ScenarioManager pInstance
    {
        get
        {
            if (mInstance == null)
                mInstance = new ScenarioManager();
            return mInstance;
        }
    }

    public List<MatchScenarioData> GetRandomScenarios(Stage inStage)
    {
        return Draw(GetPool(inStage), _ScenariosPerMatch);
    }

    public List<MatchScenarioData> GetRandomEasyScenarios(Stage inStage)
    {
        List<MatchScenarioData> pool = GetPoolByDifficulty(inStage);
        return Draw(pool.GetRange(0, (pool.Count + 1) / 2), _ScenariosPerMatch);
    }

    /// <summary>
    /// inOccurances hard scenarios (the tie-break shots).
    /// </summary>
    public IEnumerable<MatchScenarioData> GetRandomHardScenariosWithOccurances(Stage inStage, int inOccurances)
    {
        List<MatchScenarioData> pool = GetPoolByDifficulty(inStage);
        int half = pool.Count / 2;
        return Draw(pool.GetRange(half, pool.Count - half), inOccurances);
    }

    /// <summary>
    /// The scenario inData names in inStage's pack; null when there is none.
    /// </summary>
    public ScenarioData GetScenarioData(MatchScenarioData inData, Stage inStage)
    {
        MatchData[] pack = GetPack(inStage);
        if (inData == null || pack == null || inData.MatchID < 0 || inData.MatchID >= pack.Length)
            return null;

        List<ScenarioData> scenarios = ScenarioData.GetAllScenarios(pack[inData.MatchID]);
        if (inData.ScenarioID < 0 || inData.ScenarioID >= scenarios.Count)
            return null;

        return scenarios[inData.ScenarioID];
    }

    MatchData[] GetPack(Stage inStage)
    {
        StageManager stageManager = StageManager.Instance;
        if (stageManager == null)
            return null;
        Dictionary<int, MatchData[]> packs = stageManager.mMatches != null && stageManager.mMatches.Count > 0 ? stageManager.mMatches : LoadPacks(stageManager);

        MatchData[] pack;
        if (packs.TryGetValue((int)inStage, out pack) && pack != null)
            return pack;

        for (int stage = 0; stage < stageManager._NumStages; stage++)
        {
            if (packs.TryGetValue(stage, out pack) && pack != null)
                return pack;
        }
        return null;
    }

    /// <summary>
    /// Before the career map has loaded the stage packs (a match started from the menu) they are read from the stage
    /// bundles here, each in id order as the stage manager keeps them (once for a stage manager).
    /// </summary>
    Dictionary<int, MatchData[]> LoadPacks(StageManager inStageManager)
    {
        if (mPacks == null || mPacksStageManager != inStageManager)
        {
            mPacksStageManager = inStageManager;
            mPacks = new Dictionary<int, MatchData[]>();
            for (int stage = 0; stage < inStageManager._NumStages; stage++)
            {
                AssetBundle bundle = SelneRa.ResourceManager.LoadFromResources<AssetBundle>(StageManager.StageAssetBundles.Replace("#", (stage + 1).ToString()));
                MatchData[] matches = bundle != null ? bundle.LoadAllAssets<MatchData>() : null;
                if (matches != null && matches.Length > 0)
                {
                    System.Array.Sort(matches, (a, b) => a.id.CompareTo(b.id));
                    mPacks[stage] = matches;
                }
            }
        }
        return mPacks;
    }

    List<MatchScenarioData> GetPool(Stage inStage)
    {
        List<MatchScenarioData> pool = new List<MatchScenarioData>();
        MatchData[] pack = GetPack(inStage);
        if (pack == null)
            return pool;

        for (int match = 0; match < pack.Length; match++)
        {
            int count = ScenarioData.GetAllScenarios(pack[match]).Count;
            for (int scenario = 0; scenario < count; scenario++)
            {
                MatchScenarioData data = new MatchScenarioData();
                data.MatchID = match;
                data.ScenarioID = scenario;
                pool.Add(data);
            }
        }
        return pool;
    }

    List<MatchScenarioData> GetPoolByDifficulty(Stage inStage)
    {
        List<MatchScenarioData> pool = GetPool(inStage);
        pool.Sort((a, b) => GetDifficulty(a, inStage).CompareTo(GetDifficulty(b, inStage)));
        return pool;
    }

    int GetDifficulty(MatchScenarioData inData, Stage inStage)
    {
        ScenarioData scenario = GetScenarioData(inData, inStage);
        if (scenario == null)
            return 0;
        return scenario.goalieDifficulty + (scenario.obstacles != null ? scenario.obstacles.Count : 0);
    }

    /// <summary>
    /// inCount scenarios drawn at random, each at most once while the pool lasts.
    /// </summary>
    static List<MatchScenarioData> Draw(List<MatchScenarioData> inPool, int inCount)
    {
        List<MatchScenarioData> left = new List<MatchScenarioData>(inPool);
        List<MatchScenarioData> drawn = new List<MatchScenarioData>();
        for (int i = 0; i < inCount && inPool.Count > 0; i++)
        {
            if (left.Count == 0)
                left.AddRange(inPool);
            int index = Random.Range(0, left.Count);
            drawn.Add(left[index]);
            left.RemoveAt(index);
        }
        return drawn;
    }
}
