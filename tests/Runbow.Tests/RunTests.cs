using UnityEngine;
using Xunit;

// A run level with two runners: GamePad (player 0, red Hue) and Pro Controller 0 (player 1, blue Val).
public class RunTests
{
	[Fact]
	public void CountdownThenRunJumpTheGapAndFinishFirst()
	{
		Levels.StartRun(2, () => {
			Levels.BuildRunLevel(30f, -20f, 12f, 18f, 50f);
			Levels.Trigger("AutoScroll", 3f).AddComponent<CameraTrigger>();
		});
		MovementController hue = Levels.Runner(0);
		// The stick is held through the countdown to prove input is ignored until go.
		WiiUInput.SetGamePadStick(new Vector2(1, 0));
		// At 2.5 s the countdown still shows "2".
		Engine.StepSeconds(2.5f);
		Assert.Equal("2", GameObject.Find("Countdown(Clone)").GetComponent<TextMesh>().text);
		Assert.Equal(0f, hue.transform.position.x);			// controls locked until go

		Levels.WaitForGo();
		Engine.StepSeconds(0.5f);
		// 10 is the runner's max walk speed, reached within half a second.
		Assert.Equal(10f, hue.rigidbody.velocity.x);
		WiiUInput.SetGamePadStick(Vector2.zero);
		Engine.StepSeconds(1.5f);
		Assert.True(Camera.main.transform.position.x > hue.transform.position.x, "auto-scroll past a runner standing still");	// the trigger at x = 3

		WiiUInput.SetGamePadStick(new Vector2(1, 0));
		WiiUInput.Press("gamepad", "A");
		// 30 frames at 60 a second is half a second of held A.
		Engine.Step(30);
		WiiUInput.Release("gamepad", "A");
		Engine.Step();
		Assert.True(hue.transform.position.y > 4f);			// A held: a full jump over the gap at 12..18
		// A second tap in mid-air.
		Levels.Tap(0, "A");
		Assert.True(hue.rigidbody.velocity.y > 9f, "double jump");

		Assert.True(Engine.StepUntil(() => LevelTransition.instance, 60 * 4), "no finish");
		Assert.Equal(1, GameManager.instance.getScore(0));
		Assert.Equal(0, GameManager.instance.getScore(1));
		// One frame for the transition to take the winner's number.
		Engine.Step();
		Assert.Equal(0, LevelTransition.instance.playerNumber);
		Assert.Equal("red hue", LocalizationDictionary.insertNameHere);
		World.FinishTransition();
		Assert.Equal("MenuPressScore", Application.loadedLevelName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LandedPunchStunsAndKnocksIntoAFallThatKills()
	{
		Levels.StartRun(2, () => Levels.BuildRunLevel(60f, -20f, 4f, 20f, 80f));
		Levels.WaitForGo();
		MovementController hue = Levels.Runner(0);
		GameManager game = GameManager.instance;

		Levels.Tap(1, "Y");									// Val jabs Hue from behind, towards the gap at 4..20
		Engine.Step(2);
		Assert.True(hue.getStunned());
		Assert.Equal(1, game.playerStats[1].numPunch);
		Assert.Equal(1, game.playerStats[1].numPunchLanded);
		Assert.Equal(1, game.playerStats[0].numStunned);
		Engine.StepSeconds(0.5f);
		// Within half a second he is thrown forward past x = 3 and up above 1.5.
		Assert.True(hue.transform.position.x > 3f && hue.transform.position.y > 1.5f, "knockback");

		Assert.True(Engine.StepUntil(() => !hue, 60 * 4), "no fall death");
		Assert.False(game.playersAlive[0]);
		Assert.Equal(1, game.playerStats[0].numDeath);
		Assert.Equal(1, StatTracker.GetStat("numDeathFall"));

		WiiUInput.SetStick(Levels.Pad(1), 1, 0);			// Val runs into the gap too: everyone dead
		Assert.True(Engine.StepUntil(() => LevelTransition.instance, 60 * 5), "no jeer");
		// -5 is the number the transition gets when no runner is left.
		Assert.Equal(-5, LevelTransition.instance.playerNumber);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AutoZoomOutAtItsSpeedWhileARunnerIsFarAndBackInWhenHeReturns()
	{
		Levels.StartRun(2, () => {
			Levels.BuildRunLevel(1000f);					// a floor to x = 1020
			LevelManager level = GameObject.Find("_LevelManager").GetComponent<LevelManager>();
			level.lockCamera = true;						// the camera held at x = 0
			level.autoZoom = true;
			level.autoZoomMinMax = new Vector2(13, 20);		// the normal view (13) the closest
		});
		Camera camera = Camera.main;
		Levels.WaitForGo();
		WiiUInput.SetGamePadStick(new Vector2(1, 0));		// Hue runs off to the right, Val stays
		Assert.True(Engine.StepUntil(() => camera.orthographicSize > 13f, 60 * 5), "no zoom out");
		// The zoom starts only once Hue is past x = 28.
		Assert.True(Levels.Runner(0).transform.position.x > 28f);
		Engine.StepSeconds(0.5f);
		// 13 + 5 × 0.5 s = 15.5, which falls inside 15..16.
		Assert.InRange(camera.orthographicSize, 15f, 16f);	// autoZoomSpeed (5) a second
		WiiUInput.SetGamePadStick(new Vector2(-1, 0));		// and back to Val
		// Exact equality holds because the size is clamped at autoZoomMinMax.x on the way back in.
		Assert.True(Engine.StepUntil(() => camera.orthographicSize == 13f, 60 * 5), "no zoom in");
		Assert.True(Levels.Runner(0).transform.position.x < 28f);
		Assert.Empty(Engine.Errors);
	}
}
