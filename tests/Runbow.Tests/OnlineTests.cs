using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// Online play: the online menu hands the player's choice to "_NetworkManager", which connects to the room service;
// a remote console is played by the Photon stand-in's test calls (its player, its RPCs and its slot's stream).
public class OnlineTests
{
	/// <summary>The main menu's Online button (parental check) opens the online menu: host a private game (selected),
	/// left of it join a private one by its password and right of it join a public one, all of a mode (run) for some local players (one).</summary>
	static void ToOnlineMenu(int mode = 1, int players = 1)
	{
		World.ToMainMenu(buildMenu: delegate {
			MenuObjectRunbow online = new GameObject("Online").AddComponent<MenuObjectRunbow>();
			online.playList = new[] { -12 };
			online.checkAllowOnline = true;
			online.activateWithMenuNext = true;
			online.selected = true;
		});
		Engine.RegisterScene(Boot.OnlineMenu, "MenuOnline", delegate {
			MenuObjectNetwork host = Network("HostPrivateGame", mode, players);
			host.setPrivate = host.setHost = true;
			host.selected = true;
			MenuObjectNetwork join = Network("JoinPublicGame", mode, players);
			join.setPublic = join.setJoin = true;
			host.right = join.gameObject;
			join.left = host.gameObject;
			MenuObjectNetwork password = Network("JoinPrivateGame", mode, players);
			password.setPrivate = password.setJoin = password.setPassword = true;
			password.connect = false;	// the keyboard's password connects
			host.left = password.gameObject;
			password.right = host.gameObject;
		});
		Engine.RegisterScene(Boot.CharacterSelectScene, "MenuCharacterSelect", OnlineCharacterSelect);
		Engine.RegisterScene(Boot.GameSettings, "MenuGameSettings", delegate {
			MenuObjectRunbow play = new GameObject("Play").AddComponent<MenuObjectRunbow>();
			play.createPlayList = true;
			play.playList = new[] { -1, -1 };
			play.onlyByMaster = true;
			play.activateWithMenuNext = true;
			play.selected = true;
		});
		WiiUInput.ConnectGamePad();
		Engine.Step(10);
		Tap("A");	// joins the GamePad
		// The second A activates Online, which loads the online menu.
		Tap("A");
		World.FinishTransition();
		Assert.Equal(Boot.OnlineMenu, Application.loadedLevel);
	}

	static MenuObjectNetwork Network(string name, int mode, int players)
	{
		MenuObjectNetwork button = new GameObject(name).AddComponent<MenuObjectNetwork>();
		button.setGameMode = mode;
		button.setNumberOfPlayers = players;
		button.connect = true;
		button.transition = GameManager.instance.transition;
		button.activateWithMenuNext = true;
		return button;
	}

	/// <summary>Character select with its online objects: the password, and the host's start for a private room.</summary>
	static void OnlineCharacterSelect()
	{
		CharacterSelectScene.BuildCharacterSelect();
		new GameObject("OnlineAssetsHandler");
		new GameObject("Password").AddComponent<TextMesh>();
		MenuObjectRunbow start = new GameObject("ReadyOnlineKeep").AddComponent<MenuObjectRunbow>();
		start.gameObject.AddComponent<SpriteRenderer>().enabled = false;
		start.playList = new int[0];
		start.activateWithStart = true;
		start.limitedPlayers = true;
		start.request = true;
		start.gameObject.AddComponent<MenuVisibility>().visibleInGameModes = new int[0];
	}

	static void Tap(string button)
	{
		WiiUInput.Press("gamepad", button);
		Engine.Step();
		WiiUInput.Release("gamepad", button);
		Engine.StepSeconds(0.3f);
	}

	static void Right() { Stick(1); }

	static void Left() { Stick(-1); }

	static void Stick(float x)
	{
		WiiUInput.SetGamePadStick(new Vector2(x, 0));
		// Three frames of tilt move the selection one step.
		Engine.Step(3);
		WiiUInput.SetGamePadStick(Vector2.zero);
		Engine.StepSeconds(0.3f);
	}

