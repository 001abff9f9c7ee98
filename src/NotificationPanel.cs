/*
 * Shows one shared text notification panel and hides it after a configured hold time. ShowUI
 * restarts the timer, and Update hides the panel once that time has passed.
 */
using UnityEngine;
using SelneRa;

public class NotificationPanel : GuiPanel
{
	public UILabel _TextLabel;

	static NotificationPanel mInstance = null;
	float mElapsedTime;
	float mTime = 2;
	bool mHiding;

	public static NotificationPanel pInstance
	{
		get
		{
			if(mInstance == null)
			{
				mInstance = Resources.FindObjectsOfTypeAll<NotificationPanel>()[0];
			}
			return mInstance;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		mInstance = this;
		mTime = GameDataConfig.GetFloat("NotificationHoldTime", 2f);
	}

	public override void Update ()
	{
		base.Update ();
		mElapsedTime += Time.deltaTime;
		// mHiding makes the hide happen once per showing, and ShowUI clears it again along with
		// the timer.
		if(!mHiding && mElapsedTime >= mTime)
		{
			HideUI();
		}
	}

	public static void ShowUI(string text)
	{
		pInstance.mHiding = false;
		pInstance.mElapsedTime = 0;
		pInstance._TextLabel.text = text;
		pInstance.Show(true);
	}

	public static void HideUI()
	{
		pInstance.mHiding = true;
		pInstance.Hide(true);
	}
}
