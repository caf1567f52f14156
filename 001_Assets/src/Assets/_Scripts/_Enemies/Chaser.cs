/*
 * Moves this object toward the nearest Player-tagged object, or toward targetOverride when that is
 * set, or away from it when evade is on. Update refreshes the player list every half second and
 * counts waitTimer down. FindTarget then stores a goal in currTar, and once the wait is over Move
 * steps toward that goal, either through the transform or through rigidbody velocity. Goals are
 * kept within maxMoveDistance of the spawn point, and a negative limit turns that check off.
 */
using UnityEngine;
public class Chaser : MonoBehaviour {

	public float speed = 10;
	public float maxChaseDistance = -1;
	public float maxMoveDistance = -1;
	public bool resetWhenNotChasing = false;
	public float accelRate = -1;
	public bool useVelocity = false;
	public bool faceMoveDir = true;
	public bool evade = false;
	public GameObject targetOverride; // will override the player list
	private GameObject[] playerList;
	private float playerListRefresh = 0.5f;
	public float waitTimer = 0;
	private Vector3 origin;
	private Vector3 currTar;

	// Use this for initialization
	void Start () {
		// Stays empty until the first refresh half a second in, so FindTarget sees no players
		// before then.
		playerList = new GameObject[0];
		origin = this.transform.position;
		if (useVelocity && rigidbody == null) {
			useVelocity = false;
		}
		// Without velocity mode the transform is moved directly, so the rigidbody is frozen to
		// keep physics from moving the object as well.
		if (!useVelocity && rigidbody != null) {
			rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}


	}
	
	// Update is called once per frame
	void Update () {
		if (targetOverride == null) {
			UpdatePlayerList ();
		}
		if (waitTimer > 0) {
			waitTimer -= Time.deltaTime;
		}
		FindTarget ();
		if (waitTimer <= 0) {
			Move ();
		}
	}

	void UpdatePlayerList(){
		playerListRefresh -= Time.deltaTime;
		if (playerListRefresh <= 0) {
			playerList = GameObject.FindGameObjectsWithTag ("Player");
			playerListRefresh = 0.5f;
		}
	}

	void FindTarget(){
		Vector3 targetLocation;
		if (resetWhenNotChasing){
			// This is the goal when no target is in range: back to spawn, or stay in place.
			targetLocation = origin;
		}else {
			targetLocation = this.transform.position;
		}
		bool playerIsClose = false;
		if (targetOverride == null) {
			for(int i = 0; i < playerList.Length; i++){
				if (playerList[i] != null){
					if (Vector3.Distance (this.transform.position, playerList[i].transform.position) < maxChaseDistance || maxChaseDistance < 0){
						if (!playerIsClose){
							targetLocation = playerList[i].transform.position;
							playerIsClose = true;
						}else{
							// targetLocation already holds the nearest player found so far, so
							// this keeps the closest one.
							if(Vector3.Distance (this.transform.position, playerList[i].transform.position ) < Vector3.Distance(this.transform.position ,targetLocation)){
								targetLocation = playerList[i].transform.position;
							}
						}
					}
				}
			}
		}else{
			if (Vector3.Distance (this.transform.position, targetOverride.transform.position) < maxChaseDistance || maxChaseDistance < 0){
				playerIsClose = true;
				targetLocation = targetOverride.transform.position;
			}
		}
		if (playerIsClose && evade) {
			// Mirrors the target through this object, e.g. self at (0,0,0) and player at (3,1,0)
			// gives (-3,-1,0).
			targetLocation = this.transform.position - (targetLocation - this.transform.position);
		} 
		if (maxMoveDistance >= 0 && Vector3.Distance(targetLocation,origin) > maxMoveDistance) {
			Debug.DrawLine(origin, this.transform.position, Color.red);
			// Clamps the goal to the limit sphere, e.g. origin (0,0,0), limit 5 and target
			// (10,0,0) give (5,0,0).
			targetLocation = origin + ((targetLocation - origin).normalized*maxMoveDistance);
		}
		Debug.DrawLine(this.transform.position,targetLocation);
		currTar = targetLocation;
	}

	void Move (){
		Vector3 currLoc = currTar;
		if (useVelocity) {
			Vector3 newVelocity = (currLoc - this.transform.position).normalized*speed;
			if (accelRate < 0) {
				this.rigidbody.velocity = newVelocity;
			} else {
				this.rigidbody.velocity = Vector3.MoveTowards (this.rigidbody.velocity, newVelocity, (accelRate * Time.deltaTime));
			}
		} else {
			this.transform.position = Vector3.MoveTowards (this.transform.position, currLoc, speed * Time.deltaTime);
		}
		if (faceMoveDir){
			// Facing is the right axis scaled by x-scale, so its sign flips with the sprite. When
			// the goal is more than 100 degrees off that, x-scale is negated.
			if (Vector3.Angle((this.transform.right * this.transform.localScale.x), (currLoc - this.transform.position)) > 100){
				this.transform.localScale = Vector3.Scale(this.transform.localScale, new Vector3(-1, 1, 1));
			}
		}
	}
}
