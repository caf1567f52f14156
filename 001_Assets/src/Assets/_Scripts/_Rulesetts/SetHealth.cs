/*
 * Sets health on each Player-tagged object's MovementController to targetHealth on the first frame
 * that finds any players, then destroys itself on the next frame.
 */
using UnityEngine;

public class SetHealth : MonoBehaviour {

	public int targetHealth = 3;
	private GameObject[] playerList;
	
	// Use this for initialization
	void Start () {
		playerList = new GameObject[0];
	}
	
	// Update is called once per frame
	void Update () {
		// Frames that find no players leave the list empty and retry.
		if (playerList.Length == 0) {
			playerList = GameObject.FindGameObjectsWithTag ("Player");
			foreach(GameObject curr in playerList){
				MovementController movementofplayer = curr.GetComponent<MovementController>();
				if (movementofplayer != null){
					movementofplayer.health = targetHealth;
				}
			}
		} else {
			Destroy(this.gameObject);
		}
	}
}
