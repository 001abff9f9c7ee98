using UnityEngine;

/// <summary>
/// A profile picture shown on a renderer in the 3D scene (the cut scenes' player boards).
/// </summary>
public class UIProfilePicture3D : SelneRa.UI.UIProfilePictureBase
{
	public Renderer _Renderer;

	public override void SetTexture(Texture inTexture)
	{
		Renderer target = _Renderer != null ? _Renderer : GetComponent<Renderer>();
		if (target != null && target.material != null)
		{
			target.material.mainTexture = inTexture;
		}
	}
}
