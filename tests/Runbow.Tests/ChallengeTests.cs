/*
 * Builds the challenge map scene and a self-running challenge level, then drives them through the
 * engine: picking a square with the GamePad cursor, finishing its level, and reading the record,
 * medals, unlocks, poster and Satura flags back from the save file after a restart.
 * ChallengeScenes registers both scenes under fixed build indices so GameManager transitions can
 * reach them. The tests seed or inspect save arrays indexed x + 12 * y, with Satura at index 144.
 * A third test checks that a JumpLimit of one allows a single jump.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Scene 11 "MenuChallenge" as the scene holds it (the 12x12 challenge map, Satura in the middle, the info display,
/// the _ChallengeManager prefab) and a challenge level: a run level (Levels.BuildRunLevel) with rule objects.
/// </summary>
public static class ChallengeScenes
{
	public const int Level = 31;				// a free build index for the challenge level played

	/// <summary>Challenge.targetScene of map square (x, y).</summary>
	public static string Target(int x, int y) { return "Challenge" + (x + 12 * y); }

	/// <summary>Registers the map and, as map square (x, y)'s challenge, a run level whose runners run on their own.</summary>
	public static void RegisterMapAndRunLevel(int x, int y)
	{
		// The map goes under Boot.ChallengeMenu and the level under Level with the square's target
		// name, e.g. (0, 1) gives 0 + 12 * 1 = 12, so transitions to either index load these
		// builders.
		Engine.RegisterScene(Boot.ChallengeMenu, "MenuChallenge", BuildMap);
		Engine.RegisterScene(Level, Target(x, y), () => {
			Levels.BuildRunLevel(30f);
			// InfiniteRunner with runDir 1 keeps the runners moving right with no stick input, so
			// the level reaches its finish at 30 on its own.
			new GameObject("InfiniteRunner").AddComponent<InfiniteRunner>().runDir = 1;
		});
	}

	/// <summary>The map: (0, 0) and (0, 1) unlocked, clear times 0:30 / 0:10 / 0:01 everywhere.</summary>
	public static void BuildMap()
	{
		GameObject camera = new GameObject("_GridCamera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 6.5f;
		camera.transform.position = new Vector3(0, -3, -10);

		ChallengeMenu menu = new GameObject("ChallengeMenu").AddComponent<ChallengeMenu>();
		GameObject cursor = Boot.Child("Cursor", menu.transform);
		cursor.AddComponent<Animator>();
		Boot.Skeleton("CursorHue", cursor.transform, false, false);
		Boot.Skeleton("CursorVal", cursor.transform, true, false);
		// The manager is a prefab carrying a TextMesh; the finish time the first test reads,
		// "0:02", appears in that TextMesh.
		menu.challengeManager = Engine.Prefab(Boot.Child("_ChallengeManager", null));
		menu.challengeManager.AddComponent<TextMesh>();
		menu.challengeManager.AddComponent<ChallengeManager>();
		menu.pauseBack = Engine.Prefab(Boot.Child("PauseBack", null));

		ChallengeDisplay display = new GameObject("ChallengeDisplay").AddComponent<ChallengeDisplay>();
		display.challengeMenu = menu;
		display.nameText = Levels.Text("Name", display.transform).gameObject.AddComponent<LocalizedText>();
		display.worldText = Levels.Text("World", display.transform).gameObject.AddComponent<LocalizedText>();
		display.descriptionText = Levels.Text("Description", display.transform).gameObject.AddComponent<LocalizedText>();
		// Clear-time texts and record medals come in bronze, silver, gold order, matching the
		// three clearTimes.
		display.clearTimesText = new[] { Levels.Text("Bronze", display.transform), Levels.Text("Silver", display.transform), Levels.Text("Gold", display.transform) };
		display.recordText = Levels.Text("Record", display.transform);
		display.recordMedals = new[] { Sprite("RecordMedal1", display.transform), Sprite("RecordMedal2", display.transform), Sprite("RecordMedal3", display.transform) };
		display.medalsText = Levels.Text("Medals", display.transform);
		display.medalIcon = Boot.Child("MedalIcon", display.transform);
		display.medalParticle = Engine.Prefab(Boot.Child("MedalSpray", null));
		display.difficultyColors = new[] { Color.green, Color.yellow, Color.red, Color.magenta };
		display.coloredText = new TextMesh[0];
		display.medals = new SpriteRenderer[0];
		display.fragments = new GameObject[0];
		display.grid = display.transform;
		menu.display = display;

		menu.forest = new GameObject("Forest");
		menu.tropical = new GameObject("Tropical");
		menu.prison = new GameObject("Prison");
		menu.spooky = new GameObject("Spooky");
		GameObject[] worlds = { menu.forest, menu.tropical, menu.prison, menu.spooky };
		menu.poster = new SpriteRenderer[4];
		for (int i = 0; i < 4; i++)
			menu.poster[i] = Sprite("Poster" + i, null);
		// Coord (-1, -1) makes Square give Satura its own target scene instead of a Challenge
		// name.
		menu.satura = Square("Satura", null, new Vector2(-1, -1), Vector3.zero, false);
		for (int x = 0; x < 12; x++)
			for (int y = 0; y < 12; y++)
				Square("Challenge" + x + "," + y, worlds[(x / 6) + 2 * (y / 6)].transform, new Vector2(x, y), new Vector3(x - 5.5f, y - 5.5f, 0), x == 0 && y < 2);
	}

	static GameObject Square(string name, Transform world, Vector2 coord, Vector3 position, bool unlocked)
	{
		GameObject square = Boot.Child(name, world);
		square.transform.position = position;
		square.AddComponent<SpriteRenderer>();
		Challenge challenge = square.AddComponent<Challenge>();
		challenge.coord = coord;
		// Bronze, silver and gold times in seconds; a clear in 2 s beats 30 and 10 but not 1,
		// giving two medals.
		challenge.clearTimes = new[] { 30f, 10f, 1f };
		challenge.difficulty = 0;
		challenge.unlocked = unlocked;
		challenge.targetScene = coord.x < 0 ? "Satura" : Target((int)coord.x, (int)coord.y);
		challenge.medalParticle = Engine.Prefab(Boot.Child("MedalSpray", null));
		challenge.medalSprite = new[] { Sprite("Medal1", square.transform), Sprite("Medal2", square.transform), Sprite("Medal3", square.transform) };
		challenge.slotSprite = new[] { Sprite("Slot", square.transform) };
		return square;
	}

	static SpriteRenderer Sprite(string name, Transform parent)
	{
		return Boot.Child(name, parent).AddComponent<SpriteRenderer>();
	}
}

// The adventure map with player 0 on the GamePad, and its challenges.
public class ChallengeTests
{
	[Fact]
	public void PickAChallengeOnTheMapFinishItGetRecordMedalsAndNeighboursSaved()
	{
		Levels.ToMainMenu(1);
		ChallengeScenes.RegisterMapAndRunLevel(0, 1);
		GameManager.instance.CreateTransition(-7, Boot.ChallengeMenu);
		World.FinishTransition();
		Engine.StepSeconds(5f);											// the first-visit intro
		WiiUInput.SetGamePadStick(new Vector2(0, 1));						// cursor up from (0, 0) to (0, 1)
		Engine.Step(3);
		WiiUInput.SetGamePadStick(Vector2.zero);
		Engine.StepSeconds(0.5f);										// the default cursorSpeed: 8 moves a second
		Levels.Tap(0, "A");
		// The manager holds the chosen coordinate before the transition, and the level that loads
		// is Challenge12 since 0 + 12 * 1 = 12.
		Assert.Equal(new Vector2(0, 1), ChallengeManager.instance.challengeCoord);
		World.FinishTransition();
		Assert.Equal("Challenge12", Application.loadedLevelName);

		Levels.WaitForGo();
		Assert.True(Engine.StepUntil(() => LevelTransition.instance, 60 * 10), "no finish");
		Assert.Equal("0:02", ChallengeManager.instance.GetComponent<TextMesh>().text);
		World.FinishTransition();
		Assert.Equal("MenuChallenge", Application.loadedLevelName);
		Engine.StepSeconds(4f);												// a medal a second

		World.NewStart();													// read back from the save file
		// Index 12 is square (0, 1); the 2 s record is the same time shown as 0:02.
		Assert.Equal(2f, SaveManager.LoadFloatArray("ChallengeRecord")[12]);
		Assert.Equal(2, SaveManager.LoadInt("ChallengeMedals"));			// clear times 0:30 / 0:10 / 0:01: bronze and silver
		bool[] unlocked = SaveManager.LoadBoolArray("ChallengeUnlocked");
		Assert.True(SaveManager.LoadBoolArray("ChallengeComplete")[12]);
		// Index 13 is (1, 1) and 24 is (0, 2); index 1, square (1, 0), stays locked.
		Assert.True(unlocked[13] && unlocked[24], "neighbours (1, 1) and (0, 2) unlocked");
		Assert.False(unlocked[1]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FinishingTheForestUnlocksItsPosterThenSaturaWithTheCornersDone()
	{
		Levels.ToMainMenu(1);
		ChallengeScenes.RegisterMapAndRunLevel(0, 0);
		// Every array holds 145 entries so Satura's index 144 stays in range; Satura itself starts
		// locked and incomplete.
		bool[] unlocked = new bool[145], complete = new bool[145];			// 12x12, then Satura
		float[] record = new float[145];
		for (int i = 0; i < 145; i++)
		{
			unlocked[i] = i < 144;
			complete[i] = (i % 12 < 6 && i / 12 < 6 && i > 0) || i == 11 || i == 132 || i == 143;	// the forest but (0, 0); (11, 0), (0, 11), (11, 11)
			record[i] = complete[i] ? 20f : -1f;								// the map reads completion from the records
		}
		SaveManager.SaveBoolArray("ChallengeUnlocked", unlocked);
		SaveManager.SaveBoolArray("ChallengeComplete", complete);
		SaveManager.SaveFloatArray("ChallengeRecord", record);
		SaveManager.SaveBool("AdventureFirstTime", true);					// no first-visit intro
		GameManager.instance.CreateTransition(-7, Boot.ChallengeMenu);
		World.FinishTransition();
		Levels.Tap(0, "A");													// the cursor starts on (0, 0)
		World.FinishTransition();
		Levels.WaitForGo();
		// A clear of (0, 0) here leaves every forest square and all four corner squares complete.
		Assert.True(Engine.StepUntil(() => LevelTransition.instance, 60 * 10), "no finish");
		World.FinishTransition();
		Engine.StepSeconds(20f);											// medals, the forest poster, then Satura

		World.NewStart();													// read back from the save file
		Assert.True(SaveManager.LoadBool("PosterUnlocked0"));
		Assert.True(SaveManager.LoadBool("SaturaUnlocked"), "Satura unlocked after the poster");
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void JumpLimitStopsJumpsOnceUsedUp()
	{
		Levels.StartRun(1, () => {
			Levels.BuildRunLevel();
			// With a limit of one, the first tap's upward velocity must be the only jump the level
			// allows.
			new GameObject("JumpLimit").AddComponent<JumpLimit>().jumpLimit = 1;
		});
		Levels.WaitForGo();
		MovementController hue = Levels.Runner(0);
		Levels.Tap(0, "A");
		Assert.True(hue.rigidbody.velocity.y > 0f, "the one jump");
		Engine.StepSeconds(2f);
		Assert.Equal(0f, hue.rigidbody.velocity.y);						// landed
		Levels.Tap(0, "A");
		// Five frames after the second tap, a jump would already show upward velocity and a height
		// above 1.1.
		Engine.Step(5);
		Assert.Equal(0f, hue.rigidbody.velocity.y);
		Assert.True(hue.transform.position.y < 1.1f, "no second jump");
		Assert.Empty(Engine.Errors);
	}
}
