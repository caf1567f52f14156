/*
 * Runs a boss's timed attack pattern. Update counts a timer down, and when it reaches zero
 * SpawnAttack spawns the current Attack and moves on to the next one in the current AttackSet,
 * wrapping to the first. For waitForTrigger attacks it also waits for animationTrigger. NextSet
 * advances to the following set, can freeze player input for that set's playerDelay, clears
 * earlier shots and passes the advance on to connectedBosses. Kill plays the hit animation, spawns
 * hitEffect and then destroys the boss. The taunt and the return to idle are timed from the same
 * fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Boss : MonoBehaviour {

	[System.Serializable]
	public class Attack{
		public GameObject prefab;
		public bool ignoreFirst;
		public bool waitForTrigger;
		public Vector3 offset = Vector3.zero;
		public float delay = 1.0f;
		public string animation = string.Empty;
	}

	[System.Serializable]
	public class AttackSet{
		public float initialDelay = 1.0f;
		public float playerDelay;
		public bool playAnimationAutomatically;
		public Attack[] set = new Attack[0];
	}

	public SkeletonAnimation animation;
	public Animator animator;
	public bool animationTrigger;
	public string idleAnim = "STUR_Floating";
	public string tauntAnim = "STUR_Taunt";
	public float tauntTime = 2.0f;
	public string hitAnim = "STUR_HitFront";
	public AttackSet[] attacks;
	public bool parentAttack = true;
	public float hitEffectDelay = 0.25f;
	public float killDelay = 0.25f;
	public bool clearAttacks = false;
	public GameObject hitEffect;
	public bool enabled = true;
	private bool triggerArmed = true;
	/// <summary>
	/// -10 is a sentinel meaning no idle reset is pending; a positive value counts down until
	/// idleAnim is restored.
	/// </summary>
	private float animTimer = -10;
	/// <summary>
	/// Only filled when clearAttacks is set, so that NextSet and Kill can destroy the shots later.
	/// </summary>
	private List<GameObject> shots = new List<GameObject>();

	public int currAtk;
	public int currSet;

	public float timer;
	public float freezeTimer;
	public bool freezePlayerOnNext;
	public Boss[] connectedBosses;

	private bool dying;
	private bool firing;
	private bool playersFrozen;
	private bool taunted;

	// Use this for initialization
	void Start () {
		// Indexes attacks before any check, so an empty attacks array throws here.
		if (attacks[currSet] != null && attacks[currSet].set[currAtk] != null) {
			timer = attacks[currSet].initialDelay;
			freezeTimer = attacks[currSet].playerDelay;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (enabled) {
			if (!attacks [currSet].set [currAtk].waitForTrigger) {
				// The timer may overshoot below zero by one frame, and SpawnAttack adds to it
				// rather than resetting it, so the overshoot carries over: for example, timer
				// -0.02 with delay 1.0 gives 0.98.
				if (timer <= 0 && !dying) {
					SpawnAttack ();
				} else {
					timer -= Time.deltaTime;
				}
			} else {
				if (timer <= 0) {
					//Animation event trigger
					if (triggerArmed && animationTrigger) {
						SpawnAttack ();
						triggerArmed = false;
					} else if (!triggerArmed && !animationTrigger) {
						triggerArmed = true;
					}
				} else {
					timer -= Time.deltaTime;
				}
			}

			// When the freeze runs out, input is restored and the set's first attack animation is
			// triggered.
			if (freezeTimer <= 0) {
				if (playersFrozen) {
					FreezePlayers (false);
					if (attacks [currSet].playAnimationAutomatically && animator != null && attacks [currSet].set [0].animation != string.Empty) {
						animator.SetTrigger (attacks [currSet].set [0].animation);
					}
				}
			} else {
				freezeTimer -= Time.deltaTime;
			}

			// Nothing in this class sets taunted back to false, so the taunt plays at most once
			// per boss.
			if(!taunted && timer <= tauntTime && tauntAnim != string.Empty){
				taunted = true;
				if (animation != null) {
					SoundManager.Play ("Player/STUR/STURTaunt", false, 1.0f, false);
					animation.AnimationName = tauntAnim;
					animTimer = 1.0f;
				} else if (animator != null) {
					animator.SetTrigger (tauntAnim);
				}
			}

			//Animation resets
			if (animation != null && animTimer <= 0 && animTimer > -10) {
				animation.AnimationName = idleAnim;
				animTimer = -10;
			} else if (animTimer > 0) {
				animTimer -= Time.deltaTime;
			}
		}
	}

	public void NextSet(bool triggerOthers = true, bool triggerHit = true){
		// On the last set nothing is advanced, but connected bosses and the hit animation are
		// still handled below.
		if (currSet < attacks.Length - 1) {
			currSet++;
			timer = attacks [currSet].initialDelay;
			currAtk = 0;
			if (freezePlayerOnNext) {
				freezeTimer = attacks [currSet].playerDelay;
				FreezePlayers ();
			}
			if (parentAttack) {
				// Spawned attacks are children when parentAttack is set, so every child except the
				// skeleton's own transform is destroyed.
				foreach (Transform child in transform) {
					if (animation == null || child != animation.transform) {
						Destroy (child.gameObject);
					}
				}
			} else if (clearAttacks) {
				foreach (GameObject shot in shots) {
					if (shot != null) {
						Destroy (shot);
					}
				}
				shots.Clear ();
			}
		}

		// Connected bosses are called with triggerOthers false, so they never call back into this
		// boss, even when bosses list each other. They play their set's automatic animation
		// instead of the hit animation.
		triggerOthers = triggerOthers && connectedBosses != null;

		if (triggerOthers && connectedBosses.Length > 0) {
			for (int i = 0; i < connectedBosses.Length; i++) {
				if (connectedBosses [i] != null) {
					connectedBosses [i].NextSet (false);
				}
			}
		}
		if (triggerOthers) {
			if (triggerHit && animation != null && hitAnim != string.Empty) {
				animation.AnimationName = hitAnim;
				animTimer = -10;
			} else if (triggerHit && animator != null && hitAnim != string.Empty) {
				animator.SetTrigger (hitAnim);
			}
		} else if (attacks [currSet].playAnimationAutomatically && animator != null && attacks [currSet].set [0].animation != string.Empty) {
			animator.SetTrigger (attacks [currSet].set [0].animation);
		}
	}

	public void SetEnabled(bool newEnabled){
		enabled = newEnabled;
		if (enabled && freezePlayerOnNext && currAtk == 0) {
			FreezePlayers ();
		}
	}

	public IEnumerator Kill(){
		while(firing){
			yield return new WaitForEndOfFrame();
		}
		dying = true;
		if (animation != null && hitAnim != string.Empty) {
			animation.AnimationName = hitAnim;
			animTimer = -10;
		} else if (animator != null && hitAnim != string.Empty) {
			animator.SetTrigger (hitAnim);
		}
		if (clearAttacks){
			foreach(GameObject bullet in shots){
				if(bullet != null){
					Destroy(bullet);
				}
			}
			shots.Clear ();
		}
		yield return new WaitForSeconds (hitEffectDelay);
		if (hitEffect != null) {
			// The effect appears at the centre of this object's collider bounds.
			Instantiate(hitEffect,collider.bounds.center,Quaternion.identity);
		}
		yield return new WaitForSeconds (killDelay);
		Destroy (gameObject);
	}

	public bool GetEnabled(){
		return enabled;
	}

	private void FreezePlayers(bool freeze = true){
		GameObject[] playerList = GameObject.FindGameObjectsWithTag ("Player");
		foreach(GameObject curr in playerList){
			PlayerInput pi = curr.GetComponent<PlayerInput>();
			if(pi!= null){
				pi.disableControl = freeze;
			}
		}
		playersFrozen = freeze;
	}

	private void SpawnAttack () {
		firing = true;
		// ignoreFirst skips only the first spawn of an attack and is then cleared, so later passes
		// spawn normally.
		if(!dying && attacks[currSet] != null && attacks[currSet].set[currAtk] != null) {
			if (attacks [currSet].set [currAtk].prefab != null && !attacks [currSet].set [currAtk].ignoreFirst) {
				GameObject gObject = (GameObject)Instantiate (attacks [currSet].set [currAtk].prefab, transform.position + attacks [currSet].set [currAtk].offset, Quaternion.identity);
				if (parentAttack) {
					gObject.transform.parent = transform;
				}
				if (clearAttacks){
					shots.Add(gObject);
				}
			} else if (attacks [currSet].set [currAtk].ignoreFirst) {
				attacks [currSet].set [currAtk].ignoreFirst = false;
			}

			SetAnimation ();
				
			// The delay is added to the timer, not assigned, which keeps the spacing between
			// attacks steady.
			timer += attacks [currSet].set [currAtk].delay;
			currAtk++;
			if (currAtk == attacks [currSet].set.Length) {
				currAtk = 0;
			}
		}
		firing = false;

	}

	private void SetAnimation(){
		if (attacks [currSet].set [currAtk].animation != string.Empty) {
			// The skeleton is used only if it actually contains the named animation. Otherwise the
			// Animator is triggered, unless it is already in that state.
			if (animation != null && animation.skeleton.Data.FindAnimation (attacks [currSet].set [currAtk].animation) != null) {
				animation.AnimationName = attacks [currSet].set [currAtk].animation;
			} else if (animator != null && attacks [currSet].set [currAtk].animation != string.Empty) {
				if (!animator.GetCurrentAnimatorStateInfo (0).IsName (attacks [currSet].set [currAtk].animation)) {
					animator.SetTrigger (attacks [currSet].set [currAtk].animation);
				}
			}
		}
	}
}
