/*
 * Boots the game the way the host does. Saved options are written and flushed, then the world is
 * restarted so they load from the save file. Program.Main then runs on a scripted console, and its
 * captured output and the restored language and volumes are checked.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start: the host boots scene 0, restores the saved options and goes to the main menu.
public class BootTests
{
	[Fact]
	public void HostBootRestoresSavedOptionsAndReachesTheMainMenu()
	{
		World.NewStart();
		SaveManager.ClearData();
		SaveManager.SaveBool("optionsSaved", true);
		SaveManager.SaveInt("optionsLanguage", (int)Language.German);
		SaveManager.SaveFloat("optionsMusicVol", 0.4f);
		SaveManager.SaveFloat("optionsSfxVol", 0.6f);
		SaveManager.SaveFloat("optionsVoicesVol", 0.3f);
		SaveManager.SaveData();
		World.NewStart();

		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetIn(new StringReader("connect gamepad\npress gamepad A\nwait 240\nrelease gamepad A\nwait 1\npress gamepad A\nwait 1\nconnect remote0\npress remote0 Two\nwait 2\n"));
		Console.SetOut(output);
		try
		{
			Program.Main(new string[0]);
		}
		finally
		{
			// Restored in finally so that a failing Main still leaves later tests printing to the
			// real console.
			Console.SetOut(console);
		}

		Assert.Contains("Player 0 set to 0-0", output.ToString());
		Assert.EndsWith("scene MenuPress; players 0: GamePad 0, 1: Wii Remote 0; language German; errors 0" + Environment.NewLine, output.ToString());
		Assert.False(InputParser.pause);
		Assert.True(MusicManager.GetIsPlaying("MainMenuIntro"));
		Assert.Equal(0.4f, MusicManager.GetVolume());
		Assert.Equal(0.6f, SoundManager.sfxVol);
		Assert.Equal(0.3f, SoundManager.playerVol);
	}
}
