/*
 * Runs a single scene change as a state machine. State 0 plays a short slow-motion, slides the
 * panel in, forces several garbage collections and loads the "Loading" scene. State 1 loads the
 * target scene, asynchronously with a pro license, and activates it when ready or at a network
 * sync time. State 2 slides the panel out, and state 3 unpauses input and destroys the object.
 * playerNumber chooses what the panel shows. Online, the master client sets a shared syncTime and
 * tells the other clients by RPC to create matching transitions.
 */
using UnityEngine;
using System.Collections;

public class LevelTransition : MonoBehaviour {
	public TextMesh transitionText;
	public LocalizedText transitionLocalization;
	public LocalizedText colourmasterLocalization;
	public GameObject hueObject;
	public GameObject valObject;
	public SpriteRenderer GMP1;
	public SpriteRenderer GMP2;
	public string[] GMP1SpriteStrings;
	public string[] GMP2SpriteStrings;
	public GameObject skull;
	public GameObject colourmaster;
	public GameObject runteam;
	
	/// <summary>
	/// 0 to 8 show that player's cheer and character. Negative codes select other panels: -3
	/// game-mode sprites, -5 jeer with skull, -6 jeer, -7 blank, -8 and -9 fixed lines, -10
	/// colourmaster, -11 run team. Any other value shows "oops!", except -1, which sets no text.
	/// </summary>
	public int playerNumber = -1;
	public string forceLevel = string.Empty;
	public int nextLevel = -1;
	public float minTransitionTime = 2.0f;
	public bool remoteCall;
	/// <summary>
	/// Zero means no network sync; otherwise a time on the Photon clock when clients activate the
	/// scene.
	/// </summary>
	public double syncTime;

	GameManager gameManager = null;
	ChallengeManager challengeManager = null;
	
	bool textIsSet = false;
	//0 - margins closing
	//1 - loading
	//2 - finished loading, margins opening
	//3 - complete
	int state = 0;
	float transitionTime = 0;
	
	/// <summary>
	/// Length of the current slide or wait phase, in seconds.
	/// </summary>
	float targetTime = 0.25f;
	AsyncOperation levelAsync;
	
	//0 - pausing
	//1 - paused
	//2 - Finished pausing, loading scene
	int substate = 0;

	bool challengeInitialized = false;
	bool challengeWin = false;
	float prevAsyncProgress;

	int garbageCollectorCounter = 0;

	float loadTime = 0f;

	bool spriteInitialized = false;

	public static LevelTransition instance = null;

	void Awake() 
	{
		// A second instance destroys its whole root, so only one transition runs at a time.
		if(instance != null && instance != this)
		{
			Destroy(transform.root.gameObject);
			return;
		}else{
			instance = this;
		}

		InputParser.pause = true;
		spriteInitialized = false;

		if(!gameManager)
			gameManager = GameManager.instance;

		// Keeps the transition alive through the scene loads it starts itself.
		DontDestroyOnLoad(transform.parent.gameObject);
	}

	void Start()
	{
		Time.timeScale = 1;

		CheckNext();

		StatTracker.ModStat("numCompleteAll", 1);

		if (NetworkManager.instance != null)
		{
			if (PhotonNetwork.isMasterClient)
			{
				// The master picks a time 7 seconds ahead and has every other client create a
				// transition with remoteCall set.
				syncTime = PhotonNetwork.time + 7;
				gameManager.photonView.RPC("CreateTransition",
					PhotonTargets.Others, playerNumber, nextLevel,
					forceLevel, true, syncTime);
			}
			else if (!remoteCall)
			{
				// A non-master client discards transitions it made itself and keeps only the one
				// the master requested.
				Destroy(transform.root.gameObject);
			} else {
				gameManager.GetNextLevel();
			}
		}

		if (NetworkManager.instance != null && Application.loadedLevel == (int)scenes.MenuPlayerRecord)
		{
			NetworkManager.instance.SendPlayerRecord();
    	}
	}
	
