using UnityEngine;
using SelneRa;

/// <summary>
/// The panel for sending gifts (energy and the like) to Facebook friends. ShowUI loads it from
/// the game's data and opens it on the kind of gift asked for.
/// </summary>
public class GiftsPanel : GuiSingleton<GiftsPanel>
{
	public const string _AssetPath = "Panel - Gifting";

	public UILabel _GiftTypeLabel;

	private string mGiftType = string.Empty;

	public string pGiftType { get { return mGiftType; } }

	public static void ShowUI(string inGiftType)
	{
		GiftsPanel panel = Instance;
		if (panel == null)
		{
			GameObject prefab = ResourceManager.LoadFromResources<GameObject>(_AssetPath);
			if (prefab == null)
			{
				Singleton<GuiManager>.Instance.popupPanel.ShowPanel("fail_to_load");
				return;
			}
			panel = Utilities.Instantiate<GiftsPanel>(prefab, "Panel - Gifting", Singleton<GuiManager>.Instance._OverlayPanels);
		}

		panel.mGiftType = inGiftType;
		if (panel._GiftTypeLabel != null)
		{
			panel._GiftTypeLabel.text = Localization.Get(inGiftType.ToLower());
		}
		panel.Show(true);
	}
}
