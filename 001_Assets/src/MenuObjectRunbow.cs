/*
 * A menu entry that starts play. If a required DLC is missing it jumps to eShopButton instead.
 * Otherwise it sets the game mode and, for the online master client at character select, syncs
 * ready players and rebuilds playList. Then it either hands itself to CostumesManager.RequestStart
 * or calls StartApproved directly. StartApproved goes back to the menu, transitions with no level,
 * passes the play list to GameManager.GeneratePlayList, or turns one negative code in playList[0]
 * into a scene number and transitions there.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public class MenuObjectRunbow : MenuObject
{
    /// <summary>
    /// Scene numbers or codes. Codes -10..-16 are resolved by StartApproved for a single launch.
    /// Online public games refill the list with -1, -2 or -3 by mode.
    /// </summary>
    public int[] playList;

    public GameObject mySplashScreen;

    public bool hasGMP;
    public bool createPlayList;
    public int gameMode;

    public bool allowRepeatedLevels;
    public bool repeatList;

    public bool repeatCharacters;

    public bool backToMenu, backButNotToMenu;

    public bool useGameSettings;
    public bool saveGameSettings;

    /// <summary>
    /// Passed to GameManager only when above 0.
    /// </summary>
    public int minPlayers = 1;
    public int maxPlayers = 9;

    public bool request;
    /// <summary>
    /// DLC_NONE means no requirement. Otherwise the DLC must be in UnlockTracker.dlcs, or
    /// activation jumps to eShopButton when one is set.
    /// </summary>
    public DownloadableContent needDlc;
    public MenuObject eShopButton;

    protected override void Activate()
    {
        bool continueSelect = needDlc == DownloadableContent.DLC_NONE || UnlockTracker.dlcs.Contains(needDlc);

        if (continueSelect)
        {
            // Applies only online and outside the victory and player record scenes.
            if (NetworkManager.instance && Application.loadedLevel != GameManager.instance.victoryScreenNumber && Application.loadedLevel != (int)scenes.MenuPlayerRecord)
            {//this if no one else is in the game, throw everyone back to the host lobby
                if (PhotonNetwork.room.playerCount < 2)
                {
                    GameManager.instance.SetErrorMessage("disconnected because the room was empty");
                    NetworkManager.instance.Disconnect();
                    return;
                }
            }

            // -1 selects mode 0 with spaceAdventure on. A positive value overrides the mode, and 4
            // also turns on pad cam. 0 keeps the current mode.
            if (gameMode == -1)
            {
                gameManager.gameMode = 0;
                gameManager.spaceAdventure = true;
            }
            if (gameMode > 0)
                gameManager.gameMode = gameMode;
            if (gameMode == 4)
                GameManager.SetPadCam(true);
            // Only the master client, while a character select exists, syncs readiness. Every
            // selector past inactive is reported ready and added to all clients' lists; the others
            // are removed.
            if (NetworkManager.instance && !NetworkManager.disconnecting && PhotonNetwork.isMasterClient && FindObjectOfType<CharacterSelect>())
            {
                PhotonView gameManagerView = PhotonView.Get(GameObject.Find("_GameManager"));
                CharacterSelect[] tempCharSelects = FindObjectsOfType<CharacterSelect>();
                foreach (CharacterSelect c in tempCharSelects)
                {
                    bool ready = c.state > CharacterSelectStates.inactive;
                    gameManagerView.RPC("SetReadyPlayers", PhotonTargets.MasterClient, c.playerNum, ready);
                    if (ready)
                        NetworkManager.instance.photonView.RPC("AddPlayerToLists", PhotonTargets.All, c.playerNum, NetworkManager.playersControl[c.playerNum], NetworkManager.playerNames[c.playerNum], 0);
                    else
                        NetworkManager.instance.photonView.RPC("RemovePlayerFromLists", PhotonTargets.All, c.playerNum);
                }

                //generate enough unlimited array slots to fit the current play list
                if (NetworkManager.instance.publicGame)
                {
                    // Modes 1, 2 and 3 get runLevels, kingLevels or arenaLevels slots, each filled
                    // with the negated mode. Other modes keep the configured list.
                    switch (gameManager.gameMode)
                    {
                        case 1:
                            playList = new int[NetworkManager.instance.runLevels];
                            for (int i = 0; i < NetworkManager.instance.runLevels; i++)
                                playList[i] = -1;
                            break;
                        case 2:
                            playList = new int[NetworkManager.instance.kingLevels];
                            for (int i = 0; i < NetworkManager.instance.kingLevels; i++)
                                playList[i] = -2;
                            break;
                        case 3:
                            playList = new int[NetworkManager.instance.arenaLevels];
                            for (int i = 0; i < NetworkManager.instance.arenaLevels; i++)
                                playList[i] = -3;
                            break;
                    }
                }
                else
                {
                    //join current level
                    NetworkManager.instance.Close();
                    // Private games close the room and launch the game settings scene.
                    playList = new int[] { gameManager.gameSettingsNumber };
                }
            }
            // Online sessions always go through play list generation in StartApproved, with
            // repeatCharacters on.
            if (NetworkManager.instance)
            {
                hasGMP = false;
                repeatCharacters = true;
            }

            // With request set, StartApproved is not called here and RequestStart receives this
            // object instead. The steps below still run at once.
            if (request)
                GameObject.Find("_GameManager").GetComponent<CostumesManager>().RequestStart(gameObject);
            else
                StartApproved();

            if (activateAfterMe)
                activateAfterMe.ActivateByForce();

            // Stores the current options and marks the save as pending and priority.
            if (saveGameSettings)
            {
                SaveManager.SaveBool("optionsSaved", true);
                SaveManager.SaveInt("optionsLanguage", (int)LocalizationDictionary.language);
                SaveManager.SaveInt("optionsFun", (int)MenuObjectSettings.fun);

                SaveManager.SaveFloat("optionsMusicVol", MenuObjectSettings.musicVolume);
                SaveManager.SaveFloat("optionsSfxVol", MenuObjectSettings.sfxVolume);
                SaveManager.SaveFloat("optionsVoicesVol", MenuObjectSettings.voicesVolume);
                SaveManager.saveWhenAble = true;
                SaveManager.prioritySave = true;
            }
        }
        else if (eShopButton != null)
            Jump(eShopButton.gameObject, directions.forward);
    }

    /// <summary>
    /// Public so other components can start the launch. gameManager falls back to
    /// GameManager.instance when unset.
    /// </summary>
    public void StartApproved()
    {
        if (!gameManager)
            gameManager = GameManager.instance;

        if (backButNotToMenu)
            gameManager.GoingBackInMenus();

        // backToMenu takes precedence over every play list option. An empty playList without
        // repeatList transitions with -1.
        if (backToMenu)
        {
            gameManager.BackToMenu();
            transitionStart = true;
        }
        else if (playList.Length == 0 && !repeatList)
            TransitionFunction(-1);
        else if (!transitionStart)
        {
            if (GameManager.instance && minPlayers > 0)
                GameManager.instance.setMinPlayers(minPlayers);
            if (GameManager.instance && maxPlayers > 0)
                GameManager.instance.setMaxPlayers(maxPlayers);

            // Generation is used for createPlayList, repeatList or any online session. With
            // repeatList, GameManager's current allowRepeatedLevels is kept.
            if (createPlayList || repeatList || NetworkManager.instance)
            {
                if (!repeatList)
                    gameManager.allowRepeatedLevels = allowRepeatedLevels;
                gameManager.autoAddEnd = true;

                if (!useGameSettings)
                {
                    gameManager.limitRepeatedLevels = repeatList;
                    gameManager.GeneratePlayList(playList, repeatList, repeatCharacters);
                }
                else
                {
                    // Game settings always limit repeated levels and use the play list held in
                    // MenuObjectSettings.
                    gameManager.limitRepeatedLevels = true;
                    gameManager.GeneratePlayList(MenuObjectSettings.playList, repeatList, repeatCharacters);
                }

                transitionStart = true;
            }
            else
            {//just a regular launch
                // Single launch: codes map to GameManager scene numbers, e.g. -13 becomes
                // optionsNumber, and other values are used as they stand. playList[0] is
                // overwritten, so later activations see the resolved number instead of the code.
                switch (playList[0])
                {
                    case -10:
                        playList[0] = gameManager.challengeMenuNumber;
                        break;
                    case -11:
                        playList[0] = gameManager.gameSettingsNumber;
                        break;
                    case -12:
                        playList[0] = gameManager.onlineMenuNumber;
                        break;
                    case -13:
                        playList[0] = gameManager.optionsNumber;
                        break;
                    case -14:
                        playList[0] = gameManager.galleryNumber;
                        break;
                    case -15:
                        playList[0] = gameManager.explainColourmasterNumber;
                        break;
                    // In mode 0 this picks the space or normal challenge menu, one scene later
                    // when the matching FirstTime flag is false. Mode 5 picks bowhemothNumber and
                    // any other mode the game settings scene.
                    case -16://play the last level
                        if (!gameManager.abowminationCheat)
                        {
                            if (gameManager.gameMode == 0)
                            {
                                if (GameManager.instance.spaceAdventure)
                                    playList[0] = SaveManager.LoadBool("SpaceFirstTime") ? gameManager.spaceChallengeMenuNumber : gameManager.spaceChallengeMenuNumber + 1;
                                else
                                    playList[0] = SaveManager.LoadBool("AdventureFirstTime") ? gameManager.challengeMenuNumber : gameManager.challengeMenuNumber + 1;
                            }
                            else if (gameManager.gameMode == 5)
                                playList[0] = gameManager.bowhemothNumber;
                            else
                                playList[0] = gameManager.gameSettingsNumber;
                        }
                        else
                        {
                            // The cheat starts randomRunEasyLow with the original palette and a
                            // fixed music track instead, and clears itself.
                            playList[0] = gameManager.randomRunEasyLow;
                            gameManager.abowminationCheat = false;
                            gameManager.SetPalette(ColourPalette.original);
                            gameManager.currentMusic = "GetOutOfTheWay";
                        }
                        break;
                }
                TransitionFunction(playList[0]);
            }
        }
        return;
    }
}
