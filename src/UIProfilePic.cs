/*
 * Holds inspector references to one UI texture and one UI sprite.
 */
using UnityEngine;
using SelneRa;

public class UIProfilePic : MonoBehaviour
{
	public UITexture _Texture;
	public UISprite _Sprite;
}
