/*
 * Runs the pre-start countdown for a level. Start caches the managers, locks the level camera
 * while a countdown is due and can stop the music. Update first finds the "Player"-tagged objects
 * and disables their input. It then either lays out one scorecard per player on a scoreboard or,
 * when a ChallengeManager exists, shows an adventure card. After that it counts startingTimer
 * down, swapping the on-screen number each time the rounded-up value changes. At zero it shows a
 * go object, re-enables input, restores the camera lock, starts the music and puts the challenge
 * manager into state 2; at -1 it removes the boards and stops updating. Players can be reordered
 * by score, both in the list that feeds the scorecards and by swapping their spawn positions.
 */
using UnityEngine;

using System.Xml.Serialization;


public class StartingGrid : MonoBehaviour
{
    /// <summary>
    /// Seconds before go. At 0 or less, player input is never disabled and the go step in Update
    /// never fires, so Start is then the only place that sets the challenge state.
    /// </summary>
    public float startingTimer = 4.0f;
    /// <summary>
    /// Scales Time.deltaTime during the countdown; a value of 2 halves the wait.
    /// </summary>
    public float startingTimerMultiplier = 1.0f;
    /// <summary>
    /// One-shot flag: SortPlayerStart runs on the first frame after players are found, offline
    /// only, and the flag is then cleared.
    /// </summary>
    public bool sortPlayersByScore = true;

    public Font timerFont;

    public bool displayScore = true;
    public GameObject scoreBoard;

    public TextMesh progressText;
    public TextMesh progressTotalText;
    public TextMesh usuallyHiddenText;
    public TextMesh levelNameFirstText;
    public TextMesh levelNameSecondText;
    public TextMesh levelNameOnlyText;

    public TextMesh runTeamScore;
    public TextMesh colourMasterScore;

    public SpriteRenderer adventureScorecard;
    public LocalizedText adventureName;

    public GameObject scorecardPrefab;
    public GameObject countdownPrefab;
    public GameObject goPrefab;

    /// <summary>
    /// When false, SortPlayerList is skipped and slots follow the find order, although InitScore
    /// still orders its own copy by score.
    /// </summary>
    public bool sortScores = true;

    public string[] modeSprites;

    GameManager gameManager;
    CostumesManager costumesManager;

    LevelManager levelManager;
    /// <summary>
    /// Keeps the level manager's own lockCamera value from before the countdown so it can be
    /// restored at go.
    /// </summary>
    bool lockCamera = false;

    GameObject[] playerList;
    int numberOfPlayers;
    /// <summary>
    /// Last whole second shown. It is seeded with ceil(startingTimer), so with 4.0 the digit 4 is
    /// never drawn and 3 is the first number to appear.
    /// </summary>
    int prevNumber = 0;
    GUIStyle guiStyle;
    /// <summary>
    /// Starts at -1, so any score of 0 or more beats it in SortPlayerStart.
    /// </summary>
    int bestScore = -1;
    GameObject countdownObject;

    SpriteRenderer[] scoreBox;
    TextMesh[] scoreText;
    /// <summary>
    /// These three arrays are indexed by scorecard slot, not by player number.
    /// </summary>
    GameObject[] scoreSkeleton;
    /// <summary>
    /// Anchor for the scorecards and for the countdown and go objects.
    /// </summary>
    Vector3 scoreBoardPos;

    bool soundPlayed = false;
    /// <summary>
    /// Guards Update until Start has cached the managers and scoreboard position.
    /// </summary>
    bool initialized = false;

    GameObject explanation;

