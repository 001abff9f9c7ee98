/*
 * Loads and shows the event leaderboard popup. ShowLeaderboards is the static entry point: it
 * loads the prefab only while no instance exists, instantiates it under the UI state panels node
 * and shows it. OnClose destroys the popup and clears the static instance, so the popup can be
 * loaded again.
 */
using UnityEngine;
using GameSparks.Api.Responses;
using GameSparks.Core;
using SelneRa;

public class EventLeaderboard : CGUIMenu 
{
	public GameObject _PlayerTemplate;
	public GameObject _LoadingGear;

    static EventLeaderboard mInstance = null;
	private EventLeaderboardPanel mPanel;

	public static void ShowLeaderboards ()
	{
		if(mInstance == null)
		{
            UiLoadingCursor.Show(true);
            ResourceManager.Load("eventlb/Panel - EventLeaderboards", OnPreLevelUILoaded);
		}
	}

	static void OnPreLevelUILoaded (ResourceEvent inEvent, string inUrl, object inObj, object inData)
	{
		if(inEvent == ResourceEvent.COMPLETE)
		{
            UiLoadingCursor.Show(false);
            if (inObj != null)
            {
                GameObject go = (GameObject.Instantiate((GameObject)inObj) as GameObject);
                if(go != null)
                {
                    mInstance = go.GetComponent<EventLeaderboard>();
                    GameObject statePanelNode = GameObject.Find("[UI]/Anchor/StatePanels");
                    mInstance.transform.parent = statePanelNode.transform;
                    mInstance.transform.localPosition = Vector3.zero;
                    mInstance.transform.localScale = Vector3.one;
                    mInstance.Show();
                }
            }
		}
		else if(inEvent == ResourceEvent.ERROR)
		{
            // On a load error only the loading cursor is hidden, and mInstance stays null, so a
            // later call tries again.
            UiLoadingCursor.Show(false);
		}
	}

    public void Show(int inLbPlayerDisplayCount = 100)
	{
		if(mPanel == null)
		{
			// The EventLeaderboardPanel on the same object is looked up once and cached. The
			// loading gear is turned on before the panel is shown.
			mPanel = GetComponent<EventLeaderboardPanel>();
		}

		if(_LoadingGear != null)
		{
			_LoadingGear.SetActive(true);
		}

		if(mPanel != null)
		{
		    mPanel.Show();
		}

	}

	void OnFailure ()
	{
	}
	
	void OnSuceess (GSEnumerable<AroundMeLeaderboardResponse._LeaderboardData> data)
	{
	}


	public void OnLoadWeeklyLB ()
	{
		LastWeeksWinnerPanel.LoadLeaderBoardPopUp ();
	}

	public void OnClose()
	{
		ClearMenu ();
		_PlayerTemplate.SetActive (false);
		// Clearing the static instance lets ShowLeaderboards load a new popup.
		mInstance = null;
		Destroy (this.gameObject);
	}

	

    void OnDestroy()
    {

    }

}
