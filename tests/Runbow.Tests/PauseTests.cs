/*
 * Tests the pause menu in a two-runner run level whose time scale is slowed to 0.5 by a
 * TimeOverride. StartPaused builds that state, steps past the go and has player 1 press Plus. Both
 * tests begin there: one pages through the control sheets and resumes, the other quits through the
 * back prompt to the main menu.
 */
using UnityEngine;
using Xunit;

// Pausing a running level: GameManager's pause menu, driven by the pausing player's controller.
public class PauseTests
{
	static TimeOverride StartPaused()
	{
		TimeOverride slowMotion = null;
		Levels.StartRun(2, () => {
			Levels.BuildRunLevel();
			slowMotion = new GameObject("TimeOverride").AddComponent<TimeOverride>();
			slowMotion.timeModifier = 0.5f;
		});
		Levels.WaitForGo();
		// One frame after the go lets the override take hold, so the later checks can tell a pause
		// (0) from the slowed speed (0.5).
		Engine.Step();
		Assert.Equal(0.5f, Time.timeScale);
		Levels.Tap(1, "Plus");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(slowMotion.blocked);
		Assert.True(MusicManager.GetIsPlaying("OptionsMenu"));
		Assert.NotNull(GameObject.Find("Pause(Clone)"));
		return slowMotion;
	}

	[Fact]
	public void PlusPausesAndThePausingPlayerResumes()
	{
		TimeOverride slowMotion = StartPaused();
		Levels.Tap(1, "Minus");								// the control sheets, page by page
		Assert.NotNull(GameObject.Find("Controls1(Clone)"));
		Levels.Tap(1, "A");
		Assert.Null(GameObject.Find("Controls1(Clone)"));
		Assert.NotNull(GameObject.Find("Controls2(Clone)"));
		Levels.Tap(1, "A");
		Assert.Null(GameObject.Find("Controls2(Clone)"));

		Levels.Tap(0, "Plus");								// only the pausing player resumes
		Assert.Equal(0f, Time.timeScale);
		Levels.Tap(1, "Plus");
		// Resuming brings back the override's 0.5, not 1.
		Assert.Equal(0.5f, Time.timeScale);
		Assert.False(slowMotion.blocked);
		Assert.True(MusicManager.GetIsPlaying(GameManager.instance.currentMusic));
		Assert.Null(GameObject.Find("Pause(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void QuitFromThePauseOverlayGoesBackToTheMainMenu()
	{
		StartPaused();
		Levels.Tap(1, "B");
		Assert.Null(GameObject.Find("Pause(Clone)"));
		Assert.NotNull(GameObject.Find("PauseBack(Clone)"));
		Levels.Tap(1, "A");
		Assert.True(LevelTransition.instance);
		World.FinishTransition();
		Assert.Equal("MenuPress", Application.loadedLevelName);
		// Leaving the level restores normal time.
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Errors);
	}
}
