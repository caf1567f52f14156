using UnityEngine;

/// <summary>
/// A breakable that takes several hits (punches, lasers) and breaks on the last
/// </summary>
public class Ball : MonoBehaviour {

	public int hitPoints = 3;
	public float invulnerableSeconds = 0.5f;	//A punch or a laser touches it every frame: one hit counts while this lasts

	private float safeUntil;

	public void damage() {
		if (Time.timeSinceLevelLoad < safeUntil) {
			return;
		}
		safeUntil = Time.timeSinceLevelLoad + invulnerableSeconds;
		// With 3 points and 0.5 s, at least 1 s passes between the first and the breaking hit.
		hitPoints--;
		if (hitPoints <= 0) {
			Destroy(gameObject);
		}
	}
}