	static CharacterSelect Slot(int playerNum)
	{
		// Slot objects are numbered from 1, so player number 1 is "Player2".
		return GameObject.Find("Player" + (playerNum + 1)).GetComponent<CharacterSelect>();
	}

	/// <summary>What the remote console's slot streams: its state, colour, costume, previous colour and costume.</summary>
	static void RemoteSlot(PhotonPlayer remote, int playerNum, CharacterSelectStates state)
	{
		// Arguments in stream order: state, colour playerNum, costume 0, then the same again as
		// previous colour and costume.
		PhotonNetwork.ReceiveSerializeView(remote, Slot(playerNum).photonView, (int)state, playerNum, 0, playerNum, 0);
		Engine.StepSeconds(0.5f);
	}

	static PhotonNetwork.SentRpc Sent(string method)
	{
		// The latest RPC of that name, so repeated sends are judged by the last.
		return PhotonNetwork.sentRpcs.Last(rpc => rpc.method == method);
	}

	[Fact]
	public void HostAPrivateRoomARemotePlayerJoinsTheHostStartsAndPlusLeaves()
	{
		ToOnlineMenu();
		Tap("A");
		// Waits up to ten seconds at 60 frames a second for the room.
		Assert.True(Engine.StepUntil(() => NetworkManager.instance, 60 * 10), "no room");
		NetworkManager network = NetworkManager.instance;
		Room room = PhotonNetwork.room;
		Assert.Equal(network.getPassword(), room.name);
		// A private room is named by its four-character password.
		Assert.Equal(4, room.name.Length);
		Assert.Equal("private", room.customProperties["mode"]);
		Assert.Equal("MenuCharacterSelect", Application.loadedLevelName);
		Engine.StepSeconds(2);
		Assert.Equal(CharacterSelectStates.characterSelect, Slot(0).state);

		// The remote console enters the room and its client asks the master for a slot.
		PhotonPlayer remote = PhotonNetwork.AddRemotePlayer("Remote");
		PhotonNetwork.ReceiveRpc(remote, network.photonView, "JoinRoom", remote.ID, 1, "Remote");
		// Seats 0 and 1, host and remote, are taken; seat 2 is still free.
		Assert.Equal(new[] { true, true, false }, NetworkManager.playersInGame.Take(3));
		Assert.Equal(remote.ID, NetworkManager.playersControl[1]);
		Assert.Equal("Remote", NetworkManager.playerNames[1]);
		// The new player's lists go only to the remote.
		Assert.Equal(new object[] { 1, remote.ID, "Remote", 0 }, Sent("AddPlayerToLists").args);
		Assert.Equal(new[] { remote }, Sent("AddPlayerToLists").to);
		RemoteSlot(remote, 1, CharacterSelectStates.characterSelect);

		Tap("A");
		RemoteSlot(remote, 1, CharacterSelectStates.ready);
		PhotonView managers = PhotonView.Get(GameManager.instance);
		PhotonNetwork.ReceiveRpc(remote, managers, "SetReadyPlayers", 1, true);
		Tap("Plus");
		World.FinishTransition();
		Assert.Equal(Boot.GameSettings, Application.loadedLevel);
		// Leaving for game settings closes the room to new players.
		Assert.False(room.open);

		// Taken before A, so the sync time can be measured from the press.
		double pressed = PhotonNetwork.time;
		Tap("A");
		World.FinishTransition();
		int[] playList = GameManager.instance.playList;
		Assert.InRange(Application.loadedLevel, Boot.RunEasy, Boot.RunHard + 4);
		Assert.Equal(playList[0], Application.loadedLevel);
		Assert.Equal(new object[] { playList, 1 }, Sent("SyncPlayList").args);
		PhotonNetwork.SentRpc transition = Sent("CreateTransition");
		Assert.Equal(Application.loadedLevel, transition.args[1]);
		Assert.Equal(new[] { remote }, transition.to);
		double syncTime = (double)transition.args[4];
		Assert.True(syncTime > pressed + 6, "everyone gets time to load");
		// The level loaded only once the sync time had passed.
		Assert.True(PhotonNetwork.time >= syncTime);

		// Plus asks whether to leave; A leaves the room, which the remote keeps, and goes back to the online menu.
		Renderer question = network.disconnectRenderers[0];
		Tap("Plus");
		Assert.True(question.enabled);
		Tap("A");
		World.FinishTransition();
		Assert.Equal(Boot.OnlineMenu, Application.loadedLevel);
		Assert.False(NetworkManager.instance);
		Assert.True(PhotonNetwork.offlineMode);
		Assert.False(question.enabled);
		// The room stays on the server with only the remote in it.
		Assert.Equal(new[] { room }, PhotonNetwork.serverRooms);
		Assert.Equal(1, room.playerCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AFailedConnectionShowsTheErrorBackInTheOnlineMenuAndTheNextPublicSearchFindsARoom()
	{
		ToOnlineMenu();
		Room other = PhotonNetwork.AddLobbyRoom("other", new Hashtable { { "mode", "run" }, { "maxp", 4 }, { "players", 1 } });
		// Every connection fails with a timeout until this is cleared below.
		PhotonNetwork.connectFailure = DisconnectCause.TimeoutDisconnect;
		Right();
		Tap("A");

		// The game retries once, but its own OnDisconnectedFromPhoton turns offline mode back on; after 11 s of trying it gives up.
		World.FinishTransition();
		Assert.Equal(Boot.CharacterSelectScene, Application.loadedLevel);
		// Waits up to 1200 frames, twenty seconds at 60 a second.
		Assert.True(Engine.StepUntil(() => Application.loadedLevel == Boot.OnlineMenu, 60 * 20), "still trying");
		Assert.Equal("connection failed", GameObject.Find("ErrorMessage").GetComponent<TextMesh>().text);
		Assert.True(GameObject.Find("ErrorSprite").GetComponent<Renderer>().enabled);
		// Five seconds later the error sprite is hidden and the menu stays.
		Engine.StepSeconds(5);
		Assert.Equal(Boot.OnlineMenu, Application.loadedLevel);
		Assert.False(NetworkManager.tryingToConnect);
		Assert.True(PhotonNetwork.offlineMode);
		Assert.False(GameObject.Find("ErrorSprite").GetComponent<Renderer>().enabled);

		PhotonNetwork.connectFailure = null;
		Right();
		Tap("A");
		Assert.True(Engine.StepUntil(() => NetworkManager.instance, 60 * 20), "no room");
		Assert.Same(other, PhotonNetwork.room);
		// Joining raised the lobby room's player count from 1 to 2.
		Assert.Equal(2, other.customProperties["players"]);
		PhotonNetwork.SentRpc join = Sent("JoinRoom");
		// JoinRoom carries this console's player ID, one local player and its name, and goes to
		// the master client only.
		Assert.Equal(new object[] { PhotonNetwork.player.ID, 1, NetworkManager.instance.myName }, join.args);
		Assert.Equal(PhotonTargets.MasterClient, join.target);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void APublicKingGameStartsForTwoLocalPlayersAndARemoteOneAndLeavingTwiceReachesTheOnlineMenu()
	{
		WiiUAccountSystemPlugin.EnableParentalControlCheck(false);	// without the console's check the button goes on
		// Re-enabled in finally, so later tests keep the console's check.
		try { ToOnlineMenu(2, 2); }
		finally { WiiUAccountSystemPlugin.EnableParentalControlCheck(true); }
		Levels.BuildAll(Boot.Koth, "Koth", ArenaAndHillTests.BuildHillLevel);
		GameObject runner = Levels.Player();
		runner.AddComponent<PhotonView>();
		// Registered under Prefabs/Player, with a PhotonView for network play.
		Resources.Register("Prefabs/Player", runner);
		// The second local player joins on a Pro Controller.
		WiiUInput.Connect(0, WiiUInput.Kind.Pro);
		Right();
		Tap("A");
		Assert.True(Engine.StepUntil(() => NetworkManager.instance, 60 * 10), "no room");
		PhotonPlayer remote = PhotonNetwork.AddRemotePlayer("Remote");
		PhotonNetwork.ReceiveRpc(remote, NetworkManager.instance.photonView, "JoinRoom", remote.ID, 1, "Remote");

		// The countdown starts best of 5 King levels, drawn without repeats; each console spawns its own runners.
		Assert.True(Engine.StepUntil(() => Application.loadedLevelName.StartsWith("Koth"), 60 * 30), "no King level");
		int[] playList = GameManager.instance.playList;
		// All five King scenes, Koth to Koth + 4, each appear in the playlist.
		Assert.Equal(5, playList.Distinct().Count(level => level >= Boot.Koth && level <= Boot.Koth + 4));
		// Only the two local runners exist before the remote's.
		Assert.Equal(new[] { 0, 1 }, Object.FindObjectsOfType<MovementController>().Select(mc => mc.playerNum).OrderBy(n => n));
		PhotonView theirs = ((GameObject)Object.Instantiate(runner)).GetComponent<PhotonView>();	// the remote console's runner
		// A player's view IDs start at its ID × MAX_VIEW_IDS, so + 1 makes this runner's view the
		// remote's.
		theirs.viewID = remote.ID * PhotonNetwork.MAX_VIEW_IDS + 1;
		// The remote's runner takes player number 2, after the two local runners 0 and 1.
		PhotonNetwork.ReceiveRpc(remote, theirs, "SyncPlayerNum", 2, false);
		World.FinishTransition();
		Levels.WaitForGo();
		Assert.StartsWith("Koth", Application.loadedLevelName);

		// Leaving from the level, then from the next room's character select (B held), reaches the online menu each time.
		Tap("Plus");
		Tap("A");
		World.FinishTransition();
		Assert.Equal(Boot.OnlineMenu, Application.loadedLevel);
		Right();
		Tap("A");
		Assert.True(Engine.StepUntil(() => NetworkManager.instance, 60 * 10), "no second room");
		WiiUInput.Press("gamepad", "B");
		Engine.StepSeconds(1.5f);
		WiiUInput.Release("gamepad", "B");
		Tap("A");
		World.FinishTransition();
		Assert.Equal(Boot.OnlineMenu, Application.loadedLevel);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void JoiningAPrivateRoomWhoseSeatsAreTakenShowsTheErrorBackInTheOnlineMenu()
	{
		ToOnlineMenu();
		// Three remote consoles hold all nine seats of room "1234"; its connections alone would leave room for more.
		Room full = PhotonNetwork.AddLobbyRoom("1234", new Hashtable { { "mode", "private" }, { "maxp", 0 }, { "players", 9 } }, remotePlayers: 3);
		Left();
		Tap("A");
		// The keyboard's text and done flag submit the password, which is what connects.
		TouchScreenKeyboard.current.text = "1234";
		TouchScreenKeyboard.current.done = true;
		Engine.Step();

		// The search tries for 5 s, then gives up without joining.
		World.FinishTransition();
		Assert.Equal(Boot.CharacterSelectScene, Application.loadedLevel);
		Assert.True(Engine.StepUntil(() => Application.loadedLevel == Boot.OnlineMenu, 60 * 20), "not back in the online menu");
		Assert.Equal("room full or unavailable", GameObject.Find("ErrorMessage").GetComponent<TextMesh>().text);
		Assert.False(NetworkManager.instance);
		// The three remote consoles are still the only ones in the room.
		Assert.Equal(3, full.playerCount);
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Empty(Engine.Errors);
	}
}
