/*
 * Runs an in-game debug overlay. While debugMode is set, Update reads pad input to move a wrapping
 * selection cursor and confirm choices, and OnGUI draws the current menu as a column of buttons
 * with the selected one tinted red. The debugMenu, godMenu and powerupMenu flags pick the active
 * menu, and powerupSelect splits the powerup menu into a player step and a powerup step. Update
 * wraps the cursor using the numberOfOptions that OnGUI last set. Start or Space restores the
 * saved time scale, calls DebugOff on each player's input and clears all menu flags.
 */
using UnityEngine;

public class DebugMode : MonoBehaviour {

	bool debugMode;
	/// <summary>
	/// Restored to Time.timeScale on leaving debug mode; starts at normal speed 1.
	/// </summary>
	float previousTimeScale = 1;
	
	bool debugMenu;
	bool godMenu;
	bool powerupMenu;
	bool powerupSelect;
	/// <summary>
	/// -1 means no player chosen; otherwise it holds a menu index from 0 to 8, which is compared
	/// with playerNum.
	/// </summary>
	int selectedPlayer = -1;
	/// <summary>
	/// Set when EVERYONE (index 9) is confirmed, and cleared once the action has been applied.
	/// </summary>
	bool all = false;
	
	string menuTitle;
	string[] menuOptions;
	int numberOfOptions;
	int selectedOption;
	
	/// <summary>
	/// Debounce for stick navigation. RightButton and LeftButton set it, and Update clears it once
	/// counter passes 0.0003 seconds. With a typical frame time that is the next Update, so a held
	/// stick steps the cursor every other frame.
	/// </summary>
	bool waitABit;
	float counter;
	
	void Update () {
		if (waitABit == true){
			counter += Time.deltaTime;
			if (counter > 0.0003f){
				counter = 0;
				waitABit = false;
			}
		}
		if (debugMode == false){
		} else if (debugMode == true){
			if (Input.GetButtonDown("Start") || Input.GetKeyDown(KeyCode.Space)){
				Time.timeScale = previousTimeScale;
				AllPlayers(false);
				debugMode = false;
				debugMenu = false;
				godMenu = false;
				powerupMenu = false;
				powerupSelect = false;
			}
			
			// Wraps around: with 5 options, right from 4 goes to 0 and left from 0 goes to 4.
			if (RightButton()){
				selectedOption++;
				if (selectedOption >= numberOfOptions){
					selectedOption = 0;
				}
			} else if (LeftButton()){
				selectedOption--;
				if (selectedOption < 0){
					selectedOption = numberOfOptions-1;
				}
			}
			
			if (debugMenu == true){
				if (JumpButton() == true){
					switch (selectedOption){
						//god mode on for everyone or for specific player (selected)
						case 0:
							debugMenu = false;
							godMenu = true;
							selectedPlayer = -1;
						break;
						//power up choice
						case 1:
							debugMenu = false;
							powerupMenu = true;
						break;
						//toggle autolock camera
						case 2:
							GetComponent<LevelManager>().lockCamera= !GetComponent<LevelManager>().lockCamera;
						break;
						//black platforms
						case 3:
							Object[] plats = FindObjectsOfType( typeof ( Platform ));
							foreach (Platform p in plats) {
								p.ChangeColored(true);
							}
						break;
						//kill everyone
						case 4:
							GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
							foreach (GameObject player in players) {
								player.GetComponent<MovementController>().GodModeOff();
								player.GetComponent<MovementController>().Kill(player.transform.position,0,false,false,false,false,false);
							}
						break;
						

					}
					// Resets the cursor to the top after any confirm, including actions that stay
					// in this menu.
					selectedOption = 0;
				}
			} else if (godMenu == true){
				if (JumpButton() == true){
					// Index 9 is EVERYONE; any other index is used directly as playerNum, so P1
					// maps to playerNum 0.
					if (selectedOption == 9){
						all = true;
					} else {
						selectedPlayer = selectedOption;
					}
					GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
					foreach (GameObject player in players) {
						if (player.GetComponent<MovementController>().playerNum == selectedPlayer || all == true){
							player.GetComponent<MovementController>().GodModeOn();
						}
					}
					// selectedPlayer or all was set just above, so every confirm returns to the
					// debug menu.
					if (Input.GetKeyDown(KeyCode.Alpha0) || selectedPlayer > -1 || all == true){
						godMenu = false;
						debugMenu = true;
						all = false;
					}
				}
			} else if (powerupMenu == true){
				if (JumpButton() == true){
					// The first confirm records the player and moves to the powerup list. The
					// second casts the cursor index to PowerupTypes and grants it.
					if (powerupSelect == true){
						if (all == true){
							all = false;
							GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
							foreach (GameObject player in players) {
								// For EVERYONE, each tagged player's own playerNum is passed.
								GetComponent<PowerupsController>().GetAPowerup(player.GetComponent<MovementController>().playerNum,(PowerupTypes)selectedOption,0,false,-1);
							}
						} else {
							GetComponent<PowerupsController>().GetAPowerup(selectedPlayer,(PowerupTypes)selectedOption,0,false,-1);
						}
						powerupSelect = false;
						powerupMenu = false;
						debugMenu = true;
					} else {
						if (selectedOption == 9){
							all = true;
						} else {
							selectedPlayer = selectedOption;
						}
						powerupSelect = true;
						selectedOption = 0;
					}
				}
			}
		}
	}
	