	void Update()
	{
		// Runs once; -1 leaves the panel unset, and -7 is handled separately below.
		if (!textIsSet && playerNumber != -1 && playerNumber != -7)
		{
			CostumesManager costumesManager = GameManager.instance.GetComponent<CostumesManager>();
			Costume cost = null;

			textIsSet = true;
			transitionText.color = Color.white;
			renderer.material.color = Color.black;

			if (playerNumber >= 0 && playerNumber <= 8)
			{
				// The background uses the player's colour darkened to 70 percent.
				renderer.material.color = costumesManager.GetColor(playerNumber) * 0.7f;

				cost = costumesManager.GetCostume(playerNumber);
				if (cost.character)
				{
					// Fills the name that the cheer text inserts.
					LocalizationDictionary.insertNameHere = cost.name;
				}
				else if (cost.femaleSkeleton)
				{
					LocalizationDictionary.insertNameHere = costumesManager.GetColorName(playerNumber) + " val";
				}
				else
				{
					LocalizationDictionary.insertNameHere = costumesManager.GetColorName(playerNumber) + " hue";
				}
				transitionLocalization.Write(LocalizationDictionary.PrepareCheer(), true, Language.none);

			}
			else if (playerNumber == -3)
			{
				// The sprite arrays are indexed by game mode, and space adventure uses the Space
				// entry.
				int gameMode = gameManager.gameMode;
				if (gameManager.spaceAdventure)
				{
					gameMode = (int)GameModes.Space;
				}
				GMP1.sprite = (Sprite)Resources.Load(LocalizedImage.GetImagePath(GMP1SpriteStrings[gameMode]), typeof(Sprite));
				GMP2.sprite = (Sprite)Resources.Load(LocalizedImage.GetImagePath(GMP2SpriteStrings[gameMode]), typeof(Sprite));
				renderer.material.color = new Color(0.97f, 0.9f, 0.81f, 1);
			}
			else if (playerNumber == -5)
			{
				transitionLocalization.Write(LocalizationDictionary.PrepareJeer(), true, Language.none);
				
				skull.GetComponent<SpriteRenderer>().enabled = true;
				skull.GetComponent<Animator>().enabled = true;
			} else if (playerNumber == -6)
			{
				transitionLocalization.Write(LocalizationDictionary.PrepareJeer(), true, Language.none);
			}
			else if (playerNumber == -8)
				transitionLocalization.Write("get ready to runbow!", false, Language.none);
			else if (playerNumber == -9)
				transitionLocalization.Write("runbow ran!", false, Language.none);
			else if (playerNumber == -10){
				transitionLocalization.Write(string.Empty, false, Language.none);
				colourmasterLocalization.Write("colourmaster wins!", false, Language.none);
				colourmaster.renderer.enabled = true;
			}
			else if (playerNumber == -11) {
				transitionLocalization.Write(string.Empty, false, Language.none);
				colourmasterLocalization.Write("run team wins!", false, Language.none);
				runteam.renderer.enabled = true;
			}
			else
				transitionLocalization.Write("oops!", false, Language.none);
		}
		else if (playerNumber == -7 && !textIsSet)
		{
			renderer.material.color = Color.black;
			transitionLocalization.Write(string.Empty, false, Language.none);
			textIsSet = true;
		}

		if (textIsSet && !spriteInitialized)
		{
			hueObject.renderer.enabled = false;
            hueObject.GetComponent<SkeletonAnimation>().enabled = false;
			
			valObject.renderer.enabled = false;
            valObject.GetComponent<SkeletonAnimation>().enabled = false;
			
			if (playerNumber >-1 && playerNumber < 9)
			{
				// Shows the val skeleton for costumes with femaleSkeleton and the hue skeleton
				// otherwise.
				GameObject charObj = GameManager.instance.GetComponent<CostumesManager>().GetCostume(playerNumber).femaleSkeleton ? valObject : hueObject;
				charObj.GetComponent<AnimationSetter>().InitializeFromOutside(playerNumber, charObj.GetComponent<SkeletonAnimation>());
				charObj.renderer.enabled = true;
                charObj.GetComponent<SkeletonAnimation>().enabled = true;
			}
			spriteInitialized = true;
		}
		
		Animate();
	}
	
