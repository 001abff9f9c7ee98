/*
 * Builds and drives a scrolling store panel. On the first showing it groups the market items by
 * the currency they reward and, for each type, creates a ribbon header, an item grid and a tab
 * toggle, keeping them together in mPurchaseCategory. Dragging and momentum keep the toggle of the
 * last header above world y 0 selected, while OnTabChange and ChangeSubTab spring the scroll view
 * to the selected category's header. Buying shows a connecting popup and starts a store purchase
 * half a second later. CGPurchaseManager events are subscribed only while the panel is shown; they
 * credit the reward and swap in a success or failure popup.
 */
using SelneRa;
using static PlayerIOManager;
using BRADADEX.WebService;
using Firebase;
using System;
using System.Runtime.InteropServices;
using BRADADEX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using GameSparksRT;
using UnityEngine.Purchasing;
using UnityEngine.UI;


public class UiPurchase : GuiPanel
{
	/// <summary>
	/// When false, OnPurchaseItem skips the store and credits the reward straight to UserData. It
	/// is static, so every instance shares it.
	/// </summary>
	public static bool pPurchaseThroughStore = true;
	public System.Action OnClosed;
	public GameObject _TemplateWidget;
	public GameObject _CategoryRibbonTemplate;
	public GameObject _TableTemplate;
	public GameObject _ToggleTemplate;
	public GameObject _ToggleParent;
	public GameObject _Blocker;
	public Anim3D _BannerAnim;
	public UIGrid _ToggleSubGroupGrid;
	public UIScrollView _ScrollView;
	public UITable _ParentTable;
	public UITable _GrandParentTable;
	public string _FreeCrownsIcon;
	public string _FreeCashIcon;
	/// <summary>
	/// Static, so the chosen currency survives between showings. OnShown turns None into
	/// HardCurrency, and HandleOnItemsPopulated scrolls to it.
	/// </summary>
	public static CurrencyType _SubTab;
	public string _DefaultSubTab;
	/// <summary>
	/// Holds one entry per currency type that got a ribbon, in the order of GetAllCurrecyTypes. The
	/// scroll handlers treat the last entry as the bottom of the list.
	/// </summary>
	private List<PurchaseCategory> mPurchaseCategory = new List<PurchaseCategory>();
	/// <summary>
	/// These are the item grids created in PopulateItems; HandleOnItemsPopulated resets each one's
	/// local x to 0 after layout.
	/// </summary>
	private List<UIGrid> mGrids = new List<UIGrid>();
	/// <summary>
	/// Index of the category last scrolled to by OnTabChange; OnTabButtonClicked replays that
	/// header's animation.
	/// </summary>
	private int mTabIndex;
	/// <summary>
	/// Chooses the spring strength for the next OnTabChange: true gives 8 and false gives 80.
	/// OnTabChange sets it back to true after each use.
	/// </summary>
	private bool mSpring = true;
	private Vector3 mLastDragPosition = Vector3.zero;
	/// <summary>
	/// Ties one currency type to its ribbon header, its tab toggle and the header's UIWidget, which
	/// the scroll code reads for height, corners and visibility.
	/// </summary>
	public class PurchaseCategory
	{
		public SelneRa.StorePurchaseCurrencyType _Type;
		public CGWidget _CategoryHeader;
		public UIToggle _ToggleButton;
		public UIWidget _Widget;

