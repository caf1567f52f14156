/*
 * Builds the character select scene with nine slots and an offline start button, then drives it
 * with a GamePad and Pro Controllers: joining, stepping characters and colours, getting ready and
 * starting the first level. ToCharacterSelect must run first in each test, since it sets the
 * costumes field that the Picked helper reads. Tap holds a button for one frame and then waits 0.3
 * s, so each input registers once before the next is sent.
 */
using UnityEngine;
using Xunit;

/// <summary>Scene 3 "MenuCharacterSelect" as the scene holds it: nine player slots, the offline start and its warning.</summary>
public static class CharacterSelectScene
{
	public static void BuildCharacterSelect()
	{
		for (int i = 0; i < 9; i++)
			Slot(i);

		// ReadyOffline answers to Start (Plus in the first test); its ReadyText renderer starts
		// disabled, and the first test expects it enabled once both players are ready.
		MenuObjectRunbow ready = new GameObject("ReadyOffline").AddComponent<MenuObjectRunbow>();
		ready.playList = new int[0];
		ready.activateWithStart = true;
		ready.limitedPlayers = true;
		ready.request = true;
		Boot.Child("ReadyText", ready.transform).AddComponent<MeshRenderer>().enabled = false;

		MenuObject notEnough = new GameObject("NotEnoughPlayers").AddComponent<MenuObject>();
		Boot.Child("NotEnoughText", notEnough.transform).AddComponent<MeshRenderer>().enabled = false;

		new GameObject("HoldB").AddComponent<Animator>();
	}

	static void Slot(int playerNum)
	{
		// Slot n is named Player n + 1, e.g. Player1 for player 0, the name the tests' Slot helper
		// finds; slots sit 3 units apart with view ids from 10 upwards.
		GameObject slot = new GameObject("Player" + (playerNum + 1));
		slot.tag = "Player";
		slot.transform.position = Vector3.right * 3 * playerNum;
		slot.AddComponent<PhotonView>().viewID = 10 + playerNum;
		CharacterSelect select = slot.AddComponent<CharacterSelect>();
		select.playerNum = playerNum;
		select.countdownTime = 0.2f;
		select.controllerAnimationTime = 0.5f;

		Boot.Skeleton("SpriteHue", slot.transform, false, false);
		Boot.Skeleton("SpriteVal", slot.transform, true, false);
		select.nameText = Boot.Text("Name", slot.transform).GetComponent<TextMesh>();
		LocalizedText readySign = Boot.Text("ReadySign", slot.transform);
		Visibility(readySign.gameObject).visibleAfterConfirmation = true;
		select.readySign = readySign.gameObject;

		select.animatedController = Boot.Child("AnimatedController", slot.transform);
		Boot.Child("Hand", select.animatedController.transform).AddComponent<Animator>();
		// The animated controller gets sprites but no visibility flags; only the controller icon's
		// parts are shown by the select state.
		Appearance(select.animatedController, false);
		select.controllerAppearance = new[] { Appearance(Boot.Child("ControllerIcon", slot.transform), true) };

		GameObject frame = Boot.Child("Frame", slot.transform);
		frame.AddComponent<SpriteRenderer>();
		ColoredObject colour = frame.AddComponent<ColoredObject>();
		colour.lookAt = slot;
		colour.textureBasedOnPlayer = new Sprite[0];
	}

	static ControllerAppearance Appearance(GameObject holder, bool shownBySelectState)
	{
		ControllerAppearance appearance = holder.AddComponent<ControllerAppearance>();
		appearance.channel = Boot.Child("Channel", holder.transform).AddComponent<SpriteRenderer>();
		appearance.controller = Boot.Child("Controller", holder.transform).AddComponent<SpriteRenderer>();
		if (shownBySelectState)
		{
			Visibility(appearance.channel.gameObject).visibleOnCharacterSelect = true;
			Visibility(appearance.controller.gameObject).visibleOnCharacterSelect = true;
		}
		appearance.controllerSprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		appearance.channelSprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		return appearance;
	}

	static CharacterSelectVisibility Visibility(GameObject go)
	{
		return go.AddComponent<CharacterSelectVisibility>();
	}
}

// Character and costume select: two controllers take slots, pick characters and colours, get ready and start.
public class CharacterSelectTests
{
	CostumesManager costumes;

	/// <summary>The main menu's Run button, pressed on the GamePad, builds the playlist and goes to character select.</summary>
	void ToCharacterSelect()
	{
		World.ToMainMenu();
		Engine.RegisterScene(Boot.CharacterSelectScene, "MenuCharacterSelect", CharacterSelectScene.BuildCharacterSelect);
		Engine.Build(() =>
		{
			MenuObjectRunbow run = new GameObject("Run").AddComponent<MenuObjectRunbow>();
			// Playlist -1 with createPlayList builds the run playlist; maxPlayers 2 caps the
			// slots, which the third player's join at the end of the first test checks.
			run.playList = new[] { -1 };
			run.createPlayList = true;
			run.gameMode = 1;
			run.maxPlayers = 2;
			run.hasGMP = true;
			run.activateWithMenuNext = true;
			run.selected = true;
		});
		WiiUInput.ConnectGamePad();
		WiiUInput.Connect(0, WiiUInput.Kind.Pro);
		Engine.Step(10);
		Tap("gamepad", "A");	// joins the GamePad
		// The second tap activates the selected Run button, leading to the transition finished
		// below.
		Tap("gamepad", "A");
		World.FinishTransition();
		Assert.Equal("MenuCharacterSelect", Application.loadedLevelName);
		costumes = GameManager.instance.GetComponent<CostumesManager>();
		Engine.Step(10);
	}

