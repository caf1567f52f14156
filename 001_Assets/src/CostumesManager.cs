/*
 * Tracks the costume and colour worn by each of nine player slots across the menus and into games,
 * and decides who may take which colour on which costume. Start and OnLevelWasLoaded rebuild lock
 * state from UnlockTracker and find player objects by tag. Initialize runs directly or through the
 * WaitForInitialize coroutine and resets the per-player tables once a selection scene is ready.
 * Selections arrive as RequestColor and FreeColor RPCs, and Update resolves them through
 * DealWithRequests, which reserves entries in assignedColours and broadcasts the result. The
 * counters selecting and playersReady, with the finished latch, decide which ready or
 * not-enough-players menu objects appear offline, in public online rooms with a countdown, and in
 * private rooms hosted by the master client, while the master re-sends full state through
 * SendEverything2.
 */
using UnityEngine;
using System.Collections;

public partial class CostumesManager : MonoBehaviour {
	/// <summary>
	/// Palette entries are indexed by colour number 0–9. Entry 0 is the default costume and palette
	/// fallback. Entries 0 and 1 are the base costumes: late joiners pick one of them at random,
	/// and choosing either clears wantsCharacter.
	/// </summary>
	public Costume[] costumes;
	public bool noCharacterSelect;
	public GameObject transition;
	public GameObject[] trails;
	/// <summary>
	/// Start copies this into every readyPlayers slot. It is switched off only when the scene is
	/// MenuLogo or MenuPress.
	/// </summary>
	bool testing = true;

	bool startedToInitialize;
	bool initialized;
	bool selectionScreen;
	bool finished;

	private GameManager gameManager;

	/// <summary>
	/// Colour index per slot: 0–8 from selection, 9 for the gamepad slot in gameMode 4, and -1 is
	/// accepted by the range checks.
	/// </summary>
	int[] playerColors = new int[9];
	Costume[] playerCostumes = new Costume[9];
	/// <summary>
	/// Indexed [colour][second index]. Character costumes use the costume index as the second
	/// index, and non-character costumes use skeleton 0 (male) or 1 (female), so family costumes
	/// share one reservation per colour.
	/// </summary>
	bool[][] assignedColours = new bool[9][];
	/// <summary>
	/// Indexed [player][costume]. Holds the colour asked for, or -1 when there is no pending
	/// request for that costume.
	/// </summary>
	int[][] requestedColours = new int[9][];
	bool[] readyPlayers = new bool[9];
	bool[] hasRequested = new bool[9];
	/// <summary>
	/// True when the player cycled backwards, so DealWithRequests searches downwards for a free
	/// costume or colour.
	/// </summary>
	bool[] lastDirection = new bool[9];
	bool[] wantsCharacter = new bool[9];
	bool[] playingLastTime = new bool[9];
	GameObject[] players = new GameObject[9];
	/// <summary>
	/// Update recounts both from CharacterSelect states every frame on the selection screen. The
	/// RPCs below also adjust them.
	/// </summary>
	int selecting 		= 0;
	int playersReady 	= 0;

	/// <summary>
	/// Set at the end of Start. Until then WearCostume dresses everyone in costumes[0].
	/// </summary>
	bool iAmReady;
	bool iAmReady2;

	bool ignoreReady;

	/// <summary>
	/// Ten names matching palette indices. Index 9 is reserved for the gamepad slot in gameMode 4.
	/// </summary>
	string[] colorNames = new string[]{"red", "blue", "yellow", "lime", "cyan", "pink", "purple", "orange", "green", "grey"};

	CharacterSelect[] characterSelects = new CharacterSelect[9];

	float controlTimer;

	/// <summary>
	/// Indexed [player][costume]. Local slots come from UnlockTracker, and remote slots are filled
	/// from packed codes received in ShareUnlocks.
	/// </summary>
	bool[][] lockedForPlayer = new bool[9][];

	/// <summary>
	/// Packed lock bits for this client's costumes 0–23, 24–47 and 48–71. ShareUnlocks compares
	/// received codes against these.
	/// </summary>
	int lockedCode1;
	int lockedCode2;
	int lockedCode3;

	/// <summary>
	/// For each costume, the index of a costume with the same code but the other skeleton, or -1 if
	/// none exists.
	/// </summary>
	int[] genderSwapCostumes;

	bool anyCharactersUnlocked;

	/// <summary>
	/// Start/back handshake. RequestStart sets startHasBeenPressed and noGoingBack unless a back
	/// request is pending, RequestBack sets noGoingForward unless a start is pending, and Update
	/// consumes whichever flag was set.
	/// </summary>
	bool startHasBeenPressed;
	bool noGoingBack;
	bool noGoingForward;

	GameObject askedStart;
	bool[] askedBack = new bool[9];

	int joinedPlayers = 0;
	/// <summary>
	/// Marks slots that pressed start during a running game. Update admits at most one of them per
	/// frame.
	/// </summary>
	bool[] playersJoining = new bool[9];

	/// <summary>
	/// Outside the selection screen, Update processes colour requests only while this is positive.
	/// </summary>
	int inGameJoinRequest;

	PhotonView photonView;
	bool startedAsPrivate;

	/// <summary>
	/// Infinity means the public-room countdown has not started.
	/// </summary>
	float onlineTimer = Mathf.Infinity;
	TextMesh onlineTimerText;
	Renderer waitingForPlayers;

	// Multiple back button functionality stuff:
	Animator holdB;
	/// <summary>
	/// Slot that owns the current hold-to-leave press, or -1 when nobody is holding back.
	/// </summary>
	int whoIsPressingBack = -1;
	float pressingBackTime;
	float checkAssignmentsTimer;
	/// <summary>
	/// Stops two SendEverything2 runs on the master from interleaving their RPC bursts.
	/// </summary>
	bool sendingEverything;


	void Start(){
		photonView = PhotonView.Get(this);
		gameManager = GameManager.instance;

		// Because && binds before ||, MenuChallenge calls Initialize even when initialized is
		// already true.
		if (!initialized && Application.loadedLevelName == "MenuCharacterSelect" || Application.loadedLevelName == "MenuChallenge"){
			Initialize ();
		}

		if (Application.loadedLevelName == "MenuLogo" || Application.loadedLevelName == "MenuPress"){
			testing = false;
		}

		// Slot i starts with colour i on the default costume.
		for (int i = 0; i < 9; i++){
			playerColors[i] = i;
			playerCostumes[i] = costumes[0];
			readyPlayers[i] = testing;
			characterSelects[i] = null;			
		}

		genderSwapCostumes = new int[costumes.Length];

		for (int i = 0; i < 9; i++){
			lockedForPlayer[i] = new bool[costumes.Length];
			for (int j = 0; j < costumes.Length; j++){
				lockedForPlayer[i][j] = false;
			}
		}

		for (int i = 0; i < costumes.Length; i++){

			// Costumes other than the first inherit the default costume's palette entry wherever
			// their own entry is fully transparent black.
			if (i != 0){
				for (int j = 0; j < 10; j++){
					if (j == 10 || costumes[i].palette[j] == new Color(0,0,0,0)){
						costumes[i].palette[j] = costumes[0].palette[j];
					}
				}
			}

			// If several costumes share the code with the other skeleton, the last match found
			// wins.
			genderSwapCostumes[i] = -1;
			for (int j = 0; j < costumes.Length; j++){
				if (costumes[i].code == costumes[j].code && costumes[i].femaleSkeleton != costumes[j].femaleSkeleton){
					genderSwapCostumes[i] = j;
				}
			}

			// A costume counts as unlocked when UnlockTracker reports either "CHAR_" plus its
			// code, or that key plus "_GUEST".
			costumes[i].locked = !(UnlockTracker.GetUnlocked ("CHAR_"+costumes[i].code) || UnlockTracker.GetUnlocked ("CHAR_"+costumes[i].code+"_GUEST"));

			if (costumes[i].character && !costumes[i].locked){
				anyCharactersUnlocked = true;
			}
			
			for (int j = 0; j < 9; j++){
				lockedForPlayer[j][i] = costumes[i].locked;
			}
		}

		// Packs the local lock flags into three 24-entry codes, ready for ShareUnlocks
		// comparisons.
		lockedCode1 = GetUnlocks (0, 0);
		lockedCode2 = GetUnlocks (0, 1);
		lockedCode3 = GetUnlocks (0, 2);

		iAmReady = true;
	}

