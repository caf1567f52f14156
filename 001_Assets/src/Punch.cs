/*
 * Drives a single attack hitbox that is spawned under a player and configured from the attackType
 * entry chosen by atkNum. The hitbox moves through a windup with its collider off (attacks 2–4
 * freeze the owner), then an active phase with its collider, visual and movement boost, and it is
 * destroyed after windup plus active time. An optional change phase moves and resizes it, and the
 * ground pound (atkNum 2) waits until landing, then becomes priority 5 with override force and
 * visual. While overlapping, it settles clashes by priority and applies hits to players, balls,
 * powerup boxes, breakables and physics bodies, updating stats and effects.
 */
using UnityEngine;

public class Punch : MonoBehaviour {
	/// <summary>
	/// Indexed by atkNum; indices 2, 3 and 4 get special timing, freezing and visuals below.
	/// </summary>
	public Attack [] attackType;
	[HideInInspector]
	public float stunTime = 1f;
	[HideInInspector]
	public bool hasKnockback = true;
	[HideInInspector]
	public float force = 1;
	[HideInInspector]
	public Vector3 forceDir = Vector3.zero;
	[HideInInspector]
	public float superPunchStunTime = 2f;
	[HideInInspector]
	public float superPunchForce = 2f;
	[HideInInspector]
	public Vector3 superPunchForceDir = Vector3.zero;
	[HideInInspector]
	public float backwardsPunchForce = 2f;
	[HideInInspector]
	public Vector3 backwardsPunchForceDir = Vector3.zero;
	[HideInInspector]
	public float groundPoundForceOverride = 1;
	[HideInInspector]
	public Vector2 groundPoundForceDirOverride = Vector2.zero;
	[HideInInspector]
	public Vector2 groundPoundVOriginOverride = Vector2.zero;
	[HideInInspector]
	public Vector2 groundPoundVScaleOverride = Vector2.one;

	public int atkNum;
	[HideInInspector]
	public int priority;
	private Vector3 playerPos;
	float punchTimer;
	float windupTime;
	int type;
	Vector3 tarLocalPos = Vector3.zero;
	float activeTime = 0.05f; //time that the hitbox is activated for
	[HideInInspector]
	public GameObject groundPoundVOverride;
	/// <summary>
	/// Set through setColor; indexes playerStats, playersIControl and extraPunch.
	/// </summary>
	int playerNum;
	public GameObject particle;
	public GameObject ghost;
	public float impactFreeze = 0f;
	PowerupsController powerupController;
	public bool showRenderer = false;
	GameObject currVisual;
	bool frozen;
	MovementController playerController;

	// Use this for initialization
	void Start () {
		GameObject levelManager = GameObject.Find("_LevelManager");
		if (levelManager != null && levelManager) {
			powerupController = levelManager.GetComponent<PowerupsController>();
		}
		// The spawn position is kept as the origin passed to SuperPunch on a powered hit.
		playerPos = transform.parent.position;
		playerController = (MovementController)transform.parent.GetComponent("MovementController");
		
		// Must run before the windup check because it loads windupTime and activeTime.
		InitAttack();
		if (atkNum == 2) {
			SoundManager.PlayCombat(6);
			if (NetworkManager.playersIControl[playerNum]) {
				StatTracker.ModStat("numButtpoundsDone", 1);
			}
		}
		// With a windup the collider is enabled later by Update; without one the boost is applied
		// here for activeTime.
		if (windupTime > 0f) {
			collider.enabled = false;
		}else if (attackType[atkNum].moveDir != Vector2.zero && playerController) {
			playerController.ForceBoost(attackType[atkNum].moveDir, activeTime);
		}
		
		transform.localPosition = tarLocalPos;
		
		GameManager gameManager = GameManager.instance;
		if (NetworkManager.playersIControl[playerNum]) {
			StatTracker.ModStat("numPunch", 1);
		}
		gameManager.playerStats[playerNum].numPunch++;
	}
	
