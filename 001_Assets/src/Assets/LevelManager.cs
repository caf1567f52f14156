/*
 * Each frame this finds every "Player"-tagged object, passes its position, size, collider and up
 * direction to Platform, and moves the main camera along a scroll direction. Waypoints steer that
 * direction, players ahead of the scroll line push the camera, and auto-scroll, sudden death and
 * catch-up add a steady speed. It also kills players who leave fixed bounds around the camera,
 * decides when the level ends and asks GameManager for a transition, and spawns coloured
 * backplanes on a timer. Start must run before Update, and GetWaypoint and TriggerAutoScroll
 * change the same scroll state that Update reads.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {
	public ColourPalette levelPalette;
	
	public bool isBowhemoth;
	public bool lockCamera;
	
	public string levelName = string.Empty;
	public string levelDescription = string.Empty;
	
	public float scrollOffset;
	public string startingComment = "go";
	public bool killOffscreen = true;
	public bool disableScrollLine;
	public Vector3 scrollDir = Vector3.right;
	private int lastColor = -1;
	public Transform[] cameraWaypoint;
	
	public Font timerFont;
	
	public bool pauseTimer = false;
	
	private GameObject[] playerList;
	GameManager gameManager;
	private Transform mainCamera;
	private bool useWaypoints;
	public bool loopWaypoints;
	public bool waypointUsesScrollLine = false;
	
	public bool autoZoom;
	private bool suddenDeath;
	private bool autoScroll;
	
	public float suddenDeathSpeed = 1.0f;
	public float catchupSpeed = 15.0f;
	public float lerpRate = 0.15f;
	public float autoZoomSpeed = 5.0f;
	public Vector2 autoZoomMinMax = new Vector2(10.0f,20.0f);
	public float levelTime = 60.0f;
	public bool showTimer = true;
	GUIStyle guiStyle;
	
	public float animationModifier = 1.0f;
	public GameObject backplane;
	public float switchRate = 1.4f;
	private float switchTimer;
	public string colorSequence = string.Empty;
	
	public bool lastStandingWins = false;
	
	private bool catchingUp;
	
	public int colourmasterFirstPlayer = -1;
	
	public bool checkpointReached;
	public float autoScrollSpeed = 5.0f;
	public float onlineScrollSpeed = 3.0f;
	public float onlineLastManSpeed = 7.0f;
	private bool forceSuddenDeath;
	
	public GameObject transition;
	
	bool levelEnd = false;
	public string forceNextLevel = string.Empty;
	
	void Start()
	{
		gameManager = (GameManager)GameManager.instance.GetComponent(typeof(GameManager));
		if (gameManager.transition == null)
			gameManager.transition = transition;
		mainCamera = Camera.main.transform;
		Platform.ClearPlayerData();
		if (cameraWaypoint.Length == 0)
		{
			useWaypoints = false;
		}
		else
		{
			useWaypoints = true;
		}
		if (useWaypoints)
		{
			// The first scroll direction points from the camera to the first waypoint, so the
			// camera heads there before following waypoint-to-waypoint segments.
			scrollDir = cameraWaypoint[0].position - mainCamera.position;
			startWaypoint = cameraWaypoint[0].position;
		}
		// Online play always forces sudden death at the online scroll speed, so the camera never
		// stops.
		if (NetworkManager.instance != null || GameManager.instance.gameMode == (int)GameModes.Online)
		{
			suddenDeathSpeed = onlineScrollSpeed;
			forceSuddenDeath = true;
		}
		guiStyle = new GUIStyle();
		guiStyle.font = timerFont;
		guiStyle.fontSize = 200;
		guiStyle.alignment = TextAnchor.MiddleCenter;
		guiStyle.normal.textColor = Color.black;
		
		// The timer starts full, so the first backplane appears after one switchRate has passed.
		switchTimer = switchRate;
	}
	
	/// <summary>
	/// When nonzero, players are measured against this line while the camera still moves along
	/// scrollDir; a waypoint sets it and reaching the next waypoint clears it.
	/// </summary>
	public Vector3 scrollLineOverride = Vector3.zero;
	private bool initAutoScroll;
	/// <summary>
	/// Indexed by playerNum, so valid numbers are 0 to 8; a slot keeps its last value after that
	/// player stops being tracked.
	/// </summary>
	private float[] playerDistances = new float[9];
	
	private Vector3 startWaypoint;
	private int currWaypoint;
	
	void Update()
	{
		// Re-derives the starting direction if the first waypoint has moved since it was last
		// read.
		if (useWaypoints && startWaypoint != cameraWaypoint[0].position) // Hackfix to account for prior scene-based distancing
		{
			scrollDir = cameraWaypoint[0].position - mainCamera.position;
			startWaypoint = cameraWaypoint[0].position;
		}
		playerList = GameObject.FindGameObjectsWithTag("Player");
		foreach (GameObject player in playerList)
		{
			Platform.SetPlayerData(player.GetComponent<MovementController>().playerNum,
				player.transform.position, player.transform.localScale.y, player.collider,
				player.GetComponent<MovementController>().GetUpDir());

		}
		
		Vector3 usedScrollDir;
		if (scrollLineOverride != Vector3.zero)
			usedScrollDir = scrollLineOverride.normalized;
		else
			usedScrollDir = scrollDir.normalized;
		
		if (!lockCamera)
		{
			// Sudden death starts when one or no players remain; online, a lone survivor uses
			// onlineLastManSpeed instead.
			if (playerList.Length <= 1 || forceSuddenDeath)
            {
				suddenDeath = true;
				if ((playerList.Length <= 1 && NetworkManager.instance != null))
					suddenDeathSpeed = onlineLastManSpeed;
			}
			else
			{
				suddenDeath = false;
			}
			if (useWaypoints)
			{
				bool pastWaypoint = false;
				// The offset is measured from the scroll line's point (camera plus scrollOffset
				// along the line), with z ignored.
				Vector3 waypointPosition = new Vector3(cameraWaypoint[currWaypoint].position.x - (mainCamera.position.x + usedScrollDir.x * scrollOffset),
												       cameraWaypoint[currWaypoint].position.y - (mainCamera.position.y + usedScrollDir.y * scrollOffset),
				                          			   0);
				// An angle above 90 degrees means the waypoint is behind the line, so it counts as
				// passed. Example: line (1,0) and offset (-0.5,2) give about 104 degrees.
				if (Vector3.Angle(usedScrollDir, waypointPosition) > 90)
				{
					pastWaypoint = true;
				}
				if (pastWaypoint)
				{
					bool wayPointDirOverride = false;
					scrollLineOverride = Vector3.zero;
					CameraWaypoint newWaypoint = cameraWaypoint[currWaypoint].gameObject.GetComponent<CameraWaypoint>();
					Debug.Log("Reached waypoint " + cameraWaypoint[currWaypoint].name);
					if (newWaypoint != null)
					{
						wayPointDirOverride = GetWaypoint(newWaypoint); //Transfer info from waypoint to camera
					}
					else
					{
						autoScroll = false;
					}
					// Catch-up moves the camera at catchupSpeed and stops players from pushing it
					// until no player is ahead of the line.
					catchingUp = true;
					Vector3 oldWaypointPosition = cameraWaypoint[currWaypoint].position;
					currWaypoint++;
                    if (currWaypoint == cameraWaypoint.Length)
                    {
                        if (loopWaypoints)
                        {
                            currWaypoint = 0;
                        }
                        else
                        {
                            useWaypoints = false;
                        }
                    }
                    // If the waypoint did not set its own direction, the next segment runs from
                    // the passed waypoint to the new current one.
                    if (useWaypoints && !wayPointDirOverride)
					{
						scrollDir = cameraWaypoint[currWaypoint].position - oldWaypointPosition;
					}
					// The override and direction may have just changed, so the measuring line is
					// recomputed for the player loop below.
					if (scrollLineOverride != Vector3.zero)
						usedScrollDir = scrollLineOverride.normalized;
					else
						usedScrollDir = scrollDir.normalized;
				}
			}
			bool lerp = false;
			Vector3 newCameraPosition = mainCamera.position;
			foreach (GameObject player in playerList)
			{
				// Players whose CostumesManager colour number is 9 take no part in pushing the
				// camera or in distance tracking.
				if (GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetColorNum(
					player.GetComponent<MovementController>().playerNum) != 9)
				{
					Vector3 playerDistFromCamera = new Vector3(player.transform.position.x - (newCameraPosition.x + usedScrollDir.x * scrollOffset),
						player.transform.position.y - (newCameraPosition.y + usedScrollDir.y * scrollOffset),
			                                           		0);
					// Stores the unsigned length of the offset projected on scrollDir, so players
					// behind and ahead both get positive values.
					playerDistances[player.GetComponent<MovementController>().playerNum] = Vector3.Magnitude(Vector3.Project(playerDistFromCamera, scrollDir));
					
					if (Vector3.Angle(usedScrollDir, playerDistFromCamera) < 90 && !disableScrollLine)
					{
						lerp = true;
						if (!catchingUp)
						{
							// Compared against the target's current offset, so the farthest-ahead
							// player wins.
							if (usedScrollDir.normalized == scrollDir.normalized)
							{
								if (Vector3.Magnitude(Vector3.Project(playerDistFromCamera, scrollDir)) > Vector3.Magnitude(newCameraPosition - mainCamera.position))
								{
									newCameraPosition = mainCamera.position + Vector3.Project(playerDistFromCamera, scrollDir);
								}
							}
							else
							{
								// When the measuring line differs from the move direction, the
								// distance along the line is divided by the cosine of the angle
								// between them. Example: 2 units at 60 degrees gives 2/0.5 = 4
								// units along scrollDir.
								if (Vector3.Magnitude(scrollDir.normalized * 
										((Vector3.Project(playerDistFromCamera, usedScrollDir).magnitude /
										Mathf.Cos(Vector3.Angle(usedScrollDir, scrollDir) * Mathf.Deg2Rad)))) > Vector3.Magnitude(newCameraPosition - mainCamera.position))
								{
									newCameraPosition = mainCamera.position + scrollDir.normalized *
										((Vector3.Project(playerDistFromCamera, usedScrollDir).magnitude /
												Mathf.Cos(Vector3.Angle(usedScrollDir, scrollDir) * Mathf.Deg2Rad)));
								}
							}
						}
					}
				}
			}
			// Moves a fixed fraction of the gap each frame, so the speed depends on frame rate.
			if (lerp)
				mainCamera.position = Vector3.Lerp(mainCamera.position, newCameraPosition, lerpRate);
			// Catch-up ends on the first frame in which no player is ahead of the line.
			catchingUp = lerp && catchingUp;
			
			if (autoScroll || suddenDeath || catchingUp)
			{
				// Aims at a far point along scrollDir and steps by the largest active speed.
				// Example: autoScroll at 5 and suddenDeath at 1 give 5 units per second.
				mainCamera.position = Vector3.MoveTowards(mainCamera.position, mainCamera.position + scrollDir * 100f,
					Time.deltaTime * Mathf.Max(autoScrollSpeed * BoolToFloat(autoScroll), suddenDeathSpeed * BoolToFloat(suddenDeath), catchupSpeed * BoolToFloat(catchingUp)));
			}
		}
		if (autoZoom)
			AutoZoom(playerList);
		// End checks run until one ending fires, and never while a transition object exists.
		if (!levelEnd && LevelTransition.instance == null)
		{
			if (killOffscreen && !autoZoom)
			{
				// Bounds are 28 units to each side, 18 below and 23 above the camera; each edge
				// gets its own offset position and angle for Kill.
				foreach (GameObject player in playerList)
				{
					if (mainCamera.position.x - player.transform.position.x > 28f)
					{
						if (player.GetComponent<MovementController>() != null)
							player.GetComponent<MovementController>().Kill(player.transform.position + new Vector3(3f, 0, 0), 90, false, true, false, false, false);
					}
					else if (mainCamera.position.x - player.transform.position.x < -28f)
					{
						if ((player.GetComponent<MovementController>() != null))
							player.GetComponent<MovementController>().Kill(player.transform.position + new Vector3(3f, 0, 0), 270, false, true, false, false, false);
					}
					else if (mainCamera.position.y - player.transform.position.y > 18f)
					{
						if ((player.GetComponent<MovementController>() != null))
							player.GetComponent<MovementController>().Kill(player.transform.position + new Vector3(0, 4f, 0), 0, true, false, false, false, false);
					}
					else if (mainCamera.position.y - player.transform.position.y < -23f)
					{
						if ((player.GetComponent<MovementController>() != null))
							player.GetComponent<MovementController>().Kill(player.transform.position + new Vector3(0, 9f, 0), 180, true, false, false, false, false);
					}
				}
				// A gamepad value of -1 is treated as player 0.
				int gamePad = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
				// Colourmaster mode ends when nobody is left, or only the gamepad's player is
				// left. With no first player set, that player scores half the player count rounded
				// up (5 players give 3) and transition -10 is used; otherwise -11.
				if (gameManager.IsItCMaster() && (playerList.Length == 0 || (playerList.Length == 1 && playerList[0].GetComponent<MovementController>().playerNum == gamePad)))
				{
					levelEnd = true;
				    if (Application.loadedLevelName != "MenuPressScore")
					{
						if (colourmasterFirstPlayer == -1)
						{
							int numPlayers = gameManager.GetComponent<PlayerSpawner>().PlayersNum();
							gameManager.updateScore(gamePad, Mathf.CeilToInt(numPlayers/2.0f), false);
						}
						gameManager.CreateTransition(((colourmasterFirstPlayer == -1) ? -10 : -11));
						if (gameManager.gameMode != 0)
						{
							StatTracker.ModStat("numComplete", 1);
						}
					}
				}
				else if (Application.loadedLevelName != "MenuPressScore" && playerList.Length == 0 && !gameManager.IsItKoth() && Time.timeSinceLevelLoad > 2f)
				{
					
					// Everyone is dead, outside king-of-the-hill, and more than 2 seconds have
					// passed since load; the Bowhemoth respawn string goes along with transition
					// -5 when that mode is active.
					levelEnd = true;
					if (gameManager.gameMode != 0)
					{
						StatTracker.ModStat("numComplete", 1);
					}
					gameManager.CreateTransition(-5, -1, isBowhemoth && BowhemothManager.bowhemothManager != null ? BowhemothManager.bowhemothManager.Respawn() : string.Empty);
				}
				else if (lastStandingWins && playerList.Length == 1 && FindObjectOfType<StartingGrid>().startingTimer <= -1f)
				{
					// The last survivor wins only once the starting grid timer has reached -1 or
					// below; they get one point and a transition showing their number.
					if (gameManager.gameMode != 0)
					{
						StatTracker.ModStat("numComplete", 1);
					}
					if (gameManager.isItTie())
					{
						AchievementTracker.CompleteAchievement("tiebreaker");
					}
					int pNum = playerList[0].GetComponent<MovementController>().playerNum;
					gameManager.updateScore(pNum, 1);
					SoundManager.Play("GUI/Win");
					levelEnd = true;
					gameManager.CreateTransition(pNum);
				}
			}
			if (!pauseTimer)
			{
				levelTime -= Time.deltaTime;
				if (levelTime <= 0f)
				{
					Debug.Log("Pause Timer just got triggered.  What are we doing here?");
				}
			}
		}
		if (backplane != null)
		{
			if (switchTimer <= 0)
			{
				// Adding switchRate instead of resetting carries any overshoot into the next
				// interval.
				switchTimer = switchTimer + switchRate;
				GameObject temp = (GameObject)Instantiate(backplane, new Vector3(mainCamera.position.x, mainCamera.position.y, 21), Quaternion.Euler(270f,0f,0f));
				
				if (colorSequence == string.Empty)
					temp.GetComponent<BackPlane>().SetColor(RandBackColor());
				else
					temp.GetComponent<BackPlane>().SetColor(NextColor());
				// A modifier of 2 halves the backplane's lifetime and doubles its animation speed.
				temp.GetComponent<BackPlane>().lifetime /= animationModifier;
				temp.GetComponent<Animator>().speed *= animationModifier;
			}
			else
			{
				switchTimer -= Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// Copies a reached waypoint's settings into the camera. It returns true only when the waypoint
	/// gave a direction, so Update keeps that direction instead of aiming at the next waypoint.
	/// </summary>
	public bool GetWaypoint(CameraWaypoint newWaypoint)
	{
		bool wayPointDirOverride = false;
		if (newWaypoint.activateAutoScroll)
		{
			TriggerAutoScroll(newWaypoint.activateAutoScroll, newWaypoint.scrollSpeedOverride, newWaypoint.scrollDirOverride);
		}
		else
		{
			autoScroll = false;
		}
		if (newWaypoint.scrollDirOverride != Vector3.zero)
		{
			scrollDir = newWaypoint.scrollDirOverride;
			wayPointDirOverride = true;
		}
		if (newWaypoint.overrideScrollOffset)
		{
			scrollOffset = newWaypoint.newScrollOffset;
		}
		if (newWaypoint.scrollLineOverride != Vector3.zero)
		{
			scrollLineOverride = newWaypoint.scrollLineOverride;
		}
		return wayPointDirOverride;
	}
	
	/// <summary>
	/// Returns the value stored during the last Update, measured along scrollDir.
	/// </summary>
	public float PlayerDistanceFromScroll(int playerNum)
	{
		return playerDistances[playerNum];
	}
	
	/// <summary>
	/// A zero speed or zero direction keeps the current value; a nonzero direction also stops
	/// waypoint following.
	/// </summary>
	public void TriggerAutoScroll(bool trigger, float scrollSpeed, Vector3 newScrollDir)
	{
		autoScroll = trigger;
		if (newScrollDir.magnitude != 0)
		{
			scrollDir = newScrollDir;
			useWaypoints = false;
		}
		if (scrollSpeed != 0)
		{
			autoScrollSpeed = scrollSpeed;
		}
	}
	
	/// <summary>
	/// If any player is beyond 28 units horizontally or 18 vertically, the camera zooms out;
	/// otherwise it zooms in, at autoZoomSpeed per second within autoZoomMinMax.
	/// </summary>
	void AutoZoom(GameObject[] playerList)
	{
		bool zoomOut = false;
		bool zoomIn = false;
		foreach (GameObject player in playerList)
		{
			if (Mathf.Abs(mainCamera.position.x - player.transform.position.x) > 28f)
				zoomOut = true;
			else if (Mathf.Abs(mainCamera.position.y - player.transform.position.y) > 18f)
				zoomOut = true;
		}
		zoomIn = !zoomOut;
		Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize + ((BoolToFloat(zoomOut) - BoolToFloat(zoomIn)) * autoZoomSpeed * Time.deltaTime),
			autoZoomMinMax.x, autoZoomMinMax.y);
	}
	/// <summary>
	/// Offline, it picks 0 to 3 and never repeats the previous pick; online, GameManager supplies
	/// the value.
	/// </summary>
	int RandBackColor()
	{
		if (NetworkManager.instance == null)
		{
			int randColor = lastColor;
			while(randColor == lastColor)
			{
				randColor = Random.Range(0, 4);
			}
			lastColor = randColor;
			
			return randColor;
		}
		else
		{
			return gameManager.getRandBackColor();
		}
	}
	
	int NextColor()
	{
		// Reads the first digit and then rotates the string, so "0123" returns 0 and becomes
		// "1230". A non-digit gives -1 and falls through to a random colour.
		int nextColor = (int)char.GetNumericValue(colorSequence[0]);
		colorSequence = colorSequence.Substring(1) + colorSequence[0];
		if (nextColor < 0 || nextColor > 3)
		{
			if (NetworkManager.instance == null)
			{
				return Random.Range(0,4);
			}
			else
			{
				return gameManager.getRandBackColor();
			}
		}
		else
		{
			return nextColor;
		}
	}
	
	float BoolToFloat(bool tempBool)
	{
		return tempBool ? 1f : 0f;
	}
	
	void OnGUI()
	{
	}
}
