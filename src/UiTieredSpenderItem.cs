/*
 * Shows one tier row on the tiered-spender page. Init ticks the row if the player has reached the
 * tier, highlights it if it is the first unreached tier, and fills its prize table with one card
 * per currency, item and energy reward.
 */
using UnityEngine;
using BRADADEX.WebService;

public class UiTieredSpenderItem : MonoBehaviour
{
	//Instances
	public GameObject _CheckGroup;
	public GameObject _MoreBtn;
	public UILabel _TierGoal;
	public UITable _PrizeTable;
	public UICard _Card;
	public UISprite _CurrentTier;
	public Color _CurrentTierColor = Color.yellow;

	TieredSpender.Tier mTier;

	/// <summary>
	/// Shared by every item, so in one population pass only the first unreached tier gets the
	/// highlight; UiTieredSpender resets it when the page hides. E.g. with triggers 100, 300, 1000
	/// and 200 spent, 100 is skipped as reached, 300 claims the flag and 1000 is passed over.
	/// </summary>
	public static bool _TierSelected = false;

	//================================================================================================

	public void Init( TieredSpender.Tier tier )
	{
		mTier = tier;

		_CheckGroup.SetActive( tier.triggerValue <= GSConfiguration.mCatalog.tieredSpender.playerValue );

		_TierGoal.text = tier.triggerValue.ToString();

		if( !_TierSelected )
		{
			_TierSelected = tier.triggerValue > GSConfiguration.mCatalog.tieredSpender.playerValue;

			if( _TierSelected )
			{
				_CurrentTier.color = _CurrentTierColor;
			}
		}

		SetupPrize();
	}

	void SetupPrize()
	{
		if( mTier.rewards.currencies != null )
		{
			foreach( Currencies type in mTier.rewards.currencies.Keys )
			{
				string itemName = null;

				if( type == Currencies.hardCurrency )
				{
					itemName = "storeicons/GoldPack1";
				}

				// Soft currency and VIP points share one icon; any other currency type passes a
				// null asset id.
				if( type == Currencies.softCurrency )
				{
					itemName = "storeicons/CashStack";
				}

				if( type == Currencies.vipPoints )
				{
					itemName = "storeicons/CashStack";
				}

				InstantiateCard( itemName, mTier.rewards.currencies[ type ] , 5, null );
			}
		}

		if( mTier.rewards.items != null )
		{
			for( int i = 0 ; i < mTier.rewards.items.Length ; i++ )
			{
				Rewards.Item reward = mTier.rewards.items[i];

				InstantiateCard( reward.id , reward.qty );
			}
		}

		if( mTier.rewards.energy != null)
		{
			string itemName = "storeicons/10Energies";

			InstantiateCard( itemName , mTier.rewards.energy, 5 );
		}

		_PrizeTable.repositionNow = true;
	}

	void InstantiateCard( string assetId, int? noOfItem = null, int? cardLevel = null, int? progressValue = null )
	{
		UICard card = Utilities.Instantiate<UICard>( _Card.gameObject, "TierCard_" + assetId, _PrizeTable.transform );
		
		card.Init( UICard.CardName.TIERSPENDER );
		
		card.SetItemsInCard( assetId, noOfItem, cardLevel, progressValue.HasValue ? (float?)progressValue.Value : null );

		//Check Tick
		card.ShowTick( mTier.triggerValue <= GSConfiguration.mCatalog.tieredSpender.playerValue );
	}
}
