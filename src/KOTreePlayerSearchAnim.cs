/*
 * Gives each avatar slot a random bot sprite before the search animation plays, and raises a
 * callback when the found animation completes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class KOTreePlayerSearchAnim : MonoBehaviour 
{
	public UISprite[] _PlayerImages;			// presently avatars are of same size, else pivot point needs to be made adjustments.

	public Anim3D _Anim;
	public UITexture _PlayerFinalTexture;

	public List<string>	_BotImages = new List<string>();

    public Action OnFoundAnimComplete;

	void Awake () 
	{		
		foreach( var image in _PlayerImages )
		{		
			// Removing each pick keeps sprites distinct, so the pool needs at least as many names
			// as there are images; the last image then repeats the first.
			int randomIndex = UnityEngine.Random.Range( 0, _BotImages.Count );
			image.spriteName = _BotImages[ randomIndex ];
			_BotImages.RemoveAt( randomIndex );
		}
		_PlayerImages[ _PlayerImages.Length - 1 ].spriteName = _PlayerImages[ 0 ].spriteName;
	}

    public void OnFoundAnimCompleted()
    {
        if( OnFoundAnimComplete != null )
        {
            OnFoundAnimComplete();
        }
    }
}
