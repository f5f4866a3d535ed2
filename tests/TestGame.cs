using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's game afresh for a test: empty saved data, logs cleared.</summary>
public static class TestGame
{
	/// <summary>Where the game's requests go; a closed port unless a test starts the server stand-in.</summary>
	public static string ServerUrl = "http://127.0.0.1:9";

	public static void NewGame()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", null);
		PlayerPrefs.DeleteAll();
		Relaunch();
	}

	/// <summary>Ends the app and starts it again, keeping saved data.</summary>
	public static void Relaunch()
	{
		Debug.Quiet = true;
		Debug.Lines.Clear();
		Debug.ErrorCount = 0;
		AudioSource.Log.Clear();
		TapjoyUnity.Tapjoy.ResetForTests(); // a new launch is not connected yet
		// The game's own server is out of reach: its requests fail at once unless a test starts the stand-in.
		WWW.Server = ServerUrl;
		Host.Start();
	}

	/// <summary>Presses OK until no dialog offers it (tutorials, growth dialogs).</summary>
	public static void CloseDialogs()
	{
		for (int i = 0; i < 10 && Host.Click("OK"); i++) { }
	}

	public static bool Logged(string part) { return Debug.Lines.Any(l => l.Contains(part)); }

	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	public static string Screen() { return Host.Screen(); }
}
