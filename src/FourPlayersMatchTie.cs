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

    // The scores as the tie left them: a player out of the tie leaves the match, and its room with the scores, before
    // the popup loads.
    private Dictionary<KOTournamentPlayer, int> mScores;

    KOTournamentStageMatch mMatch;

    public static void ShowPopUp(KOTournamentStageMatch match)
    {
        UiLoadingCursor.Show();
        SelneRa.ResourceManager.Load(BundlePath, OnUILoaded, SelneRa.ResourceManager.ResourceType.Object, new object[] { match, match.GetPlayersInMatch<KOTournamentPlayer>().ToDictionary(p => p, p => p.Score) });
    }

    static void OnUILoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            FourPlayersMatchTie ui = Utilities.Instantiate<FourPlayersMatchTie>(inObject, "Panel-FourPlayersMatchTie", Singleton<GuiManager>.Instance._Root.transform);
            Debug.Log(inUserData == null);
            // The match and its players' scores come through the loader's user-data argument, so
            // ShowPopUp must pass them with the load.
            ui.mMatch = (KOTournamentStageMatch)((object[])inUserData)[0];
            ui.mScores = (Dictionary<KOTournamentPlayer, int>)((object[])inUserData)[1];
            ui.mPlayers = ui.mScores.Keys.ToList();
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
        mPlayers.Sort((KOTournamentPlayer a, KOTournamentPlayer b) => { return mScores[b].CompareTo(mScores[a]); });
        int maxScore = mPlayers.Max(player => mScores[player]);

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
                _PlayerInfo[i]._Score.text = mScores[mPlayers[i]].ToString();

                // Every player tied at the top score ranks 1. Otherwise, when third and fourth
                // place are level, each remaining row is labeled 3; failing that, each row shows its
                // place, so rows 1, 2 and 3 show 2, 3 and 4.
                if (mScores[mPlayers[i]] == maxScore)
                {
                    _PlayerInfo[i]._Rank.text = "1";
                }
                else if (mScores[mPlayers[2]] == mScores[mPlayers[3]])
                {
                    _PlayerInfo[i]._Rank.text = "3";
                }
                else
                {
                    _PlayerInfo[i]._Rank.text = (i + 1).ToString();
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
