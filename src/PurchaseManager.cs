/*
 * Opens the purchase panel on demand. The first call loads the panel prefab asynchronously and
 * instantiates it under the GUI state panels; later calls reuse the kept instance. The callback
 * given to ShowPurchaseUI is stored, attached to the panel's OnClosed, and then OnPurchaseUiShown
 * is raised.
 */
using SelneRa;
using UnityEngine;

public class PurchaseManager : Singleton<PurchaseManager>
{
	public GameObject _Anchor;

	public System.Action OnPurchaseUiShown;

	public System.Action OnPurchaseUiClosed;

	private System.Action mCallBack;

	public UiPurchase _PurchasePanel;

	private void Awake()
	{
		RegisterSingleton(this);
	}

	/// <summary>
	/// Shows the purchase UI.
	/// </summary>
	/// <param name="inType">In type.</param>
	/// <param name="inCallback">In callback.</param>
	public void ShowPurchaseUI(CurrencyType inType, System.Action inCallback = null)
	{
		gameObject.SetActive(true);
		mCallBack = inCallback;
		
		// The panel is built only once. The loading cursor stays up until the load callback
		// reports success or error.
		if (_PurchasePanel == null)
		{
			UiLoadingCursor.Show();
			ResourceManager.Load("purchasepanel/Panel - Purchase", OnCashPanelLoaded);
		}
		else
		{
			InitUIPurchase();
		}
	}

	private void InitUIPurchase()
	{
		if (mCallBack != null)
		{
			_PurchasePanel.OnClosed += mCallBack;
		}
		OnPurchaseUiVisible();
	}

	private void OnCashPanelLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inData)
	{
		if (inEvent.Equals(ResourceEvent.COMPLETE))
		{
			GameObject go = Instantiate((GameObject)inObject);
			// Position and scale are reset after parenting so the panel sits at the parent's
			// origin at unit size.
			go.transform.parent = GuiManager.Instance._StatePanels;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			_PurchasePanel = go.GetComponent<UiPurchase>();
			InitUIPurchase();
			UiLoadingCursor.Show(false);
		}
		else if (inEvent.Equals(ResourceEvent.ERROR))
		{
			UiLoadingCursor.Show(false);
		}
	}

	private void OnPurchaseUiVisible()
	{
		if (OnPurchaseUiShown != null)
		{
			OnPurchaseUiShown();
		}
	}
}
