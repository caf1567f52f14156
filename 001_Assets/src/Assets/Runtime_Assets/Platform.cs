/*
 * Colours a platform from the game manager's palette and switches its colliders on or off
 * depending on whether it matches the background behind it. Start is a coroutine: it waits for the
 * palette, then for any linked platform, and only then picks a colour and sets isReady. Update,
 * which does work only once isReady and isColored are set, raycasts from each collider onto the
 * BackPlane layer and disables colliders whose colour number equals the plane's. It also turns box
 * colliders into one-way platforms for nearby players. The static playerData array is shared by
 * every platform and is filled from outside through SetPlayerData.
 */
using UnityEngine;
using System.Collections;

public class Platform : MonoBehaviour {

	bool isActive = true;
	public bool isJumpable = true;
	public bool isColored;
	public bool playersOnly;
	/// <summary>
	/// When set, this platform copies the linked platform's colour number, or avoids it if
	/// differentFromIt is true.
	/// </summary>
	public GameObject anotherPlatform;
	public bool differentFromIt;
	/// <summary>
	/// -1 means no fixed colour; any other value overrides both the random pick and the linked
	/// platform's number.
	/// </summary>
	public int specificColor = -1;
	public ColourPalette palette = ColourPalette.shuffle;
	public float slipperiness;
	public bool useRightForNormal;
	Color jumpRay = Color.red;
	public bool showJumpableRay;
	public bool colorOnly;

	Vector3 startPos;

	GameManager gameManager;
	SpriteRenderer sprite;

	Color platformColor;
	int platformNumber;

	Collider[] colliders;
	/// <summary>
	/// World-space collider centres used as ray origins when there are several colliders;
	/// recomputed only when the transform has moved.
	/// </summary>
	Vector3[] colliderPos;
	/// <summary>
	/// Offset from the transform to the single collider's bounds centre, so the ray starts at the
	/// collider rather than the pivot.
	/// </summary>
	Vector3 centerOffset;
	bool oneCollider;

	bool isReady; 

	LayerMask mask;

	Transform mainCamera;
	Vector3 currPos;

	/// <summary>
	/// Runs across several frames, so other platforms that poll IsItReady on this one may have to
	/// wait.
	/// </summary>
	IEnumerator Start () {
		// The original palette, and the waterfall palette in game mode 4, fall back to shuffle.
		if (palette == ColourPalette.original || (palette == ColourPalette.waterfall && GameManager.instance.gameMode == 4)) {
			palette = ColourPalette.shuffle;
		}
		

		sprite = gameObject.GetComponent<SpriteRenderer>();
		gameManager = (GameManager) GameManager.instance.GetComponent(typeof(GameManager));

		// The palette must exist before getRandColor or getColor are called.
		while (!gameManager.IsPaletteReady()) { yield return new WaitForEndOfFrame(); }

		mask = 1 << LayerMask.NameToLayer("BackPlane");
		
		if (isColored) {
			platformNumber = gameManager.getRandColor();
			
			if (anotherPlatform != null) {
				while (!anotherPlatform.GetComponent<Platform>().IsItReady()) {
					yield return new WaitForSeconds(0.01f);
				}
				int othersNumber = anotherPlatform.GetComponent<Platform>().GetNumber();
				// platformNumber starts out equal to othersNumber, so with differentFromIt a new
				// number is always chosen: offline it re-rolls until it differs, and networked it
				// steps by one, e.g. 3 becomes 0, so every client gets the same result.
				platformNumber = anotherPlatform.GetComponent<Platform>().GetNumber();
				if (differentFromIt) { 
					if (NetworkManager.instance == null) {
						while (platformNumber == othersNumber) {
							platformNumber = gameManager.getRandColor();
						}
					}
					else {
						if (platformNumber == othersNumber) {
							platformNumber = (platformNumber+1)%4;
						}
					}
				}
			}

			if (specificColor != -1) {
				platformNumber = specificColor;
			}

			platformColor = gameManager.getColor(platformNumber, palette);
			isReady = true;

			if (sprite != null) {
				sprite.color = platformColor;
			}
			else {
				renderer.material.color = platformColor;
			}

			colliders = GetComponents<Collider>();
			colliderPos = new Vector3[colliders.Length];

			// A single collider uses the cheaper single-ray path; with no colliders the platform
			// only shows a colour and Update stops running.
			if (colliders.Length == 1) {
				oneCollider = true;
				centerOffset = collider.bounds.center - transform.position;
			}
			else if (colliders.Length == 0) {
				colorOnly = true;
				enabled = false;
			}
			else {
				for (int i = 0; i < colliders.Length; i++) {
					colliderPos[i] = colliders[i].bounds.center;
				}
				startPos = transform.position;
			}
		}
		else {
			// Uncoloured platforms are black, never one-way, and disabled because they have
			// nothing to match.
			isJumpable = false;
			if (sprite != null) {
				sprite.color = new Color(0, 0, 0, 1);
			}
			else if (renderer != null) {
				renderer.material.color = new Color(0, 0, 0, 1);
			}
			enabled = false;
		}

		mainCamera = Camera.main.transform;
	}