		public PurchaseCategory(SelneRa.StorePurchaseCurrencyType type, CGWidget categoryHeader, UIToggle toggle)
		{
			_Type = type;
			_ToggleButton = toggle;
			_CategoryHeader = categoryHeader;
			_Widget = _CategoryHeader.GetComponent<UIWidget>();
			// Header and toggle show the same text, looked up with the lower-cased enum name as
			// the localization key.
			categoryHeader.SetText(Localization.Get(_Type.ToString().ToLower()), true);
			toggle.GetComponent<CGWidget>()._Label.text = Localization.Get(_Type.ToString().ToLower());
		}
	}
	/// <summary>
	/// Cached catalogue. OnShown refreshes it before the first population, and OnItemPurchased
	/// searches it to find what a bought product rewards.
	/// </summary>
	private SelneRa.CGMarkeItem[] mMarketItems;
	private UiPurchase mInstance;
	public override void Update()
	{
		base.Update();
		if (_ScrollView.isDragging)
		{
			// Restriction is on only when the last y minus the current y is positive, that is when
			// the content moved down. For example, last y 2 and current y 1.5 gives 0.5, so
			// restriction is on; an upward move turns it off.
			_ScrollView.restrictWithinPanel = (mLastDragPosition - _ScrollView.transform.position).y > 0f;
			mLastDragPosition = _ScrollView.transform.position;
			CheckToggleStatus();
		}
	}

	private void Start()
	{
		_ScrollView.onMomentumMove += new UIScrollView.OnDragNotification(OnMomentumMove);
		_ScrollView.onStoppedMoving += new UIScrollView.OnDragNotification(OnStoppedMoving);
	}

	private void OnMomentumMove()
	{
		CheckToggleStatus();

		// If the last tab is selected but its header's corner at worldCorners index 1 has left the
		// panel, the momentum is zeroed and the view springs back onto that header.
		if (mPurchaseCategory[mPurchaseCategory.Count - 1]._ToggleButton.value && !_ScrollView.panel.IsVisible(mPurchaseCategory[mPurchaseCategory.Count - 1]._Widget.worldCorners[1]))
		{
			_ScrollView.currentMomentum = Vector3.zero;
			OnTabChange();
		}
		// The blocker stays active while momentum moves the list; OnStoppedMoving turns it off.
		_Blocker.SetActive(true);
	}

	private void OnStoppedMoving()
	{
		// This is the same check as in OnMomentumMove, but made on the whole widget once the
		// scroll has settled.
		if (mPurchaseCategory[mPurchaseCategory.Count - 1]._ToggleButton.value && !_ScrollView.panel.IsVisible(mPurchaseCategory[mPurchaseCategory.Count - 1]._Widget))
		{
			OnTabChange();
		}
		_Blocker.SetActive(false);
	}

	/// <summary>
	/// The loop keeps overwriting, so the chosen category is the last one in list order whose
	/// header is above world y 0. For example, headers at y 1.2, 0.3 and -0.8 select the second. If
	/// no header is above 0, nothing changes.
	/// </summary>
	private void CheckToggleStatus()
	{
		PurchaseCategory category = null;
		for(int i = 0; i < mPurchaseCategory.Count; i++)
		{
			if (mPurchaseCategory[i]._CategoryHeader.transform.position.y > 0.0f)
			{
				category = mPurchaseCategory[i];
			}
		}

		if (category != null)
		{
			if (!category._ToggleButton.value)
			{
				category._ToggleButton.value = true;
			}
		}
	}