	// Update is called once per frame
	void Update () {
		if (!frozen) {
			transform.localPosition = tarLocalPos; //punch proper doesn't get weird reparenting hopefully
			// A ground pound at priority 2 with its collider on stops its timer, so it stays
			// active until it lands; at priority 5 the timer runs again and it ends after
			// activeTime.
			if (!(atkNum == 2 && priority == 2 && collider.enabled)) {
				punchTimer += Time.deltaTime;
			}
			if (punchTimer >= windupTime) {
				if ((punchTimer >= attackType[atkNum].changeTime && attackType[atkNum].changeTime != -1) || (atkNum == 2 && playerController && playerController.GetGrounded())) {
					// Setting a parent keeps world placement, so the visual is moved to the player
					// while the hitbox is moved and rescaled, then reattached unchanged.
					if (transform.parent && currVisual) {
						currVisual.transform.parent = transform.parent;
					}
					tarLocalPos = attackType[atkNum].changeOrigin;
					transform.localPosition = tarLocalPos;
					transform.localScale = (Vector3)attackType[atkNum].changeScale + Vector3.forward;
					// The ground-pound upgrade happens once: priority 5, new visual and the
					// override force.
					if (atkNum == 2 && priority != 5) {
						priority = 5;
						SetVisual();
						if (punchTimer < windupTime) {
							punchTimer = windupTime;
						}
						force = groundPoundForceOverride;
						forceDir = groundPoundForceDirOverride;
					}
					if (currVisual != null) {
						currVisual.transform.parent = transform;
						currVisual.transform.localRotation = Quaternion.identity;
					}
				}
			}
			if (punchTimer < windupTime) {
				if (atkNum == 2 || atkNum == 3 || atkNum == 4) {
					if (playerController) {
						playerController.Freeze(windupTime);
					}
				}
			}else if (punchTimer >= windupTime && !collider.enabled) {
				collider.enabled = true;
				SetVisual();
				if (attackType[atkNum].moveDir != Vector2.zero && playerController) {
					playerController.ForceBoost(attackType[atkNum].moveDir, activeTime -BoolToInt(atkNum == 4)*0.1f + BoolToInt(atkNum == 2)*6f);
				}
				if (atkNum == 2 || atkNum == 3 || atkNum == 4) {
					if (playerController) {
						playerController.Unfreeze();
					}
				}
			}
			if (punchTimer >= windupTime+activeTime) {
				Destroy(this.gameObject);
			}
		}
	}
	
	public void FixedUpdate() {
		// Keeps the rigidbody awake so overlaps keep being reported through OnTriggerStay.
		rigidbody.WakeUp();
	}
	
	/// <summary>
	/// Despite its name, this only stores the owner's player number.
	/// </summary>
	public void setColor(int newPlayerNum) {
		playerNum = newPlayerNum;
	}
	
	/// <summary>
	/// Stops timing in Update and pauses the visual's Animator until Unfreeze.
	/// </summary>
	public void Freeze() {
		frozen = true;
		if (currVisual && currVisual.GetComponent<Animator>()) {
			currVisual.GetComponent<Animator>().speed = 0;
		}
	}
	
	public void Unfreeze() {
		frozen = false;
		if (currVisual && currVisual.GetComponent<Animator>()) {
			currVisual.GetComponent<Animator>().speed = 1;
		}
	}
	
	public GameObject GetVisual() {
		return currVisual;
	}
	
	void InitAttack() {
		// An out-of-range atkNum falls back to attack 0 and reloads it.
		if (atkNum < attackType.Length && atkNum >= 0) {
			windupTime = attackType[atkNum].windup;
			activeTime = attackType[atkNum].active;
			stunTime = attackType[atkNum].stunTime;
			force = attackType[atkNum].force;
			forceDir = attackType[atkNum].forceDir;
			tarLocalPos = attackType[atkNum].origin;
			transform.localScale = (Vector3)attackType[atkNum].scale + Vector3.forward;
			if (playerController) {
				playerController.SetAttackTimer(attackType[atkNum].cooldown, attackType[atkNum].waitForGrounded);
			}	
			priority = atkNum;
		}else {
			atkNum = 0;
			InitAttack();
		}
		if (atkNum == 0) {
			renderer.material.color = Color.red;
		}else if (atkNum == 1) {
			renderer.material.color = Color.yellow;
		}else if (atkNum == 2) {
			renderer.material.color = Color.green;
		}else if (atkNum == 3) {
			renderer.material.color = Color.blue;
		}else if (atkNum == 4) {
			renderer.material.color = Color.magenta;
		}
	}
	
