/*
 * Fills one leaderboard row with a player name and score.
 */
using UnityEngine;
using SelneRa;

public class UiLeaderboardItem : BaseBehaviour
{
    public UILabel _Score;
    public UILabel _Name;

    public void SetUpLBItems(string UserName, long? score)
    {
        _Name.text         = UserName;
        // A null score shows as an empty label.
        _Score.text        = score.ToString();

    }
}
