using UnityEngine;
using SelneRa.UI;

/// <summary>
/// A player's picture (and name) on the HUD and in the pre-match.
/// </summary>
public class UIHUDPlayerPic : MonoBehaviour
{
	public UIProfilePictureBase _ProfilePic;
	public UILabel _Name;

	public UIProfilePictureBase ProfilePic
	{
		get { return _ProfilePic; }
	}

	/// <summary>
	/// Shows the player: its picture when it has one, else the picture of its user id.
	/// </summary>
	public void Set(KOTournamentPlayer player)
	{
		if (player == null)
		{
			return;
		}
		if (_Name != null)
		{
			_Name.text = player.Name;
		}
		if (_ProfilePic != null)
		{
			if (player.pAvatarPicture != null)
			{
				_ProfilePic.SetTexture(player.pAvatarPicture);
			}
			else
			{
				_ProfilePic.UserID = player.UserID;
			}
		}
	}
}
