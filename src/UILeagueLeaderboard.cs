/*
 * Shows the local player's league table split into promotion, safe and relegation zones, with a
 * countdown to the league's end and the league shield, and switches to the global leaderboard on
 * request. Initialize requests the table, loads the shield atlas if needed, starts the timer and
 * sets the league label; OnSuccess builds rows once, guarded by hasPopulated. The timer counts
 * down in Update and re-syncs whenever the server time manager reports an update. A main menu
 * screen change destroys the rows so the next Initialize rebuilds them.
 */
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using BRADADEX.WebService;
using SelneRa.UI;
public class UILeagueLeaderBoard : GuiPanel {

    [SerializeField]
    UITable mMainTable;

    [SerializeField]
    UISprite leagueShield;

    [SerializeField]
    UIAllLeaguesPopup allLeaguesPopup;

    [SerializeField]
    UILabel currentLeague;

    [SerializeField]
    UILabel timerText;

    [SerializeField]
    GameObject mPfPlayerInfo;

    [SerializeField]
    GameObject mPfLocalPlayerInfo;

    [SerializeField]
    GameObject mPfPromotionZone;

    [SerializeField]
    GameObject mPfRelegationZone;

    [SerializeField]
    UIGlobalLeaderboard mGlobalLeaderboard;

    [SerializeField]
    GameObject mLeagueLeaderboard;

    [SerializeField]
    UIPlayerInfo mHighlightedPlayerInfo;

    public UnityEngine.GameObject _PfAllLeagues;

    public UIAtlas leagueAtlas;

    List<UIPlayerInfo> allEntries = new List<UIPlayerInfo>();

    public List<LeagueLeaderboardEntry> _LeaderBoardData;

    int maxLeaguePlayers;

    long endEpochTime;
    long timeRemaining;
    bool hasPopulated = false;
    /// <summary>
    /// Seconds of frame time left before the next one-second tick of timeRemaining.
    /// </summary>
    float deltaTime = 1;

    const string LEAGUE_ATLAS_KEY = "leagueatlas/leagueatlas_pref";

    void Start()
    {
        // The panel stays hidden until the "Congrats" tutorial step is complete; Initialize
        // re-enables it.
        if(!Singleton<TutorialManager>.Instance.IsTutorialComplete("Congrats"))
        {
            gameObject.SetActive(false);
        }
    }

    public void Initialize() {

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        if (mGlobalLeaderboard.gameObject.activeSelf)
        {
            mGlobalLeaderboard.gameObject.SetActive(false);
        }
        mLeagueLeaderboard.SetActive(true);

        // This subscribes on every call, including each OnClickLeagueLeaderBoard.
        GuiSingleton<UiMainMenu>.Instance.OnScreenChanged += HandleScreenChange;

        PVPLeague pvpLeague = new PVPLeague();
        string leagueLeaderBoard = UserData.pPlayer.leagueLeaderboard;

        if (GSConfiguration.mCatalog.common.ContainsKey("max_league_players"))
        {
            maxLeaguePlayers = int.Parse(GSConfiguration.mCatalog.common["max_league_players"].attribute);
            // Only the league request fills the table through OnSuccess; the global response is
            // not used here.
            pvpLeague.GetPVPLeaderboard(maxLeaguePlayers, leagueLeaderBoard, OnSuccess, OnFailure);

            GSGlobalLeaderboard.GetGlobalLeaderboard(20, inEntries => { }, OnFailure);
        }

        // The atlas is loaded once and kept in leagueAtlas; OnAtlasLoaded sets the shield sprite.
        if(leagueAtlas == null)
            ResourceManager.Load(LEAGUE_ATLAS_KEY, OnAtlasLoaded);

        InitTimer();

        // OnLocalize removes itself, so it updates the label once per Initialize.
        Localization.onLocalize += OnLocalize;

        string playerLeague = GetPlayerLeaderboard();
        if (playerLeague != null)
            currentLeague.text = Localization.Get(playerLeague.ToLower()).ToUpper();
    }

    public void OnAllLeagueShowCalled()
    {
        if (allLeaguesPopup != null)
        {
            allLeaguesPopup.Show(true);
        }
    }

