/*
 * Shop banner for a timed sale. ShowSalePromoBanner loads the banner prefab, creates it under a
 * table and calls SetUpSalePromoBanner. That method parses the sale end time, moves the banner to
 * the top, starts a one-second countdown and requests the icon texture from a URL. The texture
 * callback fills in the image and sale text and lays out the table again. The banner destroys
 * itself when the countdown passes zero, or when the sale panel opened by its buy button closes
 * and no sale is left.
 */
using SelneRa;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Class ShopSalePromoItem.
/// </summary>
public class ShopSalePromoItem : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// The _ expiry time text
    /// </summary>
    public UILabel	_ExpiryTimeText;

    /// <summary>
    /// The _ sale information
    /// </summary>
    public UILabel _SaleInfo;
    #endregion

    #region Field Data
    /// <summary>
    /// The sale promo banner
    /// </summary>
    private CGWidget mSalePromoBanner;

    /// <summary>
    /// The table
    /// </summary>
    private UITable mTable;

    /// <summary>
    /// The end time
    /// </summary>
    private System.DateTime mEndTime;

    /// <summary>
    /// The time remaining
    /// </summary>
    private long mTimeRemaining;
    #endregion

    #region Constants
    /// <summary>
    /// The sale promo banner name
    /// </summary>
    public const string _SalePromoBannerName = "PfSalePromoBanner";
    #endregion

    #region CallBacks
    /// <summary>
    /// Called when [buy now clicked].
    /// </summary>
    public void OnBuyNowClicked()
    {
        SalePromoPanel.ShowSalePromoPanel();
        // Subscribes after opening the panel. The handler removes itself, and OnDestroy also
        // removes it, so a destroyed banner is not called back.
        SalePromoPanel.OnSalePromoClosed += OnSalePromoPanelClosed;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Shows the sale promo banner.
    /// </summary>
    /// <param name="parentTable">The parent table.</param>
    public static void ShowSalePromoBanner(UITable parentTable)
    {
        Object prefab = ResourceManager.LoadFromResources(_SalePromoBannerName);
        // If the prefab is missing, an error is logged and no banner is created.
        if (prefab == null)
        {
            Debug.LogError("PfSalePromoBanner null, ignoring ShowSalePromoBanner()");
            return;
        }
        ShopSalePromoItem sale_promo = Utilities.Instantiate<ShopSalePromoItem>(prefab, "SalePromoBanner", parentTable.transform);
        sale_promo.SetUpSalePromoBanner(parentTable);
    }

    /// <summary>
    /// Sets up sale promo banner.
    /// </summary>
    /// <param name="mainTable">The main table.</param>
    private void SetUpSalePromoBanner(UITable mainTable)
    {
        // The end time must use a two-digit month and day, a four-digit year and a 12-hour clock
        // with an AM/PM marker. ParseExact throws on any other form, which stops the setup before
        // the table, timer or texture are set.
        mEndTime = System.DateTime.ParseExact(SalePromoManager.pSalePromoItem._EndTime.Trim(),
                    "MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);

        mTable = mainTable;
        mSalePromoBanner = GetComponent<CGWidget>();

        // Becoming the first sibling puts the banner ahead of the table's other entries.
        mSalePromoBanner.transform.SetAsFirstSibling();
        mSalePromoBanner.gameObject.SetActive(true);


        mSalePromoBanner._Label.text = SalePromoManager.pSalePromoItem.GetBannerText();
        
        // The first tick runs at once, then one runs every second, so the label is filled before
        // the first full second passes.
        InvokeRepeating("UpdateDateTime", 0, 1);
        // The loading cursor stays up until the texture callback hides it, on both complete and
        // error.
        UiLoadingCursor.Show();
        ResourceManager.LoadURL(SalePromoManager.pSalePromoItem._IconPath, OnSalePromoTextureReady, ResourceManager.ResourceType.Texture);
    }

    /// <summary>
    /// Updates the date time.
    /// </summary>
    private void UpdateDateTime()
    {
        // Remaining time is cut down to whole seconds, so 90.7 s becomes 90.
        mTimeRemaining = (long)(mEndTime - ServerTime.pCurrentTime).TotalSeconds;
        // Once past the end time, the timer stops, the label is pinned at zero and the banner is
        // destroyed.
        if (mTimeRemaining < 0)
        {
            CancelInvoke("UpdateDateTime");
            mTimeRemaining = 0;
            DestroyTemplate();
        }
        _ExpiryTimeText.text = TimeUtilities.GetTimerString(mTimeRemaining);
    }

    private void OnSalePromoTextureReady(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (ResourceEvent.COMPLETE == inEvent)
        {
            mSalePromoBanner._Texture.mainTexture = inObject as Texture;
            _SaleInfo.text = SalePromoManager.pSalePromoItem.SaleInfo;
            // The table is laid out again now that the image and text are filled, because the
            // banner's content has changed.
            mTable.Reposition();
            UiLoadingCursor.Show(false);
        }
        else if (ResourceEvent.ERROR == inEvent)
        {
            UiLoadingCursor.Show(false);
        }
    }

    private void OnSalePromoPanelClosed()
    {
        // The banner is kept while a sale is still available and removed only when none remains.
        if (!SalePromoManager.IsSalePromoAvailable())
        {
            DestroyTemplate();
        }
        SalePromoPanel.OnSalePromoClosed -= OnSalePromoPanelClosed;
    }

    private void OnShopHidden()
    {
        DestroyTemplate();
    }

    private void DestroyTemplate()
    {
        if (mTable != null)
        {
            // The table is asked to reposition later, so the gap left by this banner closes after
            // it is gone.
            mTable.DelayedReposition();
        }
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        SalePromoPanel.OnSalePromoClosed -= OnSalePromoPanelClosed;
    }

    #endregion
}
