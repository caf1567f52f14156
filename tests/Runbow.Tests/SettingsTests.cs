using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game settings screen ("MenuGameSettings") as the scene holds it: MenuObjectSettings rows linked up/down,
// each with its value shown by SettingsVisibility, and a start row whose Activate hands on to a saving MenuObjectRunbow.
public class SettingsTests
{
	readonly Dictionary<Settings, TextMesh> shown = new Dictionary<Settings, TextMesh>();
	SpriteRenderer[] palette;

	/// <summary>
	/// Rows are built top to bottom, each linked to its neighbours, and only the first starts
	/// selected. The start row comes last.
	/// </summary>
	void GameSettingsScene()
	{
		Settings[] rows = { Settings.language, Settings.musicVol, Settings.sfxVol, Settings.difficulty, Settings.palette, Settings.music };
		MenuObjectSettings above = null;
		// The extra pass (<=) builds the start row, which gets links but no setting or value.
		for (int i = 0; i <= rows.Length; i++)
		{
			GameObject row = new GameObject(i < rows.Length ? rows[i] + "Row" : "StartRow");
			// Each row gets its own PhotonView id.
			row.AddComponent<PhotonView>().viewID = 601 + i;
			MenuObjectSettings settings = row.AddComponent<MenuObjectSettings>();
			if (above)
			{
				above.down = row;
				settings.up = above.gameObject;
			}
			else
				settings.selected = true;
			above = settings;
			// The start row stops here, with no setThis and no value object.
			if (i == rows.Length)
				break;
			settings.setThis = rows[i];
			GameObject value = new GameObject(rows[i] + "Value");
			value.transform.parent = row.transform;
			shown[rows[i]] = value.AddComponent<TextMesh>();
			value.AddComponent<LocalizedText>();
			SettingsVisibility visibility = value.AddComponent<SettingsVisibility>();
			visibility.getInfoFrom = rows[i];
			// At 10 units for a full slider, a volume of 0.9 shows at x = 9.
			visibility.sliderXAtOne = 10f;
			// Only the palette row has swatches, four of them. The other rows get empty arrays.
			visibility.paletteSprites1 = Sprites(value.transform, rows[i] == Settings.palette ? 4 : 0);
			visibility.paletteSprites2 = Sprites(value.transform, rows[i] == Settings.palette ? 4 : 0);
			if (rows[i] == Settings.palette)
				palette = visibility.paletteSprites1;
		}

		MenuObjectRunbow play = new GameObject("Play").AddComponent<MenuObjectRunbow>();
		play.createPlayList = true;
		play.useGameSettings = true;
		play.repeatCharacters = true;	// characters were picked before
		play.playList = new[] { -1 };
		// The options are written on start, and the next boot reads them back.
		play.saveGameSettings = true;
		above.activateWithMenuNext = true;
		above.activateAfterMe = play;
	}

	static SpriteRenderer[] Sprites(Transform parent, int count)
	{
		SpriteRenderer[] sprites = new SpriteRenderer[count];
		for (int i = 0; i < count; i++)
		{
			sprites[i] = new GameObject("Colour" + i).AddComponent<SpriteRenderer>();
			sprites[i].transform.parent = parent;
		}
		return sprites;
	}

	/// <summary>
	/// A short push and then 0.2 s released, so each call is one step and never a held repeat.
	/// </summary>
	static void Stick(float x, float y)
	{
		WiiUInput.SetGamePadStick(new Vector2(x, y));
		Engine.Step(3);
		WiiUInput.SetGamePadStick(Vector2.zero);
		Engine.StepSeconds(0.2f);
	}