    public override void Update()
    {
        if (timeRemaining > 0)
        {
            // Accumulates frame time and ticks once per second; a 0.4 s frame with 0.3 s left
            // ticks and restarts at 1, dropping the 0.1 s excess.
            deltaTime -= Time.deltaTime;
            if (deltaTime <= 0)
            {
                deltaTime = 1;
                timeRemaining--;
                timerText.text = Localization.Get("ends_in") + " " + TimeUtilities.GetLargeTimerString(timeRemaining);
            }
        }
    }

    public void OnClickGlobalLeaderBoard()
    {
        mLeagueLeaderboard.SetActive(false);
        mGlobalLeaderboard.gameObject.SetActive(true);
        mGlobalLeaderboard.Initialize();
    }

    public void OnClickLeagueLeaderBoard()
    {
        mLeagueLeaderboard.SetActive(true);
        mGlobalLeaderboard.gameObject.SetActive(false);
        // Re-runs the full Initialize, which sends new requests; the rows are rebuilt only after
        // DeInit has cleared hasPopulated.
        Initialize();
    }

    void OnLocalize()
    {
        Localization.onLocalize -= OnLocalize;

        string playerLeague = GetPlayerLeaderboard();
        if (playerLeague != null)
            currentLeague.text = Localization.Get(playerLeague.ToLower()).ToUpper();
    }

    void OnSuccess(List<LeagueLeaderboardEntry> inLeaderBoardList)
    {
        _LeaderBoardData = inLeaderBoardList;
        InstantiateRequiredPlayersInfo();

    }

    void OnFailure()
    {
    }

    string GetPlayerLeaderboard()
    {
        
        // Returns the text after the last dot, so "a.b.c" gives "c"; returns null when the
        // leaderboard id is empty.
        if (!string.IsNullOrEmpty(UserData.pPlayer.leagueLeaderboard))
        {
            string[] str = UserData.pPlayer.leagueLeaderboard.Split('.');
            return str[str.Length - 1];
        }
        return null;
    }

    void InstantiateRequiredPlayersInfo()
    {

        if (hasPopulated)
            return;

        //Get Player's current league's promotion and Demotion count
        string pLeague = UserData.GetPlayerLeaderboard();
        // Zone sizes are looked up in the catalog by the league name from
        // UserData.GetPlayerLeaderboard.
        int pPromotionCount = GSConfiguration.mCatalog.leagues[pLeague].promotionCount;
        int pDemotionCount = GSConfiguration.mCatalog.leagues[pLeague].demotionCount;
        int pPromotionThreshold = GSConfiguration.mCatalog.leagues[pLeague].promotionalThresholdScore;
        
        // Ranks above lastIndex are relegated. With 50 players, promotion count 10, demotion count
        // 5 and threshold 100, lastIndex is 45: rank 8 with 120 points is promoted, rank 8 with 90
        // points falls in the safe zone, and rank 46 is relegated.
        int lastIndex = maxLeaguePlayers - pDemotionCount;
        // leagues[0], the first enum value, is the league that shows no relegation header.
        UIAllLeaguesPopup.Leagues[] leagues = (UIAllLeaguesPopup.Leagues[])System.Enum.GetValues(typeof(UIAllLeaguesPopup.Leagues));

        List<LeagueLeaderboardEntry> promotionZone = _LeaderBoardData.FindAll((LeagueLeaderboardEntry e) => e.rank <= pPromotionCount && e.score >= pPromotionThreshold);

        List<LeagueLeaderboardEntry> safeZone = _LeaderBoardData.FindAll(e => e.rank <= lastIndex && (e.rank > pPromotionCount || e.score < pPromotionThreshold));

        List<LeagueLeaderboardEntry> relegationZone = _LeaderBoardData.FindAll(e => e.rank > lastIndex);


        // Children are added in this order: promotion rows, promotion header, safe rows,
        // relegation header, relegation rows; within a zone they keep list order.
        for (int i = 0; i < promotionZone.Count; i++)
        {
            // Rank minus one indexes _LeaderBoardData, so ranks must match list positions plus
            // one.
            PopulateEntries(((int)promotionZone[i].rank - 1));
        }

        if (promotionZone.Count > 0)
        {
            Utilities.AddChild(mMainTable.transform, mPfPromotionZone);
        }


        for (int i = 0; i < safeZone.Count; i++)
        {
            PopulateEntries(((int)safeZone[i].rank  - 1) );
        }
        
        // Relegation rows appear only when the league has more players than demotion slots.
        if (maxLeaguePlayers > pDemotionCount)
        {
            if (relegationZone.Count > 0 && !pLeague.Equals(leagues[0].ToString()))
            {
                Utilities.AddChild(mMainTable.transform,mPfRelegationZone);
            }
            
            for (int i = 0; i < relegationZone.Count; i++)
            {
                PopulateEntries(((int)relegationZone[i].rank - 1) );
            }
        }
        // The flags are loaded after every row exists so OnFlagLoaded can set each row's flag.
        ResourceManager.Load("countryflags", OnFlagLoaded);

        hasPopulated = true;

        mMainTable.repositionNow = true;


    }
    void PopulateEntries(int index)
    {
        UIPlayerInfo info;

        if(_LeaderBoardData[index].playerId == UserData.pPlayer.playerId)
        {
            info = Utilities.Instantiate<UIPlayerInfo>(mPfLocalPlayerInfo, index.ToString(), mMainTable.transform);


            // The highlighted panel mirrors the local player's entry as well as the row itself.
            if (mHighlightedPlayerInfo != null)
            {
                mHighlightedPlayerInfo.SetPlayerData(_LeaderBoardData[index],false);
            }
        }
        else
        {
            info = Utilities.Instantiate<UIPlayerInfo>(mPfPlayerInfo, index.ToString(), mMainTable.transform);
        }


        allEntries.Add(info);

        info.SetPlayerData(_LeaderBoardData[index],false);

    }

