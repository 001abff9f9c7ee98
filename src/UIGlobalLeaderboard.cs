/*
 * Requests the global leaderboard with a size read from the config catalog, creates one row per
 * entry under the table, and shows the local player's details from their entry or, when absent,
 * from a separate rank request. Country flags are loaded after the rows so the callback can fill
 * every row. A main menu screen change destroys the rows and resets the flags so a later
 * Initialize can rebuild them.
 */
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using BRADADEX.WebService;
using SelneRa.UI;

public class UIGlobalLeaderboard : MonoBehaviour {

    [SerializeField]
    UITable mMainTable;

    [SerializeField]
    GameObject mPfPlayerInfo;

    [SerializeField]
    GameObject mPfLocalPlayerInfo;

    [SerializeField]
    UIPlayerInfo mLocalPlayerDetails;

    public List<LeagueLeaderboardEntry> _LeaderBoardData;

    int maxGloabalPlayers;

    /// <summary>
    /// Guards against building rows twice; only DeInit resets it.
    /// </summary>
    bool hasPopulated = false;

    List<UIPlayerInfo> allEntries = new List<UIPlayerInfo>();

    bool isPlayerInLeaderboard = false;

    public void Initialize()
    {
        GuiSingleton<UiMainMenu>.Instance.OnScreenChanged += HandleScreenChange;
        // Without this config key no request is sent and the table stays empty; int.Parse throws
        // on a non-numeric value.
        if (GSConfiguration.mCatalog.common.ContainsKey("max_global_leaderboard_players"))
        {
            maxGloabalPlayers = int.Parse(GSConfiguration.mCatalog.common["max_global_leaderboard_players"].attribute);
            GSGlobalLeaderboard.GetGlobalLeaderboard(maxGloabalPlayers, OnSuccess, OnFailure);
        }

    }

    void OnSuccess(List<LeagueLeaderboardEntry> inLeaderBoardList)
    {
        _LeaderBoardData = inLeaderBoardList;
        InstantiateRequiredPlayersInfo();
    }

    void OnFailure()
    {
        
    }

    void InstantiateRequiredPlayersInfo()
    {

        if (hasPopulated)
            return;

        for (int i = 0; i < _LeaderBoardData.Count; i++)
        {
            // Uses rank minus one as the list index, so ranks must run 1..Count in step with the
            // list; rank 3 reads element 2.
            PopulateEntries(((int)_LeaderBoardData[i].rank-1));
        }

        ResourceManager.Load("countryflags", OnFlagLoaded);

        hasPopulated = true;

        // isPlayerInLeaderboard is set by PopulateEntries when a row matches the local player id.
        if (!isPlayerInLeaderboard)
            SetPlayerInfo();

        mMainTable.repositionNow = true;

    }

    void SetPlayerInfo()
    {
        GSGlobalLeaderboard.GetPlayerRankAndMedals(UserData.pPlayer.playerId,OnPlayerRankReceived);
    }


    void OnPlayerRankReceived(int rank, int medals)
    {
        mLocalPlayerDetails.playerRank = rank;
        mLocalPlayerDetails.playerMedals = medals;
        // Passing null takes UIPlayerInfo's local-player path, which reads the rank and medals set
        // just above.
        mLocalPlayerDetails.SetPlayerData(null, true);
    }



    void PopulateEntries(int index)
    {

        UIPlayerInfo info;

        //Check if local player
        if (_LeaderBoardData[index].playerId == UserData.pPlayer.playerId)
        {

            info =  Utilities.Instantiate<UIPlayerInfo>(mPfLocalPlayerInfo, index.ToString(), mMainTable.transform);

            mLocalPlayerDetails.SetPlayerData(_LeaderBoardData[index], true);

            isPlayerInLeaderboard = true;
        }
        else
        {
            info = Utilities.Instantiate<UIPlayerInfo>(mPfPlayerInfo, index.ToString(), mMainTable.transform);
        }


        allEntries.Add(info);

        info.SetPlayerData(_LeaderBoardData[index], true);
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

    void HandleScreenChange(UiMainMenu.MainScreenType type)
    {
        DeInit();
        GuiSingleton<UiMainMenu>.Instance.OnScreenChanged -= HandleScreenChange;
    }

    void DeInit()
    {
        hasPopulated = false;
        isPlayerInLeaderboard = false;

        //Destroy previous
        for (int i = 0; i < mMainTable.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount stays stable while this
            // loop runs.
            Destroy(mMainTable.transform.GetChild(i).gameObject);
        }

        allEntries.Clear();

        // Unloads only the local player's flag path.
        ResourceManager.Unload("countryflags" + "/" + UserData.pPlayer.countryCode);

    }
}
