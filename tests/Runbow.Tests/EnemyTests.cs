using UnityEngine;
using Xunit;

// Enemies, breakables and hazards as a run level holds them; runners: GamePad (player 0 at x = 0) and Pro Controller 0 (player 1 at x = -2).
public class EnemyTests
{
	[Fact]
	public void PunchACrateToPiecesThenAChaserKillsTheRunner()
	{
		Counter counter = null;
		Breakable crate = null;
		Levels.StartRun(2, () => {
			Levels.BuildRunLevel(60f);
			counter = new GameObject("Counter").AddComponent<Counter>();
			counter.targetCount = 5;
			// The crate is 1.5 ahead of the runner at x = 0, within a jab.
			crate = Crate(1.5f).AddComponent<Breakable>();
			// Health 2: the first jab leaves 1, the second breaks it.
			crate.health = 2;
			crate.isCounted = true;
			GameObject urchin = new GameObject("Urchin");				// beyond the crate, wakes when a runner comes within 8
			urchin.transform.position = new Vector3(14, 1, 0);
			urchin.AddComponent<BoxCollider>().isTrigger = true;
			Chaser chaser = urchin.AddComponent<Chaser>();
			chaser.speed = 4;
			chaser.maxChaseDistance = 8;
			HitPlayer spikes = urchin.AddComponent<HitPlayer>();
			spikes.stunPlayer = false;
			spikes.killPlayer = true;
		});
		Levels.WaitForGo();
		GameManager game = GameManager.instance;
		MovementController hue = Levels.Runner(0);

		Levels.Tap(0, "Y");
		Engine.Step(6);
		Assert.Equal(1, crate.health);
		Engine.StepSeconds(0.5f);								// past its invulnerability
		Levels.Tap(0, "Y");
		Engine.Step(6);
		// A destroyed Unity object compares false.
		Assert.False(crate);
		Assert.Equal(1, counter.currentCount);
		Assert.Equal(1, StatTracker.GetStat("numBreakables"));

		GameObject urchinObject = GameObject.Find("Urchin");
		Assert.Equal(14f, urchinObject.transform.position.x);	// nobody within reach yet
		WiiUInput.SetGamePadStick(new Vector2(1, 0));			// through where the crate was, towards the urchin
		// Waits at most 240 frames for the runner to die.
		Assert.True(Engine.StepUntil(() => !hue, 60 * 4), "no death");
		Assert.True(urchinObject.transform.position.x < 14f, "the urchin came for the runner");
		Assert.False(game.playersAlive[0]);
		Assert.True(game.playersAlive[1]);
		Assert.Equal(1, game.playerStats[0].numDeath);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EachHitOnTheBossStartsItsNextAttackSetAndTheLastKillsIt()
	{
		Boss boss = null;
		Levels.StartRun(1, () => {
			Levels.BuildRunLevel(60f);
			GameObject sturgeon = new GameObject("Sturgeon");
			sturgeon.transform.position = new Vector3(2.5f, 1, 0);
			sturgeon.transform.localScale = new Vector3(2, 2, 2);
			sturgeon.AddComponent<BoxCollider>();
			boss = sturgeon.AddComponent<Boss>();
			boss.animation = new GameObject("Skeleton").AddComponent<SkeletonAnimation>();
			boss.animation.transform.parent = sturgeon.transform;
			boss.connectedBosses = new Boss[0];
			boss.attacks = new[] { Shots("ShotA"), Shots("ShotB"), Shots("ShotC") };
			sturgeon.AddComponent<Breakable>().health = 3;
		});
		Levels.WaitForGo();
		// Set 0's shot is already out by the go.
		Assert.NotNull(GameObject.Find("ShotA(Clone)"));

		// Hits 1 and 2 move to sets 1 and 2; the third takes the last of health 3 and kills the
		// boss.
		for (int hit = 1; hit < 3; hit++)
		{
			Levels.Tap(0, "Y");
			Engine.Step(2);
			Assert.Equal(hit, boss.currSet);
			Assert.Equal("STUR_HitFront", boss.animation.AnimationName);
			Assert.Null(GameObject.Find(hit == 1 ? "ShotA(Clone)" : "ShotB(Clone)"));	// the last set's shots are cleared
			// 0.6 s passes the next set's 0.5 s initial delay, so its shot has spawned.
			Engine.StepSeconds(0.6f);
			Assert.NotNull(GameObject.Find(hit == 1 ? "ShotB(Clone)" : "ShotC(Clone)"));
		}
		Levels.Tap(0, "Y");
		Engine.StepSeconds(0.6f);
		Assert.False(boss);
		Assert.Empty(Engine.Errors);
	}

	// An attack set of one shot prefab fired every second, first after half a second, spawned 5 above the boss.
	static Boss.AttackSet Shots(string name)
	{
		GameObject shot = Engine.Prefab(new GameObject(name));
		// Spawned copies are named with "(Clone)", which the boss test looks them up by.
		return new Boss.AttackSet { initialDelay = 0.5f, set = new[] { new Boss.Attack { prefab = shot, offset = new Vector3(0, 5, 0) } } };
	}

	// A 1x1 crate standing on the floor at x.
	static GameObject Crate(float x)
	{
		GameObject crate = new GameObject("Crate");
		crate.tag = "Breakable";
		crate.layer = LayerMask.NameToLayer("Platform");
		crate.transform.position = new Vector3(x, 0.5f, 0);
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<MeshRenderer>();
		return crate;
	}
}
