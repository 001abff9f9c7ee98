/*
 * Rank-up popup panel holding labels and bars for a ball's curve, speed and accuracy. The back
 * button hides it, and a true result passed to callBack disables the upgrade button.
 */
using SelneRa;
using UnityEngine;
using BRADADEX.WebService;
public class RankUpPopup : GuiPanel
{
	public UILabel _BallName;
	public UITexture _BallTexture;

	public UILabel _CurveValue;
	public UILabel _CurveUpgradeingValue;
	public UIProgressBar _Curve;

	public UILabel _SpeedValue;
	public UILabel _SpeedUpgradeingValue;
	public UIProgressBar _Speed;

	public UILabel _AccuracyValue;
	public UILabel _AccuracyUpgradeingValue;
	public UIProgressBar _Accuracy;

	public CGWidget _UpgradeButton;
	public UILabel _ItemLevel;

	[HideInInspector]
	public string _ID;
	
	public void OnBack()
	{
		Hide(true);
	}

	private void callBack(bool obj)
	{
		if (obj)
		{
			_UpgradeButton.SetDisabled(true, true);
		}
	}
}