	/// <summary>
	/// Unity callback after each scene load. It clears initialized and the countdown so the next
	/// selection screen initializes afresh.
	/// </summary>
	void OnLevelWasLoaded(int level){
		if (NetworkManager.instance && NetworkManager.instance.publicGame && GameManager.instance){
			GameManager.instance.currentMusic = LevelSongs.MainLoop.ToString();
		}

		onlineTimer = Mathf.Infinity;
		initialized = false;

		// The Loading scene keeps start flags and player references. Every other scene re-resolves
		// them by tag.
		if (Application.loadedLevelName != "Loading"){
			startHasBeenPressed = false;
			noGoingBack = false;

			for (var i = 0; i < 9; i++){
				if (players != null & players.Length >= 9){
					players[i] = null;
				}
			}

			// On the selection scene, slots are keyed by CharacterSelect.playerNum. Elsewhere they
			// are keyed by MovementController.playerNum.
			foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player")){
				if (level == (int)scenes.MenuPlayerRecord){
					CharacterSelect select = player.GetComponent<CharacterSelect>();
					if (select != null){
						if (players != null & players.Length >= select.playerNum){
							players[select.playerNum] = player;
						}
						if (characterSelects != null & characterSelects.Length >= select.playerNum){
							characterSelects[select.playerNum] = player.GetComponent<CharacterSelect>();
						}
					}
				}else{
					MovementController movement = player.GetComponent<MovementController>();
					if (movement != null && players != null & players.Length > movement.playerNum){
						players[movement.playerNum] = player;
					}
				}
			}

			// The selection screen initializes through the coroutine so it waits out connection
			// attempts and level transitions.
			if (level == (int)scenes.MenuPlayerRecord){
				StartCoroutine("WaitForInitialize");
				selectionScreen = true;
			}else{
				joinedPlayers = 0;
				selectionScreen = false;
				if (!iAmReady2){
					iAmReady2 = false;
					iAmReady2 = true;
				}
			}
		}

		// Ends as the highest slot this client controls, or -1 if it controls none.
		int detectMyPlayerNum = -1;

		for (int p = 0; p < costumes.Length; p++){
			costumes[p].locked = !(UnlockTracker.GetUnlocked ("CHAR_"+costumes[p].code) || UnlockTracker.GetUnlocked ("CHAR_"+costumes[p].code+"_GUEST"));

			if (costumes[p].character && !costumes[p].locked){
				anyCharactersUnlocked = true;
			}
			
			for (int i = 0; i < 9; i++){
				if (lockedForPlayer[i] != null){
					// Offline, or on the victory and online menu screens, every slot takes the
					// local locks. Otherwise only slots this client controls do, so remote slots
					// keep what ShareUnlocks delivered.
					if (!NetworkManager.instance || Application.loadedLevel == GameManager.instance.victoryScreenNumber || Application.loadedLevel == GameManager.instance.onlineMenuNumber || NetworkManager.playersIControl[i]){
						lockedForPlayer[i][p] = costumes[p].locked;

						if (NetworkManager.playersIControl[i]){
							detectMyPlayerNum = i;
						}
					}
				}
			}
		}

		// The packed local codes are refreshed only when this client controls a slot.
		if (detectMyPlayerNum != -1){
			lockedCode1 = GetUnlocks (detectMyPlayerNum, 0);
			lockedCode2 = GetUnlocks (detectMyPlayerNum, 1);
			lockedCode3 = GetUnlocks (detectMyPlayerNum, 2);
		}

