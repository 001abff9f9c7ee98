/*
 * Fills a grid with up to five leaderboard rows for the current campaign level, pads it with
 * add-friend placeholders, and runs a Facebook login from the panel. Enabling the panel calls
 * ShowLB when _ShowOnLoad is set. ShowLB clears the grid and requests entries, and OnSuccess or
 * OnFailure then builds the new rows. Hide removes the grid children before the base hide runs.
 * OnClickFacebook subscribes to the login event, and OnFBLogin unsubscribes when the result
 * arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using SelneRa;
using SelneRa.Facebook;
using BRADADEX.WebService;
using GameSparks.Core;
using GameSparks.Api.Responses;

public class FBFriendListPanel : GuiPanel
{
	public const int ItemCount = 5;

	public CGWidget _Template;
	public CGWidget _AddFriendTemplate;
	public UIButton _FBButton;
    public UnityEngine.GameObject _FBInviteGroup;
	public GameObject _LoadingCursor;
	public UIGrid _Grid;
	public UITable _ParentGrid;
	public bool _ShowOnLoad = true;

    private void OnEnable()
	{
		if (_ShowOnLoad)
		{
			ShowLB ();
		}
	}

	public event System.Action OnLBItemsLoaded;

	public void ShowLB ()
	{
		NGUITools.DestroyChildren (_Grid.transform);
		Show (true);

		// If the current match index is past the catalog's level list, the grid gets only
		// placeholders.
		if (GSConfiguration.mCatalog.campaignLevels.Count > StageManager.currentMatch) {
			GSConfiguration.mCatalog.campaignLevels [StageManager.currentMatch].GetGlobalLeaderboardEntries(ItemCount, FacebookManager.pIsLoggedIn, OnSuccess, OnFailure);
		} else {
			OnFailure();
		}
	}

	private void OnSuccess(GSEnumerable<LeaderboardDataResponse._LeaderboardData> data)
	{
		int item = 0;
		foreach (LeaderboardDataResponse._LeaderboardData eachDatum in data)
		{
			UiLeaderboardItem each = Utilities.Instantiate<UiLeaderboardItem> (_Template.gameObject, "LbItems", _Grid.transform);
			each.gameObject.SetActive (true);
			each.SetUpLBItems (eachDatum.UserName, eachDatum.GetNumberValue ("score"));
			item++;
		}
	
		// Pads the grid to ItemCount rows: for example, 3 returned entries add 2 placeholders, for
		// 5 rows in total.
		if (item < ItemCount) {
			for (int i = 0; i < ItemCount - item; i++) {
				CGWidget eachItem = Utilities.Instantiate<CGWidget> (_AddFriendTemplate.gameObject, "AddFriends", _Grid.transform);
				eachItem.gameObject.SetActive (true);
			}
		}
		// Lays out the rows after all of them are added.
		_Grid.DelayedReposition();
	}

	private void OnFailure()
	{
		for (int i = 0; i < ItemCount; i++) 
		{
			CGWidget eachItem = Utilities.Instantiate<CGWidget> (_AddFriendTemplate.gameObject, "AddFriends", _Grid.transform);
			eachItem.gameObject.SetActive (true);
		}
		
		_Grid.DelayedReposition();
	}

	public void HandleOnClickInvite()
	{
        UiAddFriends.ShowUi();
	}

	public override void Hide (bool animate = true)
	{
		// Empties the grid on hide, so the grid holds no rows while the panel is hidden.
		List<Transform> childrenList = _Grid.GetChildList ();

		foreach (Transform eachChild in childrenList) {
			RemoveChild (eachChild.gameObject, true);
		}
		base.Hide (animate);
	}


	public void OnClickFacebook ()
    {
        if (ConnectivityMonitor.pIsInternetAvailable)
        {
            if (_LoadingCursor != null)
            {
                _LoadingCursor.SetActive(true);
            }
            if (_FBButton != null)
            {
                _FBButton.transform.parent.gameObject.SetActive(false);
            }

            UiLoadingCursor.Show(true);
            // Subscribes before Login so the result reaches OnFBLogin, which unsubscribes again,
            // so each click handles one result.
            FacebookManager.Instance.OnLogin += OnFBLogin;

            FacebookManager.Instance.Login();

        }
        else
        {
            GuiManager.ShowNoInternetPopUp();
        }
	}

	void OnFBLogin (bool result)
	{
        // Unsubscribes first, so a later login result does not run this panel's handler again.
        FacebookManager.Instance.OnLogin -= OnFBLogin;
        UiLoadingCursor.Show(false);

        // On failure this restores the button group and hides the cursor, undoing what
        // OnClickFacebook changed.
        if (!result) 
		{
            if (_FBButton != null)
            {
                _FBButton.transform.parent.gameObject.SetActive(true);
            }
			if (_LoadingCursor != null) 
			{
				_LoadingCursor.SetActive (false);
			}
		}
        else
        {
            GuiManager.ShowConnectedToFBMessage();
        }
	}

	public void OnClickInviteFriend ()
	{
		FacebookManager.Instance.SendAppInviteToFriends();
	}
}
