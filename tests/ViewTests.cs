using System;
using SelneRa;
using UnityEngine;
using Xunit;

/// <summary>Views from the start: a panel loaded from its shipped prefab file and cloned into the UI, and clones that
/// take no handler of their template.</summary>
public class ViewTests : IDisposable
{
	public ViewTests()
	{
		TestGame.Reset();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void EnergyPanelOpensFromItsPrefabUnderTheStatePanelsWithThePlayersLives()
	{
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));
		LivesRefillPanel.ShowEnergyPanel();
		EngineLoop.Run(3);
		Transform panel = Singleton<GuiManager>.Instance._StatePanels.Find("BuyLives");
		Assert.NotNull(panel);
		LivesRefillPanel lives = panel.GetComponent<LivesRefillPanel>();
		Assert.True(lives.gameObject.activeInHierarchy);
		Assert.Equal(EnergyManager.GetInstance().EnergyCount.ToString(), lives._CurrentLivesLabel.text);
		Assert.Same(panel.Find("Lives/CurrentLives").GetComponent<UILabel>(), lives._CurrentLivesLabel);
		// The prefab asset itself is in no scene.
		Assert.Single(Array.FindAll(UnityEngine.Object.FindObjectsOfType<LivesRefillPanel>(), p => p.name == "BuyLives"));
	}
}