	void Update () {
		// Work runs on every second frame and only within 40 units of the camera, measured in x
		// and y.
		if (isReady && isColored && Time.frameCount%2 == 0 && QuickDist(transform.position, mainCamera.position) < 40) {
			currPos = transform.position;
			if (!oneCollider && !colorOnly) {
				// Collider centres are refreshed only when the platform has moved since the last
				// sample.
				if (startPos != currPos) {
					for (int i = 0; i < colliders.Length; i++) {
						colliderPos[i] = colliders[i].bounds.center;
					}
					startPos = currPos;
				}

				// isActive becomes true if any collider is still enabled after this pass.
				bool activeCheck = false;
				for (int i = 0; i < colliders.Length; i++) {
					RaycastHit hit;
					if (Physics.Raycast(colliderPos[i], Vector3.forward, out hit, 30 , mask)) {
						Debug.DrawLine(colliderPos[i], hit.point);
						BackPlane bP = hit.collider.gameObject.GetComponent<BackPlane>();
						if (bP) {
							if (platformNumber == bP.backNumber) {
								ToggleCollider(colliders[i], false);
							}
							else {
								ToggleCollider(colliders[i], true);
							}
						}
					}
					activeCheck = activeCheck || colliders[i].enabled;
				}
				isActive = activeCheck;
			}
			else if (!colorOnly) {
				// The offset is refreshed only while the collider is enabled; otherwise the last
				// measured offset is kept.
				if (collider.enabled) {
					centerOffset = collider.bounds.center - currPos;
				}
				RaycastHit hit;
				if (Physics.Raycast(currPos + centerOffset, Vector3.forward, out hit, 30 , mask)) {
					Debug.DrawLine(currPos + centerOffset, hit.point);
					BackPlane bP = hit.collider.gameObject.GetComponent<BackPlane>();
					if (bP) {
						if (platformNumber == bP.backNumber) {
							ToggleCollider(collider, false);
						}
						else {
							ToggleCollider(collider, true);
						}
					}
				}
			}

			// The one-way test covers players within 10 units and box colliders whose bounds are
			// within a squared distance of 20. The result of TestJumpable is the ignore flag, so
			// true lets that player pass through.
			if (isJumpable && isActive) {
				for (int i = 0; i < playerData.Length; i++) {
					if (playerData[i] != null && playerData[i].collider != null && QuickDist(currPos, playerData[i].position) < 10) {
						if (!oneCollider) {
							for (int j = 0; j < colliders.Length; j++) {
								if (colliders[j].enabled && colliders[j] is BoxCollider) {
									if (colliders[j].bounds.SqrDistance(playerData[i].position) < 20) {
										Physics.IgnoreCollision(playerData[i].collider, colliders[j], TestJumpable(i, (BoxCollider) colliders[j]));
									}
								}
								
							}
						}
						else {
							if (collider.enabled && collider is BoxCollider) {
								if (collider.bounds.SqrDistance(playerData[i].position) < 20) {
									Physics.IgnoreCollision(playerData[i].collider, collider, TestJumpable(i, (BoxCollider) collider));
								}
							}
						}
					}
					else if (playerData[i] != null && playerData[i].collider == null) {
						ClearPlayerData(i);
					}
				}
			}
		}
	}

	public bool IsItReady() { return isReady; }
	public int GetNumber() { return platformNumber;}

	public bool GetActive() { return isActive; }

