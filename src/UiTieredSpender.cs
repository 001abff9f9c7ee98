/*
 * Builds a page from the catalog's tieredSpender data when shown: one item per tier, a segmented
 * progress bar sized by each tier's trigger value, and a countdown to the offer's expiry. The bar
 * is built in a coroutine after a short wait, and its dividers are added only once the table
 * reports its reposition. While visible, the page hides itself when the store or main menu is
 * shown. OnHidden destroys the generated rows and bar pieces and resets the shared state, so the
 * next OnShown builds from scratch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BRADADEX.WebService;
using SelneRa;

// Main Page for Tiered Spender

public class UiTieredSpender : GuiPanel
{
	//Instances
	public UILabel _GoldSpent_Required;
	public UILabel _FinalTierValue;
	public UILabel _TimeRemaining;
	public UiTieredSpenderItem _TierItem;
	public UiTieredInfoPopup _InfoPopUp;
	public UITable _ItemTable;

	[System.Serializable]
	public struct ProgressBarData
	{
		public UITable _Table;
		public UIWidget _StartEndWidget;
		public UIWidget _MidWidget;
		public CGWidget _ProgressDividerWidgetTemplate;
		public UIWidget _BarLengthWidget;
		public UILabel _NextTierValue;
		public FinalInfoWidget _FinalTierWidget;
		public List<UIWidget> _BarWidgets;
	
		[System.Serializable]
		public struct FinalInfoWidget
		{
			public UILabel _GoalValue;
			public UILabel _NextTierValue;
		}
	}
	[SerializeField]
	private ProgressBarData mProgressBarData;

	//Instances
	long mTimeRemaining;
	Coroutine mUpdateTimeRoutine;
	/// <summary>
	/// Index of the first tier the player has not reached; it stays -1 when every tier is reached,
	/// so no divider is highlighted.
	/// </summary>
	int mBarActiveIndex = -1;
	//================================================================================================

	#region INIT

	protected override void OnShown()
	{
		base.OnShown();

		if( GSConfiguration.mCatalog.tieredSpender != null )
		{
			PopulateItems();

			StartCoroutine( WaitAndSetUpProgressBar() );

			mUpdateTimeRoutine = StartCoroutine( UpdateTime() );

			// The last tier in the list is treated as the final goal, here and in the bar.
			_FinalTierValue.text =  GSConfiguration.mCatalog.tieredSpender.tiers[ GSConfiguration.mCatalog.tieredSpender.tiers.Count - 1 ].triggerValue.ToString();

			_GoldSpent_Required.text = GSConfiguration.mCatalog.tieredSpender.playerValue.ToString();

			GuiSingleton<UiTopBar>.Instance.Hide( true );

			GuiSingleton<UIStore>.Instance.OnShow += HandleOtherUiShown;

			GuiSingleton<UiMainMenu>.Instance.OnShow+= HandleOtherUiShown;
		}
	}
			
	IEnumerator WaitAndSetUpProgressBar()
	{	
		yield return new WaitForSeconds( 0.1f );
		
		// Usable length subtracts one padding gap between each pair of segments, e.g. width 520,
		// padding 10 and three tiers give 520 - 10*2 = 500.
		float useableLenght = mProgressBarData._BarLengthWidget.width - ( mProgressBarData._Table.padding.x * ( GSConfiguration.mCatalog.tieredSpender.tiers.Count - 1 ) );
		float totalPercent = 0.0f;
		float actualPercent = 0.0f;
		float normalizedPoint = 0.0f;
		float previousValue = 0.0f;
		bool lastPercentSet = false;

		for( int i = 0; i < GSConfiguration.mCatalog.tieredSpender.tiers.Count; i ++ )
		{
			UIWidget widgetTemplate = null;

			// The first and last segments use the end-cap widget, with the last one mirrored
			// horizontally along with all its sprites; the rest use the middle widget.
			if( i == 0 )
			{
				widgetTemplate = Utilities.Instantiate<UIWidget>( mProgressBarData._StartEndWidget.gameObject, ("StartWidget"), mProgressBarData._Table.transform );

			}
			else if( i == GSConfiguration.mCatalog.tieredSpender.tiers.Count - 1 )
			{
				widgetTemplate = Utilities.Instantiate<UIWidget>( mProgressBarData._StartEndWidget.gameObject, ("EndWidget"), mProgressBarData._Table.transform );
				widgetTemplate.GetComponent<UISprite>().flip = UIBasicSprite.Flip.Horizontally;

				UISprite[] uiSprites = widgetTemplate.GetComponentsInChildren<UISprite>();

				for( int j = 0; j < uiSprites.Length; j ++ )
				{
					uiSprites[j].flip = UIBasicSprite.Flip.Horizontally;
				}
			}
			else
			{
				widgetTemplate = Utilities.Instantiate<UIWidget>( mProgressBarData._MidWidget.gameObject, ("MidWidget"), mProgressBarData._Table.transform );
			}

			// Each segment's width is its tier's share of the final trigger minus what earlier
			// segments took. Triggers 100, 300 and 1000 with 500 usable give 10%, 20% and 70%,
			// i.e. widths 50, 100 and 350.
			normalizedPoint = (float)GSConfiguration.mCatalog.tieredSpender.tiers[ i ].triggerValue / (float)GSConfiguration.mCatalog.tieredSpender.tiers[GSConfiguration.mCatalog.tieredSpender.tiers.Count - 1 ].triggerValue;
			actualPercent = normalizedPoint * 100.0f - totalPercent;
			totalPercent += actualPercent;

			widgetTemplate.width =  (int)( useableLenght * actualPercent ) / 100;

			// Segments already passed fill fully, the first unreached one fills proportionally and
			// ends the filling, and every later segment stays empty. E.g. triggers 100, 300, 1000
			// with 200 spent give 1.0, then (200-100)/(300-100) = 0.5 with 100 left to the next
			// tier, then 0.
			if( !lastPercentSet )
			{
				if( GSConfiguration.mCatalog.tieredSpender.playerValue >= GSConfiguration.mCatalog.tieredSpender.tiers[ i ].triggerValue )
				{
					widgetTemplate.GetComponent<UIProgressBar>().value = 1.0f;
				}
				else
				{
					widgetTemplate.GetComponent<UIProgressBar>().value = ( GSConfiguration.mCatalog.tieredSpender.playerValue - previousValue ) / ( GSConfiguration.mCatalog.tieredSpender.tiers[ i ].triggerValue - previousValue );
					mProgressBarData._NextTierValue.text = ( ( float ) GSConfiguration.mCatalog.tieredSpender.tiers[ i ].triggerValue - ( float ) GSConfiguration.mCatalog.tieredSpender.playerValue ).ToString();
					mBarActiveIndex = i;
					lastPercentSet = true;
				}
			}
			else
			{
				widgetTemplate.GetComponent<UIProgressBar>().value = 0.0f;
			}
				
			mProgressBarData._BarWidgets.Add( widgetTemplate );

			widgetTemplate.gameObject.SetActive( true );

			previousValue = GSConfiguration.mCatalog.tieredSpender.tiers[i].triggerValue;
		}

		// Dividers depend on segment widths, so they are added only after the table has
		// repositioned.
		mProgressBarData._Table.onReposition = HandleProgressBarTableReposition;
		
		mProgressBarData._Table.Reposition();
	}

	void HandleProgressBarTableReposition()
	{
		Vector3 trivialPos = new Vector3();

		if( mProgressBarData._BarWidgets != null )
		{
			// Adds one divider per segment except the last, placed at half the segment's width in
			// its local space and labelled with that segment's trigger value.
			for( int i = 0; i < mProgressBarData._BarWidgets.Count - 1; i ++ )
			{
				CGWidget widgetTemplate = Utilities.Instantiate<CGWidget>( mProgressBarData._ProgressDividerWidgetTemplate.gameObject, ("Divider_" + i ) , mProgressBarData._BarWidgets[i].transform );

				trivialPos.x = mProgressBarData._BarWidgets[i].width / 2;
				widgetTemplate.transform.localPosition = trivialPos;
				widgetTemplate.gameObject.SetActive( true );

				widgetTemplate._Label.text = GSConfiguration.mCatalog.tieredSpender.tiers[ i ].triggerValue.ToString();

				if( i == mBarActiveIndex && i < mProgressBarData._BarWidgets.Count - 1 )
				{
					widgetTemplate._Sprite.gameObject.SetActive( true );
					widgetTemplate._Label.color = Color.white;
				}
				else
				{
					widgetTemplate._Sprite.enabled = false;
				}
			}

			mProgressBarData._FinalTierWidget._GoalValue.text = GSConfiguration.mCatalog.tieredSpender.tiers[ GSConfiguration.mCatalog.tieredSpender.tiers.Count - 1 ].triggerValue.ToString();

			// The final widget's remaining amount appears only while the player is inside the last
			// segment, e.g. triggers 100, 300, 1000 and 400 spent show 600; with one tier, any
			// amount below it counts.
			if( GSConfiguration.mCatalog.tieredSpender.playerValue < GSConfiguration.mCatalog.tieredSpender.tiers[ GSConfiguration.mCatalog.tieredSpender.tiers.Count - 1 ].triggerValue  )
			{
				if( GSConfiguration.mCatalog.tieredSpender.tiers.Count == 1 || GSConfiguration.mCatalog.tieredSpender.playerValue > GSConfiguration.mCatalog.tieredSpender.tiers[ GSConfiguration.mCatalog.tieredSpender.tiers.Count - 2 ].triggerValue )
				{
					mProgressBarData._FinalTierWidget._NextTierValue.gameObject.SetActive( true );
					mProgressBarData._FinalTierWidget._NextTierValue.text = ( GSConfiguration.mCatalog.tieredSpender.tiers[ GSConfiguration.mCatalog.tieredSpender.tiers.Count - 1 ].triggerValue - GSConfiguration.mCatalog.tieredSpender.playerValue ).ToString();
				}
			}
		}
	}

	#endregion

	//================================================================================================
	#region FUNCTIONS
	IEnumerator UpdateTime()
	{
		// Remaining time is computed once from the server clock and then counted down locally; an
		// offer that has already expired shows its value once, and the loop never runs.
		mTimeRemaining = GSConfiguration.mCatalog.tieredSpender.expires - SelneRa.ServerTime.pEpochTime;

		_TimeRemaining.text = SelneRa.TimeUtilities.GetTimerString( mTimeRemaining );

		while( mTimeRemaining > 0 )
		{
			yield return new WaitForSeconds( 1.00f );
			mTimeRemaining --;
			
			_TimeRemaining.text = SelneRa.TimeUtilities.GetTimerString( mTimeRemaining );
		}
	}

	// Get the Next goal
	TieredSpender.Tier GetCurrentTier()
	{
		// Returns the first tier whose trigger exceeds the player's value, or null when all tiers
		// are reached.
		for( int i = 0; i < GSConfiguration.mCatalog.tieredSpender.tiers.Count; i ++ )
		{
			if( GSConfiguration.mCatalog.tieredSpender.tiers[ i ].triggerValue > GSConfiguration.mCatalog.tieredSpender.playerValue )
			{
				return GSConfiguration.mCatalog.tieredSpender.tiers[i];
			}
		}

		return null;
	}

	#endregion

	//================================================================================================
	#region ITEM
	void PopulateItems()
	{
		for( int i = 0; i < GSConfiguration.mCatalog.tieredSpender.tiers.Count; i ++ )
		{
			TieredSpender.Tier tier = GSConfiguration.mCatalog.tieredSpender.tiers[ i ];

			UiTieredSpenderItem item = Utilities.Instantiate< UiTieredSpenderItem > ( _TierItem.gameObject, "TierItem_" + i, _ItemTable.transform );

			item.gameObject.SetActive( true );

			item.Init( GSConfiguration.mCatalog.tieredSpender.tiers[ i ] );

			// The lambda captures the per-iteration local tier, so each item's button opens its
			// own tier in the popup rather than the last one.
			UIEventListener.Get(item._MoreBtn).onClickBegin += delegate (GameObject go) {
				_InfoPopUp.Init( tier );
			};
		}

		_ItemTable.DelayedReposition( null );
	}

	void HandleOtherUiShown()
	{
		GuiSingleton<UIStore>.Instance.OnShow -= HandleOtherUiShown;
		GuiSingleton<UiMainMenu>.Instance.OnShow -= HandleOtherUiShown;

		Hide( true );
	}

	protected override void OnHidden()
	{
		base.OnHidden();

		// Destroying the generated rows and bar pieces here keeps OnShown from stacking a second
		// set on the next visit.
		NGUITools.DestroyChildren( _ItemTable.transform );

		NGUITools.DestroyChildren( mProgressBarData._Table.transform );

		mProgressBarData._BarWidgets.Clear();

		mBarActiveIndex = -1;

		// Reset so that on the next PopulateItems one item can again claim the current-tier
		// highlight.
		UiTieredSpenderItem._TierSelected = false;

		if( mUpdateTimeRoutine != null )
		{
			StopCoroutine( mUpdateTimeRoutine );
			mUpdateTimeRoutine = null;
		}

		mProgressBarData._FinalTierWidget._NextTierValue.gameObject.SetActive( false );
	}

	#endregion

	//================================================================================================

	public void CloseBtnClicked()
	{
		// Shows the main menu and restores the top bar that OnShown hid, then hides this page.
		GuiSingleton<UiMainMenu>.Instance.Show( true );

		GuiSingleton<UiTopBar>.Instance.Show( true );

		Hide( true );
	}
}
