/*
 * Shows the arena reached by the player's current tier: it localizes the stage name for tier minus
 * one and loads that stage's icon from the stadiumtiericons resources. Closing plays the out
 * animation, waits 0.2 seconds, hides the panel and tells the notification manager the popup is
 * done.
 */
using SelneRa;
using UnityEngine;
using System.Collections;

public class UiArenaUnlockPopup : GuiPanel
{
	[SerializeField]
	private UILabel arenaName;

	[SerializeField]
	private UITexture arenaTexture;

	void ShowArenaUnlock()
	{
		var index = UserData.pPlayer.arenaTier - 1;
		arenaName.text = Localization.Get(((Stage)(UserData.pPlayer.arenaTier - 1)).ToString());
		var ArenaIconPath = "stadiumtiericons/" + ((Stage)index).ToString();
		ResourceManager.Load(ArenaIconPath, OnArenaIconLoaded, ResourceManager.ResourceType.Object);
	}

	void OnArenaIconLoaded(ResourceEvent inEvent, string inUrl, object inObj, object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
			arenaTexture.mainTexture = (Texture)inObj;
		else if (inEvent == ResourceEvent.ERROR)
		{

		}
	}

	protected override void OnShown ()
	{
		base.OnShown ();
		ShowArenaUnlock ();
	}

	public void OnClose()
	{
		StartCoroutine(WaitAndHide());
	}

	private IEnumerator WaitAndHide()
	{
		_Animator.SetTrigger(_OutAnimName);
		yield return new WaitForSeconds(0.2f);
		Hide(false);
		UserNotifyManager.pInstance.DisableShowiningPopup();
	}
}
