/*
 * Turns a trail to match its parent player's facing and shortens the trail to nothing over a set
 * time once Initialize has been called.
 */
using UnityEngine;
using System.Collections;

public class ParticleDeath : MonoBehaviour {

	bool lookingRight;
	bool started;
	bool initialized;
	bool longerEffect;
	float originalTime;
	float deathTime;
	float t;

	IEnumerator Start(){
		originalTime = GetComponent<TrailRenderer>().time;
		// Start waits for both a parent and an Initialize call, so Initialize may come before or
		// after Start.
		while(transform.parent == null){
			yield return new WaitForSeconds(0.01f);
		}
		lookingRight = transform.parent.GetComponent<MovementController>().IsLookingRight();

		if(lookingRight){
			transform.Rotate(Vector3.up, -90f);
		}else{
			transform.Rotate(Vector3.up, 90f);
		}
		while(!initialized){
			yield return new WaitForSeconds(0.01f);
		}
		started = true;
	}

	void Update(){
		if(started){
			bool prevLook = lookingRight;
			if(transform.parent != null){
				lookingRight = transform.parent.GetComponent<MovementController>().IsLookingRight();
			}
			if(prevLook != lookingRight){
				transform.Rotate(Vector3.up, -180f);
			}
			// t reaches 1 after deathTime seconds, and Lerp clamps the trail time at zero from
			// then on.
			t += Time.deltaTime / deathTime;
			if(longerEffect){
				GetComponent<TrailRenderer>().time = Mathf.Lerp(originalTime*1000f, 0f, t);
			}else{
				GetComponent<TrailRenderer>().time = Mathf.Lerp(originalTime, 0f, t);
			}
		}
	}

	public void Initialize(float time, bool shortTime){
		deathTime = time;
		// Short mode doubles the duration and starts the trail at 1000 times its time, so
		// Initialize(0.5, true) fades it over 1 second.
		if(shortTime){
			deathTime *= 2f;
		}
		initialized = true;
		longerEffect = shortTime;
	}

}
