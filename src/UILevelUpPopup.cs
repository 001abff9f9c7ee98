using System;

/// <summary>
/// Popup for a level up: shows the credits the new level awards; collecting them calls the
/// collect callback and hides the popup (GuiPanel's OnHide is raised then), which lets the next
/// queued popup show.
/// </summary>
public class UILevelUpPopup : GuiPanel
{
	public UILabel _CreditsLabel;

	private Action mOnCollect;

	public void ShowPopUp(Action inOnCollect, int inCredits)
	{
		mOnCollect = inOnCollect;

		if (_CreditsLabel != null)
		{
			_CreditsLabel.text = inCredits.ToString();
		}
		Show(true);
	}

	public void OnCollectClicked()
	{
		Action onCollect = mOnCollect;
		mOnCollect = null;
		if (onCollect != null)
		{
			onCollect();
		}
		Hide(true);
	}

	protected override void OnHidden()
	{
		base.OnHidden();
		SelneRa.UserNotifyManager.pInstance.DisableShowiningPopup();
	}
}
