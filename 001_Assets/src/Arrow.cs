/*
 * Orients a flying arrow along its velocity. On impact it passes through some objects, destroys a
 * player or breakable, or sticks in place.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {

	bool moving;
	bool hitPlayer;
	Vector3 savedPos = Vector3.zero;
	Vector3 savedAngle = Vector2.zero;

	void Update () {
		if(rigidbody != null){
			// A kill on the previous frame may have pushed the arrow during that contact, so the
			// pose saved then is restored to keep it on course.
			if(hitPlayer){
				transform.position = savedPos;
				transform.eulerAngles = savedAngle;
				hitPlayer = false;
			}

			savedPos = transform.position;
			savedAngle = transform.eulerAngles;

			// Zero horizontal velocity leaves rotation and moving unchanged, so an arrow with no
			// sideways speed is not armed.
			if(rigidbody.velocity.x > 0f){
				transform.eulerAngles = new Vector3(0f, 0f, -Vector3.Angle(Vector3.up, rigidbody.velocity));
				moving = true;
			}else if(rigidbody.velocity.x < 0f){
				transform.eulerAngles = new Vector3(0f, 0f, -Vector3.Angle(Vector3.down, rigidbody.velocity));
				moving = true;
			}
		}
	}

	void OnCollisionEnter(Collision collision){
		if(collision.gameObject.tag == "Finish" || collision.gameObject.tag == "Powerup" || collision.gameObject.tag == "Color Platform"){
			Physics.IgnoreCollision(collider, collision.collider);
		}else if((collision.gameObject.tag == "Player" && moving &&
		          collision.gameObject.GetComponent<MovementController>().playerNum != GetComponent<Destroyer>().dontKillNumber) || 
		         collision.gameObject.tag == "Breakable"){
			Physics.IgnoreCollision(collider, collision.collider);
			GetComponent<Destroyer>().DestroyThis(collision);
			hitPlayer = true;
		}else if(moving){
			moving = false;

			Destroy(rigidbody);

			foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player"))  {
				Physics.IgnoreCollision(collider, player.collider, false);
			}
		}
	}

}
