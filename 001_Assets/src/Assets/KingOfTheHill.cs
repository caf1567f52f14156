/*
 * Runs a king-of-the-hill round. Trigger callbacks flag which player numbers stand in the hill,
 * and while exactly one does, that player's countdown runs down, shows on the counter and tints
 * both auras; reaching zero scores the win and starts a transition. Offline or on the master
 * client, this instance owns the timers and pushes counter changes through GameManager.SyncKotH,
 * while UpdateHill writes incoming values. It also respawns players after the delay set by
 * PlayerDies. A sweep every 0.2 seconds drops hill flags for players no longer in the scene.
 */
using UnityEngine;

public class KingOfTheHill : MonoBehaviour {

	/// <summary>
	/// Start picks one of these two win times for every player: the 6To9 value when more than five
	/// Player-tagged objects exist at start.
	/// </summary>
	public float secondsToWinIf2To5;
	public float secondsToWinIf6To9;
	public float secondsToRespawn = 10;
	
	public ColoredObject aura1;
	public ColoredObject aura2;
	public GameObject counter;
	public GameObject transition;
	public GameObject respawnAnimation;
	
	/// <summary>
	/// Raised by OnTriggerEnter, lowered by OnTriggerExit and by the absent-player sweep in Update.
	/// </summary>
	private int onHillNum;
	/// <summary>
	/// Each array is indexed by MovementController.playerNum, so valid numbers are 0 to 8.
	/// </summary>
	private float[] playerTimers = new float[9];
	private bool[] playersOnHill = new bool[9];
	private bool[] existingPlayers = new bool[9];
	/// <summary>
	/// A value above zero means that player is waiting to respawn.
	/// </summary>
	private float[] deathCountdowns = new float[9];
	private int[] localControllers = new int[9];
	private Color auraColor;
	private bool finished;
	private GameManager gameManager;
	
	private bool won;
	
	/// <summary>
	/// Starts at zero, so the first Update already runs the sweep.
	/// </summary>
	private float checkCountdown;
	
	private GameObject[] spawns;
	private PlayerSpawner playerSpawner;
	private PowerupsController powerupsController;
	
	private TextMesh counterText;
	
	// Use this for initialization
	void Start () {
		gameManager = GameManager.instance;
		
		playerSpawner = gameManager.GetComponent<PlayerSpawner>();
		powerupsController = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
		
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		
		spawns = GameObject.FindGameObjectsWithTag("Spawnpoint");
		
		for (int i = 0; i < 9; i++) {
			playerTimers[i] = secondsToWinIf2To5;
			if (players.Length > 5) {
				playerTimers[i] = secondsToWinIf6To9;
			}
			playersOnHill[i] = false;
			existingPlayers[i] = false;
			localControllers[i] = 0;
		}
		counterText = counter.GetComponent<TextMesh>();
	}
	
