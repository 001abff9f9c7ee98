using UnityEngine;

/// <summary>
/// The arenas strip of the main screen: one widget per arena (Stage order), those up to the
/// player's arena tier open, the player's own arena marked, the rest locked. Initialize draws it
/// when the main screen has the player's data; DeInit clears the marks when the menu hides.
/// </summary>
public class ArenaSelection : MonoBehaviour
{
	/// <summary>
	/// One widget per arena; index 0 is the first arena (tier 1).
	/// </summary>
	public CGWidget[] _Arenas = new CGWidget[0];

	private int mCurrentArena = -1;

	public void Initialize()
	{
		mCurrentArena = UserData.pPlayer != null ? UserData.pPlayer.arenaTier - 1 : -1;

		for (int i = 0; i < _Arenas.Length; i++)
		{
			if (_Arenas[i] == null)
			{
				continue;
			}
			_Arenas[i].SetText(((Stage)i).ToString(), true);
			_Arenas[i].SetDisabled(i > mCurrentArena, true);
			_Arenas[i].SetSprite(i == mCurrentArena ? "ArenaSelected" : "Arena", true);
		}
	}

	public void DeInit()
	{
		mCurrentArena = -1;
		for (int i = 0; i < _Arenas.Length; i++)
		{
			if (_Arenas[i] != null)
			{
				_Arenas[i].SetSprite("Arena", true);
			}
		}
	}
}
