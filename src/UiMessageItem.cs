using UnityEngine;

using SelneRa;
using static SelneRa.WSMessaging;

public class UiMessageItem : MonoBehaviour
{
    public UILabel	_Message;		// Message name
    public UILabel	_ButtonText;	// Button Name
    
    SegmentData		mSegmentData;	// Data segment for current item

    public UITextureDownloader _Icon;

    /// <summary>
    /// Creates the view of the item.
    /// </summary>
    /// <param name="segmentData">Message text, button text and associated URL</param>

    internal void Init(SegmentData segmentData)
    {
        mSegmentData = segmentData;
        _Message.text = segmentData.GetMessage();
        _ButtonText.text = segmentData.buttonText;
        _Icon.pUrl = segmentData.imageURL;
    }

    /// <summary>
    /// Destroyes the view if user viewed. Marks the item as viewed
    /// </summary>

    public void OnClickView()
    {
        if (mSegmentData.messageType == MessageType.Redirect)
        {
            Application.OpenURL(mSegmentData.userData);
        }

        UiInbox inbox = GuiSingleton<UiInbox>.Instance;
        
        // The message id doubles as a PlayerPrefs key; any stored value marks it read, so
        // UiMessages skips it on the next fetch.
        PlayerPrefs.SetInt(mSegmentData.id, 1);
        
        // Deactivating first lets the grid reposition without this item before it is destroyed at
        // the end of the frame.
        gameObject.SetActive(false);
        
        inbox._MessagePanel._Grid.Reposition();
        inbox._CurrentMessageCount--;

        inbox.UpdateMessagesCount(inbox._CurrentMessageCount);

        GameObject.Destroy(gameObject);
    }
}
