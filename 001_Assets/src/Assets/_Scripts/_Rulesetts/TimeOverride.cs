using UnityEngine;

public class TimeOverride : MonoBehaviour {

	public bool blocked = false;
	public float timeModifier = 1;

	StartingGrid startingGrid;

	// Use this for initialization
	void Start () {
		startingGrid = FindObjectOfType <StartingGrid> ();
	}
		
	// Update is called once per frame
	void Update () {
		if (startingGrid && startingGrid.CountdownOver () && !blocked) {
			Time.timeScale = timeModifier;
		}
	}
}
