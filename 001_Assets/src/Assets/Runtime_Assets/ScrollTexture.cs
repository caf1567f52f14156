/*
 * Tiles the material's main texture to the object's size and scrolls its offset each frame. Start
 * sets tiling and offset. Update moves the offset, and re-tiles on scale edits only when debug is
 * on. On a Laser, LaserScale re-tiles to the laser's length instead.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour {

	public Vector2 scale = new Vector2(1, 1);
	public Vector2 startOffset = new Vector2(0, 0);
	public Vector2 speed = new Vector2(0, 0);
	public Color colorOverride = Color.clear;
	public bool debug;

	Vector2 prevScale;
	Vector2 currOffset;
	Vector2 texScale;

	bool isLaser;
	Laser laser;
	float lastLength;

	// Use this for initialization
	void Start () {
		Vector2 newScale = Vector2.one;
		if (scale.x != 0) {
			// Repeats per axis equal world size over scale, e.g. lossyScale.x 4 and scale.x 2 give
			// 2 repeats; a zero scale keeps the material's tiling.
			newScale.x = transform.lossyScale.x/scale.x;
		}
		else { newScale.x = renderer.material.GetTextureScale("_MainTex").x;}

		if (scale.y != 0) {
			newScale.y = transform.lossyScale.y/scale.y;
		}
		else { newScale.y = renderer.material.GetTextureScale("_MainTex").y;}

		if (colorOverride != Color.clear) {
			renderer.material.color = colorOverride;
		}
		
		laser = gameObject.GetComponent<Laser>();
		isLaser = laser != null;

		renderer.material.SetTextureScale ("_MainTex", newScale);
		renderer.material.SetTextureOffset ("_MainTex", startOffset);
		currOffset = startOffset;
		texScale = newScale;
		prevScale = scale;
	}
	
	// Update is called once per frame
	void Update () {
		// Dividing by scale keeps speed in world units, e.g. speed.x 1 and scale.x 2 move 0.5 per
		// second; texScale, fixed in Start, covers zero scale.
		currOffset += new Vector2(speed.x/((scale.x != 0) ? scale.x : texScale.x), speed.y/((scale.y != 0) ? scale.y : texScale.y )) * Time.deltaTime;
		renderer.material.SetTextureOffset("_MainTex", currOffset);
		if (debug && prevScale != scale && !isLaser) {
			Vector2 newScale = Vector2.one;
			if (scale.x != 0) {
				newScale.x = transform.lossyScale.x/scale.x;
			}
			else { newScale.x = renderer.material.GetTextureScale("_MainTex").x;}

			if (scale.y != 0) {
				newScale.y = transform.lossyScale.y/scale.y;
			}
			else { newScale.y = renderer.material.GetTextureScale("_MainTex").y;}
			renderer.material.SetTextureScale("_MainTex", newScale);
			prevScale = scale;
		}
		if (isLaser) {
			LaserScale();
		}
	}

	void LaserScale() {
		// Laser length sets the x tiling, and y uses 1/scale.y, so the texture fits the laser beam
		// rather than the transform.
		if (prevScale != scale || lastLength != laser.length) {
			Vector2 newScale = Vector2.one;
			if (scale.x != 0) {
				newScale.x = laser.length/scale.x;
			}
			else { newScale.x = renderer.material.GetTextureScale("_MainTex").x;}

			if (scale.y != 0) {
				newScale.y = 1/scale.y;
			}
			else { newScale.y = renderer.material.GetTextureScale("_MainTex").y;}
			renderer.material.SetTextureScale("_MainTex", newScale);
			prevScale = scale;
			lastLength = laser.length;
		}
	}
}
