/*
 * Syncs a player over Photon. The owner sends its pose and velocity, and remote copies place the
 * body in world or parent-local space, hold its velocity, and ease the sprite to hide position
 * jumps.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Transform))]
public class SynchronizePlayer : Photon.MonoBehaviour{
	private MovementController player;
	private bool isRemotePlayer;
	private Vector2 remoteOrigin;
	private Vector2 tempV2 = Vector2.zero;

	private Vector3 lastVelocity;
	private Vector3 spriteOrigin;
	private Vector3 tempPos = Vector3.zero;
	private Vector3 tempSpritePos;
	private float tempZ;

	public bool interpolateSprite = true;
	public float lerpRate = 0.8f;
	public float jumpDist = 2f;
	public bool holdVelocity = true;

	void Awake(){
		// Only copies owned by another client in a networked game are driven by received data.
		isRemotePlayer = (gameObject.tag == "Player" && !gameObject.GetComponent<MovementController>().photonView.isMine
		                  && NetworkManager.instance != null);
		player = gameObject.GetComponent<MovementController>();
		spriteOrigin = player.sprite.transform.localPosition;
		tempZ = player.sprite.transform.localPosition.z;
	}

	void FixedUpdate(){
		if(isRemotePlayer){
			if(holdVelocity){
				// Reapplying the last received velocity every physics step keeps the remote body
				// moving at the sender's rate between updates.
				rigidbody.velocity = lastVelocity;
			}
			if(interpolateSprite){
				InterpolateSprite();
			}
		}
	}

	void Update(){
		if(isRemotePlayer){
			// A sprite farther than jumpDist from its rest offset snaps back in x and y instead of
			// easing.
			if (Vector3.Distance(player.sprite.transform.localPosition, spriteOrigin) > jumpDist) {
				player.sprite.transform.localPosition = new Vector3(spriteOrigin.x,
				                                                    spriteOrigin.y,
				                                                    player.sprite.transform.localPosition.z);
			}
		}
	}

	void InterpolateSprite () {
		tempZ = player.sprite.transform.localPosition.z;
		// With lerpRate 0.8, the sprite covers 80 percent of its remaining offset each physics
		// step.
		tempPos = Vector3.Lerp(player.sprite.transform.localPosition, spriteOrigin, lerpRate);
		player.sprite.transform.localPosition = new Vector3(tempPos.x, tempPos.y, tempZ);
	}

	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
		// Fields are written in this order, and the reading branch takes them in the same order.
		if(stream.isWriting){
			//Send local position
			tempV2 = new Vector2(transform.localPosition.x, transform.localPosition.y);
			stream.SendNext(tempV2);
			//Send local origin
			tempV2 = (transform.parent != null) ? new Vector2(transform.parent.position.x, transform.parent.position.y) : Vector2.zero;
			stream.SendNext(tempV2);
			//Send rotation
			stream.SendNext(transform.rotation.eulerAngles.z);
			//Send local scale
			stream.SendNext(transform.localScale.x);
			//Send velocity
			tempV2 = new Vector2(rigidbody.velocity.x, rigidbody.velocity.y);
			stream.SendNext(tempV2);
		}else{
			tempV2 = (Vector2)stream.ReceiveNext();
			remoteOrigin = (Vector2)stream.ReceiveNext();
			// The sprite's world position is kept so it can be put back after the body moves,
			// letting it ease in rather than jump.
			tempSpritePos = player.sprite.transform.position;
			if(transform.parent != null && remoteOrigin == Vector2.zero){//both we and the other guy on solid ground
				transform.parent = null;
				transform.position = new Vector3(tempV2.x, tempV2.y);

				//constrain sprite interpolation; don't interpolate unless we're on the same local origin
				interpolateSprite = false;
			}else if(transform.parent == null && remoteOrigin != Vector2.zero && player != null){//they're on something, we aren't
				transform.parent = player.FindParent(remoteOrigin);
				transform.position = new Vector3(tempV2.x + remoteOrigin.x, tempV2.y + remoteOrigin.y);
				
				//constrain sprite interpolation; don't interpolate unless we're on the same local origin
				interpolateSprite = false;
			}else{//we're all on the same local origin
				// This branch covers both players unparented, or both parented, where the received
				// local position is applied against our own parent.
				transform.localPosition = new Vector3(tempV2.x, tempV2.y);

				//interpolate sprite!
				interpolateSprite = true;
			}
			transform.rotation = Quaternion.Euler(0, 0, (float)stream.ReceiveNext());
			transform.localScale = new Vector3((float)stream.ReceiveNext(), transform.localScale.y, transform.localScale.z);
			tempV2 = (Vector2)stream.ReceiveNext();
			rigidbody.velocity = new Vector3(tempV2.x, tempV2.y);
			lastVelocity = rigidbody.velocity;
			if(interpolateSprite){
				player.sprite.transform.position = tempSpritePos;
			}
		}
	}
}
