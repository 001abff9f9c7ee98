/*
 * Fills a score popup's text meshes, material tints and effects from one SetValues call. The score
 * is always written, while the multiplier text and the multiplied final score appear only when the
 * multiplier is above 1. Glow effects play the given animation, and the renderer's materials take
 * the texture and a star-based tint. Background effects replay only on request, and
 * HandleBonusShotAnimEnd destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreParticles3D : BaseBehaviour
{
	public TextMesh[] 			_Score;
	public TextMesh[] 			_Multiplier;
	public TextMesh[] 			_FinalScore;
	public Renderer				_Renderer;
	public List<Anim3D>			_GlowEffects;
	public List<Anim3D>			_BkgEffects;
	public List<Color>			_ColorData;

	public Anim3D				_FlyAnimComp;

	/// <summary>
	/// Star counts map to a 1-based index, e.g. 2 stars gives _ColorData[1]; zero, negative or
	/// out-of-range counts give Color.clear.
	/// </summary>
	private Color GetColor(int inStarsRange) {
		if (_ColorData != null && inStarsRange > 0 && _ColorData.Count >= inStarsRange) {
			return _ColorData [inStarsRange - 1];
		}
		return Color.clear;
	}

	public void SetValues(int inScore, int inMultiplier, string inAnimName, Texture inTexture = null, bool inRepeatEffects = false, int inStarsCollected = -1, bool inFreeKick = false)
	{
		if (_Score != null && _Score.Length > 0) {
			for (int ii = 0; ii < _Score.Length; ii++) {				
				_Score [ii].text = inScore.ToString ();
                if (inStarsCollected > 0)
                {
                    _Score[ii].color = GetColor(inStarsCollected);
                }
			}	
		}

		if(_Multiplier != null && _Multiplier.Length > 0)
		{
			for (int ii = 0; ii < _Multiplier.Length; ii++) {				
				if (inMultiplier > 1) {
					// With a multiplier above 1, the fly animation plays once per multiplier text
					// and again at the end of SetValues.
					if (_FlyAnimComp != null) {
						_FlyAnimComp.PlayDefaultAnim ();
					}

					_Multiplier [ii].gameObject.SetActive (true);	
					_Multiplier [ii].text = inMultiplier.ToString () + "x";
				} else {
					_Multiplier [ii].gameObject.SetActive (false);
				}
			}
		}

		if (inMultiplier > 1 && _FinalScore != null && _FinalScore.Length > 0) {
			for (int ii = 0; ii < _FinalScore.Length; ii++) {
				_FinalScore [ii].gameObject.SetActive (true);	
				_FinalScore [ii].text = (inMultiplier * inScore).ToString ();
			}	
		} else {
			for (int ii = 0; ii < _FinalScore.Length; ii++) {
				_FinalScore [ii].gameObject.SetActive (false);		
			}
		}

		if (_GlowEffects != null && _GlowEffects.Count > 0) {
			_GlowEffects.ForEach(p => { p.Play(inAnimName);
			});
		}

		// Without a texture, the renderer is hidden unless this is a free kick, in which case it
		// keeps its current visibility. The tint comes from the star count, so the default of -1
		// gives Color.clear.
		if (_Renderer != null && _Renderer.materials != null && _Renderer.materials.Length > 0) {
			if (inTexture != null) {
				_Renderer.gameObject.SetActive (true);
				for (int ii = 0; ii < _Renderer.materials.Length; ii++) {	
					if (_Renderer.materials [ii].HasProperty ("_MainTex")) {
						_Renderer.materials [ii].SetTexture ("_MainTex", inTexture);
					}

					if (_Renderer.materials [ii].HasProperty ("_TintColor")) {
                        _Renderer.materials[ii].SetColor("_TintColor", GetColor(inStarsCollected));						
					}
				}	
			} else if(!inFreeKick) {
				_Renderer.gameObject.SetActive (false);
			}
		}

		if (inRepeatEffects) {
			if (_BkgEffects != null && _BkgEffects.Count > 0) {
				_BkgEffects.ForEach (p => { p.Play (inAnimName);
				});
			}			
		}

		if (_FlyAnimComp != null) {
			_FlyAnimComp.PlayDefaultAnim ();
		}
	}

	public void HandleBonusShotAnimEnd()
	{
		Destroy (gameObject);
	}
}
