/*
 * Shows a two-tab friends panel and picks the tab it opens on. If the player is already known to
 * have buddies, the Friends list tab opens at once. Otherwise the buddy list is fetched, and the
 * tab is chosen when the result arrives. Opening and closing are reported to the
 * BuddyChallengePopup singleton, and that popup's challenge-accepted event closes this panel.
 */
using UnityEngine;
using BRADADEX.WebService;

namespace BRADADEX.PlayWithFriends.UI
{
/// <summary>
/// Manages the Friends UI. Displays two tabs as Add Friends and Friends list.
/// </summary>
public partial class UIFriends : GuiPanel
{
    [SerializeField]
    private UIFriendElements mUIAddFriends;
    [SerializeField]
    private UIFriendElements mUIFriendsList;

    
    public override void Show(bool animate =  true)
    {
        base.Show(animate);
        SetOpenStatusToChallengePopup(true);
        // When this check fails, the tab choice is deferred to the callback, and the loading
        // cursor covers the wait.
        if (UserData.pPlayer.pHasBuddies)
        {
            ToggleFriendsListTab();
        }
        else
        {
            UiLoadingCursor.Show(true);
            GSBuddySystem.GetBuddies((players)=>
            {
                UiLoadingCursor.Show(false);
                if (players != null)
                {
                    // Only Pending or Approved entries count, so a list holding only other
                    // statuses opens Add Friends, as does a null result.
                    if(players.Find(p=>p.buddyStatus=="Pending") != null || 
                       players.Find(p=>p.buddyStatus== "Approved") != null)
                    {
                        ToggleFriendsListTab();
                    }
                    else
                    {
                        ToggleAddFriendsTab();
                    }
                }
                else
                {
                    ToggleAddFriendsTab();
                }
            });
        }       
    }    

    public override void Hide(bool animate = true)
    {
        base.Hide(animate);
        SetOpenStatusToChallengePopup(false);
    }

    public void OnAddFriendsTabClick()
    {
        ToggleAddFriendsTab();
    }

    public void OnFriendsListTabClick()
    {
        ToggleFriendsListTab();
    }

    public void OnCloseClick()
    {
        Hide();
        // pCurrentState also takes null; only this close path sets it to null, while Hide called
        // from elsewhere leaves it as it was.
        mUIFriendsList.pCurrentState = null;
    }

    protected override void Awake()
    {
        base.Awake();
        // The handler is attached only if the popup singleton already exists when Awake runs.
        if (GuiSingleton<BuddyChallengePopup>.Instance!=null)
        {
            GuiSingleton<BuddyChallengePopup>.Instance.OnChallengeAccepted += HidePanel;
        }
    }

    private void HidePanel()
    {
        // Checking either flag makes this a no-op when the panel is already closed.
        if (isShown || gameObject.activeInHierarchy)
        {
            Hide();
        }
    }
	
    private void ToggleAddFriendsTab()
    {
        // The two tab toggles always leave the elements with opposite values, so exactly one tab
        // is active.
        mUIFriendsList.pCurrentState = false;
        mUIAddFriends.pCurrentState = true;
    }

    private void ToggleFriendsListTab()
    {
        mUIFriendsList.pCurrentState = true;
        mUIAddFriends.pCurrentState = false;
    }

    private void SetOpenStatusToChallengePopup(bool isOpen)
    {
        if (GuiSingleton<BuddyChallengePopup>.Instance) 
        {
            GuiSingleton<BuddyChallengePopup>.Instance.SetFriendsPanelOpen(isOpen);
        }
    }
}
}
