/*
 * Drives a grid-based challenge-selection menu: it collects the scene's Challenge objects into a
 * square grid, restores progress through SaveManager, and lets one player slide a cursor over
 * unlocked cells and launch a challenge. Update works as a small state machine gated by
 * goingToChallenge, managerFound and managerDone. On the first frame it looks for a
 * ChallengeManager left by a finished challenge and passes it to CheckManager, which may start
 * CompleteChallenge to award medals and unlock neighbours. The unlock and intro coroutines clear
 * managerDone while they run and set it again at the end, so menu input waits for them. The
 * adventure grid is 12 by 12, split into four 6 by 6 quadrants plus a satura cell addressed as
 * (-1,-1); the space grid is 6 by 6. Static flags keep unlock state across scene loads until
 * ClearStatics resets them.
 */
using UnityEngine;
using System.Collections;

public class ChallengeMenu : MonoBehaviour {
	/// <summary>
	/// Start lowers this to 6 for space before InitGrid runs, so the grid array and every loop over
	/// gridSize * gridSize are sized after that change. Half of it (6 in adventure) is the quadrant
	/// boundary used throughout.
	/// </summary>
	private int gridSize = 12;//Change according to how the grid should look
	/// <summary>
	/// Rate at which moveTimer climbs from 0 to 1 during a slide; at 8 a move between neighbouring
	/// cells takes an eighth of a second.
	/// </summary>
	public float cursorSpeed = 8f;
	/// <summary>
	/// Units per second given to Vector3.MoveTowards when the grid camera travels to cameraTarget.
	/// </summary>
	public float cameraSpeed = 16f;
	/// <summary>
	/// Seconds of input lockout after a slide or a shudder ends. SetMusic also hands it to
	/// MusicManager.Play when one chill track replaces another.
	/// </summary>
	public float moveCooldown = 0.2f;
	/// <summary>
	/// How long the cursor shakes after a rejected move.
	/// </summary>
	public float shudderTime = 0.2f;
	/// <summary>
	/// Pause before the first medal, between medals and before the space fragment flies to its
	/// slot.
	/// </summary>
	public float newMedalDelay = 1f;

	/// <summary>
	/// When set, Start wipes saved data before InitGrid, so the grid loads as if there were no
	/// save.
	/// </summary>
	public bool clearSave = false;//DEBUG
	
	//The actual world (with the challenge available)
	public GameObject forest;
	public GameObject tropical;
	public GameObject prison;
	public GameObject spooky;
	public GameObject satura;
	/// <summary>
	/// Indexed by quadrant: 0 for x and y below 6, 1 for x above 5, 2 for y above 5, 3 for both.
	/// The space grid uses only index 0.
	/// </summary>
	public SpriteRenderer[] poster;//Same here but with the posters
	public bool isSpace = false;
	/// <summary>
	/// VerifyStats runs while this is true. Only the adventure branch of VerifyStats clears it, so
	/// space visits recount stats on every Start.
	/// </summary>
	private static bool firstVisit = true;
	/// <summary>
	/// Input index of the player who drives the menu. Start clamps it to 0..8 and moves it to the
	/// first ready player.
	/// </summary>
	public static int mainPlayer = 0;

	/// <summary>
	/// Loaded from and saved to separate keys for adventure and space.
	/// </summary>
	public int medals = 0;//Starting medals

	//Opens certain parts of the grid
	private static bool saturaUnlocked = false;
	/// <summary>
	/// One flag per quadrant, using the same 0..3 indexing as poster.
	/// </summary>
	private static bool[] posterUnlocked = new bool[4];
	private static bool spacePosterUnlocked = false;
	private static bool pluntoUnlocked = false;

	//The stuff that actually has to do with controlling the various aspects of the area
	private Challenge[,] challengeGrid;
	private Camera gridCamera;
	private Transform cursor;
	/// <summary>
	/// Grid position of the cursor; x below 0 means it is on the satura cell.
	/// </summary>
	private Vector2 cursorCoord = Vector2.zero;
	private Animator cursorAnimator;
	/// <summary>
	/// Subtracted from a cell's position, together with one unit along -z, to place the cursor: 0.5
	/// up in adventure, 1.5 in space.
	/// </summary>
	private Vector2 cursorOffset;
	/// <summary>
	/// Cell the current slide started from; UpdateCursor lerps from here to cursorCoord.
	/// </summary>
	private Vector2 lastCoord = Vector2.zero;
	private bool cursorMoving = false;
	private bool cameraMoving = false;
	private Vector3 cameraTarget = Vector3.zero;
	/// <summary>
	/// Lerp factor of the current slide, from 0 to 1.
	/// </summary>
	private float moveTimer = 0f;
	private float shudderTimer = 0f;
	/// <summary>
	/// Direction of the rejected move; the shake runs along this axis only.
	/// </summary>
	private Vector2 shudderDir = Vector2.zero;
	private float cooldownTimer = 0f;
	/// <summary>
	/// Row (5 or 6) the cursor came from when it entered satura; MoveCursor uses it to choose the
	/// exit cell and the camera half.
	/// </summary>
	private int lastY = 0;
	/// <summary>
	/// Resting positions of the six space fragments in the display, recorded while the grid loads.
	/// </summary>
	private Vector3[] fragmentStart;
	
	//MAGIC STUFF
	private bool goingToChallenge = false;
	/// <summary>
	/// Makes the lookup for a returning ChallengeManager happen on the first Update only.
	/// </summary>
	private bool managerFound = false;
	/// <summary>
	/// Menu input is handled only while this is true; CheckManager and every unlock coroutine set
	/// it when their work is done.
	/// </summary>
	private bool managerDone = false;
	/// <summary>
	/// Delays SaveProgress until input resumes, so the save happens after medal awards and unlocks
	/// have changed the grid.
	/// </summary>
	private bool saveWhenReady = false;
	
	//The display which shows information between challenges
	public ChallengeDisplay display;
	public GameObject challengeManager;
	public GameObject transition;
	public GameObject pauseBack;
	public GameObject pluntoPortal;
	public GameObject pluntoAnimation;
	public GameObject tinyPlunto;
	/// <summary>
	/// Instance of the pause overlay; while it is not null, Update sends input to the overlay
	/// instead of the grid.
	/// </summary>
	private GameObject goBack = null;

	/// <summary>
	/// The order matters: gridSize must change before InitGrid, InitGrid must fill the grid before
	/// InitCursor reads cell (0,0), and cameraTarget equals the camera position so UpdateCursor
	/// does not start a camera move.
	/// </summary>
	void Start() {
		if (isSpace) { gridSize = 6; }
		mainPlayer = Mathf.Clamp (mainPlayer, 0, 8);
		CostumesManager costumeM = GameManager.instance.GetComponent<CostumesManager>();
		// Moves mainPlayer up to the first player CostumesManager reports as ready. For example,
		// if player 3 is not ready and player 4 is, the cursor belongs to player 4; reaching 8
		// falls back to player 0.
		while (!costumeM.GetReadyPlayers(mainPlayer))
		{
			mainPlayer++;
			if (mainPlayer >= 8)//if we couldn't find the player, it means everyone is going to fallback
			{
				mainPlayer = 0;
				break;
			}
		}

		if (clearSave) { SaveManager.ClearData(); }
		gridCamera = GameObject.Find ("_GridCamera").GetComponent<Camera>();//Setting the cameraTarget is done here to make sure it doesn't play an annimation at the start
		cameraTarget = gridCamera.transform.localPosition;
		InitGrid ();
		InitCursor ();//And set the music
		SetMusic (cursorCoord);
		UpdateDisplays ();

		// Rebuilds the medal statistics from the loaded grid.
		if (firstVisit) { VerifyStats (); }
	}
	
