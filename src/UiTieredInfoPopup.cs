/*
 * Builds the reward breakdown popup for one spending tier. Init rebuilds the table with one
 * activated copy of the row template per reward, then shows the panel, and OnShown lays the rows
 * out.
 */
using UnityEngine;
using BRADADEX.WebService;
using SelneRa;

public class UiTieredInfoPopup : GuiPanel
{
	//Instances
	public GameObject _TierRewardsTemplate;
	public UITable _Table;

	//================================================================================================
	//Functions

	public void Init( TieredSpender.Tier tier )
	{
		// Remove rows of any tier shown before, keeping the template.
		for( int i = _Table.transform.childCount - 1; i >= 0; i -- )
		{
			Transform child = _Table.transform.GetChild( i );
			if( child.gameObject == _TierRewardsTemplate )
				continue;
			// Detaching before Destroy takes the row out of the table at once, since Destroy only
			// removes it at the end of the frame; walking backwards keeps the remaining indices
			// valid.
			child.parent = null;
			Destroy( child.gameObject );
		}

		if( tier.rewards.items != null )
		{
			for( int i = 0; i < tier.rewards.items.Length; i ++ )
			{ 
				GameObject item = Utilities.AddChild( _Table.transform, _TierRewardsTemplate );
				item.SetActive( true );
			}
		}

		if( tier.rewards.currencies != null )
		{
			for( int i = 0; i < tier.rewards.currencies.Count; i ++ )
			{ 
				GameObject item = Utilities.AddChild( _Table.transform, _TierRewardsTemplate );
				item.SetActive( true );
			}
		}

		// Energy and unbounded energy add one row each, however large the amount.
		if( tier.rewards.energy != null )
		{
			GameObject item = Utilities.AddChild( _Table.transform, _TierRewardsTemplate );
			item.SetActive( true );
		}

		if( tier.rewards.unboundedEnergy != null )
		{
			GameObject item = Utilities.AddChild( _Table.transform, _TierRewardsTemplate );
			item.SetActive( true );
		}

		Show( true );
	}

	//================================================================================================

	protected override void OnShown()
	{
		base.OnShown();

		_Table.Reposition();
	}
}
