/*
 * Mode panel: a pick hides it, changes the state machine unless the choice is "Career Map", and
 * sets PvP mode in every case.
 */
using UnityEngine;

public class UIModeSelect : GuiPanel
{

    public void OnModeSelect(string inState) {
		Hide (true);

		if (inState != "Career Map") {
			BullyFSM.pInstance.ChangeState(inState);
		} 

		StageManager.SetMode(StageManager.Mode.PvP);
	}

    public void ToggleStages(string name)
    {
        MatchLogic._StageName = name;
    }

	public void OnClickBack()
	{
		Hide(true);
		GuiSingleton<UiMainMenu>.Instance.Show(true);
	}
}
