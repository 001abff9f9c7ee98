/*
 * Singleton mode panel loaded on demand. The first ShowModeSelection loads the prefab through
 * ResourceManager and builds it under the GUI root, while later calls show the existing instance;
 * both paths hide the transition panel. Clicking a tile passes its GameObject name to the static
 * OnModeSelection callback, if one is set.
 */
using UnityEngine;
using System;
using SelneRa;

public class UiModeSelection : GuiSingleton<UiModeSelection> {

	public static Action<string> OnModeSelection;

	/// <summary>
	/// Other events create nothing and leave the transition panel up.
	/// </summary>
	static void OnModeSelectionLoaded( ResourceEvent inEvent, string inURL, object inObject, object inUserData )
	{
		if( inEvent == ResourceEvent.COMPLETE )
		{
			Utilities.Instantiate<UiModeSelection>(inObject, "ModeSelection", Singleton<GuiManager>.Instance._Root.transform);
			GuiSingleton<UiModeSelection>.Instance.Show(true);
			GuiManager.HideTransitionPanel();
		}
	}

	public static void ShowModeSelection() {
		if (!GuiSingleton<UiModeSelection>.Instance) {
			ResourceManager.Load ("modeselectionui.unity3d/Panel-ModelTiles", OnModeSelectionLoaded, ResourceManager.ResourceType.Object);
		} else {
			GuiSingleton<UiModeSelection>.Instance.Show (true);
			GuiManager.HideTransitionPanel();
		}
	}

	public static void HideModeSelection() {
		if (GuiSingleton<UiModeSelection>.Instance)
			GuiSingleton<UiModeSelection>.Instance.Hide (true);
	}

	public void OnSelectingMode(GameObject go) {
		if (OnModeSelection != null)
			OnModeSelection (go.name);
	}
}
