using UnityEngine;
using Xunit;

// The Bowhemoth run (mode 5): the main menu's "-16" button, the start animation, then the BH scenes one after another.
public class BowhemothTests
{
	[Fact]
	public void LoadPointActivatesTheNextSceneCarryingTimerAndDeaths()
	{
		Levels.ToMainMenu(2);
		Engine.RegisterScene(Boot.Bowhemoth, "BowhemothStartAnim", () => new GameObject("BowhemothManager").AddComponent<BowhemothManager>());
		Engine.RegisterScene(Boot.BH1, "BH1", () => BH(1));
		Engine.RegisterScene(Boot.BH1 + 1, "BH2", () => BH(2));
		BowhemothManager.deaths = 5;							// an earlier run's: the start animation resets it
		Engine.Build(() =>
		{
			GameObject go = new GameObject("BowhemothButton");
			go.AddComponent<SpriteRenderer>();
			MenuObjectRunbow button = go.AddComponent<MenuObjectRunbow>();
			// Selected, so the tap of A below presses this button.
			button.selected = button.activateWithMenuNext = true;
			button.gameMode = 5;
			button.playList = new[] { -16 };
		});
		Engine.StepSeconds(0.2f);
		Levels.Tap(0, "A");
		World.FinishTransition();
		Assert.Equal("BowhemothStartAnim", Application.loadedLevelName);
		Assert.Equal(0, BowhemothManager.deaths);
		GameManager.instance.CreateTransition(-7, Boot.BH1);		// the animation's end
		World.FinishTransition();

		Levels.WaitForGo();
		WiiUInput.SetGamePadStick(new Vector2(1, 0));			// Hue jumps the gap at 8..14, Val runs into it
		WiiUInput.SetStick(Levels.Pad(1), 1, 0);
		MovementController hue = Levels.Runner(0);
		Transform bowhemoth = GameObject.Find("Bowhemoth").transform;
		Assert.True(Engine.StepUntil(() => hue.transform.position.x > 5f, 60 * 2), "Hue did not run");
		WiiUInput.Press("gamepad", "A");
		Assert.True(Engine.StepUntil(() => hue.transform.position.x > 16f, 60 * 2), "no jump");
		WiiUInput.Release("gamepad", "A");
		Assert.Equal(0f, bowhemoth.position.x);					// the background waits for its parallax point at x = 20
		Assert.True(Engine.StepUntil(() => !Levels.Runner(1), 60 * 4), "Val did not fall");
		// GetLeaving turns true at the load point, x = 30, which Hue reaches alone.
		Assert.True(Engine.StepUntil(() => BowhemothManager.bowhemothManager.GetLeaving(), 60 * 4), "no load point");
		float timer = BowhemothManager.timer;
		Assert.True(bowhemoth.position.x > 0f);					// then follows the camera
		Assert.True(hue.GetComponent<PlayerInput>().disableControl);
		Assert.True(Engine.StepUntil(() => Application.loadedLevelName == "BH2", 60 * 2), "BH2 not activated");
		Engine.Step();
		Assert.True(BowhemothManager.timer > timer + 0.9f);		// the fade, then on
		Assert.Equal(2, BowhemothManager.bowhemothManager.currLevel);
		// Val's fall in BH1 counts on the total that the start animation reset to zero: one death.
		Assert.EndsWith("\n1 deaths", BowhemothManager.bowhemothManager.GetComponent<TextMesh>().text);
		Assert.NotNull(Levels.Runner(0));
		Assert.NotNull(Levels.Runner(1));

		// The sticks set before are still held to the right, so both runners run into the gap
		// without jumping.
		Levels.WaitForGo();										// everyone runs into the gap
		Assert.True(Engine.StepUntil(() => LevelTransition.instance, 60 * 6), "no jeer");
		// With everyone dead, the transition reloads the same scene, BH2, rather than going on.
		Assert.Equal("BH2", LevelTransition.instance.forceLevel);
		World.FinishTransition();
		Assert.Equal("BH2", Application.loadedLevelName);
		Assert.NotNull(Levels.Runner(1));
		// One death in BH1 plus both runners in BH2: 1 + 2 = 3.
		Assert.Equal(3, BowhemothManager.deaths);
		Assert.Equal(3, StatTracker.GetStat("numDeathBowhemoth"));
		Assert.Empty(Engine.Errors);
	}

	/// <summary>A BH scene: a run level with a gap at 8..14 and no finish within reach, the BowhemothManager with its stat text, a Parallax
	/// background "Bowhemoth" waiting for its point at x = 20, the load point at x = 30.</summary>
	static void BH(int n)
	{
		Levels.BuildRunLevel(200f, -20f, 8f, 14f, 60f);
		GameObject.Find("_LevelManager").GetComponent<LevelManager>().isBowhemoth = true;
		GameObject manager = new GameObject("BowhemothManager");
		manager.AddComponent<TextMesh>();
		manager.AddComponent<BowhemothManager>().currLevel = n;
		BowhemothTrigger point = Levels.Trigger("ParallaxPoint", 20f).AddComponent<BowhemothTrigger>();
		point.isParallaxPoint = true;
		new GameObject("Bowhemoth").AddComponent<Parallax>().bowhemothTrigger = point;
		Levels.Trigger("LoadPoint", 30f).AddComponent<BowhemothTrigger>().isLoadPoint = true;
	}
}
