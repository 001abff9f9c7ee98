using SelneRa;
using UnityEngine;

/// <summary>
/// The VIP offer panel, opened from the main menu. It is loaded on first use and kept; a failed
/// load leaves it unloaded, so the next ShowUi loads it again.
/// </summary>
public class VIPPurchase : GuiPanel
{
	public const string BUNDLEPATH = "purchaseui/Panel - VIPPurchase";

	static VIPPurchase mInstance = null;

	public static void ShowUi()
	{
		if (mInstance == null)
		{
			ResourceManager.Load(BUNDLEPATH, OnPanelLoaded, ResourceManager.ResourceType.Object);
		}
		else
		{
			mInstance.Show(true);
		}
	}

	static void OnPanelLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inData)
	{
		if (inEvent == ResourceEvent.COMPLETE && inObject != null)
		{
			mInstance = Utilities.Instantiate<VIPPurchase>(inObject, "VIPPurchase", GuiManager.Instance._Root.transform);
			if (mInstance != null)
			{
				mInstance.Show(true);
			}
		}
	}

	public void OnCloseClicked()
	{
		Hide(true);
	}
}