	private void PopulateItems()
	{
		// The loading cursor is hidden again in HandleOnItemsPopulated, once the parent table has
		// been repositioned.
		UiLoadingCursor.Show(true);
		if (mMarketItems == null)
		{
			mMarketItems = SelneRa.CGPurchaseManager.GetMarketItems();
		}
		List<SelneRa.CGMarkeItem> items = new List<SelneRa.CGMarkeItem>(mMarketItems.Clone() as SelneRa.CGMarkeItem[]);
		SelneRa.StorePurchaseCurrencyType[] mTypes = SelneRa.CGPurchaseManager.GetAllCurrecyTypes();
		for (int typeIdx = 0; typeIdx < mTypes.Length; typeIdx++)
		{
			// As long as the catalogue is not empty, every type gets a header, grid and toggle,
			// even when no item rewards it.
			if (items != null && items.Count > 0)
			{
				List<SelneRa.CGMarkeItem> categoryItems = items.FindAll((SelneRa.CGMarkeItem item) => {
					return item._RewardingCurrencyType == mTypes[typeIdx];
				});
				CGWidget header = Utilities.Instantiate<CGWidget>(_CategoryRibbonTemplate, Localization.Get(mTypes[typeIdx].ToString().ToLower()), _ParentTable.gameObject.transform);
				header.gameObject.SetActive(true);
				UIGrid grid = Utilities.Instantiate<UIGrid>(_TableTemplate, "Grid", _ParentTable.gameObject.transform);
				mGrids.Add(grid);
				UIToggle toggle = Utilities.Instantiate<UIToggle>(_ToggleTemplate, "Toggle-" + Localization.Get(mTypes[typeIdx].ToString().ToLower()), _ToggleSubGroupGrid.transform);
				toggle.gameObject.SetActive(true);
				PurchaseCategory category = new PurchaseCategory(mTypes[typeIdx], header, toggle);
				mPurchaseCategory.Add(category);
				// Items flagged as independent are never listed here. Debug items appear only when
				// the ShowDebugIAPItems player preference key exists, whatever its value.
				for (int index = 0; index < categoryItems.Count; index++)
				{
					if (categoryItems[index] != null)
					{
						if (categoryItems[index]._IsIndependentItem)
						{
							//Independent Items i.e having independent purchase ui
							continue;
						}

						if (categoryItems[index]._DebugItem && !PlayerPrefs.HasKey("ShowDebugIAPItems"))
						{
							continue;
						}
						
						UiPurchaseItem item = Utilities.Instantiate<UiPurchaseItem>(_TemplateWidget, "template", grid.gameObject.transform);;
						if (item != null)
						{
							item.SetupItem(categoryItems[index], OnPurchaseItem);
						}
						item.gameObject.SetActive(true);
					}
				}
				grid.DelayedReposition();
				_ToggleSubGroupGrid.DelayedReposition();
			}
		}
		// The parent table's delayed reposition calls HandleOnItemsPopulated to finish setup.
		_ParentTable.DelayedReposition(HandleOnItemsPopulated);

		_ScrollView.onMomentumMove += new UIScrollView.OnDragNotification(OnMomentumMove);
		_ScrollView.onStoppedMoving += new UIScrollView.OnDragNotification(OnStoppedMoving);
	}

	public void OnTabChange()
	{
		if(_ScrollView.isDragging == false)
		{
			// Notifications are allowed again here and are blocked below only when the selected
			// tab is the hard currency one.
			FriendManager.pCanShowNotification = true;
			float globalPos, tablePos;
			Vector3 position;

			// The target y is minus the header's local y, minus the header height, minus this
			// offset. For example, a header at -600 with height 40 and an offset of 100 gives 600
			// - 40 - 100 = 460. With a sale promo only half the offset is subtracted, giving 510.
			globalPos = _ScrollView.transform.parent.localPosition.y + _GrandParentTable.transform.localPosition.y;
			for (int index = 0; index < mPurchaseCategory.Count; index++)
			{
				// Only the first selected toggle is used; the loop breaks after it.
				if (mPurchaseCategory[index] != null && mPurchaseCategory[index]._ToggleButton.value)
				{
					mTabIndex = index;
					if (SalePromoManager.IsSalePromoAvailable())
					{
						tablePos = (mPurchaseCategory[index]._CategoryHeader.transform.localPosition.y * -1) - (mPurchaseCategory[index]._Widget.height) - (globalPos / 2);
					}
					else
					{
						tablePos = (mPurchaseCategory[index]._CategoryHeader.transform.localPosition.y * -1) - (mPurchaseCategory[index]._Widget.height) - globalPos;
					}

					position = new Vector3(0, tablePos, 0);
					if (mSpring)
					{
						SpringPanel.Begin(_ScrollView.gameObject, position, 8.0f);
					}
					else
					{
						SpringPanel.Begin(_ScrollView.gameObject, position, 80.0f);
					}
					mSpring = true;
					mPurchaseCategory[index]._CategoryHeader.GetComponent<Anim3D>().PlayDefaultAnim();

					if (mPurchaseCategory[index]._Type == SelneRa.StorePurchaseCurrencyType.HardCurrency)
					{
						FriendManager.pCanShowNotification = false;
					}
					break;
				}
			}
			mSpring = true;
		}
	}
	/// <summary>
	/// Replays the header animation of the category recorded by the last OnTabChange, or of index 0
	/// if none has run yet.
	/// </summary>
	public void OnTabButtonClicked()
	{
		mPurchaseCategory[mTabIndex]._CategoryHeader.GetComponent<Anim3D>().PlayDefaultAnim();
	}

