/*
 * Fills an achievement notification from a Notification, using _ChallengeID as the title,
 * _ChallengeText as the description and _TexturePath as the image URL, and shrinks it to 85
 * percent on iPhone X.
 */
using UnityEngine;
using SelneRa;

public class UiAchievementNotification : NotificationsBase
{
	public UILabel _Title;
	public UILabel _Description;
	public UITextureDownloader _Texture;

    private void Awake()
    {
    }

	public void Init(Notification inData)
	{
		_Notification = inData;
		_Title.text = inData._ChallengeID;
		_Description.text = inData._ChallengeText;
		_Texture.pUrl = inData._TexturePath;
		if(MobileUtilities.IsIPhoneX())
		{
            transform.localScale = Vector3.one * 0.85f;  
            Debug.Log(transform.localScale);		
        }			
	}
}