	/// <summary>
	/// Turning a platform black enables every collider and clears isColored, which stops Update's
	/// matching. Turning it back picks a new random colour and collects the colliders again.
	/// </summary>
	public void ChangeColored(bool ToBlack) {
		
		if (ToBlack) {
			isColored = false;
			foreach (Collider c in GetComponents<Collider>()) {
				c.enabled = true;
			}
			if (sprite != null) {
				sprite.color = new Color(0, 0, 0, 1);
			}
			else {
				renderer.material.color = new Color(0, 0, 0, 1);
			}
		}
		else {
			isColored = true;
			platformNumber = gameManager.getRandColor();
			platformColor = gameManager.getColor(platformNumber, palette);
			isReady = true;
			enabled = true;
			
			if (sprite != null) {
				sprite.color = platformColor;
			}
			else {
				renderer.material.color = platformColor;
			}

			colliders = GetComponents<Collider>();
			colliderPos = new Vector3[colliders.Length];

			if (colliders.Length == 1) {
				oneCollider = true;
				centerOffset = collider.bounds.center - transform.position;
			}
			else {
				for (int i = 0; i < colliders.Length; i++) {
					colliderPos[i] = colliders[i].bounds.center;
				}
			}
		}
		
	}

	/// <summary>
	/// Steps the colour through colorSet slots 0→1→2→3→0 by comparing against the current colour.
	/// If the colour matches no slot, the number stays as it was and the same colour is applied
	/// again.
	/// </summary>
	public void ChangeColor() {

		if (gameManager.colorSet[0] == platformColor) {
			platformColor = gameManager.colorSet[1];
			platformNumber = 1;
		}
		else if (gameManager.colorSet[1] == platformColor) {
			platformColor = gameManager.colorSet[2];
			platformNumber = 2;
		}
		else if (gameManager.colorSet[2] == platformColor) {
			platformColor = gameManager.colorSet[3];
			platformNumber = 3;
		}
		else if (gameManager.colorSet[3] == platformColor) {
			platformColor = gameManager.colorSet[0];
			platformNumber = 0;
		}

		if (sprite != null) {
			sprite.color = platformColor;
		}
		else {
			renderer.material.color = platformColor;
		}
	}

	public int GetColorNum() { return platformNumber; }

	public void SetColor(int newColor) {
		platformNumber = newColor;
		platformColor = gameManager.getColor(newColor, palette);
		if (sprite != null) {
			sprite.color = platformColor;
		}
		else {
			renderer.material.color = platformColor;
		}
	}

	/// <summary>
	/// Returns false unless the player's slot holds a live collider, the platform is jumpable and
	/// the given collider is a box.
	/// </summary>
	public bool GetJumpable(int playerNum, Collider checkCollider) {
		if (playerData[playerNum] != null && playerData[playerNum].collider != null) {
			if (isJumpable && checkCollider is BoxCollider) {
				return TestJumpable(playerNum, (BoxCollider)checkCollider);
			}
		}

		return false;
	}

	public void RefreshPlayerList() {
	}

	/// <summary>
	/// Returns true (ignore collisions) when the player's feet lie at 90° or more from the platform
	/// normal, measured from the box face opposite the normal. Example: centre (0,0), half height
	/// 0.5, face (0,-0.5); feet at (0,1) give angle 0 and the result false; feet at (0,-2) give
	/// 180° and the result true.
	/// </summary>
	bool TestJumpable(int i, BoxCollider checkCollider) {
		Vector3 jumpAngle;
		Vector3 center = checkCollider.bounds.center;
		// Half extents in local scale only, so a parent's scale is not included.
		Vector3 halfBounds = Vector3.Scale(checkCollider.size, transform.localScale)/2;

		if (!useRightForNormal) {
			jumpAngle = transform.up;
		}
		else {
			jumpAngle = transform.right;
		}

		// The normal is flipped to point upward so either side of a rotated platform gives the
		// same test.
		if (jumpAngle.y < 0) {
			jumpAngle *= -1;
		}

		// Drops z, so the test stays in the x-y plane.
		jumpAngle = Vector3.Scale(jumpAngle, Vector3.up + Vector3.right);



		
		if (showJumpableRay) {
			Debug.DrawRay(center - jumpAngle.normalized*halfBounds.y, RelDir(jumpAngle*10,  playerData[i].upDir), !(QuickAngle(RelDir(jumpAngle,  playerData[i].upDir), playerData[i].position - Vector3.up*playerData[i].height/2 - (center - jumpAngle.normalized*halfBounds.y)) < 90) ? Color.green : Color.red);
			Debug.DrawRay(center - jumpAngle.normalized*halfBounds.y, playerData[i].position - Vector3.up*playerData[i].height/2 - checkCollider.bounds.center, Color.blue);
		}
		// Uses the half height along up, or the half width when right is the normal.
		if (!useRightForNormal) {
			return !(QuickAngle(RelDir(jumpAngle, playerData[i].upDir), playerData[i].position - Vector3.up*playerData[i].height/2 - (center - jumpAngle.normalized*halfBounds.y)) < 90);
		}
		else {
			return !(QuickAngle(RelDir(jumpAngle, playerData[i].upDir), playerData[i].position - Vector3.up*playerData[i].height/2 - (center - jumpAngle.normalized*halfBounds.x)) < 90);
		}
 
	}

