/*
 * Handles a Player-tagged object reaching this trigger: plays the win sound, flags LevelManager,
 * scores the player and credits survival time. Outside game mode 4 it also resets time scale and
 * starts the level transition. In game mode 4 the checkpoint stays live, and each arriving player
 * is destroyed after the first one is recorded.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {

	public GameObject transition;
	public GameObject burst;
	private GameManager gameManager;
	private LevelManager levelManager;
	private bool checkpointReached;
	public string forceLevel = string.Empty;

	// Use this for initialization
	void Start () {
		gameManager = GameManager.instance.GetComponent<GameManager> ();
		levelManager = GameObject.Find ("_LevelManager").GetComponent<LevelManager> ();
	}
	
	void OnTriggerEnter(Collider other){
		if (!checkpointReached) {
			int gamepad = InputParser.GetGamePad ();
			if (gamepad == -1) {gamepad = 0;}//just basically forcing it to be 0 since it errors
			if (other.tag == "Player") {
				// In game mode 4, the player whose number matches the current gamepad index is
				// ignored.
				if (gameManager.gameMode != 4 || (other.GetComponent<MovementController> ().playerNum != gamepad)) {
					SoundManager.Play ("GUI/Win");
					levelManager.checkpointReached = true;
					MovementController mc = (MovementController)other.GetComponent (typeof(MovementController));
					gameManager.updateScore (mc.playerNum, 1);
					// For each of the nine slots with a live entry and collider, adds whole
					// seconds since level load to timeAlive, e.g. 42.7 s adds 42.
					for (int i = 0; i < 9; i++) {
						if (Platform.playerData [i] != null && Platform.playerData [i].collider != null) {
							gameManager.playerStats [i].timeAlive += Mathf.FloorToInt (Time.timeSinceLevelLoad);
						}
					}
					if (mc.getStunned ()) {
						AchievementTracker.CompleteAchievement ("stuns");
					}

					if (gameManager.gameMode != 4) {
						// Setting this before the transition makes later entries do nothing.
						checkpointReached = true;
						if (levelManager.GetComponent<PowerupsController> () != null) {
							levelManager.GetComponent<PowerupsController> ().NoMoreTimeScale ();
						}
						Time.timeScale = 1f;
						CreateTransition (mc.playerNum);

						if (gameManager.gameMode != 0 && gameManager.gameMode != 5) {
							StatTracker.ModStat ("numComplete", 1);
						}
					}else{
						// -1 means no one has arrived yet, so only the first player is stored.
						if(levelManager.colourmasterFirstPlayer == -1){
							levelManager.colourmasterFirstPlayer = other.GetComponent<MovementController>().playerNum;
						}
						Destroy(other.gameObject);
					}
				}
			}
		}
	}

	void CreateTransition(int player){
		// An empty forceLevel uses the default transition; otherwise -1 and the named level are
		// passed.
		if (forceLevel == string.Empty) {
			GameManager.instance.CreateTransition (player);
		} else {
			GameManager.instance.CreateTransition (player, -1, forceLevel);
		}
	}
}
