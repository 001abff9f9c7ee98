/*
 * Shows the existing instance if there is one. Otherwise it loads the panel asset with the loading
 * cursor on, instantiates it under the GUI root and shows it; a load error shows the
 * "fail_to_load" popup instead.
 */
using SelneRa;

/// <summary>
/// The "how to play" info screen, loaded from the game's data when asked for.
/// </summary>
public class UIGameInfo : GuiSingleton<UIGameInfo>
{
	public const string _AssetPath = "gameinfo/Panel - GameInfo";

	public static void ShowUi()
	{
		if (HasInstance())
		{
			Instance.Show(true);
			return;
		}

		UiLoadingCursor.Show(true);
		ResourceManager.Load(_AssetPath, OnGameInfoLoaded, ResourceManager.ResourceType.Object);
	}

	private static void OnGameInfoLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		// The cursor is turned off for every event, even those that match neither branch.
		UiLoadingCursor.Show(false);
		if (inEvent == ResourceEvent.COMPLETE)
		{
			UIGameInfo info = Utilities.Instantiate<UIGameInfo>(inObject, "Panel - GameInfo", Singleton<GuiManager>.Instance._Root.transform);
			info.Show(true);
		}
		else if (inEvent == ResourceEvent.ERROR)
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("fail_to_load");
		}
	}

	public void OnCloseClicked()
	{
		Hide(true);
	}
}
