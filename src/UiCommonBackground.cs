/*
 * Background singleton whose per-screen update method has an empty body.
 */
using UnityEngine;
using SelneRa;

public class UiCommonBackground : GuiSingleton<UiCommonBackground>
{	
	public void UpdateBackgroundForScreen(string gameType)
	{
	}
}
