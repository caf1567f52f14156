// The engine's part of starting Runbow: the build list, and the boot scene's objects with the plain
// inspector values the Unity editor would have kept in scene 0 and its prefabs (scenes are not part
// of the source: every scene but this one loads empty).
using System;
using UnityEngine;

/// <summary>
/// RegisterScenes must run before any scene loads. BuildBootScene then creates the _GameManager and
/// _NetworkManager objects and fills the fields their code reads.
/// </summary>
public static class Boot
{
	// The build list. Scene numbers GameManager reads from its inspector point into it. Each kind of level has
	// five scenes: a public online game draws its five levels (NetworkManager's runLevels, ...) without repeats.
	public const int MainMenu = 2, CharacterSelectScene = 3, OnlineMenu = 5, GameSettings = 6, Options = 7,
		Gallery = 8, VictoryScreen = 9, ExplainAdventure = 10, ChallengeMenu = 11, SpaceChallengeMenu = 13,
		Bowhemoth = 15, ExplainColourmaster = 16, RunEasy = 18, RunMedium = 23, RunHard = 28, Arena = 33,
		Koth = 38, BH1 = 43;

	/// <summary>
	/// The position in this array is the build index. For example, "MenuPress" sits at 2 to match
	/// MainMenu and scenes.MenuPrimary, and "SpaceRun1" sits at 32, right after the four RunHard
	/// scenes.
	/// </summary>
	static readonly string[] sceneNames = {
		"MenuLogo", "MenuLogos", "MenuPress", "MenuCharacterSelect", "Loading", "MenuOnline", "MenuGameSettings",
		"MenuOptions", "MenuGallery", "MenuPressScore", "MenuExplainAdventure", "MenuChallenge", "AdventureIntroAnim",
		"MenuSpace", "SpaceIntroAnim", "BowhemothStartAnim", "MenuExplainColourmaster", "MenuControllers",
		"RunEasy1", "RunEasy2", "RunEasy3", "RunEasy4", "RunEasy5", "RunMedium1", "RunMedium2", "RunMedium3",
		"RunMedium4", "RunMedium5", "RunHard1", "RunHard2", "RunHard3", "RunHard4", "SpaceRun1", "Arena1", "Arena2",
		"Arena3", "Arena4", "Arena5", "Koth1", "Koth2", "Koth3", "Koth4", "Koth5", "BH1", "BH2", "BH3"
	};

	/// <summary>
	/// There are ten colours. Palettes use only the first eight, while each costume gets a copy of
	/// all ten.
	/// </summary>
	public static readonly Color[] colours = {
		new Color(0.9f, 0.1f, 0.2f, 1), new Color(0.1f, 0.3f, 0.9f, 1), new Color(1f, 0.9f, 0.1f, 1),
		new Color(0.6f, 1f, 0.2f, 1), new Color(0.2f, 0.9f, 1f, 1), new Color(1f, 0.5f, 0.8f, 1),
		new Color(0.5f, 0.2f, 0.8f, 1), new Color(1f, 0.5f, 0.1f, 1), new Color(0.1f, 0.6f, 0.2f, 1), Color.black
	};

	public static void RegisterScenes()
	{
		// The cast to Action gives the conditional one type, so null can stand for the scenes that
		// get no builder.
		for (int i = 0; i < sceneNames.Length; i++)
			Engine.RegisterScene(i, sceneNames[i], i == 0 ? (Action)BuildBootScene : null);
	}

