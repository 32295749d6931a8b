// The start: the host's part of the engine. It registers the scenes, loads scene 0, steps frames
// on the engine's clock and takes its input as commands on standard input (see README.md).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Settings.Apply(args);
		Engine.OnLog = (line, error) => Console.Error.WriteLine(line);
		Scenes.Register();
		Engine.LoadFirstScene();
		Host host = new Host(Console.Out);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			try { host.Run(line); }
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				Console.Out.WriteLine("? " + line + ": " + e.Message);
			}
		}
		PlayerPrefs.Save();
		if (Engine.QuitRequested) Console.Out.WriteLine("quit");
		return 0;
	}
}