	void ShowNoInternetPopUp()
	{
		if (GuiManager.Instance.popupPanel.isShown)
		{
			GuiManager.Instance.popupPanel.HidePanel(true);
		}
		GuiManager.ShowNoInternetPopUp();
	}

	/// <summary>
	/// Nothing is bought without a connection. Through the store, a connecting popup without an OK
	/// button is shown, and the purchase event handlers later replace it. Otherwise the reward is
	/// added locally at once; for Energy only a save happens.
	/// </summary>
	protected void OnPurchaseItem(SelneRa.CGMarkeItem inMarketItem)
	{
		if (!ConnectivityMonitor.pIsInternetAvailable)
		{
			ShowNoInternetPopUp();
			return;
		}
		if (pPurchaseThroughStore)
		{
			if (GuiManager.Instance.popupPanel.isShown)
			{
				GuiManager.Instance.popupPanel.HidePanel(true);
			}

			PopupData purchasingPopupData1 = new PopupData();
			purchasingPopupData1.title = "iap_purchase_title";
			purchasingPopupData1.message = _CheckingStore;
			purchasingPopupData1.showOk = false;
			GuiManager.Instance.popupPanel.ShowPanel(purchasingPopupData1, true);

			StartCoroutine(WaitForPurchasePopup(inMarketItem));
		}
		else
		{
			if (inMarketItem._RewardingCurrencyType == SelneRa.StorePurchaseCurrencyType.Energy) {
				UserData.Save();
			} else {
				UserData.pInstance.AddCurrency(inMarketItem._RewardingCurrencyType.GetUserDataCurrencyTypeFor(), inMarketItem._RewardCount);
				UserData.Save();
			}
		}
	}

	private IEnumerator WaitForPurchasePopup(SelneRa.CGMarkeItem inMarketItem)
	{
		yield return new WaitForSeconds(0.5f);
		CGPurchaseManager.BuyItem(inMarketItem._ProductId, string.Empty);
	}

	protected override void OnShown()
	{
		base.OnShown();

		if (_SubTab == CurrencyType.None)
			_SubTab = CurrencyType.HardCurrency;

		// Population runs only while no categories exist, so later showings reuse the built ones.
		if(mPurchaseCategory.Count == 0)
		{
			mMarketItems = SelneRa.CGPurchaseManager.GetMarketItems();
			PopulateItems();
		}

		// Handlers are added on every showing and removed in OnHidden, so events reach this panel
		// only while it is shown.
		SelneRa.CGPurchaseManager.OnItemPurchaseStarted += HandleOnItemPurchaseStarted;
		SelneRa.CGPurchaseManager.OnItemPurchased += OnItemPurchased;
		SelneRa.CGPurchaseManager.OnItemPurchaseCancel +=  OnItemPurchaseCancel;
		SelneRa.CGPurchaseManager.OnUnexpectedError += OnPurchaseFailed;
	}

	private void HandleOnItemsPopulated()
	{
		// Scrolls to the stored sub tab at once, without the slow spring, now that the table
		// layout has run.
		ChangeSubTab(_SubTab, false);

		foreach(UIGrid grid in mGrids)
		{
			grid.transform.localPosition = new Vector3(0f, grid.transform.localPosition.y, 0f);
		}
		if (SalePromoManager.IsSalePromoAvailable())
		{
			ShopSalePromoItem.ShowSalePromoBanner(_GrandParentTable);
		}

		UiLoadingCursor.Show(false);
	}

