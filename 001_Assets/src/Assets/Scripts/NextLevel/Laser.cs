/*
 * Casts a laser from the object's position along its up axis and draws the path with a
 * LineRenderer through the points that FireLaser collects in bounceLog. Start waits for the game
 * manager's palette, then picks the colour, instances the sparks and builds the layer masks. Only
 * after that does it set initialized, which Update checks. Each enabled frame, UpdateLaser resets
 * the bounce count, lets FireLaser fill bounceLog, lets DrawLaser read it, and then clears it. A
 * hit has effects only if CheckBackplane finds no same-coloured back plane behind it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Laser : MonoBehaviour {
	
	public bool enabled = true;
	/// <summary>
	/// Values 0 to 3 pick a palette colour. -2 keeps the inspector laserColor. Start replaces any
	/// other value with a random 0 to 3.
	/// </summary>
	public int laserInt = -1;
	public Color laserColor = Color.red;
	public float laserAlpha = 0.5f;
	
	public bool alwaysOn = false;
	public int bounceLimit = 100;
	public string colorSequence;
	/// <summary>
	/// x is the on time and y the off time in seconds; a zero vector turns pulsing off.
	/// </summary>
	public Vector2 pulseTime = Vector2.zero;
	
	public bool killPlayer = false;
	public bool stunPlayer = true;
	public float stunTime = 1.0f;
	public float stunForce;
	public bool destroyBreakable = false;
	
	public GameObject sparks = null;
	public float maxLength = 50f;
	public float length = 0;
	public bool reflectEnabled = false;
	
	private bool initialized = false;
	private List<Vector3> bounceLog = new List<Vector3>();
	private LineRenderer line;
	private int bounceCount;
	private float pulseTimer = 0.0f;
	private bool visible = true;
	private Vector3 lastHit = Vector3.zero;
	private Vector3 lastPos = Vector3.zero;
	private int lastBounceCount = -1;
	
	private LayerMask mask;
	private LayerMask hitMask;
	
	private MovementController tempPlayer;
	private Transform mainCamera;

	// Use this for initialization
	IEnumerator Start () {
		GameManager gameManager = GameManager.instance;
		mainCamera = Camera.main.transform;
		while (!gameManager.IsPaletteReady()) {
			yield return new WaitForEndOfFrame();
		}
		
		// Stun wins when both are set, so the kill branch in HitCheck only runs with stunPlayer
		// off.
		if (stunPlayer && killPlayer) killPlayer = false;
		
		sparks = (GameObject) Instantiate(sparks);
		sparks.transform.parent = transform;
		
		visible = false;
		foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()) {
			spark.particleSystem.enableEmission = false;
		}
		
		line = (LineRenderer)GetComponent(typeof(LineRenderer));
		
		if (laserInt < 0 || laserInt > 3) {
			if (laserInt != -2) laserInt = Random.Range(0, 4);
		}
		
		if (laserInt >= 0 && laserInt < 4) {
			laserColor = gameManager.getColor(laserInt, ColourPalette.shuffle);
		}
		
		if (line != null) line.SetColors(new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha), new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha));
		
		// mask limits the back plane probe to the BackPlane layer, while hitMask lets the main ray
		// hit every layer except PlayerOnly.
		mask = (1 << LayerMask.NameToLayer("BackPlane"));
		hitMask = ~(1 << LayerMask.NameToLayer("PlayerOnly"));
		
		initialized = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (initialized) {
			if (pulseTime != Vector2.zero) {
				// When the timer runs out, an enabled laser that is not alwaysOn switches off for
				// pulseTime.y seconds. Otherwise it switches on for pulseTime.x seconds and
				// advances colorSequence, so an alwaysOn laser never goes dark.
				if (pulseTimer <= 0f) {
					if (enabled && !alwaysOn) {
						pulseTimer = pulseTime.y;
						enabled = false;
						
						line.enabled = false;
						visible = false;
						foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()) {
							spark.particleSystem.enableEmission = false;
						}
						foreach (AudioSource src in gameObject.GetComponentsInChildren<AudioSource>()) {
							src.enabled = false;
						}
					} else {
						pulseTimer = pulseTime.x;
						
						if (colorSequence != "") {
							NextColor();
						}
						enabled = true;
						
						line.enabled = true;
						foreach (AudioSource src in gameObject.GetComponentsInChildren<AudioSource>()) {
							src.enabled = true;
						}
					}
				}
				pulseTimer -= Time.deltaTime;
			}
			
			if (enabled) UpdateLaser();
		}
	}
	
	void UpdateLaser() {
		Vector3 pos = transform.position;
		Vector3 dir = transform.up;
		// The count is reset each frame, so bounceLimit caps the FireLaser recursion per frame.
		bounceCount = 0;
		
		FireLaser(pos, dir);
		
		DrawLaser();
		bounceLog.Clear();
	}
	
	/// <summary>
	/// Recurses once per mirror hit, and each call that gets past the limit logs exactly one point.
	/// It returns true for any hit within 27 units of the camera, even when a mirror bounce beyond
	/// it failed.
	/// </summary>
	bool FireLaser(Vector3 start, Vector3 dir) {
		bounceCount++;
		if (bounceCount > bounceLimit) return false;
		
		RaycastHit hit;
		hit = new RaycastHit();
		if (Physics.Raycast(start, dir, out hit, maxLength, hitMask)) {
			// Hits farther than 27 units from the camera in x and y still end the line, but they
			// only stop the sparks and audio.
			if (QuickDist(hit.point, mainCamera.position) < 27f) {
				// Scaling by (1,1,0) drops z, so (3,4,7) is logged as (3,4,0).
				bounceLog.Add(Vector3.Scale(hit.point, Vector3.up + Vector3.right));
				if (reflectEnabled && hit.collider.gameObject.name.Contains("Mirror")) {
					// The new ray starts at the hit point and reflects the incoming segment about
					// the surface normal.
					FireLaser(hit.point, Vector3.Reflect(hit.point - start, hit.normal));
				} else if (CheckBackplane(hit.point)) {
					Debug.DrawLine(start, hit.point, Color.green);
					// visible works as a latch. On the first frame of a valid hit, this code only
					// starts the sparks and audio. HitCheck runs and the sparks follow the hit
					// point from the next frame on.
					if (visible) {
						HitCheck(hit);
						sparks.transform.position = hit.point - Vector3.forward * 1.1f;
					} else {
						foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()) {
							if (!spark.particleSystem.enableEmission) {
								spark.particleSystem.enableEmission = true;
								spark.particleSystem.startColor = laserColor;
							}
						}
						foreach (AudioSource src in gameObject.GetComponentsInChildren<AudioSource>()) {
							src.Play();
						}
						
						visible = true;
					}
				} else {
					Debug.DrawLine(start, hit.point, Color.red);
					if (visible) {
						foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()) {
							if (spark.particleSystem.enableEmission) spark.particleSystem.enableEmission = false;
						}
						foreach (AudioSource src in gameObject.GetComponentsInChildren<AudioSource>()) {
							src.Stop();
						}
						
						visible = false;
					}
				}
				return true;
			} else {
				Debug.DrawLine(start, hit.point, Color.cyan);
				bounceLog.Add(Vector3.Scale(hit.point, Vector3.up + Vector3.right));
				
				if (visible) {
					foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()) {
						spark.particleSystem.enableEmission = false;
					}
					foreach (AudioSource src in gameObject.GetComponentsInChildren<AudioSource>()) {
						src.Stop();
					}
					visible = false;
				}
				return false;
			}
		} else {
			// A miss logs a point 1000 units along dir, so the line still has an end point.
			bounceLog.Add(Vector3.Scale(start + dir * 1000f, Vector3.up + Vector3.right));
			Debug.DrawRay(start, dir * 1000f, laserColor);
			
			if (visible) {
				foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()) {
					spark.particleSystem.enableEmission = false;
				}
				foreach (AudioSource src in gameObject.GetComponentsInChildren<AudioSource>()) {
					src.Stop();
				}
				visible = false;
			}
			return false;
		}
	}
	
	void HitCheck(RaycastHit hit) { 
		// The player test comes first. With stun or kill set, a player hit never reaches the
		// breakable branch. Stun pushes the player from the hit point toward its collider centre,
		// scaled by stunForce.
		if ((stunPlayer || killPlayer) && hit.collider.gameObject.tag == "Player") {
			tempPlayer = hit.collider.gameObject.GetComponent<MovementController>();
			if (tempPlayer != null) {
				if (stunPlayer) tempPlayer.Hit(stunTime, (Vector2) Vector3.Normalize(hit.collider.bounds.center - hit.point) * stunForce, -4);
				else {
					tempPlayer.Kill(tempPlayer.transform.position, 0f);
					AchievementTracker.CompleteAchievement("gnvt");
				}
			}
		} else if (destroyBreakable) {
			// Breakables that have a Ball component take damage; all others are destroyed
			// outright.
			if (hit.collider.tag == "Breakable") {
				Ball ball = hit.collider.gameObject.GetComponent<Ball>();
				if (ball != null) {
					ball.damage();
				} else {
					Destroy(hit.collider.gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns false only when a BackPlane found within 30 units of the probe has backNumber equal
	/// to laserInt. An alwaysOn laser skips the probe and always counts. For example, laserInt 2
	/// over backNumber 2 gives false, and over backNumber 1 gives true.
	/// </summary>
	bool CheckBackplane(Vector3 hitPos) {
		
		// Cast another ray that originates a few units away from hitPos in the normal direction
		// of the laser to see if it has any colliders against it
		RaycastHit hit;
		if (!alwaysOn && Physics.Raycast(hitPos + Vector3.forward * 4f, Vector3.forward, out hit, 30, mask)) {
			Debug.DrawLine(hitPos + Vector3.forward * 4f, hit.point, laserColor);
			
			BackPlane back = hit.collider.gameObject.GetComponent<BackPlane>();
			if (back != null) {
				if (laserInt == back.backNumber) {
					return false;
				} else {
					return true;
				}
			}
		} 
		return true;
	}
	
	/// <summary>
	/// Vertex 0 is the emitter, moved 1 unit along -z. Vertices 1 to n are the bounceLog points, so
	/// the count is bounceLog.Count + 1. Values are cached in lastBounceCount, lastPos and lastHit,
	/// so only changes are written.
	/// </summary>
	void DrawLaser() {
		if (line != null) {
			if (lastBounceCount != bounceLog.Count) {
				line.SetVertexCount(bounceLog.Count + 1);
				lastBounceCount = bounceLog.Count;
			}

			if (lastPos != transform.position) {
				line.SetPosition(0, transform.position - Vector3.forward);
				lastPos = transform.position;
			}
		
			// Measures only to the first hit, ignoring any later bounces.
			length = QuickDist(transform.position, bounceLog[0]);
			
			// A single segment is rewritten only when its end moved; a path with bounces is
			// rewritten every frame.
			if (lastHit != bounceLog[0] || bounceLog.Count > 1) {
				for (int i = 0; i < bounceLog.Count; i++) {
					line.SetPosition(i + 1, bounceLog[i] - Vector3.forward);
				}
				lastHit = bounceLog[0];
			}
		}
	}
	
	void NextColor() {
		// A non-digit gives -1, and it or a digit above 3 picks a random colour.
		int colInt = (int) char.GetNumericValue(colorSequence[0]);
		if (colInt < 0 || colInt > 3) {
			laserInt = Random.Range(0, 4);
		} else {
			laserInt = colInt;
		}
		laserColor = GameManager.instance.getColor(laserInt, ColourPalette.shuffle);
		
		line.SetColors(new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha), new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha));
		
		// Rotates the sequence left, so "012" becomes "120" and the next pulse uses 1.
		colorSequence = colorSequence.Substring(1) + colorSequence[0];
		
		foreach (ParticleSystem spark in sparks.GetComponentsInChildren<ParticleSystem>()) {
			spark.particleSystem.startColor = laserColor;
		}
	}
	
	/// <summary>
	/// Ignores z, so the distance from (0,0,5) to (3,4,0) is 5.
	/// </summary>
	float QuickDist(Vector3 a, Vector3 b) {
		return Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
	}
}
