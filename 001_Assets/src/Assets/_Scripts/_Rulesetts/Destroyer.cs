using UnityEngine;

public class Destroyer : MonoBehaviour {
	public GameObject justKillThisObject;
	public int dontKillNumber = -1;
	public GameObject[] dontKillAnyOfThesePlox;
	public bool justKillPlayers = false;
	public bool alsoKillBreakable = false;
	public bool justInMovement = false;
	public float angle = 0.0f;
	void OnCollisionStay(Collision collision) {
		if (justKillPlayers == false && justKillThisObject == null) {
			TryToDestroyThis(collision.gameObject);
		} else if (justKillThisObject != null && collision.gameObject == justKillThisObject) {
			TryToDestroyThis(justKillThisObject);
		} else {
			if(alsoKillBreakable && (collision.gameObject.tag == "Breakable")){
				if(!justInMovement || (rigidbody != null && Vector3.Magnitude(rigidbody.velocity) > 0.1f)){//I mean, if it's not moving, it's not going to kill them anyways
					TryToDestroyThis(collision.gameObject);
				}
			}
			if (collision.gameObject.tag == "Player" && collision.gameObject.GetComponent<MovementController>().playerNum != dontKillNumber) {
				if(!justInMovement || (rigidbody != null && Vector3.Magnitude(rigidbody.velocity) > 0.1f)){//I mean, if it's not moving, it's not going to kill them anyways
					collision.gameObject.GetComponent<MovementController>().Kill(collision.transform.position, angle, false, false, false, false, false);
				}
			}
		}
	}
	void OnTriggerStay(Collider collision) {
		if (justKillPlayers == false && justKillThisObject == null) {
			TryToDestroyThis(collision.gameObject);
		} else if (justKillThisObject != null && collision.gameObject == justKillThisObject) {
			TryToDestroyThis(justKillThisObject);
		} else {
			if(alsoKillBreakable && (collision.gameObject.tag == "Breakable")){
				if(!justInMovement || (rigidbody != null && Vector3.Magnitude(rigidbody.velocity) > 0.1f)){//I mean, if it's not moving, it's not going to kill them anyways
					TryToDestroyThis(collision.gameObject);
				}
			}
			if (collision.gameObject.tag == "Player" && collision.gameObject.GetComponent<MovementController>().playerNum != dontKillNumber) {
				if(!justInMovement || (rigidbody != null && Vector3.Magnitude(rigidbody.velocity) > 0.1f)){//I mean, if it's not moving, it's not going to kill them anyways
					collision.gameObject.GetComponent<MovementController>().Kill(collision.transform.position, angle, false, false, false, false, false);
				}
			}
		}
	}
	public void DestroyThis(Collision collision) {
		if (justKillPlayers == false) {
			TryToDestroyThis(collision.gameObject);
		} else {
			if(alsoKillBreakable && (collision.gameObject.tag == "Breakable")){
				if(!justInMovement || (rigidbody != null && Vector3.Magnitude(rigidbody.velocity) > 0.1f)){//I mean, if it's not moving, it's not going to kill them anyways
					TryToDestroyThis(collision.gameObject);
				}
			}
			if (collision.gameObject.tag == "Player" && collision.gameObject.GetComponent<MovementController>().playerNum != dontKillNumber) {
				if(!justInMovement || (rigidbody != null && Vector3.Magnitude(rigidbody.velocity) > 0.1f)){//I mean, if it's not moving, it's not going to kill them anyways
					collision.gameObject.GetComponent<MovementController>().Kill(collision.transform.position, angle, false, false, false, false, false);
				}
			}
		}
	}

	public void TryToDestroyThis(GameObject desutroya){
		bool dontDestroyDis = false;
		foreach(GameObject safe in dontKillAnyOfThesePlox){
			if(safe == desutroya){
				dontDestroyDis = true;
			}
		}
		if (dontDestroyDis == false){
			Destroy(desutroya);
		}
	}
}
