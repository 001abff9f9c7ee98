/*
 * Renumbers friend entries by the order they are displayed before the base menu draws them.
 */
using SelneRa;
using UnityEngine;



/// <summary>
/// This view manages league related popup view.
/// </summary>
public class UiFriendsLeagueMenu : UiGlobalLeagueMenu
{
    #region Private Variables

    private int mUpdatedLbItemsCount;
    #endregion

    #region Protected Methods

    protected override void UpdateLbItem(LBEntry lbEntry, CGWidget inWidget)
    {
        if (lbEntry.rank >= 0)
        {
            // Gives count plus one before the separator and count after it; with the separator at
            // 3, items 0 to 4 get 1, 2, 3, 3, 4.
            lbEntry.rank = mUpdatedLbItemsCount < mRankSepartorIndex || mRankSepartorIndex == -1 ? mUpdatedLbItemsCount + 1 : mUpdatedLbItemsCount;
        }
        base.UpdateLbItem(lbEntry, inWidget);
        mUpdatedLbItemsCount++;
    }
    #endregion
}
