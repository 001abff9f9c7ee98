/*
 * Refreshes a sale countdown label about once a second. The label shows the localized
 * "offer_ends_in" text followed by the sale promo manager's remaining time.
 */
using SelneRa;
using UnityEngine;

/// <summary>
/// Class SalesPromoMessages.
/// </summary>
public class SalesPromoMessages : MessagesBase
{
    #region fields
    private float mElapsedTime;
    #endregion

    #region Variables
    public UILabel	            _SaleTimeRemaining;
    public UILabel              _SaleName;
    public UILabel              _Discount;
    public UITextureDownloader  _Downloader;
    #endregion

    #region Unity callbacks

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        mElapsedTime += Time.deltaTime;

        // Frame time builds up until one second has passed. The reset drops any overshoot, so 1.02
        // s of build-up goes back to 0, not 0.02.
        if (mElapsedTime >= 1.0f)
        {
            _SaleTimeRemaining.text = Localization.Get("offer_ends_in") + " " + TimeUtilities.GetTimerStringShort(SalePromoManager.pInstance.pTimeRemaining);

            mElapsedTime = 0.0f;
        }
    }
    #endregion
}
