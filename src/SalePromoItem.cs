/*
 * Shows one reward of a sale offer. Init stores the reward, puts a copy of the loading cursor
 * under the icon, hides the plus sign on the last entry and starts FetchIcon. After a one-second
 * wait, FetchIcon requests the icon texture by URL and fills the count label. OnItemtextureLoaded
 * swaps in the texture and hides the cursor once a Texture arrives.
 */
using System.Collections;
using UnityEngine;
using SelneRa.Promotion.Sale;

public class SalePromoItem : MonoBehaviour 
{
	
	public UILabel _Count = null;
	public UILabel _PlusSymbol = null;
	public UITexture _Icon = null;

	GameObject mLoadingCursor = null;

	SalePromoRewards mReward = null;

	public void Init(SalePromoRewards inReward, bool isLastIem, GameObject loadingCursor)
	{
		mReward = inReward;
        mLoadingCursor = Utilities.AddChild(_Icon.transform, loadingCursor);
		
		if( _PlusSymbol != null )
			_PlusSymbol.gameObject.SetActive(!isLastIem);

		mLoadingCursor.SetActive(true);
		StartCoroutine(FetchIcon());
	}

	IEnumerator FetchIcon()
	{
		yield return new WaitForSeconds(1.0f);
		SelneRa.ResourceManager.LoadURL(mReward.IconPath,
			new System.Action<SelneRa.ResourceEvent, string, System.Object, System.Object>(OnItemtextureLoaded),
			SelneRa.ResourceManager.ResourceType.Texture, null, false, false);

		if (mReward.Type.Equals("Energy"))
		{
			// Energy counts are shown as hours, so a Count of 3 reads "3hr".
			_Count.text = mReward.Count + "hr";
		}
		else
		{
			_Count.text = mReward.Count.ToString();
		}
	}

	void OnItemtextureLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if(inEvent == SelneRa.ResourceEvent.COMPLETE)
		{
			if(inObject != null && inObject is Texture)
			{
				_Icon.mainTexture = inObject as Texture;
				// The cursor stays visible if loading does not complete or yields something other
				// than a Texture.
				mLoadingCursor.SetActive(false);
			}
		}
	}
}
