using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Shared builders for game levels: the runner prefab PlayerSpawner instantiates, a run level's scene objects with
/// plain inspector values, and the way from boot into a running level with joined players. Others append here.
/// </summary>
public static class Levels
{
	/// <summary>Device name of a joined player's controller: player 0 the GamePad, players 1..4 Pro Controllers 0..3.</summary>
	public static string Pad(int player) { return player == 0 ? "gamepad" : "pro" + (player - 1); }

	/// <summary>Holds a button of a player's controller for some frames, releases it and runs one more frame.</summary>
	public static void Tap(int player, string button, int frames = 1)
	{
		WiiUInput.Press(Pad(player), button);
		Engine.Step(frames);
		// Releasing and stepping once more lets the button read as up before the next Tap presses
		// it again.
		WiiUInput.Release(Pad(player), button);
		Engine.Step();
	}

	/// <summary>The living runner of a player, or null.</summary>
	public static MovementController Runner(int playerNum)
	{
		// FindObjectsOfType returns only active objects, so a deactivated runner gives null. The
		// first match wins.
		foreach (MovementController runner in UnityEngine.Object.FindObjectsOfType<MovementController>())
			if (runner.playerNum == playerNum)
				return runner;
		return null;
	}

	/// <summary>Boots to the main menu, joins n players (see Pad) and readies them as character select leaves them: colour i, Hue for even players, Val for odd.</summary>
	public static void ToMainMenu(int players)
	{
		World.ToMainMenu();
		for (int i = 0; i < players; i++)
		{
			WiiUInput.Connect(Pad(i));
			Tap(i, "A");
		}
		// Each Tap of A must have joined exactly one controller before the players are readied.
		Assert.Equal(players, InputParser.ControllerCount());
		PhotonView view = PhotonView.Get(GameManager.instance);				// CharacterSelect's RPCs to the master client
		for (int i = 0; i < players; i++)
		{
			view.RPC("SetColor", PhotonTargets.MasterClient, i, i, false);
			view.RPC("SetAppearance", PhotonTargets.MasterClient, i, "DEFAULT", i % 2 == 1);
			view.RPC("SetReadyPlayers", PhotonTargets.MasterClient, i, true);
		}
		// This needs GameManager.instance from the boot above. It is set before Play, so
		// PlayerSpawner instantiates this prefab once a level loads.
		GameManager.instance.GetComponent<PlayerSpawner>().playerObject = Player();
	}

	/// <summary>Starts a playlist of levels in a game mode as the main menu's button does (same players, no character select); returns once the first is loaded.</summary>
	public static void Play(int gameMode, params int[] levels)
	{
		GameManager game = GameManager.instance;
		game.gameMode = gameMode;
		// A minimum of one lets a lone joined player start. Nine matches the nine spawnpoints and
		// the nine-entry powerup arrays of BuildRunLevel.
		game.setMinPlayers(1);
		game.setMaxPlayers(9);
		game.autoAddEnd = true;
		game.GeneratePlayList(levels, false, true);
		game.CreateTransition(-7);
		World.FinishTransition();
	}

	/// <summary>Joins n players and starts a run on RunEasy1 built by build (e.g. () => BuildRunLevel()).</summary>
	public static void StartRun(int players, Action build)
	{
		ToMainMenu(players);
		// Registered before Play, so loading RunEasy builds its objects with build.
		Engine.RegisterScene(Boot.RunEasy, "RunEasy1", build);
		Play(1, Boot.RunEasy);
	}

	/// <summary>Builds every scene of one kind of level with build: the five from first, named name1..name5 as in the build list.</summary>
	public static void BuildAll(int first, string name, Action build)
	{
		// Scene first + i is named with i + 1, so from Boot.Koth the names run Koth1 to Koth5.
		for (int i = 0; i < 5; i++)
			Engine.RegisterScene(first + i, name + (i + 1), build);
	}

	/// <summary>Runs frames until the starting grid has said go (controls unlocked).</summary>
	public static void WaitForGo()
	{
		// Waits up to 360 frames, six seconds at 60 a second. A StartingGrid must exist, or the
		// lookup throws.
		Assert.True(Engine.StepUntil(() => UnityEngine.Object.FindObjectOfType<StartingGrid>().CountdownOver(), 60 * 6), "no go");
	}