	/// <summary>Scene 0: the managers that live through the whole game.</summary>
	public static void BuildBootScene()
	{
		// All four components share one object because PlayerSpawner calls GetComponent for
		// GameManager and CostumesManager, and AnimationSetter looks up CostumesManager on
		// GameManager.instance.
		GameObject managers = new GameObject("_GameManager");
		GameManager game = managers.AddComponent<GameManager>();
		// Each manager object gets its own fixed view ID: 901 here and 902 on _NetworkManager.
		managers.AddComponent<PhotonView>().viewID = 901;
		CostumesManager costumes = managers.AddComponent<CostumesManager>();
		AchievementViewer achievements = managers.AddComponent<AchievementViewer>();
		managers.AddComponent<PlayerSpawner>();

		// Four entries, one for each PaletteColours value.
		game.colorSet = new Color[4];
		game.colourPalettes = new ColourSet[Enum.GetValues(typeof(ColourPalette)).Length];
		for (int i = 0; i < game.colourPalettes.Length; i++)
			game.colourPalettes[i] = new ColourSet { palette = (ColourPalette)i, colours = new[] { colours[i % 8], colours[(i + 1) % 8], colours[(i + 2) % 8], colours[(i + 3) % 8] } };
		game.playList = new[] { MainMenu };
		game.onlineMenuNumber = OnlineMenu;
		game.gameSettingsNumber = GameSettings;
		game.optionsNumber = Options;
		game.galleryNumber = Gallery;
		game.victoryScreenNumber = VictoryScreen;
		game.explainAdventureNumber = ExplainAdventure;
		game.explainColourmasterNumber = ExplainColourmaster;
		game.challengeMenuNumber = ChallengeMenu;
		game.spaceChallengeMenuNumber = SpaceChallengeMenu;
		game.bowhemothNumber = Bowhemoth;
		// Each low/high pair spans five consecutive build indices: RunEasy gives 18 and 22, which
		// are RunEasy1 and RunEasy5.
		game.randomRunEasyLow = RunEasy;
		game.randomRunEasyHigh = RunEasy + 4;
		game.randomRunMediumLow = RunMedium;
		game.randomRunMediumHigh = RunMedium + 4;
		// The hard range, 28 to 32, ends on SpaceRun1, which is also the one level listed in
		// lockedLevelsSpace below.
		game.randomRunHardLow = RunHard;
		game.randomRunHardHigh = RunHard + 4;
		game.randomArenaRangeLow = Arena;
		game.randomArenaRangeHigh = Arena + 4;
		game.randomKothRangeLow = Koth;
		game.randomKothRangeHigh = Koth + 4;
		game.lockedLevelsSpace = new[] { RunHard + 4 };
		// The font lists hold one entry each, paired by index as LocalizedText.SetFont expects. A
		// TextMesh whose font is in neither list keeps its own font.
		game.fonts = new[] { new Font() };
		game.jpFonts = new[] { new Font() };
		game.secondsForBack = 1f;
		game.forceStartLanguage = Language.English;
		game.transition = LevelTransitionPrefab();
		game.pausePrefab = Engine.Prefab(new GameObject("Pause"));
		game.pauseBackPrefab = Engine.Prefab(new GameObject("PauseBack"));
		game.controlsPrefabs = new[] { Engine.Prefab(new GameObject("Controls1")), Engine.Prefab(new GameObject("Controls2")) };
		// There are nine powerups. Every pool holds all of them in the same rotating order and
		// differs only in its starting offset.
		PowerupTypes[] powerups = { PowerupTypes.speedBoost, PowerupTypes.superPunch, PowerupTypes.lightning, PowerupTypes.timeSlow, PowerupTypes.placeSwap, PowerupTypes.grayScale, PowerupTypes.mimicry, PowerupTypes.shakeControls, PowerupTypes.cameraInverse };
		game.frontPowerups = Pool(powerups, 0);
		game.midPowerups = Pool(powerups, 3);
		game.backPowerups = Pool(powerups, 6);
		game.arenaPowerups = Pool(powerups, 1);
		game.kothPowerups = Pool(powerups, 2);
		game.colourmasterPowerups = Pool(powerups, 4);

		// Hue and Val wear the default outfit on the male and female skeletons. The other four are
		// characters, whose animation names AnimationSetter prefixes with their code and a slash,
		// as in "GTLM/run".
		costumes.costumes = new[] {
			Costume("hue", "DEFAULT", false, false), Costume("val", "DEFAULT", true, false),
			Costume("the gentleman", "GTLM", false, true), Costume("toku", "TOKU", true, true),
			Costume("lilac", "LILC", true, true), Costume("spaceman", "SPCE", false, true)
		};

		// The achievement toast is a prefab with an Animator and two localized text children.
		GameObject toast = new GameObject("AchievementDisplay");
		toast.AddComponent<Animator>();
		Text("AchievementName", toast.transform);
		Text("RecordComplete", toast.transform);
		achievements.achievementDisplay = Engine.Prefab(toast);

		NetworkManagerObject();
	}

