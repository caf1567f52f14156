/*
 * Runs the online session for up to nine shared player slots over Photon, moving between offline
 * mode and a live connection. Connect starts a chain that Photon callbacks continue:
 * OnConnectedToMaster joins the lobby, the first room list leads to CreateRoom or SearchRoom, and
 * OnJoinedRoom sets the static instance, after which the master client assigns slots through RPCs.
 * The static slot tables are shared by every client and kept in step by AddPlayerToLists and
 * RemovePlayerFromLists. Update polls each frame for connection timeouts, the disconnect prompt,
 * host changes and departed players, while Disconnect and the failure callbacks send the menus
 * back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Set only when a room is joined or created online, and cleared by ChangeRoom and
    /// OnDisconnectedFromPhoton; most checks in this class treat a non-null value as "connected and
    /// in a room".
    /// </summary>
    public static NetworkManager instance = null;

    public string myName = string.Empty;
    /// <summary>
    /// True from Connect or ChangeRoom until a room is joined or created, or until a scene other
    /// than MenuPlayerRecord or "Loading" loads. While true it keeps the home menu off and counts
    /// toward the 11-second timeout in Update.
    /// </summary>
    public static bool tryingToConnect = false;
    public static bool disconnecting = false;
    /// <summary>
    /// Every assignment shown here sets it false; when true, Update clears it once instance exists,
    /// or after 11 seconds without one reports a failed connection.
    /// </summary>
    public static bool waiting = false;
    public float waitTimerSeconds = 0f;
    public float waitTimerExtraSeconds = 0f;
    /// <summary>
    /// How long B must be held on the MenuPlayerRecord scene before the disconnect prompt opens.
    /// </summary>
    public float pressBackToDisconnectSeconds = 0f;
    public float errorMessageSeconds = 0f;
    public int passwordLength = 0; // how long are the passwords that we use for private rooms?
    public int runLevels = 0; // how many levels long is the run mode?
    public int kingLevels = 0; // how many levels long is the king mode (best of 5)?
    public int arenaLevels = 0; // how many levels long is the arena mode?
    /// <summary>
    /// Per-slot tables indexed 0 to 8. They start as all true so that offline play owns every slot;
    /// OnConnectedToMaster clears them and OnDisconnectedFromPhoton sets them all back to true.
    /// </summary>
    public static bool[] playersIControl = new bool[] { true, true, true, true, true, true, true, true, true };
    public static bool[] slotsIControl = new bool[] { true, true, true, true, true, true, true, true, true };
    /// <summary>
    /// Photon player ID that owns each slot, or -1 for a free slot; the master compares these IDs
    /// against PhotonNetwork.playerList to find players who have left.
    /// </summary>
    public static int[] playersControl = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1 };
    public static bool[] playersInGame = new bool[9];
    public static string[] playerNames = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    /// <summary>
    /// Count of true entries in playersInGame, recomputed by the master client and pushed to others
    /// with the buffered SyncPlayerCount RPC.
    /// </summary>
    public static int numberOfPlayers = 9;
    public int myLobbyType = 0; // private = 0, run = 1, king = 2, arena = 3
    public int myGameMode = 0; // run = 1, king = 2, arena = 3
    /// <summary>
    /// Number of players on this console; added to and subtracted from the room's "players"
    /// property and used to size slot requests.
    /// </summary>
    public int localPlayersNum = 0;
    public bool publicGame = false;
    public static string clientId = "YOUR_CLIENT_ID";
    /// <summary>
    /// Passed to AcquireIndependentServerToken; 86400 seconds is 24 hours.
    /// </summary>
    public static int tokenReusableRangeInSeconds = 86400;
    /// <summary>
    /// Mirrors PhotonNetwork.isMasterClient through Update; in a private game it also decides
    /// whether OnReceivedRoomListUpdate creates a room or searches for one.
    /// </summary>
    public bool host = false;

    /// <summary>
    /// The disconnect prompt; Update shows it, while DontDisconnect and every level load hide it.
    /// </summary>
    public Renderer[] disconnectRenderers;
    public LocalizedText errorMessageText;
    public SpriteRenderer errorMessageSprite, errorMessageBackground;
    public MeshRenderer passwordText;
    public SpriteRenderer passwordSprite, passwordBackground;
    public MenuObjectRunbow goBackToMainMenu;
    public MenuObjectRunbow goBackToOnlineMenu;
    public MenuObjectRunbow goBackToCharacterSelect;
    public MenuObjectNetwork goToANewRoom;
    public PhotonView photonView;

    /// <summary>
    /// Doubles as the room name: CreateRoom creates a room under it and SearchRoom joins the listed
    /// room whose name matches it exactly.
    /// </summary>
    string myPassword = null;
    public string log;
    private int ping;
    /// <summary>
    /// Non-null only while password entry is open; Update polls it every frame until it is finished
    /// or canceled.
    /// </summary>
    private TouchScreenKeyboard touchKeyboard;
    private string keyboardText;
    GUIStyle logGuiStyle = new GUIStyle();
    float pressingBackTime = 0f;
    bool askingWhetherToDisconnect = false;
    /// <summary>
    /// Index of the player who opened the disconnect prompt, or -1 when nobody has. While it holds
    /// a player index, only that player's pause reopens the prompt.
    /// </summary>
    int whoPaused = -1;
    /// <summary>
    /// Zero means no message is on screen. DisplayError starts it at one frame's deltaTime so it is
    /// non-zero, and Update advances it until errorMessageSeconds.
    /// </summary>
    float errorMessageTime = 0f;
    Animator holdB = null;
    float waitingTime = 0f;
    /// <summary>
    /// Set whenever the client is leaving the network. The Photon callbacks ignore late events
    /// while it is true, and Update keeps sending the menus back until the online menu or
    /// MenuPrimary has loaded.
    /// </summary>
    bool getOut = false;
    bool failedToConnect = false;
    TypedLobby myLobby;
    /// <summary>
    /// Makes sure that only the first room list received after joining the lobby starts a search or
    /// a room creation.
    /// </summary>
    bool justJoinedALobby = false;
    /// <summary>
    /// The "maxp" value the next JoinRandomRoom call filters on; it counts up by one after each
    /// failed attempt.
    /// </summary>
    int randomJoinNum = 0;
    /// <summary>
    /// Set by ChangeRoom; while true, host tracking and the removal of departed players are
    /// skipped.
    /// </summary>
    bool changingRoom = false;
    /// <summary>
    /// Accumulates frame time so that the master checks for departed players about every 2 seconds
    /// rather than every frame.
    /// </summary>
    float checkPlayersCounter = 0f;
    float checkPingCounter = 0f;
    int myID;
    /// <summary>
    /// Updated in OnJoinedRoom and OnMasterClientSwitched; OnLevelWasLoaded compares it with myID
    /// to decide whether this client is the master.
    /// </summary>
    int masterID;
    /// <summary>
    /// The menu object that requested the connection or the keyboard; it gets ConnectSucceeded once
    /// a password of valid length has been entered.
    /// </summary>
    MenuObjectNetwork mySummoner;
    public static string serverToken;
    private string[] tokenKeys;
    /// <summary>
    /// Set after the first successful token request, so later calls to Connect reuse serverToken
    /// instead of asking for a new one.
    /// </summary>
    private bool noMoreTokens;

    // Use this for initialization
    void Start()
    {
        // The connection and its Photon callbacks must survive scene changes, so this object is
        // kept across loads.
        DontDestroyOnLoad(gameObject);
        photonView = PhotonView.Get(this);
        // Offline mode lets PhotonNetwork calls work locally before any connection; in this mode
        // OnConnectedToMaster creates an unnamed local room.
        PhotonNetwork.offlineMode = true;
        WiiUAccountSystemPlugin.GetMiiName(ref myName, 254);
        // Characters the localization can't draw are stripped from the account name, using the
        // Japanese character set when the name is detected as Japanese.
        bool japanese = LocalizationDictionary.IsJapanese(myName);
        LocalizationDictionary.RemoveUnknownCharacters(ref myName, japanese);
    }

    // Update is called once per frame
    void Update()
    {
        if (instance && GameManager.instance.gameMode == 5)
        {
            Time.timeScale = 0.01f;

            for (int i = 0; i < 4; i++)
            {
                GameManager.instance.colorSet[i] = Color.red;
            }
            foreach (ColourSet c in GameManager.instance.colourPalettes)
            {
                for (int i = 0; i < 4; i++)
                {
                    c.colours[i] = Color.red;
                }
            }
        }

        // Keeps this object 10 units in front of the main camera so that the prompt, error and
        // password renderers stay in view.
        if (Camera.main)
            transform.position = Camera.main.transform.position + Vector3.forward * 10;
        // The system home menu stays disabled while connected or connecting, and is turned back on
        // only when neither is true.
        if (instance || tryingToConnect)
        {
            if (WiiUCore.homeMenuEnabled == true)
                WiiUCore.homeMenuEnabled = false;
        }
        else if (!instance && !tryingToConnect && WiiUCore.homeMenuEnabled == false)
            WiiUCore.homeMenuEnabled = true;

        if (touchKeyboard != null)
        {
            passwordText.enabled = true;
            passwordSprite.enabled = true;
            passwordBackground.enabled = true;
            // A submitted text whose length differs from passwordLength, or a canceled keyboard,
            // returns to the online menu. For example, with passwordLength 4, submitting "123"
            // shows "no game found", while a cancel returns without any message.
            if ((touchKeyboard.done && touchKeyboard.text.Length != passwordLength) || touchKeyboard.wasCanceled == true)
            {
                if (!touchKeyboard.wasCanceled)
                {
                    GameManager.instance.SetErrorMessage("no game found");
                }
                touchKeyboard = null;
                GameManager.instance.GoingBackInMenus();
                goBackToOnlineMenu.UnTrigger();
                goBackToOnlineMenu.ActivateByForce();
            }
            else if (touchKeyboard.done == true)
            {
                // A password of the right length is kept and the summoner continues its connection
                // flow.
                myPassword = touchKeyboard.text;
                touchKeyboard = null;
                mySummoner.ConnectSucceeded();
            }
        }
        else
        {
            passwordText.enabled = false;
            passwordSprite.enabled = false;
            passwordBackground.enabled = false;
        }

        // just pressed B and on the loading screen
        if (instance && Application.loadedLevel == (int)scenes.MenuPlayerRecord && InputParser.GetMenuBackDown(false))
        {
            // Pressing B starts the HoldB animation and resets the timer, holding B adds frame
            // time, and letting go resets it; the disconnect prompt opens once the held time
            // reaches pressBackToDisconnectSeconds.
            if (GameObject.Find("HoldB"))
                holdB = GameObject.Find("HoldB").GetComponent<Animator>();
            if (holdB)
                holdB.SetBool("holdingB", true);
            pressingBackTime = 0f;
        }
        // still pressing B
        if (instance && Application.loadedLevel == (int)scenes.MenuPlayerRecord && InputParser.GetMenuBack(false))
        {
            pressingBackTime += Time.deltaTime;
        }
        // just let go of B
        if (instance && Application.loadedLevel == (int)scenes.MenuPlayerRecord && InputParser.GetMenuBackUp(false))
        {
            if (holdB)
                holdB.SetBool("holdingB", false);
            pressingBackTime = 0f;
        }

        // Repeats the back navigation every frame, once no level transition is running, until the
        // online menu or MenuPrimary is the loaded scene; only then is getOut cleared.
        if (getOut && LevelTransition.instance == null)
        {
            if (Application.loadedLevel == GameManager.instance.onlineMenuNumber || Application.loadedLevel == (int)scenes.MenuPrimary)
                getOut = false;
            else
            {
                GameManager.instance.GoingBackInMenus();
                goBackToOnlineMenu.UnTrigger();
                goBackToOnlineMenu.ActivateByForce();
            }
        }

        if (instance)
        {
            // Index of the player who pressed pause this frame, or -1 when nobody did.
            int playerPause = InputParser.GetPause(true);
            // request disconnect
            if ((Application.loadedLevel == (int)scenes.MenuPlayerRecord && (pressingBackTime >= pressBackToDisconnectSeconds))
              || (Application.loadedLevel == GameManager.instance.gameSettingsNumber && InputParser.GetMenuBackDown(false))
              || (Application.loadedLevel == GameManager.instance.victoryScreenNumber && InputParser.GetMenuBackDown(false))
              || (Application.loadedLevel >= GameManager.instance.randomRunEasyLow && Application.loadedLevel <= GameManager.instance.randomKothRangeHigh
                && (playerPause != -1 && (whoPaused == -1 || whoPaused == playerPause)
                || Input.GetKeyDown(KeyCode.Keypad5)) && !askingWhetherToDisconnect))
            {
                // Opening by B or Keypad5 gives -1 from GetPause, so player 0 is recorded as the
                // owner of the prompt.
                whoPaused = (playerPause == -1) ? 0 : playerPause;
                pressingBackTime = 0f;
                askingWhetherToDisconnect = true;
                for (int i = 0; i < disconnectRenderers.Length; i++)
                {
                    disconnectRenderers[i].enabled = true;
                    disconnectRenderers[i].gameObject.layer = FindObjectOfType<VictoryScreen>() ? 11 : 0;
                }
                // Pausing the parser blocks normal game input while the prompt is on screen.
                InputParser.pause = true;
            }
            // don't want to disconnect
            else if (askingWhetherToDisconnect && InputParser.GetMenuBackDown(true))
            {
                DontDisconnect();
            }
            // do want to disconnect
            else if (askingWhetherToDisconnect && InputParser.GetMenuNextDown(true) && LevelTransition.instance == null)
            {
                // The prompt is hidden and input unpaused before Disconnect runs, so its UI
                // doesn't stay up during the return to the menus.
                DontDisconnect();
                Disconnect();
            }
        }
        // Idle limit: staying in a scene below randomRunEasyLow for more than 30 * 60 = 1800
        // seconds (30 minutes) since it loaded ends the session.
        if (instance && Application.loadedLevel < GameManager.instance.randomRunEasyLow && Time.timeSinceLevelLoad > 30 * 60)
        {
            GameManager.instance.SetErrorMessage("connected without playing for too long");
            Disconnect();
        }

        // Timeout for waiting: after 11 seconds without a room, the connection is reported as
        // failed.
        if (waiting)
        {
            if (instance)
            {
                waiting = false;
                waitingTime = 0f;
            }
            else
            {
                waitingTime += Time.deltaTime;
                if (waitingTime > 11f)
                {
                    waiting = false;
                    waitingTime = 0f;
                    GameManager.instance.SetErrorMessage("connection failed");
                    Disconnect();
                }
            }
        }
        else if (tryingToConnect || disconnecting)
        {
            waitingTime += Time.deltaTime;
            if (waitingTime > 11f)
            {
                waitingTime = 0f;
                GameManager.instance.SetErrorMessage("connection failed");
                tryingToConnect = false;
                disconnecting = false;
                if (instance)
                    Disconnect();
                GameManager.instance.GoingBackInMenus();
                goBackToOnlineMenu.UnTrigger();
                goBackToOnlineMenu.ActivateByForce();
            }
        }
        else
        {
            // Resetting here gives each new connect or disconnect attempt a fresh 11-second count.
            waitingTime = 0f;
        }

        // have an onscreen error string
        if (errorMessageTime > 0f)
        {
            // time to take the message off screen
            if (errorMessageTime >= errorMessageSeconds)
            {
                errorMessageSprite.enabled = false;
                errorMessageBackground.enabled = false;
                errorMessageText.Write(string.Empty);
                errorMessageTime = 0f;
                // Unpauses the input that DisplayError paused when it showed the message.
                InputParser.pause = false;
            }
            // wait more
            else
            {
                errorMessageTime += Time.deltaTime;
            }
        }

        // Host tracking is skipped while changing rooms, connecting or on the victory screen. A
        // client that has just become master sends HostChange buffered to all while on the player
        // record scene, so every CharacterSelect, including those of later joiners, calls
        // AskAgain.
        if (instance && !changingRoom && !waiting && !tryingToConnect && Application.loadedLevel != GameManager.instance.victoryScreenNumber)
        {
            if (PhotonNetwork.isMasterClient && !host)
            {
                host = true;
                if (Application.loadedLevel == (int)scenes.MenuPlayerRecord)
                    photonView.RPC("HostChange", PhotonTargets.AllBuffered);
            }
            else if (!PhotonNetwork.isMasterClient && host)
            {
                host = false;
            }
        }
        if (instance)
        {
            checkPlayersCounter += Time.deltaTime;
            // About every 2 seconds the master frees each in-game slot whose owner ID matches no
            // current Photon player, both locally and on the others. For example, if player ID 3
            // owned slots 4 and 5 and leaves, both slots are cleared.
            if (checkPlayersCounter > 2f && PhotonNetwork.isMasterClient && !FindObjectOfType<LevelTransition>())
            {
                checkPlayersCounter = 0f;
                bool arrangePlayerNumbers = false;
                bool[] currentPlayers = new bool[9];
                foreach (PhotonPlayer player in PhotonNetwork.playerList)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        if (player.ID == playersControl[i])
                            currentPlayers[i] = true;
                    }
                }
                for (int i = 0; i < 9; i++)
                {
                    if (!currentPlayers[i] && playersInGame[i])
                    {
                        arrangePlayerNumbers = true;
                        RemovePlayerFromLists(i);
                        photonView.RPC("RemovePlayerFromLists", PhotonTargets.Others, i);
                    }
                }
                // The count is rebuilt only when a slot was freed and no room change, wait or
                // victory screen is in progress; buffering lets clients who join later receive the
                // latest count.
                if (arrangePlayerNumbers
                  && !waiting && !changingRoom
                  && FindObjectOfType<VictoryScreen>() == null)
                {
                    numberOfPlayers = 0;
                    for (int i = 0; i < 9; i++)
                    {
                        if (playersInGame[i])
                            numberOfPlayers++;
                    }
                    photonView.RPC("SyncPlayerCount", PhotonTargets.OthersBuffered, numberOfPlayers);
                    // In king (2) or arena (3) mode, fewer than two remaining players end the
                    // session with an error once the loaded scene index is above 3.
                    if (GameManager.instance.gameMode == 2 || GameManager.instance.gameMode == 3)
                    { // if there are less than 2 players in king or arena modes, get kicked out of the game
                        if (numberOfPlayers < 2 && Application.loadedLevel > 3)
                        {
                            GameManager.instance.SetErrorMessage("too many players disconnected (1)");
                            Disconnect();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after each scene load. It resets the per-scene prompt and error state, has the master
    /// recount and reconcile players straight away instead of waiting for the 2-second check, and
    /// starts a pending offline Connect.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        // A pending connection survives only loads of MenuPlayerRecord and the "Loading" scene;
        // any other scene cancels it.
        if (Application.loadedLevel != (int)scenes.MenuPlayerRecord
            && Application.loadedLevelName != "Loading")
            tryingToConnect = false;

        if (instance)
        {
            waitingTime = 0f;
            for (int i = 0; i < disconnectRenderers.Length; i++)
                disconnectRenderers[i].enabled = false;
            askingWhetherToDisconnect = false;
            errorMessageSprite.enabled = false;
            errorMessageBackground.enabled = false;
            errorMessageText.Write(string.Empty);
            errorMessageTime = 0f;
            pressingBackTime = 0f;
            InputParser.pause = false;
            // The master always rebroadcasts the count after a load, even when no slot changed.
            if (PhotonNetwork.isMasterClient)
            {
                numberOfPlayers = 0;
                for (int i = 0; i < 9; i++)
                {
                    if (playersInGame[i])
                        numberOfPlayers++;
                }
                photonView.RPC("SyncPlayerCount", PhotonTargets.OthersBuffered, numberOfPlayers);
            }
            // The master check here uses the stored IDs. Reconciliation is skipped while
            // disconnecting or during a level transition.
            if (masterID == myID && !disconnecting && !FindObjectOfType<LevelTransition>())
            {
                bool arrangePlayerNumbers = false;
                bool[] currentPlayers = new bool[9];
                foreach (PhotonPlayer player in PhotonNetwork.playerList)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        if (player.ID == playersControl[i])
                            currentPlayers[i] = true;
                    }
                }
                for (int i = 0; i < 9; i++)
                {
                    if (!currentPlayers[i] && playersInGame[i])
                    {
                        arrangePlayerNumbers = true;
                        RemovePlayerFromLists(i);
                        photonView.RPC("RemovePlayerFromLists", PhotonTargets.Others, i);
                    }
                }
                if (arrangePlayerNumbers
                    && !waiting && !changingRoom
                    && FindObjectOfType<VictoryScreen>() == null)
                {
                    numberOfPlayers = 0;
                    for (int i = 0; i < 9; i++)
                    {
                        if (playersInGame[i])
                            numberOfPlayers++;
                    }
                    photonView.RPC("SyncPlayerCount", PhotonTargets.OthersBuffered, numberOfPlayers);
                    if (GameManager.instance.gameMode == 2 || GameManager.instance.gameMode == 3)
                    { // if there are less than 2 players in king or arena modes, get kicked out of the game
                        if (numberOfPlayers < 2 && Application.loadedLevel > 3)
                        {
                            GameManager.instance.SetErrorMessage("too many players disconnected (2)");
                            Disconnect();
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < disconnectRenderers.Length; i++)
                disconnectRenderers[i].enabled = false;
            // A connection requested while offline starts only once the destination scene has
            // loaded, not on the "Loading" scene.
            if (tryingToConnect && PhotonNetwork.offlineMode && Application.loadedLevelName != "Loading")
            {
                Connect();
            }
        }

        // Shows any pending error message, but only when not in a room and on the online or
        // primary menu.
        DisplayError();

        // In a running game, the level's auto scroll is started after a 4-second delay.
        if (instance && GameManager.instance.IsAGameRunning())
        {
            StartCoroutine(TriggerAutoScroll());
        }
    }

    /// <summary>
    /// The summoner is null when Connect is called again as a retry from OnFailedToConnectToPhoton.
    /// </summary>
    public void Connect(MenuObjectNetwork summoner = null)
    {
        waiting = false;
        mySummoner = summoner;
        // Input stays paused from here until a scene load, the error message timer or
        // DontDisconnect releases it.
        InputParser.pause = true;
        tryingToConnect = true;
        // The console's network connection has to be up before Photon can connect;
        // WiiUAutoConnection.Close runs at the end on both the success and the failure path.
        UnityEngine.WiiUNNResult connectResult = UnityEngine.WiiUAutoConnection.Connect();
        if (connectResult.IsSuccess)
        {
            DateTime date2 = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            int secondsBetween = (int)(DateTime.UtcNow - date2).TotalSeconds;
            bool tokenFailed = false;
            // A token is requested only until one request succeeds; after that tokenFailed stays
            // false and the existing serverToken is reused.
            if (!noMoreTokens)
            {
                nnPluginResult result = WiiUAccountSystemPlugin.AcquireIndependentServerToken(ref serverToken, clientId, tokenReusableRangeInSeconds);
                tokenFailed = result.isFail;
            }
            if (!tokenFailed)
            {
                noMoreTokens = true;
                // autoJoinLobby is off because OnConnectedToMaster joins the named lobby itself
                // through JoinLobby.
                PhotonNetwork.offlineMode = false;
                PhotonNetwork.autoJoinLobby = false;
                PhotonNetwork.ConnectUsingSettings("0.0");
            }
            else
            {
                // If the token request fails, the client goes back to the main menu, not the
                // online menu.
                getOut = true;
                Disconnect();
                GameManager.instance.GoingBackInMenus();
                goBackToMainMenu.UnTrigger();
                goBackToMainMenu.ActivateByForce();
            }
        }
        else
        {
            // If the console network fails, its last error code is shown in the system error
            // viewer before returning to the main menu.
            WiiUErrorViewer.Invoke(new UnityEngine.WiiUErrorViewerArg
            {
                errorType = UnityEngine.WiiUErrorViewerArg.ErrorType.NETWORK,
                errorCode = UnityEngine.WiiUAutoConnection.GetLastErrorCode()
            });
            getOut = true;
            Disconnect();
            GameManager.instance.GoingBackInMenus();
            goBackToMainMenu.UnTrigger();
            goBackToMainMenu.ActivateByForce();
        }
        WiiUAutoConnection.Close();
    }

    /// <summary>
    /// Setting getOut first makes late Photon callbacks ignore this session. While in a room, the
    /// local players are subtracted from the room's counts and the master is asked to free this
    /// client's slots before Photon disconnects.
    /// </summary>
    public void Disconnect()
    {
        getOut = true;
        waiting = false;
        disconnecting = true;
        if (PhotonNetwork.room != null)
        {
            Leave(localPlayersNum);
            photonView.RPC("LeaveRoom", PhotonTargets.MasterClient, myID);
        }
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Both Open and Close require a current room, because they write to PhotonNetwork.room
    /// directly.
    /// </summary>
    public void Open()
    {
        PhotonNetwork.room.open = true;
    }
    public void Close()
    {
        PhotonNetwork.room.open = false;
    }

    public void Join(int joiningPlayersNum)
    {
        // Only non-masters add themselves; the master's players were already counted when
        // CreateRoom set "players" to localPlayersNum.
        if (!PhotonNetwork.isMasterClient)
        {
            Hashtable myRoomProperties = PhotonNetwork.room.customProperties;
            // "maxp" is the number of free seats, capped at 4. For example, if the room held 3 and
            // 2 join, players becomes 5 and maxp min(4, 9-3-2) = 4; if it held 6 and 1 joins,
            // players becomes 7 and maxp min(4, 2) = 2.
            Hashtable newProps = new Hashtable { { "players", (int)myRoomProperties["players"] + localPlayersNum },
                                                { "maxp", Mathf.Min(4, 9 - (int)myRoomProperties["players"] - localPlayersNum) } 
            };
            myRoomProperties.Merge(newProps);
            PhotonNetwork.room.SetCustomProperties(myRoomProperties);
        }
    }
    /// <summary>
    /// Reverses Join. For example, if the room held 7 and 1 leaves, players becomes 6 and maxp
    /// min(4, 9-7+1) = 3, which matches the 3 free seats.
    /// </summary>
    public void Leave(int joiningPlayersNum)
    {
        if (PhotonNetwork.room != null && instance)
        {
            Hashtable myRoomProperties = PhotonNetwork.room.customProperties;
            if (myRoomProperties != null && myRoomProperties["players"] != null && myRoomProperties["players"] != null)
            {
                Hashtable newProps = new Hashtable { { "players", (int)myRoomProperties["players"] - localPlayersNum },
                                                { "maxp", Mathf.Min(4, 9 - (int)myRoomProperties["players"] + localPlayersNum) } 
                                                };
                if (newProps != null)
                {
                    myRoomProperties.Merge(newProps);
                    PhotonNetwork.room.SetCustomProperties(myRoomProperties);
                }
            }
        }
    }

    public void Keyboard(MenuObjectNetwork summoner)
    {
        // The old password is cleared before entry, so only what Update accepts from the keyboard
        // becomes the new one.
        myPassword = string.Empty;
        InputParser.pause = true;
        mySummoner = summoner;
        touchKeyboard = TouchScreenKeyboard.Open(keyboardText, TouchScreenKeyboardType.Default);
        // The keyboard goes to screen 1 when GetGamePad returns a pad, and to screen 0 otherwise.
        if (InputParser.GetGamePad() != -1)
            touchKeyboard.targetScreenIndex = 1;
        else
            touchKeyboard.targetScreenIndex = 0;
        print("our keyboard active?" + touchKeyboard.active.ToString());
        print("any keyboard visible? " + TouchScreenKeyboard.visible.ToString());
    }

    /// <summary>
    /// Called locally on the master and received as an RPC by the others. The master makes a fresh
    /// password that no listed room uses and sends it; then every client leaves through ChangeRoom,
    /// with non-masters waiting 2 seconds first. On reconnecting, the host creates the room and the
    /// others search for it by that password.
    /// </summary>
    [RPC]
    public void PrivateGame(string newPassword = "")
    {
        publicGame = false;
        myLobbyType = 0;
        if (instance)
        {
            if (PhotonNetwork.isMasterClient)
            {
                myPassword = string.Empty;
                myPassword = CreatePassword();
                photonView.RPC("PrivateGame", PhotonTargets.Others, myPassword);
            }
            else
            {
                myPassword = newPassword;
            }

            StartCoroutine(ChangeRoom(!PhotonNetwork.isMasterClient));
        }
    }
    /// <summary>
    /// Switches the lobby type to the current game mode without changing room; the master updates
    /// the room's "mode" property so that random joins filtered by mode find it.
    /// </summary>
    [RPC]
    public void PublicGame()
    {
        publicGame = true;
        myLobbyType = myGameMode;

        if (instance)
        {
            if (PhotonNetwork.isMasterClient)
            {
                ExitGames.Client.Photon.Hashtable myRoomProperties = PhotonNetwork.room.customProperties;
                ExitGames.Client.Photon.Hashtable newProps = new Hashtable { { "mode", LobbyName(myLobbyType) } };
                myRoomProperties.Merge(newProps);
                PhotonNetwork.room.SetCustomProperties(myRoomProperties);

                photonView.RPC("PublicGame", PhotonTargets.Others);
            }
        }
    }
    /// <summary>
    /// Like PrivateGame, but the shared password is twice passwordLength digits long and everyone
    /// rejoins as a public game.
    /// </summary>
    [RPC]
    public void KeepPublicGame(string newPassword = "")
    {
        publicGame = true;
        myLobbyType = myGameMode;

        if (instance)
        {
            if (PhotonNetwork.isMasterClient)
            {
                myPassword = string.Empty;
                myPassword = CreatePassword(true);
                photonView.RPC("KeepPublicGame", PhotonTargets.Others, myPassword);
            }
            else
            {
                myPassword = newPassword;
            }
            StartCoroutine(ChangeRoom(!PhotonNetwork.isMasterClient));
        }
    }

    public int getID()
    {
        return myID;
    }
    public string getPassword()
    {
        return myPassword;
    }

    /// <summary>
    /// Hides the prompt and clears whoPaused, so any player may open it next time.
    /// </summary>
    public void DontDisconnect()
    {
        for (int i = 0; i < disconnectRenderers.Length; i++)
            disconnectRenderers[i].enabled = false;
        whoPaused = -1;
        askingWhetherToDisconnect = false;
        InputParser.pause = false;
    }

    /// <summary>
    /// Clearing instance first makes Update and the callbacks treat this client as connecting, and
    /// tryingToConnect arms the 11-second timeout. Activating goToANewRoom then drives the menus
    /// through the reconnection.
    /// </summary>
    public IEnumerator ChangeRoom(bool wait = false)
    {
        if (wait)
        { // make everyone else on a slow connection move to a new room
            yield return new WaitForSeconds(2f);
        }
        instance = null;
        tryingToConnect = true;
        waiting = false;
        changingRoom = true;
        PhotonNetwork.LeaveRoom();
        goToANewRoom.ActivateByForce();
    }

    void JoinLobby()
    {
        string gameVersion = "runbow";
        // The lobby name matches the "runbow" lobby used by CreateRoom, so rooms created there
        // appear in this lobby's room list.
        myLobby = new TypedLobby(gameVersion, LobbyType.Default);
        PhotonNetwork.JoinLobby(myLobby);
    }

    void CreateRoom()
    {
        // A password that is missing or not 4 characters long is replaced: public games use an
        // empty string, private games a fresh code.
        if (myPassword == null || myPassword.Length != 4)
        {
            myPassword = publicGame ? string.Empty : CreatePassword();
        }
        // These keys are exposed in lobby listings, so SearchRoom can read "players" and
        // TryToJoinRandom can filter on "mode" and "maxp"; maxPlayers 9 matches the slot count.
        string[] roomPropsInLobby = { "mode", "maxp", "players" };
        Hashtable roomCustomProps = new Hashtable { { "mode", LobbyName(myLobbyType) }, { "maxp", 4 }, { "players", localPlayersNum } };
        RoomOptions newRoom = new RoomOptions() { customRoomPropertiesForLobby = roomPropsInLobby, customRoomProperties = roomCustomProps, maxPlayers = 9, isVisible = true, isOpen = true };
        myLobby = new TypedLobby("runbow", LobbyType.Default);
        PhotonNetwork.CreateRoom(myPassword, newRoom, myLobby);
    }
    /// <summary>
    /// Polls up to 10 times, 0.5 seconds apart (about 5 seconds). A public game starts the
    /// random-join chain on the first try. A private game joins the listed room named by the
    /// password if the local players fit: 7 in the room plus 2 local is 9 and allowed, while 8 plus
    /// 2 is rejected. With no match, the client gets an error and disconnects.
    /// </summary>
    IEnumerator SearchRoom()
    {
        int tries = 0;
        string newErrorMessage = "room full or unavailable";
        bool found = false;
        while (tries < 10 && !found)
        {
            yield return new WaitForSeconds(0.5f);
            tries++;

            if (publicGame)
            {
                found = true;
                // The random search starts with maxp equal to the number of local players.
                randomJoinNum = localPlayersNum; // join already existing games that are new, yet not have enough players in them
                TryToJoinRandom();
            }
            else
            {
                foreach (RoomInfo game in PhotonNetwork.GetRoomList())
                {
                    if (game.name == myPassword && (int)game.customProperties["players"] + localPlayersNum <= 9)
                    {
                        found = true;
                        PhotonNetwork.JoinRoom(myPassword);
                    }
                }
            }
        }

        if (!found)
        {
            GameManager.instance.SetErrorMessage(newErrorMessage);
            Disconnect();
        }
    }

    /// <summary>
    /// Each failed random join (OnPhotonRandomJoinFailed) calls this again with maxp one higher,
    /// filtered by the current mode; once the value reaches 9, a new room is created instead. For
    /// example, with 2 local players it tries 2, 3, and so on up to 8, and then creates a room.
    /// </summary>
    void TryToJoinRandom()
    {
        if (randomJoinNum == 9)
        {
            CreateRoom();
        }
        else
        {
            Hashtable customProps = new Hashtable { { "mode", LobbyName(myLobbyType) }, { "maxp", randomJoinNum } };
            randomJoinNum++;
            PhotonNetwork.JoinRandomRoom(customProps, 0);
        }
    }

    public void BackToCSS()
    {
        goBackToCharacterSelect.UnTrigger();
        goBackToCharacterSelect.ActivateByForce();
    }

    // callbacks from Photon Unity Network
    void OnConnectedToMaster()
    {
        // Online, every slot is released here; ownership is then rebuilt from the room through
        // AddPlayerToLists. Offline, an unnamed local room is created.
        if (!PhotonNetwork.offlineMode)
        {
            JoinLobby();
            for (int i = 0; i < 9; i++)
            {
                playersIControl[i] = false;
                slotsIControl[i] = false;
            }
        }
        else
        {
            PhotonNetwork.CreateRoom(string.Empty);
        }
    }
    void OnJoinedLobby()
    {
        if (!PhotonNetwork.offlineMode && !getOut)
        {
            justJoinedALobby = true;
        }
    }
    /// <summary>
    /// The first room list after joining the lobby decides the next step: a public game searches, a
    /// private host creates the room, and a private guest searches by password. Both search and
    /// CreatePassword read this list.
    /// </summary>
    void OnReceivedRoomListUpdate()
    {
        if (!PhotonNetwork.offlineMode && !getOut)
        {
            if (justJoinedALobby)
            {
                justJoinedALobby = false;
                if (publicGame)
                    StartCoroutine(SearchRoom());
                else if (host)
                    CreateRoom();
                else
                    StartCoroutine(SearchRoom());
            }
        }
    }
    /// <summary>
    /// Sets instance and updates the room counts. The master puts its own local players into slots
    /// 0 upward, while other clients ask the master through the JoinRoom RPC.
    /// </summary>
    void OnJoinedRoom()
    {
        if (!PhotonNetwork.offlineMode && !getOut)
        {
            instance = this;
            tryingToConnect = false;
            Join(localPlayersNum);
            myID = PhotonNetwork.player.ID;
            masterID = PhotonNetwork.masterClient.ID;
            if (myID == masterID)
            {
                for (int i = 0; i < localPlayersNum; i++)
                {
                    // With several local players, names get a "(1)", "(2)" suffix; a single player
                    // gets 0, which means no suffix.
                    int numberth = (localPlayersNum > 1) ? (i + 1) : 0;
                    AddPlayerToLists(i, myID, myName, numberth);
                    photonView.RPC("AddPlayerToLists", PhotonTargets.Others, i, myID, myName, numberth);
                }
            }
            else
            {
                photonView.RPC("JoinRoom", PhotonTargets.MasterClient, myID, localPlayersNum, myName);
            }
        }
    }
    void OnCreatedRoom()
    {
        if (!PhotonNetwork.offlineMode && !getOut)
        {
            tryingToConnect = false;
            instance = this;
        }
    }
    /// <summary>
    /// Keeps masterID current so that the master check in OnLevelWasLoaded follows host migration.
    /// </summary>
    void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        if (!PhotonNetwork.offlineMode && !getOut)
        {
            masterID = newMaster.ID;
        }
    }

    void OnDisconnectedFromPhoton()
    {
        if (Application.loadedLevel > 2) // not in the game anymore
        {
            // Returns to offline mode and gives every slot back to this console.
            disconnecting = false;
            myPassword = string.Empty;
            PhotonNetwork.offlineMode = true;
            instance = null;
            for (int i = 0; i < 9; i++)
            {
                playersIControl[i] = true;
                slotsIControl[i] = true;
            }
            // While reconnecting (for example during ChangeRoom), the menus are not sent back to
            // the online menu.
            if (!tryingToConnect)
            {
                GameManager.instance.GoingBackInMenus();
                goBackToOnlineMenu.UnTrigger();
                goBackToOnlineMenu.ActivateByForce();
            }
            DisplayError();
        }
    }

    /// <summary>
    /// Runs on the master. Each of the joiner's local players takes the lowest free slot; because
    /// AddPlayerToLists marks it as taken, the next one gets the following slot. For example, with
    /// slots 0 and 1 taken and 2 joining, they get slots 2 and 3.
    /// </summary>
    [RPC]
    void JoinRoom(int playerID, int localPlayersNum, string playerName)
    {
        for (int i = 0; i < localPlayersNum; i++)
        {
            int newNumber = -1;
            for (int j = 0; j < 9; j++)
            {
                if (newNumber == -1 && !playersInGame[j])
                    newNumber = j;
            }

            int numberth = (localPlayersNum > 1) ? (i + 1) : 0;
            AddPlayerToLists(newNumber, playerID, playerName, numberth);
            photonView.RPC("AddPlayerToLists", PhotonTargets.Others, newNumber, playerID, playerName, numberth);
        }
    }
    /// <summary>
    /// Runs on the master and frees every slot owned by the leaving ID, both locally and on the
    /// others.
    /// </summary>
    [RPC]
    void LeaveRoom(int playerID)
    {
        for (int i = 0; i < 9; i++)
        {
            if (playersControl[i] == playerID)
            {
                RemovePlayerFromLists(i);
                photonView.RPC("RemovePlayerFromLists", PhotonTargets.Others, i);
            }
        }
    }
    [RPC]
    void SyncPlayerCount(int playerNum)
    {
        numberOfPlayers = playerNum;
    }

    void OnLeftRoom()
    {

    }
    void OnLeftLobby()
    {

    }
    /// <summary>
    /// Continues the random-join chain with the next "maxp" value.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
        TryToJoinRandom();
    }
    void OnPhotonCreateRoomFailed()
    {
        // Only stores the message; DisplayError shows it once the client is back at the online or
        // primary menu.
        GameManager.instance.SetErrorMessage("failed to create a game");
    }
    /// <summary>
    /// A private game whose password room couldn't be joined ends the session.
    /// </summary>
    void OnPhotonJoinRoomFailed()
    {
        if (publicGame)
        {
        }
        else
        {
            GameManager.instance.SetErrorMessage("no game found");
            Disconnect();
        }
    }

    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        failedToConnect = true;
        UnityEngine.Debug.Log("Couldn't establish a connection because " + cause);
        // GetCodeFromCause decides the response: a positive code is shown in the error viewer
        // before going back, -1 retries Connect, and any other value returns to the online menu
        // without showing the viewer.
        int code = GetCodeFromCause(cause);
        if (code > 0)
        {
            UnityEngine.WiiUErrorViewer.Invoke(new UnityEngine.WiiUErrorViewerArg
            {
                errorType = UnityEngine.WiiUErrorViewerArg.ErrorType.NETWORK,
                errorCode = code
            });
            getOut = true;
            Disconnect();
            GameManager.instance.GoingBackInMenus();
            goBackToOnlineMenu.UnTrigger();
            goBackToOnlineMenu.ActivateByForce();
        }
        else if (code == -1) // retry/restart
        { // try to connect again
            Connect();
        }
        else
        {
            Disconnect();
            GameManager.instance.GoingBackInMenus();
            goBackToOnlineMenu.UnTrigger();
            goBackToOnlineMenu.ActivateByForce();
        }
    }
    /// <summary>
    /// Handles a connection that dropped after it was established: it always reports a failure and
    /// goes back to the online menu.
    /// </summary>
    void OnConnectionFail(DisconnectCause cause)
    {
        UnityEngine.Debug.Log("An existing connection failed because " + cause);
        GameManager.instance.SetErrorMessage("connection failed");
        Disconnect();

        GameManager.instance.GoingBackInMenus();
        goBackToOnlineMenu.UnTrigger();
        goBackToOnlineMenu.ActivateByForce();
    }
    /// <summary>
    /// A timeout or an expired authentication ticket yields -1 so the caller retries; any other
    /// cause returns the console's last network error code.
    /// </summary>
    int GetCodeFromCause(DisconnectCause cause)
    {
        switch (cause)
        {
            case DisconnectCause.TimeoutDisconnect:
                UnityEngine.Debug.Log("Cause: TimeoutDisconnect, trying to reconnect");
                return -1;
            case DisconnectCause.AuthenticationTicketExpired:
                UnityEngine.Debug.Log("Cause: AuthenticationTicketExpired, trying to reconnect");
                return -1;
            default:
                return UnityEngine.WiiUAutoConnection.GetLastErrorCode();
        }
    }

    /// <summary>
    /// Called locally and as an RPC. Ownership comes from comparing IDs, so the same call sets true
    /// on the owning client and false on the others. A non-zero numberth turns "Name" into
    /// "Name(2)", and every CharacterSelect then rechecks its ownership.
    /// </summary>
    [RPC]
    public void AddPlayerToLists(int playerNum, int playerID, string playerName, int numberth)
    {
        playersIControl[playerNum] = (playerID == myID);
        slotsIControl[playerNum] = (playerID == myID);
        playersControl[playerNum] = playerID;
        playersInGame[playerNum] = true;
        playerNames[playerNum] = playerName;
        if (numberth != 0)
            playerNames[playerNum] += "(" + numberth + ")";

        CharacterSelect[] selects = FindObjectsOfType<CharacterSelect>();
        for (int i = 0; i < selects.Length; i++)
        {
            selects[i].CheckOwnership();
        }
    }

    [RPC]
    public void RemovePlayerFromLists(int playerNum)
    {
        playersIControl[playerNum] = false;
        playersControl[playerNum] = -1;
        playersInGame[playerNum] = false;
        playerNames[playerNum] = string.Empty;
    }

    /// <summary>
    /// Turns the lobby type codes into the "mode" room property; any other value gives an empty
    /// string.
    /// </summary>
    string LobbyName(int modeNum)
    {
        switch (modeNum)
        {
            case 0:
                return "private";
            case 1:
                return "run";
            case 2:
                return "king";
            case 3:
                return "arena";
            default:
                return string.Empty;
        }
    }

    [RPC]
    void HostChange()
    {
        CharacterSelect[] selects = FindObjectsOfType<CharacterSelect>();
        for (int i = 0; i < selects.Length; i++)
        {
            selects[i].AskAgain();
        }
    }

    /// <summary>
    /// Sends this player's name, language code and principal ID to the others, who add them to
    /// their recent-play records.
    /// </summary>
    public void SendPlayerRecord()
    {
        byte languageCode = 0;
        int userId = 0;
        WiiUAccountSystemPlugin.GetFriendPresenceLanguageCode(out languageCode);
        WiiUAccountSystemPlugin.GetPrincipalId(ref userId, WiiUAccountSystemPlugin.GetCurrentAccountSlotNumber());
        photonView.RPC("AddPlayerRecord", PhotonTargets.Others, myName, languageCode, userId);
    }
    [RPC]
    void AddPlayerRecord(string name, byte languageCode, int principalId)
    {
        List<string> names = new List<string>();
        List<byte> languages = new List<byte>();
        // A single-entry list per field; the signed principal ID is cast to unsigned for the
        // plugin.
        List<UInt32> userIds = new List<UInt32>();
        names.Add(name);
        languages.Add(languageCode);
        userIds.Add((UInt32)principalId);
        WiiUAccountSystemPlugin.AddRecentPlayRecords(myName, names, languages, userIds);
    }

    /// <summary>
    /// Builds random digits 0 to 9 until no listed room has that name. For example, with
    /// passwordLength 4, a private code has 4 digits and a public one 8; leading zeros are kept
    /// because the result is a string.
    /// </summary>
    string CreatePassword(bool publicGame = false)
    {
        string newPassword = string.Empty;
        bool available = false;
        int digits = publicGame ? 2 : 1;
        while (!available)
        {
            available = true;
            newPassword = string.Empty;
            for (int i = 0; i < passwordLength * digits; i++)
            {
                newPassword += UnityEngine.Random.Range(0, 10).ToString();
            }
            foreach (RoomInfo game in PhotonNetwork.GetRoomList())
            {
                if (game.name == newPassword)
                    available = false;
            }
        }
        return newPassword;
    }

    private string FindTokenValueForKey(string key)
    {
        for (int i = 0; i < tokenKeys.Length; i++)
        {
            if (tokenKeys[i] == key)
            {
                if (i < tokenKeys.Length - 1)
                {
                    return tokenKeys[i + 1];
                }
            }
        }
        return "a";
    }
    /// <summary>
    /// Waits 4 seconds after the scene load, then starts the auto scroll if the scene has a
    /// LevelManager.
    /// </summary>
    IEnumerator TriggerAutoScroll()
    {
        yield return new WaitForSeconds(4f);
        LevelManager lvlManager = FindObjectOfType<LevelManager>();
        if (lvlManager)
        {
            lvlManager.TriggerAutoScroll(true, 0f, Vector3.zero);
        }
    }

    /// <summary>
    /// Shows the stored error only when not in a room and on the online or primary menu, and only
    /// if it is longer than 2 characters. It then stores "1", which fails that length check, so the
    /// same message isn't shown again.
    /// </summary>
    void DisplayError()
    {
        string error = GameManager.instance.GetErrorMessage();
        if (!instance && (Application.loadedLevel == GameManager.instance.onlineMenuNumber || Application.loadedLevel == (int)scenes.MenuPrimary))
        {
            if (error != null && error.Length > 2)
            {
                errorMessageSprite.enabled = true;
                errorMessageBackground.enabled = true;
                errorMessageText.Write(error);
                errorMessageTime = Time.deltaTime;
                InputParser.pause = true;
                GameManager.instance.SetErrorMessage("1");
            }
        }
    }
}
