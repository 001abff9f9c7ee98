using UnityEngine;

/// <summary>
/// The career map's heads-up bar (back button, currencies). TriggerOnBack does what leaving through
/// the back button does to the map screen: the bar and the map are hidden. The back button itself
/// then returns to the main menu.
/// </summary>
public class UICareerHud : GuiSingleton<UICareerHud>
{
    public void TriggerOnBack()
    {
        Hide(true);
        CareerMap.HideMap();
    }

    /// <summary>
    /// The map's buttons inside the bar hide themselves when one of them leaves the map: they come
    /// back with the bar.
    /// </summary>
    protected override void OnShown()
    {
        base.OnShown();
        CareerMapHUD buttons = GetComponentInChildren<CareerMapHUD>(true);
        if (buttons != null && !buttons.isShown)
            buttons.Show(true);
    }

    /// <summary>Back button.</summary>
    public void OnClickBack()
    {
        TriggerOnBack();
        if (BullyFSM.pInstance != null)
        {
            BullyFSM.pInstance.ChangeState("MainMenu");
        }
    }
}