	/// <summary>
	/// Keeps the sub tab for the next showing and, on the store that is open, selects that
	/// currency's category and scrolls to it (springing, or at once).
	/// </summary>
	public static void ChangeSubTab(CurrencyType type, bool spring = true)
	{
		_SubTab = type;
		// Uses the first UiPurchase found in the scene. If there is none, only the stored sub tab
		// changes, and the next population applies it.
		UiPurchase purchase = FindObjectOfType<UiPurchase>();
		if (purchase == null)
		{
			return;
		}
		// A category matches when its store type maps to the given user data currency; if none
		// maps, nothing is selected or scrolled.
		PurchaseCategory category = purchase.mPurchaseCategory.Find(p => p._Type.GetUserDataCurrencyTypeFor() == type);
		if (category != null)
		{
			category._ToggleButton.value = true;
			purchase.mSpring = spring;
			purchase.OnTabChange();
		}
	}
	protected override void OnHidden()
	{
		base.OnHidden();

		SelneRa.CGPurchaseManager.OnItemPurchaseStarted -= HandleOnItemPurchaseStarted;
		SelneRa.CGPurchaseManager.OnItemPurchased -= OnItemPurchased;
		SelneRa.CGPurchaseManager.OnItemPurchaseCancel -=  OnItemPurchaseCancel;
		SelneRa.CGPurchaseManager.OnUnexpectedError -= OnPurchaseFailed;
	}

	private void HandleOnItemPurchaseStarted(Product obj)
	{
		// Changes the text of the popup that OnPurchaseItem already showed instead of opening a
		// new one.
		if (ConnectivityMonitor.pIsInternetAvailable)
		{
			GuiManager.Instance.popupPanel.lblInfo.text = Localization.Get(_PurchaseStart);
		}
	}

	/// <summary>
	/// These are localization keys for the popup texts, set per instance.
	/// </summary>
	public string _CheckingStore = "connecting";
	public string _PurchaseStart = "purchase_inprogress";
	public string _PurchaseSucessful = "purchase_success";
	public string _PurchaseFailed = "purchase_failed";
	public string _UnexpectedError = "unexpected_error";
	void OnItemPurchased(Product inItem, string inText)
	{
		if (ConnectivityMonitor.pIsInternetAvailable)
		{
			// Credits the first catalogue item whose product id matches the bought product, then
			// saves. An unmatched id credits nothing but still shows the success popup.
			foreach(SelneRa.CGMarkeItem item in mMarketItems)
			{
				if(item._ProductId == inItem.definition.id)
				{
					UserData.pInstance.AddCurrency(item._RewardingCurrencyType.GetUserDataCurrencyTypeFor(), item._RewardCount);
					UserData.Save();
					break;
				}
			}

			if (GuiManager.Instance.popupPanel.isShown)
			{
				GuiManager.Instance.popupPanel.HidePanel(true);
			}
			PopupData purchaseSuccessPopupData = new PopupData();
			purchaseSuccessPopupData.title = "iap_purchase_title";
			purchaseSuccessPopupData.message = _PurchaseSucessful;
			purchaseSuccessPopupData.showOk = true;
			GuiManager.Instance.popupPanel.ShowPanel(purchaseSuccessPopupData, true);
		}
	}

	private void OnOkClick()
	{
		GuiManager.Instance.popupPanel.HidePanel(true);
	}

	void OnItemPurchaseCancel(Product obj)
	{
		// A cancel is reported through the failure popup, passing 0 as a code that the failure
		// handler does not read.
		OnPurchaseFailed(0);
	}

	void OnPurchaseFailed(int obj)
	{
		if (GuiManager.Instance.popupPanel.isShown)
		{
			GuiManager.Instance.popupPanel.HidePanel(true);
		}
		PopupData purchasingPopupData = new PopupData();
		// For both cancels and errors, the failed key is the title and the unexpected error key is
		// the message.
		purchasingPopupData.title = _PurchaseFailed;
		purchasingPopupData.message = _UnexpectedError;
		purchasingPopupData.showOk = true;
		GuiManager.Instance.popupPanel.ShowPanel(purchasingPopupData, true);
	}
}
