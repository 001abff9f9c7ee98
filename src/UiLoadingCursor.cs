/*
 * Static Show and IsActive show, hide or query the global transition panel with the loading text
 * key. Awake keeps the first instance and destroys any later ones. CreateInstance clones a prefab
 * from Resources and names the copy.
 */
using System;
using SelneRa;

public class UiLoadingCursor: CGUI {

#region Instance

	private static UiLoadingCursor mInstance = null;

	protected override void Awake() {
        if (mInstance == null) {
            mInstance = this;
			base.Awake();
        }
        else {
            Destroy(gameObject);
        }
    }

    public static void Show(bool inShow = true) {
        if(inShow) {
            GuiManager.ShowTransitionPanel("loading", UiTransitionPanel.TextPriority.Overridable);
        }
        else {
            GuiManager.HideTransitionPanel();
        }
    }

    public static bool IsActive() {
        return GuiManager.IsTransitionPanelActive();
    }

    private static void CreateInstance() {
        UnityEngine.GameObject poolInstance = ResourceManager.LoadFromResources("PfUiLoadingCursor") as UnityEngine.GameObject;
        poolInstance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(poolInstance);
        poolInstance.name = "PfUiLoadingCursor";
    }
	
#endregion

}
