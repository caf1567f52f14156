using UnityEngine;

/// <summary>
/// Debug read-out on this object's TextMesh: frames a second, and a counter code may change (the master counts down its full sends)
/// </summary>
public class FPSDisplay : MonoBehaviour {

	public static int counter;

	private int frames;
	private float since;

	void Update () {
		frames++;
		if (Time.realtimeSinceStartup - since >= 1f) {
			GetComponent<TextMesh>().text = frames + " fps  " + counter;
			frames = 0;
			since = Time.realtimeSinceStartup;
		}
	}
}
