/*
 * A pickup that, while a Player stays in its trigger, adds one to the scene's Counter for that
 * player. It then either hides itself for respawnTime seconds or, when respawnTime is not
 * positive, destroys itself. Update counts the timer down and shows the pickup again when it
 * expires.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {

	public float respawnTime;
	public GameObject particle;
	private bool enabled = true;
	private float respawnTimer;
	private Counter counter;

	// Use this for initialization
	void Start () {
		counter = FindObjectOfType <Counter>();
	}
	
	// Update is called once per frame
	void Update () {
		if (respawnTimer > 0) {
			respawnTimer -= Time.deltaTime;
			if (respawnTimer <= 0) {
				ToggleEnabled(true);
			}
		}
	}

	private void OnTriggerStay(Collider other){
		if (enabled && other.tag == "Player"){
			if(respawnTime > 0){
				respawnTimer = respawnTime;
				ToggleEnabled(false);
			}else{
				// Clearing the flag blocks more pickups while the object waits for Destroy to take
				// effect.
				enabled = false;
				Destroy(this.gameObject);
			}

			// Sound, particle and scoring happen only when a Counter was found at Start.
			if(counter != null){
				SoundManager.Play("GUI/Coin1");
				if(particle != null){
					Instantiate(particle,transform.position,Quaternion.identity);
				}
				counter.ModCount(1, other.gameObject.GetComponent<MovementController>().playerNum);
			}
		}
	}

	private void ToggleEnabled(bool newEnabled){
		enabled = newEnabled;
		if(collider!=null){collider.enabled = newEnabled;}
		if(renderer!=null){renderer.enabled = newEnabled;}
	}


}