	void OnTriggerStay(Collider other) {
		bool hit = false;
		// Against another player's punch, equal or higher priority hits that player and lower
		// destroys this punch, so a 2 meeting a 3 is destroyed. Against a body, GetCurrPunch -1
		// means it is not attacking.
		if (other.name.Contains("Punch") && other.transform.parent) {
			MovementController otherPlayer = (MovementController)other.transform.parent.GetComponent("MovementController");
			if (otherPlayer && otherPlayer.playerNum != playerNum) {
				Punch tempOtherPunch = (Punch)other.GetComponent("Punch");
				if (tempOtherPunch && priority >= tempOtherPunch.priority) {
					hit = HitPlayer(otherPlayer);
				}else {
					Destroy(this.gameObject);
				}
			}
		}else if (other.tag == "Player") {
			MovementController otherPlayer = (MovementController)other.GetComponent("MovementController");
			if (otherPlayer && otherPlayer.playerNum != playerNum) {
				if (otherPlayer.GetCurrPunch() == -1) {
					hit = HitPlayer(otherPlayer);
				}else if (priority >= otherPlayer.GetCurrPunch()) {
					hit = HitPlayer(otherPlayer);
				}else {
					Destroy(this.gameObject);
				}
			}
		}
		if (other.tag == "Breakable") {
			Ball tempBall = (Ball)other.GetComponent(typeof(Ball));
			if (tempBall != null) {
				tempBall.damage();
				hit = true;
				ShowParticles(other, Color.black);
			}
		}
		if (other.tag == "Powerup" && other.GetComponent<PowerupBox>().punchable) {
			hit = true;
			if (other != null) {
				other.GetComponent<PowerupBox>().TakeAPowerup(playerNum);
			}
			ShowParticles(other, Color.black);
		}
		// Breakables are hit only if CheckShield finds no blocking shield.
		if (other.GetComponent<Breakable>() != null && CheckShield(other.gameObject)) {
			Debug.Log("gosh");
			hit = other.GetComponent<Breakable>().Hit(1, priority, playerNum);
			if (hit) {
				ShowParticles(other, Color.black);
			}
		}
		if (other.GetComponent<TriggerScript>() != null) {
			other.GetComponent<TriggerScript>().Hit();
		}
		if (other.tag == "Physics" && other.tag != "Player") {
			hit = true;
			if (attackType[atkNum].directional) {
				// Velocity is replaced, not added; directional attacks push along the owner's
				// facing (the sign of the parent's x scale), others push away from the punch
				// horizontally.
				other.rigidbody.velocity = Vector2.Scale(forceDir.normalized*force, new Vector2 (Mathf.Sign(transform.parent.localScale.x), 1));
			}else {
				other.rigidbody.velocity = Vector2.Scale(forceDir.normalized*force, new Vector2 (Mathf.Sign(other.transform.position.x-transform.position.x), 1));;
			}
		}
		
		// A landed ground pound (priority 5) plays no hit sound here unless a super punch is
		// active.
		if (hit) {
			if (powerupController && powerupController.extraPunch[playerNum]) {
				SoundManager.Play ("Powerup/SuperPunch", true, -0.1f);
			}else if (priority != 5) {
				SoundManager.Play ("Player/Combat/PunchHit", true, -0.1f);
			}
			UpdatePunchStats(other.tag);
		}
	}
	
