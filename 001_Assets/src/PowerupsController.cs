/*
 * Runs the level's powerup boxes and the timed effects they grant. Start hides surplus boxes and
 * picks the active powerup package, and GetAPowerup starts the PowerupEffect coroutine. That
 * coroutine chooses a type, sends it to other clients when this is the master, shows an icon over
 * the player, applies the effect and schedules PowerupStop to undo it after that effect's
 * duration. Update runs the gradual time-scale, music-pitch and camera-flip transitions whose
 * flags those coroutines set. While stopTimeScaling is true, which NoMoreTimeScale sets and
 * BackToTimeScale clears, most time-scale changes are skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerupsController : MonoBehaviour {
	/// <summary>
	/// Number of boxes left visible after Start; any extra boxes found in the scene are hidden at
	/// random.
	/// </summary>
	public int howManyPowerups;
	public bool specificPowerup;
	public PowerupTypes whichSpecificPowerup;
	public bool randomPowerups;
	public bool respawnPowerup;
	public float respawnSeconds;
	public bool dontRemovePowerups;
	public GameObject lightningObject;
	public GameObject electrifiedHueObject;
	public GameObject electrifiedValObject;
	public GameObject shockParticlesObject;
	public GameObject imgObject;
	public GameObject whiteScreenObject;
	public GameObject timeSlowParticleObject;
	public GameObject switchParticleObject;
	public GameObject grayScaleParticleObject;
	public GameObject mimicryParticleObject;
	public GameObject cameraInverseParticleObject;
	public GameObject timeFastParticleObject;
	public Texture[] powerupTextures;

	/// <summary>
	/// Indexed by player number (playerNum), not by position in the players array, so it needs an
	/// entry for every player number used.
	/// </summary>
	public bool[] extraPunch;
	public bool[] backwardsPunch;

	public float     runningHorizontalOffset;
	public float     runningVerticalOffset;
	public bool bombKills;
	public Vector3   bounceForce;

	public float minJavelinPower;
	public float maxJavelinPower;
	public float javelinTimeForMax;

	/// <summary>
	/// Pause between showing the icon and applying the effect; it is used only when no newDelay is
	/// passed.
	/// </summary>
	public float powerupSeconds = 1;
	public float speedBoostSeconds = 2;
	public float superPunchSeconds = 8;
	public float lightningSeconds = 6;
	public float timeFreezeSeconds = 3;
	public float placeSwapSeconds = 0.1f;
	public float shovelPunchSeconds = 8;
	public float icemanSeconds = 8;
	public float icemanSlippery = 5;
	public float grayscaleSeconds = 8;
	public float bombFuseSeconds = 3;
	public float bombRadius = 4;
	public float mimicrySeconds = 8;
	public float shakeControllsSeconds = 5;
	public float cameraInverseSeconds = 8;
	public float timeFastSeconds = 1.5f;

	public PowerupPackage[] powerupPackages;
	/// <summary>
	/// Set in Start to the package whose type matches the game manager's choice; it stays null if
	/// none matches.
	/// </summary>
	private PowerupPackage currentPackage;
	private GameManager gameManager;
	/// <summary>
	/// Random selection rerolls until it differs from this, so the same type is not handed out
	/// twice in a row.
	/// </summary>
	private PowerupTypes lastPowerup = PowerupTypes.nothing;
	private GameObject[] powerups;
	private AudioSource music;

	/// <summary>
	/// Player numbers of the two players being swapped, or -1 when no swap is running; IsSwitching
	/// reads these.
	/// </summary>
	private int usingSwitch1 = -1;
	private int usingSwitch2 = -1;

	/// <summary>
	/// Flags for Update: the first starts the slow-down ramp and the second starts the ramp back to
	/// normal speed.
	/// </summary>
	private bool activateVignette;
	private bool disactivateVignette;

	private bool activateOppositeVignette;
	private bool disactivateOppositeVignette;

	/// <summary>
	/// Flags for Update's camera flip; inversed stays true from the start of the flip until
	/// PowerupStop begins undoing it.
	/// </summary>
	private bool activateInverse;
	private bool disactivateInverse;
	private bool inversed;

	/// <summary>
	/// While true, time-scale ramps and most direct time-scale writes are skipped, so one effect
	/// cannot undo another's time change.
	/// </summary>
	private bool stopTimeScaling;

	/// <summary>
	/// t is the progress (0 to 1) of the time-scale ramp and inverseT the progress of the camera
	/// flip.
	/// </summary>
	private float t;
	private float inverseT;
	
	// Use this for initialization
	void Start () {
		gameManager = GameManager.instance;
		MusicManager.SetPitch (1);
		stopTimeScaling = false;

		// Only boxes already tagged "Powerup" when Start runs are tracked.
		powerups = GameObject.FindGameObjectsWithTag ("Powerup");
		
		// Each call hides one random visible box. For example, 6 boxes and howManyPowerups 4 give
		// two calls.
		if (powerups.Length > howManyPowerups) {
			for (int i = 0; i < (powerups.Length - howManyPowerups); i ++) {
				HideOnePowerup();
			}
		}

		// If several packages share the chosen type, the last one in the array is used.
		foreach (PowerupPackage p in powerupPackages) {
			if (p.type == gameManager.powerupPackage) {
				currentPackage = p;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// During a level transition the music pitch is forced back to 1, even in the middle of a
		// slow-down.
		if (LevelTransition.instance && MusicManager.GetPitch () != 1) {
			MusicManager.SetPitch (1);
		}

		// Ramps run on scaled deltaTime, so the slow-down takes longer than one real second as
		// time slows. At t 0.5 the time scale is 0.665 and the pitch 0.75.
		if (activateVignette) {
			if (!stopTimeScaling) {
				t += Time.deltaTime;
				Time.timeScale = Mathf.Lerp (1, 0.33f, t);
				MusicManager.SetPitch (Mathf.Lerp (1, 0.5f, t));
				if (t > 1) {
					t = 0;
					activateVignette = false;
				}
			}
		} else if (disactivateVignette) {
			if (!stopTimeScaling) {
				t += Time.deltaTime;
				Time.timeScale = Mathf.Lerp (0.33f, 1, t);
				MusicManager.SetPitch (Mathf.Lerp (0.5f, 1, t));
				if (t > 1) {
					t=0;
					disactivateVignette = false;
				}
			}
		}

		// Sweeps orthographicSize from 13 to -13; the negative size mirrors the view. Time is at
		// 0.01 when this starts, so deltaTime*200 advances inverseT by about twice the real frame
		// time, giving roughly half a real second.
		if (activateInverse) {
			// A level transition cancels the flip and snaps the camera back to its normal size.
			if (LevelTransition.instance) {
				activateInverse = false;
				Camera.main.orthographicSize = 13;
			} else {
				inverseT += Time.deltaTime * 2 / 0.01f;
				Camera.main.orthographicSize = Mathf.Lerp (13, -13, inverseT);
				if (inverseT > 1) {
					inverseT=0;
					activateInverse = false;
					// Restores normal speed after the 0.01 scale set before the flip, unless time
					// scaling is locked.
					if (!stopTimeScaling) {
						Time.timeScale = 1;
					}
				}
			}
		} else if (disactivateInverse) {
			if (LevelTransition.instance) {
				disactivateInverse = false;
				Camera.main.orthographicSize = 13;
			} else {
				inverseT += Time.deltaTime * 2 / 0.01f;
				Camera.main.orthographicSize = Mathf.Lerp (-13, 13, inverseT);
				if (inverseT > 1) {
					inverseT=0;
					disactivateInverse = false;
					if (!stopTimeScaling) {
						Time.timeScale = 1;
					}
				}
			}
		}

	}

	/// <summary>
	/// Only acts offline or on the master client. If the random box is already hidden, it retries
	/// recursively while more than one "Powerup" object is found.
	/// </summary>
	void HideOnePowerup () {
		if (!NetworkManager.instance || PhotonNetwork.isMasterClient) {
			int random = Random.Range (0, powerups.Length);
			if (powerups [random].collider.enabled) {
				powerups [random].GetComponent<PowerupBox> ().Hide ();
			} else {
				if (GameObject.FindGameObjectsWithTag ("Powerup").Length > 1) {
					HideOnePowerup();
				}
			}
		}
	}

	/// <summary>
	/// Picks random indices until it finds a box whose collider is disabled, that is, a hidden one,
	/// and returns it; the loop returns only once such a box is drawn.
	/// </summary>
	public PowerupBox GetAFreePowerup () {
		while (true) {
			int random = Random.Range (0, powerups.Length);
			if (!powerups [random].collider.enabled) {
				return powerups [random].GetComponent<PowerupBox> ();
			}
		}
	}

	/// <summary>
	/// Returns at once; the selection and effect run as a coroutine. setRandom is the index used to
	/// choose a swap partner, and -1 means pick one at random.
	/// </summary>
	public void GetAPowerup(int playerNum, PowerupTypes selectedOption, float newDelay = 0, bool notFromBox = false, int setRandom = -1) {
		StartCoroutine (PowerupEffect (playerNum, selectedOption, newDelay, notFromBox, setRandom));
	}

	IEnumerator PowerupEffect ( int playerNum, PowerupTypes selectedOption, float newDelay, bool noIcon, int setRandom) {
		// controllerNum is the index in players of the player with playerNum, or -1 when that
		// player is not found.
		int controllerNum = -1;
		GameObject[] players = GameObject.FindGameObjectsWithTag ("Player");
		MovementController[] playerControllers = new MovementController[ players.Length ];
		for (int i = 0; i < players.Length; i ++) {
			playerControllers[i] = players[i].GetComponent<MovementController>();
			if (playerControllers[i].playerNum == playerNum) {
				controllerNum = i;
			}
		}
		LevelManager levelManager = GameObject.Find ("_LevelManager").GetComponent<LevelManager> ();

		PowerupTypes currentPowerup = PowerupTypes.nothing;
		// Index into the 20-entry powerup tables; the reroll loop below steps it cyclically
		// instead of drawing again.
		int randomNum = Random.Range (0, 20);
		if (!randomPowerups) {
			if (selectedOption != PowerupTypes.nothing) {
				currentPowerup = selectedOption;
			} else if (specificPowerup) {
				currentPowerup = whichSpecificPowerup;
			} else if (gameManager.powerupPackage != PowerupPackageTypes.mixed && gameManager.gameMode != 2 && gameManager.gameMode != 4) {
				if (players.Length == 1 && currentPackage.superSpeedIfAlone) {
					currentPowerup = PowerupTypes.speedBoost;
				} else {
					currentPowerup = currentPackage.powerups [randomNum];
				}
			} else {
				if (players.Length == 1) {
					currentPowerup = PowerupTypes.speedBoost;
				} else {
					int counter = 0;
					int howManyBefore = 0;
					// In mode 1, counts the players closer to the scroll than the caller; the
					// caller is never counted against itself.
					if (gameManager.gameMode == 1) {
						foreach (GameObject p in players) {
							if (levelManager.PlayerDistanceFromScroll (p.GetComponent<MovementController>().playerNum) < levelManager.PlayerDistanceFromScroll (playerNum)) {
								howManyBefore ++;
							}
						}
					}
					// Rerolls up to 10 times while the result is nothing, repeats the last type,
					// or is timeSlow, lightning or placeSwap while time is not at normal speed.
					// After 10 tries the result can still be one of these.
					while ((currentPowerup == PowerupTypes.nothing
							|| currentPowerup == lastPowerup || ((currentPowerup == PowerupTypes.timeSlow || currentPowerup == PowerupTypes.lightning) && Time.timeScale != 1) || (currentPowerup == PowerupTypes.placeSwap && Time.timeScale != 1)) && counter < 10) {
						switch (gameManager.gameMode) {
						case 1:
							// With 4 players and 0 ahead, 0 is below 0.25, so front powerups are
							// used. With 3 ahead, 0.75 is not above 0.75, so mid powerups are
							// used. Back powerups need more than three quarters ahead, e.g. 4 of
							// 5.
							float proportion = (float)howManyBefore / (float)players.Length;
							if (proportion < 0.25f) {
								currentPowerup = gameManager.frontPowerups [randomNum];
							} else if (proportion > 0.75f) {
								currentPowerup = gameManager.backPowerups [randomNum];
							} else {
								currentPowerup = gameManager.midPowerups [randomNum];
							}
							break;
						case 2:
							currentPowerup = gameManager.kothPowerups [randomNum];
							break;
						case 3:
							currentPowerup = gameManager.arenaPowerups [randomNum];
							break;
						case 4:
							currentPowerup = gameManager.colourmasterPowerups [randomNum];
							break;
						default:
							// Outside modes 1 to 4 this gives superPunch only when the last
							// powerup was nothing, so the result can stay nothing.
							currentPowerup = PowerupTypes.nothing == lastPowerup ? PowerupTypes.superPunch : PowerupTypes.nothing;
							break;
						}
						
						randomNum ++;
						if (randomNum == 20) {
							randomNum = 0;
						}
						counter ++;
					}
				}
			}
		} else {
			if (players.Length == 1) {
				currentPowerup = PowerupTypes.speedBoost;
			} else {
				if (selectedOption != PowerupTypes.nothing) {
					currentPowerup = selectedOption;
				} else if (specificPowerup) {
					currentPowerup = whichSpecificPowerup;
				} else {
					if (players.Length == 1) {
						currentPowerup = PowerupTypes.speedBoost;
					} else {
						// Unlike the loop above, this one has no try limit and draws a fresh
						// random index from midPowerups each time.
						while (currentPowerup == PowerupTypes.nothing
								|| currentPowerup == lastPowerup || ((currentPowerup == PowerupTypes.timeSlow || currentPowerup == PowerupTypes.lightning) && Time.timeScale != 1) || (currentPowerup == PowerupTypes.placeSwap && Time.timeScale != 1)) {
							currentPowerup = gameManager.midPowerups[ Random.Range (0, 20) ];
						}
					}
				}
			}
		}
		lastPowerup = currentPowerup;

		if (currentPowerup == PowerupTypes.lightning) {
			SoundManager.Play ("Powerup/Lightning", false, 1f);
		}

		// An index out of range falls back to 0, and -1 becomes a random index. The value is sent
		// with the RPC so other clients receive the same index.
		int tempRandom = setRandom;
		if (tempRandom >= players.Length) {
			tempRandom = 0;
		}
		if (tempRandom == -1) {
			tempRandom = Random.Range (0, players.Length);
		}

		if (NetworkManager.instance && PhotonNetwork.isMasterClient) {
			gameManager.photonView.RPC ("GetAPowerup", PhotonTargets.Others, playerNum, (int)currentPowerup, tempRandom);
		}

		// Exactly one wait happens before the effect: newDelay before the icon, or powerupSeconds
		// after it when newDelay is 0.
		if (newDelay != 0) {
			yield return new WaitForSeconds(newDelay);
		}

		if (controllerNum != -1 && players[controllerNum]) {
			// The icon is skipped when noIcon is set, except for shakeControls, whose icon also
			// times that effect.
			if (!noIcon || (currentPowerup == PowerupTypes.shakeControls)) {
				Transform playerTransform = players [controllerNum].transform;
				// Placed 3 units above the player and 5.5 toward the camera.
				GameObject img = (GameObject)Instantiate (imgObject, playerTransform.position + new Vector3 (0, 3, -5.5f), Quaternion.identity);
				img.GetComponent<TextureFastSwitch> ().textures [0] = powerupTextures [(int)currentPowerup];
				img.GetComponent<TextureFastSwitch> ().textures [1] = powerupTextures [(int)currentPowerup];
				// Signed angle between world up and the ground normal; the sign comes from the
				// cross product's z. Rotating by it tilts the icon to match the slope.
				float angle = -Vector3.Angle (Vector3.up, playerControllers [controllerNum].getGroundNorm ()) *
					Mathf.Sign (Vector3.Dot (Vector3.back, Vector3.Cross (Vector3.up, playerControllers [controllerNum].getGroundNorm ())));
				img.transform.RotateAround (playerTransform.position, Vector3.forward, angle);
				// Parenting keeps the icon following the player.
				img.transform.parent = playerTransform;
				SoundManager.Play ("Powerup/GetPowerup", false, -0.1f);
				if (currentPowerup == PowerupTypes.shakeControls) {
					img.GetComponent<Suicide> ().seconds = shakeControllsSeconds;
					SpriteFlicker flicker = img.GetComponent<SpriteFlicker> ();
					flicker.enabled = true;
					// Flickering starts six flicker periods before the icon is destroyed. For
					// example, 5 seconds and a flickerTime of 0.1 give a start after 4.4 seconds.
					flicker.startAfter = shakeControllsSeconds - flicker.flickerTime * 6;
				}
			}
		}

		if (newDelay == 0) {
			yield return new WaitForSeconds(powerupSeconds);
		}

			switch (currentPowerup) {
			case PowerupTypes.speedBoost:
				if (controllerNum != -1 && players[controllerNum]) {
					// Doubled here and halved by PowerupStop, so the two must stay paired.
					playerControllers [controllerNum].maxWalk *= 2;
					SoundManager.Play ("Powerup/SuperSpeed", false, -0.1f);
					StartCoroutine (PowerupStop (playerNum, currentPowerup, speedBoostSeconds));
				}
				break;
			case PowerupTypes.superPunch:
				if (controllerNum != -1 && players[controllerNum] && !extraPunch [playerNum]) {
					SoundManager.Play ("Powerup/GetSuperPunch", false, -0.1f);
					extraPunch [playerNum] = true;
					// Waits in 0.05-second steps while the player's sprite is hidden, for example
					// during a lightning hit. It gives up if the player is destroyed or a level
					// transition starts.
					while (playerControllers [controllerNum] && !playerControllers [controllerNum].sprite.enabled && !LevelTransition.instance) {
						yield return new WaitForSeconds (0.05f);
					}
					if (playerControllers [controllerNum] && playerControllers [controllerNum].sprite) {
						playerControllers [controllerNum].sprite.GetComponent<AnimationSetter> ().SuperPunch (true);
					}
				}
				StartCoroutine (PowerupStop (playerNum, currentPowerup, superPunchSeconds));
				break;
			case PowerupTypes.lightning:
				SoundManager.Play("Powerup/LightningStrike", false, 1f);
				// Hits every player except the caller, hides their sprite and attaches shock
				// particles and an electrified overlay chosen by their costume's skeleton.
				for (int i = 0; i < players.Length; i ++) {
					if (i != controllerNum && players[i]) {
						Transform playerTransform = players [i].transform;
						playerControllers [i].Hit (lightningSeconds, Vector2.zero, -2, false, false);
						playerControllers [i].sprite.enabled = false;
						GameObject tempShock = (GameObject)Instantiate (shockParticlesObject, playerTransform.position + new Vector3 (0, 0, -9), Quaternion.identity);
						GameObject tempLight = (GameObject)Instantiate (lightningObject, playerTransform.position + new Vector3 (0, 14.75f, -8), Quaternion.identity);
						GameObject electrified = GameManager.instance.GetComponent<CostumesManager> ().GetCostume (playerControllers [i].playerNum).femaleSkeleton ? electrifiedValObject : electrifiedHueObject;
						GameObject tempElect = (GameObject)Instantiate (electrified, playerTransform.position + new Vector3 (0.15f, 0.15f, -5.5f), 
						                                                Quaternion.LookRotation (Vector3.forward, playerControllers [i].GetUpDir ()));
						tempShock.transform.Rotate (Vector3.right, 270);
						tempLight.transform.Rotate (Vector3.forward, 180);
						tempElect.transform.parent = playerTransform;
						tempShock.transform.parent = playerTransform;
						// Overlays not at a scale of 2.5 are reset to -2.5. For players facing
						// right, x is then negated (for example -2.5 becomes 2.5) and shifted 0.3
						// to the left.
						if (tempElect.transform.localScale.x != 2.5f) {
							tempElect.transform.localScale = new Vector3 (-2.5f, -2.5f, 0.5f);
						}
						if (playerControllers [i].IsLookingRight ()) {
							tempElect.transform.localScale += new Vector3 (-tempElect.transform.localScale.x * 2, 0, 0);
							tempElect.transform.position += new Vector3 (-0.3f, 0, 0);
						}
						tempElect.AddComponent<Suicide> ().seconds = lightningSeconds;
						tempLight.AddComponent<Suicide> ().seconds = 0.3f;
					}
				}
				// The stat is counted only on the machine that controls the caller.
				if (NetworkManager.playersIControl [playerNum]) {
					StatTracker.ModStat ("numLightning", 1);
				}

				StartCoroutine (PowerupStop (playerNum, currentPowerup, lightningSeconds));
				// Two white flashes of 0.1 seconds each, 0.1 seconds apart.
				GameObject tempScreen = (GameObject)Instantiate (whiteScreenObject, new Vector3 (Camera.main.transform.position.x, Camera.main.transform.position.y, -7.5f), Quaternion.identity);
				yield return new WaitForSeconds(0.1f);
				Destroy (tempScreen);
				yield return new WaitForSeconds(0.1f);
				tempScreen = (GameObject)Instantiate (whiteScreenObject, new Vector3 (Camera.main.transform.position.x, Camera.main.transform.position.y, -7.5f), Quaternion.identity);
				yield return new WaitForSeconds(0.1f);
				Destroy (tempScreen);
				break;
			case PowerupTypes.timeSlow:
				activateVignette = true;
				// Update performs the actual slow-down; PowerupStop starts the ramp back after
				// timeFreezeSeconds.
				StartCoroutine (PowerupStop (playerNum, currentPowerup, timeFreezeSeconds));
				yield return new WaitForSeconds(0.5f);
				GameObject timeSlowParticles = (GameObject)Instantiate (timeSlowParticleObject, Camera.main.transform.position + new Vector3 (0, 0, 1), Quaternion.identity);
				if (!stopTimeScaling) {
					timeSlowParticles.transform.parent = Camera.main.transform;
				}
				break;
			case PowerupTypes.placeSwap:
				// Re-fetched and reordered so that lower playerNum values move toward the front,
				// making tempRandom point into a list ordered by player number rather than by
				// scene search order.
				players = GameObject.FindGameObjectsWithTag("Player");
				for (int i = 0; i < players.Length; i ++) {
					int iPlayerNum = players[i].GetComponent<MovementController>().playerNum;
					for (int j = 0; j < i; j ++) {
						int jPlayerNum = players[j].GetComponent<MovementController>().playerNum;
						if (iPlayerNum < jPlayerNum) {
							GameObject tempPlayer = players[i];
							players[i] = players[j];
							players[j] = tempPlayer;
						}
					}
				}

				// Needs a second player and unlocked time scaling. Time is nearly frozen at 0.01
				// and the lock stops other effects from changing it.
				if (players.Length > 1 && !stopTimeScaling) {
					GameObject player1 = null;
					GameObject player2 = null;
					NoMoreTimeScale ();
					Time.timeScale = 0.01f;

					if (players.Length < 1) {
						Time.timeScale = 1;
						usingSwitch1 = -1;
						usingSwitch2 = -1;
						break;
					}

					if (tempRandom >= players.Length) {
						tempRandom = players.Length -1;
					}

					// Finds the caller, then walks tempRandom forward, wrapping around, until it
					// lands on another player. For example, with 3 players, the caller at index 1
					// and tempRandom 1, index 2 is chosen.
					for (int i = 0; i < players.Length; i ++) {
						if (players[i] && players[i].GetComponent<MovementController>() && players[i].GetComponent<MovementController>().playerNum == playerNum) {
							player1 = players[i];
							player2 = player1;
							while (player1 && player2 && player2 == player1) {
								player2 = players[tempRandom];
								tempRandom ++;
								if (tempRandom == players.Length) {
									tempRandom = 0;
								}
							}
						}
					}

					if (player1 && player2) {
						usingSwitch1 = player1.GetComponent<MovementController>().playerNum;
						usingSwitch2 = player2.GetComponent<MovementController>().playerNum;
						Vector3 position1 = player1.transform.position;
						Vector3 position2 = player2.transform.position;
						
						Vector3 distance1 = position2 - position1;
						Vector3 distance2 = position1 - position2;
						// The difference of the two opposite vectors is twice the separation.
						// Players 5 apart give 10, so startSpeed is 10 × (6 + 1) = 70.
						float distanceFloat = Vector3.Distance (distance1, distance2);
						
						GameObject particles1 = (GameObject)Instantiate (switchParticleObject, player1.transform.position + new Vector3 (0, 0, -5), Quaternion.identity);
						GameObject particles2 = (GameObject)Instantiate (switchParticleObject, player2.transform.position + new Vector3 (0, 0, -5), Quaternion.identity);
						
						particles1.GetComponent<ParticleSystem> ().Stop ();
						particles2.GetComponent<ParticleSystem> ().Stop ();
						
						// Each emitter is aimed along the line toward the other player.
						particles1.transform.localRotation = Quaternion.FromToRotation (Vector3.down, distance1);
						particles2.transform.localRotation = Quaternion.FromToRotation (Vector3.down, distance2);
						
						particles1.transform.Rotate (Vector3.left, 270);
						particles2.transform.Rotate (Vector3.left, 270);
						
						particles1.GetComponent<ParticleSystem> ().startColor = player1.GetComponent<MovementController> ().playerColor;
						particles2.GetComponent<ParticleSystem> ().startColor = player2.GetComponent<MovementController> ().playerColor;
						
						particles1.GetComponent<ParticleSystem> ().startSpeed = distanceFloat * (6 + distanceFloat / 10);
						particles2.GetComponent<ParticleSystem> ().startSpeed = distanceFloat * (6 + distanceFloat / 10);
						
						// A separation under 3.5 makes the distance below 7, so particles barely
						// move.
						if (distanceFloat < 7) {
							particles1.GetComponent<ParticleSystem> ().startSpeed = 0.01f;
							particles2.GetComponent<ParticleSystem> ().startSpeed = 0.01f;
						}
						
						// ParticleSystem.startRotation takes radians, so the signed degree angle
						// is converted.
						float radianTransformer = Mathf.PI / 180;
						
						particles1.GetComponent<ParticleSystem>().startRotation = Vector3.Angle(Vector3.up, distance1) *
							Mathf.Sign(Vector3.Dot(Vector3.back, Vector3.Cross(Vector3.up, distance1))) * radianTransformer;
						particles2.GetComponent<ParticleSystem>().startRotation = Vector3.Angle(Vector3.up, distance2) *
							Mathf.Sign(Vector3.Dot(Vector3.back, Vector3.Cross(Vector3.up, distance2))) * radianTransformer;
						
						particles1.GetComponent<ParticleSystem> ().Play ();
						particles2.GetComponent<ParticleSystem> ().Play ();
						// placeSwapSeconds is split into four steps of scaled time. At a scale of
						// 0.01, the default 0.1 gives 0.025 per step, about 2.5 real seconds each.
						yield return new WaitForSeconds (placeSwapSeconds / 4);
						// If either player is gone, time and the swap markers are restored, the
						// particles removed and the lock released. break then leaves the switch,
						// ending the coroutine.
						if (!player1 || !player2) {
							Time.timeScale = 1;
							usingSwitch1 = -1;
							usingSwitch2 = -1;
							Destroy (particles1);
							Destroy (particles2);
							BackToTimeScale ();
							break;
						}
						SoundManager.Play ("Powerup/Swapper", false, 1f);
						yield return new WaitForSeconds (placeSwapSeconds / 4);
						if (!player1 || !player2) {
							Time.timeScale = 1;
							usingSwitch1 = -1;
							usingSwitch2 = -1;
							Destroy (particles1);
							Destroy (particles2);
							BackToTimeScale ();
							break;
						}
						SoundManager.Play ("Powerup/Swapper", false, 1f);
						yield return new WaitForSeconds (placeSwapSeconds / 4);
						if (!player1 || !player2) {
							Time.timeScale = 1;
							usingSwitch1 = -1;
							usingSwitch2 = -1;
							Destroy (particles1);
							Destroy (particles2);
							BackToTimeScale ();
							break;
						}
						// Positions are exchanged only after three of the four steps.
						player1.transform.position = position2;
						player2.transform.position = position1;
						yield return new WaitForSeconds (placeSwapSeconds / 4);
						if (!player1 || !player2) {
							Time.timeScale = 1;
							usingSwitch1 = -1;
							usingSwitch2 = -1;
							Destroy (particles1);
							Destroy (particles2);
							BackToTimeScale ();
							break;
						}
						usingSwitch1 = -1;
						usingSwitch2 = -1;
						Destroy (particles1);
						Destroy (particles2);
						// Normal speed is restored only when no level transition exists.
						if (!FindObjectOfType<LevelTransition> ()) {
							Time.timeScale = 1;
						}
						BackToTimeScale ();
						if (NetworkManager.playersIControl [playerNum]) {
							StatTracker.ModStat ("numSwapper", 1);
						}
					} else {
						Time.timeScale = 1;
						BackToTimeScale ();
					}
				}
				break;
			case PowerupTypes.grayScale:
				SoundManager.Play ("Powerup/Monochrome", false, 1f);
				// Particles appear only when the icon is shown; the greyscale effect itself always
				// applies after half a second.
				if (!noIcon) {
					GameObject grayScaleParticles = (GameObject)Instantiate (grayScaleParticleObject, Camera.main.transform.position + new Vector3 (0, 0, 1), Quaternion.identity);
					grayScaleParticles.transform.parent = Camera.main.transform;
				}
				yield return new WaitForSeconds(0.5f);
				Camera.main.GetComponent<QuickGreyscale> ().enabled = true;
				StartCoroutine (PowerupStop (playerNum, currentPowerup, grayscaleSeconds));
				break;
			case PowerupTypes.mimicry:
				SoundManager.Play("Powerup/Mimicry", false, 1f);
				GameObject mimicryParticles = (GameObject)Instantiate (mimicryParticleObject, Camera.main.transform.position + new Vector3 (0, 0, 1), Quaternion.identity);
				mimicryParticles.transform.parent = Camera.main.transform;
				yield return new WaitForSeconds(0.5f);
				for (int i = 0; i < players.Length; i ++) {
					if (i != controllerNum && players[i]) {
						// Every other player mimics the caller while keeping their own super-punch
						// state.
						playerControllers [i].Mimic (playerNum, extraPunch [playerControllers [i].playerNum]);
					}
				}
				StartCoroutine (PowerupStop (playerNum, currentPowerup, mimicrySeconds));
				if (NetworkManager.playersIControl [playerNum]) {
					StatTracker.ModStat ("numMimicry", 1);
				}
				break;
			case PowerupTypes.shakeControls:
				if (controllerNum != -1 && players[controllerNum]) {
					SoundManager.Play ("Colourmaster/ControllerScramble", false, -0.1f);
					// Only the caller's own controls are scrambled, until PowerupStop calls
					// NormalControls.
					players[controllerNum].GetComponent<PlayerInput>().ShakeControls();
				}
				StartCoroutine (PowerupStop (playerNum, currentPowerup, shakeControllsSeconds));
				break;
			case PowerupTypes.cameraInverse:
				// Ignored while the camera is already inverted or time scaling is locked.
				if (!inversed && !stopTimeScaling) {
					GameObject cameraInverseParticles = (GameObject)Instantiate (cameraInverseParticleObject, Camera.main.transform.position + new Vector3 (0, 0, 1), Quaternion.identity);
					cameraInverseParticles.transform.parent = Camera.main.transform;
					yield return new WaitForSeconds(0.8f);
					if (!stopTimeScaling) {
						Time.timeScale = 0.01f;
					}
					// At a scale of 0.01, 0.005 scaled seconds is about half a real second; every
					// player's controls are then scrambled before the flip starts.
					yield return new WaitForSeconds(0.005f);
					for (int i = 0; i < players.Length; i ++) {
						if (players[i]) {
							players[i].GetComponent<PlayerInput>().ShakeControls();
						}
					}
					SoundManager.Play("Powerup/InvertCamera", false, 1f);
					StartCoroutine (PowerupStop (playerNum, currentPowerup, cameraInverseSeconds));
					activateInverse = true;
					inversed = true;
				}
				break;
			default:
				break;
			}
	}

	/// <summary>
	/// Waits out the effect, then searches for players again, since some may have been destroyed in
	/// the meantime. The controller index is recomputed the same way as in PowerupEffect.
	/// </summary>
	IEnumerator PowerupStop (int playerNum, PowerupTypes currentPowerup, float waitTime) {
		yield return new WaitForSeconds (waitTime);

		int controllerNum = -1;
		GameObject[] players = GameObject.FindGameObjectsWithTag ("Player");
		MovementController[] playerControllers = new MovementController[ players.Length ];
		for (int i = 0; i < players.Length; i ++) {
			playerControllers[i] = players[i].GetComponent<MovementController>();
			if (playerControllers[i].playerNum == playerNum) {
				controllerNum = i;
			}
		}
		switch (currentPowerup) {
		case PowerupTypes.speedBoost:
			if (controllerNum != -1 && playerControllers [controllerNum]) {
				playerControllers [controllerNum].maxWalk /= 2;
			}
			break;
		case PowerupTypes.superPunch:
			// Turns off super punch on every enabled child renderer that has an AnimationSetter,
			// and only if the flag is still set for that player.
			if (controllerNum != -1 && players [controllerNum] && extraPunch [playerNum]) {
				MeshRenderer[] tempSprites = players[controllerNum].GetComponentsInChildren<MeshRenderer>();
				foreach (MeshRenderer tempSprite in tempSprites) {
					if (tempSprite.enabled && tempSprite.GetComponent<AnimationSetter>()) {
						tempSprite.GetComponent<AnimationSetter>().SuperPunch(false);
					}
				}
				extraPunch [playerNum] = false;
			}
			break;
		case PowerupTypes.lightning:
			for (int i = 0; i < players.Length; i ++) {
				// Shows the struck players again. Their super-punch look is removed unless they
				// hold their own super punch.
				if (i != controllerNum && playerControllers[i] && playerControllers [i].sprite) {
					playerControllers [i].sprite.enabled = true;
					if (playerControllers [i].sprite.GetComponent<AnimationSetter> ().hasSuperPunch && !extraPunch [playerControllers [i].playerNum]) {
						playerControllers [i].sprite.GetComponent<AnimationSetter> ().SuperPunch (false);
					}
				}
			}
			break;
		case PowerupTypes.timeSlow:
			// The ramp back runs only if time is still slowed and not locked by another effect.
			if (!stopTimeScaling && Time.timeScale != 1) {
				disactivateVignette = true;
			}
			break;
		case PowerupTypes.grayScale:
			Camera.main.GetComponent<QuickGreyscale> ().enabled = false;
			Camera.main.GetComponent<AudioHighPassFilter>().enabled = false;
			break;
		case PowerupTypes.mimicry:
			for (int i = 0; i < players.Length; i ++) {
				if (i != controllerNum && playerControllers[i]) {
					// Each player mimics their own number again, which undoes the mimicry.
					playerControllers[i].Mimic (playerControllers[i].playerNum, extraPunch[playerControllers[i].playerNum]);
				}
			}
			break;
		case PowerupTypes.shakeControls:
			if (controllerNum != -1 && players[controllerNum]) {
				players[controllerNum].GetComponent<PlayerInput>().NormalControls();
			}
			break;
		case PowerupTypes.cameraInverse:
			// Mirrors the start: near-freeze, restore every player's controls, then let Update
			// flip the camera back.
			if (!stopTimeScaling) {
				Time.timeScale = 0.01f;
			}
			yield return new WaitForSeconds(0.005f);
			for (int i = 0; i < players.Length; i ++) {
				if (players[i]) {
					players[i].GetComponent<PlayerInput>().NormalControls();
				}
			}
			disactivateInverse = true;
			inversed = false;
			break;
		default:
			break;
		}

		yield return new WaitForSeconds(5);
	}

	/// <summary>
	/// True for either of the two players taking part in a running place swap.
	/// </summary>
	public bool IsSwitching (int playerNumber) {
		if (usingSwitch1 == playerNumber || usingSwitch2 == playerNumber) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Locks out time-scale changes until BackToTimeScale runs.
	/// </summary>
	public void NoMoreTimeScale () {
		stopTimeScaling = true;
	}

	public void BackToTimeScale () {
		// The lock is released only when no level transition exists, so it stays set during a
		// transition.
		if (!FindObjectOfType<LevelTransition>()) {
			stopTimeScaling = false;
		}
	}

	/// <summary>
	/// True from the moment the camera-inverse effect applies until its undo begins.
	/// </summary>
	public bool Inversed () {
		return inversed;
	}
}