    void Start()
    {
        gameManager = GameManager.instance;
        costumesManager = gameManager.gameObject.GetComponent<CostumesManager>();

        // Found by object name, so the scene must contain "_LevelManager" with a LevelManager
        // component.
        levelManager = GameObject.Find("_LevelManager").GetComponent<LevelManager>();

        prevNumber = Mathf.CeilToInt(this.startingTimer);
        if (this.startingTimer <= 0)
        {
            GameObject challengeMangerObject = GameObject.Find("_ChallengeManager(Clone)");
            if (challengeMangerObject != null)
            {
                ChallengeManager challengeManager = challengeMangerObject.GetComponent<ChallengeManager>();
                if (challengeManager != null)
                {
                    challengeManager.SetState(2);
                }
            }
        }
        else
        {
            lockCamera = levelManager.lockCamera;
            levelManager.lockCamera = true;
        }

        // Stops the music unless the current track is already playing; the go step starts it again
        // if needed.
        if (!MusicManager.GetIsPlaying(gameManager.currentMusic))
        {
            MusicManager.Stop();
        }

        // Online, the expected player count comes from NetworkManager. Offline, numberOfPlayers
        // stays 0, so the respawn check below never triggers.
        if (NetworkManager.instance)
        {
            numberOfPlayers = NetworkManager.numberOfPlayers;
        }

        // GUI Clock
        guiStyle = new GUIStyle();
        guiStyle.font = timerFont;
        guiStyle.fontSize = 150;
        guiStyle.alignment = TextAnchor.MiddleCenter;
        guiStyle.normal.textColor = Color.white;

        // Falls back to the adventure card's position when no scoreboard is assigned, so at least
        // one of the two must be set.
        scoreBoardPos = !scoreBoard ? adventureScorecard.transform.position : scoreBoard.transform.position;

        initialized = true;
    }

    /// <summary>
    /// startingGridDone ends all Update work; onlineControlCalled makes sure OnlineControl is
    /// called only once.
    /// </summary>
    bool startingGridDone = false;
    bool onlineControlCalled = false;