		// Grants "gang" on levels numbered at or past randomRunEasyLow when nine players are
		// present and no two slots share a costume code. For example, nine slots wearing nine
		// different codes qualify, while any repeated code blocks it.
		if (Application.loadedLevelName != "Loading" && Application.loadedLevel >= GameManager.instance.randomRunEasyLow && GameManager.instance.GetComponent<PlayerSpawner>().PlayersNum() == 9){
			bool unique = true;
			for (int c = 0; c < 9; c++){
				for (int d = 0; d < c; d++){
					if (playerCostumes != null && playerCostumes.Length > Mathf.Max(c, d)){
						if (playerCostumes[c] != null && playerCostumes[d] != null){
							if (playerCostumes[c].code == playerCostumes[d].code){
								unique = false;
							}
						}
					}
				}
			}
			if (unique && !GameManager.instance.IsItCMaster()){
				AchievementTracker.CompleteAchievement ("gang");
			}
		}
	}

	/// <summary>
	/// Polls every 0.05 s while a connection attempt is pending without a NetworkManager, or while
	/// a LevelTransition exists.
	/// </summary>
	IEnumerator WaitForInitialize(){
		while ((!NetworkManager.instance && NetworkManager.tryingToConnect) || LevelTransition.instance){
			yield return new WaitForSeconds(0.05f);
		}

		Initialize ();
	}

	void Initialize(){

		// if it's offline or an open online game, do all that initialization stuff. Otherwise, extinguish the game and escape back to the online menu.
		if (!NetworkManager.instance || PhotonNetwork.room.open){
			for (int p = 0; p < 9; p++){
				assignedColours[p] = new bool[costumes.Length];
				requestedColours[p] = new int[costumes.Length];
				for (int i = 0; i < costumes.Length; i++){
					assignedColours[p][i] = false;
					requestedColours[p][i] = -1;
				}
			}

			// From here on, SetAssignedColours accepts incoming values.
			startedToInitialize = true;
			if (!photonView){
				photonView = PhotonView.Get(this);
			}

			if (NetworkManager.tryingToConnect || NetworkManager.instance){
				// The networked setup runs only when the view's id is above 900; otherwise each
				// CharacterSelect rechecks its ownership.
				if (photonView && photonView.viewID > 900){


					NetworkManager networkManager = NetworkManager.instance;
					if (!networkManager && GameObject.Find("_NetworkManager") != null){
						networkManager = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>();
					}

					// Non-master clients zero their counters and ask the master to replay all
					// state. The master instead broadcasts the game mode and reopens the room.
					if (!PhotonNetwork.isMasterClient){
						selecting 		= 0;
						playersReady 	= 0;
						photonView.RPC ("SendEverything", PhotonTargets.MasterClient);

						if (networkManager){
							gameManager.gameMode = networkManager.myGameMode;							
						}
					}
					else{
						GameManager.instance.SendGameMode();
						if (networkManager){
							networkManager.Open();
						}
					}

					// Enables two levels of children under OnlineAssetsHandler, so the password,
					// timer and waiting objects below can be found.
					foreach (Transform child in GameObject.Find("OnlineAssetsHandler").transform){
						child.gameObject.SetActive(true);
						foreach (Transform grandchild in child){
							grandchild.gameObject.SetActive(true);
						}
					}

					GameObject passwordText 	= GameObject.Find("Password");
					GameObject timerText 		= GameObject.Find("Timer");
					GameObject waitingText 		= GameObject.Find("Waiting");
					// The password is hidden in public games and shown as text in private ones.
					if (passwordText && networkManager){
						if (networkManager.publicGame){
							passwordText.SetActive(false);
						}else{
							passwordText.GetComponent<TextMesh>().text = networkManager.getPassword();
						}
					}
					if (timerText){
						onlineTimerText = timerText.GetComponent<TextMesh>();

						if (onlineTimerText){
							foreach (Transform child in onlineTimerText.transform){
								child.GetComponent<Renderer>().enabled = false;
							}
						}
					}

					if (waitingText){
						waitingForPlayers = GameObject.Find ("Waiting").GetComponent<Renderer>();

						if (waitingForPlayers){
							waitingForPlayers.enabled = false;
							foreach (Transform child in waitingForPlayers.transform){
								child.GetComponent<Renderer>().enabled = false;
							}
						}
					}
				}else if (characterSelects[0] != null){
					for (int i = 0; i < 9; i++){
						characterSelects[i].CheckOwnership();
					}
				}
			}else if (characterSelects[0] != null){
				for (int i = 0; i < 9; i++){
					characterSelects[i].CheckOwnership();
				}
			}

			// Returning from a game keeps the previous ready count as selecting, but clears ready
			// flags and pending requests before the spawner prepares the next game.
			if (GameManager.instance.DidWeComeBackInMenus()){
				// keep old values of activated ready signs, and set it for new textures
				selecting = playersReady;

				for (int i = 0; i < 9; i++){
					readyPlayers[i] = false;
					hasRequested[i] = false;
					requestedColours[i] = new int[costumes.Length];
					for (int j = 0; j < costumes.Length; j++){
						requestedColours[i][j] = -1;
					}
				}

				GameManager.instance.GetComponent<PlayerSpawner>().PrepareForAnotherGame();
			}else{
				selecting = 0;
				for (int i = 0; i < 9; i++){
					playerColors[i] = i;
					playerCostumes[i] = costumes[0];
					readyPlayers[i] = false;
					hasRequested[i] = false;
				}
			}

			iAmReady2 = false;
			finished = false;
			playersReady = 0;
			selectionScreen = true;

			iAmReady2 = true;

			initialized = true;
		}else if (NetworkManager.instance){
			MenuObjectRunbow online = NetworkManager.instance.goBackToOnlineMenu;
			NetworkManager.instance.Disconnect();
			GameManager.instance.GoingBackInMenus();
			online.ActivateByForce();
		}
	}

	// Update is called once per frame
	public void Update () {
		// The selection screen handles requests and menu readiness. Otherwise, a running local
		// game without challenge or network allows drop-in joins.
		if (selectionScreen){
			if (initialized){
				DealWithRequests();
				// An approved start records who was ready as playingLastTime before telling the
				// asking menu object.
				if (noGoingBack){
					noGoingBack = false;
					for (int i = 0; i < 9; i++){
						playingLastTime[i] = readyPlayers[i];
					}
					askedStart.GetComponent<MenuObjectRunbow>().StartApproved();
				}else if (noGoingForward){
					noGoingForward = false;
					for (int i = 0; i < 9; i++){
						if (askedBack[i]){
							askedBack[i] = false;
							if (players[i] != null){
								players[i].GetComponent<CharacterSelect>().photonView.RPC("BackApproved", PhotonTargets.All);
							}
						}
					}
				}

				selecting = 0;
				playersReady = 0;

				// The gamepad slot in gameMode 4 is left out of both counts.
				for(int i = 0; i < 9; i++){
					int gamePad = (InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad();

					if (GameManager.instance.gameMode == 4 && gamePad == i){
						continue;
					}
					if (characterSelects[i].state == CharacterSelectStates.ready){
						playersReady++;
					}else if (characterSelects[i].state != CharacterSelectStates.inactive){
						selecting++;
					}

				}

				// Offline only: the first player to press back owns a hold. The HoldB animation
				// and a blocked ReadyOffline show during the hold, and holding for secondsForBack
				// leaves through IWantOut.
				if (NetworkManager.instance == null && !NetworkManager.tryingToConnect){

					if (InputParser.GetMenuBackDown(false) && whoIsPressingBack == -1){
						whoIsPressingBack = InputParser.GetBack(false);
						if (GameObject.Find("HoldB")){
							holdB = GameObject.Find("HoldB").GetComponent<Animator>();
						}
						if (holdB){
							holdB.SetBool ("holdingB", true);
						}
						if (GameObject.Find("ReadyOffline")){
							GameObject.Find("ReadyOffline").GetComponent<MenuObject>().blocked = true;		
						}

						pressingBackTime = 0;
					}

					if (whoIsPressingBack != -1 && InputParser.GetMenuBack(whoIsPressingBack, false)){
						pressingBackTime += Time.deltaTime;
					}
					// Releasing early cancels the hold, unblocks ReadyOffline and frees the owner
					// slot.
					if (whoIsPressingBack != -1 && InputParser.GetMenuBackUp(whoIsPressingBack, false)){
						if (holdB){
							holdB.SetBool ("holdingB", false);
						}
						if (GameObject.Find("ReadyOffline")){
							GameObject.Find("ReadyOffline").GetComponent<MenuObject>().blocked = false;		
						}
						
						pressingBackTime = 0;
						whoIsPressingBack = -1;
					}
					if (pressingBackTime >= gameManager.secondsForBack){
						IWantOut();
						whoIsPressingBack = -1;
						pressingBackTime = 0;
					}

					// players always has nine entries, so this is true exactly when selecting is
					// 0. The finished latch makes the ready or not-enough-players prompt appear
					// once instead of every frame.
					if (9-selecting == players.Length && !finished){
						finished = true;
						if (gameManager.getMinPlayers() <= playersReady){
							GameObject ready = GameObject.Find("ReadyOffline");
							MenuObject readyObject = ready.GetComponent<MenuObject>();
							// Only slots marked ready may activate ReadyOffline, plus the gamepad
							// slot in gameMode 4.
							for (int p = 0; p < 9; p++){
								readyObject.AllowToActivate(p, readyPlayers[p]);
							}
							if (gameManager.gameMode == 4){
								int realPlayerNum = (InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad();
								readyObject.AllowToActivate(realPlayerNum, true);
							}
							foreach (Renderer r in ready.GetComponentsInChildren<Renderer>()){
								r.enabled = true;
							}
							readyObject.selected = true;
						}else if (playersReady > 0){
							GameObject notEnoughPlayers = GameObject.Find("NotEnoughPlayers");
							foreach (Renderer r in notEnoughPlayers.GetComponentsInChildren<Renderer>()){
								r.enabled = true;
							}
							notEnoughPlayers.GetComponent<MenuObject>().selected = true;
						}
					}
					// Someone went back to selecting, so both prompts are hidden and the latch is
					// released.
					if (finished && 9-selecting != players.Length){
						finished = false;
						GameObject ready = GameObject.Find("ReadyOffline");
						foreach (Renderer r in ready.GetComponentsInChildren<Renderer>()){
							r.enabled = false;
						}
						ready.GetComponent<MenuObject>().selected = false;

						GameObject notEnoughPlayers = GameObject.Find("NotEnoughPlayers");
						foreach (Renderer r in notEnoughPlayers.GetComponentsInChildren<Renderer>()){
							r.enabled = false;
						}
						notEnoughPlayers.GetComponent<MenuObject>().selected = false;

					}


				}else if (NetworkManager.instance != null && NetworkManager.instance.publicGame){ // Start public games online
					// If the room began private, the private start prompts are hidden once after
					// it became public.
					if (startedAsPrivate){
						startedAsPrivate = false;
						finished = false;
						GameObject readyKeep = GameObject.Find("ReadyOnlineKeep");
						if (readyKeep != null){
							foreach (Renderer r in readyKeep.GetComponentsInChildren<Renderer>()){
								r.enabled = false;
							}
							readyKeep.GetComponent<MenuObject>().selected = false;
							readyKeep.GetComponent<MenuVisibility>().enabled = false;
						}
						GameObject readySwitch = GameObject.Find("ReadyOnlineSwitch");
						if (readySwitch != null){
							foreach (Renderer r in readySwitch.GetComponentsInChildren<Renderer>()){
								r.enabled = false;
							}
							readySwitch.GetComponent<MenuObject>().selected = false;
							readySwitch.GetComponent<MenuVisibility>().enabled = false;
						}
						GameObject readyBackground = GameObject.Find("ReadyOnlineBackground");
						if (readyBackground != null){
							readyBackground.renderer.enabled = false;
						}
					}

					// The countdown needs at least two occupied slots and at least two clients in
					// the room.
					int playersReadyUp = 0;
					for (int i = 0; i < 9; i++){
						playersReadyUp += (NetworkManager.playersInGame[i]) ? 1 : 0;
					}
					int minPlayers = 2;
					if (playersReadyUp >= minPlayers && PhotonNetwork.room.playerCount >= 2){
						if (waitingForPlayers){
							waitingForPlayers.enabled = false;
							foreach (Transform child in waitingForPlayers.transform){
								child.GetComponent<Renderer>().enabled = false;
							}
						}
						// The countdown starts at waitTimerSeconds. Both count-down branches
						// subtract frame time, and below zero the room is closed every frame. For
						// example, with waitTimerSeconds 10 the display runs 10 to 0, the master
						// then starts the game, and clients still here 3 s later disconnect.
						if (onlineTimer == Mathf.Infinity){
							onlineTimer = NetworkManager.instance.waitTimerSeconds;
						}else if (onlineTimer < 1 && onlineTimer >= 0){
							onlineTimer -= Time.deltaTime;
						}else if (onlineTimer < 0){
							NetworkManager.instance.Close();
							onlineTimer -= Time.deltaTime;

							if (onlineTimer < -3){
								MenuObjectRunbow online = NetworkManager.instance.goBackToOnlineMenu;
								NetworkManager.instance.Disconnect();
								GameManager.instance.GoingBackInMenus();
								online.ActivateByForce();
							}

							// The master shares each occupied slot's lock codes before forcing
							// ReadyOnlineKeep to start.
							if (PhotonNetwork.isMasterClient){
								int tempCode1 = 0;
								int tempCode2 = 0;
								int tempCode3 = 0;
								for (int i = 0; i < 9; i++){
									if (NetworkManager.playersInGame[i]){
										tempCode1 = GetUnlocks (i, 0);
										tempCode2 = GetUnlocks (i, 1);
										tempCode3 = GetUnlocks (i, 2);

										photonView.RPC ("ShareUnlocks", PhotonTargets.OthersBuffered, i, tempCode1, tempCode2, tempCode3);
									}
								}

								// Start the game!
								GameObject readyKeep = GameObject.Find("ReadyOnlineKeep");
								if (readyKeep != null){
									readyKeep.GetComponent<MenuObject>().selected = true;
									readyKeep.GetComponent<MenuObject>().ActivateByForce();
								}
							}
						}else{
							onlineTimer -= Time.deltaTime;
						}

						if (onlineTimerText){
							// Negative remaining time is shown as 0.
							onlineTimerText.text = Mathf.RoundToInt(Mathf.Max(0, onlineTimer)).ToString();
							foreach (Transform child in onlineTimerText.transform){
								child.GetComponent<Renderer>().enabled = true;
							}
						}
					}else{
						// Too few players resets the countdown to Infinity and shows the waiting
						// message instead of the timer.
						onlineTimer = Mathf.Infinity;
						if (waitingForPlayers){
							waitingForPlayers.enabled = true;
							foreach (Transform child in waitingForPlayers.transform){
								child.GetComponent<Renderer>().enabled = true;
							}
						}

						if (onlineTimerText){
							foreach (Transform child in onlineTimerText.transform){
								child.GetComponent<Renderer>().enabled = false;
							}
						}
					}
				}else if (NetworkManager.instance != null && PhotonNetwork.isMasterClient){ // Start private games online
					// Recorded so that a later switch to public hides these private prompts.
					startedAsPrivate = true;

					// Latches once nobody is selecting and at least one slot is ready. With enough
					// ready players and more than one client, ReadyOnlineKeep and
					// ReadyOnlineSwitch become activatable by ready slots, and lock codes are
					// shared.
					if (!finished && selecting == 0 && playersReady > 0){
						finished = true;
						if (gameManager.getMinPlayers() <= playersReady && PhotonNetwork.room.playerCount > 1){
							GameObject readyKeep = GameObject.Find("ReadyOnlineKeep");
							if (readyKeep != null){
								foreach (Renderer r in readyKeep.GetComponentsInChildren<Renderer>()){
									r.enabled = true;
								}
								readyKeep.GetComponent<MenuObject>().selected = true;
								readyKeep.GetComponent<MenuVisibility>().enabled = true;
								for (int p = 0; p < 9; p++){
									readyKeep.GetComponent<MenuObject>().AllowToActivate(p, readyPlayers[p]);
								}
							}
							GameObject readySwitch = GameObject.Find("ReadyOnlineSwitch");
							if (readySwitch != null){
								foreach (Renderer r in readySwitch.GetComponentsInChildren<Renderer>()){
									r.enabled = true;
								}
								readySwitch.GetComponent<MenuObject>().selected = false;
								readySwitch.GetComponent<MenuVisibility>().enabled = true;
								for (int p = 0; p < 9; p++){
									readySwitch.GetComponent<MenuObject>().AllowToActivate(p, readyPlayers[p]);
								}
							}
							
							GameObject readyBackground = GameObject.Find("ReadyOnlineBackground");
							if (readyBackground != null){
								readyBackground.renderer.enabled = true;
							}

							int tempCode1 = 0;
							int tempCode2 = 0;
							int tempCode3 = 0;
							for (int i = 0; i < 9; i++){
								if (NetworkManager.playersInGame[i]){
									tempCode1 = GetUnlocks (i, 0);
									tempCode2 = GetUnlocks (i, 1);
									tempCode3 = GetUnlocks (i, 2);

									photonView.RPC ("ShareUnlocks", PhotonTargets.OthersBuffered, i, tempCode1, tempCode2, tempCode3);
								}
							}
						}else{
							GameObject notEnoughPlayers = GameObject.Find("NotEnoughPlayers");
							foreach (Renderer r in notEnoughPlayers.GetComponentsInChildren<Renderer>()){
								r.enabled = true;
							}
							notEnoughPlayers.GetComponent<MenuObject>().selected = true;
						}
					}
					// Unlatches and hides every prompt when a slot returns to selecting or nobody
					// is ready any more.
					if (finished){
						if (selecting != 0 || playersReady == 0){
							finished = false;
							GameObject readyKeep = GameObject.Find("ReadyOnlineKeep");
							if (readyKeep != null){
								foreach (Renderer r in readyKeep.GetComponentsInChildren<Renderer>()){
									r.enabled = false;
								}
								readyKeep.GetComponent<MenuObject>().selected = false;
								readyKeep.GetComponent<MenuVisibility>().enabled = false;
							}
							GameObject readySwitch = GameObject.Find("ReadyOnlineSwitch");
							if (readySwitch != null){
								foreach (Renderer r in readySwitch.GetComponentsInChildren<Renderer>()){
									r.enabled = false;
								}
								readySwitch.GetComponent<MenuObject>().selected = false;
								readySwitch.GetComponent<MenuVisibility>().enabled = false;
							}
							
							GameObject readyBackground = GameObject.Find("ReadyOnlineBackground");
							if (readyBackground != null){
								readyBackground.renderer.enabled = false;
							}
							
							GameObject notEnoughPlayers = GameObject.Find("NotEnoughPlayers");
							foreach (Renderer r in notEnoughPlayers.GetComponentsInChildren<Renderer>()){
								r.enabled = false;
							}
							notEnoughPlayers.GetComponent<MenuObject>().selected = false;
						}
					}
				}
			}

		}else if (gameManager && gameManager.IsAGameRunning() && !ChallengeManager.instance && !NetworkManager.instance){
			if (inGameJoinRequest > 0){
				DealWithRequests();
			}

			int gamePad = (InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad();

			// Slots already ready are skipped. Start, the N key, or a punch from a type-4 player
			// requests a join, except in KOTH, on the last level, or for the gamepad slot in
			// gameMode 4.
			for (int i = 0; i < 9; i++){
				if (readyPlayers[i]){
					continue;
				}
				if ((InputParser.GetStartDown(i, false) || Input.GetKey(KeyCode.N) || (InputParser.GetPlayerType(i) == 4 && InputParser.GetPunchDown(i, false)))){
					if (!gameManager.IsItKoth() && !gameManager.IsItTheLastLevel()){
						if (GameManager.instance.gameMode == 4 && i == gamePad){
							continue;
						}
						playersJoining[i] = true;
					}
				}
			}
			// Admits only the lowest joining slot per frame; the rest stay flagged for the
			// following frames.
			bool joined = false;
			for (int i = 0; i < 9; i++){
				if (playersJoining[i] && !joined){
					playersJoining[i] = false;
					PlayerJoins(i, joinedPlayers);
					joinedPlayers ++;
					joined = true;
				}
			}
		}
	}

	public bool Initialized(){
		return initialized;
	}

	[RPC]
	public void SetColor(int playerNum, int color, bool mightHaveMore = false){
		if (!InRange(playerNum, playerColors.Length) || color < -1 || color >= colorNames.Length){
			return;
		}
		playerColors[playerNum] = color;
		if (PhotonNetwork.isMasterClient){
			photonView.RPC ("SetPlayerColors", PhotonTargets.Others, playerNum, color);
		}

		// Remembers whether more colour updates may follow; WearCostume clears it once both ready
		// flags are set.
		ignoreReady = mightHaveMore;
	}

	[RPC]
	public void SetAppearance(int playerNum, string costumeCode, bool female){
		if (!InRange(playerNum, playerCostumes.Length)){
			return;
		}
		Costume newCostume = null;
		foreach(Costume costume in costumes){
			if (costume.code == costumeCode && costume.femaleSkeleton == female){
				newCostume = costume;
			}
		}
		if (newCostume == null){
			return;
		}
		playerCostumes[playerNum] = newCostume;
		if (PhotonNetwork.isMasterClient){
			photonView.RPC ("SetAppearance", PhotonTargets.Others, playerNum, newCostume.code, newCostume.femaleSkeleton);
		}
	}

	[RPC]
	public void UpdateTime(float newTimer){
		onlineTimer = newTimer;
	}

	/// <summary>
	/// player2Num lets one slot's costume and colour be worn on another slot's animation; it
	/// defaults to playerNum.
	/// </summary>
	public void WearCostume(int playerNum, SkeletonAnimation animation, int player2Num = -1, SkeletonAnimation otherAnimation = null, bool superPunch = false){
		Color usedColor = Color.white;

		if (player2Num == -1){
			player2Num = playerNum;
		}

		Costume wornCostume = (iAmReady) ? playerCostumes[player2Num] : costumes[0];
		// Before Start finishes, costumes[0] is worn; the palette index is the slot's colour.
		usedColor = wornCostume.palette[playerColors[player2Num]];

		int gamePad = (InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad();

		// The gamepad slot in gameMode 4 always wears colour 9 of the default palette.
		if (playerNum == gamePad && GameManager.instance.gameMode == 4){
			usedColor = costumes[0].palette[9];
		}

		if (ignoreReady || (iAmReady && iAmReady2)){
			ignoreReady = false;
		}

		// Without otherAnimation, the given animation is dressed only when a tagged player's
		// MovementController has this playerNum. The CLON costume keeps the skeleton at plain
		// white instead of tinting it.
		if (otherAnimation == null){
			foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player")){
				MovementController playerController = player.GetComponent<MovementController>();
				if (playerController && playerController.playerNum == playerNum){
					playerController.setColor(usedColor);
					animation.gameObject.GetComponent<AnimationSetter>().DressUpAll(wornCostume, false, superPunch);
					if (wornCostume.code != "CLON"){
						animation.skeleton.R = usedColor.r;
						animation.skeleton.G = usedColor.g;
						animation.skeleton.B = usedColor.b;
						animation.skeleton.A = usedColor.a;
					}else{
						animation.skeleton.R = 1;
						animation.skeleton.G = 1;
						animation.skeleton.B = 1;
						animation.skeleton.A = 1;
					}
				}
			}
		}else{
			otherAnimation.gameObject.GetComponent<AnimationSetter>().DressUpAll(wornCostume, false, superPunch);
			if (wornCostume.code != "CLON"){
				otherAnimation.skeleton.R = usedColor.r;
				otherAnimation.skeleton.G = usedColor.g;
				otherAnimation.skeleton.B = usedColor.b;
				otherAnimation.skeleton.A = usedColor.a;
			}else{
				otherAnimation.skeleton.R = 1;
				otherAnimation.skeleton.G = 1;
				otherAnimation.skeleton.B = 1;
				otherAnimation.skeleton.A = 1;
			}
		}
	}

	[RPC]
	public void RequestColor(int askedColor, int askedCostume, int askingPlayer, bool backwards, bool character){
		if (!InRange(askingPlayer, requestedColours.Length) || !InRange(askedCostume, costumes.Length) || askedColor < -1 || askedColor >= colorNames.Length){
			return;
		}
		// Allocates the slot's request row on demand when Initialize has not yet built it.
		if (requestedColours[askingPlayer] == null){
			requestedColours[askingPlayer] = new int[costumes.Length];
			for (int i = 0; i < costumes.Length; i++){
				requestedColours[askingPlayer][i] = -1;
			}
		}
		hasRequested[askingPlayer] = true;
		requestedColours[askingPlayer][askedCostume] = askedColor;
		lastDirection[askingPlayer] = backwards;
		wantsCharacter[askingPlayer] = character;
	}

	[RPC]
	public void FreeColor(int freedColor, int freedCostume, int freeingPlayer){
		if (!InRange(freedCostume, costumes.Length) || freedColor >= assignedColours.Length){
			return;
		}
		int freedSkeleton = freedCostume;
		if (!costumes[freedCostume].character){
			freedSkeleton = (costumes[freedCostume].femaleSkeleton) ? 1 : 0;
		}
		if (freedColor > -1){
			assignedColours[freedColor][freedSkeleton] = false;
			photonView.RPC("SetAssignedColours", PhotonTargets.Others, freedColor, freedSkeleton, false);
		}
	}

	[RPC]
	public void RequestBack(int askingPlayer){
		if (!InRange(askingPlayer, askedBack.Length)){
			return;
		}
		// Refused once a start was pressed or is pending, so start and back never both proceed.
		if (!noGoingBack && !startHasBeenPressed){
			noGoingForward = true;
			askedBack[askingPlayer] = true;
		}
	}

	public void RequestStart(GameObject askingObject){
		// Refused while a back request is pending. Update calls StartApproved on the asking object
		// next frame.
		if (!noGoingForward){
			startHasBeenPressed = true;
			noGoingBack = true;
			askedStart = askingObject;
		}
	}

	public GameObject GetMyTrail(int playerNum){
		// trails is indexed by colour number, so the slot needs a colour within the trails array.
		return trails[playerColors[playerNum]];
	}

	public int GetColorNum(int playerNum){
		int gamePad = (InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad();
		if (playerNum == gamePad && GameManager.instance.gameMode == 4){
			return 9;
		}
		if (playerColors != null){
			return playerColors[playerNum];
		}else{
			return -1;
		}
	}

	/// <summary>
	/// Rebuilds missing or wrongly sized arrays first. A null last costume resets every slot to the
	/// default costume, and a negative last colour resets colours to slot order.
	/// </summary>
	public Color GetColor(int playerNum){

		if (playerCostumes == null || playerCostumes.Length != 9){
			playerCostumes = new Costume[9];
		}
		if (playerColors == null || playerColors.Length != 9){
			playerColors = new int[9];
		}
		if (playerCostumes[8] == null){
			for (int i = 0; i < 9; i++){
				playerCostumes[i] = costumes[0];
			}
		}
		if (playerColors[8] < 0){
			for (int i = 0; i < 9; i++){
				playerColors[i] = i;
			}
		}		

		int gamePad = (InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad();
		if (playerNum == gamePad && GameManager.instance.gameMode == 4){
			return playerCostumes[0].palette[9];
		}

		// Without a valid colour, the default costume's palette entry at the slot number is used
		// instead.
		if (playerColors != null && playerColors.Length > playerNum && playerColors[playerNum] > -1){
			return playerCostumes[playerNum].palette[playerColors[playerNum]];
		}else{
			return playerCostumes[0].palette[playerNum];
		}
	}

	public string GetColorName(int playerNum){
		int gamePad = (InputParser.GetGamePad() == -1) ? 0 : InputParser.GetGamePad();
		if (playerNum == gamePad && GameManager.instance.gameMode == 4){
			return colorNames[9];
		}
		// Falls back to the name at the slot number when the slot's colour is -1.
		if (playerColors[playerNum] > -1){
			return colorNames[playerColors[playerNum]];
		}else{
			return colorNames[playerNum];
		}
	}

	public string GetColorNameByNum(int colorNum){
		return colorNames[colorNum];
	}

	public string GetCostumeName(int playerNum){
		return (playerCostumes[playerNum].code);
	}
	/// <summary>
	/// Returns the first costume's display name with this code, or three spaces when none matches.
	/// </summary>
	public string GetCostumeName(string code){
		foreach (Costume costume in costumes){
			if (costume.code == code){
				return costume.name;
			}
		}
		return "   ";
	}
	public Costume GetCostume(int playerNum){
		// Slot -1 or an empty slot yields the default costume.
		if (playerNum != -1 && playerCostumes[playerNum] != null){
			return playerCostumes[playerNum];
		}else{
			return costumes[0];
		}
	}
	/// <summary>
	/// First match by code only. Returns null when the code is unknown.
	/// </summary>
	public Costume GetCostume(string costumeCode){
		for (int i = 0; i < costumes.Length; i++){
			if (costumes[i].code == costumeCode){
				return costumes[i];
			}
		}
		return null;
	}
	public Costume GetCostume(string costumeCode, bool female){
		for (int i = 0; i < costumes.Length; i++){
			if (costumes[i].code == costumeCode && costumes[i].femaleSkeleton == female){
				return costumes[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Matches by reference against the costume table and returns 0 when the slot's costume is not
	/// in it.
	/// </summary>
	public int GetCostumeNum(int playerNum){
		for (int i = 0; i < costumes.Length; i++){
			if (playerCostumes[playerNum] == costumes[i]){
				return i;
			}
		}
		return 0;
	}
	public string GetCharacterCode(int playerNum){
		Costume costume;
		if (playerNum != -1 && playerCostumes[playerNum] != null){
			costume = playerCostumes[playerNum];
		}else{
			costume = costumes[0];
		}
		// Non-character costumes report "CURRENT" instead of their own code.
		return (costume.character) ? costume.code : "CURRENT";
	}

	public int GetGenderSwapCostume(int costumeNum){
		return genderSwapCostumes[costumeNum];
	}

	public bool GetAnyCharactersUnlocked(){
		return anyCharactersUnlocked;
	}

	public bool getTesting(){
		return testing;
	}

	public int InSelection(){
		return selecting + playersReady;
	}

	[RPC]
	public void IsSelecting(){
		selecting ++;
		if (PhotonNetwork.isMasterClient){
			photonView.RPC ("IsSelecting", PhotonTargets.OthersBuffered);
		}
	}

	[RPC]
	public void NoSelecting(){
		selecting --;
		if (PhotonNetwork.isMasterClient){
			photonView.RPC ("NoSelecting", PhotonTargets.OthersBuffered);
		}
	}

	[RPC]
	public void DoneSelecting(){
		playersReady ++;
		selecting --;
		if (PhotonNetwork.isMasterClient){
			photonView.RPC ("DoneSelecting", PhotonTargets.OthersBuffered);
		}
	}
	
	[RPC]
	public void BackToSelecting(){
		selecting ++;
		playersReady --;
		if (PhotonNetwork.isMasterClient){
			photonView.RPC ("BackToSelecting", PhotonTargets.OthersBuffered);
		}
	}

	public bool GetPlayingLastTime (int number){
		return playingLastTime[number];
	}

	public bool GetReadyPlayers(int number){
		return readyPlayers[number];
	}
	[RPC]
	public void SetReadyPlayers(int number, bool activate){
		if (!InRange(number, readyPlayers.Length)){
			return;
		}
		readyPlayers[number] = activate;
		if (PhotonNetwork.isMasterClient){
			photonView.RPC ("SetReadyPlayers", PhotonTargets.Others, number, activate);
		}
	}

	/// <summary>
	/// Returns to the menu, drops any online connection, then starts transition -7;
	/// CreateTransition also latches finished.
	/// </summary>
	public void IWantOut(){
		gameManager.BackToMenu();

		if (NetworkManager.instance){
			NetworkManager.instance.Disconnect();
		}
		CreateTransition(-7);
	}

	/// <summary>
	/// Handles at most one request per call: the lowest slot with a pending request and a player
	/// object. The loop index is pushed to 9 at the end to stop.
	/// </summary>
	public void DealWithRequests(){

		CharacterSelect characterSelect = null;

		for(int i = 0; i < 9; i++){
			if (hasRequested[i] && players[i]){
				int askedCostume = 0;
				int askedColor = 0;

				// Every pending request of the slot is cleared, and the highest-indexed costume
				// with a request wins.
				for (int j = 0; j < costumes.Length; j++){
					if (requestedColours[i][j] != -1){
						askedCostume = j;
						askedColor = requestedColours[i][j];
						requestedColours[i][j] = -1;
					}
				}

				bool findClosest = false;
				bool finishedSearching = false;
				int  genderSwapCostume = -1;

				characterSelect = players[i].GetComponent<CharacterSelect>();
				float internalCounter = 0;
				// Each pass either moves to another costume or colour, or accepts one. The counter
				// stops the search after about 21 passes.
				while(!finishedSearching){
					internalCounter ++;
					if (internalCounter > 20){
						finishedSearching = true;
					}
					// Still in character select: the first pass decides the costume. Accepting
					// sets findClosest, so later passes run the colour branches below.
					if (characterSelect && characterSelect.state == CharacterSelectStates.characterSelect && !findClosest){
						// If they're in Character Select, give them the closest available colour; make sure family members are the same char
						if (costumes[askedCostume].character){
							askedColor = 0;
						}
						if (askedCostume == 0 || askedCostume == 1){
							wantsCharacter[i] = false;
						}

						// Accepted when the character costume is free and unlocked for this slot,
						// or when it is a base costume and no character is wanted.
						if ((!assignedColours[askedColor][askedCostume] && costumes[askedCostume].character && !lockedForPlayer[i][askedCostume]) || (!costumes[askedCostume].character && !wantsCharacter[i])){

							findClosest = true;
							// if we're Guests, and they picked male or female, send him to the last costume they used
							if (askedCostume < 2 && !NetworkManager.instance){
								if ((askedCostume == 1 && costumes[characterSelect.savedCostume].femaleSkeleton) || (askedCostume == 0 && !costumes[characterSelect.savedCostume].femaleSkeleton)){
									genderSwapCostume = characterSelect.savedCostume;
								}else{ // Actually send him to the 'genderSwapCostume' of the last one he used
									genderSwapCostume = GetGenderSwapCostume(characterSelect.savedCostume);
								}
								askedColor = characterSelect.savedColour;

							}
						}else if (lastDirection[i]){
							// backwards
							do {
								askedCostume --;
								if (costumes[askedCostume].character && !lockedForPlayer[i][askedCostume]){
									break;
								}
							}while (askedCostume != 1);
						}else{
							// forwards
							do {
								askedCostume ++;
								if (askedCostume == costumes.Length){
									askedCostume = 0;
								}
								if (costumes[askedCostume].character && !lockedForPlayer[i][askedCostume]){
									break;
								}
							}while (askedCostume != 0);
							if (askedCostume == costumes.Length){
								askedCostume = 0;
							}
						}
					}else if (!costumes[askedCostume].character){
						int freedSkeleton = (costumes[askedCostume].femaleSkeleton) ? 1 : 0;
						// If they're just Photoploying, give them the first available colour; family members can be different
						if (askedColor == 9){
							finishedSearching = true;
							continue;
						}
						// A free colour is reserved and broadcast. A taken one steps by one within
						// 0–8 with wraparound: forwards from 8 goes to 0, backwards from 0 goes to
						// 8.
						if (costumes[askedCostume].character || !assignedColours[askedColor][freedSkeleton]){
							assignedColours[askedColor][freedSkeleton] = true;
							photonView.RPC ("SetAssignedColours", PhotonTargets.Others, askedColor, freedSkeleton, true);
							
							finishedSearching = true;
						}else if (lastDirection[i]){
							// backwards
							askedColor --;
							if (askedColor == -1){
								askedColor = 8;
							}
						}else{
							// forwards
							askedColor ++;
							if (askedColor == 9){
								askedColor = 0;
							}
						}
					}else{
						// Character costume accepted: reserve it in this colour and broadcast.
						assignedColours[askedColor][askedCostume] = true;
						photonView.RPC ("SetAssignedColours", PhotonTargets.Others, askedColor, askedCostume, true);

						finishedSearching = true;
					}
				}

				// The gender-swap substitution from the offline base-costume case is applied after
				// the search.
				if (genderSwapCostume != -1){
					askedCostume = genderSwapCostume;
				}

				playerColors[i] = askedColor;
				photonView.RPC ("SetPlayerColors", PhotonTargets.Others, i, askedColor);

				playerCostumes[i] = costumes[askedCostume];
				photonView.RPC ("SetAppearance", PhotonTargets.Others, i, costumes[askedCostume].code, costumes[askedCostume].femaleSkeleton);

				if (players[i] != null && players[i].GetComponent<CharacterSelect>()){
					// AppearanceApproved is buffered so clients joining later also receive the
					// final look.
					players[i].GetComponent<CharacterSelect>().photonView.RPC("AppearanceApproved", PhotonTargets.AllBuffered, askedColor, askedCostume);
				}

				hasRequested[i] = false;
				i = 9;
			}
		}
	}

	/// <summary>
	/// Marks the slot ready and draws a random colour 0–8 and base costume 0 or 1. Taken colours
	/// step downwards with wraparound: a draw of 2 with 2 and 1 taken tries 1, then settles on 0,
	/// and from 0 the next try is 8.
	/// </summary>
	private void PlayerJoins (int number, int nth = 0){
		readyPlayers[number] = true;

		playerColors[number] = Random.Range(0,9);
		bool finished = false;

		int costumeNum = Random.Range (0, 2);

		while (!finished){
			if (!assignedColours[playerColors[number]][costumeNum]){
				assignedColours[playerColors[number]][costumeNum] = true;
				finished = true;
				SetColor(number, playerColors[number]);
				SetAppearance(number, costumes[costumeNum].code, costumes[costumeNum].femaleSkeleton);

				if (players[number] != null && players[number].GetComponent<CharacterSelect>() != null){
					players[number].GetComponent<CharacterSelect>().currentColour = playerColors[number];

				}
			}else{
				playerColors[number] --;
				if (playerColors[number] == -1){
					playerColors[number] = 8;
				}
			}
		}

		// The JoiningPlayers object, when present, shows the newcomer.
		GameObject joiningPlayers = GameObject.Find("JoiningPlayers");
		if (joiningPlayers != null){
			joiningPlayers.GetComponent<JoiningPlayers>().Join(number);
		}
	}

	private static bool InRange(int value, int length){
		return value >= 0 && value < length;
	}

	private void CreateTransition(int number){
		// Latching finished keeps Update from re-showing the ready prompts during the transition.
		finished = true;
		GameManager.instance.CreateTransition(number, -1, "", false, 0);
	}

	/// <summary>
	/// Bit i is set when entry i is true. For example, [true, false, true] gives 1 + 4 = 5.
	/// </summary>
	private int boolArrayToInt(bool[] arrayToCode){
		int answer = 0;

		for (int i = 0; i < arrayToCode.Length; i++){
			answer += (arrayToCode[i]) ? (int)Mathf.Pow(2, i) : 0;
		}

		return answer;
	}

	/// <summary>
	/// Inverse of boolArrayToInt: entry i is bit i. With forcedLength 24, the code 5 gives true,
	/// false, true followed by 21 false entries.
	/// </summary>
	private bool[] intToBoolArray(int intToUncode, int forcedLength = 0){
		int useCode = intToUncode;
		int length = Mathf.CeilToInt(Mathf.Log(intToUncode, 2));
		if (forcedLength > 0){
			length = forcedLength;
		}
		bool[] answer = new bool[length];

		for (int i = 0; i < length; i++){
			answer[i] = (useCode % 2 == 1);
			useCode /= 2;
		}

		return answer;
	}

	/// <summary>
	/// Packs the lock flags of costumes number*24 through number*24+23, so number 1 covers 24–47.
	/// Indices past the end of the table count as unlocked; with 30 costumes, entries 6–23 of
	/// window 1 are false.
	/// </summary>
	private int GetUnlocks(int playerNum, int number){
		int multiplier = number*24;
		bool[] toCode = new bool[24];
		for (int i = 0; i < 24; i++){
			if (costumes.Length > i + multiplier){
				toCode[i] = costumes[i + multiplier].locked;
			}else{
				toCode[i] = false;
			}
		}

		return boolArrayToInt(toCode);
	}

	[RPC]
	public void ShareUnlocks(int playerNum, int code1, int code2, int code3){
		if (!InRange(playerNum, lockedForPlayer.Length) || lockedForPlayer[playerNum] == null){
			return;
		}
		if (!NetworkManager.playersIControl[playerNum]){
			bool[] uncoded1 = intToBoolArray(code1, 24);
			bool[] uncoded2 = intToBoolArray(code2, 24);
			bool[] uncoded3 = intToBoolArray(code3, 24);

			for (int j = 0; j < 24; j++){
				if (j < lockedForPlayer[playerNum].Length){
					lockedForPlayer[playerNum][j] = uncoded1[j];
				}
				if (j+24 < lockedForPlayer[playerNum].Length){
					lockedForPlayer[playerNum][j+24] = uncoded2[j];
				}
				if (j+48 < lockedForPlayer[playerNum].Length){
					lockedForPlayer[playerNum][j+48] = uncoded3[j];
				}
			}
		}else{
			if (code1 != lockedCode1 || code2 != lockedCode2 || code3 != lockedCode3){
				photonView.RPC ("ShareUnlocks", PhotonTargets.OthersBuffered, playerNum, lockedCode1, lockedCode2, lockedCode3);
			}
		}
	}

	[RPC]
	private void SetAssignedColours(int colour, int costume, bool value){
		if (startedToInitialize){ // To solve late-joining clients not getting correct RPCs
			if (!InRange(colour, assignedColours.Length) || assignedColours[colour] == null || !InRange(costume, assignedColours[colour].Length)){
				return;
			}
			assignedColours[colour][costume] = value;
		}
	}

	[RPC]
	private void SetPlayerColors(int playerNumber, int value){
		if (initialized){ // To solve late-joining clients not getting correct RPCs
			if (!InRange(playerNumber, playerColors.Length) || value < -1 || value >= colorNames.Length){
				return;
			}
			playerColors[playerNumber] = value;
		}
	}

	[RPC]
	private void SendEverything(){
		StartCoroutine(SendEverything2());
	}

	// This coroutine sends ALL player info to any random clients which might have missed some RPCs.
	// Should be called although not needed by the master client when first starting a game, 
	// and repeatedly always by masterclient every frame while he's in character selection and ready isn't activated.
	private IEnumerator SendEverything2(){
		int sendEverythingId = Random.Range(0,9999);
		if (PhotonNetwork.isMasterClient){

			// If we're already running SendEverything, wait for it to finish before sending any more. Then extend MaxOut.
			float tempCounter = 0;
			// Waits in 0.5 s steps for a running replay to finish. After more than 10 s it clears
			// the flag and proceeds anyway.
			while(sendingEverything){
				yield return new WaitForSeconds(0.5f);
				tempCounter += 0.5f;
				if (tempCounter > 10){ // Paranoid prevention of locking up
					sendingEverything = false;
				}
				if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
					yield break;
				}
			}

			sendingEverything = true;
			
			yield return new WaitForSeconds(0.1f);
			if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
				yield break;
			}


			// Update the timer if needed
			if (onlineTimer != Mathf.Infinity){
				onlineTimer = Mathf.Min (NetworkManager.instance.waitTimerSeconds, onlineTimer + NetworkManager.instance.waitTimerExtraSeconds);
			}
			photonView.RPC ("UpdateTime", PhotonTargets.Others, onlineTimer);

			GameManager.instance.SendGameMode();

			if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
				yield break;
			}

			// First send all lists, then loop through sending all RPCs in turn
			for (int i = 0; i < 9; i++){

				if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
					yield break;
				}

				// Colour, appearance and ready flag are sent 0.05 s apart only for slots past
				// character select.
				if (players[i] != null && players[i].GetComponent<CharacterSelect>() != null && players[i].GetComponent<CharacterSelect>().state != CharacterSelectStates.characterSelect){ // i.e. colour and costume selected in a not-cancelled manner
					
					yield return new WaitForSeconds(0.05f);
					if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
						yield break;
					}
					photonView.RPC ("SetPlayerColors", PhotonTargets.Others, i, playerColors[i]);

					yield return new WaitForSeconds(0.05f);
					photonView.RPC ("SetAppearance", PhotonTargets.Others, i, playerCostumes[i].code, playerCostumes[i].femaleSkeleton);

					yield return new WaitForSeconds(0.05f);
					photonView.RPC ("SetReadyPlayers", PhotonTargets.Others, i, readyPlayers[i]);

					yield return new WaitForSeconds(0.05f);
					
					if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
						yield break;
					}
				}
				for (int j = 0; j < costumes.Length; j++){
					if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
						yield break;
					}
					photonView.RPC("SetAssignedColours", PhotonTargets.Others, i, j, assignedColours[i][j]);
				}

				// Occupied slots are re-added to the player lists locally and, buffered, on every
				// other client.
				if (NetworkManager.playersInGame[i]){
					NetworkManager.instance.AddPlayerToLists(i, NetworkManager.playersControl[i], NetworkManager.playerNames[i], 0);
					NetworkManager.instance.photonView.RPC("AddPlayerToLists", PhotonTargets.OthersBuffered, i, NetworkManager.playersControl[i], NetworkManager.playerNames[i], 0);
				}
			}
			if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
				yield break;
			}

			CharacterSelect tempCharacterSelect = null;
			// Then send all states so no clients start transitioning before they know everyone's up
			for (int i = 0; i < 9; i++){
				if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
					yield break;
				}

				if (players[i] != null && players[i].GetComponent<CharacterSelect>() != null){
					tempCharacterSelect = players[i].GetComponent<CharacterSelect>();
					tempCharacterSelect.photonView.RPC("UpdateState", PhotonTargets.Others, (int)tempCharacterSelect.state);
					tempCharacterSelect.photonView.RPC("AppearanceApproved", PhotonTargets.Others, tempCharacterSelect.currentColour, tempCharacterSelect.currentCostume);
				}
			}
			if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
				yield break;
			}
			// Send unlockTracker information
			int tempCode1 = 0;
			int tempCode2 = 0;
			int tempCode3 = 0;
			// Lock codes go out buffered for each occupied slot, so late joiners also receive
			// them.
			for (int i = 0; i < 9; i++){
				if (!PhotonNetwork.connected || NetworkManager.instance == null || Application.loadedLevel != (int)scenes.MenuPlayerRecord){
					yield break;
				}

				if (NetworkManager.playersInGame[i]){
					tempCode1 = GetUnlocks (i, 0);
					tempCode2 = GetUnlocks (i, 1);
					tempCode3 = GetUnlocks (i, 2);
					photonView.RPC ("ShareUnlocks", PhotonTargets.OthersBuffered, i, tempCode1, tempCode2, tempCode3);
				}
			}
			sendingEverything = false;
			FPSDisplay.counter --;
		}
	}
}
