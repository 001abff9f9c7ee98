/*
 * Maps reward types to the scene objects that display them, for one reward slot picked by _Index.
 * GetObjectByRewardType returns the object of the first mapping with that type; otherwise it logs
 * an error and returns null.
 */
using System;
using UnityEngine;

namespace SelneRa.Promotion.Sale
{
	[Serializable]
	public class SaleItemMapping
	{
		public GameObject _Object;
		public SalePromoItemData.SaleRewardType _RewardType = SalePromoItemData.SaleRewardType.AvatarItems;
	}

	public class SaleItemMappings : MonoBehaviour
	{
		public int _Index = 0;
		public SaleItemMapping[] _Mappings;

		public GameObject GetObjectByRewardType(SalePromoItemData.SaleRewardType rewardType)
		{
			for (int I = 0; I < _Mappings.Length; I++)
			{
				if (_Mappings[I]._RewardType == rewardType)
				{
					return _Mappings[I]._Object;
				}
			}

			Debug.LogError("Object not found for " + rewardType);
			return null;
		}
	}
}
