/*
 * Lists every league from Legend down to Beginner, building rows from templates. The league the
 * player belongs to uses its own template and is then scrolled into view. That league is the last
 * dot-separated part of the player's leagueLeaderboard, matched against the enum names.
 */
using System;
using System.Collections;

using UnityEngine;


public class UIAllLeaguesPopup : GuiPanel
{
    public UILeagueLeaderBoard leagueLeaderBoard;

    [SerializeField]
    UIAllLeagueTemplate allLeagueTemplate = default;

    [SerializeField]
    UIAllLeagueTemplate allLeaguePlayerTemplate = default;

    [SerializeField]
    UITable mainTable = default;

    [SerializeField]
    UIScrollView scrollView = default;

    Transform playerTemplate;

    private UICenterOnChild centerWidget = default; 

    public enum Leagues
    {
        Beginner,
        Novice,
        Rookie,
        Intermediate,
        Advanced,
        Expert,
        Pro,
        AllStar,
        Champion,
        Legend
    }

    protected override void OnShown()
    {
        base.OnShown();
       
        // Must be cleared before building, because the rows read this shared flag to choose their
        // arrows.
        UIAllLeagueTemplate.isPlayerSet = false;

        PopulateLeagues();
        
    }

    private void PopulateLeagues()
    {
        bool playerLeaguePassed = false;
        Leagues[] allLeagues = (Leagues[])Enum.GetValues(typeof(Leagues));
		
        string[] tempPlayerLeaderBoard = null;
        if(!string.IsNullOrEmpty(UserData.pPlayer.leagueLeaderboard))
  	    	tempPlayerLeaderBoard = UserData.pPlayer.leagueLeaderboard.Split('.');

		// Removes rows from an earlier showing. Destroy takes effect at the end of the frame, so
		// the child count stays the same during the loop.
		for (int i = 0; i < mainTable.transform.childCount; i++)
        {
            Destroy(mainTable.transform.GetChild(i).gameObject);
        }

        UIAllLeagueTemplate tempCell;

        for (int i = allLeagues.Length - 1; i >= 0; i--)
        {
            if(tempPlayerLeaderBoard != null && allLeagues[i].ToString() == tempPlayerLeaderBoard[tempPlayerLeaderBoard.Length-1])
            {
                tempCell = Utilities.Instantiate<UIAllLeagueTemplate>(allLeaguePlayerTemplate.gameObject, allLeagues[i].ToString(), mainTable.transform);

                playerTemplate = tempCell.transform;
                playerLeaguePassed = true;
            }
            else
            {
                tempCell = Utilities.Instantiate<UIAllLeagueTemplate> (allLeagueTemplate.gameObject, allLeagues[i].ToString(), mainTable.transform);
                playerLeaguePassed = false;
            }

            tempCell.SetUpTemplate(allLeagues[i].ToString(), playerLeaguePassed, i);
        }

        if(playerTemplate != null)
            StartCoroutine(FocusWidget());

        mainTable.repositionNow = true;

    }

    /// <summary>
    /// Waits briefly so the table can reposition first. It then centers on the player's row through
    /// a UICenterOnChild component on that row and waits two frames. Finally it removes that
    /// component and keeps the scroll view within its bounds.
    /// </summary>
    private IEnumerator FocusWidget()
    {
        yield return new WaitForSeconds(0.1f);
        centerWidget = playerTemplate.GetComponent<UICenterOnChild>();
        centerWidget.CenterOn(playerTemplate);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Destroy(centerWidget);
        scrollView.RestrictWithinBounds(true);        
    }
}