	/// <summary>
	/// For playersOnly platforms the layer changes and the collider stays enabled; otherwise the
	/// given collider itself is toggled. Either way isActive follows the last call.
	/// </summary>
	void ToggleCollider(Collider targetCollider, bool state) {
		if (playersOnly) {
			if (state) {
				gameObject.layer = LayerMask.NameToLayer("Platform");
				isActive = true;
			}
			else {
				gameObject.layer = LayerMask.NameToLayer("PlatformNoPlayer");
				isActive = false;
			}
		}
		else {
			targetCollider.enabled = state;
			isActive = state;
		}
	}

	/// <summary>
	/// Angle in degrees from acos of the normalised dot product; a zero-length vector divides by
	/// zero.
	/// </summary>
	float QuickAngle(Vector3 a, Vector3 b) {
        return Mathf.Acos(((a.x*b.x + a.y*b.y + a.z*b.z)/(Mathf.Sqrt(a.x*a.x + a.y*a.y + a.z*a.z) * Mathf.Sqrt(b.x*b.x + b.y*b.y + b.z*b.z))))*Mathf.Rad2Deg;
    }

    /// <summary>
    /// Distance in x and y only; z is ignored.
    /// </summary>
    float QuickDist(Vector3 a, Vector3 b) {
        return Mathf.Sqrt( (a.x-b.x)*(a.x-b.x) + (a.y-b.y)*(a.y-b.y));
    }

	
	public class PlayerData {
		public Vector3 position;
		public float height;
		public Collider collider;
		public Vector3 upDir;
		public PlayerData(Vector3 newPosition, float newHeight, Collider newCollider, Vector3 newUpDir) {
			position = newPosition;
			height = newHeight;
			collider = newCollider;
			upDir = newUpDir;
		}

		public void Set(Vector3 newPosition, float newHeight, Collider newCollider, Vector3 newUpDir) {
			position = newPosition;
			height = newHeight;
			collider = newCollider;
			upDir = newUpDir;
		}
	}

	/// <summary>
	/// One slot per player index, 0 to 8, shared by all platforms.
	/// </summary>
	public static PlayerData[] playerData = new PlayerData[9];
	public static void ClearPlayerData() {
		playerData = new PlayerData[9];
	}
	public static void ClearPlayerData(int i) {
		playerData[i] = null;
	}
	/// <summary>
	/// Reuses an existing slot object instead of allocating a new one.
	/// </summary>
	public static void SetPlayerData(int i, Vector3 newPosition, float newHeight, Collider newCollider, Vector3 newUpDir) {
		if (playerData[i] == null) {
			playerData[i] = new PlayerData(newPosition, newHeight, newCollider, newUpDir);
		}
		else {
			playerData[i].Set(newPosition, newHeight, newCollider, newUpDir);
		}
	}

	/// <summary>
	/// Rewrites a direction relative to the player's up vector, dropping z. Example: upDir (0,-1)
	/// maps (x,y) to (-x,-y).
	/// </summary>
	Vector3 RelDir(Vector3 dir, Vector3 upDir) {
		if (upDir == Vector3.up) {
			return dir;
		}
		else {
			return new Vector3(dir.x * upDir.y + dir.y * -upDir.x, dir.x * upDir.x + dir.y * upDir.y, 0);
		}
	}
}