	void OnGUI(){
		if (debugMode == true){
			if (debugMenu == true){
				string toggleAutoScroll = "OFF";
				if (GetComponent<LevelManager>().lockCamera == true){
					toggleAutoScroll = "ON";
				}
				menuTitle = "DEBUG MENU";
				// Rebuilt on every GUI pass so the autoscroll label follows
				// LevelManager.lockCamera.
				menuOptions = new string[] {"God mode","Power up select","Toggle autoscroll "+toggleAutoScroll,"Black platforms","Kill everyone"};
				numberOfOptions = 5;
			} else if (godMenu == true){
				menuTitle = "GOD MODE\nPress Number to Select Player";
				menuOptions = new string[] {"P1","P2","P3","P4","P5","P6","P7","P8","P9","EVERYONE"};
				numberOfOptions = 10;
			} else if (powerupMenu == true){
				if (powerupSelect == true){
					menuTitle = "GET A POWERUP\nChoose the powerup";
					// This order must match PowerupTypes, because Update casts the selected index
					// straight to that enum.
					menuOptions = new string[] {"Speed boost","Superpunch","Lightning","Time slow","Switch positions","Shovel punch","Iceman","Grayscale","Bomb","PitBounce", "Mimicry", "Shake controls", "Javelin", "Inverse Camera"};
					numberOfOptions = 14;
				} else {
					menuTitle = "GET A POWERUP\nPress Number to Select Player";
					menuOptions = new string[] {"P1","P2","P3","P4","P5","P6","P7","P8","P9","EVERYONE"};
					numberOfOptions = 10;
				}
			}
			
			GUI.Button(new Rect(0,0,200,70),menuTitle);
			
			for (int i = 0; i < numberOfOptions; i++){
				if (selectedOption == i){
					GUI.color = Color.red;
					GUI.backgroundColor = Color.red;
				} else {
					GUI.color = Color.white;
					GUI.backgroundColor = Color.white;
				}
				// Option i sits below the title at y = 70*(i+1), so option 2 is drawn at y 210.
				GUI.Button(new Rect(0,70*(i+1),200,70),menuOptions[i]);
			}
		}
	}
	
	void AllPlayers(bool stop){
		// With true each PlayerInput gets DebugOn, with false DebugOff.
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		if (stop == true){
			foreach (GameObject player in players) {
				player.GetComponent<PlayerInput>().DebugOn();
			}
		} else {
			foreach (GameObject player in players) {
				player.GetComponent<PlayerInput>().DebugOff();
			}
		}
	}
	
	bool JumpButton(){
		// Any of the eight buttons Jump1 to Jump8 confirms.
		for (int i = 0; i < 8; i++){
			if (Input.GetButtonDown("Jump"+(i+1))){
				return true;
			}
		}
		return false;
	}
	
	bool RightButton(){
		if (waitABit == true){
			return false;
		}
		for (int i = 0; i < 8; i++){
			// Run axes 1 to 8 are checked in turn, and the first one past the 0.1 dead zone in the
			// positive direction counts.
			if (new Vector3(Input.GetAxis("Run"+(i+1)),0,0).magnitude > 0.1f){
				if (Input.GetAxis("Run"+(i+1)) > 0){
					waitABit = true;
					return true;
				}
			}
		}
		return false;
	}
	
	bool LeftButton(){
		if (waitABit == true){
			return false;
		}
		for (int i = 0; i < 8; i++){
			if (new Vector3(Input.GetAxis("Run"+(i+1)),0,0).magnitude > 0.1f){
				// Mirrors RightButton for negative values and shares its debounce flag.
				if (Input.GetAxis("Run"+(i+1)) < 0){
					waitABit = true;
					return true;
				}
			}
		}
		return false;
	}
}
