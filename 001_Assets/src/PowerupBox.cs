/*
 * Runs a powerup pickup box. Taking it grants a powerup and hides the box. On the master client it
 * also starts a respawn countdown that shows a box again, and Respawn is mirrored to other clients
 * by RPC.
 */
using UnityEngine;

public class PowerupBox : MonoBehaviour {
	
	public PowerupTypes specificPowerup = PowerupTypes.nothing;
	public bool onContact;
	public ParticleSystem[] myParticles;
	public float respawnTimer;
	public bool punchable = true;
	public bool solid = true;

	private float controlTimer;
	private GameManager gameManager;
	private PowerupsController powerupsController;
	
	void Start () {
		powerupsController = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
		if(solid){
			GetComponent<Collider>().isTrigger = false;
		}
		gameManager = GameManager.instance;
		if(gameManager.IsItCMaster() || (gameManager.powerupPackage == PowerupPackageTypes.pureSkill && !powerupsController.dontRemovePowerups)){
			// The parent is removed, not only this box.
			Destroy(transform.parent.gameObject);
		}
	}
	
	void Update(){
		if(controlTimer > 0f){
			controlTimer -= Time.deltaTime;
		}
		// Zero means idle. A countdown passes below zero only on its last frame, and Respawn then
		// resets it to zero.
		if(respawnTimer < 0f){
			Respawn();
		}
		if(respawnTimer > 0f){
			respawnTimer -= Time.deltaTime;
		}
	}

	public void TakeAPowerup(int playerNum){
		// The two-second controlTimer makes repeat pickups within that window do nothing.
		if(controlTimer <= 0f){
			//stat tracking
			if(NetworkManager.playersIControl[playerNum]){
				StatTracker.ModStat("numPowerup", 1);
			}
			gameManager.playerStats[playerNum].numPowerup++;

			controlTimer = 2f;
			renderer.enabled = false;
			collider.enabled = false;
			foreach(ParticleSystem p in myParticles){
				p.maxParticles = 0;
			}
			//don't run it if I'm not master... the master gets my powerup for me!
			if(PhotonNetwork.isMasterClient || !GameObject.Find("_NetworkManager")){
				powerupsController.GetAPowerup(playerNum, specificPowerup, 0f, false);
			}
			if(PhotonNetwork.isMasterClient){
				// In modes 2 and 3 the countdown goes on the box returned by GetAFreePowerup
				// rather than on this one.
				if(gameManager.gameMode == 2 || gameManager.gameMode == 3){
					powerupsController.GetAFreePowerup().respawnTimer = powerupsController.respawnSeconds;
				}else{
					respawnTimer = powerupsController.respawnSeconds;
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other){
		if(onContact && other.gameObject.tag == "Player"){
			TakeAPowerup(other.GetComponent<MovementController>().playerNum);
		}
	}

	[RPC]
	public void Hide(){
		renderer.enabled = false;
		collider.enabled = false;
		foreach(ParticleSystem p in myParticles){
			p.maxParticles = 0;
		}
		// Only the master rebroadcasts, so clients that receive the call run it locally without
		// sending it on.
		if(PhotonNetwork.isMasterClient){
			PhotonView.Get(this).RPC("Hide", PhotonTargets.Others);
		}
	}

	[RPC]
	public void Respawn(){
		respawnTimer = 0;
		renderer.enabled = true;
		collider.enabled = true;
		foreach(ParticleSystem p in myParticles){
			p.maxParticles = 2;
		}
		if(PhotonNetwork.isMasterClient){
			PhotonView.Get(this).RPC("Respawn", PhotonTargets.Others);
		}
	}
}
