/*
 * Serializable track data for vector and color keys, each holding a duration, a key array and a
 * curve, with a Clone that copies the key array and rebuilds the curve from its keys.
 */
using System;
using UnityEngine;

namespace SelneRa.UI.Animations
{
	[Serializable]
	public class AnimData
	{
		public float _Duration = 0f;
		public Vector3[] _Keys = null;
		public AnimationCurve _Curve = null;

		/// <summary>
		/// Both _Keys and _Curve must be non-null before cloning.
		/// </summary>
		public virtual AnimData Clone()
		{
			AnimData animData = new AnimData();
			animData._Duration = this._Duration;
			animData._Keys = new Vector3[this._Keys.Length];
			this._Keys.CopyTo(animData._Keys, 0);
			animData._Curve = new AnimationCurve();
			animData._Curve.keys = this._Curve.keys;
			return animData;
		}
	}//Data structure

	[Serializable]
	public class PositionAnimData : AnimData
	{
		public bool _UsePositionAsOffset = true;
		/// <summary>
		/// Hides the base Clone rather than overriding it, so it runs only through a
		/// PositionAnimData reference; it also copies _UsePositionAsOffset.
		/// </summary>
		public PositionAnimData Clone()
		{
			PositionAnimData animData = new PositionAnimData();
			animData._Duration = this._Duration;
			animData._Keys = new Vector3[this._Keys.Length];
			this._Keys.CopyTo(animData._Keys, 0);
			animData._Curve = new AnimationCurve();
			animData._Curve.keys = this._Curve.keys;
			animData._UsePositionAsOffset = this._UsePositionAsOffset;
			return animData;
		}
	}//PositionData

	[Serializable]
	public class ColorData
	{
		public float _Duration = 0f;
		public Color[] _Keys = null;
		public AnimationCurve _Curve = null;

		internal ColorData Clone()
		{
			ColorData colorData = new ColorData();
			colorData._Duration = this._Duration;
			colorData._Keys = new Color[this._Keys.Length];
			this._Keys.CopyTo(colorData._Keys, 0);
			colorData._Curve = new AnimationCurve();
			colorData._Curve.keys = this._Curve.keys;
			return colorData;
		}
	}//Color data
}