	/// <summary>
	/// Stops other scripts from changing time scale, then, if a challenge was won or a round is
	/// running with a player, waits 0.1 scaled seconds at 0.1 speed (about one real second). It
	/// then sets substate 2 to start the slide.
	/// </summary>
	IEnumerator TimeSlow()
	{
		TimeOverride timeOverride = FindObjectOfType<TimeOverride>();
		if(timeOverride)
			timeOverride.blocked = true;

		PowerupsController powerupsController = FindObjectOfType<PowerupsController>();
		if(powerupsController)
			powerupsController.NoMoreTimeScale();

		Time.timeScale = 1f;
		if (challengeWin || (gameManager.IsAGameRunning() && FindObjectOfType<MovementController>())) {
			Time.timeScale = 0.1f;
			yield return new WaitForSeconds(.1f);
		} else {
			yield return new WaitForSeconds(0f);
		}

		Time.timeScale = 1f;
		substate = 2;
	}

	private void CheckNext(){
		challengeManager = ChallengeManager.instance;
		if(ChallengeManager.instance != null)
		{		
			// forceLevel defaults to the challenge's target scene, and the challenge is handled
			// only once.
			if(challengeManager != null && !challengeInitialized)
			{
				if(forceLevel == string.Empty)
					forceLevel = challengeManager.targetScene;

				if(challengeManager.GetState() != ChallengeState.Start)
				{
					// A death (-5) restarts the challenge with its timer at zero.
					if(playerNumber == -5)
					{
						challengeManager.timer = 0;
						challengeManager.SetState(ChallengeState.Start);
					}
					else if(playerNumber == -7 && forceLevel == challengeManager.targetScene)
					{
						// A blank transition heading to the challenge scene leaves the challenge
						// and goes to its menu.
						challengeManager.timer = -1;
						challengeManager.SetState(ChallengeState.End);
						forceLevel = challengeManager.isSpace ? "MenuSpace" : "MenuChallenge";
					}
					else
					{
						// Any other result ends the challenge as a win; the player is recorded
						// only when the current scene is the target, compared case-insensitively.
						challengeManager.SetState(ChallengeState.End);
						if(Application.loadedLevelName.ToLower() == challengeManager.targetScene.ToLower())
						{
							ChallengeMenu.mainPlayer = playerNumber;
						}
						challengeWin = true;
						if(forceLevel == challengeManager.targetScene)
							forceLevel = challengeManager.isSpace ? "MenuSpace" : "MenuChallenge";
					}
				}

				challengeInitialized = true;
			}
		}
		else if(nextLevel == -1 && forceLevel == string.Empty) // Here we determine what the next level is by searching it up. It only triggers once.
		{
			// Without a GameManager, the next level is the main menu.
			GameManager check = GameManager.instance;
			if(check == null)
				nextLevel = (int)scenes.MenuPrimary;
			else
				nextLevel = check.GetNextLevel();
		}
	}
	
