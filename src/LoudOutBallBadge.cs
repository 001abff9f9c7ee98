using BRADADEX.WebService;
using TalmeVia.UI.BallLoadOuts;
using UnityEngine;

/// <summary>
/// The rarity badges of the loadout balls: each badge's background takes the colour of its ball's
/// rarity and its label the level the player owns the ball at.
/// </summary>
public class LoudOutBallBadge : MonoBehaviour
{
	public LoudOut[] _LoudOuts;

	public Color _CommonColor = new Color(0.6f, 0.6f, 0.6f, 1f);
	public Color _RareColor = new Color(0.2f, 0.5f, 1f, 1f);
	public Color _EpicColor = new Color(0.6f, 0.2f, 0.9f, 1f);
	public Color _LegendaryColor = new Color(1f, 0.6f, 0.1f, 1f);

	/// <summary>
	/// Fills every badge from the ball its loadout slot shows.
	/// </summary>
	public void Init()
	{
		if (_LoudOuts == null)
		{
			return;
		}

		for (int i = 0; i < _LoudOuts.Length; i++)
		{
			BallTemplate ball = _LoudOuts[i]._BallTemplate;
			if (ball == null || ball.pGameItemData == null)
			{
				continue;
			}

			GameItem item = ball.pGameItemData;
			SetBadgeBkgColor(_LoudOuts[i]._BadgeBkg, item.rarity);

			if (_LoudOuts[i]._BadgeLevel != null)
			{
				int level = 1;
				if (UserData.pPlayer != null && UserData.pPlayer.inventory != null && UserData.pPlayer.inventory.ContainsKey(item._id))
				{
					level = UserData.pPlayer.inventory[item._id].level;
				}
				_LoudOuts[i]._BadgeLevel.text = level.ToString();
			}
		}
	}

	public void SetBadgeBkgColor(UISprite inBadge, Rarity inRarity)
	{
		if (inBadge != null)
		{
			inBadge.color = GetColor(inRarity);
		}
	}

	public Color GetColor(Rarity inRarity)
	{
		switch (inRarity)
		{
			case Rarity.Rare:
				return _RareColor;
			case Rarity.Epic:
				return _EpicColor;
			case Rarity.Legendary:
				return _LegendaryColor;
			default:
				return _CommonColor;
		}
	}
}