	bool HitPlayer(MovementController tempPlayer) {
		// Online, only the owner's client applies hits.
		if (!tempPlayer || (NetworkManager.instance != null && !playerController.photonView.isMine)) {
			return false;
		}
		bool tempBool;
		if (attackType[atkNum].directional) {
			// playerNum*6+priority packs attacker and priority into one int, since priority runs
			// 0–5: player 2 with priority 3 gives 15. The last argument marks an uppercut.
			tempBool = tempPlayer.Hit(stunTime, Vector2.Scale(forceDir.normalized*force, new Vector2 (Mathf.Sign(transform.parent.localScale.x), 1)), playerNum*6+priority, atkNum == 3);
		}else {
			// The push sign comes from the target-to-punch offset expressed in the target's frame
			// through RelVel.
			tempBool = tempPlayer.Hit(stunTime, Vector2.Scale(forceDir.normalized*force, new Vector2 (Mathf.Sign(tempPlayer.RelVel(tempPlayer.transform.position-transform.position).x), 1)), playerNum*6+priority, atkNum == 3);
		}
		// Hit-stop: both players freeze for impactFreeze seconds.
		if (impactFreeze > 0f && tempBool) {
			tempPlayer.Freeze(impactFreeze, true);
			if (playerController) {
				playerController.Freeze(impactFreeze, true);
			}
		}
		if (tempBool) {
			PowerupHandler(tempPlayer);
			if (tempPlayer.GetTaunting()) {
				GameManager.instance.playerStats[playerNum].numPunchLandedTaunt++;
			}
			ShowParticles(tempPlayer.collider, tempPlayer.playerColor);
		}
		return tempBool;
	}
	
	bool CheckShield(GameObject target) {
		// An invulnerable attacker ignores shields; otherwise an active shield blocks when the
		// angle from the target's centre to the attacker is within shieldAngle, so 45° blocks for
		// a 60° shield.
		if (playerController.IsInvuln()) {
			return true;
		}
		HitPlayer[] otherShields = target.GetComponentsInChildren<HitPlayer>();
		foreach (HitPlayer shield in otherShields) {
			if (shield.isShield && shield.shieldActive) {
				if (Vector3.Angle(shield.collider.bounds.center-target.collider.bounds.center, transform.root.position-target.collider.bounds.center) < shield.shieldAngle) {
					Debug.DrawRay(target.collider.bounds.center, shield.collider.bounds.center-target.collider.bounds.center, Color.red, 5);
					Debug.DrawRay(target.collider.bounds.center, transform.root.position-target.collider.bounds.center, Color.green, 5);
					return false;
				}
			}
		}
		return true;
	}
	
	void PowerupHandler(MovementController tempPlayer) {
		if (powerupController && powerupController.extraPunch[playerNum] && tempPlayer) {
			tempPlayer.SuperPunch(playerPos, false);
			UpdatePunchStats("Player", tempPlayer, true);
		}
	}
	
	void ShowParticles(Collider other, Color color) {
		// Particles spawn midway between both objects, 5.5 units toward negative z, jittered up to
		// 0.5 on x and y.
		GameObject tempParticle = (GameObject)Instantiate(particle, ((other.transform.position+transform.position)/2)-Vector3.forward*5.5f+Vector3.right*Random.Range(-0.5f,0.5f)+Vector3.up*Random.Range(-0.5f,0.5f), Quaternion.identity);
		foreach (ParticleSystem system in tempParticle.GetComponentsInChildren<ParticleSystem>()) {
			system.startColor = color;
		}
	}
	
	void UpdatePunchStats(string hitTag = "", MovementController other = null, bool super = false) {
		GameManager temp = (GameManager)GameManager.instance.GetComponent(typeof(GameManager));
		if (super) {
			if(NetworkManager.playersIControl[playerNum]) {
				StatTracker.ModStat("numSuperPunch", 1);
				Debug.Log("SUPERPUNCH");
			}
			temp.playerStats[playerNum].numSuperPunch++;
			if (other != null ) {
				temp.playerStats[other.playerNum].numSuperPunchHit++;
			}
		}else {
			// Local counters always update; StatTracker updates only for locally controlled
			// players, and per-attack counts only for Player or Enemy targets.
			temp.playerStats[playerNum].numPunchLanded++;
			if (NetworkManager.playersIControl[playerNum]) {
				if (hitTag == "Player" || hitTag == "Enemy") {
					if (atkNum == 1) {
						StatTracker.ModStat("numPunchLanded", 1);
					}
					if (atkNum == 2) {
						StatTracker.ModStat("numButtpounds", 1);
					}
					if (atkNum == 3) {
						StatTracker.ModStat("numUppercuts", 1);
					}
					if (atkNum == 4) {
						StatTracker.ModStat("numCharges", 1);
					}
				}
				if (other != null && other.GetTaunting()) {
					if (NetworkManager.playersIControl[playerNum]) {
						StatTracker.ModStat("numPunchLandedTaunt", 1);
					}
					temp.playerStats[playerNum].numPunchLandedTaunt++;
				}
			}
		}
	}
	