	// Update is called once per frame
	void Update () {
		GameObject p;
		MovementController mc = null;
		for (int i = 0; i < 9; i++) {
			// Respawn fires only on the frame the countdown crosses zero, because later frames
			// fail the above-zero check.
			if (deathCountdowns[i] > 0) {
				deathCountdowns[i] -= Time.deltaTime;
				if (deathCountdowns[i] <= 0) {
					int spawnNum = Random.Range(0, spawns.Length);
					if (NetworkManager.instance) {
						// Online, only the instance controlling player i spawns it. The buffered
						// SyncPlayerNum RPC also gives the player number to clients that join
						// later.
						if (NetworkManager.playersIControl[i]) {
							p = PhotonNetwork.Instantiate("Prefabs/Player", spawns[spawnNum].transform.position, Quaternion.identity, 0); 
							mc = p.GetComponent<MovementController>();
							mc.playerNum = i;
							// Offsets depth per player, e.g. player 3 gives 3 / 50 = 0.06.
							mc.MoveSpriteInZ(i / 50f);
							GameObject ra = (GameObject) Instantiate(respawnAnimation, spawns[spawnNum].transform.position, Quaternion.identity);
							ra.GetComponent<SpriteRenderer>().color = gameManager.GetComponent<CostumesManager>().GetColor(i);
							
							mc.photonView.RPC("SyncPlayerNum", PhotonTargets.OthersBuffered, i, true);
							p.GetComponent<PlayerInput>().SetLocalNum(localControllers[i]);
							// The new player's controls follow whatever inversion state is active
							// when it spawns.
							if (powerupsController.Inversed()) {
								p.GetComponent<PlayerInput>().ShakeControls();
							} else {
								p.GetComponent<PlayerInput>().NormalControls();
							}
						}
					} else {
						p = (GameObject)Instantiate(playerSpawner.playerObject, spawns[spawnNum].transform.position, Quaternion.identity);
						if (powerupsController.Inversed()) {
							p.GetComponent<PlayerInput>().ShakeControls();
						} else {
							p.GetComponent<PlayerInput>().NormalControls();
						}
						mc = p.GetComponent<MovementController>();
						mc.playerNum = i;
						mc.MoveSpriteInZ(i / 50f);
						GameObject ra = (GameObject) Instantiate(respawnAnimation, spawns[spawnNum].transform.position, Quaternion.identity);
						ra.GetComponent<SpriteRenderer>().color = gameManager.GetComponent<CostumesManager>().GetColor(i);
					}
					// Runs on every instance, including those that did not spawn the player, so
					// the alive list and platforms stay current everywhere.
					gameManager.playersAlive[i] = true;
					foreach(Platform plat in FindObjectsOfType<Platform> ()){
						plat.RefreshPlayerList();
					}
				}
			}
		}
		
		// Only a lone player scores. With an empty or contested hill, the counter is hidden and
		// the auras turn white.
		if (onHillNum == 1) {
			int playerOnHill = 0;
			// With no flag set, this stays at 0.
			for (int i = 0; i < 9; i++) {
				if (playersOnHill[i]) playerOnHill = i;
			}
			auraColor = gameManager.GetComponent<CostumesManager>().GetColor(playerOnHill);
			
			counterText.color = auraColor;
			
			if (!NetworkManager.instance || PhotonNetwork.isMasterClient) {			
				string oldText = counterText.text;
				// Shows the time rounded up, e.g. 2.3 gives 3 and 0.4 gives 1. A sync goes out
				// only when that text changes, which is about once a second, and it carries the
				// time before this frame's decrement.
				counterText.text = ((int)playerTimers[playerOnHill] + 1).ToString();
				if (oldText != counterText.text) gameManager.SyncKotH(counterText.text, playerOnHill, playerTimers[playerOnHill]);
				playerTimers[playerOnHill] -= Time.deltaTime;
			}
			counter.GetComponent<MeshRenderer>().enabled = true;
			// On non-master clients the timer changes only through UpdateHill, so this check uses
			// the synced value.
			if (playerTimers[playerOnHill] <= 0) {
				
				// The won flag keeps the sound, stats and score to a single run.
				if (!won) {
					SoundManager.Play ("GUI/Win", false, 1f, true);
					StatTracker.ModStat ("numComplete", 1);
					if (NetworkManager.playersIControl[playerOnHill]) {
						for (int i = 0; i < 9; i++) {
							// A local winner earns this when any other player's timer was at or
							// below one second.
							if (playerTimers[i] <= 1 && i != playerOnHill) {
								AchievementTracker.CompleteAchievement("usurper");
							}
						}
					}
					gameManager.updateScore(playerOnHill, 1, false);
					powerupsController.NoMoreTimeScale();
					Time.timeScale = 1f;
					
					won = true;
				}
				
				// The finished flag, set in CreateTransition, limits the transition to one call on
				// the owning instance.
				if (!NetworkManager.instance || PhotonNetwork.isMasterClient) {
					if (!finished) {
						CreateTransition(playerOnHill);
					}
				}
			}
		} else {
			counter.GetComponent<MeshRenderer>().enabled = false;
			auraColor = Color.white;
		}
		
		if (checkCountdown <= 0) {
			checkCountdown = 0.2f;
			GameObject[] playersInMap = GameObject.FindGameObjectsWithTag("Player");
			foreach (GameObject player in playersInMap) {
				// Marks every player number currently present in the scene.
				if (player.GetComponent<MovementController>()) existingPlayers[player.GetComponent<MovementController>().playerNum] = true;
			}
			for (int i = 0; i < 9; i++) {
				// A player flagged on the hill but absent from the scene is unflagged and
				// uncounted.
				if (playersOnHill[i] && !existingPlayers[i]) {
					playersOnHill[i] = false;
					onHillNum--;
				}
				// Cleared so the next sweep starts fresh.
				existingPlayers[i] = false;
			}
		} else {
			checkCountdown -= Time.deltaTime;
		}
		
		aura1.ChangeColor(auraColor);
		aura2.ChangeColor(auraColor);
	}
	
	void OnTriggerEnter (Collider other) {
		if (other.gameObject.tag == "Player") {
			if (other.gameObject.GetComponent<MovementController>()) {
				playersOnHill[other.gameObject.GetComponent<MovementController>().playerNum] = true;
				onHillNum++;
			}
		}
	}
	
	void OnTriggerExit (Collider other) {
		if (other.gameObject.tag == "Player") {
			if (other.gameObject.GetComponent<MovementController>()) {
				playersOnHill[other.gameObject.GetComponent<MovementController>().playerNum] = false;
				onHillNum--;
			}
		}
	}
	
	/// <summary>
	/// Sets the respawn delay. Also stores the local controller, which only the networked respawn
	/// path reads.
	/// </summary>
	public void PlayerDies (int player, int playerLocalController) {
		deathCountdowns[player] = secondsToRespawn;
		localControllers[player] = playerLocalController;
	}
	
	private void CreateTransition(int player) {
		finished = true;
		GameManager.instance.CreateTransition(player, -1, "", false, 0 );
	}
	
	/// <summary>
	/// Writes a counter text and timer value in the form SyncKotH sends them. It plays the win
	/// sound when the time has run out.
	/// </summary>
	public void UpdateHill(string numberString, int playerOnHill, float playerOnHillTime) {
		counterText.text = numberString;
		playerTimers[playerOnHill] = playerOnHillTime;
		if (playerOnHillTime <= 0) {
			SoundManager.Play ("GUI/Win", false, 1f, true);
		}
	}
}
