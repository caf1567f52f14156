using UnityEngine;

public class RuntimeTransparency : MonoBehaviour {
	public float alpha;

	SpriteRenderer sprite;
	Color lastColor;

	// Use this for initialization
	void Start () {
		sprite = GetComponent<SpriteRenderer>();

		Color start = sprite.color;
		start.a = alpha;
		sprite.color = start;

		lastColor = start;
	}
	
	// Update is called once per frame
	void Update () {
		if (lastColor != sprite.color) {
			Color start = sprite.color;
			start.a = alpha;
			sprite.color = start;

			lastColor = start;
		}
	}
}
