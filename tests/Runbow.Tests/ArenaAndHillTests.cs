using UnityEngine;
using Xunit;

// King of the Hill (mode 2) and arena (mode 3) levels with runners: GamePad (player 0, red Hue), Pro Controllers (players 1, 2).
public class ArenaAndHillTests
{
	[Fact]
	public void AloneOnTheHillTheTimerRunsDownToAPointWhileTheFallenRespawn()
	{
		Levels.ToMainMenu(2);
		Levels.BuildAll(Boot.Koth, "Koth", BuildHillLevel);
		Levels.Play(2, -2);									// a random level from the KotH range
		// Any level of the KotH range may be picked, so nothing below may depend on which one it
		// is.
		Assert.InRange(Application.loadedLevel, Boot.Koth, Boot.Koth + 4);
		GameManager game = GameManager.instance;
		Renderer counter = GameObject.Find("Counter").renderer;
		TextMesh time = counter.GetComponent<TextMesh>();
		Levels.WaitForGo();

		WiiUInput.SetGamePadStick(new Vector2(1, 0));		// both run onto the hill at x = 5..15
		WiiUInput.SetStick(Levels.Pad(1), 1, 0);
		Engine.StepSeconds(1f);
		WiiUInput.SetGamePadStick(Vector2.zero);
		WiiUInput.SetStick(Levels.Pad(1), 0, 0);
		Engine.StepSeconds(2f);
		Assert.False(counter.enabled);						// two on the hill: no timer

		WiiUInput.SetStick(Levels.Pad(1), -1, 0);			// Val runs back off the floor's end at x = -20
		Assert.True(Engine.StepUntil(() => counter.enabled, 60), "Hue never alone");
		Engine.StepSeconds(0.5f);
		Assert.Equal("6", time.text);						// Hue's 6 s for 2 to 5 players, untouched while two were there
		Assert.True(Engine.StepUntil(() => !Levels.Runner(1), 60 * 4), "no death");
		WiiUInput.SetStick(Levels.Pad(1), 0, 0);
		Assert.False(game.playersAlive[1]);
		// The count keeps running while Val is dead, since Hue is then alone on the hill.
		Assert.True(int.Parse(time.text) < 4, "the timer runs");

		// 61 steps: the one second of secondsToRespawn plus one step of margin.
		Assert.True(Engine.StepUntil(() => Levels.Runner(1), 61), "no respawn");	// after secondsToRespawn (1 s)
		Assert.True(game.playersAlive[1]);
		Vector3 spawn = Levels.Runner(1).transform.position;
		// Val comes back at one of the level's spawn points, x = 0 down to -16, all off the hill.
		Assert.Contains(GameObject.FindGameObjectsWithTag("Spawnpoint"), point => point.transform.position == spawn);
		Assert.True(LevelTransition.instance == null);

		// With Val respawned off the hill and the stick released, Hue stays alone and the rest of
		// the count runs out.
		Assert.True(Engine.StepUntil(() => LevelTransition.instance, 60 * 3), "no win");
		Assert.Equal(1, game.getScore(0));
		Assert.Equal(0, game.getScore(1));
		Engine.Step();
		Assert.Equal(0, LevelTransition.instance.playerNumber);		// the cheer for red hue
		World.FinishTransition();
		Assert.Equal("MenuPressScore", Application.loadedLevelName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheLastRunnerStandingInTheArenaGetsThePoint()
	{
		Levels.ToMainMenu(3);
		Levels.BuildAll(Boot.Arena, "Arena", BuildArena);
		Levels.Play(3, -3);									// a random level from the arena range
		Assert.InRange(Application.loadedLevel, Boot.Arena, Boot.Arena + 4);
		GameManager game = GameManager.instance;
		Levels.WaitForGo();

		WiiUInput.SetStick(Levels.Pad(2), -1, 0);			// player 2 runs off the floor's left end
		Assert.True(Engine.StepUntil(() => !Levels.Runner(2), 60 * 5), "no death");
		Engine.StepSeconds(1f);
		Assert.True(LevelTransition.instance == null);		// two left: no winner yet

		WiiUInput.SetStick(Levels.Pad(1), -1, 0);			// then player 1
		Assert.True(Engine.StepUntil(() => LevelTransition.instance, 60 * 3), "no winner");
		// Only the survivor, player 0, scores; the fallen get nothing.
		Assert.Equal(new[] { 1, 0, 0 }, new[] { game.getScore(0), game.getScore(1), game.getScore(2) });
		Engine.Step();
		Assert.Equal(0, LevelTransition.instance.playerNumber);	// the cheer for player 0
		Assert.Empty(Engine.Errors);
	}

	/// <summary>A KotH level: the run level's grid and spawn points (x = 0 down to -16) on a floor from -20 to 20, the camera
	/// locked, and the "Hill" trigger at x = 5..15 with its counter and auras (6 s to win for 2 to 5 players, respawn after 1 s).</summary>
	internal static void BuildHillLevel()
	{
		BuildArena();
		// With two runners, Val's fall would otherwise leave Hue last standing and end the level
		// before the hill timer could run.
		GameObject.Find("_LevelManager").GetComponent<LevelManager>().lastStandingWins = false;
		// Centred at x = 10 and 10 wide: x = 5..15.
		GameObject hill = Levels.Trigger("Hill", 10f, 10f);
		KingOfTheHill king = hill.AddComponent<KingOfTheHill>();
		king.secondsToWinIf2To5 = 6f;
		king.secondsToWinIf6To9 = 9f;
		king.secondsToRespawn = 1f;
		king.counter = new GameObject("Counter");
		king.counter.AddComponent<TextMesh>();
		king.counter.AddComponent<MeshRenderer>();
		king.aura1 = new GameObject("Aura1").AddComponent<ColoredObject>();
		king.aura2 = new GameObject("Aura2").AddComponent<ColoredObject>();
		foreach (ColoredObject aura in new[] { king.aura1, king.aura2 })
			aura.gameObject.AddComponent<SpriteRenderer>();
		GameObject poof = new GameObject("RespawnPoof");
		poof.AddComponent<SpriteRenderer>();
		king.respawnAnimation = Engine.Prefab(poof);
	}

	/// <summary>An arena: the run level's grid and spawn points on a floor from -20 to 20, the camera locked, last runner standing wins.</summary>
	static void BuildArena()
	{
		// The finish at 1000 is never reached, so the round can end only by the mode's own rule.
		Levels.BuildRunLevel(1000f, -20f, 20f);				// (its finish far beyond the floor)
		LevelManager level = GameObject.Find("_LevelManager").GetComponent<LevelManager>();
		level.lockCamera = true;
		level.lastStandingWins = true;
	}

	[Fact]
	public void ATieOnTheLastLevelAfterCharacterSelectAddsATiebreak()
	{
		Levels.ToMainMenu(3);
		Levels.BuildAll(Boot.Arena, "Arena", BuildArena);
		GameManager game = GameManager.instance;
		game.gameMode = 2;
		game.setMinPlayers(1);
		game.setMaxPlayers(9);
		game.GeneratePlayList(new[] { -2, -2 });				// as a mode button: {3, KotH, KotH, victory}
		Assert.Equal(new[] { Boot.CharacterSelectScene, Boot.VictoryScreen }, new[] { game.playList[0], game.playList[3] });
		for (int scene = 0; scene < 3; scene++)					// character select, then the two levels
		{
			game.CreateTransition();
			World.FinishTransition();
			if (scene > 0)
				game.updateScore(scene - 1);						// one point each for players 0 and 1: a tie
		}
		game.CreateTransition();
		Engine.Step();
		// A tie sends play to an arena level rather than to the victory screen at playList[3],
		// even with gameMode 2.
		Assert.InRange(LevelTransition.instance.nextLevel, Boot.Arena, Boot.Arena + 4);
		Assert.True(game.isItTie());
		World.FinishTransition();
		Assert.True(Levels.Runner(0) && Levels.Runner(1) && !Levels.Runner(2), "only the tied players run the tiebreak");
	}
}