	void Update() {
		if (!goingToChallenge) {
			// Runs once, on the first frame after the scene loads.
			if (!managerFound) {
				// Unity adds "(Clone)" to the names of instantiated copies, and GoToChallenge
				// instantiates the challengeManager prefab, so this finds the manager of the
				// challenge just played.
				GameObject tempManager = GameObject.Find ("_ChallengeManager(Clone)");
				if (tempManager != null) {
					ChallengeManager manager = tempManager.GetComponent<ChallengeManager> ();
					if (manager != null) {
						cursorAnimator.SetBool("show", false );
						CheckManager (manager);//This loads in the data for the completed manager
					}
				} else {//This is the starting animation for the adventure mode
					// With no manager, the first adventure entry plays FirstVisit, which sets
					// managerDone itself when the intro ends; every other case opens the menu at
					// once.
					if (!isSpace && !SaveManager.LoadBool ("AdventureFirstTime")) {
						StartCoroutine (FirstVisit());
					} else {
						if (isSpace && !SaveManager.LoadBool ("SpaceFirstTime")) {
							SaveManager.SaveBool ("SpaceFirstTime", true);
						}
						managerDone = true;
					}
				}
				// Set in every case so the lookup above never repeats.
				managerFound = true;
			} else {
				if (managerDone) {
					// Waits for any level transition to finish before taking input.
					if (LevelTransition.instance == null){
						if (goBack == null){//Directions and selecting the challenge happen here
							// The cursor reappears only once no save is pending; the save runs in
							// this same frame, so it shows on the next one.
							if (!cursorAnimator.GetBool("show") && !saveWhenReady) {//Play a sound and bring the cursor back if we're not back from the game yet
								cursorAnimator.SetBool("show", true );
								SoundManager.Play ("GUI/Wobble");
							}
							if (saveWhenReady) {
								SaveProgress ();
								saveWhenReady = false;
							}

							// A move or a launch is accepted only when no slide, camera move,
							// shudder or cooldown is running. Vertical input is checked before
							// horizontal, so a diagonal stick moves the cursor up or down.
							if (!cursorMoving && !cameraMoving && shudderTimer <= 0f && cooldownTimer <= 0f) {
								if (InputParser.GetVertical (mainPlayer) > 0.5f) {
									if (MoveCursor (Vector2.up)) { SoundManager.PlayMenuScroll (3); }
								} else if (InputParser.GetVertical (mainPlayer) < -0.5f) {
									if (MoveCursor (-Vector2.up)) { SoundManager.PlayMenuScroll (0); }
								} else if (InputParser.GetHorizontal (mainPlayer) > 0.5f) {
									if (MoveCursor (Vector2.right)) { SoundManager.PlayMenuScroll (1); }
								} else if (InputParser.GetHorizontal (mainPlayer) < -0.5f) {
									if (MoveCursor (-Vector2.right)) { SoundManager.PlayMenuScroll (2); }
								}
								if (InputParser.GetMenuNextDown(mainPlayer))
								{
									GoToChallenge(cursorCoord);//Bring in the challenge manager
									SoundManager.Play ("GUI/Hah");
								}
							}
							// Opens the pause overlay 10 units in front of the main camera.
							if (InputParser.GetMenuBackDown (mainPlayer))
							{
								goBack = (GameObject)Instantiate(pauseBack, Camera.main.transform.position + Vector3.forward * 10, Quaternion.identity);//Some buttons are there over the top
							}
							// Advances the slide, shake, camera and cooldown once per frame.
							UpdateCursor();
						}else if (LevelTransition.instance == null){//Or some aren't....
							if (InputParser.GetMenuBackDown (mainPlayer))
							{
								Destroy (goBack);
							}
							
							if (InputParser.GetTauntDown (mainPlayer))
							{
								Destroy (goBack);
								SaveManager.prioritySave = true;
								SaveManager.SaveData(false);
							}
							
							if (InputParser.GetMenuNextDown (mainPlayer))
							{
								SaveManager.prioritySave = true;
								GameManager.instance.GoingBackInMenus();
								mainPlayer = 0;
								GameManager.instance.CreateTransition (-7, -1, "MenuCharacterSelect");
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates a ChallengeManager for the cell. Only if its Initialize accepts does the menu lock
	/// itself, pick the music for the challenge and start the transition.
	/// </summary>
	public void GoToChallenge(Vector2 tarCoord) {
		if (!goingToChallenge) {
			ChallengeManager tempManager = ((GameObject)Instantiate (challengeManager)).GetComponent<ChallengeManager> ();
			Challenge tempChallenge = GetChallenge(tarCoord);
			if (tempManager.Initialize (tarCoord, tempChallenge.targetScene, tempChallenge.targetChallenge, isSpace)) {//If we can initialize it, go there!
				goingToChallenge = true;

				// Quadrant index: (7,2) gives 1, (3,9) gives 2 and (8,8) gives 3. The satura cell
				// at (-1,-1) gives 0, so it uses the forest tracks unless its difficulty is 3.
				int tempLevel = 0;
				if (tarCoord.x > 5f) { tempLevel++; }
				if (tarCoord.y > 5f) { tempLevel += 2; }

				if (!isSpace) {
					// In every quadrant difficulty 3 plays the same track, difficulty 2 plays the
					// party track and anything else plays the groove track.
					if (tempLevel == 0) {
						if (tempChallenge.difficulty == 3) {
							GameManager.instance.currentMusic = "SaturaTheme";
						} else if (tempChallenge.difficulty == 2) {
							GameManager.instance.currentMusic = "ForestParty";
						} else {
							GameManager.instance.currentMusic = "ForestGroove";
						}
					} else if (tempLevel == 1) {
						if (tempChallenge.difficulty == 3) {
							GameManager.instance.currentMusic = "SaturaTheme";
						} else if (tempChallenge.difficulty == 2) {
							GameManager.instance.currentMusic = "IslandParty";
						} else {
							GameManager.instance.currentMusic = "IslandGroove";
						}
					} else if (tempLevel == 2) {
						if (tempChallenge.difficulty == 3) {
							GameManager.instance.currentMusic = "SaturaTheme";
						} else if (tempChallenge.difficulty == 2) {
							GameManager.instance.currentMusic = "PrisonParty";
						} else {
							GameManager.instance.currentMusic = "PrisonGroove";
						}
					} else if (tempLevel == 3) {
						if (tempChallenge.difficulty == 3) {
							GameManager.instance.currentMusic = "SaturaTheme";
						} else if (tempChallenge.difficulty == 2) {
							GameManager.instance.currentMusic = "NightmareParty";
						} else {
							GameManager.instance.currentMusic = "NightmareGroove";
						}
					}
				} else {
					// In space, difficulty 3 or any of the six cells that UnlockPlunto needs
					// completed gets the boss track.
					if (tempChallenge.difficulty == 3 || (
						tarCoord == new Vector2(0,0) ||
						tarCoord == new Vector2(2,2) ||
						tarCoord == new Vector2(2,4) ||
						tarCoord == new Vector2(4,2) ||
						tarCoord == new Vector2(5,0) ||
						tarCoord == new Vector2(0,5)
					)) {
						Debug.Log ("Gosh!");
						GameManager.instance.currentMusic = "SpaceBoss";
					} else if (tempChallenge.difficulty == 2) {
						GameManager.instance.currentMusic = "SpacePartyIntro";
					} else {
						GameManager.instance.currentMusic = "SpaceGrooveIntro";
					}
				}

				GameManager.instance.CreateTransition(-7, -1, string.Empty);//Go there! (not on loop)
			}
		}
	}
	
	/// <summary>
	/// Awards medals one at a time until the cell's completeRating reaches setValue. completeRating
	/// -1 means no medal and 0..2 mean one to three medals. For example, a fresh cell given
	/// setValue 2 loops three times, through ratings 0, 1 and 2, and adds three medals; a setValue
	/// at or below the current rating awards nothing.
	/// </summary>
	public IEnumerator CompleteChallenge(Vector2 tarCoord, int setValue = 0) {
		// Yields once so the remaining work runs on a later frame, after CheckManager has
		// refreshed the display and destroyed the manager.
		yield return new WaitForSeconds(0f);
		
		int startRating = GetChallenge(tarCoord).completeRating;
		if (setValue > startRating) { yield return new WaitForSeconds (newMedalDelay); }//Wait a bit before getting a new medal
		while (setValue > GetChallenge(tarCoord).completeRating) {//A check to see if we get more than one medal
			
			medals++;//Increment medals
			GetChallenge(tarCoord).NewMedal();//This plays the sound
			GetChallenge(tarCoord).SetComplete(GetChallenge(tarCoord).completeRating + 1);//Complete the challenge with one more medal
			if(!isSpace){ StatTracker.ModStat("numMedals", 1); }else{ StatTracker.ModStat("numSpaceMedals", 1); }

			// A rating of 0 right after the increment means this was the first medal. The x >= 0
			// test leaves satura out, and only the in-bounds orthogonal neighbours are unlocked.
			if (GetChallenge(tarCoord).completeRating == 0 && tarCoord.x >= 0f)//If this was a new 1-medal win
			{
				if (!isSpace) {//This is how we track some stats!
					// gridSize / 2f is 6 in adventure, so for example (8,3) counts toward the
					// island stat.
					if (tarCoord.x < gridSize / 2f && tarCoord.y < gridSize / 2f) { StatTracker.ModStat("numForest1Medal", 1); }
					else if(tarCoord.x >= gridSize / 2f && tarCoord.y < gridSize / 2f) { StatTracker.ModStat("numIsland1Medal", 1); }
					else if(tarCoord.x < gridSize / 2f && tarCoord.y >= gridSize / 2f) { StatTracker.ModStat("numPrison1Medal", 1); }
					else if(tarCoord.x >= gridSize / 2f && tarCoord.y >= gridSize / 2f) { StatTracker.ModStat("numNightmare1Medal", 1); }
				} else {//Unless we're in space!
					StatTracker.ModStat("numSpace1Medal", 1);
					Debug.Log (StatTracker.GetStat("numSpace1Medal"));
				}

				if (tarCoord.x < gridSize - 1 && !GetChallenge(tarCoord + Vector2.right).unlocked ){//Unlock surrounding challenges
					UnlockChallenge(tarCoord + Vector2.right);
				}
				if (tarCoord.x > 0 && !GetChallenge(tarCoord - Vector2.right).unlocked) {
					UnlockChallenge(tarCoord - Vector2.right);
				}
				if (tarCoord.y < gridSize - 1 && !GetChallenge(tarCoord + Vector2.up).unlocked) {
					UnlockChallenge(tarCoord + Vector2.up);
				}
				if (tarCoord.y > 0 && !GetChallenge(tarCoord - Vector2.up).unlocked) {
					UnlockChallenge(tarCoord - Vector2.up);
				}
			}else if (GetChallenge(tarCoord).completeRating == 2 && tarCoord.x >= 0f)//If this is the 3rd medal
			{
				if (!isSpace) {//This is how we track some more stats!	
					if (tarCoord.x < gridSize / 2f && tarCoord.y < gridSize / 2f) { StatTracker.ModStat ("numForest3Medals", 1); }
					else if (tarCoord.x >= gridSize / 2f && tarCoord.y < gridSize / 2f) { StatTracker.ModStat ("numIsland3Medals", 1); }
					else if (tarCoord.x < gridSize / 2f && tarCoord.y >= gridSize / 2f) { StatTracker.ModStat ("numPrison3Medals", 1); }
					else if (tarCoord.x >= gridSize / 2f && tarCoord.y >= gridSize / 2f) { StatTracker.ModStat ("numNightmare3Medals", 1); }
				} else {//Unless we're an astronaaaaaut
					StatTracker.ModStat("numSpace3Medals", 1);
					Debug.Log (StatTracker.GetStat("numSpace3Medals"));
				}
			}
			// Any medal on satura marks it as beaten.
			if (tarCoord.x < 0f) {
				StatTracker.SetStat ("saturaBeaten", 1);
			}
			
			UpdateDisplays(true);//In case the window's open
			yield return new WaitForSeconds(newMedalDelay);//Wait a bit, look ohmeye~
		}

		// On the first clear of a space cell that holds a fragment, the fragment flies from the
		// cell's spot on the display grid to its resting slot.
		if (isSpace && startRating == -1 && GetChallenge (tarCoord).fragmentNum != -1) {
			SoundManager.Play ("GUI/PosterGet");//On severar kind of conditions
			yield return new WaitForSeconds (newMedalDelay);
			int tempFrag = GetChallenge (tarCoord).fragmentNum;
			GameObject tempF = display.fragments [tempFrag];
			// Maps a column or row 0..5 to the odd offsets -5, -3, ..., 5, scaled by the display
			// grid's size. Column 0 lands 5 * scale * 10/12 left of the display grid's centre and
			// column 5 the same distance right.
			Vector3 point = display.grid.position + new Vector3 (display.grid.localScale.x * 10 / 12 * ((tarCoord.x) * 2 - 5),
			                                     display.grid.localScale.z * 10 / 12 * ((tarCoord.y) * 2 - 5),
			                                     -1);
			float i = 0f;
			tempF.transform.localScale = Vector3.one;
			tempF.transform.position = point;
			while (i <= 1f) {
				// i * i * (3 - 2 * i) is a smoothstep curve; i advances by 2 per second, so the
				// flight takes half a second.
				tempF.transform.localScale = Vector3.Lerp (Vector3.one, Vector3.one * 0.75f, (i * i * (3 - 2 * i)));
				tempF.transform.position = Vector3.Lerp (point, fragmentStart [tempFrag], (i * i * (3 - 2 * i)));
				i += Time.deltaTime * 2;
				yield return new WaitForEndOfFrame();
			}
			tempF.transform.localScale = Vector3.one * 0.75f;
			tempF.transform.position = fragmentStart [tempFrag];
		}

		// Re-opens the menu, unless an unlock below clears the flag again; each of those
		// coroutines sets it back when it finishes.
		managerDone = true;//We're gonna move on now
		UpdateDisplays(false);//Again, just in case

		if (!isSpace) {
			if (tarCoord.x >= 0f) {
				// Same quadrant index as in GoToChallenge. The poster is offered first; satura is
				// checked only when no poster starts here, and UnlockPoster repeats that check
				// when it ends.
				int post = 0;
				if (tarCoord.x > 5f) { post++; }
				if (tarCoord.y > 5f) { post += 2; }
				if (!posterUnlocked [post] && CheckComplete (post)) {//If a poster hasn't been unlocked but everything is complete...
					managerDone = false;
					StartCoroutine (UnlockPoster (post));
				} else if (!saturaUnlocked && GetChallenge (new Vector2 (5, 5)).complete && GetChallenge (new Vector2 (11, 0)).complete &&
		           GetChallenge (new Vector2 (0, 11)).complete && GetChallenge(new Vector2 (11, 11)).complete) {
					managerDone = false;
					StartCoroutine (UnlockSatura ());//Or everything satura needs is beaten
				}
			}
		} else {
			// In space the poster needs only cell (5,5) (see CheckComplete). When it starts, the
			// finale check is not repeated by UnlockPoster, so the finale waits for a later
			// completion.
			if (!spacePosterUnlocked && CheckComplete (0)) {
				managerDone = false;
				StartCoroutine (UnlockPoster (0));
			} else if (!pluntoUnlocked
				&& GetChallenge (new Vector2 (0, 0)).complete && GetChallenge (new Vector2 (2, 2)).complete &&
			    GetChallenge (new Vector2 (2, 4)).complete && GetChallenge (new Vector2 (4, 2)).complete &&
			    GetChallenge (new Vector2 (5, 0)).complete && GetChallenge (new Vector2 (0, 5)).complete) {
				managerDone = false;
				StartCoroutine (UnlockPlunto ());
			}
		}
	}
	
	/// <summary>
	/// Refreshes the display because the cursor may be on the changed cell.
	/// </summary>
	public void UnlockChallenge(Vector2 tarCoord, bool setValue = true) {
		GetChallenge(tarCoord).SetUnlocked(setValue);
		UpdateDisplays();//Just in case
	}
	
	/// <summary>
	/// Resets every static unlock flag and firstVisit so the next Start reloads them from the save.
	/// </summary>
	public static void ClearStatics() {//In the case we want to just restart from the start
		saturaUnlocked = false;
		pluntoUnlocked = false;
		firstVisit = true;
		posterUnlocked = new bool[4];
		spacePosterUnlocked = false;
	}

	/// <summary>
	/// Intro for the first adventure visit: the posters are pulled 10 units along -z and the camera
	/// zooms out, the posters fade over one second, then over another second the camera glides to y
	/// = -3 while orthographicSize drops from 12 to 6.5. That frames the lower half, which holds
	/// rows 0 to 5.
	/// </summary>
	private IEnumerator FirstVisit() {
		//Show the posters on top and zoom out
		poster[0].transform.position -= Vector3.forward * 10f;
		poster[1].transform.position -= Vector3.forward * 10f;
		poster[2].transform.position -= Vector3.forward * 10f;
		poster[3].transform.position -= Vector3.forward * 10f;
		gridCamera.transform.localPosition = -Vector3.forward * 10f;
		gridCamera.orthographicSize = 12f;
		// The first-visit flag is stored before the animation starts, and a save is requested.
		SaveManager.SaveBool ("AdventureFirstTime", true);
		SaveManager.saveWhenAble = true;
		yield return new WaitForSeconds (2f);

		float i = 1f;
		while (i > 0f) {//Fade the posters out
			poster[0].color = new Color (1f, 1f, 1f, i);
			poster[1].color = new Color (1f, 1f, 1f, i);
			poster[2].color = new Color (1f, 1f, 1f, i);
			poster[3].color = new Color (1f, 1f, 1f, i);
			i -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds (0.5f);

		i = 0f;
		while (i <= 1f) {//Zoom back in on the first area
			gridCamera.transform.localPosition = Vector3.Lerp (-Vector3.forward * 10f, -Vector3.forward * 10f - Vector3.up * 3f, i);
			gridCamera.orthographicSize = Mathf.Lerp (12f, 6.5f, i);
			i += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		managerDone = true;
	}

	/// <summary>
	/// Spawns a full-scale copy of the poster 10 units along -z, fades it in over one second, then
	/// moves the grid poster 2 units along -z, the same offset InitGrid applies to unlocked posters
	/// when loading. After two seconds the copy fades out from the alpha the fade-in ended on and
	/// is destroyed.
	/// </summary>
	private IEnumerator UnlockPoster(int tarPost) {
		float i = 0f;
		GameObject tempPosterObject = (GameObject)Instantiate (poster[tarPost].gameObject, poster[tarPost].transform.position - Vector3.forward * 10f, Quaternion.identity);
		tempPosterObject.transform.localScale = Vector3.one;
		SpriteRenderer tempPoster = tempPosterObject.GetComponent<SpriteRenderer>();
		tempPoster.color = new Color (1f, 1f, 1f, 0f);
		while (i < 1f) {//Fade the big poster in
			tempPoster.color = new Color (1f, 1f, 1f, i);
			i += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		poster[tarPost].transform.position -= Vector3.forward * 2f;//Show the poster on the grid
		yield return new WaitForSeconds (2f);
		while (i > 0f) {//And fade it back out
			tempPoster.color = new Color (1f, 1f, 1f, i);
			i -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		Destroy (tempPosterObject);

		// Records the unlock in the static flag and in the save, then asks for a priority save.
		if (!isSpace) {
			posterUnlocked[tarPost] = true;
			SaveManager.SaveBool ("PosterUnlocked" + tarPost, true);
		} else {
			spacePosterUnlocked = true;
			SaveManager.SaveBool ("SpacePosterUnlocked", true);
		}
		SaveManager.saveWhenAble = true;
		SaveManager.prioritySave = true;
		managerDone = true;

		// An adventure poster can finish the last quadrant satura needs, so the satura check runs
		// again here.
		if (!isSpace && !saturaUnlocked && GetChallenge (new Vector2 (5, 5)).complete && GetChallenge (new Vector2 (11, 0)).complete &&
		    GetChallenge (new Vector2 (0, 11)).complete && GetChallenge (new Vector2 (11, 11)).complete) {
			managerDone = false;
			StartCoroutine (UnlockSatura ());
		}
	}

	/// <summary>
	/// Glides the camera to the grid centre for one second, then shakes it for two seconds with an
	/// amplitude growing from 0 to 0.1.
	/// </summary>
	private IEnumerator UnlockSatura() {
		yield return new WaitForSeconds (1f);
		cameraTarget = Vector3.zero - Vector3.forward * 10f;//Move the camera to the middle
		cameraMoving = true;
		float i = 1f;
		while (i > 0f) {
			gridCamera.transform.localPosition = Vector3.MoveTowards (gridCamera.transform.localPosition, cameraTarget, cameraSpeed * Time.deltaTime);
			cameraMoving = !(gridCamera.transform.localPosition == cameraTarget);
			i -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		i = 2f;
		while (i > 0f) {//Start shaking
			gridCamera.transform.localPosition = Vector3.zero - Vector3.forward * 10f
				+ Vector3.up * Random.Range (-(2f - i) / 20f, (2f - i) / 20f)
				+ Vector3.right * Random.Range (-(2f - i) / 20f, (2f - i) / 20f);
			i -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		i = 2f;
		// Over two seconds each quadrant slides outward to 0.5 units ((2 - 0) / 4), the offset
		// InitGrid applies when satura is already unlocked, while satura's x scale grows from 0 to
		// 1.
		while (i > 0f) {//Push the worlds apart and open satura
			gridCamera.transform.localPosition = Vector3.zero - Vector3.forward * 10f
				+ Vector3.up * Random.Range (-0.1f, 0.1f)
				+ Vector3.right * Random.Range (-0.1f, 0.1f);
			forest.transform.localPosition = new Vector3 (-3f, -3f) - Vector3.right * (2f - i) / 4f;
			tropical.transform.localPosition = new Vector3 (3f, -3f) + Vector3.right * (2f - i) / 4f;
			prison.transform.localPosition = new Vector3 (-3f, 3f) - Vector3.right * (2f - i) / 4f;
			spooky.transform.localPosition = new Vector3 (3f, 3f) + Vector3.right * (2f - i) / 4f;
			satura.transform.localScale = new Vector3 ((2f - i) / 2f, 1f, 1f);
			// The cell under the cursor moves with its quadrant, so the cursor is placed again
			// every frame.
			cursor.position = GetChallenge (cursorCoord).transform.position - (Vector3)cursorOffset - Vector3.forward;
			i -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		i = 2f;
		// Shake amplitude shrinks from 0.1 back to 0 over two seconds.
		while (i > 0f) {//Calm down the shaking
			gridCamera.transform.localPosition = Vector3.zero - Vector3.forward * 10f
				+ Vector3.up * Random.Range (-i / 20f, i / 20f)
				+ Vector3.right * Random.Range (-i / 20f, i / 20f);
			i -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds (1f);

		// Sends the camera back to the half that holds the cursor: y = +3 for the upper half and
		// -3 for the lower half.
		cameraTarget = Vector3.up * Mathf.Sign (cursor.localPosition.y) * 3f - Vector3.forward * 10f;//Back to where the cursor is
		cameraMoving = true;
		saturaUnlocked = true;
		SaveManager.SaveBool ("SaturaUnlocked", true);
		SaveManager.saveWhenAble = true;
		SaveManager.prioritySave = true;
		managerDone = true;
	}

	/// <summary>
	/// Space finale: after a four-second pause the six fragments converge on fragTar with
	/// smoothstep easing. They shrink from 0.75 to 0.25 and turn 20 degrees per second.
	/// </summary>
	private IEnumerator UnlockPlunto() {
		Vector3 fragTar = new Vector3 (18.9f, 9.1f, -0.1f);
		pluntoAnimation.renderer.material.color = new Color (1f, 1f, 1f, 0f);
		pluntoAnimation.SetActive (true);
		SoundManager.Play ("GUI/PosterFinal");
		yield return new WaitForSeconds (4f);

		float t = 4f;
		while (t > 0f) {//Bring all the fragments together
			t -= Time.deltaTime;
			float progress = (4f - t) / 4f;
			float smooth = progress * progress * (3f - 2f * progress);
			for (int i = 0; i < 6; i++) {
				display.fragments[i].transform.position = Vector3.Lerp (fragmentStart[i], fragTar, smooth);
				display.fragments[i].transform.localScale = Vector3.Lerp (Vector3.one * 0.75f, Vector3.one * 0.25f, smooth);
				display.fragments[i].transform.Rotate (Vector3.forward, 20f * Time.deltaTime);
			}
			// Alpha is 1 - min(1, t / 2): 0 until t falls to 2, 0.5 at t = 1 and 1 at t = 0, so
			// the animation fades in over the last two seconds.
			pluntoAnimation.renderer.material.color = new Color (1f, 1f, 1f, 1f - Mathf.Min (1f, t / 2f));
			yield return new WaitForEndOfFrame();
		}
		pluntoAnimation.renderer.material.color = new Color (1f, 1f, 1f, 1f);

		// Fragments go back to their recorded slots, the animation's children and the portal are
		// destroyed and satura is shown at full scale. The animation then fades out over one
		// second.
		for (int i = 0; i < 6; i++) {//Put the fragments back where they were
			display.fragments[i].transform.localScale = Vector3.one * 0.75f;
			display.fragments[i].transform.position = fragmentStart[i];
			display.fragments[i].transform.rotation = Quaternion.identity;
		}
		foreach (Transform child in pluntoAnimation.transform) {
			Destroy (child.gameObject);
		}
		satura.transform.localScale = Vector3.one;
		satura.transform.rotation = Quaternion.identity;
		Destroy (pluntoPortal);
		yield return new WaitForSeconds (0.25f);

		t = 1f;
		while (t > 0f) {//Fade the animation out
			t -= Time.deltaTime;
			pluntoAnimation.renderer.material.color = new Color (1f, 1f, 1f, t);
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds (1f);

		pluntoUnlocked = true;
		SaveManager.SaveBool ("PluntoUnlocked", true);
		SaveManager.saveWhenAble = true;
		SaveManager.prioritySave = true;
		managerDone = true;
	}

	/// <summary>
	/// Does at most one thing per frame, in this priority: slide, shake, camera move, cooldown. The
	/// camera therefore starts moving only after the slide ends, and the cooldown counts only once
	/// everything else is idle.
	/// </summary>
	private void UpdateCursor() {
		if (cursorMoving) {//Slide the cursor to the new challenge
			// At cursorSpeed 8 and 60 frames per second, moveTimer gains about 0.133 per frame and
			// passes 1 after 8 frames; Vector3.Lerp clamps the overshoot.
			moveTimer += Time.deltaTime * cursorSpeed;
			cursor.position = Vector3.Lerp (GetChallenge (lastCoord).transform.position - (Vector3)cursorOffset - Vector3.forward,
			                                GetChallenge (cursorCoord).transform.position - (Vector3)cursorOffset - Vector3.forward, moveTimer);
			cursorMoving = moveTimer < 1f;
			if (!cursorMoving) {
				cooldownTimer = moveCooldown;
				moveTimer = 0f;
			}
		} else if (shudderTimer > 0f) {//Shake the cursor when it can't move
			// Offsets the cursor randomly by up to 0.05 along shudderDir around its resting spot.
			cursor.position = (Vector3)shudderDir * Random.Range (-0.05f, 0.05f) + (GetChallenge (cursorCoord).transform.position - (Vector3)cursorOffset - Vector3.forward);
			shudderTimer -= Time.deltaTime;
			if (shudderTimer <= 0f) {
				cursor.position = GetChallenge (cursorCoord).transform.position - (Vector3)cursorOffset - Vector3.forward;
				cooldownTimer = moveCooldown;
			}
		} else if (cameraMoving) {
			gridCamera.transform.localPosition = Vector3.MoveTowards (gridCamera.transform.localPosition, cameraTarget, cameraSpeed * Time.deltaTime);
			cameraMoving = !(gridCamera.transform.localPosition == cameraTarget);
		} else if (cooldownTimer > 0f) {
			cooldownTimer -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Returns true when a slide starts. A blocked move sets the shudder, plays the denied sound
	/// and returns false, with cursorCoord unchanged.
	/// </summary>
	private bool MoveCursor(Vector2 dir) {
		lastCoord = cursorCoord;
		int half = gridSize / 2;
		if (cursorCoord.x < 0f) {//We're in satura, so we can only leave to the sides
			// Leaving satura right enters column half (6) and leaving left enters column half - 1
			// (5), on the row it came from. For example, lastY 6 moving right gives (6,6). Up or
			// down is rejected.
			Vector2 tempTarget = new Vector2 (dir.x > 0f ? half : half - 1, lastY);
			if (Mathf.FloorToInt (dir.y) != 0 || !GetChallenge (tempTarget).unlocked) {
				shudderTimer = shudderTime;
				shudderDir = dir;
				SoundManager.Play ("GUI/MenuDenied");
				return false;
			}
			if (Mathf.FloorToInt (dir.x) == 0) {
				return false;
			}
			cursorCoord = tempTarget;
			cameraMoving = true;
			// lastY 5 gives Sign(-0.9), so the camera goes to y = -3; lastY 6 gives Sign(0.1), so
			// it goes to y = +3.
			cameraTarget = Vector3.up * Mathf.Sign (lastY - half + 0.1f) * 3f - Vector3.forward * 10f;
		} else {
			bool toSatura = false;
			// Satura is entered only from columns 5 or 6 moving toward the middle, and only from
			// rows 5 or 6. For example, pressing right at (5,6) moves to (-1,-1) with lastY 6.
			if (saturaUnlocked && !isSpace) {//Check if we're going into satura
				if ((dir.x > 0f && Mathf.FloorToInt (cursorCoord.x) == half - 1) || (dir.x < 0f && Mathf.FloorToInt (cursorCoord.x) == half)) {
					if (Mathf.FloorToInt (cursorCoord.y) == half - 1 || Mathf.FloorToInt (cursorCoord.y) == half) {
						lastY = Mathf.FloorToInt (cursorCoord.y);
						cursorCoord = new Vector2 (-1, -1);
						cameraMoving = true;
						cameraTarget = Vector3.zero - Vector3.forward * 10f;
						toSatura = true;
					}
				}
			}
			if (!toSatura) {
				Vector2 tempTarget = cursorCoord + dir;
				// Rejects moves off the grid or onto locked cells; in space, cell (5,5) also stays
				// closed until the finale has played.
				if (tempTarget.x < 0f || tempTarget.x >= gridSize || tempTarget.y < 0f || tempTarget.y >= gridSize || !GetChallenge (tempTarget).unlocked ||
				    (isSpace && tempTarget == Vector2.one * 5f && !pluntoUnlocked)) {
					shudderTimer = shudderTime;
					shudderDir = dir;
					SoundManager.Play ("GUI/MenuDenied");
					return false;
				}
				cursorCoord = tempTarget;
				// Crossing the middle row flips the sign of the camera target's y, for example
				// from -3 to +3.
				if ((gridCamera.transform.position.y < 0f && cursorCoord.y >= gridSize / 2f) || (gridCamera.transform.position.y > 0f && cursorCoord.y < gridSize / 2f)) {
					cameraMoving = true;//Flip the camera to the other half
					cameraTarget = Vector3.Scale (cameraTarget, new Vector3 (1f, -1f, 1f));
				}
			}
		}
		cursorMoving = true;
		moveTimer = 0f;
		UpdateDisplays ();
		SetMusic (cursorCoord);
		return true;
	}

	/// <summary>
	/// World index for the display is -1 on satura, otherwise the 0..3 quadrant index. newMedals is
	/// passed on to the record-medal and medal-count displays.
	/// </summary>
	private void UpdateDisplays(bool newMedals = false) {
		Challenge tempChallenge = GetChallenge (cursorCoord);
		int tempWorld = 0;
		if (cursorCoord.x < 0f) {
			tempWorld = -1;
		} else {
			if (cursorCoord.x > 5f) { tempWorld++; }
			if (cursorCoord.y > 5f) { tempWorld += 2; }
		}
		display.SetName (tempChallenge.name);
		display.SetWorld (tempWorld);
		display.SetDescription (tempChallenge.description);
		display.SetClearTimes (tempChallenge.clearTimes);
		display.SetRecord (tempChallenge.recordTime);
		display.SetRecordMedals (tempChallenge.completeRating, newMedals);
		display.SetDifficultyColor (tempChallenge.difficulty);
		display.SetMedals (medals, newMedals);
	}

	/// <summary>
	/// Every Challenge with x &gt;= 0 fills its cell; satura, at x &lt; 0, is left out. A duplicate
	/// cell or a count other than gridSize * gridSize (144 in adventure, 36 in space) returns false
	/// before any progress loads. The result is not used by Start.
	/// </summary>
	private bool InitGrid() {
		int count = 0;
		challengeGrid = new Challenge[gridSize, gridSize];
		foreach (Challenge tempChallenge in FindObjectsOfType<Challenge>()) {
			if (tempChallenge.coord.x >= 0f) {
				int x = Mathf.FloorToInt (tempChallenge.coord.x);
				int y = Mathf.FloorToInt (tempChallenge.coord.y);
				if (challengeGrid[x, y] == null) {
					challengeGrid[x, y] = tempChallenge;
				} else {
					return false;//Two challenges in the same spot
				}
				count++;
			}
		}
		if (count != gridSize * gridSize) { return false; }

		bool loaded = LoadProgress ();
		// With a save loaded, the visual state of earlier unlocks is restored instantly: quadrants
		// spread by 0.5, posters moved 2 units along -z, the portal removed.
		if (loaded) {
			if (!isSpace) {
				if (saturaUnlocked) {
					forest.transform.position -= Vector3.right * 0.5f;
					tropical.transform.position += Vector3.right * 0.5f;
					prison.transform.position -= Vector3.right * 0.5f;
					spooky.transform.position += Vector3.right * 0.5f;
					satura.transform.localScale = new Vector3 (1f, 1f, 1f);
				}
				for (int i = 0; i < 4; i++) {
					if (posterUnlocked[i]) {
						poster[i].transform.position -= Vector3.forward * 2f;
					}
				}
			} else {
				if (pluntoUnlocked) {
					Destroy (pluntoPortal);
					satura.transform.localScale = new Vector3 (1f, 1f, 1f);
				}
				if (spacePosterUnlocked) {
					poster[0].transform.position -= Vector3.forward * 2f;
				}
			}
		} else if (isSpace) {
			fragmentStart = new Vector3[6];
			for (int i = 0; i < gridSize * gridSize; i++) {
				Challenge tempChallenge = GetChallenge (new Vector2 (i % gridSize, i / gridSize));
				if (tempChallenge.fragmentNum != -1) {
					fragmentStart[tempChallenge.fragmentNum] = display.fragments[tempChallenge.fragmentNum].transform.position;
					if (!tempChallenge.complete) {
						display.fragments[tempChallenge.fragmentNum].transform.localScale = Vector3.one;
						display.fragments[tempChallenge.fragmentNum].transform.position = tempChallenge.transform.position - Vector3.forward;
					}
				}
			}
			if (GetChallenge (new Vector2 (5, 5)).complete) {
				Destroy (tinyPlunto);
			}
		}
		return loaded;
	}

	/// <summary>
	/// For an adventure quadrant, tarPost % 2 picks the column half and tarPost &lt; 2 the row
	/// half. For example, tarPost 3 checks x 6..11 and y 6..11. In space only cell (5,5) counts.
	/// </summary>
	private bool CheckComplete(int tarPost) {
		if (!isSpace) {
			int half = Mathf.FloorToInt (gridSize / 2f);
			for (int x = (tarPost % 2 == 0 ? 0 : half); x < (tarPost % 2 == 0 ? half : gridSize); x++) {
				for (int y = (tarPost < 2 ? 0 : half); y < (tarPost < 2 ? half : gridSize); y++) {
					if (!GetChallenge (new Vector2 (x, y)).complete) {
						return false;
					}
				}
			}
		} else {
			return GetChallenge (new Vector2 (5, 5)).complete;
		}
		return true;
	}

	/// <summary>
	/// Returns false if any saved array is empty, which InitGrid treats as no save. Entry i is cell
	/// (i % gridSize, i / gridSize), so with 12 columns i = 13 is (1,1); adventure arrays carry a
	/// 145th entry for satura.
	/// </summary>
	private bool LoadProgress() {
		if (!isSpace) {
			bool[] unlocked = SaveManager.LoadBoolArray ("ChallengeUnlocked");
			if (unlocked.Length == 0) { return false; }
			bool[] complete = SaveManager.LoadBoolArray ("ChallengeComplete");
			if (complete.Length == 0) { return false; }
			float[] record = SaveManager.LoadFloatArray ("ChallengeRecord");
			if (record.Length == 0) { return false; }

			Challenge tempChallenge;
			for (int i = 0; i < gridSize * gridSize; i++) {
				tempChallenge = GetChallenge (new Vector2 (i % gridSize, i / gridSize));
				tempChallenge.SetUnlocked (unlocked[i]);
				tempChallenge.recordTime = record[i];
				tempChallenge.SetComplete (complete[i]);
			}
			tempChallenge = GetChallenge (new Vector2 (-1, -1));//Satura is stored last
			tempChallenge.SetUnlocked (unlocked[gridSize * gridSize]);
			tempChallenge.recordTime = record[gridSize * gridSize];
			tempChallenge.SetComplete (complete[gridSize * gridSize]);

			saturaUnlocked = SaveManager.LoadBool ("SaturaUnlocked");
			posterUnlocked[0] = SaveManager.LoadBool ("PosterUnlocked0");
			posterUnlocked[1] = SaveManager.LoadBool ("PosterUnlocked1");
			posterUnlocked[2] = SaveManager.LoadBool ("PosterUnlocked2");
			posterUnlocked[3] = SaveManager.LoadBool ("PosterUnlocked3");
			medals = SaveManager.LoadInt ("ChallengeMedals");
			return true;
		}

		// The space branch also records each fragment's resting slot and parks fragments of
		// uncompleted cells on those cells.
		bool[] spaceUnlocked = SaveManager.LoadBoolArray ("ChallengeSpaceUnlocked");
		if (spaceUnlocked.Length == 0) { return false; }
		bool[] spaceComplete = SaveManager.LoadBoolArray ("ChallengeSpaceComplete");
		if (spaceComplete.Length == 0) { return false; }
		float[] spaceRecord = SaveManager.LoadFloatArray ("ChallengeSpaceRecord");
		if (spaceRecord.Length == 0) { return false; }

		fragmentStart = new Vector3[6];
		for (int i = 0; i < gridSize * gridSize; i++) {
			Challenge tempChallenge = GetChallenge (new Vector2 (i % gridSize, i / gridSize));
			tempChallenge.SetUnlocked (spaceUnlocked[i]);
			tempChallenge.recordTime = spaceRecord[i];
			tempChallenge.SetComplete (spaceComplete[i]);
			if (isSpace && tempChallenge.fragmentNum != -1) {
				fragmentStart[tempChallenge.fragmentNum] = display.fragments[tempChallenge.fragmentNum].transform.position;
				if (!tempChallenge.complete) {
					display.fragments[tempChallenge.fragmentNum].transform.localScale = Vector3.one;
					display.fragments[tempChallenge.fragmentNum].transform.position = tempChallenge.transform.position - Vector3.forward;
				}
			}
		}
		pluntoUnlocked = SaveManager.LoadBool ("PluntoUnlocked");
		spacePosterUnlocked = SaveManager.LoadBool ("SpacePosterUnlocked");
		medals = SaveManager.LoadInt ("ChallengeSpaceMedals");
		return true;
	}

	/// <summary>
	/// Writes the same row-major layout LoadProgress reads: 145 entries in adventure, with satura
	/// last, and 36 in space.
	/// </summary>
	private void SaveProgress() {
		int length = gridSize * gridSize + (isSpace ? 0 : 1);
		bool[] unlocked = new bool[length];
		bool[] complete = new bool[length];
		float[] record = new float[length];
		Challenge tempChallenge;
		for (int i = 0; i < gridSize * gridSize; i++) {
			tempChallenge = GetChallenge (new Vector2 (i % gridSize, i / gridSize));
			unlocked[i] = tempChallenge.unlocked;
			complete[i] = tempChallenge.complete;
			record[i] = tempChallenge.recordTime;
		}
		if (!isSpace) {//Satura goes at the end
			tempChallenge = GetChallenge (new Vector2 (-1, -1));
			// Satura's unlocked entry is taken from the saturaUnlocked static, not from the satura
			// cell.
			unlocked[gridSize * gridSize] = saturaUnlocked;
			complete[gridSize * gridSize] = tempChallenge.complete;
			record[gridSize * gridSize] = tempChallenge.recordTime;
		}

		if (!isSpace) {
			SaveManager.SaveBoolArray ("ChallengeUnlocked", unlocked);
			SaveManager.SaveBoolArray ("ChallengeComplete", complete);
			SaveManager.SaveFloatArray ("ChallengeRecord", record);
			SaveManager.SaveInt ("ChallengeMedals", medals);
		} else {
			SaveManager.SaveBoolArray ("ChallengeSpaceUnlocked", unlocked);
			SaveManager.SaveBoolArray ("ChallengeSpaceComplete", complete);
			SaveManager.SaveFloatArray ("ChallengeSpaceRecord", record);
			SaveManager.SaveInt ("ChallengeSpaceMedals", medals);
		}
		SaveManager.saveWhenAble = true;
		SaveManager.SaveData (false);
	}

	/// <summary>
	/// The first child Animator is the cursor; it starts on cell (0,0). Skeletons whose female flag
	/// does not match the player's costume are deactivated, and the last matching one is
	/// initialised for mainPlayer with animation 1.
	/// </summary>
	private void InitCursor() {
		cursorAnimator = gameObject.GetComponentInChildren<Animator>();
		cursorAnimator.SetBool ("isSpace", isSpace);
		cursor = cursorAnimator.transform;
		cursorOffset = Vector2.up * (isSpace ? 1.5f : 0.5f);
		cursor.position = GetChallenge (Vector2.zero).transform.position - (Vector3)cursorOffset - Vector3.forward;

		bool female = GameManager.instance.GetComponent<CostumesManager>().GetCostume (mainPlayer).femaleSkeleton;
		AnimationSetter tempSetter = null;
		foreach (AnimationSetter setter in gameObject.GetComponentsInChildren<AnimationSetter>()) {//Only keep the skeleton that fits the player
			if (setter.female == female) {
				tempSetter = setter;
			} else {
				setter.gameObject.SetActive (false);
			}
		}
		if (tempSetter != null) {
			tempSetter.InitializeFromOutside (mainPlayer, tempSetter.gameObject.GetComponent<SkeletonAnimation>());
			tempSetter.ChangeCurrentAnimation (1);
		}
	}

	/// <summary>
	/// Restores the cursor and camera on the cell just played and turns the manager's timer into a
	/// result. Satura sets lastY 5, so leaving it later enters the lower half. In adventure,
	/// cameraTarget is set to the snapped camera position so no camera move starts.
	/// </summary>
	private void CheckManager(ChallengeManager tempManager) {
		Challenge tempChallenge = GetChallenge (tempManager.challengeCoord);
		cursor.position = tempChallenge.transform.position - (Vector3)cursorOffset - Vector3.forward;
		cursorCoord = tempManager.challengeCoord;
		if (cursorCoord.x < 0f) { lastY = 5; }
		SetMusic (cursorCoord);

		if (!isSpace) {
			if (cursorCoord.x < 0f) {
				gridCamera.transform.localPosition = -Vector3.forward * 10f;
			} else {
				gridCamera.transform.localPosition = Vector3.up * Mathf.Sign (cursor.localPosition.y) * 3f - Vector3.forward * 10f;
			}
			cameraTarget = gridCamera.transform.localPosition;
		}

		// The time is floored to whole seconds; anything above 0 counts as a win. A recordTime
		// below 0 means there is no record yet.
		tempManager.timer = Mathf.Floor (tempManager.timer);
		if (tempManager.timer > 0f) {//The challenge was beaten
			if (FindObjectOfType<PlayerSpawner>().PlayersNum() > 1) {
				StatTracker.ModStat ("numCoopAdventure", 1);
			}
			if (tempChallenge.recordTime < 0f) {
				tempChallenge.recordTime = tempManager.timer;
				saveWhenReady = true;
			} else {
				if (tempManager.timer < tempChallenge.recordTime) { saveWhenReady = true; }
				tempChallenge.recordTime = Mathf.Min (tempManager.timer, tempChallenge.recordTime);
			}

			// clearTimes[2] is the strictest limit. With clearTimes {60, 45, 30}, a time of 40.7
			// floors to 40, passes the 45 limit and gets setValue 1, which awards up to two
			// medals.
			if (tempManager.timer <= tempChallenge.clearTimes[2]) {
				StartCoroutine (CompleteChallenge (tempManager.challengeCoord, 2));
			} else if (tempManager.timer <= tempChallenge.clearTimes[1]) {
				StartCoroutine (CompleteChallenge (tempManager.challengeCoord, 1));
			} else if (tempManager.timer <= tempChallenge.clearTimes[0]) {
				StartCoroutine (CompleteChallenge (tempManager.challengeCoord, 0));
			} else {
				managerDone = true;
			}
		} else {
			managerDone = true;
		}
		UpdateDisplays (true);
		Destroy (tempManager.gameObject);
	}

	/// <summary>
	/// Coordinates are truncated to int, and callers must keep them in range; any x below 0 returns
	/// satura's Challenge.
	/// </summary>
	private Challenge GetChallenge(Vector2 tarCoord) {
		if (tarCoord.x >= 0f) {
			return challengeGrid[(int)tarCoord.x, (int)tarCoord.y];
		}
		return satura.GetComponent<Challenge>();
	}

	/// <summary>
	/// Recounts medal stats from the grid and overwrites the tracked values, so they match the
	/// save. Each cell with rating r adds r + 1 medals.
	/// </summary>
	private void VerifyStats() {
		Challenge tempChallenge;
		Vector2 coord;
		int totalMedals = 0;
		int forest1 = 0;
		int island1 = 0;
		int prison1 = 0;
		int nightmare1 = 0;
		int forest3 = 0;
		int island3 = 0;
		int prison3 = 0;
		int nightmare3 = 0;
		int space1 = 0;
		int space3 = 0;
		for (int i = 0; i < gridSize * gridSize; i++) {
			tempChallenge = GetChallenge (new Vector2 (i % gridSize, i / gridSize));
			coord = tempChallenge.coord;
			// Quadrants are taken from the challenge's own coord, not from the loop index.
			if (coord.x >= 0f && tempChallenge.completeRating >= 0) {
				totalMedals += tempChallenge.completeRating + 1;
				if (!isSpace) {
					if (coord.x < gridSize / 2f && coord.y < gridSize / 2f) { forest1++; }
					else if (coord.x >= gridSize / 2f && coord.y < gridSize / 2f) { island1++; }
					else if (coord.x < gridSize / 2f && coord.y >= gridSize / 2f) { prison1++; }
					else if (coord.x >= gridSize / 2f && coord.y >= gridSize / 2f) { nightmare1++; }
					if (tempChallenge.completeRating == 2) {
						if (coord.x < gridSize / 2f && coord.y < gridSize / 2f) { forest3++; }
						else if (coord.x >= gridSize / 2f && coord.y < gridSize / 2f) { island3++; }
						else if (coord.x < gridSize / 2f && coord.y >= gridSize / 2f) { prison3++; }
						else if (coord.x >= gridSize / 2f && coord.y >= gridSize / 2f) { nightmare3++; }
					}
				} else {
					space1++;
					if (tempChallenge.completeRating == 2) { space3++; }
				}
			}
		}
		if (!isSpace) {
			tempChallenge = GetChallenge (new Vector2 (-1, -1));
			if (tempChallenge.completeRating >= 0) {
				StatTracker.SetStat ("saturaBeaten", 1);
				totalMedals += tempChallenge.completeRating + 1;
			}
		}

		if (!isSpace) {
			StatTracker.SetStat ("numMedals", totalMedals);
			StatTracker.SetStat ("numForest1Medal", forest1);
			StatTracker.SetStat ("numIsland1Medal", island1);
			StatTracker.SetStat ("numPrison1Medal", prison1);
			StatTracker.SetStat ("numNightmare1Medal", nightmare1);
			StatTracker.SetStat ("numForest3Medals", forest3);
			StatTracker.SetStat ("numIsland3Medals", island3);
			StatTracker.SetStat ("numPrison3Medals", prison3);
			StatTracker.SetStat ("numNightmare3Medals", nightmare3);
			firstVisit = false;
		} else {
			StatTracker.SetStat ("numSpaceMedals", totalMedals);
			StatTracker.SetStat ("numSpace1Medal", space1);
			StatTracker.SetStat ("numSpace3Medals", space3);
		}
	}

	/// <summary>
	/// Chooses a chill track for the cursor's quadrant, or satura or space, and changes the music
	/// only when that track is not already playing. When the current track is another chill track,
	/// moveCooldown is passed to MusicManager.Play instead of 0.
	/// </summary>
	private void SetMusic(Vector2 coord) {
		string tempMusic;
		if (!isSpace) {
			if (coord.x < 0f) {
				tempMusic = "SaturaChill";
			} else if (coord.x < gridSize / 2f) {
				if (coord.y < gridSize / 2f) {
					tempMusic = "ForestChill";
				} else {
					tempMusic = "PrisonChill";
				}
			} else if (coord.y < gridSize / 2f) {
				tempMusic = "IslandChill";
			} else {
				tempMusic = "NightmareChill";
			}
		} else {
			tempMusic = "SpaceChill";
		}
		if (MusicManager.GetWhatIsPlaying () != tempMusic) {
			if (MusicManager.GetWhatIsPlaying ().Contains ("Chill")) {
				MusicManager.Play (tempMusic, true, moveCooldown, true);
			} else {
				MusicManager.Play (tempMusic, true, 0f, true);
			}
		}
	}
}
