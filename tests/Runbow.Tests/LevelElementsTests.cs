using UnityEngine;
using Xunit;

// Colour platforms and moving level elements in a run level (player 0 on the GamePad).
public class LevelElementsTests
{
	[Fact]
	public void BackgroundOfAPlatformsColourTakesItAwayAndAnotherBringsItBack()
	{
		GameObject platform = null;
		Levels.StartRun(1, () => {
			Levels.BuildRunLevel(60f, -20f, -4f, 4f, 80f);
			platform = ColourPlatform(-4f, 4f, 0f, 2);			// under the start, a pit below it
			Levels.Platform(-4f, 4f, -6f);
			// Backgrounds go 2 then 1, a new one every 6 s.
			Switching("21", 6f);
		});
		MovementController hue = Levels.Runner(0);
		Levels.WaitForGo();
		Assert.Equal(1f, hue.transform.position.y, 1);		// standing on it

		// Over background 2 the colour-2 platform loses its collider; waits at most 180 frames.
		Assert.True(Engine.StepUntil(() => !platform.collider.enabled, 60 * 3), "solid over background 2");
		Assert.Equal(2, Background());
		Engine.StepSeconds(2f);
		// The runner stood at y = 1 on the top at 0, so on the pit's top at -6 it stands at -5.
		Assert.Equal(-5f, hue.transform.position.y, 1);		// fell through onto the pit's floor

		// Background 1 comes 6 s after background 2, inside the 420-frame wait.
		Assert.True(Engine.StepUntil(() => platform.collider.enabled, 60 * 7), "gone over background 1");
		Assert.Equal(1, Background());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PortalSendsARunnerToItsExitUnlessTheBackgroundHasItsColour()
	{
		GameObject portal = null;
		Levels.StartRun(1, () => {
			Levels.BuildRunLevel(60f, -20f, 8f, 12f, 80f);
			Levels.Platform(8f, 12f, -6f);						// a pit with a portal at its bottom
			GameObject exit = ColourSprite("PortalExit", new Vector3(30, 3, 0), 2);
			// Portal and exit are both colour 2; the portal lies at the pit's bottom.
			portal = ColourSprite("Portal", new Vector3(10, -4.5f, 0), 2);
			portal.transform.localScale = new Vector3(4, 3, 1);
			portal.AddComponent<BoxCollider>().isTrigger = true;
			portal.AddComponent<Portal>().exit = exit;
			Switching("21", 5f);
		});
		MovementController hue = Levels.Runner(0);
		Levels.WaitForGo();
		Assert.True(Engine.StepUntil(() => Background() == 2, 60 * 2), "no background");
		WiiUInput.SetGamePadStick(new Vector2(1, 0));
		// Past 8.6 the runner is over the pit, which runs from 8 to 12.
		Assert.True(Engine.StepUntil(() => hue.transform.position.x > 8.6f, 60 * 2), "runner stuck");
		WiiUInput.SetGamePadStick(Vector2.zero);				// drops into the pit
		Engine.StepSeconds(1.5f);
		Assert.Equal(-5f, hue.transform.position.y, 1);		// in the portal, over its colour

		// Exactly x = 30: the runner is put at the exit's x.
		Assert.True(Engine.StepUntil(() => hue.transform.position.x == 30f, 60 * 5), "not sent to the exit");
		Assert.Equal(1, Background());
		Assert.Equal(1, StatTracker.GetStat("numPortal"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LaserStunsOrKillsARunnerItHitsUnlessTheBackgroundHasItsColour()
	{
		Levels.StartRun(1, () => {
			Levels.BuildRunLevel(60f);
			// The beam at x = 10 is colour 2 and stuns; the one at x = 20 is colour 3 and kills.
			Laser(10f, 2, false);
			Laser(20f, 3, true);
			Switching("21", 5f);
		});
		MovementController hue = Levels.Runner(0);
		Levels.WaitForGo();
		Assert.True(Engine.StepUntil(() => Background() == 2, 60 * 2), "no background");
		WiiUInput.SetGamePadStick(new Vector2(1, 0));
		Assert.True(Engine.StepUntil(() => hue.transform.position.x > 9.5f, 60 * 2), "runner stuck");
		WiiUInput.SetGamePadStick(Vector2.zero);				// stops in the beam of colour 2
		Engine.StepSeconds(1f);
		// Background 2 matches the beam's colour, so no stun.
		Assert.False(hue.getStunned());

		// Once the background turns 1, the beam stuns.
		Assert.True(Engine.StepUntil(() => hue.getStunned(), 60 * 5), "not stunned");
		Assert.Equal(1, Background());
		// 1.5 s outlasts the 1 s stun before the runner moves on.
		Engine.StepSeconds(1.5f);
		WiiUInput.SetGamePadStick(new Vector2(1, 0));			// on into the beam of colour 3, which kills
		Assert.True(Engine.StepUntil(() => !hue, 60 * 2), "not killed");
		Assert.False(GameManager.instance.playersAlive[0]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MovingPlatformCarriesARunnerStandingOnIt()
	{
		Transform platform = null, mover = null;
		Levels.StartRun(1, () => {
			Levels.BuildRunLevel(60f, -20f, -3f, 30f, 80f);
			mover = new GameObject("Mover").transform;			// a TimeMove moves its children: right 3 s, back 3 s
			TimeMove path = mover.gameObject.AddComponent<TimeMove>();
			// Direction is per second: 2 × 3 s takes the platform from x = 0 to 6, then back.
			path.movements = new[] { Linear(3f, new Vector3(2, 0, 0)), Linear(3f, new Vector3(-2, 0, 0)) };
			platform = Levels.Platform(-3f, 3f, 0f).transform;	// under the start
			platform.parent = mover;
			// Kinematic, so physics does not move it; only the TimeMove does.
			platform.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		});
		MovementController hue = Levels.Runner(0);
		Assert.True(Engine.StepUntil(() => platform.position.x >= 5.9f, 60 * 5), "platform still");
		// A runner standing on the platform is parented to its mover and carried along.
		Assert.Equal(mover, hue.transform.parent);
		Assert.Equal(platform.position.x, hue.transform.position.x, 1);
		Assert.True(Engine.StepUntil(() => platform.position.x <= 0.1f, 60 * 4), "platform not back");
		Assert.Equal(platform.position.x, hue.transform.position.x, 1);
		Assert.Equal(1f, hue.transform.position.y, 1);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EachJabFlipsASwitchOnceShowingOrHidingItsTargets()
	{
		GameObject bridge = null;
		Levels.StartRun(1, () => {
			Levels.BuildRunLevel();
			bridge = Levels.Platform(20f, 30f, 4f);
			bridge.SetActive(false);
			GameObject lever = Levels.Trigger("Switch", 1.5f, 1f);	// in reach of a jab
			lever.AddComponent<TriggerScript>().targets = new[] { bridge };
		});
		Levels.WaitForGo();
		Levels.Tap(0, "Y");
		Assert.True(Engine.StepUntil(() => bridge.activeSelf, 10), "no flip");
		// Thirty frames with no flip back: one jab flips the switch only once.
		Assert.False(Engine.StepUntil(() => !bridge.activeSelf, 30), "one jab flipped it back");
		Levels.Tap(0, "Y");
		Engine.Step(10);
		Assert.False(bridge.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LaserLineFollowsItsBouncesOffMirrorsUpToItsBounceLimit()
	{
		LineRenderer line = null, limited = null;
		Transform ceiling = null;
		Levels.StartRun(1, () => {
			Levels.BuildRunLevel(60f);
			Levels.Platform(8f, 12f, 2f).name = "Mirror";
			Transform mover = new GameObject("Mover").transform;	// a ceiling rising 2 a second over the mirror
			mover.gameObject.AddComponent<TimeMove>().movements = new[] { Linear(10f, new Vector3(0, 2, 0)) };
			ceiling = Levels.Platform(8f, 12f, 20f).transform;
			ceiling.parent = mover;
			line = Laser(10f, 2, false);
			Levels.Platform(-12f, -8f, 2f).name = "Mirror";		// behind the start
			limited = Laser(-10f, 2, false);
			limited.GetComponent<Laser>().bounceLimit = 1;
		});
		// Reflection is turned on after the build and before the go.
		foreach (Laser laser in Object.FindObjectsOfType<Laser>())
			laser.reflectEnabled = true;
		Levels.WaitForGo();
		// The beam from y = 9 meets the mirror's top at y = 2; the line sits at z = -1.
		Assert.Equal(new Vector3(10, 2, -1), line.positions[1]);		// down onto the mirror, back up to the ceiling
		Engine.StepSeconds(1f);
		// After 1 s the ceiling has risen 2, and the third vertex follows its underside.
		Assert.Equal(ceiling.collider.bounds.min.y, line.positions[2].y, 1);
		// With a bounce limit of 1 the line ends at the mirror: two vertices, none past it.
		Assert.Equal(new[] { new Vector3(-10, 9, -1), new Vector3(-10, 2, -1) }, limited.positions);	// no vertex left over at the limit
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ATurretTurnsNoFurtherThanItsLimitAndGrowingOrCirclingElementsKeepTheirPaceAndDepth()
	{
		Transform turret = null, grower = null, cart = null;
		Suicide doomed = null, spared = null;
		Levels.StartRun(1, () => {
			Levels.BuildRunLevel(60f);
			turret = new GameObject("Turret").transform;			// right of and above the runner, up to 45° off upright
			turret.position = new Vector3(10, 9, 0);
			FacePlayer aim = turret.gameObject.AddComponent<FacePlayer>();
			aim.maxFromVert = 45;
			aim.maxSpeed = 1000;
			grower = new GameObject("Grower").transform;			// from nothing to 1 in 1 s, then to 3 in 2 s
			TimeScale scale = grower.gameObject.AddComponent<TimeScale>();
			scale.firstTime = 1;
			scale.firstScale = Vector2.one;
			scale.times = new[] { 2f };
			scale.scales = new[] { new Vector2(3, 3) };
			Transform wheel = new GameObject("Wheel").transform;	// a circle of radius 2 at depth 1
			wheel.position = new Vector3(20, 10, 1);
			// Linear gives a movement with every part set; it is then switched to circular.
			TimeMovement circle = Linear(0f, Vector3.zero);
			circle.function = MovementFunction.circular;
			// The centre lies 2 below the cart's start at (20, 10, 1), so the cart circles (20, 8,
			// 1) at radius 2.
			circle.circularMovement = new CircularMovement { speed = 10, centrePoint = new Vector3(0, -2, 0) };
			wheel.gameObject.AddComponent<TimeMove>().movements = new[] { circle };
			cart = new GameObject("Cart").transform;
			cart.position = new Vector3(20, 10, 1);
			cart.parent = wheel;
			doomed = new GameObject("Doomed").AddComponent<Suicide>();	// gone after 1 s, surely or never
			doomed.seconds = 1;
			doomed.chanceOfDying = 1;
			spared = new GameObject("Spared").AddComponent<Suicide>();
			spared.seconds = 1;
			spared.chanceOfDying = 0;
		});
		// Waits at most 120 frames for the first stage to reach scale 1.
		Assert.True(Engine.StepUntil(() => grower.localScale.x == 1f, 60 * 2), "no intro");
		Engine.StepSeconds(1f);
		// One second into the 2 s stage from 1 to 3 gives 2.
		Assert.Equal(2f, grower.localScale.x, 1);					// halfway to 3
		// The runner is left of the turret and below it, so it turns 45° left of upright: up =
		// (-√0.5, √0.5).
		Assert.Equal(-Mathf.Sqrt(0.5f), turret.up.x, 2);				// at the limit, towards the runner
		Assert.Equal(Mathf.Sqrt(0.5f), turret.up.y, 2);
		Assert.Equal(1f, cart.position.z);
		Assert.Equal(2f, Vector3.Distance(cart.position, new Vector3(20, 8, 1)), 2);	// on its circle
		// A destroyed object compares equal to null in Unity.
		Assert.True(doomed == null);
		Assert.True(spared != null);
		Assert.Empty(Engine.Errors);
	}

	/// <summary>The colour of the newest background (the nearest BackPlane), -1 before any.</summary>
	static int Background()
	{
		BackPlane front = null;
		// The lowest z is nearest the camera and taken as the newest background.
		foreach (BackPlane back in Object.FindObjectsOfType<BackPlane>())
			if (front == null || back.transform.position.z < front.transform.position.z)
				front = back;
		return front == null ? -1 : front.backNumber;
	}

	/// <summary>Gives "_LevelManager" its backplane prefab: a new background every rate seconds, colours from sequence.</summary>
	static void Switching(string sequence, float rate)
	{
		LevelManager level = GameObject.Find("_LevelManager").GetComponent<LevelManager>();
		level.backplane = Backplane();
		level.colorSequence = sequence;
		level.switchRate = rate;
	}

	/// <summary>A coloured platform on the Platform layer from x0 to x1, its top at y, of a set colour.</summary>
	static GameObject ColourPlatform(float x0, float x1, float y, int colour)
	{
		GameObject platform = Levels.Platform(x0, x1, y);
		platform.tag = "Color Platform";
		Platform colours = platform.AddComponent<Platform>();
		colours.isColored = true;
		colours.specificColor = colour;
		return platform;
	}

	/// <summary>A sprite coloured as a platform of a set colour (portals and their exits).</summary>
	static GameObject ColourSprite(string name, Vector3 position, int colour)
	{
		GameObject sprite = new GameObject(name);
		sprite.transform.position = position;
		sprite.AddComponent<SpriteRenderer>();
		Platform colours = sprite.AddComponent<Platform>();
		colours.isColored = true;
		colours.specificColor = colour;
		return sprite;
	}

	/// <summary>A laser of a colour at x, 9 units up, firing down, that stuns (for 1 s) or kills; its line.</summary>
	static LineRenderer Laser(float x, int colour, bool kills)
	{
		GameObject laser = new GameObject("Laser");
		laser.transform.position = new Vector3(x, 9, 0);
		// Turned 180° about z so the laser fires down.
		laser.transform.rotation = Quaternion.Euler(0, 0, 180);
		laser.AddComponent<LineRenderer>();
		Laser beam = laser.AddComponent<Laser>();
		beam.laserInt = colour;
		beam.stunPlayer = !kills;
		beam.killPlayer = kills;
		GameObject sparks = new GameObject("Sparks");
		sparks.AddComponent<ParticleSystem>();
		beam.sparks = Engine.Prefab(sparks);
		return laser.GetComponent<LineRenderer>();
	}

	static TimeMovement Linear(float time, Vector3 direction)
	{
		// Every movement kind is filled in, so none is null whatever the function.
		return new TimeMovement { time = time, linearMovement = new LinearMovement { direction = direction }, circularMovement = new CircularMovement(), sinCosMovement = new SinCosMovement() };
	}

	/// <summary>LevelManager's backplane prefab: a BackPlane on its layer, as wide as the screen and more; no sweep animation here; gone after 10 s.</summary>
	static GameObject Backplane()
	{
		GameObject back = new GameObject("Backplane");
		back.layer = LayerMask.NameToLayer("BackPlane");
		back.transform.localScale = new Vector3(120, 1, 80);		// turned to face the camera: 120 x 80
		back.AddComponent<BoxCollider>();
		back.AddComponent<MeshRenderer>();
		back.AddComponent<Animator>();
		Engine.Prefab(back);
		back.AddComponent<BackPlane>().lifetime = 10f;
		return back;
	}
}
