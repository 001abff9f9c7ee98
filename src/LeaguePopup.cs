/*
 * Fills a scroll view with one row per league name on first show and scrolls it so the local
 * player's league is visible. The rows are created and the grid repositioned before
 * HandleOnReposition measures the cell height and clip size.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// This view manages league popup view.
/// </summary>
public class LeaguePopup : GuiPanel
{
    #region Public Inspector Variables

    public GameObject _TemplateWidget;

    public UIGrid _Grid;

    public UIScrollView _ScrollView;

    #endregion

    #region Private Variables

    private bool mIsPopulated = false;

    private int mLocalPlayerIndex = 0;

    private int mLeagueCount;

    #endregion

    #region Public Variables

    public List<LeagueTemplate> _Leagues = new List<LeagueTemplate>();

    #endregion

    #region Public Methods

    public void ShowLeagueNames(string[] leagueNames)
    {
        Show(true);
        mLeagueCount = leagueNames.Length;
        // Rows are built only once; later calls only show the panel and update mLeagueCount.
        if (!mIsPopulated)
        {
            // create and configure every league label
            for (int i = leagueNames.Length - 1; i >= 0 ; i--)
            {
                LeagueTemplate template = Utilities.Instantiate<LeagueTemplate>(_TemplateWidget, leagueNames[i], _Grid.transform);
                _Leagues.Add(template);
                template.Init(i+1, i == leagueNames.Length - 1, leagueNames[i].ToUpper() == UserData.pInstance.Zone.ToUpper());
                template.gameObject.SetActive(true);
            }
            // Reverses the caller's array in place, so the search below counts positions from the
            // last name; with [A, B, C] and zone B the index is 1.
            System.Array.Reverse(leagueNames);

            //Show the players League onwards.
            for (int i = 0; i < leagueNames.Length; i++)
            {
                // This is an exact, case-sensitive match; with no match mLocalPlayerIndex stays 0.
                if (leagueNames[i] ==  UserData.pInstance.Zone)
                {
                    mLocalPlayerIndex = i;
                    break;
                }
            }

            _Grid.Reposition();
            HandleOnReposition();

            mIsPopulated = true;
        }
    }

    void HandleOnReposition()
    {
        // The number of rows that fit in the clip height, truncated; clip 500 and cell 100 give 5,
        // so with 12 leagues lastLeagueIndex is 7. Index 6 scrolls 4 rows to centre its row, and
        // index 9 scrolls 6 rows, the furthest offset used.
        int maxsize = (int)(_ScrollView.panel.finalClipRegion.w/ _Grid.cellHeight);
        int lastLeagueIndex = mLeagueCount - maxsize;
        if (mLocalPlayerIndex > maxsize)
        {
            Vector3 offset;
            if(mLocalPlayerIndex > lastLeagueIndex)
            {
               
                offset = (mLeagueCount-1- maxsize) * new Vector3(0.0f, _Grid.cellHeight, 0.0f);
            }
            else {
                //keep the player's league near the centre of the view
                offset =  (mLocalPlayerIndex - (maxsize / 2)) * new Vector3(0.0f, _Grid.cellHeight, 0.0f);
            }
            _ScrollView.MoveRelative(offset);
        }
    }
    #endregion
}
