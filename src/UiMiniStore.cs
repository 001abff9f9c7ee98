/*
 * Shows an out-of-currency popup that sends the player to the store. One instance is kept in a
 * static field. The first ShowUi loads the prefab and passes the store type through the loader's
 * user data; later calls reuse the instance. OnShown picks the texts by store type. The store
 * button closes the popup, raises OnClickStore and opens the main menu's store screen for that
 * type.
 */
using SelneRa;
using UnityEngine;

public class UiMiniStore : GuiPanel
{
	public static System.Action OnClickStore;

	public UILabel _Title;

	public UILabel _Description;

	private static UiMiniStore mInstance;
    StoreType mStoreType = StoreType.HARDCURRENCY;

    /// <summary>
    /// Shows the user interface.
    /// </summary>
    public static void ShowUi(StoreType storeType=StoreType.HARDCURRENCY)
	{
		if (mInstance == null)
		{
			ResourceManager.Load("purchaseui/Panel - StorePopup", OnPopUpLoaded,ResourceManager.ResourceType.Object,storeType);
		}
		else
		{
			mInstance.mStoreType = storeType;
			mInstance.Show();
		}
	}

	static void OnPopUpLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			if (inObject != null)
			{
				mInstance = Utilities.Instantiate<UiMiniStore>(inObject, "MiniStore", GuiManager.Instance._Root.transform);
                mInstance.mStoreType = (StoreType)inData;
                mInstance.Show(true);
            }
		}
	}

	protected override void OnShown()
	{
		base.OnShown();
        // Both store types use the same title key; only the description key differs.
        if (mStoreType == StoreType.HARDCURRENCY)
        {
            _Title.text = Localization.Get("out_of_gold_title");
            _Description.text = Localization.Get("out_of_gold_desc");
        }
        else
        {
            _Title.text = Localization.Get("out_of_gold_title");
            _Description.text = Localization.Get("out_of_cash_description");
        }
	}

	public void OnStoreClick()
	{
		OnClose();
		if (OnClickStore != null)
		{
			OnClickStore();
		}
        GuiSingleton<UiMainMenu>.Instance.ShowScreenType(UiMainMenu.MainScreenType.STORE, mStoreType);
	}

	public void OnClose()
	{
		Hide();
	}
}
