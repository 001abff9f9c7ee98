/*
 * Holds, as a Unity asset made from the editor's Create menu, a list of UI color sets, each tagged
 * with a rarity.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class RarityColorData : ScriptableObject {
	
	public List<RareColorData> _ColorData;
}

/// <summary>
/// Being serializable lets Unity store and edit each entry inside that asset's list.
/// </summary>
[System.Serializable]
public class RareColorData {

	public BRADADEX.WebService.Rarity _Rarity;
	public Color _ColorCard;
	public Color _ColorBagGlow;
	public Color _ColorBottomGlow;
	public Color _ColorBackgroundTop;
	public Color _ColorBackgroundBottom;
	public Color _ColorBagBigGlow;
	public Color _ColorFlareGreen;
	public Color _ColorFlareBlue;
	public Color _ColorProFlare;
	public Color _ColorLineGlow;
}
