using UnityEngine;

/// <summary>
/// A breakable that takes several hits (punches, lasers) and breaks on the last
/// </summary>
public class Ball : MonoBehaviour {

	public int hitPoints = 3;

	public void damage() {
		hitPoints--;
		if (hitPoints <= 0) {
			Destroy(gameObject);
		}
	}
}
