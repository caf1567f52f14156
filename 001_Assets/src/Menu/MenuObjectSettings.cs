/*
 * Drives one entry of the match-settings menu. Left/Right (and Up/Down for the music2 entry) cycle
 * the value chosen by setThis. Difficulty, rounds, music, powerups and palette live in static
 * fields, so every instance and every other script reads one shared set. Changes to those five are
 * broadcast to the other Photon clients through the UpdateSettings RPC. Activate either toggles a
 * music preview, resets the values to defaults, or commits them to the GameManager, fills playList
 * and chains to activateAfterMe.
 */
using UnityEngine;

public class MenuObjectSettings : MenuObject
{
	public static LevelDifficulty difficulty;
	public static int rounds = 10;
	public static LevelSongs music = LevelSongs.MainLoop;
	public static int[] playList;
	public static PowerupPackageTypes powerups;
	public bool backToDefault;
	public bool justPlaySomeMusic; //just play the bloody music, you don't want to actually set it
	public static ColourPalette palette;
	public Settings setThis;
	public static float musicVolume = 1f;
	public static float sfxVolume = 1f;
	public static float voicesVolume = 1f;
	public static FunTypes fun;

	//settings
	private LevelDifficulty defaultDifficulty;
	/// <summary>
	/// Used instead of defaultDifficulty when gameMode is 4. defaultDifficulty itself is never
	/// assigned, so it holds the enum's zero value.
	/// </summary>
	private LevelDifficulty defaultDifficultyCM = LevelDifficulty.easy;

	private int defaultRounds = 10;

	private LevelSongs defaultMusic = LevelSongs.MainLoop;

	private PowerupPackageTypes defaultPowerups;

	private ColourPalette defaultPalette;

	//music
	private bool alreadyPlayingTheSong = false;
	//modes
	private int[] randomLevelByMode = { -1, -1, -2, -3, -1 };


	/// <summary>
	/// Because the fields are static, every settings object that starts writes these defaults over
	/// the shared values. Mode 4 gets defaultDifficultyCM, and mode 2 starts at 5 rounds instead of
	/// 10.
	/// </summary>
	protected override void AtStart()
	{
		difficulty = (GameManager.instance.gameMode == 4 ? defaultDifficultyCM : defaultDifficulty);
		rounds = (GameManager.instance.gameMode == 2) ? 5 : defaultRounds;
		music = defaultMusic;
		powerups = defaultPowerups;
		palette = defaultPalette;
	}

    protected override void Activate()
    {
		// Preview mode flips alreadyPlayingTheSong, so successive activations alternate between
		// playing the selected song and stopping it. Changing the song clears the flag, so the
		// next press plays instead of stops.
		if(justPlaySomeMusic)
		{
			activated = false; //so that it can be pushed over and over again

			if(alreadyPlayingTheSong)
			{
				MusicManager.Stop();
			}
			else
			{
				MusicManager.Play(music.ToString(), true, 0f, false);
			}
			alreadyPlayingTheSong = !alreadyPlayingTheSong;

		}else if(backToDefault)
		{
			// Same defaults as AtStart, then pushed to the other clients so their menus match.
			difficulty =  (GameManager.instance.gameMode == 4) ? defaultDifficultyCM : defaultDifficulty;
			rounds = (GameManager.instance.gameMode == 2) ? 5 : defaultRounds;
			music = defaultMusic;
			powerups = defaultPowerups;
			palette = defaultPalette;
			
			PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, new object[]{(int)difficulty, rounds, (int)music, (int)powerups, (int)palette});
		}
        else
		{
			// Commit path: the RPC argument order (difficulty, rounds, music, powerups, palette)
			// must match the UpdateSettings parameter order, and the enums travel as ints.
			PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, new object[]{(int)difficulty, rounds, (int)music, (int)powerups, (int)palette});
			gameManager.currentMusic = music.ToString();
			gameManager.levelDifficulty = difficulty;
			gameManager.powerupPackage = powerups;
			// Shuffle is not a real palette, so it only raises the GameManager flag instead of
			// calling SetPalette.
			if(palette == ColourPalette.shuffle)
			{
				gameManager.shufflePalettes = true;
			}
			else
			{
				gameManager.SetPalette(palette);
			}

