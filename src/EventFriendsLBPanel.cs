/*
 * Lists the top entries of a per-match event leaderboard. Show(parent) attaches the panel under a
 * parent, turns on its loading cursor and requests the leaderboard once per instance. The response
 * is parsed from JSON into LBEntry rows, which are cloned from a template into the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using SelneRa;

public class EventFriendsLBPanel : GuiPanel 
{
    public CGWidget _Templete;
    public GameObject _LoadingCursor;
    public UIGrid _Grid;
    public int _ItemCount = 5;

    bool mCreated = false;

    protected override void Awake ()
    {
        base.Awake();
        // Awake shows the panel at once, before any parent is given.
        Show();
    }

    public void Show(Transform parent)
    {
        Show();
        transform.parent = parent;
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        _LoadingCursor.SetActive(true);
        if (!mCreated)
        {
            // The leaderboard id is the fixed prefix followed by StageManager.currentMatch, so
            // match 3 reads "heroes_special_mission_lb_3".
            SelneRa.WSLeague.GetGlobalLeaderboardLeaders(OnLeaderboardLoaded,
                "heroes_special_mission_lb_" + StageManager.currentMatch,1,null);
        }
        mCreated = true;
    }

    void OnLeaderboardLoaded(WebServiceEvent inEvent, string inData, object inUserData)
    {
        if (inEvent == WebServiceEvent.COMPLETE)
        {
            PopulateItems(inData.FromJson<List<LBEntry>>());
            // This hides the global loading cursor; the panel's own cursor is hidden in
            // PopulateItems.
            UiLoadingCursor.Show(false);
        }
        else if (inEvent == WebServiceEvent.ERROR)
        {
            _LoadingCursor.SetActive(false);
            Debug.LogError("Error in loading Events Level LB");
        }
    }

    public void PopulateItems(List<LBEntry> leaderboard)
    {
        _LoadingCursor.SetActive(false);
        if(leaderboard != null && leaderboard.Count>0)
        {
            // At most _ItemCount rows are made, so 8 entries with the default of 5 give 5 rows.
            // Each row reads "rank. name  score" and uses member when member_data is missing.
            int count = leaderboard.Count >= _ItemCount ? _ItemCount : leaderboard.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject go = GameObject.Instantiate(_Templete.gameObject);
                go.SetActive(true);
                NGUITools.AddChild(_Grid.gameObject, go.transform);
                go.transform.localScale = Vector3.one;
                go.GetComponent<CGWidget>().SetText(leaderboard[i].rank + ". " + (leaderboard[i].member_data != null ? leaderboard[i].member_data.name : leaderboard[i].member) + "  " + leaderboard[i].score, true);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        mCreated = false;
    }
}