    void OnAtlasLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            // Instantiates the loaded atlas under this panel; the shield sprite name is the last
            // segment of the leaderboard id.
            leagueAtlas = Utilities.Instantiate<UIAtlas>(inObject,"leagueAtlas",transform);
            if(leagueAtlas != null)
            {
                leagueShield.atlas = leagueAtlas;
                leagueShield.spriteName = GetPlayerLeaderboard();
            }
            
        }
    }

    void OnFlagLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            for (int i = 0; i < allEntries.Count; i++)
            {
                allEntries[i].pFlagTexture = UserData.GetCountryFlag(allEntries[i].countryCode);
            }
        }

    }

    void InitTimer()
    {
        // A missing end time becomes 0, which makes the difference negative; it is clamped to 0
        // below, stopping the countdown in Update.
        endEpochTime = UserData.pPlayer.currentLeagueEndTime.GetValueOrDefault();
        timeRemaining = endEpochTime - TimeUtilities.GetEpochTime(ServerTime.pCurrentTime);

        if (timeRemaining < 0)
            timeRemaining = 0;

        timerText.text = Localization.Get("ends_in") + " " + TimeUtilities.GetLargeTimerString(timeRemaining);

        // Removing before adding keeps a single subscription however often InitTimer runs.
        ServerTimeManager.pInstance.OnServerUpdateElapsedTime -= HandleServerUpdateElapsedTime;
        ServerTimeManager.pInstance.OnServerUpdateElapsedTime += HandleServerUpdateElapsedTime;
    }

    void HandleServerUpdateElapsedTime()
    {
        // Unsubscribes and lets InitTimer resubscribe after recomputing timeRemaining from the new
        // server time.
        ServerTimeManager.pInstance.OnServerUpdateElapsedTime -= HandleServerUpdateElapsedTime;
        InitTimer();
    }

    void HandleScreenChange(UiMainMenu.MainScreenType type)
    {
        DeInit();
        GuiSingleton<UiMainMenu>.Instance.OnScreenChanged -= HandleScreenChange;
    }

    void DeInit()
    {
        // Clearing the flag lets the next OnSuccess rebuild the rows.
        hasPopulated = false;

        ServerTimeManager.pInstance.OnServerUpdateElapsedTime -= HandleServerUpdateElapsedTime;

        //Destroy previous
        for (int i = 0; i < mMainTable.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount does not shrink during
            // the loop.
            Destroy(mMainTable.transform.GetChild(i).gameObject);
        }

        allEntries.Clear();

        ResourceManager.Unload("countryflags" + "/" + UserData.pPlayer.countryCode);

    }
}
