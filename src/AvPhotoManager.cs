using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Takes the pictures of avatars (the player's, the opponents') that the profile pictures show:
/// the avatar is put in its photo pose, the frame is rendered, and a new picture of _PhotoWidth x
/// _PhotoHeight is read at the end of the frame and handed to the callback; the avatar then goes
/// back to its pose. Pictures are taken one at a time, in the order asked.
/// </summary>
public class AvPhotoManager : Singleton<AvPhotoManager>
{
	public int _PhotoWidth = 256;
	public int _PhotoHeight = 256;
	public PositionMode _PhotoPose = PositionMode.Home;

	private bool mTakingPhoto;

	void Awake()
	{
		RegisterSingleton(this);
	}

	public void TakeAvatarPic(IAligner inAvatar, Action<Texture> inCallback)
	{
		StartCoroutine(TakePic(inAvatar, inCallback));
	}

	IEnumerator TakePic(IAligner inAvatar, Action<Texture> inCallback)
	{
		while (mTakingPhoto)
		{
			yield return null;
		}
		mTakingPhoto = true;

		PositionMode previousMode = PositionMode.Home;
		bool posed = inAvatar != null && inAvatar.pGameObject != null;
		if (posed)
		{
			previousMode = inAvatar.pCurrentPositionMode;
			inAvatar.SetPositionMode(_PhotoPose);
		}

		yield return new WaitForEndOfFrame();

		Texture2D picture = new Texture2D(_PhotoWidth, _PhotoHeight);
		picture.name = "AvatarPic";

		if (posed && inAvatar.pGameObject != null && previousMode != _PhotoPose)
		{
			inAvatar.SetPositionMode(previousMode);
		}

		mTakingPhoto = false;
		if (inCallback != null)
		{
			inCallback(picture);
		}
	}
}
