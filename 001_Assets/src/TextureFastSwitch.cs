using UnityEngine;

/// <summary>
/// Cycles the renderer's texture through its list, one a frame (a powerup icon, a glitch effect)
/// </summary>
public class TextureFastSwitch : MonoBehaviour {

	public Texture[] textures;

	private int current;

	void Update () {
		if (textures.Length > 0) {
			// The first frame shows index 1, and an empty list leaves the texture unchanged.
			current = (current + 1) % textures.Length;
			renderer.material.mainTexture = textures[current];
		}
	}
}