	static void Tap(string device, string button)
	{
		WiiUInput.Press(device, button);
		Engine.Step();
		WiiUInput.Release(device, button);
		Engine.StepSeconds(0.3f);
	}

	static CharacterSelect Slot(int playerNum)
	{
		return GameObject.Find("Player" + (playerNum + 1)).GetComponent<CharacterSelect>();
	}

	void Join(string device, int playerNum)
	{
		Tap(device, "A");
		Engine.StepSeconds(0.5f);
		Assert.Equal(CharacterSelectStates.characterSelect, Slot(playerNum).state);
	}

	string Picked(int playerNum)
	{
		// Reads as code, skeleton and colour number, e.g. "DEFAULT val 2" for Val's default
		// costume in colour 2.
		return costumes.GetCostume(playerNum).code + (costumes.GetCostume(playerNum).femaleSkeleton ? " val " : " hue ") + costumes.GetColorNum(playerNum);
	}

	[Fact]
	public void TwoPlayersJoinPickGetReadyAndStartTheFirstLevelInTheirColours()
	{
		ToCharacterSelect();
		Join("gamepad", 0);
		Join("pro0", 1);
		// Each player starts as default Hue in the colour of its player number, 0 and 1.
		Assert.Equal("DEFAULT hue 0", Picked(0));
		Assert.Equal("DEFAULT hue 1", Picked(1));

		// Right steps hue, val, the gentleman, toku, and past the locked lilac and spaceman back to hue.
		string[] steps = { "DEFAULT val 0", "GTLM hue 0", "TOKU val 0", "DEFAULT hue 0", "DEFAULT val 0" };
		foreach (string step in steps)
		{
			Tap("gamepad", "Right");
			Assert.Equal(step, Picked(0));
		}
		// Down moves from the character row to the colour row; two Rights then step colour 0 to 2.
		Tap("gamepad", "Down");
		Assert.Equal(CharacterSelectStates.colourSelect, Slot(0).state);
		Tap("gamepad", "Right");
		Tap("gamepad", "Right");
		Assert.Equal("DEFAULT val 2", Picked(0));
		Tap("gamepad", "A");
		Assert.Equal(CharacterSelectStates.ready, Slot(0).state);

		// One player still choosing keeps the start back.
		GameObject readyOffline = GameObject.Find("ReadyOffline");
		Assert.False(readyOffline.GetComponent<MenuObject>().selected);

		Tap("pro0", "Down");
		Tap("pro0", "Left");
		// Player 1 steps Left from colour 1 to 0, which is free here because player 0 is on Val's
		// skeleton.
		Assert.Equal("DEFAULT hue 0", Picked(1));
		Tap("pro0", "A");
		Assert.True(readyOffline.GetComponent<MenuObject>().selected);
		Assert.True(readyOffline.GetComponentInChildren<Renderer>().enabled);
		Assert.Equal("MenuCharacterSelect", Application.loadedLevelName);
		WiiUInput.Connect(1, WiiUInput.Kind.Pro);			// a third player: the Run button takes two
		Tap("pro1", "A");
		Assert.Equal(CharacterSelectStates.inactive, Slot(2).state);

		Tap("gamepad", "Plus");
		World.FinishTransition();
		Assert.Equal(GameManager.instance.playList[1], Application.loadedLevel);
		Assert.StartsWith("Run", Application.loadedLevelName);
		Assert.Equal("DEFAULT val 2", Picked(0));
		Assert.Equal("DEFAULT hue 0", Picked(1));
		// Each player's colour is the Boot.colours entry at their colour number.
		Assert.Equal(Boot.colours[2], costumes.GetColor(0));
		Assert.Equal(Boot.colours[0], costumes.GetColor(1));
		Assert.True(costumes.GetReadyPlayers(0) && costumes.GetReadyPlayers(1) && !costumes.GetReadyPlayers(2));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ColoursStayUniqueOnEachSkeleton()
	{
		ToCharacterSelect();
		Join("gamepad", 0);
		Join("pro0", 1);
		Tap("pro0", "Down");
		Tap("pro0", "Left");
		// Here player 0 holds Hue in colour 0, so Left from 1 skips it and wraps to 8.
		Assert.Equal("DEFAULT hue 8", Picked(1));

		// On Val's skeleton, Hue's red is free.
		Tap("pro0", "Up");
		Tap("pro0", "Right");
		// Up returns to the character row, and Right switches to Val while keeping colour 8.
		Assert.Equal("DEFAULT val 8", Picked(1));
		Tap("pro0", "Down");
		Tap("pro0", "Right");
		// Right from 8 wraps to 0, which player 0 holds on Hue's skeleton but which is free on
		// Val's.
		Assert.Equal("DEFAULT val 0", Picked(1));
		Assert.Equal("DEFAULT hue 0", Picked(0));
		Assert.Empty(Engine.Errors);
	}
}
