/*
 * Shows a countdown, then drops the bomb, which explodes on its first collision, kills players in
 * three widening rings and then removes itself.
 */
using UnityEngine;
using System.Collections;

public class Bomb : MonoBehaviour {

	public GameObject explosion;
	public GameObject countdownPrefab;

	public float detonationTime = 1f;

	bool exploding;
	GameObject countdownObject;
	int prevNumber;

	// Use this for initialization
	void Start () {
		// Until the countdown ends, the bomb floats half transparent with its colliders off.
		prevNumber = 0;
		rigidbody.useGravity = false;
		GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,0.5f);
		foreach(Collider c in GetComponents<Collider>()){
			c.enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {
		// The timer runs 2.5 times faster than real time, so each digit lasts 0.4 seconds.
		detonationTime -= Time.deltaTime * 2.5f;
		if(detonationTime < 0f){
			rigidbody.useGravity = true;
			GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,1f);
			foreach(Collider c in GetComponents<Collider>()){
				c.enabled = true;
			}
		}
		// Whenever the rounded-up timer changes, the old label is replaced and the timer snaps to
		// the new integer. A start of 3 shows 3, 2 and 1, and reaching zero shows nothing.
		if(Mathf.CeilToInt(detonationTime) != prevNumber){
			prevNumber = Mathf.CeilToInt(detonationTime);
			if(countdownObject != null){
				Destroy(countdownObject);
			}
			if(detonationTime > 0f){
				detonationTime = prevNumber;

				countdownObject = (GameObject)Instantiate(countdownPrefab, transform.position + new Vector3(0f, 2.75f, -6f), transform.rotation);
				countdownObject.GetComponent<TextMesh>().text = Mathf.Ceil(detonationTime).ToString();
			}
		}
	}

	void OnCollisionEnter(Collision collision){
		if(!exploding){
			StartCoroutine("Explosion");
		}
	}

	IEnumerator Explosion(){
		exploding = true;
		GetComponentInChildren<SpriteRenderer>().enabled = false;
		Instantiate(explosion, transform.position, transform.rotation);
		SoundManager.Play("Colourmaster/BombExplode", false, 1f, false);

		// The kill radius widens from 1.7 to 5.7 over 0.25 seconds.
		KillInRadius(1.7f);
		yield return new WaitForSeconds(0.15f);
		KillInRadius(4f);
		yield return new WaitForSeconds(0.1f);
		KillInRadius(5.7f);

		yield return new WaitForSeconds(0.6f);
		Destroy(gameObject);
	}

	void KillInRadius(float radius){

		// Casting from 20 units behind along +z finds colliders within the radius of the bomb's
		// x-y position.
		RaycastHit[] playerHits = Physics.SphereCastAll(new Ray(transform.position + (Vector3.back * 20f), 
		                                                        Vector3.forward), radius);
		
		foreach(RaycastHit r in playerHits){
			MovementController p;
			if(p = r.collider.gameObject.GetComponent<MovementController>()){
				// The angle runs from up to the player's offset, is signed by the offset's x, and
				// is converted to radians, so a player straight to the right gets π/2.
				float angleOfEffect = (Vector3.Angle(Vector3.up, p.transform.position - transform.position) * 
				              Mathf.Sign(Vector3.Dot(Vector3.back, Vector3.Cross(Vector3.up, p.transform.position - transform.position))))
					* Mathf.PI / 180f;
				p.Kill(p.transform.position, angleOfEffect, false, false, false, false, false);
			}
		}
	}

}