	void SetVisual() {
		if (currVisual) {
			Destroy(currVisual);
		}
		if (attackType[atkNum].visual) {
			if (priority != 5) {
				//silly scale math
				GameObject tempVHolder = new GameObject("visualHolder");
				tempVHolder.transform.parent = transform;
				tempVHolder.transform.localScale = Vector3.Scale(new Vector3(1f/transform.localScale.x, 1f/transform.localScale.y, 1f/transform.localScale.z),new Vector3(attackType[atkNum].visualScale.x, attackType[atkNum].visualScale.y, 1));
				tempVHolder.transform.localPosition = Vector3.zero;
				tempVHolder.transform.localRotation = Quaternion.identity;
				
				currVisual = (GameObject)Instantiate(attackType[atkNum].visual, Vector3.zero, Quaternion.identity);
				currVisual.transform.parent = tempVHolder.transform;
				// The origin is divided by the holder scale so the offset is not shrunk or
				// stretched by it.
				currVisual.transform.localPosition = Vector3.Scale(attackType[atkNum].visualOrigin, new Vector3(1f/tempVHolder.transform.localScale.x, 1f/tempVHolder.transform.localScale.y, 1f/tempVHolder.transform.localScale.z));
				currVisual.transform.localRotation = Quaternion.identity;
				currVisual.transform.localScale = Vector3.one;
				if (atkNum == 2) {
					currVisual.transform.localRotation = Quaternion.LookRotation(Vector3.forward, Vector3.right);
				}else if (atkNum == 3) {
					currVisual.transform.localRotation = Quaternion.LookRotation(Vector3.forward, new Vector3(-attackType[atkNum].moveDir.y, attackType[atkNum].moveDir.x, 0));
				}
			}else {
				// The landed ground-pound visual is placed in world space from the player's up
				// direction and is not parented.
				currVisual = (GameObject)Instantiate(groundPoundVOverride, Vector3.zero, Quaternion.identity);
				currVisual.transform.rotation = Quaternion.LookRotation(Vector3.forward, playerController.GetUpDir());
				currVisual.transform.localPosition = playerController.RelToWorld(groundPoundVOriginOverride)+transform.position;
				currVisual.transform.localScale = new Vector3(groundPoundVScaleOverride.x, groundPoundVScaleOverride.y, 1);
			}
			SoundManager.PlayCombat(priority);
			SpriteRenderer tempSprite = currVisual.GetComponent<SpriteRenderer>();
			if (playerController) {
				tempSprite.color = playerController.playerColor;
			}
			tempSprite.color = new Color(tempSprite.color.r, tempSprite.color.g, tempSprite.color.b, 1);
			if (priority != 5) {
				currVisual.transform.localPosition -= (Vector3.forward*2.6f);
			}else {
				currVisual.transform.localPosition -= (Vector3.forward*5.2f);
				// Clearing the reference leaves this visual alive when the hitbox is destroyed or
				// SetVisual runs again.
				currVisual = null;
			}
		}
	}
	
	int BoolToInt(bool tempBool) {
		if (tempBool) {
			return 1;
		}
		return 0;
	}
	
	[System.Serializable]
	public class Attack {
		public float windup;
		public float cooldown;
		public bool waitForGrounded;
		public GameObject visual;
		public float active = 0.05f;
		public float stunTime = 1f;
		public float force = 10;
		public bool directional = true;
		public Vector2 forceDir = Vector2.right;
		public Vector2 origin = Vector2.zero;
		public Vector2 scale = Vector2.zero;
		public float changeTime = -1;
		public Vector2 changeOrigin = Vector2.zero;
		public Vector2 changeScale = Vector2.zero;
		public Vector2 moveDir = Vector2.zero;
		public Vector2 visualOrigin = Vector2.zero;
		public Vector2 visualScale = Vector2.one;
	}
}