    void Update()
    {
        if (initialized && !startingGridDone)
        {
            // The player search repeats on every frame while the list is empty.
            if (playerList == null || playerList.Length == 0)
            {
                playerList = GameObject.FindGameObjectsWithTag("Player");
                foreach (GameObject playerObject in playerList)
                {
                    PlayerInput playerInput = playerObject.GetComponent<PlayerInput>();
                    // Input is locked only when there is a countdown to wait through; the go step
                    // unlocks it.
                    if (playerInput != null && (startingTimer > 0.0f))
                    {
                        playerInput.disableControl = true;
                    }
                }
                //Initialize the score array
                if (NetworkManager.instance && playerList.Length < numberOfPlayers)
                {
                    playerList = new GameObject[0];
                    numberOfPlayers = NetworkManager.numberOfPlayers;
                }
                if (!GameObject.FindObjectOfType<ChallengeManager>())
                {
                    if (displayScore)
                    {
                        if (scoreBoard == null)
                        {
                            displayScore = false;
                        }
                        else
                        {
                            scoreBox = new SpriteRenderer[playerList.Length];
                            scoreText = new TextMesh[playerList.Length];
                            scoreSkeleton = new GameObject[playerList.Length];
                            for (int playerBox = 0; playerBox < playerList.Length; ++playerBox)
                            {
                                // Integer division places slot 0 rightmost, with slots 4 units
                                // apart on two alternating rows. Example with 4 players: slot 0
                                // gets x 6.2 and y -7.25, slot 1 gets 2.4 and -8, slot 2 gets -1.8
                                // and -7.25, slot 3 gets -5.6 and -8.
                                float x = (((playerList.Length - 1) / 2 - playerBox) * 4);
                                if (playerBox % 2 == 0) { x -= 0.2f; }
                                float y = playerBox % 2 == 0 ? -7.25f : -8f;
                                x += 0.4f;
                                if (playerList.Length % 2 == 0) { x += 2; }
                                GameObject scorecard = (GameObject)Instantiate(scorecardPrefab, scoreBoardPos + new Vector3(x, y, -2.1f), transform.rotation);
                                scorecard.transform.parent = scoreBoard.transform;
                                scoreText[playerBox] = scorecard.GetComponent<TextMesh>();
                                scoreBox[playerBox] = scorecard.transform.FindChild("Scorebox").GetComponent<SpriteRenderer>();
                                foreach (MeshRenderer renderer in scorecard.GetComponentsInChildren<MeshRenderer>())
                                {
                                    // Here the costume is looked up by slot index. InitScore
                                    // repeats the choice by real player number once the slot order
                                    // is known.
                                    if (renderer.gameObject.name == "GhostVal" && costumesManager.GetCostume(playerBox).femaleSkeleton
                                        || renderer.gameObject.name == "GhostHue" && !costumesManager.GetCostume(playerBox).femaleSkeleton)
                                    {
                                        scoreSkeleton[playerBox] = renderer.gameObject;
                                        renderer.enabled = true;
                                    }
                                    else if (renderer.gameObject.name == "GhostVal" || renderer.gameObject.name == "GhostHue")
                                    {
                                        renderer.enabled = false;
                                    }
                                }
                                if ((playerBox % 2 != 0))
                                {
                                    // Subtracting twice the scale negates x and y, so (1,1,1)
                                    // becomes (-1,-1,1) and the box is turned over for the lower
                                    // row.
                                    scoreBox[playerBox].transform.localScale -= new Vector3(scoreBox[playerBox].transform.localScale.x * 2, scoreBox[playerBox].transform.localScale.y * 2, 0);
                                }
                            }
                        }
                    }
                    else if (scoreBoard != null)
                    {
                        GameObject.Destroy(scoreBoard);
                    }
                }
                else
                {
                    if (scoreBoard != null)
                    {
                        GameObject.Destroy(scoreBoard);
                    }
                    adventureScorecard.enabled = true;
                    adventureName.Write(levelManager.levelName, false);
                    adventureName.renderer.enabled = true;
                }
            }
            else if (sortPlayersByScore && NetworkManager.instance == null)
            {
                SortPlayerStart();
                sortPlayersByScore = false;
            }

            // Fills the cards once: either there are scorecards or challenge mode is on. Clearing
            // displayScore stops it from running again.
            if (playerList.Length > 0 && displayScore && (scoreBox != null && scoreBox.Length > 0 || GameObject.FindObjectOfType<ChallengeManager>()))
            {
                if ((playerList.Length > 1) && (sortScores))
                {
                    SortPlayerList();
                }
                InitScore();
                displayScore = false;
            }
            // The countdown is paused while a LevelTransition instance exists.
            if (LevelTransition.instance == null)
            {
                if (NetworkManager.instance && !onlineControlCalled)
                {
                    onlineControlCalled = true;
                    GameManager.instance.OnlineControl();
                }

                startingTimer -= (Time.deltaTime * startingTimerMultiplier);
                // Go appears at 0, so the go object stays on screen for about one more second
                // before the boards are removed.
                if (startingTimer <= -1)
                {
                    if (scoreBoard != null)
                    {
                        GameObject.Destroy(scoreBoard);
                    }
                    if (adventureScorecard.enabled)
                    {
                        adventureScorecard.enabled = false;
                        adventureName.renderer.enabled = false;
                    }
                    startingGridDone = true;
                }
                else
                {
                    // A new object is created only when the rounded-up second changes, not on
                    // every frame.
                    if (Mathf.CeilToInt(startingTimer) != prevNumber)
                    {
                        prevNumber = Mathf.CeilToInt(startingTimer);
                        if (countdownObject != null)
                        {
                            GameObject.Destroy(countdownObject);
                        }
                        if (startingTimer > 0)
                        {
                            // Snaps the timer back to the whole number so the frame's overshoot is
                            // dropped. Example: 3.02 minus 0.03 gives 2.99, its ceiling 3 differs
                            // from 4, and the timer is reset to 3.0, so "3" shows for a full
                            // second.
                            startingTimer = prevNumber;
                            countdownObject = (GameObject)Instantiate(countdownPrefab, scoreBoardPos + new Vector3(0f, -10.936f, -3f), transform.rotation);
                            countdownObject.GetComponent<TextMesh>().text = Mathf.Ceil(startingTimer).ToString();
                            // The countdown sound plays once, on the frame the digit 3 appears.
                            if (Mathf.Ceil(startingTimer) == 3 && !soundPlayed)
                            {
                                SoundManager.Play("GUI/Countdown");
                                soundPlayed = true;
                            }
                        }
                        else
                        {
                            countdownObject = (GameObject)Instantiate(goPrefab, scoreBoardPos + new Vector3(0f, -10.936f, -3f), transform.rotation);
                            LocalizedText ltext = countdownObject.GetComponent<LocalizedText>();
                            TextMesh normalText = countdownObject.GetComponent<TextMesh>();

                            if (ltext)
                            {
                                ltext.Write(levelManager.startingComment, false, Language.none);
                            }
                            if (normalText)
                            {
                                // The font shrinks by 6 for each character of the starting
                                // comment: 10 characters give a size of 75.
                                normalText.fontSize = 135 - normalText.text.Length * 6;
                            }

                            foreach (GameObject playerObject in playerList)
                            {
                                if (playerObject != null)
                                {
                                    PlayerInput playerInput = playerObject.GetComponent<PlayerInput>();
                                    if (playerInput != null)
                                    {
                                        playerInput.disableControl = false;
                                    }
                                }
                            }
                            levelManager.lockCamera = lockCamera;
                            if (!MusicManager.GetIsPlaying(gameManager.currentMusic))
                            {
                                MusicManager.Play(gameManager.currentMusic, true, 0.0f);
                            }
                            GameObject challengeMangerObject = GameObject.Find("_ChallengeManager(Clone)");
                            if (challengeMangerObject != null)
                            {
                                ChallengeManager challengeManager = challengeMangerObject.GetComponent<ChallengeManager>();
                                if (challengeManager != null)
                                {
                                    challengeManager.SetState(2);
                                }
                            }
                            // From this frame on, CountdownOver returns true.
                            iAmDone = true;
                        }
                    }
                }
            }
        }
    }