	void Animate()
	{
		loadTime += Time.deltaTime;

		if(state == 0)
		{
			if(substate == 0)
			{
				Time.timeScale = 1f;
				StartCoroutine(TimeSlow());
				substate = 1;
			}
			if (substate == 2)
			{
				Time.timeScale = 1;
				transitionTime += Time.deltaTime;
				// Mathf.Lerp clamps its fraction, so the panel stops at x = 0 even if the timer
				// overshoots.
				transform.localPosition = new Vector3(Mathf.Lerp(-64, 0, transitionTime/targetTime), 0,5);
			}
						
			if (transitionTime >= targetTime)
			{
				if(substate < 3)
				{
					// If Bowhemoth is busy, it is aborted and this branch runs again next frame.
					if(BowhemothManager.bowhemothManager != null)
					{
						if(BowhemothManager.bowhemothManager.GetAsyncSafe()) // Do this before music so that bowhemoth transition state doesn't suddenly freeze due to no update()
						{
							substate = 3;
						}
						else
						{
							BowhemothManager.bowhemothManager.Abort(); // Flat out cut off bowhemoth to prevent any async threads from overlapping, may have unintended effects?
						}
					}
					else
					{
						substate = 3;
					}
					
					// The first collection sets the counter to 1, and substate 3 collects once per
					// frame until the counter passes 5, so six collections in total.
					System.GC.Collect();
					garbageCollectorCounter = 1;
				}
				else if(substate == 3)
				{
					System.GC.Collect();
					garbageCollectorCounter++;
					if(garbageCollectorCounter > 5)
					{
						substate = 4;
					}
				}
				else if(substate == 4)
				{
					gameManager.PrintStats();
					if(challengeManager != null)
					{
						challengeManager.DetachFromCamera();
					}
					// The small "Loading" scene is loaded before the target scene; CheckResets
					// then restores gravity, and the master picks a new random seed.
					Application.LoadLevel("Loading");
					substate = 5;
					CheckResets();

					if(NetworkManager.instance != null && PhotonNetwork.isMasterClient)
					{
						gameManager.SetRandomSeed();
					}
				}
				else if(substate == 5)
				{
					state++;
					transitionTime = 0;
					// The next phase waits at least minTransitionTime.
					targetTime = minTransitionTime; //Give the next level time to drift up and in.
				}
			}
		}
		else if(state == 1)
		{
			if(!Application.HasProLicense())
			{

			}
			else if (levelAsync == null)
			{
				// Activation is held back so the scene switches only when keyPress allows it.
				if(forceLevel == string.Empty)
					levelAsync = Application.LoadLevelAsync(nextLevel);
				else
					levelAsync = Application.LoadLevelAsync(forceLevel);
				levelAsync.allowSceneActivation = false;
			}
			else
			{

			}
			
			transitionTime += Time.deltaTime;
			
			bool keyPress = false;
			
			if(!Application.HasProLicense())
			{
				if(transitionTime >= targetTime)
					keyPress = true;
			}
			else if(syncTime == 0)
			{
				// Unity stops async progress at 0.9 while activation is held, so 0.9 means ready;
				// after 20 seconds the scene is activated anyway, once the minimum time has
				// passed.
				if (levelAsync.progress >= 0.9f || transitionTime > 20 || levelAsync.isDone)
					if (transitionTime >= targetTime)
						keyPress = true;
				prevAsyncProgress = levelAsync.progress;
			}
			else if(PhotonNetwork.time >= syncTime)
			{
				keyPress = true;
				Debug.Log("We synced at " + PhotonNetwork.time);
			}

			if (keyPress)
			{
				if(!Application.HasProLicense())
				{
					if(forceLevel == string.Empty)
						Application.LoadLevel(nextLevel);
					else
						Application.LoadLevel(forceLevel);
				}
				else if(levelAsync != null)
				{
					levelAsync.allowSceneActivation = true;
				}

				state++;
				StatTracker.SaveStats();
				if(ChallengeManager.instance == null)
					SaveManager.SaveData();
				if (NetworkManager.instance == null)
				{
					transitionTime = 0;
				}
				else
				{
					// Online, the slide-out starts half a second later.
					transitionTime = -0.5f;
				}
				targetTime = 0.25f;
			}
		}
		else if(state == 2)
		{
			// Online, the slide-out waits until 2 seconds after the shared sync time.
			if(syncTime == 0 || PhotonNetwork.time >= syncTime + 2)
			{
				transitionTime += Time.deltaTime;
				transform.localPosition = new Vector3(Mathf.Lerp(0, 64, Mathf.Clamp01(transitionTime/targetTime)), 0,5);
				
				if (transitionTime >= targetTime)
				{
					state++;
				}
			}
		}
		else if(state == 3)
		{
			InputParser.pause = false;

			Destroy(transform.root.gameObject); // In case someone has spaghettied unity hard enough that a new intance of Leveltransition is created
		}
		else
		{
		}
	}
	
	void CheckResets()
	{
		// Restores the base gravity from any GravityOverride before the level changes.
		GravityOverride gravityOverride = FindObjectOfType<GravityOverride>();
		if(gravityOverride != null)
			Physics.gravity = gravityOverride.baseGravity;
	}
}
