using System;
using System.IO;
using System.Reflection;
using BRADADEX.WebService;
using GameSparks.Core;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The set-up the test classes share: a clean engine and server, a server data folder of the test's own,
/// the start-up's login path and the UI root.</summary>
internal static class TestGame
{
	/// <summary>No objects, no requests, no prefs, and no handlers of earlier scenes' objects on the game's static events.</summary>
	internal static void Reset()
	{
		EngineLoop.Reset();
		GSLocalServer.Reset();
		PlayerPrefs.DeleteAll();
		// The audio settings are read from the prefs once and kept: the next read takes them from the cleared prefs.
		SetStatic(typeof(SelneRa.AudioController), "mIsLoaded", false);
		// A match left under way keeps the match clock started: the next run of the game starts with it stopped.
		QuestTimer.Reset(0f);
		// A match left running by an earlier test, and the friends' notification switch, start as a new process has them.
		SetStatic(typeof(MatchLogic), "initialized", false);
		SetStatic(typeof(SelneRa.FriendManager), "mCanShowNotification", false);
		// A settings panel left open keeps the input it holds.
		BRADADEX.UI.SettingsPanel.isBlockingInput = false;
		foreach (Type t in typeof(GuiManager).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !t.ContainsGenericParameters && f.GetValue(null) is Delegate d)
				{
					Delegate kept = null;
					foreach (Delegate h in d.GetInvocationList())
						if (!(h.Target is UnityEngine.Object o) || o != null)
							kept = Delegate.Combine(kept, h);
					f.SetValue(null, kept);
				}
				else if (!t.ContainsGenericParameters && f.GetValue(null) is System.Collections.IList list && f.FieldType.IsGenericType && typeof(Delegate).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					for (int i = list.Count - 1; i >= 0; i--)
						if (((Delegate)list[i]).Target is UnityEngine.Object o && o == null)
							list.RemoveAt(i);
	}

	internal static void SetStatic(Type type, string name, object value)
	{
		type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
	}

	/// <summary>The player's data is a static of UserData: the next test starts without a loaded player.</summary>
	internal static void ClearUserData()
	{
		SetStatic(typeof(UserData), "mInstance", null);
	}

	/// <summary>Objects of earlier scenes stay subscribed to these static events (BannerNotificationManager,
	/// BlitzPreMatchLogic never leave them).</summary>
	internal static void ClearStaticEvents()
	{
		SetStatic(typeof(GuiPanel), "OnAnyPanelShow", null);
		SetStatic(typeof(SelneRa.ConnectivityMonitor), "OnInternetStateChange", null);
	}

	/// <summary>The game's state in memory as a new process starts with it; the prefs and the server's answers stay (the
	/// prefs are read back from their file at the start).</summary>
	internal static void NewProcess()
	{
		ClearStaticEvents();
		ClearUserData();
		SetStatic(typeof(Data), "mPersistent", null);
		SetStatic(typeof(TutorialMatchManager), "mInstance", null);
		SetStatic(typeof(SelneRa.UserNotifyManager), "mInstance", null);
		SetStatic(typeof(UIPlayerProfile), "mInstance", null);
		SetStatic(typeof(BRADADEX.UI.SettingsPanel), "mPanelOpenCount", 0);
		TutorialManager._TutorialsComplete = false;
		SelneRa.UiConsole.pEnableConsole = false;
		// The bag tutorial's second pass, which an earlier run may have reached, starts as a new process has it.
		SetStatic(typeof(GachaTutorial), "mSecondGachaTutorial", false);
	}

	/// <summary>The tutorials named count as finished on this device: the home screen shows once "Congrats" is.</summary>
	internal static void FinishedTutorials(params string[] names)
	{
		PlayerPrefs.SetString(TutorialManager.COMPLETED_TUTORIALS_KEY, names.ToJson());
		PlayerPrefs.Save();
	}

	/// <summary>A temp copy of the shipped server answers, which the GameSparks stand-in is pointed at.</summary>
	internal static string CopyServerData(string prefix)
	{
		string dir = Path.Combine(Path.GetTempPath(), prefix + "-gs-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "GameSparks", "data"), "*.json"))
			File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
		Environment.SetEnvironmentVariable(GSLocalServer.DataPathVariable, dir);
		return dir;
	}

	internal static void DropServerData(string dir)
	{
		Environment.SetEnvironmentVariable(GSLocalServer.DataPathVariable, null);
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}

	internal static void Answer(string dir, string name, string json)
	{
		File.WriteAllText(Path.Combine(dir, name + ".json"), json);
	}

	/// <summary>Changes the scriptData of the configuration answer in dir.</summary>
	internal static void Configuration(string dir, Action<JObject> change)
	{
		string file = Path.Combine(dir, "systemGetConfiguration.json");
		JObject answer = JObject.Parse(File.ReadAllText(file));
		change((JObject)answer["scriptData"]);
		File.WriteAllText(file, answer.ToString());
	}

	internal static bool Configure()
	{
		bool? done = null;
		GSConfiguration.GetConfiguration(ok => done = ok);
		EngineLoop.RunUntil(() => done.HasValue, 10);
		return done == true;
	}

	/// <summary>The start-up path: device login, configuration, the article catalogue built from it, then the user data.</summary>
	internal static void Login()
	{
		bool? loggedIn = null;
		GSAuthentication.DeviceLogin(ok => loggedIn = ok);
		EngineLoop.RunUntil(() => loggedIn.HasValue, 10);
		Assert.True(loggedIn);
		Assert.True(Configure());
		ArticleCatalogue.Load();
		UserData.Load();
		Assert.NotNull(UserData.pInstance);
	}
}
