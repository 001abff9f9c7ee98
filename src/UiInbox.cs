using UnityEngine;
using SelneRa;

/// <summary>
/// The inbox: the player's messages (UiMessages) and the count of unread ones shown on its
/// badge. ShowInbox opens it, loading the panel first when there is none yet.
/// </summary>
public class UiInbox : GuiSingleton<UiInbox>
{
	public const string _AssetPath = "inbox/Panel - Inbox";

	public UiMessages _MessagePanel;
	public UILabel _MessageCountLabel;
	public GameObject _MessageCountBadge;

	/// <summary>
	/// Unread messages; UiMessageItem lowers it as messages are read.
	/// </summary>
	public int _CurrentMessageCount = 0;

	private string mTab = string.Empty;

	public static void ShowInbox(string inTab)
	{
		if (HasInstance())
		{
			Instance.mTab = inTab;
			Instance.Show(true);
			return;
		}

		UiLoadingCursor.Show(true);
		ResourceManager.Load(_AssetPath, OnInboxLoaded, ResourceManager.ResourceType.Object, inTab);
	}

	private static void OnInboxLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		UiLoadingCursor.Show(false);
		if (inEvent == ResourceEvent.COMPLETE)
		{
			UiInbox inbox = Utilities.Instantiate<UiInbox>(inObject, "Panel - Inbox", Singleton<GuiManager>.Instance._StatePanels);
			inbox.mTab = inUserData as string;
			inbox.Show(true);
		}
	}

	/// <summary>
	/// Sets the unread count and its badge (hidden at 0).
	/// </summary>
	public void UpdateMessagesCount(int inCount)
	{
		_CurrentMessageCount = Mathf.Max(0, inCount);

		if (_MessageCountLabel != null)
		{
			_MessageCountLabel.text = _CurrentMessageCount.ToString();
		}
		if (_MessageCountBadge != null)
		{
			_MessageCountBadge.SetActive(_CurrentMessageCount > 0);
		}
	}

	public string pTab { get { return mTab; } }
}
