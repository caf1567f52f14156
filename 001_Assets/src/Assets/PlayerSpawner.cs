using UnityEngine;

/// <summary>
/// On _GameManager: when a game scene loads, puts a runner in it for every player taking part
/// (offline the players ready in character select, online those in the room, each client spawning its own)
/// </summary>
public class PlayerSpawner : MonoBehaviour {

	public GameObject playerObject;			//The player prefab (offline; online it is Resources "Prefabs/Player")

	void OnLevelWasLoaded(int level) {
		GameManager gameManager = GetComponent<GameManager>();
		if (!gameManager.IsAGameRunning()) {
			return;
		}

		GameObject[] spawns = GameObject.FindGameObjectsWithTag("Spawnpoint");
		StartingGrid grid = FindObjectOfType<StartingGrid>();
		if (spawns.Length == 0 && grid == null) {
			return;
		}

		int gamePad = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
		int place = 0;
		int localNum = 0;
		for (int i = 0; i < 9; i++) {
			if (!TakesPart(i)) {
				continue;
			}
			bool mine = !NetworkManager.instance || NetworkManager.playersIControl[i];
			int myLocalNum = mine ? localNum++ : -1;
			if (gameManager.IsItCMaster() && i == gamePad) {		//The colourmaster plays on the GamePad, not as a runner
				continue;
			}
			Vector3 position = spawns.Length > 0 ? spawns[place % spawns.Length].transform.position : grid.transform.position + Vector3.right * place;
			place++;
			if (!mine) {											//Other clients spawn their own players
				continue;
			}

			GameObject p;
			if (NetworkManager.instance) {
				p = PhotonNetwork.Instantiate("Prefabs/Player", position, Quaternion.identity, 0);
			} else {
				p = (GameObject)Instantiate(playerObject, position, Quaternion.identity);
			}
			MovementController mc = p.GetComponent<MovementController>();
			mc.playerNum = i;
			mc.MoveSpriteInZ(i / 50f);
			if (NetworkManager.instance) {
				mc.photonView.RPC("SyncPlayerNum", PhotonTargets.OthersBuffered, i, false);
				p.GetComponent<PlayerInput>().SetLocalNum(myLocalNum);
			}
			gameManager.playersAlive[i] = true;
		}
	}

	private bool TakesPart(int playerNum) {
		if (NetworkManager.instance) {
			return NetworkManager.playersInGame[playerNum];
		}
		GameManager gameManager = GetComponent<GameManager>();		//A tiebreak is for the tied players only
		return GetComponent<CostumesManager>().GetReadyPlayers(playerNum) && (!gameManager.isItTie() || gameManager.getTiedPlayer(playerNum));
	}

	public int PlayersNum() {									//How many players take part
		int count = 0;
		for (int i = 0; i < 9; i++) {
			if (TakesPart(i)) {
				count++;
			}
		}
		return count;
	}

	public void PrepareForAnotherGame() {						//Back in character select: nobody is running any more
		bool[] playersAlive = GetComponent<GameManager>().playersAlive;
		for (int i = 0; i < playersAlive.Length; i++) {
			playersAlive[i] = false;
		}
	}
}