    //Sort the players by score
    void SortPlayerList()
    {
        GameManager GM = GameManager.instance;
        MovementController playMove;
        int[] scores = new int[playerList.Length];

        for (int i = 0; i < playerList.Length; ++i)
        {
            playMove = playerList[i].GetComponent<MovementController>();
            scores[i] = GM.getScore(playMove.playerNum);
        }

        //Bubble sort
        for (int sortOut = 1; sortOut < playerList.Length; ++sortOut)
        {
            for (int sortIn = 0; sortIn < sortOut; ++sortIn)
            {
                if (scores[sortOut] > scores[sortIn])
                {
                    int score = scores[sortOut];
                    scores[sortOut] = scores[sortIn];
                    scores[sortIn] = score;

                    GameObject player = playerList[sortOut];
                    playerList[sortOut] = playerList[sortIn];
                    playerList[sortIn] = player;
                }
            }
        }
    }

    //Sort the position of the starting positions
    void SortPlayerStart()
    {
        GameManager GM = GameManager.instance;
        int myPlayerNum, otherPlayerNum, myScore;

        foreach (GameObject playerObject in playerList)
        {
            if (playerObject && playerObject.GetComponent<MovementController>())
            {
                myPlayerNum = playerObject.GetComponent<MovementController>().playerNum;
                myScore = GM.getScore(myPlayerNum);

                if (myScore > bestScore)
                {
                    bestScore = myScore;
                }

                foreach (GameObject otherPlayerObject in playerList)
                {
                    if (playerObject && otherPlayerObject && playerObject != otherPlayerObject)
                    {
                        if (playerObject.transform.position.y > otherPlayerObject.transform.position.y)
                        {
                            otherPlayerNum = otherPlayerObject.GetComponent<MovementController>().playerNum;
                            if (myScore > GM.getScore(otherPlayerNum))
                            {
                                Vector3 tempPos = playerObject.transform.position;
                                playerObject.transform.position = otherPlayerObject.transform.position;
                                otherPlayerObject.transform.position = tempPos;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sorts a local copy of the player list by score, lowest first, so the field's order is left
    /// alone. Example: scores [3,1,2] become [1,3,2] and then [1,2,3]. Slot 0, the rightmost card,
    /// therefore gets the lowest score.
    /// </summary>
    void InitScore()
    {
        GameManager GM = GameManager.instance;

        MovementController playMove;
        GameObject[] playerList = new GameObject[this.playerList.Length];

        for (int i = 0; i < this.playerList.Length; ++i)
        {
            playerList[i] = this.playerList[i];
            for (int j = 0; j < i; ++j)
            {
                if (GM.getScore(playerList[j].GetComponent<MovementController>().playerNum) > GM.getScore(playerList[i].GetComponent<MovementController>().playerNum))
                {
                    GameObject player = playerList[i];
                    playerList[i] = playerList[j];
                    playerList[j] = player;
                }
            }
        }

        if (!GameObject.FindObjectOfType<ChallengeManager>())
        {
            for (int i = 0; i < playerList.Length; ++i)
            {
                // The scoreboard sprite is chosen by the gameMode index, so modeSprites needs an
                // entry for every mode used.
                scoreBoard.GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load(LocalizedImage.GetImagePath(this.modeSprites[GM.gameMode]), typeof(Sprite));
                playMove = playerList[i].GetComponent<MovementController>();
                scoreBox[i].color = costumesManager.GetColor(playMove.playerNum);
                scoreText[i].text = GM.getScore(playMove.playerNum).ToString();
                // Only slots that received a ghost in Update redo the Val/Hue choice by real
                // player number and start its animation.
                if (scoreSkeleton[i] != null)
                {
                    foreach (MeshRenderer renderer in scoreText[i].gameObject.GetComponentsInChildren<MeshRenderer>())
                    {
                        if (renderer.gameObject.name == "GhostVal" && costumesManager.GetCostume(playMove.playerNum).femaleSkeleton)
                        {
                            scoreSkeleton[i] = renderer.gameObject;
                            renderer.enabled = true;
                        }
                        else if (renderer.gameObject.name == "GhostHue" && !costumesManager.GetCostume(playMove.playerNum).femaleSkeleton)
                        {
                            scoreSkeleton[i] = renderer.gameObject;
                            renderer.enabled = true;
                        }
                        else if (renderer.gameObject.name == "GhostVal" || renderer.gameObject.name == "GhostHue")
                        {
                            renderer.enabled = false;
                        }
                    }
                    scoreSkeleton[i].GetComponent<AnimationSetter>().InitializeFromOutside(playMove.playerNum, scoreSkeleton[i].GetComponent<SkeletonAnimation>());
                }
                if (!levelNameOnlyText.GetComponent<LocalizedText>())
                {
                    levelNameOnlyText.gameObject.AddComponent<LocalizedText>();
                }
                levelNameOnlyText.GetComponent<LocalizedText>().Write(levelManager.levelName, false);

                // On a tie, the progress and level name texts are hidden and usuallyHiddenText is
                // shown instead.
                if (GameManager.instance.isItTie())
                {
                    progressText.renderer.enabled = false;
                    progressTotalText.renderer.enabled = false;
                    levelNameOnlyText.renderer.enabled = false;
                    usuallyHiddenText.renderer.enabled = true;
                }
                else
                {
                    // Example: levelCount 5 and scenesBeforeRun 2 show "3", followed by "/" and
                    // the playlist length.
                    progressText.text = "" + (GM.levelCount - GM.scenesBeforeRun);
                    progressTotalText.text = "/" + GM.playListLength;
                }
            }
        }
        // Mode 4 splits the scores between a team total and one separate player. That player is
        // the gamepad index, or 0 when GetGamePad returns -1. The team total sums slots 0 to 8
        // except that index: with index 2 it adds players 0, 1 and 3 to 8.
        if (GM.gameMode == 4)
        {
            runTeamScore.renderer.enabled = true;

            int score = 0;
            int gpi = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
            for (int i = 0; i < 9; ++i)
            {
                if (i != gpi)
                {
                    score += GM.getScore(i);
                }
            }

            runTeamScore.renderer.enabled = true;
            runTeamScore.text = score.ToString();

            colourMasterScore.renderer.enabled = true;
            colourMasterScore.text = GM.getScore(gpi).ToString();
        }
    }

    bool iAmDone = false;
    /// <summary>
    /// Stays false until the go step in Update has run.
    /// </summary>
    public bool CountdownOver()
    {
        return iAmDone;
    }
}
