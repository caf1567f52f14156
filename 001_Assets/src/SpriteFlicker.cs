using UnityEngine;

/// <summary>
/// Once enabled, waits startAfter seconds and then blinks the renderer every flickerTime seconds
/// </summary>
public class SpriteFlicker : MonoBehaviour {

	public float flickerTime = 0.1f;
	[HideInInspector] public float startAfter;

	private float timer;

	void Update () {
		timer += Time.deltaTime;
		if (timer >= startAfter) {
			// Even periods show and odd ones hide. With flickerTime 0.1, 0.15 s past startAfter
			// falls in period 1, so the renderer is hidden.
			renderer.enabled = Mathf.FloorToInt((timer - startAfter) / flickerTime) % 2 == 0;
		}
	}
}
