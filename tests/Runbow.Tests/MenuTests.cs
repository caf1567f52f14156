/*
 * Each test builds the main menu through World.ToMainMenu with MainMenuScene, joins one GamePad
 * with A, and then drives the menu with Press and Stick. The fields hold the buttons and highlight
 * renderers that MainMenuScene creates, which the tests read after each input. One test moves from
 * Versus to Run and checks the playlist that character select receives. The other sends the locked
 * space adventure to its eShop button and captures what the eShop switch writes to the console.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The main menu ("MenuPress") as the scene holds it: a web of MenuObjects driven by a joined GamePad.
public class MenuTests
{
	MenuObjectJumpToMenu versus;
	MenuObjectRunbow run, space;
	MenuObjectEshop eShop;
	SpriteRenderer versusHighlight, spaceHighlight, buySign;

	/// <summary>
	/// xUnit makes a new instance for each Fact, so every test starts from a freshly booted menu
	/// with exactly one joined controller.
	/// </summary>
	public MenuTests()
	{
		World.ToMainMenu(buildMenu: MainMenuScene);
		WiiUInput.ConnectGamePad();
		Press(WiiUGamePadButton.A);	// joins: GameManager.Update's InputParser.Join
		Assert.Equal(1, InputParser.ControllerCount());
	}

	/// <summary>Versus (selected) opens the run button; right of it the space adventure, which needs its DLC, else its eShop button.</summary>
	void MainMenuScene()
	{
		versus = Button<MenuObjectJumpToMenu>("Versus");
		run = Button<MenuObjectRunbow>("Run");
		space = Button<MenuObjectRunbow>("SpaceAdventure");
		eShop = Button<MenuObjectEshop>("BuySpaceAdventure");

		versus.selected = true;
		versus.right = space.gameObject;
		versus.selectedFirst = run.gameObject;
		space.left = versus.gameObject;
		run.back = versus.gameObject;
		eShop.back = space.gameObject;

		run.gameMode = 1;
		run.createPlayList = true;
		run.playList = new[] { -1, -1, -1 };	// three random runs
		run.hasGMP = true;

		space.gameMode = -1;
		space.playList = new[] { -16 };
		space.needDlc = DownloadableContent.spaceAdventure;
		space.eShopButton = eShop;

		versusHighlight = Visibility("VersusHighlight", versus, true, DownloadableContent.NONE);
		spaceHighlight = Visibility("SpaceHighlight", space, true, DownloadableContent.NONE);
		buySign = Visibility("BuySign", space, false, DownloadableContent.spaceAdventure);
	}

	/// <summary>
	/// Every button gets a SpriteRenderer and activateWithMenuNext, so an A from Press activates
	/// whichever button is selected.
	/// </summary>
	static T Button<T>(string name) where T : MenuObject
	{
		GameObject go = new GameObject(name);
		go.AddComponent<SpriteRenderer>();
		T button = go.AddComponent<T>();
		button.activateWithMenuNext = true;
		return button;
	}

	/// <summary>
	/// The returned renderer follows lookAt. The onlyWhenSelected flag shows it only while that
	/// button is selected, and hideWithDlc hides it when that content is owned. For example,
	/// buySign is expected to be enabled because the space adventure content is absent.
	/// </summary>
	static SpriteRenderer Visibility(string name, MenuObject lookAt, bool onlyWhenSelected, DownloadableContent hideWithDlc)
	{
		GameObject go = new GameObject(name);
		SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
		MenuVisibility visibility = go.AddComponent<MenuVisibility>();
		visibility.lookAt = lookAt.gameObject;
		visibility.invisibleWhenUnselected = onlyWhenSelected;
		visibility.hideWithDlc = hideWithDlc;
		visibility.visibleInGameModes = new int[0];
		return sprite;
	}

	/// <summary>
	/// The button is held for one frame, then 0.2 s of frames run after release, so the next call
	/// counts as a separate press.
	/// </summary>
	static void Press(WiiUGamePadButton button)
	{
		WiiUInput.Press(button);
		Engine.Step();
		WiiUInput.Release(button);
		Engine.StepSeconds(0.2f);
	}

	/// <summary>
	/// The stick is tilted for two frames and then recentred, which moves the selection one step.
	/// </summary>
	static void Stick(float x)
	{
		WiiUInput.SetGamePadStick(new Vector2(x, 0));
		Engine.Step(2);
		WiiUInput.SetGamePadStick(Vector2.zero);
		Engine.StepSeconds(0.2f);
	}

	[Fact]
	public void StickMovesTheSelectionAndRunStartsAtCharacterSelectWithItsPlaylist()
	{
		Assert.True(versusHighlight.enabled);
		Stick(1);
		Assert.True(space.selected);
		Assert.False(versus.selected);
		Assert.True(spaceHighlight.enabled);
		Assert.False(versusHighlight.enabled);
		Stick(-1);
		Assert.True(versus.selected);

		Press(WiiUGamePadButton.A);
		Assert.True(run.selected);
		Assert.False(versus.selected);

		Press(WiiUGamePadButton.A);
		World.FinishTransition();

		Assert.Equal(Boot.CharacterSelectScene, Application.loadedLevel);
		Assert.Equal(1, GameManager.instance.gameMode);
		int[] playList = GameManager.instance.playList;
		// The five entries are a leading 3, the three random runs from run.playList, and the
		// victory screen appended last.
		Assert.Equal(5, playList.Length);
		Assert.Equal(3, playList[0]);
		for (int i = 1; i <= 3; i++)
			Assert.InRange(playList[i], Boot.RunEasy, Boot.RunHard + 3);	// the space run after them is locked without the DLC
		Assert.Equal(Boot.VictoryScreen, playList[4]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SpaceAdventureWithoutItsDlcGoesToTheEShopButton()
	{
		Stick(1);
		Assert.True(buySign.enabled);
		Press(WiiUGamePadButton.A);

		Assert.True(eShop.selected);
		Assert.False(space.selected);
		Assert.False(GameManager.instance.spaceAdventure);
		Assert.False(LevelTransition.instance);

		// Console output is redirected only around the press, and the finally block restores it
		// even if Press throws.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Press(WiiUGamePadButton.A);
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Contains("SYSSwitchToEShop(version=1.1.1&scene=aocs&dst_title_id=0005000010183000", output.ToString());
		// The level has not changed, so no transition was started.
		Assert.Equal(Boot.MainMenu, Application.loadedLevel);
		Assert.Empty(Engine.Errors);
	}
}
