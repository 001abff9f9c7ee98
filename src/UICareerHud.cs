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