	static PowerupTypes[] Pool(PowerupTypes[] powerups, int start)
	{
		// Twenty slots cycling over nine powerups means the first two from the start offset appear
		// three times and the rest twice. Pool(powerups, 3) therefore holds timeSlow and placeSwap
		// three times each.
		PowerupTypes[] pool = new PowerupTypes[20];
		for (int i = 0; i < pool.Length; i++)
			pool[i] = powerups[(start + i) % powerups.Length];
		return pool;
	}

	static Costume Costume(string name, string code, bool female, bool character)
	{
		// Cloning gives every costume its own palette array, so changing one costume's colours
		// leaves the shared colours and other costumes alone.
		return new Costume { name = name, code = code, femaleSkeleton = female, character = character, palette = (Color[])colours.Clone() };
	}

	/// <summary>A child holding a TextMesh shown through LocalizedText.</summary>
	public static LocalizedText Text(string name, Transform parent)
	{
		GameObject text = new GameObject(name);
		text.transform.parent = parent;
		text.AddComponent<TextMesh>();
		return text.AddComponent<LocalizedText>();
	}

	public static GameObject Child(string name, Transform parent)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		return child;
	}

	/// <summary>A Spine skeleton child as the game's characters have it; animated ones follow an Animator.</summary>
	public static GameObject Skeleton(string name, Transform parent, bool female = false, bool animated = true)
	{
		GameObject skeleton = Child(name, parent);
		// AnimationSetter.InitializeFromOutside enables this object's renderer, so the
		// MeshRenderer has to exist. Without an Animator, FromAnimator returns 0, the idle
		// animation.
		skeleton.AddComponent<MeshRenderer>();
		skeleton.AddComponent<SkeletonAnimation>();
		if (animated)
			skeleton.AddComponent<Animator>();
		// The female flag picks Val's or Hue's skeleton when AnimationSetter looks up an override
		// costume.
		skeleton.AddComponent<AnimationSetter>().female = female;
		return skeleton;
	}

	/// <summary>The transition prefab: LevelTransition sits on a child, and keeps the root through loads.</summary>
	static GameObject LevelTransitionPrefab()
	{
		GameObject root = Engine.Prefab(new GameObject("LevelTransition"));
		GameObject slide = Child("Slide", root.transform);
		slide.AddComponent<MeshRenderer>();
		LevelTransition transition = slide.AddComponent<LevelTransition>();
		transition.transitionLocalization = Text("Text", slide.transform);
		// transitionText is the same TextMesh that transitionLocalization writes to.
		transition.transitionText = transition.transitionLocalization.GetComponent<TextMesh>();
		transition.colourmasterLocalization = Text("ColourmasterText", slide.transform);
		transition.hueObject = Skeleton("Hue", slide.transform);
		transition.valObject = Skeleton("Val", slide.transform);
		transition.GMP1 = Child("GMP1", slide.transform).AddComponent<SpriteRenderer>();
		transition.GMP2 = Child("GMP2", slide.transform).AddComponent<SpriteRenderer>();
		// The seven GMP sprites are ordered by game mode number, 0 adventure to 5 bowhemoth, with
		// GameModes.Space at 6.
		transition.GMP1SpriteStrings = new[] { "GMP/Adventure1", "GMP/Run1", "GMP/King1", "GMP/Arena1", "GMP/Colourmaster1", "GMP/Bowhemoth1", "GMP/Space1" };
		transition.GMP2SpriteStrings = new[] { "GMP/Adventure2", "GMP/Run2", "GMP/King2", "GMP/Arena2", "GMP/Colourmaster2", "GMP/Bowhemoth2", "GMP/Space2" };
		transition.skull = Child("Skull", slide.transform);
		// The skull, colourmaster and run team objects start hidden, with their renderers and the
		// skull's Animator disabled.
		transition.skull.AddComponent<SpriteRenderer>().enabled = false;
		transition.skull.AddComponent<Animator>().enabled = false;
		transition.colourmaster = Child("Colourmaster", slide.transform);
		transition.colourmaster.AddComponent<MeshRenderer>().enabled = false;
		transition.runteam = Child("RunTeam", slide.transform);
		transition.runteam.AddComponent<MeshRenderer>().enabled = false;
		return root;
	}

	/// <summary>The online manager, kept from boot: it puts Photon in offline mode, which the whole game plays in.</summary>
	static void NetworkManagerObject()
	{
		GameObject network = new GameObject("_NetworkManager");
		network.AddComponent<PhotonView>().viewID = 902;
		NetworkManager manager = network.AddComponent<NetworkManager>();
		manager.waitTimerSeconds = 10f;
		manager.waitTimerExtraSeconds = 5f;
		manager.pressBackToDisconnectSeconds = 1f;
		manager.errorMessageSeconds = 3f;
		manager.passwordLength = 4;
		// The three level counts are five, the number of scenes each level kind has in the build
		// list.
		manager.runLevels = 5;
		manager.kingLevels = 5;
		manager.arenaLevels = 5;
		manager.passwordText = Child("KeyboardPassword", network.transform).AddComponent<MeshRenderer>();
		manager.passwordSprite = Child("PasswordSprite", network.transform).AddComponent<SpriteRenderer>();
		manager.passwordBackground = Child("PasswordBackground", network.transform).AddComponent<SpriteRenderer>();
		manager.errorMessageText = Text("ErrorMessage", network.transform);
		manager.errorMessageSprite = Child("ErrorSprite", network.transform).AddComponent<SpriteRenderer>();
		manager.errorMessageBackground = Child("ErrorBackground", network.transform).AddComponent<SpriteRenderer>();
		// The error sprite, error background and disconnect question start hidden.
		manager.errorMessageSprite.enabled = manager.errorMessageBackground.enabled = false;
		manager.disconnectRenderers = new Renderer[] { Child("DisconnectQuestion", network.transform).AddComponent<SpriteRenderer>() };
		manager.disconnectRenderers[0].enabled = false;
		// The three back buttons lead to the main menu, online menu and character select. Each
		// gets a play list made of just that scene.
		manager.goBackToMainMenu = Button("GoBackToMainMenu", network.transform, MainMenu);
		manager.goBackToOnlineMenu = Button("GoBackToOnlineMenu", network.transform, OnlineMenu);
		manager.goBackToCharacterSelect = Button("GoBackToCharacterSelect", network.transform, CharacterSelectScene);
		// This one is a MenuObjectNetwork rather than a MenuObjectRunbow, and no play list is set
		// on it.
		manager.goToANewRoom = Child("GoToANewRoom", network.transform).AddComponent<MenuObjectNetwork>();
	}

	static MenuObjectRunbow Button(string name, Transform parent, int scene)
	{
		MenuObjectRunbow button = Child(name, parent).AddComponent<MenuObjectRunbow>();
		// All three buttons get the same four settings; only the target scene differs.
		button.playList = new[] { scene };
		button.createPlayList = true;
		button.repeatCharacters = true;
		button.backButNotToMenu = true;
		return button;
	}
}
