using UnityEngine;

namespace SelneRa
{
	/// <summary>
	/// Something the level waits for: its owner sets _IsReady once it has done its loading, and
	/// LevelInit reports the level ready when every wait list in it is.
	/// </summary>
	public class WaitList : MonoBehaviour, IWaitList
	{
		public bool _IsReady = false;

		public bool IsReady()
		{
			return _IsReady;
		}
	}
}
