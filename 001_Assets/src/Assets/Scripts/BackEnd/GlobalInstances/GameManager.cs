/*
 * Keeps one manager object alive across scene loads to hold match state: the scene playlist and
 * its position, per-player scores and stats, the game mode, the active colour palette and the
 * pause overlays. Awake claims the static instance or destroys the duplicate. Start restores saved
 * options on the boot scene, and OnLevelWasLoaded resets pause and palette state and picks music
 * for each scene. GeneratePlayList turns a request of scene numbers and negative random-slot codes
 * into playList, and GetNextLevel walks it one entry per call through levelCount. In a Photon room
 * the master client pushes playlist, scores, seed and transitions to the other clients through
 * RPCs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

//This is the universal GameManager. By using Awake() and Instance, we guarantee that one, and only one GameManager will ever exist.

public class GameManager : Photon.MonoBehaviour
{

    /// <summary>
    /// Set in Awake; any later object of this type runs Awake, finds it non-null and destroys its
    /// own GameObject.
    /// </summary>
    public static GameManager instance = null; //Static instance of GameManager which allows it to be accessed by any other script.

    [HideInInspector]
    public Color[] colorSet;

    /// <summary>
    /// Indexed by casting a ColourPalette value to int, both in SetPalette and in getColor.
    /// </summary>
    public ColourSet[] colourPalettes;

    /// <summary>
    /// Scene numbers loaded in order: GetNextLevel increments levelCount and returns
    /// playList[levelCount - 1]. Built by GeneratePlayList or received through SyncPlayList.
    /// </summary>
    public int[] playList;
    /// <summary>
    /// When false, GeneratePlayList rerolls any random pick that equals an earlier slot inside the
    /// repeat window.
    /// </summary>
    public bool allowRepeatedLevels;//This value is overwritten in the inspector, but kept here in case I need it
    /// <summary>
    /// When true, CalculateRepeatAllowance shrinks the no-repeat window to the number of unlocked
    /// scenes in the relevant range; when false the window is int.MaxValue and every earlier slot
    /// is checked.
    /// </summary>
    public bool limitRepeatedLevels;//Lowering the repeat allowance

    /// <summary>
    /// A -10 entry in a playlist request becomes this scene; loading it enables the pad camera and
    /// restores menu defaults.
    /// </summary>
    public int onlineMenuNumber;

    public int gameSettingsNumber;

    public int optionsNumber;
    public int galleryNumber;

    public int victoryScreenNumber;

    public int explainAdventureNumber;
    public int explainColourmasterNumber;

    /// <summary>
    /// Inclusive scene-number bounds for random run picks per difficulty; callers add 1 to the high
    /// end because the int overload of Random.Range excludes its max. OnlineControl treats
    /// randomRunEasyLow to randomKothRangeHigh as the whole span of gameplay scenes.
    /// </summary>
    public int randomRunEasyLow;
    public int randomRunEasyHigh;
    public int randomRunMediumLow;
    public int randomRunMediumHigh;
    public int randomRunHardLow;
    public int randomRunHardHigh;

    /// <summary>
    /// Inclusive bounds used for -3 playlist slots and for the tie-break scene chosen in
    /// GetNextLevel.
    /// </summary>
    public int randomArenaRangeLow;
    public int randomArenaRangeHigh;

    /// <summary>
    /// Inclusive bounds used for -2 playlist slots.
    /// </summary>
    public int randomKothRangeLow;
    public int randomKothRangeHigh;

    public int challengeMenuNumber;

    public int bowhemothNumber;

    public int spaceChallengeMenuNumber;
    /// <summary>
    /// Scene numbers IsLevelLocked reports as locked while offline without the space adventure
    /// content; random picks reroll until they land outside this list.
    /// </summary>
    public int[] lockedLevelsSpace;

    public Font[] fonts;
    public Font[] jpFonts;
    public Texture[] fontMaterials;
    public Texture[] jpFontMaterials;

    /// <summary>
    /// Mirrors the last value passed to SetPadCam, so GetPadCam reports it without reading the
    /// platform setting back.
    /// </summary>
    private static bool padCamEnabled;

    /// <summary>
    /// IsItRun, IsItKoth, IsItArena and IsItCMaster map 1 to 4; 0 is set when the main or online
    /// menu loads, and 5 makes OnLevelWasLoaded apply the level palette.
    /// </summary>
    [HideInInspector] public int gameMode = 0;

    /// <summary>
    /// Number of playlist entries GetNextLevel has already handed out; 0 means the first entry is
    /// next.
    /// </summary>
    [HideInInspector] public int levelCount = 0;

    /// <summary>
    /// When true, GeneratePlayList also reserves the final slot for victoryScreenNumber.
    /// </summary>
    [HideInInspector] public bool autoAddEnd = true; //If false, the level calling for the autoloader has to do it itself

    public string currentMusic = "MainGameplayIntro";

    /// <summary>
    /// Slots placed before the first level: 1 when the MenuPlayerRecord slot is added, 0 when
    /// repeatCharacters skips it. lastLevel + scenesBeforeRun is the levelCount value while the
    /// final level is loaded.
    /// </summary>
    [HideInInspector] public int scenesBeforeRun = 0;

    /// <summary>
    /// Levels in the run without the extra scenes; OnlineControl ends an online run once its round
    /// count passes this.
    /// </summary>
    [HideInInspector] public int playListLength = 0;

    /// <summary>
    /// Per-player counters for one run; GeneratePlayList resets them, and SendStats and GetStats
    /// move them between clients as a 15-int array in field order.
    /// </summary>
    public class PlayerStats
    {
        public int numJump;
        public int numPunch;
        public int numPunchLanded;
        public int numPunchLandedTaunt;
        public int numStunned;
        public int numStunnedTaunt;
        public int numTaunt;
        public int numTauntPlatform;
        public int numDeath;
        public int numDeathLava;
        public int numPowerup;
        public int numSuperPunch;
        public int numSuperPunchHit;
        public int runDist;
        public int timeAlive;

        public PlayerStats()
        {
            Reset();
        }

        public void Reset()
        {
            numJump = 0;
            numPunch = 0;
            numPunchLanded = 0;
            numPunchLandedTaunt = 0;
            numStunned = 0;
            numStunnedTaunt = 0;
            numTaunt = 0;
            numTauntPlatform = 0;
            numDeath = 0;
            numDeathLava = 0;
            numPowerup = 0;
            numSuperPunch = 0;
            numSuperPunchHit = 0;
            runDist = 0;
            timeAlive = 0;
        }

        /// <summary>
        /// Summarises only five of the counters.
        /// </summary>
        public override string ToString()
        {
            return "NumJump: " + numJump + ", NumPunch: " + numPunch + ", NumDeath: " + numDeath + ", RunDist: " + runDist + ", TimeAlive: " + timeAlive;
        }
    }

    /// <summary>
    /// Nine entries, one per player slot 0 to 8, created in Start; GeneratePlayList and SendStats
    /// index it and so depend on Start having run.
    /// </summary>
    [HideInInspector] public PlayerStats[] playerStats;

    public GameObject pausePrefab;
    public GameObject pauseBackPrefab;
    public GameObject colourMasterPrefab;
    public GameObject transition;
    public float secondsForBack = 0f;//This was 1f earlier, but I think it's now obsolete
    /// <summary>
    /// Entry 0 is the first controls page shown from pause, entry 1 the second; OnLevelWasLoaded
    /// pre-creates both only when there are at least two.
    /// </summary>
    public GameObject[] controlsPrefabs;

    /// <summary>
    /// Indexed by player number 0 to 8; Update lets only a live player, or the gamepad owner in
    /// CMaster mode, open the pause menu.
    /// </summary>
    [HideInInspector] public bool[] playersAlive = new bool[9];
    /// <summary>
    /// Filled by GetNextLevel with every player sharing the top final score; read through
    /// getTiedPlayer.
    /// </summary>
    private bool[] tiedPlayers = new bool[9];

    public PowerupTypes[] frontPowerups; //A palette of powerups that each level can equip to go alongside the PowerupsController's arena and CMaster pools
    public PowerupTypes[] midPowerups;
    public PowerupTypes[] backPowerups;
    public PowerupTypes[] arenaPowerups;
    public PowerupTypes[] kothPowerups;
    public PowerupTypes[] colourmasterPowerups;
    public PowerupPackageTypes powerupPackage;
    public LevelDifficulty levelDifficulty;

    public AudioClip audioWhenSelected;

    private AudioClip currentAudio;

    public bool unlockAllCheat;
    public bool godCheat;
    public bool abowminationCheat;
    public bool peteyCheat;//Determines if we activate the 'Petey Piranha' skin for Lucky, intended to be set to true only for some dumb stuff
    public bool animationsCheat;
    public bool noJapanese;
    public Language forceStartLanguage;

    /// <summary>
    /// Cleared whenever the MenuPress scene loads.
    /// </summary>
    [HideInInspector] public bool spaceAdventure;

    private int minPlayers = 0;
    private int maxPlayers = 0;
    /// <summary>
    /// Number of levels in the current request; with scenesBeforeRun it locates the final level for
    /// GetNextLevel and IsItTheLastLevel.
    /// </summary>
    private int lastLevel = 0;

    /// <summary>
    /// Recomputed on every GetNextLevel call; stays true only when the final-level scan ends with
    /// more than one player at the top score.
    /// </summary>
    private bool thereIsATie = false;

    /// <summary>
    /// -1 until GeneratePlayList or SyncPlayList records the scene a run started from.
    /// </summary>
    private int startScene = -1;
    /// <summary>
    /// Raw copy of the last fresh request, negative codes intact, so a repeat rerolls its random
    /// slots instead of replaying the same scenes.
    /// </summary>
    private int[] savedPlayList;

    /// <summary>
    /// Nine per-player totals; replaced with a zeroed array by Start, GeneratePlayList and
    /// SyncPlayList.
    /// </summary>
    private int[] score;

    /// <summary>
    /// Last background colour index handed out, so the next one differs; -1 means none yet.
    /// </summary>
    private int lastColor = -1; //colors are ints to allow for more efficient implementation

    [HideInInspector] public bool shufflePalettes; //Called by the game settings menu to set whether or not we change palettes between levels

    private bool paused = false;

    private GameObject controlsInstance1;
    private GameObject controlsInstance2;
    /// <summary>
    /// Player number that opened the pause menu, -1 when none; only this player's menu input drives
    /// the overlays.
    /// </summary>
    private int whoPaused = -1;
    /// <summary>
    /// Time scale saved on pausing and restored on resume.
    /// </summary>
    private float prevTimescale;
    private string prevSongName;
    private GameObject pauseInstance;
    private GameObject pauseBackInstance;

    /// <summary>
    /// Set when leaving a game through the pause menu or BackToMenu; the next loaded scene
    /// reselects the MenuObject flagged comeBackHere. Cleared when a main menu scene loads.
    /// </summary>
    private bool goingBackInMenu = false;

    private string errorMessage;

    /// <summary>
    /// False while a scene load may still swap palettes, true once colorSet holds the palette for
    /// that scene.
    /// </summary>
    private bool paletteReady = false;

    /// <summary>
    /// Cursor into colorBuffer, incremented before each read, so the first read after
    /// GenerateColorBuffer takes index 1.
    /// </summary>
    private int nextBuffer;
    /// <summary>
    /// Twenty pre-rolled colour indices in 0 to 3; rebuilt from a shared seed so online clients
    /// draw the same sequence in the same order.
    /// </summary>
    private int[] colorBuffer = new int[20];

    /// <summary>
    /// Per tracked colour index 0 to 3, the number of background picks since that index was last
    /// chosen.
    /// </summary>
    private int[] aColorsLastTime = new int[4];//A palette for GenerateRandomBack, so we can guarantee some colour for background puzzles and avoid repeating colours too much

    private int onlineGameNum = 0;//The nth round we're playing in a random online run

    /// <summary>
    /// ChallengeManager found in the current scene on each load; null outside challenges.
    /// </summary>
    private ChallengeManager tempChallenge;

    /// <summary>
    /// The singleton check runs before any Start, so only the surviving object prepares the
    /// dictionaries, initialises StatTracker and is kept across loads.
    /// </summary>
    void Awake()
    {
        //Check if instance already exists
        if (instance != null && instance != this)
        {
            //If instance already exists and it's not this:
            //Then destroy this. This enforces the singleton scene, so that whenever loading a new scene that has
            //an object of this type the new one is always destroyed
            Destroy(gameObject);
        }
        else
        {
            instance = this; //Define instance as the GameManager we're currently on
            LocalizationDictionary.PrepareDictionaries();
            StatTracker.Init();
            DontDestroyOnLoad(gameObject); //Sets this to not be destroyed when reloading the scene
        }
    }
    
    /// <summary>
    /// Runs only on the surviving instance. On scene 0 it joins input and chooses the language; on
    /// any other starting scene it applies the level palette here, because OnLevelWasLoaded is not
    /// called for the scene the game starts in.
    /// </summary>
    void Start()
    {
        if (unlockAllCheat)
        {
            UnlockTracker.UnlockAll();
        }

        // Language order on the boot scene: saved options first, then the inspector's forced
        // language, then the system language.
        if (Application.loadedLevel == 0)
        {
            InputParser.Join(true);
            if (SaveManager.LoadBool("optionsSaved"))
            {
                LocalizationDictionary.ChangeLanguage((Language)SaveManager.LoadInt("optionsLanguage"));
                MenuObjectSettings.fun = (FunTypes)SaveManager.LoadInt("optionsFun");
                MenuObjectSettings.musicVolume = SaveManager.LoadFloat("optionsMusicVol");
                MusicManager.SetVolume(MenuObjectSettings.musicVolume);
                MenuObjectSettings.sfxVolume = SaveManager.LoadFloat("optionsSfxVol");
                SoundManager.sfxVol = MenuObjectSettings.sfxVolume;
                MenuObjectSettings.voicesVolume = SaveManager.LoadFloat("optionsVoicesVol");
                SoundManager.playerVol = MenuObjectSettings.voicesVolume;
            }
            else if(forceStartLanguage != Language.English)
            {
                LocalizationDictionary.ChangeLanguage(forceStartLanguage);
            }
            else
            {
                // Any system language without a case below falls back to English.
                Language selected = Language.English;
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Spanish:
                        selected = Language.Spanish;
                        break;
                    case SystemLanguage.Italian:
                        selected = Language.Italian;
                        break;
                    case SystemLanguage.French:
                        selected = Language.French;
                        break;
                    case SystemLanguage.German:
                        selected = Language.German;
                        break;
                    case SystemLanguage.Japanese:
                        selected = Language.Japanese;
                        break;
                }
                LocalizationDictionary.ChangeLanguage(selected);
            }
        }
        else
        {
            if (GameObject.Find("_LevelManager"))
            {
                SetPalette(GameObject.Find("_LevelManager").GetComponent<LevelManager>().levelPalette);
            }
            paletteReady = true;
        }

        // Allocated here rather than at declaration; until then getScore returns -1 through its
        // null check.
        score = new int[9];

        // One entry per player slot 0 to 8, matching score and playersAlive.
        playerStats = new[] { new PlayerStats(), new PlayerStats(), new PlayerStats(), new PlayerStats(), new PlayerStats(), new PlayerStats(), new PlayerStats(), new PlayerStats(), new PlayerStats() };

        SetPadCam(false);
        
        // Fills colorBuffer for online colour picks; SetRandomSeed and SyncRandomSeed refill it
        // later from a shared seed.
        GenerateColorBuffer();
    }

    /// <summary>
    /// Each frame: handle input on the open pause overlays, keep the pause screen in front of the
    /// camera, then toggle pause when a player presses pause in gameplay. The keypad keys act as
    /// keyboard shortcuts for the same actions.
    /// </summary>
    void Update()
    {
        InputParser.Join();//Letting more worry-free players be able to press more buttons before entering a game or level

        // Only one branch runs per frame, checked in priority order: controls page 1, controls
        // page 2, the back-confirm dialog, then the main pause screen.
        if (pauseInstance || pauseBackInstance)
        {
            if (controlsInstance1)
            {
                // Next moves from the first controls page to the second, unless the same press is
                // also the pausing player's pause press.
                if(((InputParser.GetMenuNextDown(whoPaused, true) && InputParser.GetPause(true) != whoPaused) || Input.GetKeyDown(KeyCode.Keypad6)))
                {
                    Destroy(controlsInstance1);
                    // Placed half a unit in front of the camera and scaled by orthographicSize /
                    // 13 on x and y only, so the overlay keeps its screen size at any zoom; size
                    // 26 doubles x and y while z stays at the prefab value.
                    controlsInstance2 = (GameObject)Instantiate(controlsPrefabs[1], Camera.main.transform.position + (Vector3.forward / 2), Quaternion.identity);
                    controlsInstance2.transform.localScale = Vector3.Scale(controlsInstance2.transform.localScale, (Vector3.right + Vector3.up) * (Camera.main.orthographicSize / 13) + Vector3.forward);
                }
            }
            else if (controlsInstance2)
            {
                if (((InputParser.GetMenuNextDown(whoPaused, true) && InputParser.GetPause(true) != whoPaused) || Input.GetKeyDown(KeyCode.Keypad6)))
                {
                    Destroy(controlsInstance2);
                }
            }
            else if (pauseBackInstance)
            {
                // Back-confirm dialog: Next confirms leaving the level, Back returns to the main
                // pause screen.
                if ((InputParser.GetMenuNextDown(whoPaused, true) || Input.GetKeyDown(KeyCode.Keypad4)))
                {
                    // Pause state is reset by hand here instead of through the toggle below,
                    // because the level is being left rather than resumed.
                    paused = false;
                    whoPaused = -1;
                    Destroy(pauseBackInstance);
                    InputParser.pause = false;
                    goingBackInMenu = true;
                    Time.timeScale = 1f;
                    TimeOverride element = FindObjectOfType<TimeOverride>();
                    if (element)
                    {
                        element.blocked = false;
                    }
                    // Starts the transition out of the level once timeScale is already back at 1.
                    StartCoroutine(BackFrompause());
                }
                else if ((InputParser.GetMenuBackDown(whoPaused, true) || Input.GetKeyDown(KeyCode.Keypad6)))
                {
                    pauseInstance = (GameObject)Instantiate(pausePrefab, Camera.main.transform.position + Vector3.forward * 10, Quaternion.identity);
                    pauseInstance.transform.localScale = Vector3.Scale(pauseInstance.transform.localScale, (Vector3.right + Vector3.up) * (Camera.main.orthographicSize / 13) + Vector3.forward);
                    Destroy(pauseBackInstance);
                }
            }
            else if ((InputParser.GetTauntDown(whoPaused, true) || Input.GetKeyDown(KeyCode.Keypad6)))
            {
                // Taunt on the main pause screen opens the first controls page.
                controlsInstance1 = (GameObject)Instantiate(controlsPrefabs[0], Camera.main.transform.position + (Vector3.forward / 2), Quaternion.identity);
                controlsInstance1.transform.localScale = Vector3.Scale(controlsInstance1.transform.localScale, (Vector3.right + Vector3.up) * (Camera.main.orthographicSize / 13) + Vector3.forward);
            }
            else if (!pauseBackInstance && (InputParser.GetMenuBackDown(whoPaused, true) || Input.GetKeyDown(KeyCode.Keypad4)))
            {
                // Back on the main pause screen swaps it for the back-confirm dialog.
                pauseBackInstance = (GameObject)Instantiate(pauseBackPrefab, Camera.main.transform.position + Vector3.forward * 10, Quaternion.identity);
                pauseBackInstance.transform.localScale = Vector3.Scale(pauseBackInstance.transform.localScale, (Vector3.right + Vector3.up) * (Camera.main.orthographicSize / 13) + Vector3.forward);
                Destroy(pauseInstance);
            }
            else if(tempChallenge != null)
            {
                // In a challenge whose state is 1 or 2, Next sets state 2, unpauses and kills
                // every MovementController so the attempt ends at once.
                if(tempChallenge.GetState() == 1 || tempChallenge.GetState() == 2)
                {
                    if((InputParser.GetMenuNextDown(whoPaused, true) || Input.GetKeyDown(KeyCode.Keypad9)))
                    {
                        tempChallenge.SetState(2);
                        paused = false;
                        whoPaused = -1;
                        Destroy(pauseInstance);
                        InputParser.pause = false;
                        goingBackInMenu = true;
                        Time.timeScale = 1f;
                        TimeOverride element = FindObjectOfType<TimeOverride>();
                        if (element)
                        {
                            element.blocked = false;
                        }
                        foreach (MovementController p in FindObjectsOfType<MovementController>())
                        {
                            p.Kill(p.transform.position, 0f, false, false, false, false, false);
                        }
                    }
                }
            }
        }

        if (Camera.main && pauseInstance)
        {
            // Follows the camera every frame, ten units in front of it.
            pauseInstance.transform.position = Camera.main.transform.position + Vector3.forward * 10;
        }

        // -1 when no player pressed pause this frame.
        int newPauser = InputParser.GetPause(true);

        // Pausing is offered only in gameplay scenes, offline, with no level transition running,
        // no bowhemoth fade, and either no challenge or one in state 2.
        if (IsAGameRunning() && !NetworkManager.instance && LevelTransition.instance == null)
        {
            if (BowhemothManager.bowhemothManager == null || !BowhemothManager.bowhemothManager.GetFading())
            {
                if (ChallengeManager.instance == null || ChallengeManager.instance.GetState() == 2)
                {
                    // Only the player who paused can unpause, and only a live player or the
                    // CMaster gamepad owner can pause; keypad 5 skips both checks and acts as
                    // player 0.
                    if ((newPauser != -1 && (whoPaused == -1 || whoPaused == newPauser) && (instance.playersAlive[newPauser] || (InputParser.GetGamePad() == newPauser && IsItCMaster()))) || Input.GetKeyDown(KeyCode.Keypad5))
                    {
                        // Any open sub-overlay is removed so a toggle always lands on either no
                        // overlay or the main pause screen.
                        if (controlsInstance1)
                        {
                            Destroy(controlsInstance1);
                        }
                        if (controlsInstance2)
                        {
                            Destroy(controlsInstance2);
                        }
                        if (pauseBackInstance)
                        {
                            Destroy(pauseBackInstance);
                        }
                        paused = !paused;
                        InputParser.pause = paused;
                        if (paused)
                        {

                            // Requires a _LevelManager object with a PowerupsController in every
                            // scene where pausing is allowed.
                            GameObject.Find("_LevelManager").GetComponent<PowerupsController>().NoMoreTimeScale();
                            prevTimescale = Time.timeScale;
                            // The song name is kept so unpausing can resume it after the menu
                            // music below.
                            prevSongName = MusicManager.GetWhatIsPlaying();
                            MusicManager.Play("OptionsMenu", true, 0f, true);
                            pauseInstance = (GameObject)Instantiate(pausePrefab, Camera.main.transform.position + Vector3.forward * 10, Quaternion.identity);
                            pauseInstance.transform.localScale = Vector3.Scale(pauseInstance.transform.localScale, (Vector3.right + Vector3.up) * (Camera.main.orthographicSize / 13) + Vector3.forward);
                            whoPaused = newPauser;
                            if (Input.GetKeyDown(KeyCode.Keypad5))
                            {
                                whoPaused = 0;
                            }
                        }
                        else
                        {
                            GameObject.Find("_LevelManager").GetComponent<PowerupsController>().BackToTimeScale();
                            MusicManager.Play(prevSongName, true, 0f, true);
                            Destroy(pauseInstance);
                            whoPaused = -1;
                        }
                        // 0 freezes gameplay while paused; on resume the scale saved at pause time
                        // comes back.
                        Time.timeScale = paused ? 0f : prevTimescale;
                        TimeOverride element = FindObjectOfType<TimeOverride>();
                        if (element)
                        {
                            element.blocked = paused;
                        }
                    }
                }
            }
        }

        // Outside pause the pauser id and both controls pages are dropped every frame, so none of
        // them outlives the pause menu.
        if (!paused)
        {
            whoPaused = -1;
            if (controlsInstance1)
            {
                Destroy(controlsInstance1);
            }
            if (controlsInstance2)
            {
                Destroy(controlsInstance2);
            }
        }
    }

    void FixedUpdate()
    {

    }

    /// <summary>
    /// Runs after every scene load except the Loading scene: resets pause state and timeScale, sets
    /// the pad camera and menu defaults by scene, restores the remembered menu selection,
    /// pre-creates controls overlays, settles the palette and starts scene music.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName != "Loading")
        {
            // Cleared while the palette may still change; set again further down once it is
            // settled.
            paletteReady = false;

            Time.timeScale = 1f;

            if (controlsInstance1)
            {
                Destroy(controlsInstance1);
            }
            if (controlsInstance2)
            {
                Destroy(controlsInstance2);
            }
            if (pauseBackInstance)
            {
                Destroy(pauseBackInstance);
            }
            paused = false;
            tempChallenge = FindObjectOfType<ChallengeManager>();
            if (pauseInstance)
            {
                Destroy(pauseInstance);
            }
            InputParser.pause = false;

            if(Application.loadedLevel != startScene && levelCount < 2)
            {
            }

            // In CMaster mode every gameplay scene gets the colourmaster object spawned just above
            // the camera.
            if(IsAGameRunning() && IsItCMaster() && colourMasterPrefab)
            {
                Instantiate(colourMasterPrefab, Camera.main.transform.position + new Vector3(0f, 8f, 1f), Quaternion.identity);
            }

            if (Application.loadedLevelName == "MenuPress")
            {
                spaceAdventure = false;
                InputParser.ClearPlayers();
                SetPadCam(false);
            }
            else if (Application.loadedLevel == onlineMenuNumber)
            {
                SetPadCam(true);
            }
            else if (NetworkManager.instance)
            {
                SetPadCam(false);
            }

            // Selects every MenuObject flagged comeBackHere and, only if one was found, deselects
            // all the others so the scene's default selection does not compete.
            if (goingBackInMenu)
            {
                bool chosen = false;
                foreach (MenuObject element in FindObjectsOfType<MenuObject>())
                {
                    if (element.comeBackHere)
                    {
                        chosen = true;
                        element.Select(null);
                    }
                }
                if (chosen)
                {
                    foreach (MenuObject element in FindObjectsOfType<MenuObject>())
                    {
                        if (element.comeBackHere == false)
                        {
                            element.selected = false;
                        }
                    }
                }
            }

            // The main, online, settings and player-record menus restore defaults: standard
            // palette, no shuffling, all powerups, fully random difficulty and fresh menu
            // settings. gameMode is reset only on the main and online menus and kept on the other
            // two.
            if (Application.loadedLevelName == "MenuPress" || Application.loadedLevel == onlineMenuNumber || Application.loadedLevel == gameSettingsNumber || Application.loadedLevel == (int)scenes.MenuPlayerRecord)
            {
                onlineGameNum = 0;
                goingBackInMenu = false;
                SetPalette(ColourPalette.standard);
                shufflePalettes = false;
                powerupPackage = PowerupPackageTypes.allPowerups;
                levelDifficulty = LevelDifficulty.fullRandom;
                MenuObjectSettings.RestartSettings();
                if (Application.loadedLevel != gameSettingsNumber && Application.loadedLevel != (int)scenes.MenuPlayerRecord)
                {
                    gameMode = 0;
                }
            }
            if(Application.loadedLevel == victoryScreenNumber)
            {
                onlineGameNum = 0;
            }

            if(controlsPrefabs != null && controlsPrefabs.Length > 1)
                {
                // Both pages are created far off-screen on each load; since paused is false after
                // a load, the next Update destroys them again.
                controlsInstance1 = (GameObject)Instantiate(controlsPrefabs[0], new Vector3(1000f, 1000f, -100f), Quaternion.identity);
                controlsInstance2 = (GameObject)Instantiate(controlsPrefabs[1], new Vector3(1000f, 1000f, -100f), Quaternion.identity);
            }

            // The level's own palette applies when shuffling, while CostumesManager is testing, in
            // a challenge or in mode 5; otherwise the palette chosen earlier stays.
            if (shufflePalettes || GetComponent<CostumesManager>().getTesting() || tempChallenge != null || gameMode == 5) //Always use level palettes in challenges
            {
                if (GameObject.Find("_LevelManager"))
                {
                    SetPalette(GameObject.Find("_LevelManager").GetComponent<LevelManager>().levelPalette);
                }
            }

            paletteReady = true;

            if (Application.loadedLevelName == "MenuPress" || Application.loadedLevelName == "MenuCharacterSelect" || Application.loadedLevel == onlineMenuNumber)
            {
                // The intro track is started only if not already playing, so moving between these
                // menus does not restart it.
                if (!MusicManager.GetIsPlaying("MainMenuIntro"))
                {
                    MusicManager.Play("MainMenuIntro", true);
                }
                // Frees assets no longer referenced now that gameplay scenes are gone.
                Resources.UnloadUnusedAssets();
            }
            else if (Application.loadedLevelName == "MenuControllers")
            {
                MusicManager.Play("OptionsMenu", true);
            }
            else if (Application.loadedLevelName == "MenuOptions")
            {
                MusicManager.Play("MainLoop", true);
            }
            else if (Application.loadedLevelName == "MenuPressScore")
            {
                MusicManager.Play("Victory", true);
                Resources.UnloadUnusedAssets();
            }
        }
    }

    /// <summary>
    /// Counts rounds of an online run: each call from a gameplay scene with a playlist adds one,
    /// and once the count passes playListLength the victory screen transition starts. With
    /// playListLength 3 the fourth call triggers it. A call from any other scene resets the count.
    /// </summary>
    public void OnlineControl()
    {
        if (Application.loadedLevel >= randomRunEasyLow && Application.loadedLevel <= randomKothRangeHigh && playListLength > 0)
        {
            onlineGameNum++;
            if (onlineGameNum > playListLength) //Loading the endgame screen once the length is reached
            {
                CreateTransition(-7, victoryScreenNumber, "", false);
            }
        }
        else
        {
            //The game manager is in charge of resetting onlineGameNum whenever you go back to the menu
            //The level transition is in charge of loading the victory screen in offline modes
            onlineGameNum = 0;
        }
    }

    IEnumerator BackFrompause()
    {
        // Both branches give 0, so the wait only moves the transition to a later frame.
        float waitTime = gameMode == 5 ? 0 : 0; //No transition delay when going back from pause
        yield return new WaitForSeconds(waitTime);
        // A challenge in state 1 or 2 gets a plain transition; everything else forces the
        // MenuPress scene.
        if (tempChallenge != null)
        {
            if (tempChallenge.GetState() == 1 || tempChallenge.GetState() == 2)
            {
                CreateTransition(-7);
                yield break; //Exits IEnumerator
            }
        }
        CreateTransition(-7, -1, "MenuPress");
    }

    public void BackToLogo() //Going back to the Scene with all company logos
    {
        // Only resets the playlist to scene 1; loading is left to whatever calls GetNextLevel
        // next.
        levelCount = 0;
        playList = new int[]{1};
    }

    /// <summary>
    /// Makes the next GetNextLevel return MenuPrimary and flags the return so that scene restores
    /// the remembered menu selection.
    /// </summary>
    public void BackToMenu()
    {
        levelCount = 0;
        playList = new int[]{(int)scenes.MenuPrimary};
        GoingBackInMenus();
    }

    public void GoingBackInMenus()
    {
        goingBackInMenu = true;
    }

    public bool DidWeComeBackInMenus()
    {
        return goingBackInMenu;
    }

    public void SetErrorMessage(string message) //Save errorMessage as the name of the option or item you selected for later use
    {
        // message must not be null; strings of length 0 or 1 are stored as empty.
        if (message.Length > 1)
        {
            errorMessage = message;
        }
        else
        {
            errorMessage = "";
        }
    }
    public string GetErrorMessage()
    {
        return errorMessage;
    }

    public void GeneratePlayList(int levelNum)
    {
    }

    /// <summary>
    /// Builds playList from a request and resets score and stats. Layout is MenuPlayerRecord unless
    /// repeatCharacters, then one slot per request entry, then victoryScreenNumber if autoAddEnd.
    /// Entries of 0 or more are copied, -10 becomes the online menu, and -1, -2 and -3 draw a
    /// random unlocked run, KotH or arena scene. Request {-3, 7} with defaults gives
    /// {MenuPlayerRecord, random arena, 7, victory}.
    /// </summary>
    public void GeneratePlayList(int[] newPlayList, bool repeatPlayList = false, bool repeatCharacters = false)
    {
        levelCount = 0;

        score = new int[9]; //Resetting score
        foreach (PlayerStats element in playerStats)
        {
            element.Reset();
        }
        // An empty request without repeat yields a single slot holding scene 0.
        if (newPlayList.Length <= 0 && !repeatPlayList)
        {
            playList = new int[1];
        }
        else
        {
            int[] tempPlayList = new int[newPlayList.Length];
            // A repeat reuses the saved raw request, so random slots roll again and startScene
            // keeps its earlier value.
            if (repeatPlayList && savedPlayList.Length > 0)
            {
                tempPlayList = new int[savedPlayList.Length];
                for (int i = 0; i < savedPlayList.Length; i++)
                {
                    tempPlayList[i] = savedPlayList[i]; //Where -1 is a random run level, -2 is a random boss and -3 is a random arena
                }
            }
            else
            {
                savedPlayList = new int[newPlayList.Length];
                for (int i = 0; i < newPlayList.Length; i++)
                {
                    tempPlayList[i] = newPlayList[i]; //Where -1 is a random run level, -2 is a random boss and -3 is a random arena
                    savedPlayList[i] = newPlayList[i]; //Where -1 is a random run level, -2 is a random boss and -3 is a random arena
                }
                // Only a fresh request records the current scene as the run's start.
                startScene = Application.loadedLevel;
            }
            playListLength = tempPlayList.Length;
            lastLevel = tempPlayList.Length; //Saving index for end of playList
            // repeatCharacters drops the leading MenuPlayerRecord slot: addLength -1 shortens the
            // array by one and addIndex -1 shifts every level one slot left.
            int addLength = repeatCharacters ? -1 : 0;
            int addIndex = addLength;
            // Three levels with autoAddEnd and no repeatCharacters give 3 + 2 + 0 = 5 slots;
            // without autoAddEnd the victory slot is left out.
            if (autoAddEnd)
            {
                playList = new int[tempPlayList.Length + 2 + addLength]; //Extra elements for "gatherCharacters" and "victoryScreen" scenes
            }
            else
            {
                playList = new int[tempPlayList.Length + 1 + addLength]; //Extra elements for "gatherCharacters" and "victoryScreen" scenes
            }
            if (!repeatCharacters) //Gather Characters autoloader prevented if this is false
            {
                playList[0] = (int)scenes.MenuPlayerRecord;
            }
            scenesBeforeRun = 1 + addLength;
            // With limitRepeatedLevels off this is int.MaxValue, so rangeStart is 0 and each pick
            // is compared with every earlier slot.
            int allowRepeatedLevelsN = CalculateRepeatAllowance(); //We calculate how many levels we'll allow before we allow repeating them
            // num runs from 1 to the request length; the request entry is num - 1 and its playlist
            // slot is num + addIndex.
            for (int num = 1; num < tempPlayList.Length + 1; num++)
            {
                int rangeStart = Mathf.Max(0, num - allowRepeatedLevelsN); //If we have a range of 2 allowed and we get to level 5, then this is 3. It can never go bellow 0
                if (tempPlayList[num - 1] == -10)
                {
                    tempPlayList[num - 1] = onlineMenuNumber;
                }
                if (tempPlayList[num - 1] > -1) //We don't need to generate a new value for a normal level
                {
                    playList[num + addIndex] = tempPlayList[num - 1];
                }
                else if(tempPlayList[num - 1] == -1)
                {
                    // Difficulty picks the run range: easy uses easyLow to easyHigh, medium
                    // mediumLow to mediumHigh, hard hardLow to hardHigh, and any other value the
                    // full easyLow to hardHigh span.
                    int tempRangeStart = randomRunEasyLow;
                    int tempRangeHigh = randomRunHardHigh;
                    switch (levelDifficulty)
                    {
                        case LevelDifficulty.easy:
                            tempRangeHigh = randomRunEasyHigh;
                            break;
                        case LevelDifficulty.medium:
                            tempRangeStart = randomRunMediumLow;
                            tempRangeHigh = randomRunMediumHigh;
                            break;
                        case LevelDifficulty.hard:
                            tempRangeStart = randomRunHardLow;
                            break;
                    }
                    // Rerolls until IsLevelLocked reports the scene as open.
                    do
                    {
                        playList[num + addIndex] = UnityEngine.Random.Range(tempRangeStart, tempRangeHigh + 1);
                    } while (IsLevelLocked(playList[num + addIndex]));
                    if (allowRepeatedLevels == false)
                    {
                        // On a match inside the window the pick is rerolled and i is set to
                        // rangeStart - 1, so the loop's i++ restarts the scan from rangeStart
                        // against the new value.
                        for (int i = rangeStart; i < num + addIndex; i++)
                        {
                            if (playList[num + addIndex] == playList[i])
                            {
                                i = rangeStart - 1;
                                do
                                {
                                    playList[num + addIndex] = UnityEngine.Random.Range(tempRangeStart, tempRangeHigh + 1);
                                } while (IsLevelLocked(playList[num + addIndex]));
                            }
                        }
                    }
                }
                else if(tempPlayList[num - 1] == -2)
                {
                    // -2 slots draw from the KotH range with the same lock check and repeat scan.
                    do
                    {
                        playList[num + addIndex] = UnityEngine.Random.Range(randomKothRangeLow, randomKothRangeHigh + 1);
                    } while (IsLevelLocked(playList[num + addIndex]));
                    if (allowRepeatedLevels == false)
                    {
                        for (int i = rangeStart; i < num + addIndex; i++)
                        {
                            if (playList[num + addIndex] == playList[i])
                            {
                                i = rangeStart - 1;
                                do
                                {
                                    playList[num + addIndex] = UnityEngine.Random.Range(randomKothRangeLow, randomKothRangeHigh + 1);
                                } while (IsLevelLocked(playList[num + addIndex]));
                            }
                        }
                    }
                }
                else if(tempPlayList[num - 1] == -3)
                {
                    // -3 slots draw from the arena range with the same lock check and repeat scan.
                    do
                    {
                        playList[num + addIndex] = UnityEngine.Random.Range(randomArenaRangeLow, randomArenaRangeHigh + 1);
                    } while (IsLevelLocked(playList[num + addIndex]));
                    if (allowRepeatedLevels == false)
                    {
                        for (int i = rangeStart; i < num + addIndex; i++)
                        {
                            if (playList[num + addIndex] == playList[i])
                            {
                                i = rangeStart - 1;
                                do
                                {
                                    playList[num + addIndex] = UnityEngine.Random.Range(randomArenaRangeLow, randomArenaRangeHigh + 1);
                                } while (IsLevelLocked(playList[num + addIndex]));
                            }
                        }
                    }
                }
            }
            if (autoAddEnd)
            {
                // tempPlayList.Length + 1 + addIndex is the last index of the array sized above.
                playList[tempPlayList.Length + 1 + addIndex] = victoryScreenNumber; //The final one is the victory screen
            }
        }
        
        StartLoading();
        // The master sends the finished playlist and mode buffered, so clients joining later also
        // receive it through SyncPlayList.
        if (NetworkManager.instance != null && PhotonNetwork.isMasterClient)
        {
            photonView.RPC("SyncPlayList", PhotonTargets.OthersBuffered, playList, gameMode);
        }
    }

    /// <summary>
    /// Changes state only when levelCount is below playList.Length and the current scene is
    /// MenuWhitebox, in which case levelCount returns to 0.
    /// </summary>
    private void StartLoading() //Try to preserve this. It's a fail-safe in case a playlist would load us to the same scene we're on now.
    {
        if (levelCount == playList.Length) //If we've played all levels in the playList
        {

        }
        else if (levelCount <= playList.Length) //If we haven't reached the end of our playList,
        {
            if (Application.loadedLevelName == "MenuWhitebox") //If we're at the Main Menu, reset to the first scene in the playList
            {
                levelCount = 0;
            }
        }
    }

    /// <summary>
    /// Returns how many earlier slots a new random pick must differ from. Without
    /// limitRepeatedLevels it is int.MaxValue; otherwise it is the count of unlocked scenes in the
    /// range for the mode: KotH for 2, arena for 3, else the run range for
    /// MenuObjectSettings.difficulty. A range of 10 to 19 with two locked scenes gives 10 - 2 = 8.
    /// </summary>
    private int CalculateRepeatAllowance()
    {
        int rangeWidth = int.MaxValue;
        if (limitRepeatedLevels)
        {
            int tempRangeStart;
            int tempRangeHigh;
            switch (gameMode)
            {
                case 2:
                    tempRangeHigh = randomKothRangeHigh;
                    tempRangeStart = randomKothRangeLow;
                    break;
                case 3:
                    tempRangeHigh = randomArenaRangeHigh;
                    tempRangeStart = randomArenaRangeLow;
                    break;
                default:
                    switch (MenuObjectSettings.difficulty) //This one needs a switch because it has to work on any game mode
                    {
                        case LevelDifficulty.easy:
                            tempRangeHigh = randomRunEasyHigh;
                            tempRangeStart = randomRunEasyLow;
                            break;
                        case LevelDifficulty.medium:
                            tempRangeHigh = randomRunMediumHigh;
                            tempRangeStart = randomRunMediumLow;
                            break;
                        case LevelDifficulty.hard:
                            tempRangeHigh = randomRunHardHigh;
                            tempRangeStart = randomRunHardLow;
                            break;
                        default:
                            tempRangeHigh = randomRunHardHigh;
                            tempRangeStart = randomRunEasyLow;
                            break;
                    }
                    break;
            }
            rangeWidth = tempRangeHigh - tempRangeStart + 1;
            for (int i = tempRangeStart; i < tempRangeHigh + 1; i++)
            {
                if (IsLevelLocked(i))
                {
                    rangeWidth--;
                }
            }
        }
        return rangeWidth;
    }

    /// <summary>
    /// A scene counts as locked only offline, when lockedLevelsSpace is set and UnlockTracker.dlcs
    /// lacks the space adventure content; online every scene is open.
    /// </summary>
    private bool IsLevelLocked(int levelNum)
    {
        if (!NetworkManager.instance && lockedLevelsSpace != null && !UnlockTracker.dlcs.Contains(DownloadableContent.spaceAdventure))
        {
            for (int i = 0; i < lockedLevelsSpace.Length; i++)
            {
                if (lockedLevelsSpace[i] == levelNum)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void LoadNextLevel()
    {
    }

    /// <summary>
    /// Returns the next scene number and normally advances levelCount. Two finale cases return a
    /// random scene without advancing: an offline tie on the last level of a multi-player mode 1 to
    /// 3 game, and a CMaster finale where the gamepad owner's score equals everyone else's
    /// combined. Past the playlist end it returns the next scene in build order.
    /// </summary>
    public int GetNextLevel()
    {

        if (NetworkManager.instance)
        {
            // Online, this client first pushes the stats of its locally controlled players to the
            // others.
            SendStats(); //We're saving the stats of the players we control locally
        }
        int maxScore = 0;
        thereIsATie = false;

        for (int i = 0; i < 9; i++)
        {
            tiedPlayers[i] = false;
        }

        // The tie scan runs only while the final level is loaded, more than one player is spawned
        // and the mode is 1, 2 or 3.
        if (levelCount == lastLevel + scenesBeforeRun && levelCount > 1 && gameObject.GetComponent<PlayerSpawner>().PlayersNum() > 1 && gameMode > 0 && gameMode < 4) //Don't enable ties for a one-player game
        {
            // A new maximum clears earlier flags and the tie; an equal score flags a tie. Scores
            // 3, 5, 5 end with max 5 and tiedPlayers[1] and [2] true. Zero scores before the first
            // positive one set a tie that the positive score clears.
            for (int i = 0; i < 9; i++)
            {
                if (score[i] > maxScore)
                {
                    maxScore = score[i];
                    thereIsATie = false;
                    for (int j = 0; j < i; j++)
                    {
                        tiedPlayers[j] = false;
                    }
                    tiedPlayers[i] = true;
                }
                else if (score[i] == maxScore)
                {
                    thereIsATie = true;
                    tiedPlayers[i] = true;
                }
            }
            
        }

        // levelCount is left unchanged, so the next call runs this scan again on the updated
        // scores.
        if (thereIsATie && !NetworkManager.instance)
        {
            return (UnityEngine.Random.Range(randomArenaRangeLow, randomArenaRangeHigh + 1));
        }

        if(gameMode == 4 && levelCount == lastLevel + scenesBeforeRun && levelCount > 1) //Favouring the CMaster in the finale "boss battle"
        {
            int otherScores = 0;
            // No gamepad owner (-1) is treated as player 0.
            int currentGamepad = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
            for (int i = 0; i < 9; i++)
            {
                if(i != currentGamepad)
                {
                    otherScores += getScore(i);
                }
            }
            // Example: owner score 4 against others 1 and 3 gives a random run level in place of
            // the next playlist entry, again without advancing levelCount.
            if (otherScores == getScore(currentGamepad))
            {
                int tempRangeStart = randomRunEasyLow;
                int tempRangeHigh = randomRunHardHigh;
                switch (levelDifficulty)
                {
                    case LevelDifficulty.easy:
                        tempRangeHigh = randomRunEasyHigh;;
                        break;
                    case LevelDifficulty.medium:
                        tempRangeStart = randomRunMediumLow;
                        tempRangeHigh = randomRunMediumHigh;
                        break;
                    case LevelDifficulty.hard:
                        tempRangeStart = randomRunHardLow;
                        break;
                }
                return (UnityEngine.Random.Range(tempRangeStart, tempRangeHigh + 1)); //We also force a normal level where the CMaster can help us out
            }
        }

        // levelCount 0 becomes 1 and playList[0] is returned.
        if (levelCount < playList.Length) //If we are at a waypoint's load list and have not reached the last item on the list
        {
            levelCount++; //Increments level count and loads corresponding level.
            return playList[levelCount - 1];
        }
        else
        {
            // Past the playlist end, scenes follow build order and wrap to 0 after the last one.
            if (Application.loadedLevel + 1 > (Application.levelCount - 1))
            {
                return 0;
                /*If Level we are loading is too big, Load first game level*/
            }
            else
            {
                return Application.loadedLevel + 1;
            }
        }
    }

    /// <summary>
    /// Returns an index into colorSet. While Photon is connected both kinds read colorBuffer in
    /// step, so clients sharing a seed draw the same sequence. Offline, foreground colours are
    /// uniform, while background colours never repeat lastColor and favour indices 0 to 3 not
    /// chosen for more than five or six picks.
    /// </summary>
    private int randColor(bool isBack = false)
    {
        if (!isBack)
        {
            if (PhotonNetwork.connectedAndReady)
            {
                nextBuffer++;
                // The pre-incremented cursor wraps modulo 20.
                return colorBuffer[nextBuffer % colorBuffer.Length];
            }
            return UnityEngine.Random.Range(0, colorSet.Length);
        }
        else
        {
            if (PhotonNetwork.connectedAndReady)
            {
                nextBuffer++;
                int randomBuffer = colorBuffer[nextBuffer % colorBuffer.Length];
                if (randomBuffer == lastColor)
                {
                    // A background colour equal to the last one steps to the next index, wrapping
                    // modulo colorSet.Length.
                    randomBuffer = (randomBuffer + 1) % colorSet.Length;
                }
                lastColor = randomBuffer;
                return randomBuffer;
            }

            // Starting at lastColor forces at least one roll; with lastColor -1 the first roll is
            // always accepted.
            int randomInt = lastColor;
            while (randomInt == lastColor)
            {
                randomInt = UnityEngine.Random.Range(0, colorSet.Length);
            }
            // Any index unseen for more than five picks overrides the roll, the highest such index
            // winning; the next pass gives indices unseen for more than six picks the final say.
            for (int i = 0; i < 4; i++) //Higher chance of getting colours we haven't gotten in a while
            {
                if (aColorsLastTime[i] > 5)
                    randomInt = i;
            }
            for (int i = 0; i < 4; i++) //Extremely high chance of getting colours we basically haven't seen in a while
            {
                if (aColorsLastTime[i] > 6)
                    randomInt = i;
            }
            // Every other tracked index ages by one and the chosen one resets; counts {6, 2, 0, 7}
            // force index 3 and become {7, 3, 1, 0}.
            for (int i = 0; i < 4; i++)
            {
                if (i != randomInt)
                    aColorsLastTime[i] += 1;
            }
            aColorsLastTime[randomInt] = 0;

            lastColor = randomInt;

            return randomInt;
        }
    }

    /// <summary>
    /// Same rules and shared counters as the offline background branch of randColor, without the
    /// online buffer path.
    /// </summary>
    private int randBackColor()
    {
        int randomInt = lastColor;
        while (randomInt == lastColor)
        {
            randomInt = UnityEngine.Random.Range(0, colorSet.Length);
        }
        for (int i = 0; i < 4; i++) //Priority on high counts, but we basically repeat as much as we want
        {
            if (aColorsLastTime[i] > 5)
                randomInt = i;
        }
        for (int i = 0; i < 4; i++)
        {
            if (aColorsLastTime[i] > 6)
                randomInt = i;
        }
        for(int i = 0; i < 4; i++)
        {
            if(i != randomInt)
                aColorsLastTime[i] += 1;
        }
        aColorsLastTime[randomInt] = 0;

        lastColor = randomInt;

        return randomInt;
    }

    /// <summary>
    /// Fills colorBuffer with indices 0 to 3 from UnityEngine.Random, bumping a value equal to its
    /// predecessor by one modulo 4 so neighbours never match: 2, 2 becomes 2, 3 and 3, 3 becomes 3,
    /// 0. The result depends only on the current seed, which is how seeded clients get the same
    /// buffer.
    /// </summary>
    private void GenerateColorBuffer()
    {
        nextBuffer = 0;
        colorBuffer[0] = UnityEngine.Random.Range(0, 4);
        for (int i = 1; i < colorBuffer.Length; i++)
        {
            colorBuffer[i] = UnityEngine.Random.Range(0, 4);
            if (colorBuffer[i] == colorBuffer[i - 1])
            {
                colorBuffer[i] = (colorBuffer[i] + 1) % 4;
            }
        }
    }

    public void SetPalette(ColourPalette newPalette)
    {
        // With no palettes configured colorSet is left as it is; otherwise colours 0 to 3 of the
        // chosen palette are copied.
        if (colourPalettes.Length > 0)
        {
            for (int i = 0; i < 4; i++)
            {
                colorSet[i] = colourPalettes[(int)newPalette].colours[i];
            }
        }
    }

    /// <summary>
    /// Seeds UnityEngine.Random from Photon network time truncated to whole seconds, sends that
    /// seed to the other clients and rebuilds colorBuffer, so each client handling SyncRandomSeed
    /// ends with the same buffer.
    /// </summary>
    public void SetRandomSeed()
    {
        UnityEngine.Random.seed = (int)PhotonNetwork.time;
        photonView.RPC("SyncRandomSeed", PhotonTargets.Others, UnityEngine.Random.seed);
        GenerateColorBuffer();
    }

    [RPC]
    private void SyncRandomSeed(int newSeed)
    {
        UnityEngine.Random.seed = newSeed;
        GenerateColorBuffer();
    }

    /// <summary>
    /// Pushes this client's gameMode to the others, where SetGameMode also copies it into
    /// NetworkManager.myGameMode.
    /// </summary>
    [RPC]
    public void SendGameMode()
    {
        photonView.RPC("SetGameMode", PhotonTargets.Others, gameMode);
    }

    [RPC]
    private void SetGameMode(int newGameMode)
    {
        gameMode = newGameMode;
        if (NetworkManager.instance)
        {
            NetworkManager.instance.myGameMode = gameMode;
        }
    }

    /// <summary>
    /// Runs offline, on the master client, or when flagged remote; other online clients create
    /// nothing. The transition object spawns 200 units left of the origin and its LevelTransition
    /// receives every parameter, with -7, -1 and an empty forceLevel as defaults.
    /// </summary>
    [RPC]
    public void CreateTransition(int playerNumber = -7, int nextLevel = -1, string forceLevel = "", bool isRemote = false, double syncTime = 0)
    {
        if (NetworkManager.instance == null || PhotonNetwork.isMasterClient || isRemote)
        {
            GameObject levelTransitionGO = (GameObject)Instantiate(transition, Vector3.right * -200, Quaternion.identity);
            LevelTransition element = (LevelTransition)levelTransitionGO.GetComponentInChildren(typeof(LevelTransition));
            element.playerNumber = playerNumber;
            element.nextLevel = nextLevel;
            element.forceLevel = forceLevel;
            element.remoteCall = isRemote;
            element.syncTime = syncTime;
        }
    }

    /// <summary>
    /// Applies the master's playlist on other clients: playListLength becomes Length - 1 and
    /// levelCount 1, so the next GetNextLevel here returns playList[1].
    /// </summary>
    [RPC]
    private void SyncPlayList(int[] newPlayList, int newGameMode)
    {
        score = new int[9];
        playList = newPlayList;
        playListLength = playList.Length - 1;
        gameMode = newGameMode;
        levelCount = 1;
        startScene = Application.loadedLevel;
    }

    /// <summary>
    /// Forwards a powerup grant to the scene's PowerupsController with a zero float argument; does
    /// nothing when _LevelManager or its controller is absent.
    /// </summary>
    [RPC]
    public void GetAPowerup(int playerNum, int selectedPowerupNum, int randomNumber)
    {
        GameObject levelManager = GameObject.Find("_LevelManager");
        if (levelManager)
        {
            PowerupsController element = levelManager.GetComponent<PowerupsController>();
            if (element)
            {
                element.GetAPowerup(playerNum, (PowerupTypes)selectedPowerupNum, 0f, false, randomNumber);
            }
        }
    }

    /// <summary>
    /// The master rebroadcasts the hill state to the others, buffered, without applying it locally;
    /// other clients hand it to the scene's KingOfTheHill if one exists.
    /// </summary>
    [RPC]
    public void SyncKotH(string timeText, int playerOnHill, float playerOnHillTimer)
    {
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("SyncKotH", PhotonTargets.OthersBuffered, timeText, playerOnHill, playerOnHillTimer);
        }
        else
        {
            KingOfTheHill element = FindObjectOfType<KingOfTheHill>();
            if (element != null)
            {
                element.UpdateHill(timeText, playerOnHill, playerOnHillTimer);
            }
        }
    }

    /// <summary>
    /// Packs each player's 15 counters in PlayerStats field order and sends only players this
    /// client controls; GetStats unpacks in the same order.
    /// </summary>
    public void SendStats()
    {
        for (int i = 0; i < 9; i++)
        {
            int[] temp = new int[] { playerStats[i].numJump, playerStats[i].numPunch, playerStats[i].numPunchLanded, playerStats[i].numPunchLandedTaunt, playerStats[i].numStunned, playerStats[i].numStunnedTaunt, playerStats[i].numTaunt,
                                   playerStats[i].numTauntPlatform, playerStats[i].numDeath, playerStats[i].numDeathLava, playerStats[i].numPowerup, playerStats[i].numSuperPunch, playerStats[i].numSuperPunchHit,
                                   playerStats[i].runDist, playerStats[i].timeAlive};
            if (NetworkManager.playersIControl[i])
            {
                photonView.RPC("GetStats", PhotonTargets.Others, i, temp);
            }
        }
    }

    [RPC]
    public void GetStats(int number, int[] newStats)
    {
        // Rejects out-of-range player numbers and arrays shorter than 15 before any indexing.
        if (playerStats == null || number < 0 || number >= playerStats.Length || newStats == null || newStats.Length < 15)
        {
            return;
        }
        playerStats[number].numJump = newStats[0];
        playerStats[number].numPunch = newStats[1];
        playerStats[number].numPunchLanded = newStats[2];
        playerStats[number].numPunchLandedTaunt = newStats[3];
        playerStats[number].numStunned = newStats[4];
        playerStats[number].numStunnedTaunt = newStats[5];
        playerStats[number].numTaunt = newStats[6];
        playerStats[number].numTauntPlatform = newStats[7];
        playerStats[number].numDeath = newStats[8];
        playerStats[number].numDeathLava = newStats[9];
        playerStats[number].numPowerup = newStats[10];
        playerStats[number].numSuperPunch = newStats[11];
        playerStats[number].numSuperPunchHit = newStats[12];
        playerStats[number].runDist = newStats[13];
        playerStats[number].timeAlive = newStats[14];
    }

    public int getCurrColor()
    {
        return 0;
    }

    public int getNextColor()
    {
        return 0;
    }

    public float getBackPos()
    {
        return 0;
    }

    public int getRandColor()
    {
        return randColor();
    }

    public int getRandBackColor()
    {
        // Background pick, so it never repeats the previous background colour.
        return randColor(true);
    }

    /// <summary>
    /// ColourPalette.shuffle, the default, reads the active colorSet; any other value reads that
    /// palette directly, whatever palette is active.
    /// </summary>
    public Color getColor(int colorCode, ColourPalette specificPalette = ColourPalette.shuffle)
    {
        if (specificPalette == ColourPalette.shuffle)
        {
            return colorSet[colorCode];
        }
        return colourPalettes[(int)specificPalette].colours[colorCode];
    }

    public bool IsPaletteReady()
    {
        return paletteReady;
    }

    public void removeOldBack()
    {

    }

    /// <summary>
    /// Only the master client, or a call flagged remote, changes scores, and player -1 is counted
    /// as player 0. In a room the master then forwards the same change with remote true so the
    /// others add it as well.
    /// </summary>
    [RPC]
    public void updateScore(int playerNum, int points = 1, bool remote = false)
    {
        if (PhotonNetwork.isMasterClient || remote)
        {
            if(playerNum == -1)
            {
                playerNum = 0;
            }
            if (score == null || playerNum < 0 || playerNum >= score.Length)
            {
                return;
            }
            score[playerNum] += points;
            if(NetworkManager.instance && PhotonNetwork.isMasterClient)
            {
                photonView.RPC("updateScore", PhotonTargets.Others, playerNum, points, true);
            }
        }
    }

    public void checkRemainingPlayers()
    {
    }

    /// <summary>
    /// Returns -1 before Start allocates score and for player numbers of 9 or more.
    /// </summary>
    public int getScore(int playerNum)
    {
        if (score == null)
        {
            return -1;
        }
        if (score.Length <= playerNum)
        {
            return -1;
        }
        return score[playerNum];
    }

    public void setMinPlayers(int num)
    {
        minPlayers = num;
    }

    public void setMaxPlayers(int num)
    {
        maxPlayers = num;
    }

    public int getMinPlayers()
    {
        return minPlayers;
    }

    public int getMaxPlayers()
    {
        return maxPlayers;
    }

    public bool isItTie()
    {
        return thereIsATie;
    }

    /// <summary>
    /// Valid for players 0 to 8; reflects the last tie scan in GetNextLevel.
    /// </summary>
    public bool getTiedPlayer(int playerNum)
    {
        return tiedPlayers[playerNum];
    }

    public int getStartScene()
    {
        return startScene;
    }

    public bool IsItRun()
    {
        return gameMode == 1;
    }
    public bool IsItKoth()
    {
        return gameMode == 2;
    }
    public bool IsItArena()
    {
        return gameMode == 3;
    }
    public bool IsItCMaster()
    {
        return gameMode == 4;
    }
    /// <summary>
    /// With the MenuPlayerRecord slot and three levels, this is true at levelCount 4, while the
    /// third level is loaded.
    /// </summary>
    public bool IsItTheLastLevel()
    {
        return ((levelCount - 1) == lastLevel) && levelCount > 2;
    }

    public bool IsAGameRunning()
    {
        // Any scene whose name contains Menu, Anim or Loading is treated as outside gameplay.
        return !Application.loadedLevelName.Contains("Menu") && !Application.loadedLevelName.Contains("Anim") && !Application.loadedLevelName.Contains("Loading");
    }

    public bool AreYouReady()
    {
        // True only on the object that won the singleton check in Awake.
        return instance == this;
    }

    public void PrintStats()
    {

    }

    public static bool GetPadCam()
    {
        return padCamEnabled;
    }

    /// <summary>
    /// Sets the platform gamepad display source to 1 when enabled and 0 otherwise, then records the
    /// flag for GetPadCam.
    /// </summary>
    public static void SetPadCam(bool enabled)
    {
        if (enabled)
        {
            UnityEngine.WiiUCore.gamePadSource = 1;
        }
        else
        {
            UnityEngine.WiiUCore.gamePadSource = 0;
        }
        padCamEnabled = enabled;
    }
}
