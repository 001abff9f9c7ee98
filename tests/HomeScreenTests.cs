using System;
using System.IO;
using System.Reflection;
using BRADADEX.WebService;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>The home screen as a user meets it after the first-time tutorial match (issue 28): the onboarding chain
/// and the bag slot strip.</summary>
public class HomeScreenTests : IDisposable
{
	public HomeScreenTests()
	{
		TestGame.Reset();
		PlayerPrefs.Save();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		TestGame.SetStatic(typeof(Data), "mPersistent", null);
		TestGame.SetStatic(typeof(TutorialMatchManager), "mInstance", null);
		TestGame.SetStatic(typeof(SelneRa.UserNotifyManager), "mInstance", null);
		TutorialManager._TutorialsComplete = false;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	static T Field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	[Fact]
	public void AfterTheTutorialMatchTheStripShowsItsBagAndItsTutorialAndATappedSlotUnlocks()
	{
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));
		EngineLoop.Run(60);

		// The strip's four slots show the server's slots: the first holds the bronze bag, which starts the chain.
		UIBagSlotContainer strip = GuiSingleton<UiMainMenu>.Instance._MainMenu.GetComponentInChildren<UIBagSlotContainer>();
		Assert.Equal(UIBagSlotContainer._NumberOfBagSlots, strip._BagSlots.Length);
		UIBagSlot slot = strip._BagSlots[0];
		Assert.Equal("bag_bronze", slot.pGachaContent.gachaId);
		Assert.True(Field<GameObject>(slot, "mFilledState").activeInHierarchy);
		Assert.True(Field<GameObject>(strip._BagSlots[1], "mEmptyState").activeInHierarchy);
		Assert.Equal("gacha_slot_instruction_description", TutorialManager.Instance.pActiveTutorialName);

		// A tap on it opens the bag's details, whose unlock starts the bag's timer.
		slot.SendMessage("OnClick");
		UiBagDetail detail = null;
		Assert.True(EngineLoop.RunUntil(() => (detail = UnityEngine.Object.FindObjectOfType<UiBagDetail>()) != null, 120));
		detail.OnClickPurchase();
		Assert.True(EngineLoop.RunUntil(() => slot.pGachaContent.bagSlotState == BagSlotState.Unlocking, 120));
		Assert.Contains(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "startGachaUnlock");
		Assert.True(Field<GameObject>(slot, "mUnlockingState").activeInHierarchy);
	}
}
