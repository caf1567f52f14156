/*
 * Moves the object each frame by the camera's movement divided by depth, so a depth of 2 follows
 * the camera at half speed; each axis can be locked. An optional BowhemothTrigger holds the motion
 * until it reports ready.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {
	public float depth = 2f;
	private Vector3 prevCamPos = new Vector3(0f, 0f, 0f);
	public bool lockX = false;
	public bool lockY = false;
	
	float x;
	float y;
	
	public BowhemothTrigger bowhemothTrigger = null;
	
	// Use this for initialization
	void Awake () {
		prevCamPos = Camera.main.transform.position;
	}
	
	void Start () {
		prevCamPos = Camera.main.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if (bowhemothTrigger == null || bowhemothTrigger.ParallaxIsReady()) {
			x = transform.position.x;
			y = transform.position.y;
			// A depth of zero is replaced with 1 to avoid dividing by zero.
			if (depth == 0f) depth = 1f;
			if (!lockX) x += (Camera.main.transform.position.x - prevCamPos.x) / depth;
			if (!lockY) y += (Camera.main.transform.position.y - prevCamPos.y) / depth;
			transform.position = new Vector3(x, y, transform.position.z);
		}
		// Updated even while not ready, so camera motion during the wait is never applied
		// afterwards.
		prevCamPos = Camera.main.transform.position;
	}
}
