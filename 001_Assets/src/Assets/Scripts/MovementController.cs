using UnityEngine;
using System.Collections;

/// <summary>
/// Drives one player's movement, jumps, boosts, attacks, stuns, freezes and death. Movement is
/// computed relative to upDir so the player can walk on walls and ceilings. The owning client runs
/// the physics; remote copies only run timers and animation in UpdateRemote.
/// </summary>
public class MovementController : Photon.MonoBehaviour {
	public float jumpStrength = 5f;							//Determines how hard the player jumps
	public float walkSpeed = 1f;							//Determines how fast the player moves
	public float maxWalk = 1f;								//Determines the velocity the player should never go beyond
	public float maxCooldownWalk = 1f;						//Determines the velocity the player should never go beyond during cooldown
	public float maxFall = 1f;								//Determines the falling velocity the player should never go beyond
	public float maxCooldownFall = .5f;						//Determines the falling velocity the player should never go beyond while in the air after using an attack
	public float boostSpeed = 10f;							//Determines the speed of Ability 2
	public float verticalBoostModifier = 0.5f;				//Determines how much of a modifier the speed of Ability will have in the vertical direction
	public float boostSmooth = 0f;							//Determines how much a player will speed up and slow down during a boost
	public bool useBoost = true;							//Determines if the player can use Ability 2
	public float boostTime = .5f;							//Determines the time (in seconds) that Ability 2 lasts
	public float boostRecharge = -1f;						//Determines the time (in seconds) that Ability 2 needs to recharge
	public bool rotateInputWithUp = false;					//Determines whether inputs for directions should reverse when the player is "standing" upside-down
	public float airControl = 0.8f;							//Determines whether the player can control their directions in the air
	public float jumpDampen = 1f;							//Determines how fast the player falls if they're no longer holding the Jump button
	public float jumpForgive = 0.1f;						//Determines how long the jump function will wait before failing due to not being grounded
	public float punchCooldown = 2f;						//Determines the time Ability 1 takes to cooldown
	public bool doubleJump = true;							//Determines whether the player can double jump
	public float doubleJumpMod = 1.1f;						//Determines the relative jump strength of a double jump
	public bool airFriction = true;							//Determines whether the player is pulled towards the floor better when not pressing Jump
	public float airSpeedMod = 1f;							//Determines how much speed the player keeps when jumping
	public float invulnTime = 1.5f;							//Determines how long the player is invincible after taking damage or animations that temporarily stun
	public int health = -1;									//Determines the player's health (-1)/infinite by default
	public Vector3 lastVelocity = Vector3.zero;				//Stores the previous velocity of the player, primarily for in-game physics        
    public bool slippyMan;                                  //Setting the rigidbody physic material to Double Bounce
    public bool strongMan;                                  //Setting the rigidbody physic material to Pure Bounce
	
	public GameObject punchObj;								//Stores the punch that the players use						
	public GameObject ghost;								//Stores the ghost prefab
	public GameObject landingParticles;						//Stores the landing particle emitter
	public GameObject runningParticles;						//Stores the running particle emitter
	public GameObject boostParticles;						//Stores the boosting particle emitter
	public GameObject deathParticles1;						//Stores the fist of the two-part death particle emitter
	public GameObject deathParticles2;						//Stores the second of the two-part death particle emitter
	public GameObject outOfScreenCursor;					//Stores the cursor that appears when a player goes out of the screen
    public GameObject javelinObj;                           //Stores a drag-able javelin object
	public int playerNum;									//Stores the player's number
    public Color playerColor;								//Stores the player's color schema to pass on to other components
	public MeshRenderer sprite;								//Stores the player's spritesheet
	private Vector3 initScale;								//Stores the player's initial scale
	private GameManager gameManager;						//Stores a reference to the game manager
	private CostumesManager costumesManager;				//Stores a reference to the Costumes Manager
	bool isVal;												//Determines whether the sprite used is the female skeleton
	private bool isJumping;									//Verifies whether the player is jumping
	private bool holdJump;									//Checks to see if the player is holding the Jump button
	private bool jumpRemaining;								//Verifies whether the player has not used their double jump since touching the ground
	private float jumpBuffer;								//Stores a duration of time where the player is still able to jump after leaving a platform
	private float doubleJumpBuffer;							//Stores a duration of time where the player is not allowed to use their double jump
	private float slideBuffer;								//Stores a duration of time where sliding platforms would still be able to let the player jump
	private float maxJumpedHeight;							//Stores the maximum height a player has jumped after losing ground contact (for stats)
	private float isMoving;									//Stores how much a player is moving, used by animators
	private float startMaxWalk;								//Stores what the initial maxWalk is
	private float tempMaxWalk;								//Stores maxWalk until movement is able to resume
	private float upDirReset;								//Used in FixedUpdate() to reset upDir if the platform is abandoned
	public float forceTime;									//Determines how long the player should stick to an upDir
	private float flyingTime;								//Stores how long the player is in the air for stats
	private float stunTimer;								//Stores how long the player is to be stunned
	private int stunCode;									//Stores how the player was hit and ignores the same attack multiple times
	private float tauntTimer;								//Stores how long the player is taunting
	private float immuneTimer;								//Stores how long the player is immune to damage
	private float invulnTimer;								//Stores how long the player is invincible
	private bool isStunned;									//Verifies whether the player is stunned
	private bool isTaunting;								//Verifies whether the player is taunting
	private AudioSource tauntSound;                         //Stores the taunt sound than can be stopped if opponent is hit during the taunt
	private float stasisTimer;								//Load left before the launching pad releases the player to gravity again
	private float attackTimer;								//Stores how long the player should wait before they can attack again
	private GameObject currPunch;							//Stores the player's active punch, the player can only have one at a time
	private bool waitForGrounded;							//Determines whether the player has to wait for the ground before they can resume normal function
	private bool isInStasis;								//Verifies whether the player is in a launch pad's stasis
	private bool bounce;										//Determines whether the player can bounce off the bottoms of the map
	private float bounceTimer = 1f;							//Stores how long the player can still bounce off the bottom of the map
	private Vector3 bounceForce = new Vector3(5f, 50, 0);	//Stores the telekinesis power of King of the Hill respawning players
	private float javelinPower;								//Stores the build-up power for charging javelins
	private float minJavelinPower;							//Stores the minimum power a javelin can be charged until the player starts slowing down
	private float maxJavelinPower;							//Stores the power at which a javelin can no longer be charged
	private float javelinTimeForMax;						//Stores how much time it takes for the javlin can be charged to maximum
	private bool dying;										//Stores whether the player has been hit by a Punch Fiend's main attack
	private float javelinCounter;							//Stores how long a player has been charging their javelin
	private GUIStyle guiStyle;								//Stores the style used for the player's text
	private bool hasBoost;									//Verifies whether the player can use Ability 2
	private GameObject preBoost;							//Stores Inertia's non-charged boost animation and particles
	private bool isGrounded;								//Verifies whether the player has ground contact
	private bool isCloseToGrounded;							//Used for the "Ground" animation that makes players summersault off platforms
	private bool isBoosting;								//Verifies whether the player is currently using Ability 2
	private GameObject currBoost;							//Stores Inertia's charged boost animation and particles
	private float initBoostTime;							//Stores the value of boostTime at the beginning of the boost
	private Vector3 boostDir = Vector3.zero;				//Stores the direction of the current boost
	private bool isBounced;									//Used so that players don't get airboosts off King Crabserker
	private Vector3 movingDir;								//Stores which direction the character is trying to move in
	private bool lookingRight = true;						//Stores whether the player is facing right
	private bool outOfScreen;								//Stores whether this player is off-screen or not
	private GameObject cursor;								//Stores this player's card cursor when off-screen
	private bool isFrozen;									//Verifies whether the player is currently "frozen" and should not move
	private float frozenTimer = -1f;						//Stores how much longer other player's ponz should be frozen for
	private Vector2 frozenVel;								//Stores the velocity of the player at the time they are frozen
	private SkeletonAnimation myAnimation;					//Stores the animation set that the player is using 
	private Animator animController;						//Stores the player's Animator
	private MeshRenderer savedSprite;						//Stores what the player was saved so that the correct skeleton can be restored after mimicry ends
	private LayerMask mask;									//Stores the LayerMask used for casting rays around the player
    private bool godMode;                                   //Stores whether the gamemode is 120% and can respawn
	private Vector3 lastGroundedPosition;					//Stores the last position of the player for when they touch a "Backplane" platform
	private Vector3 lastLocation;							//Stores the last position of the player before a respawn (for distance covered stats)
    private Vector3 groundNorm = Vector3.up;                //Stores the normal of the surface the player is standing on, used for movement
    private Vector3 upDir = Vector3.up;                     //Stores the direction to describe "up" for platform rotations
    private Vector3 tarUpDir = Vector3.up;                  //Stores the desired direction for "up" based on platform input
    private Vector3 lastUpDir = Vector3.up;                 //Stores the last designated "up" direction so that the character can jump away from walls comfortably
    private string costumeCode = string.Empty;              //Stores the player's three-letter costume code for swapping platform colliders
    private Collider[] ignoredColliders = new Collider[4];  //Stores which platforms the player should ignore collisions with

	void Start() {
		initScale = transform.localScale;						//Record transform.localScale at the start of the game

		isGrounded = true;											//The player will always spawn grounded
		// With boosting disabled, boostRecharge is forced to -1.
		if(useBoost) {												//If the player can use Ability 2, set it so they can
			hasBoost = true;
		} else {													//If the player can't use Ability 2, reconsile boosting variables
			hasBoost = false;
			boostRecharge = -1f;
		}
		initBoostTime = boostTime;                                  //Store the initial boost Time
		startMaxWalk = maxWalk;                                     //Store the initial maximum speed

        gameManager = (GameManager)GameManager.instance.GetComponent(typeof(GameManager));
		// A level scrolling left starts players facing left.
		if(GameObject.Find("_LevelManager") != null && GameObject.Find("_LevelManager").GetComponent<LevelManager>().scrollDir.x < 0) {
			lookingRight = false;									//Set lookingRight for horizontally-reversed boss rounds
		}

		guiStyle = new GUIStyle();                                  //Create the text style
		guiStyle.fontStyle = FontStyle.Bold;                        //Bold
		guiStyle.normal.textColor = playerColor;                    //With the player's playerColor

		lastLocation = transform.position;							//Initialize the player's last location for starting later

		costumesManager = gameManager.GetComponent<CostumesManager>();	//Grab the Costumes Manager

		//Loop through all children of this player to toggle the skeleton on or off
		foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
			child.enabled = false;
			if(child.GetComponent<SkeletonAnimation>()) {
				child.GetComponent<SkeletonAnimation>().enabled = false;
			}

			// Exactly one of the two skeletons is enabled, chosen by the costume. sprite must be
			// set by this loop, since the lines after it read it.
			if (child.gameObject.name == "ValSprite" && costumesManager.GetCostume(playerNum).femaleSkeleton) {	//If Val's skeleton is to be used, make it
				isVal = true;
				sprite = child;
				sprite.enabled = true;
				sprite.GetComponent<SkeletonAnimation>().enabled = true;
			} else if(child.gameObject.name == "HueSprite" && !costumesManager.GetCostume(playerNum).femaleSkeleton){	//If Hue's skeleton is to be used, make it
				isVal = false;
				sprite = child;
				sprite.enabled = true;
				sprite.GetComponent<SkeletonAnimation>().enabled = true;
			}
		}
		
		// Raycasts skip the Player and PlatformNoPlayer layers.
		mask = ~((1 << LayerMask.NameToLayer("Player")) + (1 << LayerMask.NameToLayer("PlatformNoPlayer")));	//Stored the inverted mask for Player and PlatformNoPlayer for raycasts to ignore
		myAnimation = sprite.GetComponent<SkeletonAnimation>();			//Grab a reference to the players skeleton
		animController = sprite.GetComponent<Animator>();				//Grab a reference to the players' animator
		costumesManager.WearCostume(playerNum, myAnimation, -1, null, false);	//Wear this player's costume selection
		costumeCode = costumesManager.GetCharacterCode(playerNum);		//Grab this player's costume code

