/*
 * Loads the friends' all-time leaderboard when the panel wakes and hands it to the menu sorted by
 * rank. The no-friends marker shows when the friend list is empty, and the loading cursor stays up
 * until the request completes or fails.
 */
using SelneRa;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// This view manages league related popup view.
/// </summary>
public class UiFriendsLeague : GuiPanel
{
    #region Public Inspector Variables

    public UiFriendsLeagueMenu _Menu;

    public GameObject _NoFriends;

    #endregion

    #region Monobehaviour Methods

	protected override void Awake()
    {
        base.Awake();
        _NoFriends.SetActive(FriendManager.pInstance.pFriends.Count == 0);
        UiLoadingCursor.Show(true);
        WSLeague.GetFriendsGlobalLeaderboard(OnGetGlobalLeaderboardLeaders, WSLeague.pAllTimeLeaderboard, 1);
	}
    #endregion

    #region Private Methods

    private void OnGetGlobalLeaderboardLeaders(WebServiceEvent inEvent, string inData, object inUserData)
    {
        if (inEvent == WebServiceEvent.COMPLETE)
        {
            List<LBEntry> outEntrys = inData.FromJson<List<LBEntry>>();

            // Sorts by rank in ascending order, so the menu receives the lowest rank first.
            outEntrys.Sort((LBEntry a,LBEntry b)=> { 
               return a.rank.CompareTo(b.rank);
            });

            _Menu.PopulateItems(outEntrys, true);
           
            UiLoadingCursor.Show(false);
            
        }
        else if (inEvent == WebServiceEvent.ERROR)
        {
            UiLoadingCursor.Show(false);
        }
    }
    #endregion


}
