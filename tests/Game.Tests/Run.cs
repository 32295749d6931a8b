using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the start as the program does: settings, scenes, scene 0, then commands.</summary>
public static class Run
{
	public static string Prefs;

	public static string Play(string[] settings, params string[] commands)
	{
		Engine.Reset();
		// The multiplier level is static, and a new start has it at 1.
		SceneServer.m_nMultLevel = 1;
		Prefs = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		PlayerPrefs.Folder = Prefs;
		Settings.Apply(settings);
		Scenes.Register();
		Engine.LoadFirstScene();
		return Then(commands);
	}

	public static string Play(params string[] commands) { return Play(new string[0], commands); }

	public static string Then(params string[] commands)
	{
		StringWriter output = new StringWriter();
		Host host = new Host(output);
		foreach (string c in commands) host.Run(c);
		return output.ToString();
	}

	public static string PrefsFile() { return File.ReadAllText(PlayerPrefs.FilePath); }
}