	/// <summary>
	/// A run level: Camera.main at (0, 8), "_LevelManager", a StartingGrid with its countdown and scoreboard, nine
	/// Spawnpoints from x = 0 backwards on the floor, the floor (x from/to pairs, top at y = 0; default one floor
	/// from -20 to finishX + 20) and a finish Checkpoint at finishX.
	/// </summary>
	public static void BuildRunLevel(float finishX = 40f, params float[] floor)
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 13;
		// At z = -20 the camera sits in front of the level at z = 0 and the scoreboard at z = -5.
		camera.transform.position = new Vector3(0, 8, -20);

		GameObject managers = new GameObject("_LevelManager");
		LevelManager level = managers.AddComponent<LevelManager>();
		level.levelName = "run level";
		// An empty array, not null, for a level without camera waypoints.
		level.cameraWaypoint = new Transform[0];
		level.scrollOffset = 5;
		PowerupsController powerups = managers.AddComponent<PowerupsController>();
		// One entry per player number: nine, as setMaxPlayers(9) and the spawnpoints allow.
		powerups.extraPunch = new bool[9];
		powerups.backwardsPunch = new bool[9];
		PowerupTypes[] all = { PowerupTypes.speedBoost, PowerupTypes.superPunch, PowerupTypes.lightning, PowerupTypes.timeSlow, PowerupTypes.placeSwap, PowerupTypes.grayScale, PowerupTypes.mimicry, PowerupTypes.shakeControls, PowerupTypes.cameraInverse };
		powerups.powerupPackages = new[] {
			new PowerupPackage { type = PowerupPackageTypes.allPowerups, superSpeedIfAlone = true, powerups = all },
			new PowerupPackage { type = PowerupPackageTypes.pureSkill, powerups = new PowerupTypes[0] },
			new PowerupPackage { type = PowerupPackageTypes.mixed, superSpeedIfAlone = true, powerups = new[] { PowerupTypes.speedBoost, PowerupTypes.superPunch, PowerupTypes.lightning } }
		};

		StartingGrid grid = new GameObject("StartingGrid").AddComponent<StartingGrid>();
		grid.scoreBoard = new GameObject("ScoreBoard");
		grid.scoreBoard.AddComponent<SpriteRenderer>();
		grid.scoreBoard.transform.position = new Vector3(0, 16, -5);
		grid.modeSprites = new[] { "GMP/Adventure", "GMP/Run", "GMP/King", "GMP/Arena", "GMP/Colourmaster", "GMP/Bowhemoth" };
		grid.progressText = Text("Progress", grid.transform);
		grid.progressTotalText = Text("ProgressTotal", grid.transform);
		grid.usuallyHiddenText = Text("TieBreaker", grid.transform);
		grid.levelNameOnlyText = Text("LevelName", grid.transform);
		grid.levelNameFirstText = Text("LevelNameFirst", grid.transform);
		grid.levelNameSecondText = Text("LevelNameSecond", grid.transform);
		grid.runTeamScore = Text("RunTeamScore", grid.transform);
		grid.colourMasterScore = Text("ColourMasterScore", grid.transform);
		grid.adventureScorecard = Boot.Child("AdventureScorecard", grid.transform).AddComponent<SpriteRenderer>();
		// The adventure scorecard starts hidden in a run level.
		grid.adventureScorecard.enabled = false;
		grid.adventureName = Text("AdventureName", grid.transform).gameObject.AddComponent<LocalizedText>();
		// Prefabs are built unparented, outside the grid.
		grid.countdownPrefab = Engine.Prefab(Text("Countdown", null).gameObject);
		TextMesh go = Text("Go", null);
		go.gameObject.AddComponent<LocalizedText>();
		grid.goPrefab = Engine.Prefab(go.gameObject);
		GameObject card = Text("Scorecard", null).gameObject;
		Boot.Child("Scorebox", card.transform).AddComponent<SpriteRenderer>();
		Skeleton("GhostHue", card.transform, false, false);
		Skeleton("GhostVal", card.transform, true, false);
		grid.scorecardPrefab = Engine.Prefab(card);