			// Sized from rounds, so changing rounds after activation leaves this array stale until
			// the next activation.
			playList = new int[rounds];

			for(int i = 0; i < rounds; i++)
			{
				playList[i] = randomLevelByMode[gameManager.gameMode];
			}

			if(activateAfterMe)
			{
				activateAfterMe.ActivateByForce();
			}
		}
    }
	
	protected override void Left ()
	{
		bool updateOthers = false;
		
		switch (setThis)
		{
		case Settings.difficulty:
			
			if(difficulty > 0)
			{
				difficulty--;
			}else
			{
				difficulty = (LevelDifficulty)(System.Enum.GetValues(typeof(LevelDifficulty)).Length - 1);
			}
			updateOthers = true;
			break;
			
		case Settings.rounds:
			
			// Rounds step by 5 and wrap from 5 (or less) up to 100. From the default 10: one press
			// gives 5, the next gives 100.
			if(rounds > 5)
			{
				rounds -= 5;
			}else
			{
				rounds = 100;
			}
			updateOthers = true;
			break;
			
		case Settings.music:
			
			// Steps back with wraparound and repeats until UnlockTracker reports "MUS_" plus the
			// song name as unlocked, so locked songs are skipped.
			do
			{
				if(music > 0)
				{
					music--;
				}else
				{
					music = (LevelSongs)(System.Enum.GetValues(typeof(LevelSongs)).Length - 1);
				}
			}while( !UnlockTracker.GetUnlocked("MUS_" + music.ToString()) );

			// In preview mode the song change stays local and is not broadcast.
			if(justPlaySomeMusic)
			{
				alreadyPlayingTheSong = false;
			}
			else
			{
				updateOthers = true;
			}
			
			break;

		case Settings.powerups:

			if(powerups > 0)
			{
				powerups--;
			}else
			{
				powerups = (PowerupPackageTypes)(System.Enum.GetValues(typeof(PowerupPackageTypes)).Length - 1);
			}
			updateOthers = true;
			break;

		case Settings.palette:
			
			// Palette order is not plain enum order: left goes standard, shuffle, space,
			// nightmare, then decrements. Right uses the exact reverse.
			if(palette == ColourPalette.standard)
			{
				palette = ColourPalette.shuffle;
			}
			else if(palette == ColourPalette.shuffle)
			{
				palette = ColourPalette.space;
			}
			else if(palette == ColourPalette.space)
			{
				palette = ColourPalette.nightmare;
			}
			else
			{
				palette--;
			}

			// Offline without the space DLC, space is passed over to the next entry in this
			// direction (nightmare here, shuffle on Right).
			if(palette == ColourPalette.space && !NetworkManager.instance && !UnlockTracker.dlcs.Contains(DownloadableContent.spaceAdventure))
			{//if we're not playing online (individually) and we don't own the space dlc
				palette = ColourPalette.nightmare;
			}
			updateOthers = true;
			break;

		case Settings.language:
			
			if(LocalizationDictionary.language != Language.English)
			{
				LocalizationDictionary.language--;
			}else
			{
				LocalizationDictionary.language = (Language)(System.Enum.GetValues(typeof(Language)).Length - 1);
			}
			
			// Landing on Japanese when the build cannot show it jumps to the second-to-last
			// language value. Language is applied locally and never broadcast.
			if(LocalizationDictionary.language == Language.Japanese && GameManager.instance.noJapanese)
			{//if our currnet build can't display japanese,
				LocalizationDictionary.language = (Language)(System.Enum.GetValues(typeof(Language)).Length - 2);
			}
			
			LocalizationDictionary.ChangeLanguage(LocalizationDictionary.language);
			
			break;

		case Settings.fun:
			
			if(fun > 0)
			{
				fun--;
			}else
			{
				fun = (FunTypes)(System.Enum.GetValues(typeof(FunTypes)).Length - 1);
			}

			// Each press that lands on these values calls CompleteAchievement again. Fun is local
			// only.
			if(fun == FunTypes.maximum)
			{
				AchievementTracker.CompleteAchievement("mtmd");
			}
			if(fun == FunTypes.kawaii)
			{
				AchievementTracker.CompleteAchievement("unty");
			}

			break;

		case Settings.musicVol:
			
			// Zeroes the inherited cooldownTimer before each volume step. Volume moves in 0.05
			// steps clamped to [0,1], e.g. 0.03 goes to 0, not below.
			cooldownTimer = 0f;
			if(musicVolume > 0)
			{
				musicVolume = Mathf.Max(musicVolume - 0.05f, 0f);
			}else
			{
				musicVolume = 0f;
			}
			MusicManager.SetVolume(musicVolume);
			
			break;

		case Settings.sfxVol:
			
			cooldownTimer = 0f;
			if(sfxVolume > 0)
			{
				sfxVolume = Mathf.Max(sfxVolume - 0.05f, 0f);
			}else
			{
				sfxVolume = 0f;
			}
			SoundManager.sfxVol = sfxVolume;
			
			break;

		case Settings.voicesVol:
			
			cooldownTimer = 0f;
			if(voicesVolume > 0)
			{
				voicesVolume = Mathf.Max(voicesVolume - 0.05f, 0f);
			}else
			{
				voicesVolume = 0f;
			}
			SoundManager.playerVol = voicesVolume;
			
			break;
		}
		
		if(updateOthers)
		{
			PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, new object[]{(int)difficulty, rounds, (int)music, (int)powerups, (int)palette});
		}
	}
	
	/// <summary>
	/// Mirror of Left: every value steps forward and wraps to its first value. Rounds go 100 to 5,
	/// and fun wraps to FunTypes.enabled.
	/// </summary>
	protected override void Right ()
	{
		bool updateOthers = false;
		
		switch (setThis)
		{
		case Settings.difficulty:
			
			if(difficulty < (LevelDifficulty)System.Enum.GetValues(typeof(LevelDifficulty)).Length - 1)
			{
				difficulty++;
			}else
			{
				difficulty = 0;
			}
			updateOthers = true;
			break;
			
		case Settings.rounds:
			
			if(rounds < 100)
			{
				rounds += 5;
			}else
			{
				rounds = 5;
			}
			updateOthers = true;
			break;
			
		case Settings.music:
			
			do
			{
				if(music < (LevelSongs)System.Enum.GetValues(typeof(LevelSongs)).Length - 1)
				{
					music++;
				}else
				{
					music = 0;
				}
			}while( !UnlockTracker.GetUnlocked("MUS_" + music.ToString()) );

			if(justPlaySomeMusic)
			{
				alreadyPlayingTheSong = false;
			}
			else
			{
				updateOthers = true;
			}
			
			break;
			
		case Settings.powerups:
			
			if(powerups < (PowerupPackageTypes)(System.Enum.GetValues(typeof(PowerupPackageTypes)).Length - 1))
			{
				powerups++;
			}else
			{
				powerups = 0;
			}
			updateOthers = true;
			break;

		case Settings.palette:

			if(palette == ColourPalette.shuffle)
			{
				palette = ColourPalette.standard;
			}
			else if(palette == ColourPalette.space)
			{
				palette = ColourPalette.shuffle;
			}
			else if(palette == ColourPalette.nightmare)
			{
				palette = ColourPalette.space;
			}
			else
			{
				palette++;
			}

			if(palette == ColourPalette.space && !NetworkManager.instance && !UnlockTracker.dlcs.Contains(DownloadableContent.spaceAdventure))
			{//if we're not playing online (individually) and we don't own the space dlc
				palette = ColourPalette.shuffle;
			}
			
			updateOthers = true;
			break;

		case Settings.language:
			
			if(LocalizationDictionary.language < (Language)(System.Enum.GetValues(typeof(Language)).Length - 1))
			{
				LocalizationDictionary.language++;
			}else
			{
				LocalizationDictionary.language = Language.English;
			}
			
			// Right skips an unsupported Japanese by wrapping to English, where Left lands on the
			// second-to-last value.
			if(LocalizationDictionary.language == Language.Japanese && GameManager.instance.noJapanese)
			{
				LocalizationDictionary.language = Language.English;
			}
			
			LocalizationDictionary.ChangeLanguage(LocalizationDictionary.language);
			
			break;

		case Settings.fun:
			
			if(fun < (FunTypes)(System.Enum.GetValues(typeof(FunTypes)).Length - 1))
			{
				fun++;
			}else
			{
				fun = FunTypes.enabled;
			}

			if(fun == FunTypes.maximum)
			{
				AchievementTracker.CompleteAchievement("mtmd");
			}
			if(fun == FunTypes.kawaii)
			{
				AchievementTracker.CompleteAchievement("unty");
			}
			break;

		case Settings.musicVol:

			cooldownTimer = 0f;
			if(musicVolume < 1)
			{
				musicVolume = Mathf.Min(musicVolume + 0.05f, 1f);
			}else
			{
				musicVolume = 1f;
			}
			MusicManager.SetVolume(musicVolume);

			break;

		case Settings.sfxVol:

			cooldownTimer = 0f;
			if(sfxVolume < 1)
			{
				sfxVolume = Mathf.Min(sfxVolume + 0.05f, 1f);
			}else
			{
				sfxVolume = 1f;
			}
			SoundManager.sfxVol = sfxVolume;

			break;

		case Settings.voicesVol:
			
			cooldownTimer = 0f;
			if(voicesVolume < 1)
			{
				voicesVolume = Mathf.Min(voicesVolume + 0.05f, 1f);
			}else
			{
				voicesVolume = 1f;
			}
			SoundManager.playerVol = voicesVolume;
			
			break;
		}

		if(updateOthers)
		{
			PhotonView.Get(this).RPC("UpdateSettings", PhotonTargets.Others, new object[]{(int)difficulty, rounds, (int)music, (int)powerups, (int)palette});
		}
	}

	/// <summary>
	/// Up and Down only act on the music2 entry. They step the song like Left/Right but never
	/// broadcast, even outside preview mode.
	/// </summary>
	protected override void Up ()
	{
		switch(setThis)
		{
		
		case Settings.music2:
			
			do
			{
				if(music > 0)
				{
					music--;
				}else
				{
					music = (LevelSongs)(System.Enum.GetValues(typeof(LevelSongs)).Length - 1);
				}
			}while( !UnlockTracker.GetUnlocked("MUS_" + music.ToString()) );

			if(justPlaySomeMusic)
			{
				alreadyPlayingTheSong = false;
			}
			
			break;
		}
	}
	
	protected override void Down ()
	{
		switch(setThis)
		{
		
		case Settings.music2:
			
			do
			{
				if(music < (LevelSongs)System.Enum.GetValues(typeof(LevelSongs)).Length - 1)
				{
					music++;
				}else
				{
					music = 0;
				}
			}while( !UnlockTracker.GetUnlocked("MUS_" + music.ToString()) );

			if(justPlaySomeMusic)
			{
				alreadyPlayingTheSong = false;
			}

			break;
		}
	}
	
	/// <summary>
	/// Runs on the receiving clients. Every client copies the values into the statics, but only a
	/// non-master client in a networked session also applies them to its GameManager. The master
	/// applies its own values in Activate.
	/// </summary>
	[RPC]
	private void UpdateSettings(int newDifficulty, int newRounds, int newMusic, int newPowerups, int newPalette)
	{
		difficulty = (LevelDifficulty)newDifficulty;
		rounds = newRounds;
		music = (LevelSongs)newMusic;
		powerups = (PowerupPackageTypes)newPowerups;
		palette = (ColourPalette)newPalette;

		if(NetworkManager.instance && !PhotonNetwork.isMasterClient)
		{
			gameManager.currentMusic = music.ToString();
			gameManager.levelDifficulty = difficulty;
			gameManager.powerupPackage = powerups;
			if(palette == ColourPalette.shuffle)
			{
				gameManager.shufflePalettes = true;
			}
			else
			{
				gameManager.SetPalette(palette);
			}
		}
	}

	/// <summary>
	/// Resets the shared statics to fixed values that differ from the menu defaults (fullRandom, 5
	/// rounds, all powerups, standard palette). It touches neither the GameManager nor other
	/// clients.
	/// </summary>
	public static void RestartSettings()
	{
		difficulty = LevelDifficulty.fullRandom;
		rounds = 5;
		music = LevelSongs.MainLoop;
		powerups = PowerupPackageTypes.allPowerups;
		palette = ColourPalette.standard;
	}

	private static void CreatePlayList()
	{
		
	}
}
