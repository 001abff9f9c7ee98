/*
 * Fills the inbox message grid. Start adds an update notice and a sale promo entry when each is
 * available, then asks the messaging web service for messages. It adds one UiMessageItem per
 * message whose id is not yet a PlayerPrefs key. Items set that key when viewed, so read messages
 * stay hidden on later loads. A sale promo listener, registered on click, hides the promo entry
 * once the sale ends, and Hide empties the grid.
 */
using System;

using UnityEngine;

using SelneRa;
using static SelneRa.WSMessaging;

public class UiMessages : GuiPanel {
	#region VARIABLES

	public GameObject			_UpdateTemplate;
	public GameObject			_SalePromoTemplate;
	public UiMessageItem		_MessagesTemplete;
	public UIGrid				_Grid;
	public UIScrollView 		_ScrollView;
	public UILabel				_UpdateVersion;
	VersionUpdateInfo 			mUpdateInfo;

	public SalesPromoMessages	_SalesPromoMessagesTemplate;
	GameObject					mSalePromoItem;
	#endregion VARIABLES
	
	#region PUBLIC_METHODS

	/// <summary>
	/// The scroll view reset runs 0.2 seconds later by name through Invoke, not in the same frame
	/// as the grid reposition.
	/// </summary>
	void OnEnable() {
		_Grid.Reposition ();
		_ScrollView.Invoke ("ResetPosition", 0.2f);
		
		if (UiStageSelection.Instance != null)
			UiStageSelection.HideStageSelection ();
	}
	
	new void Start() {
		CheckForUpdate();
		CheckForSale ();
		
		SelneRa.WSMessaging.GetMessages( OnGetMessages );
	}

	/// <summary>
	/// Progress is ignored and only COMPLETE is handled, so any other event adds nothing.
	/// </summary>
	void OnGetMessages(WebServiceEvent inEvent, string inData, object inUserData)
	{
		if( inEvent == WebServiceEvent.PROGRESS)
		{
			return;
		}
		if( inEvent == WebServiceEvent.COMPLETE )
		{
			try
			{
				// A parse exception is caught and logged below; items added before it stay in the
				// grid.
				SegmentData[] messages = inData.FromJson<SegmentData[]>();

				for(int i = 0; i < messages.Length; i++)
				{
						// Only instantiate the messages if they aren't read yet
					if(PlayerPrefs.HasKey(messages[i].id))
						continue;
					
					// Names use the index in the full array, so skipped read messages leave gaps:
					// unread entries 0 and 2 become Message-0 and Message-2.
					UiMessageItem newItem = Utilities.Instantiate<UiMessageItem>(_MessagesTemplete.gameObject,"Message-" + i, _Grid.transform);
					newItem.gameObject.SetActive(true);
					newItem.Init(messages[i]);
				}

				if(messages.Length > 0)
				{
					_Grid.Reposition();
				}

			}
			catch( Exception e )
			{
				CGDebug.LogException(e, CGDebug.Priority.High);
			}
		}
	}
	
	#endregion PUBLIC_METHODS
	
	#region PRIVATE_METHODS
	/// <summary>
	/// Labels are written to the promo template component and then _SalePromoTemplate is cloned.
	/// With no promo item the clone is still made, just without new label text.
	/// </summary>
	void CheckForSale() {
		if (SalePromoManager.IsSalePromoAvailable()) {
			if(SalePromoManager.pSalePromoItem != null)
			{
				_SalesPromoMessagesTemplate._SaleName.text = SalePromoManager.pSalePromoItem.GetTitle();
				_SalesPromoMessagesTemplate._Discount.text = SalePromoManager.pSalePromoItem._Discount + "%";
				_SalesPromoMessagesTemplate._Downloader.pUrl =  SalePromoManager.pSalePromoItem._IconPath;
			}

			mSalePromoItem = GameObject.Instantiate (_SalePromoTemplate, _Grid.transform, true) as GameObject;
			mSalePromoItem.SetActive (true);
			mSalePromoItem.name = "Sale Promo";

			_Grid.Reposition ();
		}
	}

	/// <summary>
	/// mUpdateInfo is cleared before the by-ref call, which fills it when a newer version exists.
	/// </summary>
	void CheckForUpdate(){

		mUpdateInfo = null;
		if (SelneRa.ProductVersionController.IsNewVersionAvailable(ref mUpdateInfo,true) ) {
			_UpdateVersion.text = string.Format(Localization.Get("update_available"),(mUpdateInfo.Version).ToString());
			GameObject UpdateItem = GameObject.Instantiate (_UpdateTemplate, this._Grid.transform, true) as GameObject;
			UpdateItem.SetActive (true);
			UpdateItem.name = "Update Notification";
			_Grid.Reposition ();
		}
	}

	#endregion PRIVATE_METHODS

	#region CALLBACKS

	/// <summary>
	/// Only an unavailable sale acts: the handler unsubscribes itself, hides the promo entry and
	/// re-lays the grid.
	/// </summary>
	void OnSalePromoEvent(bool isAvailable){
		if (!isAvailable) {
			SalePromoManager.RemoveListener(OnSalePromoEvent);
			if(mSalePromoItem != null)
			{
				mSalePromoItem.SetActive(false);
			}
			if (_Grid != null) {
				_Grid.Reposition();
			}
		}
	}
	public void OnClickShowSale()
	{
		SalePromoPanel.ShowSalePromoPanel(false);
		SalePromoManager.AddListener(OnSalePromoEvent);
		
		PlayerPrefs.SetString("SalePromoViewed", SalePromoManager.pSalePromoItem._SaleId);
		GuiSingleton<UiInbox>.Instance.UpdateMessagesCount (0);
	}

	/// <summary>
	/// Looks the version up again for the current platform; without a match nothing is opened or
	/// saved.
	/// </summary>
	public void OnUpdateClicked(){

		mUpdateInfo = Array.Find(ProductConfig.PlatformVersions, e => e.PlatformName == PlatformUtilities.GetCurrentPlatform());
		if (mUpdateInfo != null) {
				Application.OpenURL(mUpdateInfo.UpdateURL);
			PlayerPrefs.SetString("AppUpdateChecked",mUpdateInfo.Version);
			GuiSingleton<UiInbox>.Instance.UpdateMessagesCount (0);
		}
	}
	#endregion METHODS

	#region Hide
	/// <summary>
	/// Each child is detached and then destroyed at once, so GetChild(0) reaches the next one until
	/// the grid is empty.
	/// </summary>
	public override void Hide(bool animate = true)
	{
		base.Hide(animate);

		if(_Grid != null)
		{
			while(_Grid.transform.childCount > 0)
			{
				Transform t = _Grid.transform.GetChild(0);
				t.parent = null;
				DestroyImmediate(t.gameObject);
			}
		}
	}

	#endregion Hide
}
