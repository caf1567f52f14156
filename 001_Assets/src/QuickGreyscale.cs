using UnityEngine;

/// <summary>
/// On the main camera, enabled by the greyscale powerup: the picture goes grey (drawing is not simulated)
/// and the sound thins through the camera's high-pass filter, which the powerup's end turns off again
/// </summary>
public class QuickGreyscale : MonoBehaviour {

	void Update () {
		// This runs every frame, so turning the filter off only lasts while this component is
		// disabled.
		AudioHighPassFilter filter = GetComponent<AudioHighPassFilter>();
		if (filter) {
			filter.enabled = true;
		}
	}
}
