/*
 * Tallies collected items toward targetCount and starts the level transition for the scoring
 * player when the tally reaches it. When a TextMesh is on the same object, it attaches itself to
 * the main camera and shows the tally as current/target.
 */
using UnityEngine;

public class Counter : MonoBehaviour {
	
	public int currentCount;
	public int targetCount = 10;
	public GameObject transition;
	public GameObject particle;
	TextMesh textMesh;


	// Use this for initialization
	void Start () {
		textMesh = GetComponent<TextMesh> ();
		if (textMesh != null) {
			transform.parent = Camera.main.transform;
			textMesh.text = currentCount + "/" + targetCount;
		}
	}
	
	public void ModCount(int i = 1, int player = 0){
		// Once the target is reached, further calls do nothing. An increment can still overshoot,
		// e.g. 9 + 2 shows 11/10.
		if (currentCount < targetCount) {
			if (particle) {
				GameObject pEffect = (GameObject)Instantiate (particle, transform.position + Vector3.back, Quaternion.identity);
				pEffect.transform.parent = Camera.main.transform;
			}
			currentCount += i;

			if (currentCount >= targetCount) {
				SoundManager.Play ("GUI/Win", false, 1f, true);
				CreateTransition (player);
			}
			if (textMesh != null) {
				textMesh.text = currentCount + "/" + targetCount;
			}
		}
	}

	void CreateTransition(int player = 0){
		GameManager.instance.CreateTransition (player);
	}
}
