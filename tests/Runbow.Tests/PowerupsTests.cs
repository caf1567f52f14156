/*
 * Tests powerup boxes in a run level: Level adds the powerup prefabs and settings, Box places a
 * box with a fixed powerup, and runners punch boxes with Y. The box at x = 1.8 lies ahead of Hue
 * at 0, and the one at -6 lies just behind player 2 at -4. SuperPunchOutVal is shared setup: it
 * gives player 2 a super punch and has it kill Val before the test uses Hue's box. Effects are
 * checked by stepping whole seconds past their durations.
 */
using UnityEngine;
using Xunit;

// Powerup boxes in a run level: the GamePad is player 0 (Hue, x = 0), Pro Controllers 0 and 1 players 1 (Val, x = -2) and 2 (Hue, x = -4).
public class PowerupsTests
{
	[Fact]
	public void AloneAPunchedBoxGivesSpeedThatWearsOffAndTheBoxComesBack()
	{
		PowerupBox box = null;
		// The box carries no specific powerup; with a single runner the test expects it to give
		// speed.
		Levels.StartRun(1, () => { Level(); box = Box(1.8f, PowerupTypes.nothing); });
		Levels.WaitForGo();
		MovementController hue = Levels.Runner(0);
		PowerupsController powerups = Object.FindObjectOfType<PowerupsController>();

		Levels.Tap(0, "Y");
		// Two frames let the punch reach the box.
		Engine.Step(2);
		Assert.Equal(1, GameManager.instance.playerStats[0].numPowerup);
		Assert.Equal(1, StatTracker.GetStat("numPowerup"));
		Assert.False(box.collider.enabled);
		TextureFastSwitch icon = hue.GetComponentInChildren<TextureFastSwitch>();
		// Each powerup has its own texture (see Level), so the reference match identifies speed.
		Assert.Same(powerups.powerupTextures[(int)PowerupTypes.speedBoost], icon.textures[0]);	// alone: speed

		// Traced: 1.1 s into the boost maxWalk is 20; at 3.1 s it is back to 10, and the icon's
		// 1.5 s Suicide has run.
		Engine.StepSeconds(1.1f);
		Assert.Equal(20f, hue.maxWalk);
		Engine.StepSeconds(2f);
		Assert.Equal(10f, hue.maxWalk);
		// Unity's == reports a destroyed object as null, which a plain reference check would not.
		Assert.True(icon == null);		// its Suicide took it
		// respawnSeconds is 3 (see Level), so this allows up to two more seconds, 120 frames,
		// after the 3.1 s already stepped.
		Assert.True(Engine.StepUntil(() => box.collider.enabled, 60 * 2), "no respawn");
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LightningStunsEveryOtherRunnerForItsTime()
	{
		Levels.StartRun(3, () => { Level(); Box(1.8f, PowerupTypes.lightning); });
		Levels.WaitForGo();
		MovementController val = Levels.Runner(1), third = Levels.Runner(2);

		Levels.Tap(0, "Y");
		Engine.StepSeconds(1.1f);
		Assert.False(Levels.Runner(0).getStunned());
		foreach (MovementController other in new[] { val, third })
		{
			Assert.True(other.getStunned());
			Assert.False(other.sprite.enabled);
			Assert.NotNull(other.GetComponentInChildren<TextureFastSwitch>());		// electrified
		}
		Assert.Equal(1, StatTracker.GetStat("numLightning"));

		// Six more seconds make 7.1 s since the punch, past the lightning.
		Engine.StepSeconds(6f);
		Assert.False(val.getStunned() || third.getStunned());
		Assert.True(val.sprite.enabled && third.sprite.enabled);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SuperPunchKillsWithOneHitAndOutlastsLightning()
	{
		MovementController third = SuperPunchOutVal(PowerupTypes.lightning);
		PowerupsController powerups = Object.FindObjectOfType<PowerupsController>();
		Assert.Equal(1, GameManager.instance.playerStats[2].numSuperPunch);
		Assert.Equal(1, GameManager.instance.playerStats[1].numSuperPunchHit);

		Levels.Tap(0, "Y");									// lightning (6 s) while the super punch (8 s) lasts
		Engine.StepSeconds(1.1f);
		Assert.False(third.sprite.enabled);
		// Waits up to 7 s for the 6 s lightning to end.
		Assert.True(Engine.StepUntil(() => third.sprite.enabled, 60 * 7), "lightning never ends");
		Assert.True(powerups.extraPunch[2]);
		Assert.True(Look(third).hasSuperPunch);

		// Up to 2 more seconds for the 8 s super punch to lapse.
		Assert.True(Engine.StepUntil(() => !powerups.extraPunch[2], 60 * 2), "super punch never ends");
		Assert.False(Look(third).hasSuperPunch);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MimickingRunnersKeepTheirOwnSuperPunch()
	{
		MovementController third = SuperPunchOutVal(PowerupTypes.mimicry);
		Levels.Tap(0, "Y");
		// 1.6 s lets the mimicry take effect.
		Engine.StepSeconds(1.6f);
		Assert.Equal(Levels.Runner(0).playerColor, third.playerColor);		// dressed as Hue
		Assert.True(Look(third).hasSuperPunch);
		Assert.Empty(Engine.Errors);
	}

	// Three runners; player 2 turns back to a super punch box, then jabs Val (player 1) once: Val dies and is gone,
	// so player 2 is second in the "Player" list. Hue (player 0) faces a box of the given powerup.
	static MovementController SuperPunchOutVal(PowerupTypes hueBox)
	{
		Levels.StartRun(3, () => { Level(); Box(1.8f, hueBox); Box(-6f, PowerupTypes.superPunch); });
		Levels.WaitForGo();
		// Turned left, player 2's punch reaches the super punch box at -6.
		Turn(2, -1);
		Levels.Tap(2, "Y");
		Engine.StepSeconds(1.1f);
		// Turned back right to face Val at -2.
		Turn(2, 1);
		Levels.Tap(2, "Y");
		// Unity's null check turns true once Val's runner is destroyed; this allows at most 60
		// frames.
		Assert.True(Engine.StepUntil(() => !Levels.Runner(1), 60), "Val survived the super punch");
		Assert.False(GameManager.instance.playersAlive[1]);
		return Levels.Runner(2);
	}

	static void Turn(int player, float x)
	{
		// Two frames of stick turn the runner, then five frames with the stick centred before the
		// next input.
		WiiUInput.SetStick(Levels.Pad(player), x, 0);
		Engine.Step(2);
		WiiUInput.SetStick(Levels.Pad(player), 0, 0);
		Engine.Step(5);
	}

	static AnimationSetter Look(MovementController runner)
	{
		return runner.sprite.GetComponent<AnimationSetter>();
	}

	// A level with powerups: the run level, the powerup icon and effect prefabs, QuickGreyscale (off) on the camera.
	static void Level()
	{
		Levels.BuildRunLevel(60f);
		GameObject camera = GameObject.FindWithTag("MainCamera");
		camera.AddComponent<AudioHighPassFilter>().enabled = false;
		camera.AddComponent<QuickGreyscale>().enabled = false;
		PowerupsController powerups = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
		powerups.howManyPowerups = 2;
		// Read by the respawn check in the first test.
		powerups.respawnSeconds = 3f;
		// One texture per powerup type below nothing, each a distinct object for the Assert.Same
		// on the icon.
		powerups.powerupTextures = new Texture[(int)PowerupTypes.nothing];
		for (int i = 0; i < powerups.powerupTextures.Length; i++)
			powerups.powerupTextures[i] = new Texture();
		GameObject icon = Effect("PowerupIcon");
		icon.AddComponent<TextureFastSwitch>().textures = new Texture[2];
		// The icon removes itself after 1.5 s, which the first test observes.
		icon.AddComponent<Suicide>().seconds = 1.5f;
		icon.AddComponent<SpriteFlicker>().enabled = false;
		powerups.imgObject = icon;
		powerups.electrifiedHueObject = Effect("ElectrifiedHue");
		powerups.electrifiedHueObject.AddComponent<TextureFastSwitch>().textures = new Texture[2];
		powerups.electrifiedValObject = Effect("ElectrifiedVal");
		powerups.electrifiedValObject.AddComponent<TextureFastSwitch>().textures = new Texture[2];
		powerups.lightningObject = Effect("Lightning");
		powerups.shockParticlesObject = Effect("ShockParticles");
		powerups.whiteScreenObject = Effect("WhiteScreen");
		powerups.timeSlowParticleObject = Effect("TimeSlowParticles");
		powerups.switchParticleObject = Effect("SwitchParticles");
		powerups.grayScaleParticleObject = Effect("GrayScaleParticles");
		powerups.mimicryParticleObject = Effect("MimicryParticles");
		powerups.cameraInverseParticleObject = Effect("CameraInverseParticles");
	}

	static GameObject Effect(string name)
	{
		GameObject effect = new GameObject(name);
		effect.AddComponent<MeshRenderer>();
		effect.AddComponent<ParticleSystem>();
		return Engine.Prefab(effect);
	}

	// A punchable box at x, runner height, in a holder object (PowerupBox removes its parent where powerups are off).
	static PowerupBox Box(float x, PowerupTypes specific)
	{
		GameObject holder = new GameObject("Powerup");
		GameObject box = new GameObject("PowerupBox");
		box.transform.parent = holder.transform;
		box.transform.position = new Vector3(x, 1, 0);
		box.tag = "Powerup";
		box.AddComponent<BoxCollider>();
		box.AddComponent<MeshRenderer>();
		box.AddComponent<PhotonView>();
		PowerupBox powerup = box.AddComponent<PowerupBox>();
		powerup.specificPowerup = specific;
		powerup.myParticles = new ParticleSystem[0];
		return powerup;
	}
}
