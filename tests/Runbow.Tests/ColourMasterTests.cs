using UnityEngine;
using Xunit;

// A ColourMaster level (mode 4): the GamePad (player 0) is the ColourMaster on the touch screen, Pro Controllers 0 and 1 run.
public class ColourMasterTests
{
	[Fact]
	public void BombDroppedOnTheRunnersKillsThemAndTheColourMasterScores()
	{
		// Three players join; the score check below counts all three.
		Levels.ToMainMenu(3);
		GameManager.instance.colourMasterPrefab = ColourMasterBar();
		Engine.RegisterScene(Boot.RunEasy, "RunEasy1", ColourMasterLevel);
		Levels.Play(4, Boot.RunEasy);
		Assert.Null(Levels.Runner(0));									// no runner for the GamePad
		Input.SetTouches(new Touch { position = new Vector2(427, 0) });	// the top of the GamePad's panel: the top of its view
		// 427 is half the 854-wide panel, and touch y = 0 is the panel's top, so the point is the
		// view's top: camera y plus orthographicSize.
		Assert.Equal(Camera.main.transform.position.y + Camera.main.orthographicSize, InputParser.GetTouchPos(true).y, 3);
		Input.SetTouches();
		ColourMasterGUI bomb = Object.FindObjectOfType<ColourMasterGUI>();
		Engine.StepSeconds(4.5f);										// the first cooldown
		Assert.True(bomb.Usable());

		TouchAt(bomb.transform.position);								// take a bomb from the bar
		MovementController runner = Levels.Runner(1);
		TouchAt(runner.transform.position + new Vector3(0, 3, 0));		// drag it over a runner
		Input.SetTouches();												// and let go
		Engine.Step();
		Assert.NotNull(Object.FindObjectOfType<Bomb>());
		Assert.False(bomb.Usable());
		Transform cover = bomb.transform.FindChild("Cover");
		// The cover's height is taken now to show later that the cooldown has shrunk it.
		float full = cover.localScale.y;

		// Waits at most 180 frames, 3 s at 60 a second.
		Assert.True(Engine.StepUntil(() => LevelTransition.instance, 60 * 3), "no end");
		Assert.Null(Levels.Runner(1));
		Assert.Null(Levels.Runner(2));
		Assert.Equal(2, GameManager.instance.getScore(0));				// ceil(3 players / 2)
		Assert.Equal(-10, LevelTransition.instance.playerNumber);
		Assert.True(cover.localScale.y < full, "cooldown running");
		Assert.Empty(Engine.Errors);
	}

	/// <summary>Touches the GamePad screen where "_PadCamera" shows a world point, for one frame.</summary>
	static void TouchAt(Vector3 world)
	{
		Camera pad = GameObject.Find("_PadCamera").camera;
		Vector3 offset = world - pad.transform.position;
		float halfHeight = pad.orthographicSize, halfWidth = halfHeight * 854 / 480;	// the GamePad's panel
		// Maps -halfWidth to 0, 0 to 427 and +halfWidth to 854; y is mapped the same way onto 480.
		float x = (offset.x / halfWidth + 1) / 2 * 854;
		float y = (offset.y / halfHeight + 1) / 2 * 480;
		Input.SetTouches(new Touch { position = new Vector2(x, WiiUCore.GetScreenHeight(1) - y) });	// touch y runs down the GamePad
		Engine.Step();
	}

	/// <summary>A run level whose camera is at z = -10 as the ColourMaster's touches assume, with the GamePad's camera on it.</summary>
	static void ColourMasterLevel()
	{
		Levels.BuildRunLevel();
		Transform main = Camera.main.transform;
		main.position = new Vector3(0, 8, -10);
		GameObject pad = new GameObject("_PadCamera");
		// Same size as the main camera, so a touch maps to the same world point on both.
		pad.AddComponent<Camera>().orthographicSize = Camera.main.orthographicSize;
		pad.camera.targetDisplay = 1;													// it draws to the GamePad
		// Parented at zero local offset, the pad camera shows exactly the main view and follows
		// it.
		pad.transform.parent = main;
		pad.transform.localPosition = Vector3.zero;
	}

	/// <summary>The ColourMaster prefab: the bar (Animator "show") holding the ColourMaster and a bomb button, with the bomb and reticles.</summary>
	static GameObject ColourMasterBar()
	{
		GameObject bar = null;
		Engine.Build(() =>
		{
			bar = new GameObject("ColourMasterBar");
			GameObject master = new GameObject("ColourMaster");
			master.transform.parent = bar.transform;
			ColourMaster colourMaster = master.AddComponent<ColourMaster>();
			colourMaster.parentAnimator = bar.AddComponent<Animator>();
			colourMaster.bombDelay = 1f;
			colourMaster.reticle = Reticle("Reticle");
			colourMaster.blobReticle = Reticle("BlobReticle");
			colourMaster.normalReticleSprite = new Sprite();
			colourMaster.negativeReticleSprite = new Sprite();

			GameObject button = new GameObject("BombButton");
			button.tag = "ColourmasterGUI";
			button.transform.parent = bar.transform;
			// The button is 2 x 2 and 10 left of the bar; TouchAt aims at its transform, which
			// lies inside its collider.
			button.transform.localPosition = new Vector3(-10, 0, 0);
			button.transform.localScale = new Vector3(2, 2, 1);
			button.AddComponent<BoxCollider>();
			button.AddComponent<SpriteRenderer>();
			ColourMasterGUI gui = button.AddComponent<ColourMasterGUI>();
			gui.function = MasterFunctions.bomb;
			gui.cooldownTime = 5f;
			GameObject cover = new GameObject("Cover");
			cover.transform.parent = button.transform;
			cover.AddComponent<SpriteRenderer>();

			GameObject bomb = new GameObject("Bomb");
			bomb.AddComponent<SpriteRenderer>();
			// Frozen in z and rotation, the bomb stays in the level's plane.
			bomb.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
			bomb.AddComponent<SphereCollider>().radius = 0.5f;
			Bomb fuse = bomb.AddComponent<Bomb>();
			fuse.explosion = Engine.Prefab(new GameObject("Explosion"));
			fuse.countdownPrefab = Engine.Prefab(new GameObject("BombCountdown"));
			fuse.countdownPrefab.AddComponent<TextMesh>();
			colourMaster.bombPrefab = Engine.Prefab(bomb);
			// The bar is made a prefab only once all its children and references are set.
			Engine.Prefab(bar);
		});
		return bar;
	}

	static GameObject Reticle(string name)
	{
		GameObject reticle = new GameObject(name);
		reticle.AddComponent<MoveTowards>();
		GameObject sprite = new GameObject("Sprite");
		sprite.transform.parent = reticle.transform;
		sprite.AddComponent<SpriteRenderer>();
		return Engine.Prefab(reticle);
	}
}
