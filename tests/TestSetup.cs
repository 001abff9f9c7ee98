using System;
using System.IO;
using System.Runtime.CompilerServices;

/// <summary>Each test run keeps its PlayerPrefs file in a folder of its own.</summary>
static class TestSetup
{
	[ModuleInitializer]
	internal static void Init()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
	}
}
