/*
 * Groups a ball template with its badge background sprite and level label.
 */
using UnityEngine;
using BRADADEX.UI;

namespace TalmeVia.UI.BallLoadOuts
{
	[System.Serializable]
	public struct LoudOut {
		public BallTemplate _BallTemplate;
		public UISprite _BadgeBkg;
		public UILabel _BadgeLevel;
	}
}
