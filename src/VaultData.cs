using System;

/// <summary>
/// One item of the vault: a video that the player unlocks. OnDataChanged is raised when the item
/// is locked or unlocked, so its slot can redraw.
/// </summary>
[Serializable]
public class VaultData
{
	public int id;
	public string title;
	public string description;
	public string videoPath;

	private bool mLocked = true;

	public event Action OnDataChanged;

	public bool locked
	{
		get { return mLocked; }
		set
		{
			if (mLocked == value)
			{
				return;
			}
			mLocked = value;
			if (OnDataChanged != null)
			{
				OnDataChanged();
			}
		}
	}
}
