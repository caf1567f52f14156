// The start: loads scene 0 as the engine does, plays the logo scene's part (back to the main menu),
// then runs frames on controller commands from standard input, one a line:
//   connect <device> | disconnect <device>      devices: gamepad, remote0-3, nunchuk0-3, classic0-3, pro0-3
//   press <device> <button> | release <device> <button> | stick <device> <x> <y>
//   key <KeyCode> down|up | wait <frames>
// The game's Debug.Log lines and a closing status line go to standard output.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
	static readonly string[] controllerTypes = { "GamePad", "Wii Remote", "Classic Controller", "Pro Controller", "Nunchuk" };

	public static int Main(string[] args)
	{
		Boot.RegisterScenes();
		Engine.LoadScene(0);
		bool started = false;
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			try
			{
				switch (words[0])
				{
					case "connect": WiiUInput.Connect(words[1]); break;
					case "disconnect": WiiUInput.Disconnect(words[1]); break;
					case "press": WiiUInput.Press(words[1], words[2]); break;
					case "release": WiiUInput.Release(words[1], words[2]); break;
					case "stick": WiiUInput.SetStick(words[1], float.Parse(words[2]), float.Parse(words[3])); break;
					case "key": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words[2] == "down"); break;
					case "wait":
						if (!started)
							started = StartGame();
						Engine.Step(int.Parse(words[1]));
						break;
					default: throw new ArgumentException("unknown command '" + words[0] + "'");
				}
			}
			catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("? " + line + ": " + e.Message);
			}
		}
		if (!started)
			StartGame();
		Engine.StepUntil(() => !LevelTransition.instance, 60 * 10);
		Console.WriteLine(Status());
		return 0;
	}

	/// <summary>The logo scene's part once the managers have started: back to the main menu.</summary>
	static bool StartGame()
	{
		Engine.Step();
		GameManager.instance.BackToMenu();
		GameManager.instance.CreateTransition();
		return true;
	}

	static string Status()
	{
		List<string> players = new List<string>();
		for (int i = 0; i < 9; i++)
			if (InputParser.CheckPlayer(i))
				players.Add(i + ": " + controllerTypes[InputParser.GetPlayerType(i)] + " " + InputParser.GetPlayerChannel(i));
		return "scene " + Application.loadedLevelName + "; players " + (players.Count == 0 ? "none" : string.Join(", ", players)) +
			"; language " + LocalizationDictionary.language + "; errors " + Engine.Errors.Count;
	}
}