		// Spawnpoint i sits at x = -2i, so the nine run from 0 back to -16, inside the default
		// floor that starts at -20.
		for (int i = 0; i < 9; i++)
		{
			GameObject spawn = Boot.Child("Spawnpoint" + i, grid.transform);
			spawn.tag = "Spawnpoint";
			// At y = 1 a runner's 2-tall collider, centred on its position, rests with its bottom
			// on the floor top at y = 0.
			spawn.transform.position = new Vector3(-2f * i, 1, 0);
		}
		if (floor.Length == 0)
			floor = new[] { -20f, finishX + 20f };
		// Floor values are read in pairs. An odd trailing value is ignored, and a single value
		// builds no floor at all, not even the default.
		for (int i = 0; i + 1 < floor.Length; i += 2)
			Platform(floor[i], floor[i + 1], 0);

		Trigger("Finish", finishX).AddComponent<Checkpoint>();
	}

	/// <summary>A trigger box at x, from y = -5 to 25 (the height of the screen and more), for zones such as the finish.</summary>
	public static GameObject Trigger(string name, float x, float width = 2f)
	{
		GameObject zone = new GameObject(name);
		// Centre y = 10 and height 30 span y = -5 to 25.
		zone.transform.position = new Vector3(x, 10, 0);
		zone.transform.localScale = new Vector3(width, 30, 4);
		zone.AddComponent<BoxCollider>().isTrigger = true;
		return zone;
	}

	/// <summary>A solid platform on the Platform layer from x0 to x1, its top at y, 2 thick.</summary>
	public static GameObject Platform(float x0, float x1, float y)
	{
		GameObject platform = new GameObject("Platform");
		platform.layer = LayerMask.NameToLayer("Platform");
		// A centre at y - 1 with height 2 puts the top at y. Platform(-20, 60, 0) is centred at
		// (20, -1) and is 80 wide.
		platform.transform.position = new Vector3((x0 + x1) / 2, y - 1, 0);
		platform.transform.localScale = new Vector3(x1 - x0, 2, 4);
		platform.AddComponent<BoxCollider>();
		platform.AddComponent<MeshRenderer>();
		return platform;
	}

	/// <summary>
	/// The runner prefab as PlayerSpawner instantiates it: tag and layer Player, Rigidbody and a 1x2 BoxCollider,
	/// MovementController and PlayerInput, HueSprite/ValSprite skeletons, and the punch, ghost, particle and cursor prefabs.
	/// </summary>
	public static GameObject Player()
	{
		GameObject player = null;
		Engine.Build(() =>
		{
			player = new GameObject("Player");
			player.tag = "Player";
			player.layer = LayerMask.NameToLayer("Player");
			// Freezing z and rotation keeps the runner upright in the plane z = 0.
			player.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
			// 1 wide and 2 tall, matching the spawnpoints' y = 1.
			player.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
			MovementController move = player.AddComponent<MovementController>();
			player.AddComponent<PlayerInput>();
			move.walkSpeed = 1f;			// per frame, up to maxWalk
			move.maxWalk = 10f;
			move.maxCooldownWalk = 5f;
			move.maxFall = 20f;
			move.maxCooldownFall = 10f;
			move.jumpStrength = 9f;
			move.jumpDampen = 20f;
			Skeleton("HueSprite", player.transform, false, true);
			Skeleton("ValSprite", player.transform, true, true);

			GameObject punch = new GameObject("Punch");
			punch.layer = player.layer;
			Rigidbody body = punch.AddComponent<Rigidbody>();
			// Kinematic, without gravity and with a trigger collider: the punch reports overlaps
			// but is never moved or pushed by physics.
			body.isKinematic = true;
			body.useGravity = false;
			punch.AddComponent<BoxCollider>().isTrigger = true;
			punch.AddComponent<MeshRenderer>();
			Punch hit = punch.AddComponent<Punch>();
			hit.impactFreeze = 0.1f;
			hit.particle = Particles("PunchHit");
			hit.attackType = new[] {
				Attack(0f, 0.25f, false, 0.1f, 1f, 12f, new Vector2(1, 0.5f), new Vector2(1.2f, 0), new Vector2(1.6f, 1.2f), Vector2.zero),	// jab
				Attack(0f, 0.25f, true, 0.1f, 1f, 12f, new Vector2(1, 0.3f), new Vector2(1.2f, 0), new Vector2(1.6f, 1.2f), Vector2.zero),	// air jab
				Attack(0.15f, 0.4f, true, 0.3f, 1.2f, 10f, new Vector2(1, 1), new Vector2(0, -1), new Vector2(1.5f, 1.5f), new Vector2(0, -25)),	// ground pound
				Attack(0.1f, 0.4f, true, 0.2f, 1f, 14f, new Vector2(0.3f, 1), new Vector2(0.8f, 1), new Vector2(1.4f, 2f), new Vector2(0, 14)),	// uppercut
				Attack(0.3f, 0.6f, true, 0.3f, 1.5f, 18f, new Vector2(1, 0.4f), new Vector2(1.2f, 0), new Vector2(2f, 1.4f), new Vector2(25, 0))	// charge
			};
			// Index 2 is the ground pound. These fields are not among Attack's parameters, so they
			// are set afterwards.
			hit.attackType[2].directional = false;
			hit.attackType[2].changeScale = new Vector2(4, 1.5f);
			hit.attackType[2].changeOrigin = new Vector2(0, -1);
			move.punchObj = Engine.Prefab(punch);

			GameObject ghost = new GameObject("Ghost");
			Skeleton("GhostHue", ghost.transform, false, false);
			Skeleton("GhostVal", ghost.transform, true, false);
			TimeMove path = ghost.AddComponent<TimeMove>();
			path.makeChild = false;
			path.loop = false;
			path.movements = new[] { new TimeMovement { time = 2f, linearMovement = new LinearMovement { direction = new Vector3(4, 12, 0) }, circularMovement = new CircularMovement(), sinCosMovement = new SinCosMovement() } };
			// The ghost's 2-second path toward (4, 12) is disabled in the prefab.
			path.enabled = false;
			move.ghost = Engine.Prefab(ghost);

			move.landingParticles = Particles("LandingDust");
			move.runningParticles = Particles("RunningDust");
			move.boostParticles = Particles("BoostTrail");
			move.deathParticles1 = Particles("DeathPoof1");
			move.deathParticles2 = Particles("DeathPoof2");
			GameObject cursor = new GameObject("OutOfScreenCursor");
			cursor.AddComponent<SpriteRenderer>();
			cursor.AddComponent<LookAtPlayer>();
			cursor.AddComponent<ColoredObject>().textureBasedOnPlayer = new Sprite[0];
			move.outOfScreenCursor = Engine.Prefab(cursor);
			// Made a prefab last, after every component, field and child prefab above has been set
			// on it.
			Engine.Prefab(player);
		});
		return player;
	}

	static Punch.Attack Attack(float windup, float cooldown, bool waitForGrounded, float active, float stunTime, float force, Vector2 forceDir, Vector2 origin, Vector2 scale, Vector2 moveDir)
	{
		return new Punch.Attack { windup = windup, cooldown = cooldown, waitForGrounded = waitForGrounded, active = active, stunTime = stunTime, force = force, forceDir = forceDir, origin = origin, scale = scale, moveDir = moveDir };
	}

	static GameObject Particles(string name)
	{
		GameObject particles = new GameObject(name);
		particles.AddComponent<ParticleSystem>();
		return Engine.Prefab(particles);
	}

	static GameObject Skeleton(string name, Transform parent, bool female, bool animated)
	{
		GameObject skeleton = Boot.Skeleton(name, parent, female, animated);
		// Every skeleton, on a runner, ghost or scorecard, gets the same local offset.
		skeleton.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f);
		return skeleton;
	}

	/// <summary>A child holding a plain TextMesh.</summary>
	public static TextMesh Text(string name, Transform parent)
	{
		return Boot.Child(name, parent).AddComponent<TextMesh>();
	}
}
