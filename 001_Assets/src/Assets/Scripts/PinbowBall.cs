/*
 * Key 4 cycles the ball's colour index 0 to 3, starting from a random value, and each frame the
 * trail is tinted from the shuffled palette. Key 5 spawns splashObject 0.9 units along +z with
 * that colour through BackPlane.SetColor, then destroys the ball. Each frame it also ignores
 * collisions with enabled colliders on "Color Platform" objects and records its position.
 */
using UnityEngine;

public class PinbowBall : MonoBehaviour {
	
	public GameObject splashObject;
	private GameManager gameManager;
	public int savedPosNum = 100;
	private Vector3[] prevPositions = new Vector3[100];
	int color = -1;
	
	// Use this for initialization
	void Start () {
		prevPositions = new Vector3[savedPosNum];
		for (int i = 0; i < savedPosNum; i++) {
			prevPositions[i] = transform.position;
		}
		
		color = Random.Range(0, 4);
		gameManager = (GameManager) GameManager.instance.GetComponent(typeof(GameManager));
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Alpha5)) {
			GameObject splash = (GameObject) Instantiate(splashObject, transform.position + new Vector3(0, 0, .9f), Quaternion.identity);
			splash.GetComponent<BackPlane>().SetColor(color);
			Destroy(gameObject);
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha4)) {
			color++;
			if (color > 3) {
				color = 0;
			}
		}
		
		if (color >= 0 && color < 4) {
			GetComponent<TrailRenderer>().material.color = gameManager.getColor(color, ColourPalette.shuffle);
		}
		
		foreach (GameObject p in GameObject.FindGameObjectsWithTag("Color Platform")) {
			foreach (Collider c in p.GetComponents<Collider>()) {
				if (c.enabled) {
					Physics.IgnoreCollision(this.collider, c);
				}
			}
		}
		
		// Shifts the history one slot toward the end and drops the oldest entry, so index 0 is
		// always this frame. Start fills every slot with the spawn position, so the history is
		// never empty.
		for (int i = savedPosNum - 1; i > 0; i--) {	
			prevPositions[i] = prevPositions[i - 1];
		}
		
		prevPositions[0] = transform.position;
	}
}
