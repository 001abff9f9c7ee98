/*
 * Shows last week's winners popup. The static loader fetches the panel bundle behind a loading
 * cursor, instantiates it under the state panels and requests the league winners from the web
 * service. The OK button hides the panel, and tween-out completion destroys it.
 */
using System;
using SelneRa;
using UnityEngine;

public class LastWeeksWinnerPanel : GuiPanel
{
    public GameObject _TemplateWidget;
    public GameObject _PlayerTemplateWidget;
    public GameObject _OkButton;
    public UIGrid _Grid;
    public UiLastWeeksWinnerMenu _WinnersMenu;

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(_OkButton).onClick += OnCloseButtonClick;

        OnTweenOutComplete += OnOutTweenDone;
    }

    void OnOutTweenDone()
    {
        // Unsubscribes before destroying so the handler does not stay attached to this panel.
        OnTweenOutComplete -= OnOutTweenDone;
        Destroy(gameObject);
    }

    public void OnCloseButtonClick(GameObject go)
    {
        Hide();
    }

    public static void LoadLeaderBoardPopUp()
    {
        UiLoadingCursor.Show(true);
        ResourceManager.Load("lastweekwinners.unity3d/Panel - TournamentLastWinners", (OnLeaderBoardLoaded));
    }

    static void OnLeaderBoardLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            //Set up Leader Board
            LastWeeksWinnerPanel lastWinners = Utilities.Instantiate<LastWeeksWinnerPanel>(inObject, "LastWeekWinners", Singleton<GuiManager>.Instance._StatePanels);
            lastWinners.Show();

            lastWinners.ShowLeaderboard();
            UiLoadingCursor.Show(false);
        }
        else if (inEvent == ResourceEvent.ERROR)
        {
            UiLoadingCursor.Show(false);
        }
    }
    
    public void ShowLeaderboard()
    {
        // The cursor is shown again here because ShowLeaderboard is also called directly by other
        // panels, not only after the static loader.
        UiLoadingCursor.Show(true);

        // Get the leader board details
        SelneRa.WSLeague.GetLastWeekWinners( OnLeaderboardLoaded, "heroes_special_mission_lb_overall", 1 );
    }

    void OnLeaderboardLoaded(WebServiceEvent inEvent, string inData, object inUserData)
    {
        if (inEvent == WebServiceEvent.COMPLETE)
        {
			// Strips the quotes around embedded JSON objects, so a value sent as a quoted "{...}"
			// becomes a bare {...} object.
			inData = inData.Replace( "\"{", "{");
			inData = inData.Replace( "}\"", "}");

            UiLoadingCursor.Show(false);
        }
        else if (inEvent == WebServiceEvent.ERROR)
        {

            UiLoadingCursor.Show(false);
        }
    }
}
