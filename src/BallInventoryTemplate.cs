/*
 * Shows a ball item's tier and, if the player owns the item, an upgrade progress bar filled with
 * the ratio of the upgrade cost at the owned level to the cost at the next level.
 */
using UnityEngine;
using BRADADEX;
using BRADADEX.WebService;
using SelneRa.VFX;

public class BallInventoryTemplate : MonoBehaviour
{
	public CGWidget _BallItem;
	public UILabel _ProgressValue;
	public UIProgressBar _ProgressBar;

	public void InitItem(GameItem item)
	{
		_BallItem.SetText(item.minTier.ToString(), true);

		foreach (var itm in UserData.pPlayer.inventory)
		{
			if (item._id == itm.Value._id)
			{
				_ProgressBar.gameObject.SetActive(true);
				// Each inventory entry with a matching id overwrites the bar, so the last match
				// wins. For example, costs of 200 at the current level and 500 at the next give
				// 0.4 and the label "200/500".
				_ProgressBar.value = (float)GSEquipment.GetSoftCurrencyCostRequiredToUpgrate(item.upgradePath, itm.Value.level, GSConfiguration.mCatalog) /
				(float)GSEquipment.GetSoftCurrencyCostRequiredToUpgrate(item.upgradePath, itm.Value.level + 1, GSConfiguration.mCatalog);
				_ProgressValue.text = GSEquipment.GetSoftCurrencyCostRequiredToUpgrate(item.upgradePath, itm.Value.level, GSConfiguration.mCatalog) + "/" +
				GSEquipment.GetSoftCurrencyCostRequiredToUpgrate(item.upgradePath, itm.Value.level + 1, GSConfiguration.mCatalog);
			}
		}
	}
}
