/*
 * Turns one player's raw input from InputParser into MovementController calls each frame:
 * horizontal movement, jumps, four kinds of punch (0, 2, 3, 4) and taunts. It acts only while the
 * game is not nearly paused, and only when offline or when this client owns the player's
 * photonView. On its first active frame it looks for named level-rule objects that can cap jumps,
 * force a running direction or periodically flip controls. No input is read during a 0.5 s delay
 * at the start.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour {
	MovementController moveCont;
	public float jumpCooldown = 0.05f;
	public bool disableControl;
	[HideInInspector]
	public bool chargeNeedsHorizontal;
	[HideInInspector]
	public bool rotateInputWithUp = false;
	public bool holdMode = true;
	public float holdTime = 0.5f;
	public Vector2 doubleTapWindow = new Vector2(0.1f, 0.5f);
	float punchTimer;
	[HideInInspector]
	public int playerNum;
	float jumpTimer;
	bool shaken;
	Vector2 currAxis = Vector2.zero;
	bool challengesChecked = false;
	int infiniteRunner = 0;
	int localNum = -1;
	float controlDelay = 0.5f;
	int jumpLimit = -1;
	float shakenTimer = -1f;
	Vector2 shakenTimes = Vector2.zero;
	 
	// Use this for initialization
	void Start () {
		// Offline, localNum mirrors the movement controller's player number; online it stays -1
		// until SetLocalNum is called.
		moveCont = (MovementController)GetComponent(typeof(MovementController));
		playerNum = moveCont.playerNum;
		if (NetworkManager.instance == null) {
			localNum = playerNum;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.timeScale > 0.02f) {
			if (NetworkManager.instance == null || moveCont.photonView.isMine) {
				// Online, the input index is replaced every frame by the value given to
				// SetLocalNum, so the device read can differ from MovementController's player
				// number.
				if (NetworkManager.instance != null && localNum != playerNum) {
					playerNum = localNum;
				}
				if (!challengesChecked) {
					CheckChallenges();
				}
				// While the start delay runs, neither input nor the disableControl branch below is
				// handled.
				if (controlDelay > 0) {
					controlDelay -= Time.deltaTime;
				}else if (!disableControl) {
					if (!rotateInputWithUp) {
						currAxis.Set(InputParser.GetHorizontal(playerNum), InputParser.GetVertical(playerNum));
					}else {
						currAxis = (Vector2)moveCont.RelVel(InputParser.GetHorizontal(playerNum), InputParser.GetVertical(playerNum));
					}
					Vector3 moveDir = Vector3.zero;
					// infiniteRunner is -1, 0 or 1; when nonzero the stick is ignored and the
					// player always runs full speed that way.
					if (infiniteRunner == 0) {
						moveDir = new Vector3(currAxis.x, 0, 0);
					}else {
						moveDir = Vector3.right*infiniteRunner;
					}
					moveDir *= (shaken)? -1:1;
					// Dead zone: a stick value of 0.2 gives magnitude 0.2, so the player is marked
					// as not moving.
					if (moveDir.magnitude > 0.25f) {
						moveCont.move(moveDir);
						moveCont.setMoving(moveDir.x);
					}else {
						moveCont.setMoving(0f);
					}
					if (InputParser.GetJumpDown(playerNum) && jumpTimer <= 0) {
						jumpTimer = jumpCooldown;
						// jumpLimit -1 means unlimited; a positive limit counts down, so 2 allows
						// two jumps, after which presses only restart the cooldown.
						if (jumpLimit != 0) {
							moveCont.jump(true);
							if (jumpLimit > 0) {
								jumpLimit--;
							}
						}
					}
					if (jumpTimer > 0) {
						jumpTimer -= Time.deltaTime;
					}
					if (InputParser.GetJumpUp(playerNum) || disableControl) {
						moveCont.jump(false);
					}
					if (holdMode) {
						// Hold mode decides on release: pressed at 3.0 s and released at 3.6 s is
						// 0.6 > holdTime 0.5, so Punch(4); shorter holds pick 3 (up) or 2 (down)
						// past 0.4 vertical, else 0.
						if (InputParser.GetPunchUp(playerNum)) {
							if (Time.timeSinceLevelLoad - punchTimer > holdTime) {
								moveCont.Punch(4);
							}else if (Mathf.Abs(currAxis.y) > 0.4f) {
								if (currAxis.y > 0) {
									moveCont.Punch(3);
								}else {
									moveCont.Punch(2);
								}
							}else {
								moveCont.Punch(0);
							}
						}
						if (InputParser.GetPunchDown(playerNum)) {
							punchTimer = Time.timeSinceLevelLoad;
						}
					}else {
						if (InputParser.GetPunchDown(playerNum)) {
							// Tap mode: a neutral punch at 2.0 s and a second press at 2.3 s fall
							// within the 0.1–0.5 s window, giving Punch(4); punchTimer is then
							// zeroed so a third tap does not chain.
							if (Time.timeSinceLevelLoad - punchTimer >= doubleTapWindow.x && Time.timeSinceLevelLoad - punchTimer <= doubleTapWindow.y && (!chargeNeedsHorizontal || Mathf.Abs(currAxis.x) > 0.2f)) {
								punchTimer = 0;
								moveCont.Punch(4);
							}else if (Mathf.Abs(currAxis.y) > 0.4f) {
								if (currAxis.y > 0) {
									moveCont.Punch(3);
								}else {
									moveCont.Punch(2);
								}
							}else {
								// The window start moves only when the attack cooldown has ended,
								// so presses during cooldown don't restart it.
								if (moveCont.GetAttackTimer() <= 0) {
									punchTimer = Time.timeSinceLevelLoad;
								}
								moveCont.Punch(0);
							}
						}	
					}
					if (InputParser.GetTauntDown(playerNum)) {
						if (currAxis.y < -0.1f) {
							moveCont.Taunt(0);
						}else {
							moveCont.Taunt(1);
						}
					}
				}else if (disableControl) {
					moveCont.setMoving(0f);
					moveCont.jump(false);
				}
				// With a ForceShaken rule, x seconds of normal controls alternate with y seconds
				// of inverted ones, starting normal.
				if (shakenTimes != Vector2.zero) {
					shakenTimer -= Time.deltaTime;
					if (shakenTimer <= 0) {
						if (shaken) {
							shaken = false;
							shakenTimer = shakenTimes.x;
						}else {
							shaken = true;
							shakenTimer = shakenTimes.y;
						}
					}
				}
			}
		}
	}
	
	//debug
	public void ShakeControls() {
		shaken = true;
	}
	
	public void NormalControls() {
		shaken = false;
	}
	
	public void DebugOn() {
	}
	
	public void DebugOff() {
	}
	
	public void SetLocalNum(int newLocal) {
		// Player indices 0 to 8 inclusive are accepted; anything else is ignored.
		if (newLocal >= 0 && newLocal <= 8) {
			localNum = newLocal;
		}
	}
	
	public int GetLocalNum () {
		return localNum;
	}
	
	void CheckChallenges() {
		GameObject challenges = GameObject.Find("JumpLimit");
		if (challenges != null) {
			jumpLimit = challenges.GetComponent<JumpLimit>().jumpLimit;
			challenges = null;
		}
		challenges = GameObject.Find("InfiniteRunner");
		if (challenges != null) {
			// Mathf.Sign returns 1 for zero, so a runDir of 0 still forces rightward running.
			infiniteRunner = Mathf.FloorToInt(Mathf.Sign(challenges.GetComponent<InfiniteRunner>().runDir));
			challenges = null;
		}
		challenges = GameObject.Find("ForceShaken");
		if (challenges != null) {
			shakenTimes = challenges.GetComponent<ForceShaken>().shakenFrequency;
			shakenTimer = shakenTimes.x;
			challenges = null;
		}
		challengesChecked = true;
	}
}
