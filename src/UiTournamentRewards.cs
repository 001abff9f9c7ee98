/*
 * Shows the weekly tournament reward panel. SetReward parses a "Type|Amount" string into the
 * collect button text, the matching icon and a stored amount. The collect button credits or debits
 * that amount in the matching currency, saves, clears the stored leaderboard keys and hides. The
 * all-winners button opens last week's winners popup when online. Hiding ends in HandleOnClose,
 * which destroys the panel and unloads its bundle.
 */
using UnityEngine;
using System.Collections.Generic;
using SelneRa;
using System;

public class UiTournamentRewards : GuiPanel
{
    public CGWidget _CollectBtn;
    public UISprite _CashIcon;
    public UISprite _CoinsIcon;
    public UIGrid  _Grid;
    public UIButton _AllWinnersBtn;
    /// <summary>
    /// Signed amount parsed from the reward string; a negative value is taken from the player's
    /// balance on collect.
    /// </summary>
    protected int mServerReward;
    public List<UiLeaderboardItem> _LeaderboardItems = new List<UiLeaderboardItem>();
    /// <summary>
    /// Either "Coins" or "Cash" to pay out; any other value makes collect pay nothing.
    /// </summary>
    protected string mRewardType = string.Empty;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_AllWinnersBtn.gameObject).onClickBegin += delegate(GameObject go)
        {
            OnClickAllWinners();
        };

        UIEventListener.Get(_CollectBtn.gameObject).onClickBegin += delegate(GameObject go)
        {
            OnClickCollectRewards();   
        };
        OnTweenOutComplete += HandleOnClose;
    }

    private void OnClickAllWinners()
    {
        if (ConnectivityMonitor.pIsInternetAvailable)
        {
            ResourceManager.Load("lastweekwinners.unity3d/Panel - TournamentLastWinners", OnRewardPanelLoaded);
        }
        else
        {
            GuiManager.ShowNoInternetPopUp(null);
        }
    }

    private void OnRewardPanelLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inData)
    {
        if (inEvent.Equals(ResourceEvent.COMPLETE))
        {
            // Parented first to the state panels and then moved to the overlay panels, with
            // position and scale reset after each move so it lands at zero offset and unit scale.
            GameObject rewardPanel = GameObject.Instantiate((GameObject)inObject);
            rewardPanel.transform.parent = Singleton<GuiManager>.Instance._StatePanels;
            rewardPanel.transform.localPosition = Vector3.zero;
            rewardPanel.transform.localScale = Vector3.one;


            rewardPanel.transform.parent = Singleton<GuiManager>.Instance._OverlayPanels;
            rewardPanel.transform.localScale = Vector3.one;
            rewardPanel.transform.localPosition = Vector3.zero;
            LastWeeksWinnerPanel lastWinners = rewardPanel.GetComponent<LastWeeksWinnerPanel>();
            lastWinners.Show();
            lastWinners.ShowLeaderboard();
        }
    }

    public void SetReward(string inVal)
    {
        if(!string.IsNullOrEmpty(inVal) && _CollectBtn != null)
        {
            // E.g. "Coins|500" sets the button text to 500, shows the coin icon, hides the cash
            // icon and stores 500; a string without a bar changes nothing.
            string[] tournamentReward = inVal.Split('|');


            if (tournamentReward != null && tournamentReward.Length > 1)
            {
                _CollectBtn.SetText( tournamentReward[1] );

                mRewardType = tournamentReward[0];
                if (tournamentReward[0] == "Coins")
                {
                    if (_CoinsIcon != null)
                    {
                        _CoinsIcon.gameObject.SetActive(true);
                    }

                    if (_CashIcon != null)
                    {
                        _CashIcon.gameObject.SetActive(false);
                    }
                }
                else if (tournamentReward[0] == "Cash")
                {
                    if (_CoinsIcon != null)
                    {
                        _CoinsIcon.gameObject.SetActive(false);
                    }

                    if (_CashIcon != null)
                    {
                        _CashIcon.gameObject.SetActive(true);
                    }
                }
                
                try
                {
                    // A non-numeric amount leaves mServerReward at its previous value while the
                    // button still shows the text.
                    mServerReward = int.Parse(tournamentReward[1]);
                }
                catch(Exception)
                {
                    
                }
               
            }
        }
    }

    public void HandleOnClose()
    {
        OnTweenOutComplete -= HandleOnClose;
        Destroy(gameObject);
        ResourceManager.Unload("pftournamentreward.unity3d/Panel - TournamentWeeklyRewards");
    }

    void OnClickCollectRewards()
    {
        if (mRewardType == "Coins")
        {
            // Negative amounts are subtracted by their magnitude, e.g. -50 subtracts 50; only
            // non-negative coin rewards add to the misc winnings total.
            if(mServerReward >= 0)
            {
                PlayerIOManager.UserData.AddSoftCurrency(mServerReward);
                UserData.pInstance.TotalSCWinningsMisc += mServerReward;
            }
            else
            {
                PlayerIOManager.UserData.SubtractSoftCurrency(-mServerReward);
            }

            // Logged through the exception channel at high priority as an informational record,
            // not as an error.
            CGDebug.LogException("Rewarded user with " + mServerReward  + " Coins \nThis is an info, Used by AdminTool", CGDebug.Priority.High);
        }
        else if (mRewardType == "Cash")
        {
            if (mServerReward >= 0)
            {
                PlayerIOManager.UserData.AddHardCurrency(mServerReward);
            }
            else
            {
                PlayerIOManager.UserData.SubtractHardCurrency(-mServerReward);
            }

            CGDebug.LogException("Rewarded user with " + mServerReward + " Cash \nThis is an info, Used by AdminTool", CGDebug.Priority.High);
        }

        // Saves and clears both keys for every reward type, including one that paid nothing.
        UserData.Save();

        PlayerPrefs.DeleteKey("LeaderboardAwards");

        PlayerPrefs.DeleteKey("PlayerRankEntry");
        
        Hide();
    }
}