		// God mode from the cheat applies only offline and in game mode 1, and it also enables
		// bouncing.
		if(GameManager.instance.godCheat && !NetworkManager.instance && GameManager.instance.gameMode == 1) {
			godMode = true;												//Initialize the God Mode cheat in menu modes
			bounce = true;
		}
	}

	void FixedUpdate() {
		if(!isFrozen) {									//If the player is not frozen 
			if(NetworkManager.instance == null || photonView.isMine) {								//And if the player is one it controls
				// A sleeping rigidbody would ignore the velocity changes made below.
				if(rigidbody.IsSleeping()) {														//And if the player's rigidbody is going to sleep
					rigidbody.WakeUp();																//Wake the player up
				}

				CheckGrounded();																//Check if the player is grounded, and treat it as such if they are

				if(isBoosting) {																//If inertia is boosting, handle this section (pretty much all of it)
					Debug.DrawRay(transform.position, boostDir.normalized * boostSpeed, Color.black);	//Draw a debug ray for the player's boost

					boostTime -= Time.deltaTime;							//Decrement the boost timer

					float boostMod = 1f;									//Create a variable to make speed at the boost start smaller and at the end bigger, slowing the boost
					if(boostSmooth != 0) {									//If the player has a boost smooth, determine their modifier by how much time the boost has been going for
						// perTime runs from 0 at the start of the boost to 1 at its end.
						float perTime = (initBoostTime - boostTime) / initBoostTime;
						// Clamping boostSmooth to at most 0.5 keeps the ramp-up and ramp-down
						// windows from overlapping. Note that this clamp rewrites the public field
						// itself.
						boostSmooth = Mathf.Clamp(boostSmooth, 0f, 0.5f);
						// SmoothStep clamps its input to 0..1, so boostMod rises from 0 to 1,
						// holds at 1, then falls back to 0. With boostSmooth 0.25 it is 0.5 at
						// perTime 0.125, 1 between 0.25 and 0.75, and 0.5 again at 0.875.
						boostMod = Mathf.Min(Mathf.SmoothStep(0f, 1f, perTime / boostSmooth), Mathf.SmoothStep(0f, 1f, (1f - perTime) / boostSmooth));
					}

					if(Mathf.Abs(boostDir.x) > Mathf.Abs(boostDir.y)) {		//If the boost is horizontal, determine if it's a wall boost or a regular boost
						// The tangent (groundNorm.y, -groundNorm.x) points along the ground. With
						// no horizontal input, Mathf.Sign(0) is 1, so the check looks along the
						// positive tangent.
						bool jumpWall = CheckWall(Mathf.Sign(movingDir.x) * new Vector3(groundNorm.y, -groundNorm.x, 0));	//If the direction they're trying to move opposes their boost direction and they are facing a wall, they wall boost if possible

						if(jumpWall) {																//For free boosts, move the player along the ground
							// The boost follows the ground tangent. It is scaled by boostDir.x, so
							// facing and strength both come from boostDir.
							rigidbody.velocity = RelToWorld(boostDir.x * boostSpeed * boostMod * RelVel(groundNorm.y, -groundNorm.x));

						} else {																		//On a regular boost, just end the boost if the boost isn't vertical
							isBoosting = false;															//Stop boosting
							foreach(ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>()) {
								child.enableEmission = false;											//Turn off the boosting particles
							}
							rigidbody.velocity = RelToWorld(Mathf.Clamp(RelVel().x, -maxWalk, maxWalk), Mathf.Clamp(RelVel().y, -maxFall, maxFall));	//Allow the player to move normally again
						}
					} else {																		//If the boost is vertical, determine what it should do
						bool jumpWall = CheckWall(RelToWorld(boostDir.normalized * boostSpeed));		//If the boost goes into a wall in the direction of the boost, boost into the wall

						if(jumpWall) {																	//For a wall boost based on the boost
							rigidbody.velocity = RelToWorld(boostDir.normalized * boostSpeed * boostMod);

						} else if(CheckWall(RelToWorld(transform.up * boostSpeed)) && boostDir.y > 0) {	//If the player does not have space to boost in the direction they were boosted at, boose upwards
							rigidbody.velocity = RelToWorld(0, Mathf.Clamp(RelVel().y, -maxFall, maxFall));	//Boost the player upwards
							// From here on, boostDir is up, so later frames take the vertical
							// branch and check straight up.
							boostDir = Vector3.up;														//Register the redirected boost direction
							if(currPunch != null) {														//If the player has a weapon out, rotate the visual to the new boost direction
								GameObject currVisual = currPunch.GetComponent<Punch>().GetVisual();
								if(currVisual != null) {
									// Keeps the weapon visual pointed along the redirected, upward
									// boost.
									currVisual.transform.localRotation = Quaternion.LookRotation(Vector3.forward, -Vector3.right);
								}
							}
						} else {																		//If the boost is just going up and down and can't boost up, return to normal movement
							isBoosting = false;															//Stop boosting
							foreach(ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>()) {
								child.enableEmission = false;											//Turn off the boosting particles
							}
							rigidbody.velocity = RelToWorld(Mathf.Clamp(RelVel().x, -maxWalk, maxWalk), Mathf.Clamp(RelVel().y, -maxFall, maxFall));	//Allow the player to move normally again
						}
					}
					if(boostTime <= 0) {															//When the player's boost time runs out, return them to normal
						// A downward boost ends the attack outright. This clears waitForGrounded
						// so the attack cooldown is not held until landing.
						if(boostDir.y < 0) {														//If the player was boosting downward, halt their attack
							waitForGrounded = false;												//Stop waiting for the ground to touch
							if(currPunch != null) {													//Get rid of their punch, too
								Destroy(currPunch);
							}
						}
						isBoosting = false;															//Stop boosting
						foreach(ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>()) {
							child.enableEmission = false;											//Turn off the boosting particles
						}
						// Ending a boost clamps both relative axes so the player does not keep
						// boost speed.
						rigidbody.velocity = RelToWorld(Mathf.Clamp(RelVel().x, -maxWalk, maxWalk), Mathf.Clamp(RelVel().y, -maxFall, maxFall));	//Allow the player to move normally again
					}
				}
				
				// Only downward speed is capped. Max with -maxFall leaves upward speed alone.
				if(!isBoosting) {				//If the player is not boosting at the moment, cap their falling speed
					if(waitForGrounded && currPunch == null) {		//If the player is in their attack cooldown, use the cooldown falling speed
						// While waiting for ground after an attack with no punch out, the player
						// falls no faster than maxCooldownFall.
						rigidbody.velocity = RelToWorld(RelVel().x, Mathf.Max(RelVel().y, -maxCooldownFall));
					} else {						//Otherwise use the normal falling speed
						rigidbody.velocity = RelToWorld(RelVel().x, Mathf.Max(RelVel().y, -maxFall));
					}
				}
				
				//FRICTION SECTION
				if(isGrounded && isMoving == 0 && !isJumping && !isBounced && !isStunned && !isInStasis && !isBoosting) {					//If the player is on the ground while not moving, stop the horizontal motion of the player
					// Projecting onto upDir removes all motion along the surface, and the division
					// halves the rest each step. With upDir (0,1), a velocity of (3,-2) becomes
					// (0,-1).
					rigidbody.velocity = Vector3.Project(rigidbody.velocity, upDir) / 2;										//So that they don't slide off walls when on flat ground
				}
				// CheckWall returns true when the path is clear, so both checks mean open air on
				// both sides. Only then is sideways drift removed.
				if(airFriction && !isGrounded && isMoving == 0 && !isStunned && !isInStasis && !isBounced && !isBoosting && CheckWall(Vector3.right) && CheckWall(-Vector3.right)) {	//If the player is in the air while not moving and not in-between two walls, stop the horizontal motion of the player
					// This projects onto tarUpDir, not upDir, so mid-turn it keeps only the motion
					// along the target up direction.
					rigidbody.velocity = Vector3.Project(rigidbody.velocity, tarUpDir);
				}

				if(isBounced) {				//If the player is bounced, disable normal jumping until they change velocities
					isJumping = false;
					// A bounce blocks jump dampening and normal jumping until relative upward
					// speed reaches zero.
					if(RelVel().y <= 0) {
						isBounced = false;
					}
				}
				
				if(isJumping) {				//If the player is jumping, they're not grounded
					// The jump state ends near the apex (relative y speed at or below 1) or once
					// the ground normal tilts more than 5 degrees from upDir. This lets
					// CheckGrounded ground the player again.
					if(RelVel().y <= 1 || Vector3.Angle(groundNorm, upDir) > 5f) {
						isJumping = false;
					}
				}

				if(jumpBuffer > 0) {				//Decrement the grounded-jump buffer
					jumpBuffer -= Time.deltaTime;
				}
				if(slideBuffer > 0) {				//Decrement the sliding-ground buffer
					slideBuffer -= Time.deltaTime;
				}

				if(isJumping && !holdJump && !isBounced) {		//If the player is no longer holding their jump, dampen their rise
					if(RelVel().y > 0) {
						// With jumpDampen 1 and a 0.02 s step, this removes 0.02 of upward speed
						// per step while the button is released and the player is still rising.
						rigidbody.velocity -= jumpDampen * Time.deltaTime * upDir;
					}
				}
			}
		}
		// This runs even when frozen or remote, so the up-direction reset still fires for every
		// instance.
		upDirReset -= Time.deltaTime;						//Decrement the timer for resetting rotation variables through permanent player-platform interactions
		if(forceTime > 0f) {								//Count down the force timer
			forceTime -= Time.deltaTime;
			// When a platform's forced rotation expires, the double jump and attack cooldown are
			// restored. This is skipped while a jump is in progress.
			if(forceTime <= 0f && !isJumping) {				//If the timer is finished, remove the normal reasons why a platform yoinks a player
				ResetJumps();
			}
		}
		// Platforms call SetUp to refresh upDirReset to 0.1 s. Once that stops for 0.1 s, the
		// player returns to world up.
		if(upDir != Vector3.up && upDirReset <= 0) {					//Similarly, when the rotation values are done being yoinked by a sheer-edge platform, readjust their upDir vectors
			SetUp(Vector3.up);
		}
	}

	void Update () {
		if(NetworkManager.instance == null || photonView.isMine) {					//Verify again that the object is freely controllable by this computer via the Network Manager
			UpdateState();

			if(isFrozen) {									//If the player is frozen, handle this counter instead
				if(frozenTimer > 0) {						//Count down the freeze timer
					frozenTimer -= Time.deltaTime;
				} else if(frozenTimer != -1) {				//If the timer has ended, unfreeze the player
					Unfreeze();
				}
			} else {
				// The attack cooldown only ticks once the punch is gone and the player no longer
				// waits for ground.
				if(attackTimer > 0f && currPunch == null && !waitForGrounded) {		//When attack timer finishes, allow player to punch
					attackTimer -= Time.deltaTime;
				}
				if(doubleJumpBuffer > 0) {											//Decrement the double jump timer
					doubleJumpBuffer -= Time.deltaTime;
				}
					
				animController.SetFloat("attackTimer", attackTimer);				//Update the animation controller's version of the attack timer
				animController.SetBool("attacking", currPunch != null);				//Update the animation controller as to the presence of an attack

				// waitForGrounded clears only near the apex or later, and only while grounded.
				if(waitForGrounded && currPunch == null && (RelVel().y <= 1 || Vector3.Angle(groundNorm, upDir) > 5f)) {	//If the player is waiting for the ground after using an attack and isn't supposed to be rising anymore
					waitForGrounded = !isGrounded;								//Stop waiting for the ground
				} else if(isBoosting && currPunch == null) {						//If the player has stopped boosting as they should
					boostTime = 0;													//Stop boosting
					waitForGrounded = !isGrounded;									//Resume movement if on the ground
				}

                if (Vector3.Distance(lastLocation, transform.position) >= 1) {                        //If the player has moved at least one meter, increment their total runDist
                    //Tallying their distance run this round for anti-cheat purposes
                    if (NetworkManager.playersIControl[playerNum]) {
                        // Only whole metres are added, and lastLocation then moves to the current
                        // position. A 1.7 m step adds 1 and the 0.7 is not carried over.
                        StatTracker.ModStat("runDist", Mathf.FloorToInt(Vector3.Distance(lastLocation, transform.position)));
                    }
					gameManager.playerStats[playerNum].runDist += Mathf.FloorToInt(Vector3.Distance(lastLocation, transform.position));
					lastLocation = transform.position;
				}
				if(!isGrounded) {													//Increment the player's total flyingTime if they are not grounded
					flyingTime += Time.deltaTime;
					// Only whole seconds are reported, and any extra fraction is dropped on reset.
					if(flyingTime >= 1f) {
                        if (NetworkManager.playersIControl[playerNum]) {
                            StatTracker.ModStat("flyingTime", 1);
                        }
						flyingTime = 0;
					}
				}
			}

			if(isStunned) {											//If the player was hit, not frozen by a charm, they stay frozen as usual
				// The stun is held while the player waits for ground, so it only counts down after
				// landing.
				if(!waitForGrounded) {									//If they aren't waiting for the ground after using an attack
					stunTimer -= Time.deltaTime;						//Decrement the frozen timer
				}
				if(stunTimer <= 0) {								//Unfreeze the player after the timer is out
					isStunned = false;
				}
			}

			if(isGrounded) {										//If the player is grounded
				if(transform.position.y > lastGroundedPosition.y) {	//and their last grounded height is less than their new one
					if(transform.position.y - lastGroundedPosition.y > maxJumpedHeight) {	//update the total height they've jumped
						maxJumpedHeight = transform.position.y - lastGroundedPosition.y;
					}
				}
			}

			if(isTaunting) {										//If the player is taunting, decrement the taunt timer
				tauntTimer -= Time.deltaTime;
				if(tauntTimer <= 0) {								//The taunt ends when the timer reaches 0
					isTaunting = false;
				}
			}
			
			// Under the god cheat the timer never runs down, so bouncing never expires.
			if(bounceTimer > 0f && !GameManager.instance.godCheat) {							//If the player's bounce does not have infinite time, decremented the timer, ending the bounce if complete
				bounceTimer -= Time.deltaTime;
				if(bounceTimer <= 0f) {
					bounce = false;
				}
			}
			
			if(stasisTimer > 0f) {									//If the player is in a launch pad's stasis, decrement the timer and release them from the stasis when complete
				stasisTimer -= Time.deltaTime;
				if(stasisTimer <= 0f) {		
					isInStasis = false;
				}
			}

			if(invulnTimer > 0f) {																														//If the player is currently invincible
				invulnTimer -= Time.deltaTime;																												//Tick down the invuln timer
				
				// Every 0.02 s, the sprites alternate between their normal depth and -100 to make
				// them flash. Flashing stops while stunned.
				if(!isStunned && immuneTimer <= 0) { 																										//And if the player is not also frozen normally
					immuneTimer = 0.02f;																													//Install the flashing timer and switch the z positions of their sprites, simulating a flashing animation
					// The normal depth is -2.75 plus playerNum/100, so player 2 sits at -2.73.
					float tempZ = sprite.transform.localPosition.z > -10 ? -100 : -2.75f + (playerNum / 100f);

					foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
						if(child.gameObject.name == "ValSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, tempZ);
						}
						if(child.gameObject.name == "HueSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, tempZ);
						}
					}
				} else if(immuneTimer > 0) {										//Count down the flashing timer
					immuneTimer -= Time.deltaTime;
				}
				
				if(invulnTimer <= 0) {												//Once the invuln timer finishes, return the player's skeleton to normal, thus ending the flash cycle
					foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
						if(child.gameObject.name == "ValSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + (playerNum / 100f));
						}
						if(child.gameObject.name == "HueSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + (playerNum / 100f));
						}
					}
					immuneTimer = 0f;
				}
			}
            
            // Paused frames skip the flip, so scale is left alone while time is stopped.
            if(Time.timeScale > 0.01f) {										//If the game is not paused (to prevent the player from messing with their scale when the game pauses), determine whether the played should be flipped
                if(lookingRight) {												//based on their desired looking direction
                    transform.localScale = new Vector3(initScale.x, initScale.y, initScale.z);
                } else {
                    transform.localScale = new Vector3(-initScale.x, initScale.y, initScale.z);
                }
            }
		} else if(NetworkManager.instance != null && !photonView.isMine) {	//If the NetworkManager is running, be sure to handle remote players accordingly
			UpdateRemote();
		}                              

		//CAMERA SCREEN MANAGEMENT
		Camera camera = Camera.main;
		if(camera != null) {								//If there is a currently active camera, as is expected in a scrolling game
			Transform camTrans = camera.transform;
			if(camTrans != null) {							//And its transform is not null, 
				// The cursor appears beyond 22.5 horizontally, below -12.5, or above 12.
				if(transform.position.x < camTrans.position.x - 22.5f || transform.position.x > camTrans.position.x + 22.5f || //determine if the player is not on-screen
				transform.position.y < camTrans.position.y - 12.5f || transform.position.y > camTrans.position.y + 12f) {
					if(!outOfScreen) {							//If they aren't already out of the screen, instantiate a card cursor for this player
						outOfScreen = true;						//Store their position as out of the play space
						cursor = (GameObject) Instantiate(outOfScreenCursor,									//The cursor will spawn at the player's position
						transform.position - new Vector3(0f, 0f, 6f), transform.rotation);
						cursor.GetComponent<LookAtPlayer>().Initialize(gameObject);				//Pass a reference to the cursor for the LookAtPlayer to use when pointing at the player
						cursor.GetComponent<ColoredObject>().Initialize(gameObject);			//Pass a reference to the cursor for the ColoredOjbect script, used because the animation for the cursors
						cursor.GetComponent<ColoredObject>().ChangeColor(costumesManager.GetColor(playerNum));	//is colored part-white and part-colored
					}
				}
				
				if(outOfScreen) {																//If the player is back on the screen, kill their cursor
					// The player must be back inside the 12 band below before the cursor goes.
					// Between -12.5 and -12, it neither spawns nor clears.
					if(transform.position.x > camTrans.position.x - 22.5f && 
					transform.position.x < camTrans.position.x + 22.5f &&
					transform.position.y > camTrans.position.y - 12f &&
					transform.position.y < camTrans.position.y + 12f) {
						outOfScreen = false;
						
						if(cursor != null) {
							Destroy(cursor);
						}
					}
				}
			}
		}
	}

	public bool GetTaunting() { return isTaunting; }			//Returns whether the player is taunting
	public bool getStunned() { return isStunned; }				//Returns whether the player is frozen
	public void move(Vector3 moveDir) {							//The move function, called by PlayerInput

		float oldV = RelVel().x;                                //Stores the velocity before moving to determine whether to spawn particles

        // movingDir lies along the ground tangent, scaled by the stick's x.
        movingDir = moveDir.x * new Vector3(groundNorm.y, -groundNorm.x, 0);	//Defining where the player wants to go
        // Input is ignored mid-turn, until upDir reaches tarUpDir.
        if (!isStunned && !isTaunting && !isInStasis && upDir == tarUpDir) {	//If the player is not frozen, taunting, or thrown into the air by a launch pad and are on level ground
			// && binds before ||. Movement is allowed off cooldown, or during cooldown while
			// waiting for ground with no punch out.
			if(attackTimer <= 0 || waitForGrounded && currPunch == null) {
				//Movement Section
				//Only the Y-values are going to be negative when inverting, so invert for verticals

				//Mimic lookingRight so that they're automatically turned around when they should be
				if(Mathf.Abs(upDir.y) > Mathf.Abs(upDir.x)) {
					if(movingDir.x > 0) {
						lookingRight = true;
					} else if(movingDir.x < 0) {
						lookingRight = false;
					}
					if(upDir.y < 0 && rotateInputWithUp) {							//Multiply the speed by negative one if the player is "standing" upside down and are having rotateInputDir set to true
						lookingRight = !lookingRight;
					}
				}else{
					if(movingDir.y > 0) {
						lookingRight = true;
					} else if(movingDir.y < 0) {
						lookingRight = false;
					}
					if(upDir.x > 0) {												//Operator difference between if "standing" on right wall
						lookingRight = !lookingRight;
					}
				}

				if(!rotateInputWithUp) {											//If the player's rotateInputWithUp is false, always set it to sidescrolling directions
					// Beyond 95 degrees from world up, the input is reversed so it keeps screen
					// direction.
					movingDir *= QuickAngle(Vector3.up, upDir) > 95 ? -1 : 1;   //based on the angle the player is standing on the side of
				}

				if(!isGrounded) {		//The player should have less control in the air than when they're grounded
					movingDir *= airControl;
				}

				//Pushing into a wall doesn't throw the player into said wall.  This is the redundant wall check
				bool jumpWall = CheckWall(movingDir);

				if(jumpWall) {			//If the player is not going to collide with a wall, let the movement system decide their rigidbody's velocity
					//REDUNDANT CAP CHECK
					Vector3 relVel = RelToWorld(RelVel().x, 0);
					// Under the relative cap, input accelerates the player and the result is
					// clamped.
					if(Mathf.Abs(relVel.magnitude) < maxWalk) {
						//Set the velocity to the new intended velocity
						relVel = rigidbody.velocity;
						relVel += (movingDir * walkSpeed);


						//Cap the velocity to maxWalk, multiplying the maximum speed by a modifier in mid air to decrease the force one's momentum has on them
						if(waitForGrounded && currPunch == null) {
							relVel = RelToWorld(Mathf.Clamp(RelVel(relVel).x, -maxCooldownWalk, maxCooldownWalk), RelVel(relVel).y);
						} else {
							// In the air, the clamp becomes maxWalk times airSpeedMod.
							relVel = RelToWorld(Mathf.Clamp(RelVel(relVel).x, -maxWalk, maxWalk) * (isGrounded ? 1 : airSpeedMod), RelVel(relVel).y);
						}

						rigidbody.velocity = relVel;
					} else if(Vector3.SqrMagnitude(rigidbody.velocity) > Vector3.SqrMagnitude(rigidbody.velocity + movingDir * walkSpeed)) {
						rigidbody.velocity += movingDir * walkSpeed;
					}
					
					Debug.DrawRay(transform.position, movingDir * 4, playerColor);		//Draw debug raycasts

					// Dust appears only when starting from near rest or reversing on the ground.
					if(Mathf.Abs(oldV) < 0.05f || QuickAngle(movingDir, rigidbody.velocity) > 90) {		//If the player is going to stop moving or change direction, and are on the ground
						if(GetComponentsInChildren<Suicide>().Length < 2 && isGrounded) {				//And aren't going on a double-kill suicide run, spawn dust particles
                            GameObject particles = (GameObject) Instantiate(runningParticles, transform.position + new Vector3(-0.5f * Mathf.Sign(moveDir.x) * Mathf.Sign(transform.localScale.x), -0.25f, 0), Quaternion.identity);
							// The emitter is parented just long enough to place it in local space,
							// then left in the world so it does not follow the player.
							particles.transform.parent = transform;	//Parent the particle emitter to the player that spawned them so that they follow relative to the player
							particles.transform.localRotation = Quaternion.identity;
							particles.transform.localPosition = new Vector3(-0.5f * Mathf.Sign(moveDir.x) * Mathf.Sign(transform.localScale.x) * (QuickAngle(Vector3.up, upDir) > 95 ? -1 : 1), -0.25f, 0);	//Set them based on the direction the player is moving in 											
							particles.transform.parent = null;		//Unparent object once position has been adjusted
							particles.transform.localScale = new Vector3(Mathf.Abs(particles.transform.localScale.x) * Mathf.Sign(moveDir.x) * (QuickAngle(Vector3.up, upDir) > 95 ? -1 : 1),	//Flip the particles based on the direction the player is moving
							Mathf.Abs(particles.transform.localScale.y), Mathf.Abs(particles.transform.localScale.z));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true when nothing blocks dir, or when the only blocker is a Platform that
	/// GetJumpable allows. Returns false for any other collider within 0.8 past a 0.6-radius
	/// sphere. Players and "Physics"-tagged objects never block. Breakables never block during a
	/// boost. Callers treat true as "free to move".
	/// </summary>
	private bool CheckWall(Vector3 dir) {	//This function checks for a wall in front of the player in the direction the player is moving as well as a slight amount under it so players still stop running when moving off a ledge
		bool jumpWall = true;

		RaycastHit raycast;
		raycast = new RaycastHit();
		// The mask excludes the Player and PlatformNoPlayer layers, so the player's own collider
		// is never hit.
		if(Physics.SphereCast(transform.position, 0.6f, dir, out raycast, 0.8f, mask)) {
			if(raycast.transform.gameObject.tag != "Player" && raycast.transform.gameObject.tag != "Physics") {	//If the player is not slightly overlapping with their opponent (for higher momentum melees)
				if(!isBoosting || raycast.transform.gameObject.GetComponent<Breakable>() == null) {				//Or a prop crate while boosting, determine if they are actually hitting a wall
					if(raycast.transform.gameObject.GetComponent<Platform>() != null) {								//Getting the player number here is useful for hard-coding the bounce system so players get a consistent bounce off enemies
						jumpWall = raycast.transform.gameObject.GetComponent<Platform>().GetJumpable(playerNum, raycast.collider);
					} else {
						jumpWall = false;
					}
				}
			}
			Debug.DrawLine(transform.position, raycast.point, Color.red, 5);
		}
		return jumpWall;
	}

	public void stun(float stunTime, bool lightning) {		//Shortcut, prevents need to litter code with -2's
		if(lightning) {
			stun(stunTime, -2);
		} else {
			stun(stunTime, -1);
		}
	}
	
	/// <summary>
	/// The default -1 leaves the current stunCode unchanged.
	/// </summary>
	public void stun(float stunTime, int newCode = -1) {	//General hit function
		if(gameManager == null) {
			gameManager = GameManager.instance;
		}
        if (NetworkManager.playersIControl[playerNum]) {        //Increase the total number of times this player has been hit
            StatTracker.ModStat("numStunned", 1);
        }
		gameManager.playerStats[playerNum].numStunned++;
		if(newCode != -1) {										//Is the attack the visual effect of a different attack?  Change the stun code
			stunCode = newCode;
		}
		if(isTaunting) {										//Increment a taunting stun
			if(NetworkManager.playersIControl[playerNum]) {
				StatTracker.ModStat("numStunnedTaunt", 1);
			}
			gameManager.playerStats[playerNum].numStunnedTaunt++;
		}
		
		foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
			if(child.gameObject.name == "ValSprite") {
				// The sprites are reset to normal depth, so a stun during the flashing phase does
				// not leave them at -100.
				child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + (playerNum / 100f));	//Reset player's sprite to the frozen z-context so their animations display properly
			}
			if(child.gameObject.name == "HueSprite") {
				child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + (playerNum / 100f));
			}
		}
		isStunned = true;										//Freeze movement
		animController.SetTrigger("stun");						//Set the animation trigger
		stunTimer = stunTime;									//start the clock for this stun
		// Invulnerability outlasts the stun by invulnTime. A 0.5 s stun with the default 1.5 gives
		// 2 s.
		invulnTimer = stunTime + invulnTime;					//Set the player as invulnerible for longer than their stun time
	}

	[RPC]
	public void Punch(int atkNum, bool charging = false) {				//Where players are granted their punch powers
		// Remote copies always run the punch, because the owner already validated it. Locally
		// these rules apply: no stun, no taunt, no cooldown, no boosted maxWalk, attack 4 only
		// when charging, and attack 2 only in the air.
		if((NetworkManager.instance != null && !photonView.isMine) || (!isStunned && !isTaunting && attackTimer <= 0 && (atkNum != 4 || charging) && (atkNum != 2 || !isGrounded) && maxWalk == startMaxWalk)) {										//If the player is able to punch at the moment (not stunned/taunting/on-cooldown), and they are allowed to punch out of charges
			// Only one punch exists per player; a new one replaces the old.
			if(currPunch != null) {					//If the player already has an attack out, remove it, as each player can only one active at any given time
				Destroy(currPunch);
			}
            currPunch = (GameObject)Instantiate(punchObj, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);	//Spawn the attack on top of the player
			// Ungrounding is done before the ground-based remap below, but that remap only affects
			// attack 0.
			if(atkNum == 3) {						//The player becomes ungrounded when using a forward charge attack
				isGrounded = false;
			}

			Punch punch = currPunch.GetComponent<Punch>();
			punch.transform.parent = transform;													//Set the attack to the player
			punch.transform.localRotation = Quaternion.identity;
            punch.setColor(playerNum);                                                          //Color the attack for this player

			// A ground punch started in the air becomes attack 1. Both the animator and the synced
			// RPC use the remapped number.
			if(!isGrounded && atkNum == 0) {			//Set aerial attackTypes accordingly
				atkNum = 1;
			}
			animController.SetTrigger("attack");		//Start an attack cycle with the punch animation
			animController.SetInteger("atkNum", atkNum);//Use the appropriate attack for the given circumstances
			punch.atkNum = atkNum;						//Pass this components' number into the child attack so it hits appropriately
			
			if(NetworkManager.instance != null && photonView.isMine) {                                          //Sync attack with others if online, noting if it was charging or not
				// The RPC always sends charging as false. Receivers take the remote branch above,
				// which ignores that flag.
				photonView.RPC("Punch", PhotonTargets.Others, new object[]{atkNum, false});
			}
		} else if(atkNum == 4 && !isStunned && !isTaunting && maxWalk == startMaxWalk) {        //Punch Fiend supermove for knocking players out their charging state
			attackTimer = 0f;																	//Reset the attack timer
			gameManager.playerStats[playerNum].numPunch++;										//This counts as a second punch, so increment the count twice
			Destroy(currPunch);																	//Destroy the previous punch
			Punch(4, true);																		//Call a new punch for the supermove itself
		}
	}
	
	[RPC]
	public bool Hit(float stunTime, Vector2 forceDir, int newCode, bool waitGround = false, bool remote = false) {	//Players' way of being "attacked" and "verifying" they are under attack
		// A hit lands when the player is not invulnerable. During invulnerability it lands only if
		// CheckStunCode accepts the new code. A repeat of the same code is always rejected then.
		if(!IsInvuln() || CheckStunCode(newCode)) {				//Verify the player is vulnerable at the moment and isn't currently being hit by multiple parts of the same attack
			if(isBoosting) {									//If the player is hit while using Ability 2, halt their boost
				isBoosting = false;
				foreach(ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>()) {
					child.enableEmission = false;
				}
			}

			waitForGrounded = false;							//Stop waiting to be grounded and drop normally
			
			if(forceDir != Vector2.zero) {						//Apply the punch's knockback to the player
				// Knockback is given relative to the player's up direction and converted to world
				// space.
				rigidbody.velocity = RelToWorld(forceDir);
			}
			
			if(currPunch != null) {								//Destroy the player's current punch
				Destroy(currPunch);
			}
			
			// stunCode is set here, and stun is called with -1 so that it leaves this code in
			// place.
			stunCode = newCode;									//Stun the player
			stun(stunTime, -1);
			InputParser.Rumble(GetComponent<PlayerInput>().GetLocalNum(), 2);
			// Negative codes and codes whose remainder mod 6 is 5 play no hit voice.
			if(newCode >= 0 && newCode % 6 != 5) {				//Play the player's "Hit" noise if they aren't being shocked by Charm or Love-bombed by Press
				SoundManager.PlayVoice("Hit", isVal, playerNum, 3, costumeCode);
			}
			isTaunting = false;									//Stop taunting
			if(tauntSound != null) {							//Stop the player's taunting sound as well 									
				tauntSound.Stop();
			}

			// A health of -1 (the default) or 0 is never decremented, so only positive health
			// counts down. The player is killed on reaching 0.
			if(health > 0f) {									//If a player has a health counter, decrement it, killing the player if they reached zero
				health--;
				if(health == 0) {
					Kill(transform.position, 0);
				}
			}

			// A locally applied hit is forwarded with remote true, so receivers do not forward it
			// again. Receivers spawn the poof instead.
			if(NetworkManager.instance != null && !remote) {	//Sync the punch with other players if the punch is hitting a local player as the attack did its job locally
				photonView.RPC("Hit", PhotonTargets.Others, new object[]{stunTime, forceDir, newCode, waitGround, true});
			} else if(NetworkManager.instance != null) {		//Otherwise, make the "poof" particle emitter
                Instantiate(punchObj.GetComponent<Punch>().particle, transform.position - Vector3.forward * 5.5f +
                    Vector3.right * Random.Range(-0.5f, 0.5f) + Vector3.up * Random.Range(-0.5f, 0.5f), Quaternion.identity);
			}

			return true;										//Return true to signify the attack hit successfully if that's the way the attack uses it
		}
		return false;
	}

	public void jump(bool startJump) {		//The player's method of jumping
		if(startJump) {							//Determine whether they are considered to ignite a jump at the moment or not (y-buttons)
			// Jumps are refused mid-turn (upDir differs from tarUpDir), while stunned, in stasis,
			// taunting, or on attack cooldown.
			if(!isStunned && !isInStasis && !isTaunting && upDir == tarUpDir && attackTimer <= 0) {	//Determine whether players can jump normally when they hit the ground or if they should use their double jump
				isBounced = false;		//Bounces should not prevent jumping
				
				// jumpBuffer allows a ground jump for jumpForgive seconds (0.1 by default) after
				// walking off a ledge.
				if(isGrounded || jumpBuffer > 0) {		//Players who can jump normally due to having ground contact can jump as such
					animController.SetTrigger("jump");
                    //(Tallying their total number of jumps)
					if(NetworkManager.playersIControl[playerNum]) {
						StatTracker.ModStat("numJump", 1);
					}
					gameManager.playerStats[playerNum].numJump++;
					
					if(isGrounded) {
						lastGroundedPosition = transform.position;									//Recording a position for this player to stay at when touching the Level Edge's backplane
					}
					isGrounded = false;																//Player is no longer grounded
				
					if(NetworkManager.playersIControl[playerNum]) {												//Tallying their total height jumped for the round
						StatTracker.ModStat("jumpDist", Mathf.FloorToInt(maxJumpedHeight));
					}
					maxJumpedHeight = 0;
					
					// Sets relative upward speed to jumpStrength and keeps the relative sideways
					// speed.
					rigidbody.velocity = RelToWorld(RelVel().x, jumpStrength);		//Alter the velocity to resemble a jump					
					isJumping = true;																//Player should be jumping while holding it
					holdJump = true;
					// Blocks the double jump for 0.02 s so the same press cannot trigger both
					// jumps.
					doubleJumpBuffer = 0.02f;														//Prevent double jump stuff
					SoundManager.PlayVoice("Jump", isVal, playerNum, 3, costumeCode);
					// Scales the world x velocity by airSpeedMod after the jump velocity is set.
					rigidbody.velocity = Vector3.Scale(rigidbody.velocity, new Vector3(airSpeedMod, 1, 1));	//Horizontal momentum preservation
					if(currPunch != null) {															//Get rid of players' punch on jump for themselves and peers
						Destroy(currPunch);		
					}
				} else if(jumpRemaining && doubleJumpBuffer <= 0) {			//Players not on the ground should use their double jump if they have it
					animController.SetTrigger("doubleJump");
					jumpRemaining = false;
					rigidbody.velocity = RelToWorld(RelVel().x, jumpStrength * doubleJumpMod);	//Alter the player's velocity to resemble a jump, boosted if need-be
					
					isJumping = true;																//Player should still be jumping while holding it
					holdJump = true;
					SoundManager.PlayVoice("DoubleJump", isVal, playerNum, 3, costumeCode);
					if(currPunch != null) {															//Player's punch is destroyed on a double jump for both players
						Destroy(currPunch);
					}
				}
			}
		} else {														//If the player is instead telling the game they're not holding a jump button anymore
			holdJump = false;												//Stop signalling that they're holding a jump button
		}
	}

	public void ForceBoost(Vector2 newBoostDir, float newBoostTime) {			//The method by which this player's boost is held, 
		if(preBoost != null) {													//Remove the disappointing passive animation they used to boost
			Destroy(preBoost);
		}

		// The x direction is mirrored by the facing sign of localScale. newBoostDir's length
		// becomes boostSpeed, so the caller encodes both direction and speed.
		boostDir = new Vector3(newBoostDir.x * Mathf.Sign(transform.localScale.x), newBoostDir.y, 0);	//Boost with respect to the player's horizontal scale
		boostTime = newBoostTime;												//Store the direction and time of the boost
		// initBoostTime must match boostTime for the smoothing ratio in FixedUpdate.
		initBoostTime = boostTime;
		boostSpeed = newBoostDir.magnitude;

		isBoosting = true;														//Player should be boosting
		
		if(Mathf.Abs(newBoostDir.y) < 0.1f) {									//If the player is boosting on the horizontal axis, spawn a dust particle burst similar to the dust they created by running
			GameObject newRunningParticle = (GameObject) Instantiate(runningParticles, transform.position + new Vector3(Mathf.Sign(transform.localScale.x) * -1.5f, 1.2f, 0), Quaternion.identity);
			newRunningParticle.transform.parent = transform;
			newRunningParticle.transform.localRotation = Quaternion.identity;
			newRunningParticle.transform.localPosition = new Vector3(-1.5f, 0.75f, 0);
			newRunningParticle.transform.parent = null;
			newRunningParticle.transform.localScale = Vector3.Scale(newRunningParticle.transform.localScale, 
			new Vector3(Mathf.Sign(transform.localScale.x) * 4, 4, 4));
		}

		// Only the first particle system found is removed before the new trail is added.
		ParticleSystem existingParticles = gameObject.GetComponentInChildren<ParticleSystem>();
		if(existingParticles != null) {
			Destroy(existingParticles.gameObject);
		}
		GameObject trail = (GameObject) Instantiate(boostParticles, transform.position - Vector3.forward * 4.9f + upDir * 0.4f, Quaternion.identity);
		trail.transform.parent = transform;
		// The trail points opposite the boost direction, so it streams behind the player.
		trail.transform.localRotation = Quaternion.LookRotation(new Vector3(boostDir.x, boostDir.y, 0) * -1f, Vector3.forward);
		currBoost = trail;	//Create a trail where the player was while they're boosting

		foreach(ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>()) {
			// This recolors every particle child, including the new trail.
			child.renderer.material.color = playerColor;		//Re-color all children particle emitters so they replicate the color and shape of their punches
		}
	}

	public void boost(Vector3 newBoostDir) {								//Used by inputs to decide if the player should be allowed to boost in the first place
		// hasBoost is cleared on use, so a second boost needs something else to set it again.
		if(!isStunned && !isInStasis && !isTaunting && hasBoost && attackTimer <= 0) {	//If the player is unstunned, not taunting, can use a boost, and their ground attakc timer is expired 
			if(preBoost != null) {											//Remove the disappointing passive animation they used to boost
				Destroy(preBoost);
			}
			
			boostDir = newBoostDir;
			isBoosting = true;												//Boost the player
			
			if(Mathf.Abs(boostDir.x) > Mathf.Abs(boostDir.y)) {				//Determine if the player is horizontally or vertically boosting as there are two different boost animations
				animController.SetBool("boosting", true);					//Play the horizontal boost animation
			} else {
				animController.SetTrigger("doubleJump");					//Or play the vertical boost animation
			}
			
			hasBoost = false;												//Prevent boost-spamming
			
			PowerupsController powerController = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
			GameObject myGenericTrail = gameManager.gameObject.GetComponent<CostumesManager>().GetMyTrail(playerNum);
			GameObject trail = (GameObject) Instantiate(myGenericTrail, transform.position +	//Spawn a boosting trail that follows the player
			new Vector3(powerController.runningHorizontalOffset, powerController.runningVerticalOffset, 0), Quaternion.identity);
			trail.transform.parent = transform;
			// The trail lives for boostTime, the current boost length.
			trail.GetComponent<ParticleDeath>().Initialize(boostTime, true);
		}
	}

	public bool IsLookingRight() { return lookingRight; }           //Can't hurt to return lookingRight
	public bool IsInvuln() { return invulnTimer > 0; }              //or invuln

	[RPC]
	public void Taunt(int tauntNum = 0, bool isRemote = false) {	//The player will play their taunt
        // Remote calls never start a full taunt; they only replay the sound below.
        if(isGrounded && !isBoosting && !isStunned && !isTaunting && attackTimer <= 0 && !isRemote) {			//When they are able to do it, and not remote
			tauntSound = SoundManager.PlayTaunt(isVal, playerNum, costumeCode);
			isTaunting = true;													//This player should not be able to taunt or stop
            // Both taunt numbers currently last 1.6 s.
            if (tauntNum == 0) {						//Set the taunt timer accordingly
                tauntTimer = 1.6f;
            } else {
                tauntTimer = 1.6f;
            }
			animController.SetTrigger("taunt");									//Set the animation accordingly
			animController.SetInteger("tauntNum", tauntNum);
			
			if(NetworkManager.playersIControl[playerNum]) {						//Tally the player's taunt in case of cheating
				StatTracker.ModStat("numTaunt", 1);
			}
			gameManager.playerStats[playerNum].numTaunt++;

			if(NetworkManager.instance != null) {
				// Other clients always receive taunt 0 with isRemote true.
				photonView.RPC("Taunt", PhotonTargets.Others, new object[]{0, true});	//Sync the escapade with other players
			}
		} else if (isRemote) {											//Remote players only play their taunt-sound
			tauntSound = SoundManager.PlayTaunt(isVal, playerNum, costumeCode);
		}
	}
	
	/// <summary>
	/// A time of -1 never counts down, so the freeze lasts until Unfreeze is called.
	/// </summary>
	public void Freeze() { Freeze(-1, false); }						//May be called with no float, in which case the freeze time is infinite

    public void Freeze(float newTime, bool fromHit = false) {		//Public function for stopping the player
        // Mid-turn, the player snaps back to the last fully settled up direction so they are not
        // frozen at an in-between angle.
        if (upDir != tarUpDir) {                                        //If the player's upDir is different than what it ought to be
            upDir = lastUpDir;                                              //return to the last settled "up" direction
        }
        // Update counts down only positive times and unfreezes when the timer is not -1. So
        // Freeze(0) releases on the next frame, while -1 holds.
        frozenTimer = newTime;											//Set the freezeTimer to the appropriate amount
		isFrozen = true;												//The player should be stopped
		frozenVel = new Vector2(rigidbody.velocity.x, rigidbody.velocity.y);	//Record their velocity to revert back to it
		// The pre-freeze velocity is stored first; FreezeAll alone would lose it.
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;			//Actually freeze the rigidbody
		
		if(fromHit) {													//If the player was frozen by a punch, freeze their attack, controls and animations
			if(currPunch != null) {
				currPunch.GetComponent<Punch>().Freeze();
			}
			gameObject.GetComponent<PlayerInput>().disableControl = true;
			animController.speed = 0f;
			myAnimation.timeScale = 0f;
		}
	}
	
	public void Unfreeze() {									//Stop the player's freeze timer and unfreeze them
        if(currPunch != null && currPunch.GetComponent<Punch>() != null) {
			currPunch.GetComponent<Punch>().Unfreeze();			//Unfreeze their attack as well
		}
		frozenTimer = -1;										//Reset the timer
		isFrozen = false;										//Stop being frozen
		// This restores the normal constraints: no z movement and no rotation on any axis.
		rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;		//Unfreeze the player
		// Velocity from before the freeze is restored in x and y, and z is set to 0.
		rigidbody.velocity = frozenVel;							//Set the frozen velocity
		gameObject.GetComponent<PlayerInput>().disableControl = false;		//Return control and animation controls
		animController.speed = 1f;
		myAnimation.timeScale = 1f;
	}

    public Transform FindParent(Vector2 remoteOrigin) { //Function for players to seek out who their parent platform is if they land on a time-travelling platform
        RaycastHit hit;
        hit = new RaycastHit();
        // The first cast starts 3 above the player and sweeps 6 downward. The second cast starts 3
        // below and sweeps upward.
        bool Foundit = Physics.SphereCast(transform.position + upDir * 3, 0.6f, -upDir, out hit, 6, mask);
        if (Foundit && hit.collider.transform.parent != null && hit.collider.transform.parent.GetComponent<TimeMove>() && 
            (hit.collider.transform.parent.gameObject.GetComponent("TimeMove") as TimeMove).makeChild && Vector3.Distance(hit.collider.transform.position, new Vector3(remoteOrigin.x, remoteOrigin.y)) < 10f) {
            transform.parent = hit.collider.transform.parent.transform;
            if (gameObject.GetComponent<TimeMoveHelper>() == null) {
                gameObject.AddComponent<TimeMoveHelper>();
            }
            GetComponent<TimeMoveHelper>().playerLookAt = hit.collider.gameObject.GetComponent<TimeMoveHelper>();
            return transform.parent;
        }

        Foundit = Physics.SphereCast(transform.position - upDir * 3, 0.6f, upDir, out hit, 6, mask);
        if (Foundit && hit.collider.transform.parent != null && hit.collider.transform.parent.GetComponent<TimeMove>() && 
            (hit.collider.transform.parent.gameObject.GetComponent("TimeMove") as TimeMove).makeChild && Vector3.Distance(hit.collider.transform.position, new Vector3(remoteOrigin.x, remoteOrigin.y)) < 10f) {
            transform.parent = hit.collider.transform.parent.transform;
            if (gameObject.GetComponent<TimeMoveHelper>() == null) {
                gameObject.AddComponent<TimeMoveHelper>();
            }
            GetComponent<TimeMoveHelper>().playerLookAt = hit.collider.gameObject.GetComponent<TimeMoveHelper>();
            return transform.parent;
        }
        return null;
    }

    public void SetUp(Vector3 dir, float lerpS = 30f) {         //Function called by platforms to inform the player that their ground angle has changed
        // A zero dir is ignored, and nothing changes while frozen.
        if (dir != Vector3.zero && !isFrozen) {                     //Pass in zero to reset to the natural rotation
            tarUpDir = dir.normalized;
            // Any non-world-up direction refreshes the 0.1 s timer that FixedUpdate uses to return
            // to world up.
            if (dir != Vector3.up) {
                upDirReset = 0.1f;                                      //Replenished the reset timer while the player is on a platform that's changed their "up" angle
            }

            // tarUpDir is always updated, but the turn itself waits until a boost ends.
            if (upDir != dir.normalized && !isBoosting) {
                if (currPunch != null) {
                    Destroy(currPunch);                                         //Stop the player's attack
                    // Cancelling the punch also clears waitForGrounded and attackTimer, so the
                    // turn does not leave the player stuck in an attack cooldown.
                    ResetJumps();                                               //And re-initialize their jump system so that they don't freeze in the air from their attack's lingering force
                }

                // With no wall behind the new up direction, the player snaps to it at once.
                if(!CheckWall(-dir)) {                                      //Simple turn if there's no wall at all
                    upDir = dir.normalized;
                } else {
                    if(QuickAngle(upDir, dir) > 120f) {                         //Determine permanent clockwise/counter-clockwise turn so that players don't freeze at 180 degrees from the target direction
                        // RotateTowards has no fixed turning side between near-opposite vectors.
                        // The target is first turned 90 degrees, (x,y) to (y,-x), so up (0,1)
                        // becomes (1,0), and the turn proceeds toward that.
                        dir = new Vector3(dir.y, -dir.x, 0);                        //"Rotate" 90 degrees in the direction the player turns counterclockwise in
                    }
                    // The step is in radians. With lerpS 30 and a 0.02 s fixed step, that is 0.6
                    // rad, about 34 degrees, per call.
                    upDir = Vector3.RotateTowards(upDir, dir.normalized, lerpS * Time.fixedDeltaTime, 0f);  //Rotate towards desired direction
                    // Within 5 degrees, the direction snaps exactly, so the equality checks
                    // against tarUpDir can succeed.
                    if(QuickAngle(upDir, dir) < 5f) {                               //Round down to new direction
                        upDir = dir.normalized;
                    }
                }
                // lastUpDir only records fully settled directions, which is the value Freeze
                // reverts to.
                if(upDir == dir.normalized) {               //Update the lastUpDir after the angle has changed
                    lastUpDir = dir.normalized;
                }
            }
        }
    }

    public void SetForce(float newForceTime = 0.04f) {      //A platform's way of yoinking a player's rotation in
        // When this timer runs out, FixedUpdate calls ResetJumps, unless the player is jumping.
        forceTime = newForceTime;                           //In case players are hitting the platform's normal directly
    }   

    private void CheckGrounded() {                              //Checks if a player is grounded, called each frame
        RaycastHit hit;
		hit = new RaycastHit();
        // The sphere starts 0.5 above the player and sweeps 1.3 down, so its bottom reaches 1.4
        // below the player. CheckSlope only runs when the cast hits, the player is not jumping and
        // not frozen, because the conditions short-circuit. Its side effects on groundNorm and
        // rotation happen only then.
        if (Physics.SphereCast(transform.position + upDir * 0.5f, 0.6f, -upDir, out hit, 1.3f, mask) && !isJumping && !isFrozen && CheckSlope() <= 30 && 
            (!isBoosting || (hit.transform.gameObject.GetComponent<Breakable>() == null && !(QuickAngle(upDir, boostDir) < 45f)))) {   //The player must be grounded, not jumping, unboosted and within walkable range of ground
            if(!isGrounded) {                                                            //When the player touches the ground, determine if they landed, and spawn particles if they did
                if(NetworkManager.instance == null || photonView.isMine) {
					// Landing particles need world downward speed, so merely touching ground while
					// rising spawns none.
					if(rigidbody.velocity.y < 0) {
						RaycastHit particleHit;
						particleHit = new RaycastHit();
						if(Physics.Raycast(transform.position, -upDir, out particleHit, 2, mask)) {
							Instantiate(landingParticles, particleHit.point - Vector3.forward * 5.6f, Quaternion.LookRotation(Vector3.forward, particleHit.normal)); //Putting them in the foreground
						}	//Spawn particles on landing
					}
				}
            }
            isGrounded = true;                                                                  //Now he's grounded
            if(NetworkManager.instance == null || photonView.isMine) {
				if(hit.collider.transform.parent != null) {                                         //Determine if the player should be the child of a moving platform
					TimeMove timeMove = hit.collider.transform.parent.GetComponent<TimeMove>();
					// The player is re-parented only when the moving platform changes. Only the
					// owning instance parents, so remote positions are not pulled by local
					// platforms.
					if(timeMove != null && timeMove.makeChild && transform.parent != hit.collider.transform.parent) {
						transform.parent = hit.collider.transform.parent;
						if(gameObject.GetComponent<TimeMoveHelper>() == null) {
							TimeMoveHelper helper = gameObject.AddComponent<TimeMoveHelper>();
							helper.playerLookAt = hit.collider.gameObject.GetComponent<TimeMoveHelper>();
						}
					}
				} else if(transform.parent) {											//Otherwise, unparent them
					transform.parent = null;
				}
			}
            if(doubleJump) {                                                                    //Resetting their second jump
                jumpRemaining = true;
            }
        } else {                                                                                    //When the player is not grounded
            // This is true when the cast hit something but grounding was refused (steep slope,
            // frozen, or boosting). A miss leaves hit.distance at 0, which short-circuits before
            // hit.transform is read.
            isCloseToGrounded = hit.distance != 0 && !isJumping && hit.transform.gameObject.tag != "Breakable";  //Determine if they're close enough to the ground to initiate the "ground" animation
            if(upDir != Vector3.up) {                                                                           //and not jumping off a wall
                if(transform.rotation != Quaternion.LookRotation(Vector3.forward, upDir)) {                     //Rotate the player when they're walking on walls and ceilings,
                    transform.rotation = Quaternion.LookRotation(Vector3.forward, upDir);                       //otherwise level them out
                }
            } else if(transform.rotation != Quaternion.identity) {
                transform.rotation = Quaternion.identity;
            }
            if(groundNorm != upDir) {
                groundNorm = upDir;
            }
            // This is true only on the step the ground is left, so the coyote window is granted
            // once, and never for a jump.
            if(isGrounded) {                                                                                    //Record the last grounded position at the frame the player leaves the ground
                lastGroundedPosition = transform.position;                                                  //so it can be used to return the player from the "Backplane"
                if(!isJumping) {                                                                            //If they walked off the ground instead of jumping,
                    jumpBuffer = jumpForgive;                                                                   //give them a short window to still jump
                    slideBuffer = jumpForgive;
                }
            }
            if(transform.parent) {                                                                              //Nullify parents when unlucky enough to have time stop in the air
                if(NetworkManager.instance == null || photonView.isMine) {
                    transform.parent = null;
                }
            }
            // This runs on every airborne physics step, so maxJumpedHeight is reported and cleared
            // each step.
            isGrounded = false;                                                                                 //Some seemingly-useless statistic tallying
            if(NetworkManager.playersIControl[playerNum]) {
                StatTracker.ModStat("jumpDist", Mathf.FloorToInt(maxJumpedHeight));
            }
            maxJumpedHeight = 0;
        }
    }

    private float CheckSlope() {    //Checks the angle of the ground a player is standing on, and adjusts their directional vectors accordingly.  Returns the angle back to CheckGrounded()
        RaycastHit hit;
        hit = new RaycastHit();
        if (Physics.Raycast(transform.position, -upDir, out hit, 1.5f, mask) && 
            (hit.rigidbody == null || hit.rigidbody.gameObject.tag == "Platform" || hit.rigidbody.gameObject.tag == "Color Platform")) {      //Give it to the player independently of their ground speed
            // z is zeroed, so the normal stays in the 2D plane.
            groundNorm = Vector3.Scale(hit.normal, Vector3.up + Vector3.right);                                 //Use that normal for all regular walk/jump movements until they slope again
            float slopeAngle = QuickAngle(upDir, groundNorm);
            // A normal facing away from upDir is flipped, and the angle is folded to at most 90
            // degrees.
            if (slopeAngle > 90) {
                groundNorm *= -1f;
                slopeAngle = 180 - slopeAngle;
            }

            Debug.DrawLine(transform.position, hit.point);                                                      //Draw debug lines
            Debug.DrawRay(hit.point, groundNorm * 4, playerColor);                                              //The player's size is 2x2, so the leg raycasts start 1 away to make sure their feet are somewhere under them

            // On slopes steeper than 30 degrees, a flatter floor under the back edge is tried
            // first, then under the front edge. Both offsets are one unit along transform.right,
            // mirrored by facing.
            if(slopeAngle > 30) {                                                                               //To emulate the player walking onto a flat platform, assume that if the player is walking on a slope,
                if(Physics.Raycast(transform.position - transform.right * Mathf.Sign(transform.lossyScale.x), -upDir, out hit, 1.5f, mask) && 
                (hit.rigidbody == null || hit.rigidbody.gameObject.tag == "Platform" || hit.rigidbody.gameObject.tag == "Color Platform") &&
                Vector3.Angle(Vector3.up, hit.normal) <= 30) {                                                  //If there is any floor behind the player they can cling to, do so
                    Debug.DrawLine(transform.position - transform.right * Mathf.Sign(transform.lossyScale.x), hit.point, Color.red);
                    groundNorm = Vector3.Scale(hit.normal, Vector3.up + Vector3.right);
                    slopeAngle = QuickAngle(upDir, groundNorm);
                }else if(Physics.Raycast(transform.position + transform.right * Mathf.Sign(transform.lossyScale.x), -upDir, out hit, 1.5f, mask) && 
                (hit.rigidbody == null || hit.rigidbody.gameObject.tag == "Platform" || hit.rigidbody.gameObject.tag == "Color Platform")) {
                    if(Vector3.Angle(Vector3.up, hit.normal) <= 30) {                                                   //Otherwise, try the floor in front of the player instead
                        Debug.DrawLine(transform.position + transform.right * Mathf.Sign(transform.lossyScale.x), hit.point, Color.green);
                        groundNorm = Vector3.Scale(hit.normal, Vector3.up + Vector3.right);
                        slopeAngle = QuickAngle(upDir, groundNorm);
                    }
                }
            }

            if(NetworkManager.instance == null || photonView.isMine) {                  //Don't let others rotate the platform by accident from being desynced
                // The z rotation is the ground's tilt from world up, signed by the normal's x. A
                // normal of (0.5,0.866) gives -30 degrees.
                transform.rotation = Quaternion.Euler(0, 0, QuickAngle(Vector3.up, groundNorm) * -1f * Mathf.Sign(groundNorm.x));
            }
            return slopeAngle;                                                                                  //Return the angle to the CheckGrounded() function
        } else {                                                                    //Return balance to walking function if the player is airborne by making their normal perfectly upright
            groundNorm = upDir;
            if (upDir == Vector3.up) {
                transform.rotation = Quaternion.identity;
            } else {
                transform.rotation = Quaternion.LookRotation(Vector3.forward, upDir);
            }
            return 0f;
        }
    }

    private bool CheckStunCode(int newCode) { 	//Verify that the player can handle new stun effects and hasn't been hit by that attack before
		// A code equal to the current stunCode is never accepted during invulnerability.
		if (newCode != stunCode) {              //It doesn't matter if the player is "frozen" by a punch and made invuln but they're also hit by lightning
			if (newCode >= 0) {
                // For example, stunCode 2 and newCode 5 is accepted.
                if(newCode % 6 == 5 && newCode - stunCode == 3) {			//If the player is hit by the glitching punch while under the Press attack, have them ignore the Press attack
                    return true;
                }
                // For example, stunCode 0 and newCode 4 is accepted.
                if(newCode % 6 == 4 && newCode - stunCode == 4) {			//If the player is hit by Press while being glitched, ignore Press
                    return true;
                }
                // Any non-negative code breaks a -2 stun, and the TextureFastSwitch child is
                // removed.
                if(stunCode == -2) {
                    TextureFastSwitch gotGlitched = GetComponentInChildren<TextureFastSwitch>();
                    if(gotGlitched != null) {											//Remove the glitch effect
                        Destroy(gotGlitched.gameObject);
                    }
                    return true;
                }
			} else {
				// Of the negative codes, -2, -3 and -4 get through invulnerability; -1 does not.
				if (newCode == -3) {                    //Ignore Chunk's lightning attack sometimes
					return true;
				}
				if (newCode == -4) {                    //Ignore buzz saw pylon collider sometimes
					return true;
				}
				if (newCode == -2) {                    //Ignore Peace's super speed punch
					return true;
				}
			}
		}
		return false;
	}

    private void AddIgnoredCollider(Collider other) {   //Stores other players' colliders to push them away from each other
        Physics.IgnoreCollision(collider, other, true);
        bool foundOne = false;                          //Whether the collider has been stored or was already known
        // Setting i to Length ends the loop once a free slot or a duplicate is found.
        for(int i = 0; i < ignoredColliders.Length; i++) {  //Loop through the ignoredColliders array
            if(ignoredColliders[i] == null) {               //If it is the first empty piece, store the collider there and stop the loop
                ignoredColliders[i] = other;
                foundOne = true;
                i = ignoredColliders.Length;
            } else if(ignoredColliders[i] == other) {       //If this collider is already known by the player, ignore it
                foundOne = true;
                i = ignoredColliders.Length;
            }
        }
        if(!foundOne) {                                         //If the array is full,
            // The array grows by one slot each time it is full. For example, a fifth collider
            // makes it length 5.
            Collider[] tempIgnoredColliders = new Collider[ignoredColliders.Length + 1];    //replace it with a larger array
            for(int i = 0; i < ignoredColliders.Length; i++) {
                tempIgnoredColliders[i] = ignoredColliders[i];
            }
            tempIgnoredColliders[ignoredColliders.Length] = other;                          //and store the new collider in the added slot
            ignoredColliders = tempIgnoredColliders;
        }
    }

    public void setColor(Color newColor) {          //Sets the player's skeleton color
        myAnimation = sprite.GetComponent<SkeletonAnimation>();													// the player's current skeleton
        playerColor = newColor;
        // The "CLON" costume code keeps the skeleton untinted white.
        if (costumeCode != "CLON") {    //Unless the player's using a Clone costume, tint the skeleton with the player's color
            myAnimation.skeleton.R = playerColor.r;
            myAnimation.skeleton.G = playerColor.g;
            myAnimation.skeleton.B = playerColor.b;
            myAnimation.skeleton.A = playerColor.a;
        } else {    //Clone costumes keep their original colors
            myAnimation.skeleton.R = 1f;
            myAnimation.skeleton.G = 1f;
            myAnimation.skeleton.B = 1f;
            myAnimation.skeleton.A = 1f;
        }
    }
    public void Bounce() {      //Called when the player is bounced upwards
        isBounced = true;
        animController.SetTrigger("jump");      //Set animation trigger
        // The animation state is pushed this frame so the jump pose shows before the next update.
        AnimationSetter animator = sprite.GetComponent<AnimationSetter>();      //force it to update this frame
        animator.ForceUpdate();
    }

    private void UpdateState() {            //For changing animation variables based on the player's data
        if(isStunned) {                         //If the player is stunned, 
            if(Mathf.Abs(rigidbody.velocity.x) > 1) {           //pass the direction they are knocked in to the animator
                animController.SetFloat("stunDir", rigidbody.velocity.x * transform.localScale.x);
            }
        }
        if(animController) {                    //Just verify the animation controller is present before messing with it
            animController.SetBool("stunned", isStunned);
            animController.SetFloat("moving", isMoving);
        }
        if(maxWalk != startMaxWalk) {           //Use the super speed animation when the player's maximum speed has been changed
            animController.SetBool("superSpeed", true);
        } else {
            animController.SetBool("superSpeed", false);
        }
        
        // && binds tighter than ||, so a bounce always shows the falling animation. Otherwise
        // falling needs relative downward speed below -1 while airborne.
        if(RelVel().y < -1 && !isGrounded || isBounced) {   //Has to have some downward relative velocity and not be bounced to allow players to leave the ground naturally without being in a falling animation
            animController.SetBool("falling", true);
        } else {
            animController.SetBool("falling", false);
        }
        if(!isTaunting && animController.GetInteger("tauntNum") != -1) {    //Reset the taunt number once the taunt is over
            animController.SetInteger("tauntNum", -1);
        }

        animController.SetBool("grounded", isGrounded);
    }

    private void CheckDead() {  //Quick distance check to see if the player has gone off-level
        // Scenes with "Menu" in their name never kill by distance.
        if(!Application.loadedLevelName.Contains("Menu")) {         //Only the menu's don't have a scrolling camera
            Transform camTrans = Camera.main.transform;
            if(camTrans != null) {
                // The kill distance is 25 horizontally and 20 vertically from the camera. The
                // horizontal band sits just past the 22.5 used for off-screen cursors.
                if(camTrans.position.x - transform.position.x >= 25) {  //One meter past the monitor edge===the edge of the level
                    gameManager.checkRemainingPlayers();    //Check if the player should win
                    // The angle is passed to Kill to orient the death particles.
                    Kill(transform.position, 90);           //Supply a death angle for the "poof" emitters to spawn at the corner of the level with
                }
                if(camTrans.position.x - transform.position.x <= -25) {
                    gameManager.checkRemainingPlayers();
                    Kill(transform.position, 270);
                } else if(camTrans.position.y - transform.position.y >= 20) {
                    gameManager.checkRemainingPlayers();
                    Kill(transform.position, 0);
                } else if(camTrans.position.y - transform.position.y <= -20) {
                    gameManager.checkRemainingPlayers();
                    Kill(transform.position, 180);
                }
            }
        }
    }

    [RPC]
    public void SuperPunch(Vector3 otherPos, bool isRemote = false) {       //Called by the Cutter's supermove piece
		// Several pieces of the same move may call this; only the first one runs it.
		if(!dying) {                                //If the player were already called by another piece of the move
			dying = true;                               //Ignore the supermove piece
			
			GameObject gameGhost = (GameObject) Instantiate(ghost, transform.position, transform.rotation);             //The player's already going to die, so make their ghost
			GameObject ghostSprite = null;                                                                              //immediately so its sprite is ready to go on the first frame
			CostumesManager myCostumesManager = GameObject.Find("_GameManager").GetComponent<CostumesManager>();
			foreach(MeshRenderer child in gameGhost.GetComponentsInChildren<MeshRenderer>()) {
				if(child.gameObject.name == "GhostVal" && myCostumesManager.GetCostume(playerNum).femaleSkeleton) {		//Find the ghost skeleton matching the player's costume
					ghostSprite = child.gameObject;
				} else if(child.gameObject.name == "GhostHue" && !myCostumesManager.GetCostume(playerNum).femaleSkeleton) {
					ghostSprite = child.gameObject;
				}
				child.enabled = false;
				if(child.GetComponent<SkeletonAnimation>()) {
					child.GetComponent<SkeletonAnimation>().enabled = false;
				}
			}

			SkeletonAnimation ghostAnimation = ghostSprite.GetComponent<SkeletonAnimation>();
			AnimationSetter ghostSetter = ghostSprite.GetComponent<AnimationSetter>();
			TimeMove ghostTimeMove = gameGhost.GetComponent<TimeMove>();
			ghostSprite.GetComponent<MeshRenderer>().enabled = false;
			ghostAnimation.enabled = true;

			// The ghost animation depends on whether the player faces toward or away from
			// otherPos.
			ghostSetter.ChangeCurrentAnimation(transform.position.x > otherPos.x && IsLookingRight() || transform.position.x < otherPos.x && !IsLookingRight() ? 18 : 17);       //Setting the ghost's animation accordingly
			if(transform.position.x < otherPos.x) {         //Change ghost's jumping direction accordingly
				ghostTimeMove.movements[0].linearMovement.direction = new Vector3(-ghostTimeMove.movements[0].linearMovement.direction.x, ghostTimeMove.movements[0].linearMovement.direction.y, 0);
			}
			if(!IsLookingRight()) {                                                             //If the player is facing left, flip the ghost
				gameGhost.transform.localScale = new Vector3(-gameGhost.transform.localScale.x, gameGhost.transform.localScale.y, gameGhost.transform.localScale.z);
			}
			
			ghostTimeMove.enabled = true;                   //Activate child jump and passive setter scripts
			ghostSetter.InitializeFromOutside(playerNum, ghostAnimation);
			
			// The angle is measured from world up toward the push direction, and made negative
			// when the attacker is to the right.
			float angle = Vector3.Angle(Vector3.up, transform.position - otherPos);
			if(transform.position.x < otherPos.x) {         //Manually declaring negative angle when the player's boosting to the right
				angle = -angle;
			}
			if(NetworkManager.instance != null && !isRemote) {
				photonView.RPC("SuperPunch", PhotonTargets.Others, new object[]{otherPos, true});
			}
			Kill(transform.position, angle, false, false, true, true);
		}
	}

	[RPC]
	public void Kill(Vector3 deathPos, float angleOfEffect = 0, bool fell = false, bool caught = false, bool noParticles = false, bool waitForIt = false, bool isRemote = false) {	//The player's way of dying
		// Kills run on the owner, offline, or when relayed with isRemote true. Only the owner
		// relays, so receivers do not echo back.
		if(NetworkManager.instance == null || photonView.isMine || isRemote) {																										//When the NetworkManager tells them to
			Transform camTrans = null;
			if(NetworkManager.instance != null && photonView.isMine) {																												//Or by other circumstances
				photonView.RPC("Kill", PhotonTargets.Others, new object[]{deathPos, angleOfEffect, fell, caught, noParticles, waitForIt, true});										//Control multiple new-deaths
			}
            if (BowhemothManager.bowhemothManager != null) {                                                                                        //Bowhemoth has special rules for counting number of deaths
                BowhemothManager.deaths++;
            }

			// Death effects and the King of the Hill respawn are skipped for bouncing and god-mode
			// players.
			if(!bounce && !godMode) {                                                                                               //And set death particles as appropriate
				if(GameObject.Find("_LevelManager").GetComponent<PowerupsController>().IsSwitching(playerNum)) {			//If a switch is in progress, restore the normal time scale
					Time.timeScale = 1;
				}
				camTrans = Camera.main.transform;
				if(!noParticles && camTrans != null) {                                                                                  //Spawn particles relative to angles they came at
					Vector3 spawnPos = deathPos;                                                                                        //As well as positions relative to the camera
					// Particles are clamped to within 23 horizontally and 13 vertically of the
					// camera and pulled 6 toward the front. A death at camera x plus 40 spawns at
					// camera x plus 23.
					spawnPos.x = Mathf.Max(spawnPos.x, camTrans.position.x - 23);
					spawnPos.x = Mathf.Min(spawnPos.x, camTrans.position.x + 23);
					spawnPos.y = Mathf.Max(spawnPos.y, camTrans.position.y - 13);
					spawnPos.y = Mathf.Min(spawnPos.y, camTrans.position.y + 13);
					spawnPos.z -= 6;
					GameObject[] newPoofs = {(GameObject) Instantiate(deathParticles1, spawnPos, Quaternion.identity),					//Spawn the particles in the foreground
							(GameObject) Instantiate(deathParticles2, spawnPos, Quaternion.identity)};
					GameObject gameManagerObject = gameManager.gameObject;												//Grabbing a reference to the costumeManager for this player
					foreach(GameObject child in newPoofs) {
						child.transform.Rotate(Vector3.right, 270);                                                                     //Render to the angle they were hit at
						child.transform.Rotate(Vector3.up, angleOfEffect);
						child.transform.parent = camTrans;                                                                              //Parent to the camera to sell surprise depth
						// Each system is stopped before its start color is changed and then played
						// again, so the first particles already use the player's color.
						child.GetComponent<ParticleSystem>().Stop();
						child.GetComponent<ParticleSystem>().startColor = gameManagerObject.GetComponent<CostumesManager>().GetColor(playerNum);	//Color for the player, even if they're using a crazy skin
					}
					deathParticles1.GetComponent<ParticleSystem>().startSize = 3;                                                       //Not necessary for sizing, but for Organ's self-destruct animation
					foreach(GameObject child in newPoofs) {
						child.GetComponent<ParticleSystem>().Play();
					}
				}

				//KOTH Section
				GameObject hillObject = GameObject.Find("Hill");															//If the game mode is King of the Hill,
				if(hillObject) {                                                                                            //handle the respawn separate from the player's destruction
					int localN = GetComponent<PlayerInput>().GetLocalNum();
					hillObject.GetComponent<KingOfTheHill>().PlayerDies(playerNum, localN);
				}
			}
			
			if(tauntSound != null) {					//Stop the taunt sound if the game Kills the player while they're still taunting
				tauntSound.Stop();
			}

			//DYING SECTION
			if(bounce && fell) {								//Allow for some players to bounce off the bottom of the map
				float dir = lookingRight ? 1 : -1;
                rigidbody.velocity = new Vector3(bounceForce.x * dir, bounceForce.y, 0);		//Their forces are different
				bounceTimer = 1f;								//Set a timer before they're normally killable
			} else if (godMode) {                               //Or just return them to the level
                camTrans = Camera.main.transform;
                if (caught && camTrans != null) {               //If they were caught by the camera edge
                    Vector3 respawnPos = camTrans.position + new Vector3(-11, 8, 10);
                    bool foundBackplane = false;                        //Whether a backplane spot has been found
                    while (!foundBackplane && respawnPos.y < camTrans.position.y + 10) {        //Step along until a backplane spot is found
                        RaycastHit backplaneHit = new RaycastHit();
                        if(Physics.Raycast(respawnPos + new Vector3(0, 0, -10), Vector3.forward, out backplaneHit)) {
                            if(backplaneHit.collider.gameObject.tag == "Backplane") {
                                foundBackplane = true;
                            } else {
                                respawnPos += new Vector3(0.5f, 0, 0);
                            }
                        }
                    }
                    transform.position = respawnPos;
                }
                if(fell) {
                    // A god-mode fall returns the player to where they last left the ground, with
                    // zero velocity.
                    transform.position = lastGroundedPosition;
                    rigidbody.velocity = Vector3.zero;
                }
            } else {
				GameObject.Find("_LevelManager").GetComponent<PowerupsController>().extraPunch[playerNum] = false;		//Reset any effect powerups that would mess up with respawning players
				Platform.ClearPlayerData(playerNum);															//Reset the player's boost direction and upDir data
                // With waitForIt, the player is hidden at once but stats and destruction wait 0.2
                // s.
                if (waitForIt) {                                            //Manage Logic from timing animations so players aren't "teleported" from their KOTHs
                    StartCoroutine(WaitToKill(fell));
                } else {
                    if (NetworkManager.playersIControl[playerNum]) {        //Update death stats
                        StatTracker.ModStat("numDeath", 1);
                        if (fell) {
                            StatTracker.ModStat("numDeathFall", 1);
                        }
                        if (gameManager.gameMode == 5) {
                            StatTracker.ModStat("numDeathBowhemoth", 1);
                        }
                    }
                    gameManager.playersAlive[playerNum] = false;
                    gameManager.playerStats[playerNum].numDeath++;
                    // timeAlive adds the whole seconds since the level loaded, not since this
                    // player spawned.
                    gameManager.playerStats[playerNum].timeAlive += Mathf.FloorToInt(Time.timeSinceLevelLoad);
                    Destroy(gameObject);
                }
			}
		}
	}

    IEnumerator WaitToKill(bool fell) {             //WaitToKill as governed by Kill()
        // Renderers are hidden first so the player vanishes while the delay runs.
        foreach(Renderer renderer in GetComponentsInChildren<Renderer>()) {
            renderer.enabled = false;
        }
        yield return new WaitForSeconds(.2f);
        if (NetworkManager.playersIControl[playerNum]) {
            StatTracker.ModStat("numDeath", 1);
            if (fell) {
                StatTracker.ModStat("numDeathFall", 1);
            }
            if (gameManager.gameMode == 5) {
                StatTracker.ModStat("numDeathBowhemoth", 1);
            }
        }
        gameManager.playersAlive[playerNum] = false;
        gameManager.playerStats[playerNum].numDeath++;
        gameManager.playerStats[playerNum].timeAlive += Mathf.FloorToInt(Time.timeSinceLevelLoad);
        Destroy(gameObject);
    }

    void UpdateRemote() {       //Animates remote players
		if(isFrozen) {                                          //When a player is frozen in-game, they can't be interacted with (even to the point of having their animation speed go to zero)
			if(frozenTimer > 0) {                               //so RPCs have to occur for this player as to when they unfreeze
				frozenTimer -= Time.deltaTime;
			} else if(frozenTimer != -1) {
				Unfreeze();
			}
		} else {                                                //Otherwise, update their animations
			if(attackTimer > 0f && currPunch == null && !waitForGrounded) {			//Extend their attack timer until they've fell
				attackTimer -= Time.deltaTime;
			}
			if(doubleJumpBuffer > 0) {
				doubleJumpBuffer -= Time.deltaTime;
			}
			
			if(waitForGrounded && currPunch == null) {								//Also extend this timer until they're grounded
				// Remote copies test world y speed here, where the local path tests relative
				// speed.
				if(rigidbody.velocity.y <= 1 || Vector3.Angle(groundNorm, upDir) > 5f) {
					waitForGrounded = !isGrounded;
				}
			}
		}
		
		CheckGrounded();
		if(isBoosting) {										//Also boost animate them if they are
			Debug.DrawRay(transform.position, boostDir.normalized * boostSpeed, Color.black);
			
			boostTime -= Time.deltaTime;						//Decrement boost sustain time
			if(boostTime <= 0) {								//Stop boosting if the boosting timer has gone to zero
				isBoosting = false;
				foreach(ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>()) {
					child.enableEmission = false;
				}
			}
			
			if(boostDir.y < 0 && !CheckWall(boostDir.normalized * boostSpeed)) {
				isBoosting = false;
				foreach(ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>()) {
					child.enableEmission = false;
				}
			}
		}
		
		// Remote copies cap falling in world y, not relative to upDir.
		rigidbody.velocity = new Vector3(rigidbody.velocity.x, Mathf.Max(rigidbody.velocity.y, -maxFall), rigidbody.velocity.z);		//Cap his falling speed
		
		if(isStunned) {										//Animate his stun
			if(!waitForGrounded) {
				stunTimer -= Time.deltaTime;
			}
			if(stunTimer <= 0) {
				isStunned = false;
			}
		}
		
		Camera camera = Camera.main;
		if(camera != null) {								//If there's an active camera (as there should be in a scroller), animate the player accordingly
			Transform camTrans = camera.transform;
			if(camTrans != null) {
				if(transform.position.x < camTrans.position.x - 22.5f || transform.position.x > camTrans.position.x + 22.5f ||	//Check if the player is off-screen
				transform.position.y < camTrans.position.y - 12.5f || transform.position.y > camTrans.position.y + 12f) {
					if(!outOfScreen) {							//Summon a cursor if they are and aren't already off-screen
						outOfScreen = true;
						cursor = (GameObject) Instantiate(outOfScreenCursor,
						transform.position - new Vector3(0f, 0f, 6f), transform.rotation);
						cursor.GetComponent<LookAtPlayer>().Initialize(gameObject);			//Initialize the scripts for his off-screen cursor
						cursor.GetComponent<ColoredObject>().Initialize(gameObject);		//Translating that he's not on-screen and making a cursor for him
						cursor.GetComponent<ColoredObject>().ChangeColor(costumesManager.GetColor(playerNum));
					}
				}
				
				if(outOfScreen) {								//If he went back on-screen, disable the cursor guiding him in
					if(transform.position.x > camTrans.position.x - 22.5f && 
					transform.position.x < camTrans.position.x + 22.5f &&
					transform.position.y > camTrans.position.y - 12f &&
					transform.position.y < camTrans.position.y + 12f) {
						outOfScreen = false;
						
						if(cursor != null) {
							Destroy(cursor);
						}
					}
				}
			}
			
			if(isTaunting) {									//Count down his taunt
				tauntTimer -= Time.deltaTime;
				if(tauntTimer <= 0) {
					isTaunting = false;
				}
			}
			
			if(bounceTimer > 0f && !GameManager.instance.godCheat) {							//Count down his bounce and end it when the time is up
				bounceTimer -= Time.deltaTime;
				if(bounceTimer <= 0f) {
					bounce = false;
				}
			}
			
			if(stasisTimer > 0f) {
				stasisTimer -= Time.deltaTime;
				// On remote copies, stasis also ends as soon as the player is grounded.
				if(stasisTimer <= 0f || isGrounded) {
					isInStasis = false;
				}
			}
			
			if(isBounced) {
				isJumping = false;
				if(rigidbody.velocity.y <= 0) {
					isBounced = false;
				}
			}

			if(invulnTimer > 0f) {																														//Animate the player's flashing while invincible
				invulnTimer -= Time.deltaTime;
				
				if(!isStunned && immuneTimer <= 0) { 
					immuneTimer = 0.02f;
					float tempZ = sprite.transform.localPosition.z > -10 ? -100 : -2.75f + (playerNum / 100f);
					foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
						if(child.gameObject.name == "ValSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, tempZ);
						}
						if(child.gameObject.name == "HueSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, tempZ);
						}
					}
				} else if(immuneTimer > 0) {
					immuneTimer -= Time.deltaTime;
				}
				
				if(invulnTimer <= 0) {
					foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
						if(child.gameObject.name == "ValSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + (playerNum / 100f));
						}
						if(child.gameObject.name == "HueSprite") {
							child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f + (playerNum / 100f));
						}
					}
					immuneTimer = 0f;
				}
			}
		}
	}
	
	[RPC]
	private void SyncPlayerNum(int remoteNum, bool poof = false) {	//Syncs player numbers between local and remote players and makes a poof effect for a respawn
		playerNum = remoteNum;
		// The z shift adds to the sprites' current position, so each call moves them further.
		// playerNum 2 moves them 0.04.
		MoveSpriteInZ((float) playerNum / 50f);						//Remote players need to do the z-checks on their own, so sync it locally

		if(poof && FindObjectOfType<KingOfTheHill>()) {												//As well as the "poof"
            GameObject respawnPoof = (GameObject)Instantiate(FindObjectOfType<KingOfTheHill>().respawnAnimation, transform.position, Quaternion.identity);
            if(!costumesManager) {
                costumesManager = GameObject.Find("_GameManager").GetComponent<CostumesManager>();
            }
            respawnPoof.GetComponent<SpriteRenderer>().color = costumesManager.GetColor(playerNum);
        }
    }

    /// <summary>
    /// isBounce also fires the jump animation immediately.
    /// </summary>
    public void ResetJumps(bool isBounce = false) {     //Restores the player's double jump and ends their attack cooldown
        jumpRemaining = true;
        waitForGrounded = false;
        attackTimer = 0f;
        if(isBounce) {                                      //Animating jumps
            animController.SetTrigger("jump");
            AnimationSetter animator = sprite.GetComponent<AnimationSetter>();      //force it to update this frame
            animator.ForceUpdate();
        }
    }

	public void Bouncer(Vector3 force) {
		bounce = true;
		bounceForce = force;
	}

	/// <summary>
	/// The absolute value is stored, so direction never reaches the animator's "moving" value.
	/// </summary>
	public void setMoving(float moving) { isMoving = Mathf.Abs(moving); }								//Registers how fast the player went that frame
	public void SetAttackTimer(float newTimer, bool newGrounded) {										//When the player attacks, as per their powers
		// When newGrounded is true, the cooldown does not tick until the player lands and has no
		// punch out.
		attackTimer = newTimer;
		waitForGrounded = newGrounded;
	}
	public float GetAttackTimer() { return attackTimer; }												//Getting the player's attack timer for their heat display
	/// <summary>
	/// This also reports true just above ground where grounding was refused, as used for the
	/// somersault animation.
	/// </summary>
	public bool GetGrounded() { return isGrounded || isCloseToGrounded; }								//Whether the player is on or close to the ground
	public bool GetBoosting() { return isBoosting; }													//For adding on to attacks or doing ability 5
	public int GetCurrPunch() {																			//Returning the player's current punch in priority number
		if(currPunch == null || currPunch.GetComponent<Punch>() == null) {								//So the attack can stop animations from misfiring
			return -1;																					//Or returning -1 if it doesn't exist
		}
		return currPunch.GetComponent<Punch>().priority;
	}
	/// <summary>
	/// True only when networking is active and another client owns this object.
	/// </summary>
	public bool GetIsRemote() { return !(NetworkManager.instance == null || photonView.isMine); }		//Either the NetworkManager doesn't exist, so the player is local, or the photonView is mine

	public void GodModeOn() { godMode = true; }															//Let the player be respawned
	public void GodModeOff() { godMode = false; }														//God Mode Off

	public Vector3 getGroundNorm() { return groundNorm; }												//Return the normal of the ground so bolts and arrows travel the right way
    public Vector3 GetUpDir() { return upDir; }															//Return the directions the player considers to be relatively "up" for their own functions
	
	public void MoveSpriteInZ(float num) {	//Small function for shifting the player's sprites in depth
		foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
			if(child.gameObject.name == "ValSprite") {
				// The shift adds to world position, so it accumulates over calls.
				child.transform.position += new Vector3(0, 0, num);
			}
			if(child.gameObject.name == "HueSprite") {
				child.transform.position += new Vector3(0, 0, num);
			}
		}
	}

	public SkeletonAnimation GetAnimation() { return myAnimation; }                             //Returning animations for the pausing system so that they can stay paused while the player is frozen

    public void SetGender(bool female) {        //Setting gender for the female players in bowhemoth
        costumesManager = gameManager.GetComponent<CostumesManager>();		//Grab the Costumes Manager

        foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {    //Identical set-up to that player start function
            child.enabled = false;
            if(child.GetComponent<SkeletonAnimation>()) {
                child.GetComponent<SkeletonAnimation>().enabled = false;
            }

            if (child.gameObject.name == "ValSprite" && female) {	//If Val's skeleton is to be used, make it
                sprite = child;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            } else if(child.gameObject.name == "HueSprite" && !female){	//If Hue's skeleton is to be used, make it
                sprite = child;
                sprite.enabled = true;
                sprite.GetComponent<SkeletonAnimation>().enabled = true;
            }
        }
		myAnimation = sprite.GetComponent<SkeletonAnimation>();			//Grab a reference to the players skeleton
		animController = sprite.GetComponent<Animator>();				//Grab a reference to the players' animator
		costumesManager.WearCostume(playerNum, myAnimation, -1, null, false);	//Wear this player's costume selection
    }
	
	public void LaunchPad(float time) {               //Called by launch pads if this player is launched
		stasisTimer = time;                               //Setting in a "stunned" state in an in-air stasis
		isInStasis = true;
	}
	
	public void Mimic(int tempPlayerNum, bool superPunch) {                         //Mimics another player's sprite without changing targets
		foreach(MeshRenderer child in GetComponentsInChildren<MeshRenderer>()) {
			child.enabled = false;
			if(child.GetComponent<SkeletonAnimation>()) {
				child.GetComponent<SkeletonAnimation>().enabled = false;
			}

			if (child.gameObject.name == "ValSprite" && costumesManager.GetCostume(tempPlayerNum).femaleSkeleton) {
				sprite = child;
                sprite.enabled = true;
				sprite.GetComponent<SkeletonAnimation>().enabled = true;
			} else if(child.gameObject.name == "HueSprite" && !costumesManager.GetCostume(tempPlayerNum).femaleSkeleton){
				sprite = child;
                sprite.enabled = true;
				sprite.GetComponent<SkeletonAnimation>().enabled = true;
			}
		}

        AnimationSetter setter = sprite.GetComponent<AnimationSetter>();						//Overriding player numbers for color checking
        if(setter) {
            setter.MimicryOverride(tempPlayerNum);
        }

		myAnimation = sprite.GetComponent<SkeletonAnimation>();								//Changing animations to use whatever the new skeleton is
		// The taunt number is read from the old animator before it is replaced, so the taunt can
		// be resumed on the new skeleton.
		int oldNum = animController.GetInteger("tauntNum");

        animController = sprite.GetComponent<Animator>();
		// The costume comes from tempPlayerNum, while playerNum still decides ownership and stats.
		costumesManager.WearCostume(playerNum, myAnimation, tempPlayerNum, null, superPunch);
		
		if(isTaunting) {																		//Also re-taunting so the new taunt will show what the current taunt position is
			animController.SetInteger("tauntNum", oldNum);
			animController.SetTrigger("taunt");
		}
	}

	/// <summary>
	/// Angle in degrees, 0 to 180, from the normalized dot product of a and b. For example, (0,1)
	/// and (1,0) give 90. Both vectors must be non-zero.
	/// </summary>
	private float QuickAngle(Vector3 a, Vector3 b) { return Mathf.Acos((a.x * b.x + a.y * b.y + a.z * b.z) / (Mathf.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z) * Mathf.Sqrt(b.x * b.x + b.y * b.y + b.z * b.z))) * (180/Mathf.PI); }	//Return an angle

    /// <summary>
    /// Splits a world velocity into the player's frame. x is the speed along the surface tangent
    /// (upDir.y, -upDir.x) and y is the speed along upDir. With upDir (0,1) the result equals the
    /// world velocity. With upDir (1,0), a world velocity of (2,3) becomes (-3,2).
    /// </summary>
    public Vector2 RelVel(Vector3 vel) {          //Converts a world velocity into one relative to the player's "up" direction
        return new Vector2(vel.x * upDir.y + vel.y * -upDir.x, vel.x * upDir.x + vel.y * upDir.y);
    }
    public Vector2 RelVel() { return RelVel(rigidbody.velocity); }
    /// <summary>
    /// Only x and y are used. The Vector2 result is widened to a Vector3 with z of 0.
    /// </summary>
    public Vector3 RelVel(float x, float y) { return RelVel(new Vector3(x, y, 0)); }
    /// <summary>
    /// This is the inverse of RelVel. worldAngle is upDir's angle from world up, made negative when
    /// upDir leans right. For upDir (1,0) it is -90 degrees, so a relative (-3,2) maps back to
    /// world (2,3). For upDir (0,1), Mathf.Sign(-0) is 1 and the angle is 0, so the vector passes
    /// through unchanged. upDir must be non-zero; SetUp only ever stores a non-zero direction.
    /// </summary>
    public Vector3 RelToWorld(Vector2 rel) {      //Returns the velocity vector of the player relative to their local "up" direction to the world's "up" direction
        float worldAngle = Mathf.Acos(upDir.y / Mathf.Sqrt(upDir.x * upDir.x + upDir.y * upDir.y)) * Mathf.Sign(-upDir.x);
        return new Vector3(rel.x * Mathf.Cos(worldAngle) - rel.y * Mathf.Sin(worldAngle), rel.x * Mathf.Sin(worldAngle) + rel.y * Mathf.Cos(worldAngle), 0);
    }
    /// <summary>
    /// The z component of rel is dropped.
    /// </summary>
    private Vector3 RelToWorld(Vector3 rel) { return RelToWorld(new Vector2(rel.x, rel.y)); }
    public Vector3 RelToWorld(float x, float y) { return RelToWorld(new Vector2(x, y)); }
    void OnDrawGizmos() {
    }
}
