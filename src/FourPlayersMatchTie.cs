using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SelneRa;


/// <summary>
/// Popup after a four-player tie: lists players from highest score to lowest, marks the local
/// player, and can start a new match.
/// </summary>
public class FourPlayersMatchTie : GuiPanel
{
    public static System.Action OnNewMatchButtonClicked;

    [System.Serializable]
    public class PlayersInfo
    {
        public UIWidget[] _PlayerBase;
        public UILabel _Rank;
        public SelneRa.UI.UIProfilePicture2D _AvtarImage;
        public UILabel _Score;
    }

    public Color _LocalPlayerIndicator = Color.blue;

    public const string BundlePath = "onevsoneui/Panel-1vs3MatchTiePopUp";

    public PlayersInfo[] _PlayerInfo;

    private List<KOTournamentPlayer> mPlayers = new List<KOTournamentPlayer>();

    KOTournamentStageMatch mMatch;

    public static void ShowPopUp(KOTournamentStageMatch match)
    {
        UiLoadingCursor.Show();
        SelneRa.ResourceManager.Load(BundlePath, OnUILoaded, SelneRa.ResourceManager.ResourceType.Object, match);
    }

    static void OnUILoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            FourPlayersMatchTie ui = Utilities.Instantiate<FourPlayersMatchTie>(inObject, "Panel-FourPlayersMatchTie", Singleton<GuiManager>.Instance._Root.transform);
            Debug.Log(inUserData == null);
            ui.mMatch = (KOTournamentStageMatch)inUserData;
            // The match comes through the loader's user-data argument, so ShowPopUp must pass it
            // with the load.
            ui.mPlayers = ui.mMatch.GetPlayersInMatch<KOTournamentPlayer>();
            ui.Show();
        }
        else if (inEvent == SelneRa.ResourceEvent.ERROR)
        {
            UiLoadingCursor.Show(false);
        }
    }

    /// <summary>
    /// Rows are filled by index after sorting, so row i shows the i-th highest score; mPlayers
    /// needs at least as many entries as _PlayerInfo.
    /// </summary>
    public override void Show(bool animate = true)
    {
        base.Show(animate);
        mPlayers.Sort((KOTournamentPlayer a, KOTournamentPlayer b) => { return b.Score.CompareTo(a.Score); });
        int maxScore = mPlayers.Max(player => player.Score);

        for (int i = 0; i < _PlayerInfo.Length; i++)
        {
            if (_PlayerInfo[i] != null)
            {
                if (mPlayers[i].IsLocal)
                {
                    for (int j = 0; j < _PlayerInfo[i]._PlayerBase.Length; j++)
                    {
                        _PlayerInfo[i]._PlayerBase[j].color = _LocalPlayerIndicator;
                    }
                }
                _PlayerInfo[i]._AvtarImage.SetTexture(mPlayers[i].pAvatarPicture);
                _PlayerInfo[i]._Score.text = mPlayers[i].Score.ToString();

                // Every player tied at the top score ranks 1. Otherwise, when third and fourth
                // place are level, each remaining row is labeled 3; failing that, the row index is
                // used, so rows 1, 2 and 3 show 1, 2 and 3.
                if (mPlayers[i].Score == maxScore)
                {
                    _PlayerInfo[i]._Rank.text = "1";
                }
                else if (mPlayers[2].Score == mPlayers[3].Score)
                {
                    _PlayerInfo[i]._Rank.text = "3";
                }
                else
                {
                    _PlayerInfo[i]._Rank.text = i.ToString();
                }
            }
        }
    }

    public void OnClose()
    {
        Hide();
    }

    /// <summary>
    /// With too little soft currency for the bet, the click does nothing and the popup stays open.
    /// </summary>
    public void OnNewMatchClicked()
    {

        if (UserData.GetSoftcurrency() >= mMatch.GetBetAmount())
        {
            Singleton<ChallengerMannequin>.Instance.ResetChallengers();
            Hide();

            // Challengers are reset and the popup hidden before listeners start the next match.
            if (OnNewMatchButtonClicked != null)
            {
                OnNewMatchButtonClicked.Invoke();
            }
        }
    }


}
