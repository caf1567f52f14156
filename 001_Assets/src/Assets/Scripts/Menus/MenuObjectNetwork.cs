/*
 * A menu entry that, when activated, applies its set* options to the scene's NetworkManager:
 * public or private game, host or join, game mode 1–3, 1–4 local players, and the password
 * keyboard. If connect is set, ConnectSucceeded configures GameManager for online play and starts
 * the transition to the player record scene.
 */
using UnityEngine;

public class MenuObjectNetwork : MenuObject
{
    public bool setPublic, setPrivate;
    public bool setJoin, setHost;
    public int setGameMode = -1;
    public int setNumberOfPlayers = -1;
    public bool setPassword;
    public bool connect, disconnect;

    NetworkManager networkManager;

    protected override void Activate()
    {
        if (!networkManager)
            networkManager = FindObjectOfType<NetworkManager>();

        if(setPublic)
            networkManager.PublicGame();
        if(setPrivate)
            networkManager.PrivateGame(string.Empty);

        if (setJoin)
            networkManager.host = false;
        if (setHost)
            networkManager.host = true;

        // Modes outside 1..3, including the default -1, leave the mode unchanged. In a public game
        // the lobby type follows the mode.
        if(setGameMode > 0 && setGameMode < 4)
        {
            networkManager.myGameMode = setGameMode;
            if(networkManager.publicGame)
                networkManager.myLobbyType = setGameMode;
        }
        if (setNumberOfPlayers > 0 && setNumberOfPlayers < 5)
            networkManager.localPlayersNum = setNumberOfPlayers;

        if(setPassword)
            networkManager.Keyboard(this);
        // transitionStart keeps a second activation from starting the transition again.
        if (connect && !transitionStart)
            ConnectSucceeded();

        if (activateAfterMe)
            activateAfterMe.ActivateByForce();
    }

    /// <summary>
    /// Resets the nine-slot player table and marks a connection attempt. It then sets 2..9 players
    /// and a one-scene play list of MenuPlayerRecord before transitioning.
    /// </summary>
    public void ConnectSucceeded()
    {
        NetworkManager.playersInGame = new bool[9];
        NetworkManager.tryingToConnect = true;
        if (networkManager.myGameMode != -1)
            gameManager.gameMode = networkManager.myGameMode;
        gameManager.setMinPlayers(2);
        gameManager.setMaxPlayers(9);
        gameManager.allowRepeatedLevels = false;
        gameManager.autoAddEnd = false;
        gameManager.GeneratePlayList(new int[] { (int)scenes.MenuPlayerRecord }, false, false);
        transitionStart = true;
        TransitionFunction(-1);
    }
}
