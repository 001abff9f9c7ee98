/*
 * Holds stage and match data as a singleton whose static properties read and write fields of
 * Instance, so Awake must run before any of them is used. LoadStage requests one asset bundle per
 * stage plus an unlock-data XML file. OnStageLoaded sorts each bundle's MatchData by id, stores it
 * under its stage index, and fires the stored callback once all _NumStages bundles have arrived.
 * Match lookups branch on CurrentMatchType: Career reads the loaded arrays, the multiplayer,
 * free-kick and FTUE types read the custom match data, and other types read the blitz data.
 * Progress queries map stages onto the per-match MatchInfo array from PlayerIOManager.Database
 * using cumulative match counts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using SelneRa;

public class StageManager : MonoBehaviour
{
    #region instance vars

    #region CONSTANTS
    /// <summary>
    /// The # is replaced with the 1-based stage number, so with 4 stages the bundles are stage1
    /// through stage4.
    /// </summary>
    public  const string    StageAssetBundles = "stage#";
    /// <summary>
    /// Number of bundles LoadStage requests and OnStageLoaded waits for; it also bounds the
    /// combined list built for stage 100.
    /// </summary>
    public int              _NumStages = 4;
    #endregion //CONSTANTS
    /// <summary>
    /// Keyed by 0-based stage index, which GetMatches(Stage) also reaches by casting a Stage; each
    /// array is sorted by match id.
    /// </summary>
    public Dictionary<int, MatchData[]> mMatches;
    /// <summary>
    /// Every stage's matches joined in key order, built on the first GetMatches(100) call and
    /// reused afterwards.
    /// </summary>
    MatchData[]             mAllMatches;
    public MatchStateData   _matchStateData;
    public static MatchStateData   matchStateData
    {
        get
        {
            return Instance._matchStateData;
        }
        set
        {
            Instance._matchStateData = value;
        }
    }
    /// <summary>
    /// Per-ball snapshot filled by UpdateOldMatchBalls, in a separate array from the database
    /// entry.
    /// </summary>
    public bool[] oldMatchBalls;

    public byte[] newMatchBalls;
    public List<ScenarioData>  _ClimaxScenarioData;
    public List<PostBlitzUserData> postBlitzUserData;

    public BlitzData blitzData;

    /// <summary>
    /// Holds one callback at a time; a second LoadStage made before loading finishes replaces the
    /// first. It is cleared after success but kept after an error.
    /// </summary>
    private static event System.Action<bool> OnStageDataLoaded;
    #endregion	instance vars

    #region accessors

    bool _unlockAllMatches = false;

    public bool UnlockAllMatches
    {
        get
        {
            return _unlockAllMatches;
        }

        set
        {
            _unlockAllMatches = value;
        }
    }

    #endregion //accessors

    /// <summary>
    /// Counts only bundles that produced at least one MatchData.
    /// </summary>
    private int mLoadeStages;
    private const string mLeaderboardKey = "Level";

    
    #region SINGLETON (http://wiki.unity3d.com/index.php/Singleton?from=Main.Singleton)

    void Awake()
    {
        // Each Awake overwrites Instance, so the most recent StageManager to wake becomes the one
        // every static accessor uses.
        StageManager.Instance = this;
    }

    public static StageManager Instance = null;

    #endregion //SINGLETON

    #region class vars

    Stage                   _currentStage = Stage.Street;

    public static Stage currentStage
    {
        get
        {
            return Instance._currentStage;
        }

        set
        {
            Instance._currentStage = value;
        }
    }

    int                     _currentMatch = 0;

    int mCurrentRound = 0, mCurrentSagaRound = 0;
    int mTotalMatches = 0;
    bool _shouldIntroduceStage = false;
    bool mStageDataInitialized = false;
    bool mStageUnlockDataInitialized = false;

    public static Mode pCurrentMode
    {
        get
        {
            return Instance.mCurrentMode;
        }

        private set
        {
            Instance.mCurrentMode = value;
        }
    }

    /// <summary>
    /// Static, unlike the other round state, and reset to 0 whenever pCurrentRound is set.
    /// </summary>
    static int mCurrentScenarioCount = 0;
    public static bool pReduceEnergyForRound;

    public static Stage pCurrentUnlockedStage;

    Mode mCurrentMode;

    public enum Mode
    {
        None,
        Saga,
        PvP,
        Tournament
    }
    #endregion //class vars

    #region accessors

    public static int currentMatch
    {
        get
        {
            return Instance._currentMatch;
        }
        set
        {
            Instance._currentMatch = value;
        }
    }

    public MatchInfo[] currentStageMatchInfo;

    public static MatchInfo[] CurrentStageMatchInfo
    {
        get
        {
            return Instance.currentStageMatchInfo;
        }

        set
        {
            Instance.currentStageMatchInfo = value;
        }

    }


    private MatchData.Type currentMatchType = MatchData.Type.Career;

    public static MatchData.Type CurrentMatchType
    {
        get
        {
            return Instance.currentMatchType;
        }

        set
        {
            Instance.currentMatchType = value;
        }

    }

    public static int pCurrentScenarioCount
    {
        get
        {
            return mCurrentScenarioCount;
        }
        set
        {
            mCurrentScenarioCount = value;
        }
    }

    public static int pCurrentRound
    {
        get
        {
            return Instance.mCurrentRound;
        }
        set
        {
            Instance.mCurrentRound = value;
            // Starting a new round restarts the scenario count.
            mCurrentScenarioCount = 0;
        }
    }

    public static int pCurrentSagaRound
    {
        get
        {
            return Instance.mCurrentSagaRound;
        }
        set
        {
            Instance.mCurrentSagaRound = value;
        }
    }

    public int pTotalMatches
    {
        get
        {
            return mTotalMatches;
        }
    }

    public int pNumberOfStages
    {
        get
        {
            // Counts the stages loaded so far rather than _NumStages; mMatches stays null until
            // the first bundle with matches arrives.
            return mMatches.Count;
        }
    }

    public static bool shouldIntroduceStage
    {
        get
        {
            return Instance._shouldIntroduceStage;
        }
        set
        {
            Instance._shouldIntroduceStage = value;
        }
    }

    public SelneRa.StageDatabase database;

    public SelneRa.StageDatabase Database
    {
        get
        {
            return database;
        }

        set
        {
            database = value;
        }
    }

    List<string> unlockedStageGates;

    public List<string> UnlockedStageGates
    {
        get
        {
            return unlockedStageGates;
        }

        set
        {
            unlockedStageGates = value;
        }
    }

    #endregion //accessors
	
    /// <summary>
    /// If stage data is already loaded, the callback runs at once with true; otherwise it is stored
    /// and one load per stage is issued. The unlock data is requested again on every call until it
    /// has parsed, and each of those calls resets unlockedStageGates to an empty list.
    /// </summary>
    public void LoadStage(Action<bool> OnStageLoadedCallBack )
	{
        if(mStageDataInitialized)
        {
            if( OnStageLoadedCallBack!= null)
            {
                OnStageLoadedCallBack(true);                
            }
        }
        else
        {
            OnStageDataLoaded = OnStageLoadedCallBack;

            for (int inStage = 0; inStage < _NumStages; inStage++)
            {
                // For example, inStage 0 gives the bundle name stage1.
                string inAssetBundleURL = StageAssetBundles.Replace("#", (inStage+1).ToString());
                // The 0-based index travels as user data and returns as OnStageLoaded's dictionary
                // key.
                ResourceManager.Load(inAssetBundleURL, OnStageLoaded, ResourceManager.ResourceType.AssetBundle, inStage, true);
            }
        }

        if (!mStageUnlockDataInitialized)
        {
            ResourceManager.Load("stage_unlock_data.xml", StageUnlockDataLoaded, ResourceManager.ResourceType.Text, null);
            unlockedStageGates = new List<string>();
        }
	}

    public static void OnFacebookLogin()
    {
        CurrentStageMatchInfo = PlayerIOManager.Database.GetStageData();
    }

    /// <summary>
    /// An ERROR leaves the unlock data uninitialized, so the next LoadStage requests it again. A
    /// COMPLETE whose XML does not parse requests the file again immediately.
    /// </summary>
    private void StageUnlockDataLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserdata)
    {
        switch (inEvent)
        {
            case ResourceEvent.ERROR:
                break;

            case ResourceEvent.COMPLETE:
                try
                {
                    database = Utilities.DeserializeFromXml<StageDatabase>((string)inObject, inURL, true);

                    mStageUnlockDataInitialized = true;
                }
                catch (Exception)
                {
                    ResourceManager.Load("stage_unlock_data.xml", StageUnlockDataLoaded, ResourceManager.ResourceType.Text, null);
                }
                break;
        }
    }

    /// <summary>
    /// A bundle that yields no MatchData is neither counted nor reported, so completion then waits
    /// on it.
    /// </summary>
    private void OnStageLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE )
		{
			AssetBundle inAssetBundle = inObject as AssetBundle;
            MatchData[] matches = null;
			if( inAssetBundle != null)
            {
                matches = inAssetBundle.LoadAllAssets<MatchData>();
            }
			
			if (matches != null && matches.Length > 0) 
			{
                // Sorting ascending by id makes array index order follow match id.
                Array.Sort (matches, delegate(MatchData match1, MatchData match2) {
                    return match1.id.CompareTo (match2.id);
                });
				if (mMatches == null) 
				{
					mMatches = new Dictionary<int, MatchData[]> (); 
				}

                int mStageKey = (int)inUserData;
				// Dictionary.Add throws if the same stage index arrives twice.
				mMatches.Add(mStageKey, matches);
				mLoadeStages++;
                mTotalMatches += matches.Length;

				// Completion fires once, when the count reaches _NumStages; QuestManager is
				// notified before the loaded flag is set.
				if (mLoadeStages >= _NumStages) 
                {
                    QuestManager.Instance.HandleOnLevelReady();
					mStageDataInitialized = true;
                    if (OnStageDataLoaded != null)
                    {
                        OnStageDataLoaded(true);
                        OnStageDataLoaded = null;
                    }
				}
                // The bundle data is released only after its MatchData assets have been extracted.
                ResourceManager.ReleaseBundleData(inURL);
            }
        }
        else
        {
            // Each failed bundle reports false but leaves the callback stored and the loaded count
            // unchanged.
            if (inEvent == ResourceEvent.ERROR)
            {
                if (OnStageDataLoaded != null)
                {
                    OnStageDataLoaded(false);
                }
            }
        }
	}

    /// <summary>
    /// The stage argument is not used: balls are summed over every database entry, three per match.
    /// Entries with no ball array receive a new all-false array and add nothing.
    /// </summary>
    public int GetBallsEarned(Stage stage)
    {
        MatchInfo[] matches = PlayerIOManager.Database.GetStageData();

        int ballsEarned = 0;
        foreach (MatchInfo curlevel in matches)
        {
            MatchInfo currentLevel = curlevel;
            if (currentLevel.matchBalls == null)
            {
                currentLevel.matchBalls = new bool[3];

            }
            else
            {

                // num balls earned
                for (int ball = 0; ball < 3; ball++)
                {
                    ballsEarned += currentLevel.matchBalls[ball] ? 1 : 0;
                }

            }
        }

        return ballsEarned;
    }



    /// <summary>
    /// For Stage.Street, sums balls over the first GetMatchesTillStage((int)Stage.Street) entries,
    /// which covers stages 0 through Street's index inclusive. Any other stage goes to
    /// GetEarnedBallsForStage. Counting stops early if the database is shorter.
    /// </summary>
    public int GetBallsEarnedInStage(Stage inStage)
    {
        int ballsEarned = 0;
        if(inStage != Stage.Street)
        {
            ballsEarned = GetEarnedBallsForStage(inStage);
        }
        else
        {
            int matchesTillStage = GetMatchesTillStage((int)inStage);
            MatchInfo[] matches = PlayerIOManager.Database.GetStageData();
            for (int curMatch = 0; curMatch < matchesTillStage; curMatch++)
            {
                if (matches.Length > curMatch)
                {
                    MatchInfo currentLevel = matches[curMatch];
                    if (currentLevel.matchBalls == null)
                    {
                        currentLevel.matchBalls = new bool[3];

                    }
                    else
                    {

                        // num balls earned
                        for (int ball = 0; ball < 3; ball++)
                        {
                            ballsEarned += currentLevel.matchBalls[ball] ? 1 : 0;
                        }

                    }
                }
                else
                {
                    break;
                }
            }
        }
        

        return ballsEarned;
    }

    /// <summary>
    /// The stage's slice starts after the matches of all earlier stages and is as long as the
    /// stage's own match count. With 20 matches per stage, stage 2 covers entries 40 to 59. For
    /// stage 0 the start is 0, because GetMatchesTillStage(-1) returns 0.
    /// </summary>
    public int GetEarnedBallsForStage(Stage inStage)
    {
        int ballsEarned = 0;
        int matchesTillStage = GetMatchesTillStage((int)inStage - 1);
        int matchesInStage = GetMatches(inStage).Length;
        MatchInfo[] matches = PlayerIOManager.Database.GetStageData();
        if (matches.Length > matchesTillStage)
        {
            for (int curMatch = matchesTillStage; curMatch < matchesTillStage + matchesInStage; curMatch++)
            {
                if (matches.Length > curMatch)
                {
                    MatchInfo currentLevel = matches[curMatch];
                    if (currentLevel.matchBalls == null)
                    {
                        currentLevel.matchBalls = new bool[3];

                    }
                    else
                    {

                        // num balls earned
                        for (int ball = 0; ball < 3; ball++)
                        {
                            ballsEarned += currentLevel.matchBalls[ball] ? 1 : 0;
                        }

                    }
                }
                else
                {
                    break;
                }
            }
        }

        return ballsEarned;
    }

    /// <summary>
    /// International never counts as completed. Any other stage is completed when its own match
    /// count equals the total number of database entries.
    /// </summary>
    public bool IsStageCompleted(Stage stage)
    {
        if( stage == Stage.International)
        {
            return false;
        }
        else
        {
            MatchInfo[] mInfo = PlayerIOManager.Database.GetStageData();
            return GetMatches(stage).Length == mInfo.Length;
        }
    }

    public static void SetMode(Mode mode)
    {
        pCurrentMode = mode;
    }

    public static MatchData[] GetMatches()
    {
        // Career matches outside the FTUE stage always come from the Stage.Career array.
        if (CurrentMatchType == MatchData.Type.Career && currentStage != Stage.FTUE)
        {
            return GetMatches(Stage.Career);
        }
        else
        {
            return GetMatches(currentStage);

        }
    }

    public static MatchData[] GetMatches(Stage stage)
    {
        if(StageManager.GetMatches((int)stage) != null)
            return StageManager.GetMatches((int)stage);

        else
            return null;
    }

    /// <summary>
    /// Sums match counts for stages 0 through stage inclusive, so counts of 20 and 25 give 45 for
    /// stage 1. Stage 100 gives 0, and a missing stage in that range makes the dictionary indexer
    /// throw.
    /// </summary>
    public static int GetMatchesTillStage(int stage)
    {
        if(stage != 100)
        {
            List<MatchData> allMatches = new List<MatchData>();
            for (int curStage = 0; curStage <= stage; curStage++)
            {
                allMatches.AddRange(Instance.mMatches[curStage]);
            }
            return allMatches.Count;
        }
        else
        {
            return 0;
        }

        
    }

    /// <summary>
    /// Stage 100 stands for all stages joined together; any other index that was never loaded
    /// returns null.
    /// </summary>
    public static MatchData[] GetMatches(int stage ) 
	{
        if(stage == 100)
        {
            if (Instance.mAllMatches == null)
            {
                List<MatchData> allMatches = new List<MatchData>();
                for (int curStage = 0; curStage < Instance._NumStages; curStage++)
                {
                    allMatches.AddRange(Instance.mMatches[curStage]);
                }
                Instance.mAllMatches = allMatches.ToArray();
            }

            return Instance.mAllMatches;
        }
        else
        {
            if (Instance.mMatches.ContainsKey(stage))
            {
                return Instance.mMatches[stage];

            }
            else
            {
                return null;
            }
        }
        
    }

    /// <summary>
    /// Career indexes the loaded matches with currentMatch; the multiplayer, free-kick and FTUE
    /// types return the custom data; every other type returns the blitz data.
    /// </summary>
    public static MatchData GetMatch()
    {
        if (CurrentMatchType == MatchData.Type.Career)
        {
            return GetMatch(Instance._currentMatch);
        }
        else if (CurrentMatchType == MatchData.Type.RealTimeMultiplayer || CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || CurrentMatchType == MatchData.Type.FREEKICK || CurrentMatchType == MatchData.Type.FTUE)
        {
            return GetCustomMatchData();
        }
        return GetBlitzMatchData();
    }

    /// <summary>
    /// The index is used only for Career; the other types ignore it.
    /// </summary>
    public static MatchData GetMatch(int match) 
    {
        if (CurrentMatchType == MatchData.Type.Career)
        {
            return GetMatches()[match];
        }
        else if (CurrentMatchType == MatchData.Type.RealTimeMultiplayer || CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || CurrentMatchType == MatchData.Type.FREEKICK || CurrentMatchType == MatchData.Type.FTUE)
        {
            return GetCustomMatchData();
        }
        return GetBlitzMatchData();
    }

    /// <summary>
    /// The stage argument is not used: Career always indexes the Stage.Career array.
    /// </summary>
    public static MatchData GetMatch(Stage stage, int match) 
	{
        if (CurrentMatchType == MatchData.Type.Career)
        {
		    return GetMatches( Stage.Career)[match];            
        }

        else if (CurrentMatchType == MatchData.Type.RealTimeMultiplayer || CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || CurrentMatchType == MatchData.Type.FREEKICK || CurrentMatchType == MatchData.Type.FTUE)
        {
            return GetCustomMatchData();
        }
        return GetBlitzMatchData();
	}

    private MatchData blitzMatchData;

    /// <summary>
    /// Blitz data is what every GetMatch overload returns for types that are neither Career nor one
    /// of the custom types.
    /// </summary>
    public static void SetBlitzMatchData(MatchData md)
    {
        Instance.blitzMatchData = md;
    }

    public static void ClearBlitzMatchData()
    {
        Instance.blitzMatchData = null;
    }

    public static MatchData GetBlitzMatchData()
    {
        return Instance.blitzMatchData;
    }

    /// <summary>
    /// For Career this calls GetMatch(), which branches on CurrentMatchType rather than on the type
    /// passed in.
    /// </summary>
    public static MatchData GetMatch(MatchData.Type type)
    {
        if (type == MatchData.Type.Career)
        {
            return GetMatch();
        }
        else if (type == MatchData.Type.RealTimeMultiplayer || type == MatchData.Type.TurnBasedMultiplayer || type == MatchData.Type.FREEKICK || type == MatchData.Type.FTUE)
        {
            return GetCustomMatchData();
        }
        return Instance.blitzMatchData;

    }

    /// <summary>
    /// Match data returned for RealTimeMultiplayer, TurnBasedMultiplayer, FREEKICK and FTUE.
    /// </summary>
    MatchData mCustomMatchData;

    public static MatchData GetCustomMatchData()
    {
        return Instance.mCustomMatchData;
    }

    public static void SetCustomMatchData(MatchData md)
    {
        Instance.mCustomMatchData = md;
    }

    public static void ClearCustomMatchData()
    {
        Instance.mCustomMatchData = null;
    }

    /// <summary>
    /// Career picks the scenario at index currentScenario within round mCurrentRound, and logs
    /// before returning null if either is out of range. Career with no match or no quest rounds
    /// returns null without logging. Blitz and Challenge check only the upper bound; the custom
    /// types also reject negative indexes.
    /// </summary>
    public ScenarioData GetScenarioData()
    {
        if (CurrentMatchType == MatchData.Type.Career)
        {
            MatchData match = GetMatch();
            if (match != null && match._QuestData != null && match._QuestData._RoundData != null)
            {
                List<RoundData> rounds = match._QuestData._RoundData;
                if (rounds.Count > mCurrentRound && rounds[mCurrentRound].pScenariosData.Count > matchStateData.currentScenario)
                {
                    return rounds[mCurrentRound].pScenariosData[matchStateData.currentScenario];
                }
                else
                {
                    CGDebug.LogException("TotalRounds :" + rounds.Count + " : Round# :" + mCurrentRound + " : CurrentScenario#: " + matchStateData.currentScenario, CGDebug.Priority.High);
                    return null;
                }
            }
        }
        else if (CurrentMatchType == MatchData.Type.Blitz || CurrentMatchType == MatchData.Type.Challenge)
        {
            if (GetBlitzMatchData() != null && GetBlitzMatchData().scenarios.Count > matchStateData.currentScenario)
            {
                return GetBlitzMatchData().scenarios[matchStateData.currentScenario];
            }
        }
        else if (CurrentMatchType == MatchData.Type.RealTimeMultiplayer || CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || CurrentMatchType == MatchData.Type.FREEKICK || CurrentMatchType == MatchData.Type.FTUE)
        {
            if (GetCustomMatchData() != null && GetCustomMatchData().scenarios.Count > matchStateData.currentScenario && matchStateData.currentScenario >= 0)
            {
                return GetCustomMatchData().scenarios[matchStateData.currentScenario];
            }
        }

        return null;
    }

    /// <summary>
    /// Each match is worth three balls, so 40 loaded matches give a total of 120.
    /// </summary>
    public void GetCarreerProgress(out int numTotalBalls, out int numEarnedBalls)
    {
        numEarnedBalls = GetBallsEarned();
        numTotalBalls = pTotalMatches * 3;

    }

    /// <summary>
    /// Skips null entries and null ball arrays, and counts every true value whatever the array's
    /// length.
    /// </summary>
    public int GetBallsEarned()
    {
        int ballsEarned = 0;
        MatchInfo[] matches = PlayerIOManager.Database.GetStageData();
        foreach (MatchInfo mInfo in matches)
        {
            if (mInfo != null && mInfo.matchBalls != null)
            {
                foreach (bool ball in mInfo.matchBalls)
                {
                    ballsEarned += ball ? 1 : 0;
                }
            }
        }

        return ballsEarned;
    }

	/// <summary>
	/// The snapshot is a fresh array filled element by element, so it shares no storage with the
	/// array GetMatchBalls returns. The source must hold at most three balls; a null source leaves all three false.
	/// </summary>
	public static void UpdateOldMatchBalls() 
	{
		bool[] oldBalls = new bool[3];
		Instance.oldMatchBalls = new bool[3];
		// Only currentMatch is used as the index; GetMatchBalls ignores the stage.
		oldBalls = Instance.GetMatchBalls(currentStage, currentMatch);
		for (int b = 0; oldBalls != null && b < oldBalls.Length; b++) 
		{
			Instance.oldMatchBalls[b] = oldBalls[b];
		}
	}

    /// <summary>
    /// The stage argument is not used. Any exception while indexing, such as an id out of range,
    /// yields a new all-false array of three. An entry that exists but has no ball array returns
    /// null.
    /// </summary>
    public bool[] GetMatchBalls(Stage stage, int matchId)
    {
        MatchInfo[] mInfos = PlayerIOManager.Database.GetStageData();

        int l = matchId;
        try
        {
            return mInfos[l].matchBalls;
        }
        catch
        {
            return new bool[3];
        }
    }

    /// <summary>
    /// Any exception while indexing, such as an id out of range, returns 0.
    /// </summary>
    public uint GetMatchHighScore(int matchId)
    {
        MatchInfo[] mInfos = PlayerIOManager.Database.GetStageData();

        try
        {
            return mInfos[matchId].highScore;
        }
        catch
        {
            return 0;
        }
    }

    public int GetMatchBallHighScoreTarget()
    {
        MatchData match = GetMatch();

		// The stage passed is currentMatch/20 using integer division, so match 45 gives (Stage)2.
		int target = match.GetMaxScore((Stage)(currentMatch/20), currentMatch, false);

        return target;
    }

	public float GetMatchBallHighScorePercent()
	{
		// Integer division runs first: matches 0 to 19 give 0.6, and match 45 gives 0.6 + 2 *
		// 0.065 = 0.73.
		float percent = 0.6f + (currentMatch/20) * 0.065f;
		return percent;
	}

    // Saved gates
    public void LoadSavedGates()
    {
        // The list is cleared first and replaced only when a non-empty saved array is found, so it
        // stays empty otherwise. It relies on LoadStage having created the list.
        UnlockedStageGates.Clear();
        if (UserData.HasKey("Gates"))
        {
            string gatesArray = UserData.GetString("Gates");

            if(string.IsNullOrEmpty(gatesArray) == false)
            {
                List<string> temp = new List<string>(gatesArray.FromJson<string[]>());
                if (temp != null && temp.Count > 0)
                {
                    UnlockedStageGates = temp;
                }
            }
        }
    }

    public void SaveGates()
    {
    }

    /// <summary>
    /// A stage counts as passed once the database holds at least as many entries as stages 0
    /// through this stage contain; with counts of 20 and 25, stage 1 passes at 45 entries.
    /// </summary>
    public bool IsStagePassed(Stage stage)
    {
        bool isPassed = false;
        MatchInfo[] mInfos = PlayerIOManager.Database.GetStageData();

        if (mInfos.Length >= GetMatchesTillStage( (int)stage ) )
		{
			isPassed = true;
		}
        return isPassed;
    }

    public int GetNumberOfMatchesInStage(int stage)
    {
        if(mMatches.ContainsKey(stage))
        {
            return mMatches[ stage ].Length;
        }
        else
        {
            return 0;
        }
    }

    public void OnUserLoggedIn()
    {
        LoadSavedGates();
    }

    /// <summary>
    /// The type argument is not used.
    /// </summary>
    public Stage GetStageByIndex(int index, MatchData.Type inStage)
    {
        return GetStageByIndex(index);
    }


    /// <summary>
    /// Walks stages 0 to Count-1 and keeps a running start index. With counts of 20 and 25, index
    /// 30 falls between 20 and 44 and maps to stage 1. Indexes past the end, or no loaded data at
    /// all, give Street.
    /// </summary>
    public Stage GetStageByIndex(int index)
    {
        int indexStorage = 0;
        if (mMatches != null)
        {
            for (int curStage = 0; curStage < mMatches.Count; curStage++)
            {
                if (index >= indexStorage && index < (indexStorage + mMatches[curStage].Length))
                {
                    return (Stage)curStage;
                }
                else
                {
                    indexStorage += mMatches[curStage].Length;
                }
            }

            return Stage.Street;
        }
        else
        {
            return Stage.Street;
        }
    }

    /// <summary>
    /// Plain enum arithmetic with no bounds check, so the result may match no named Stage.
    /// </summary>
    public static Stage GetNextStage(Stage inStage)
    {
        return inStage + 1;
    }

    public static Stage GetPreviousStage(Stage inStage)
    {
        return inStage - 1;
    }

    static Comparison<MatchData> bcn;

    /// <summary>
    /// Returns a new empty CampaignLevel when the index is outside the current matches, and returns
    /// null when QuestManager finds no data for the index.
    /// </summary>
    public BRADADEX.WebService.CampaignLevel GetLivesForAllRounds(int inMatchID)
    {
        BRADADEX.WebService.CampaignLevel campaignLevelData = new BRADADEX.WebService.CampaignLevel();

        MatchData[] matchdatas = GetMatches();

        if (matchdatas != null && matchdatas.Length > inMatchID)
        {
            // Increment inMatchID by 1...because as per websevice created data starts from 1, but in local it starts from 0;
            campaignLevelData = QuestManager.Instance.GetXMLQuestData(inMatchID + 1);

            if (campaignLevelData != null)
            {
                return campaignLevelData;
            }
        }

        return campaignLevelData;
    }


    /// <summary>
    /// The match id is not used; the value comes from QuestManager's current round, and is 0 when
    /// QuestManager or its round data is missing.
    /// </summary>
    public int GetLivesForCurrentRound(int inMatchID)
    {
        RoundData curRoundData = null;

        if (QuestManager.Instance != null)
        {
            curRoundData = QuestManager.Instance.GetRoundData();
        }

        if (curRoundData != null)
        {
            return curRoundData._EnergyData;
        }

        return 0;
    }

    /// <summary>
    /// The int Random.Range overload excludes its upper bound, so any index from 0 to Count-1 can
    /// be chosen; a null or empty list returns null.
    /// </summary>
    public ScenarioData GetClimaxShot()
    {
        if (_ClimaxScenarioData != null && _ClimaxScenarioData.Count > 0)
        {
            int random = UnityEngine.Random.Range(0, _ClimaxScenarioData.Count);

            return _ClimaxScenarioData[random];
        }

        return null;
    }

}
