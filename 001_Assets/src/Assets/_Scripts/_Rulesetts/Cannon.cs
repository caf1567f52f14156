/*
 * On each press of the 3 key, once the cooldown has run out, spawns launchedObject two units along
 * the up axis and adds strength along that axis to its velocity.
 */
using UnityEngine;

public class Cannon : MonoBehaviour {

	public GameObject launchedObject;
	public float strength;
	public float cooldownSeconds;
	private float timer;

	// Update is called once per frame
	void Update () {
		if (timer > 0) {
			timer -= Time.deltaTime;
		} 

		if (Input.GetKeyDown (KeyCode.Alpha3) && timer <= 0) {
			GameObject temp = (GameObject)Instantiate (launchedObject, transform.position + transform.up * 2.0f, transform.rotation);
			temp.rigidbody.velocity += transform.up * strength;
			timer = cooldownSeconds;
		}
	}
}
