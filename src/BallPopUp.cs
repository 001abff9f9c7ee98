/*
 * Panel that shows a ball's details, equips it, spends currency on it and passes its stats to a
 * rank-up popup. Equipping saves the ball ID as the player's ball customization, reads the saved
 * key back to dress the mannequin, then marks the panel and its menu item in use. The upgrade
 * control is enabled only once the career progress bar is full. Upgrading copies the panel's stat
 * bars and labels into the rank-up popup before showing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BRADADEX.WebService;


public class BallPopUp : GuiPanel
{
	[Serializable]
	public class BallPurchaseTemplate
	{
		public GameObject		_ParentGO;
		public UILabel			_Rounds;
		public UITexture		_BallTexture;
		public UILabel			_PostRoundsTextLbl;
		public UILabel			_Cost;
		public UISprite			_CurrencyIcon;
	}


	public UILabel			_BallName;
	public UITexture		_InfiniteRounds;
	public UILabel			_RemainingRounds;
	public Anim3D			_RemainingRoundsAnim;
	public UILabel			_BallProgressText;
	public UILabel			_BallCardsRemaining;
	public UITexture		_BallTexture;
	public UISprite			_DisabledButton;
	public UILabel			_CurveValue;
	public UIProgressBar	_Curve;
	public UILabel			_SpeedValue;
	public UIProgressBar	_Speed;
	public UILabel			_AccuracyValue;
	public UIProgressBar	_Accuracy;
	public UIProgressBar	_BallProgressBar;
	public UIButton			_UseNow;
	public Anim3D			_UseNowBtnAnim;
    public CGWidget         _EquipBtn;
    public Anim3D           _EquipBtnAnim;
    public SelneRa.UI.UiPurchaseBalls _PurchaseBallPanel;
	public List<BallPurchaseTemplate>	_Templates;
	public UIProgressBar	_CarrerProgress;
	public CGWidget			_Upgrade;
	public GameObject		_NotEnoughGroup;
	public UITable			_StatsTable;
    public UILabel			_ItemLevel;
    public UILabel			_AbilityValue;
    public UILabel			_AbilityType;
    public RankUpPopup      _RankUpPopup;
	public UITable			_Table;

	BRADADEX.LocalPlayerData	mPlayer;

    [HideInInspector]
	public string			_ID;
    [HideInInspector]
	public CurrencyType		_CurrencyType;
    [HideInInspector]
	public int				_BallCost;
    [HideInInspector]
	public bool				_InUse;
    [HideInInspector]
    public UiBallsMenuItem  _CurrentBallsMenuItem;

	public void OnBack()
	{
		Hide(true);
	}

	public void EquipBall()
    {
        ProcessEquipping();
	}

	/// <summary>
	/// The save must come first, because the mannequin is dressed from the customization name read
	/// back under "BallKey", not from _ID directly.
	/// </summary>
	void ProcessEquipping()
	{
		PlayerIOManager.UserData.SavePlayerCustomizationByType(ArticleType.Ball, _ID);
		Singleton<Mannequin>.Instance.ApplyCategory(ArticleType.Ball, CatalogueManager.GetArticleByID(ArticleType.Ball, (string)PlayerIOManager.UserData.GetCustomizationName("BallKey")));
		_InUse = true;
		// The menu item is optional; without one, only the panel's own in-use flag changes.
		if(_CurrentBallsMenuItem != null)
			_CurrentBallsMenuItem.SetInUseStatus();
	}

	void HandleOnPurchaseClick(BallData.CostDetails.Details inDetails)
	{
		// SubtractCurrency's result picks the branch: on success the remaining-rounds animation
		// plays, and on failure the hard-currency store opens instead.
		if(UserData.pInstance.SubtractCurrency(inDetails._CurrencyType, inDetails._Cost))
		{
			_RemainingRoundsAnim.Play("OnPurchase");
		}
		else
		{
			UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
		}
	}
	
	protected override void OnShown()
	{
		base.OnShown();

		// A progress value below 1, such as 0.75, keeps the upgrade disabled; a value of 1 or more
		// enables it.
		if(_CarrerProgress.value < 1f)
			_Upgrade.SetDisabled(true);
		else
			_Upgrade.SetDisabled(false);
	}

    public void UpgradeBall()
    {
        _RankUpPopup._Speed.value = _Speed.value;
        _RankUpPopup._SpeedValue.text = _SpeedValue.text;
        _RankUpPopup._Curve.value = _Curve.value;
        _RankUpPopup._CurveValue.text = _CurveValue.text;
        _RankUpPopup._Accuracy.value = _Accuracy.value;
        _RankUpPopup._AccuracyValue.text = _AccuracyValue.text;
        // The level text gets the localized level word as a prefix.
        _RankUpPopup._ItemLevel.text = Localization.Get("level")+ _ItemLevel.text;        
		_RankUpPopup._ID = _ID;
        _RankUpPopup.Show(true);
    }
}