	[Fact]
	public void ChangedSettingsReachTheGameAndSavedOnesComeBackAtTheNextBoot()
	{
		World.ToMainMenu();
		Engine.RegisterScene(Boot.GameSettings, "MenuGameSettings", GameSettingsScene);
		Engine.RegisterScene(Boot.RunEasy, "RunEasy1");
		Engine.RegisterScene(Boot.RunEasy + 1, "RunEasy2");
		GameManager game = GameManager.instance;
		game.gameMode = 1;
		game.CreateTransition(-7, Boot.GameSettings);
		World.FinishTransition();
		WiiUInput.ConnectGamePad();
		// Before any change, difficulty shows full random.
		Assert.Equal("full random", shown[Settings.difficulty].text);

		Stick(1, 0);	// language: English -> French; the texts on screen follow
		Assert.Equal(Language.French, LocalizationDictionary.language);
		Assert.Equal("français", shown[Settings.language].text);
		Assert.Equal("totalement aléatoire", shown[Settings.difficulty].text);

		Stick(0, -1);	// music volume: two steps down
		Stick(-1, 0);
		Stick(-1, 0);
		// Each step is 0.05, so 1 - 2 × 0.05 = 0.9.
		Assert.Equal(0.9f, MusicManager.GetVolume(), 3);
		Assert.Equal(9f, shown[Settings.musicVol].transform.localPosition.x, 3);
		Stick(0, -1);	// effects volume: one step down
		Stick(-1, 0);
		Assert.Equal(0.95f, SoundManager.sfxVol, 3);

		Stick(0, -1);	// difficulty
		Stick(1, 0);
		Assert.Equal("facile", shown[Settings.difficulty].text);

		Stick(0, -1);	// palette: along the cycle; without the space DLC, space is skipped both ways
		List<ColourPalette> palettes = new List<ColourPalette>();
		for (int i = 0; i < 6; i++)
		{
			Stick(1, 0);
			palettes.Add(MenuObjectSettings.palette);
		}
		Assert.Equal(new[] { ColourPalette.forest, ColourPalette.waterfall, ColourPalette.greyscale, ColourPalette.nightmare, ColourPalette.shuffle, ColourPalette.standard }, palettes);
		// Two steps back from standard pass shuffle and land on nightmare.
		Stick(-1, 0);
		Stick(-1, 0);
		Assert.Equal(ColourPalette.nightmare, MenuObjectSettings.palette);
		// The swatches show the chosen palette's colours.
		Assert.Equal(game.colourPalettes[(int)ColourPalette.nightmare].colours[3], palette[3].color);

		Stick(0, -1);	// music: a round of the unlocked songs, no DLC song, back to the start
		List<LevelSongs> songs = new List<LevelSongs>();
		do
		{
			Stick(1, 0);
			songs.Add(MenuObjectSettings.music);
		} while (MenuObjectSettings.music != LevelSongs.MainLoop && songs.Count < 30);
		// A full round is 17 distinct songs.
		Assert.Equal(17, new HashSet<LevelSongs>(songs).Count);
		Assert.All(songs, song => Assert.True(UnlockTracker.GetUnlocked("MUS_" + song)));
		Assert.Equal(LevelSongs.MainMenuLoop, songs[15]);	// after TheBowhemoth: the DLC songs are skipped
		Assert.Equal("main loop", shown[Settings.music].text);
		// One step past MainLoop comes MainChill.
		Stick(1, 0);
		Assert.Equal(LevelSongs.MainChill, MenuObjectSettings.music);

		Stick(0, -1);	// start: the values go to the GameManager, the playlist is built, the options saved
		WiiUInput.Press(WiiUGamePadButton.A);
		Engine.Step(2);
		WiiUInput.Release(WiiUGamePadButton.A);
		Assert.Equal(LevelDifficulty.easy, game.levelDifficulty);
		Assert.Equal("MainChill", game.currentMusic);
		Assert.Equal(game.colourPalettes[(int)ColourPalette.nightmare].colours, game.colorSet);
		Assert.Equal(10 + 1, game.playList.Length);	// ten easy runs, then the victory screen
		for (int i = 0; i < 10; i++)
			Assert.InRange(game.playList[i], Boot.RunEasy, Boot.RunEasy + 4);
		World.FinishTransition();	// its load flushes the save file
		Assert.Empty(Engine.Errors);

		World.ToMainMenu(keepSave: true);
		Assert.Equal(Language.French, LocalizationDictionary.language);
		Assert.Equal(0.9f, MusicManager.GetVolume(), 3);
		Assert.Equal(0.95f, SoundManager.sfxVol, 3);
		// playerVol was never changed, so it loads as 1.
		Assert.Equal(1f, SoundManager.playerVol);
		Assert.Empty(Engine.Errors);
	}
}
