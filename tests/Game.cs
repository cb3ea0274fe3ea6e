using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the program as the host does, on a fresh data folder (PlayerPrefs, score store).
public static class Game
{
	public static string Start(string data_path = null, int scene = 0)
	{
		// A new folder per call keeps saved prefs and scores apart between tests. Pass a returned
		// path back in to restart on the same data.
		data_path = data_path ?? Path.Combine(Path.GetTempPath(), "quavitec-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("QUAVITEC_DATA_PATH", data_path);
		Time.timeScale = 1;
		Input.SetTouches();
		Player.Boot(scene);
		Player.Wait(3);
		return data_path;
	}

	// what the program prints while run runs
	public static string Log(Action run)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		// finally restores Console.Out even when run throws.
		try { run(); } finally { Console.SetOut(console); }
		return log.ToString();
	}

	public static T Find<T>(string name) where T : Component
	{
		GameObject go = Player.Find(name);
		return go ? go.GetComponent<T>() : null;
	}
}
