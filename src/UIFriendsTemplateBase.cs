using UnityEngine;
using BRADADEX;
using BRADADEX.PlayWithFriends.UI;

/// <summary>
/// A row of the friends lists (a Facebook friend, a random player to add, a request): shows one
/// player's name, medals and level, and keeps that player's data for the row's tap.
/// </summary>
public class UIFriendsTemplateBase : MonoBehaviour, IFriendTemplate
{
	public UILabel _NameLabel;
	public UILabel _MedalsLabel;
	public UILabel _LevelLabel;

	public RemotePlayerData pPlayerData { get; set; }

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public virtual void UpdateTemplate(RemotePlayerData playerData)
	{
		pPlayerData = playerData;
		if (playerData == null)
		{
			return;
		}

		if (_NameLabel != null)
		{
			_NameLabel.text = playerData.displayName;
		}
		if (_MedalsLabel != null)
		{
			_MedalsLabel.text = playerData.medals.ToString();
		}
		if (_LevelLabel != null)
		{
			_LevelLabel.text = playerData.level.ToString();
		}
	}
}
