// Stand-in for Photon PUN 1.51's PhotonNetwork. Offline mode as PUN has it (a local room at once, this client is
// master, callbacks sent synchronously). Online it talks to an in-process room service on this machine: connect,
// lobby, rooms with properties and a room list; its answers come as PUN's callbacks, in PUN's order, on a later
// frame. Tests may add remote players, list rooms in the lobby, fail the connection and read the RPCs sent.
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;

	enum State { Disconnected, Connecting, Connected, Disconnecting }

	// One RPC as it went out over the network (online only); to = the remote players it reached.
	public class SentRpc
	{
		public PhotonView view;
		public int viewID;
		public string method;
		public PhotonTargets target;
		public object[] args;
		public PhotonPlayer[] to;
		public override string ToString() { return method + "(" + string.Join(", ", Array.ConvertAll(args, a => "" + a)) + ") -> " + target + " [" + to.Length + "]"; }
	}

	struct Pending
	{
		public int frame;
		public Action action;
	}

	static bool offline;
	static State state;
	static bool busy;
	static bool inLobby;
	static Room current;
	static PhotonPlayer local = new PhotonPlayer(true, -1, "");
	static PhotonPlayer offlineMaster;
	static int lastViewSubId;
	static readonly List<Room> rooms = new List<Room>();
	static readonly List<Pending> pending = new List<Pending>();
	static GameObject pump;

	static PhotonNetwork()
	{
		Engine.resetting += Reset;
	}

	public static bool autoJoinLobby = true;
	// While set, every connection attempt fails with this cause (OnFailedToConnectToPhoton, OnDisconnectedFromPhoton).
	public static DisconnectCause? connectFailure;
	public static readonly List<SentRpc> sentRpcs = new List<SentRpc>();

	// Back to a fresh start (Engine.Reset calls it): offline mode off, disconnected, no rooms, nothing pending, the
	// RPC log empty.
	public static void Reset()
	{
		offline = false;
		state = State.Disconnected;
		busy = inLobby = false;
		current = null;
		local = new PhotonPlayer(true, -1, "");
		offlineMaster = null;
		lastViewSubId = 0;
		rooms.Clear();
		pending.Clear();
		sentRpcs.Clear();
		autoJoinLobby = true;
		connectFailure = null;
	}

	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline)
				return;
			if (value && state == State.Connected)
			{
				Debug.Log("Can't start OFFLINE mode while connected!");
				return;
			}
			offline = value;
			state = State.Disconnected;
			busy = inLobby = false;
			current = null;
			pending.Clear();
			if (value)
			{
				local.id = 1;
				offlineMaster = local;
				Engine.Broadcast("OnConnectedToMaster");
			}
			else
			{
				local.id = -1;
				offlineMaster = null;
			}
		}
	}

	public static bool connected { get { return offline || state == State.Connected; } }
	public static bool connectedAndReady { get { return offline || (state == State.Connected && !busy); } }
	public static bool insideLobby { get { return !offline && inLobby; } }
	public static Room room { get { return current; } }
	public static PhotonPlayer player { get { return local; } }

	public static PhotonPlayer masterClient
	{
		get { return offline ? offlineMaster : current != null ? current.Player(current.masterId) : null; }
	}

	public static bool isMasterClient { get { return offline || (current != null && masterClient == local); } }

	public static PhotonPlayer[] playerList
	{
		get { return !offline && current != null ? current.players.ToArray() : new PhotonPlayer[] { local }; }
	}

	// A real-time clock that ignores Time.timeScale: the engine's unscaled simulated clock, so runs are repeatable.
	public static double time { get { return Time.realtimeSinceStartup; } }

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (offline)
		{
			Debug.Log("ConnectUsingSettings() disabled the offline mode. No longer offline.");
			offlineMode = false;
		}
		if (state != State.Disconnected)
		{
			Debug.Log("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
			return false;
		}
		state = State.Connecting;
		Later(() =>
		{
			if (connectFailure != null)
			{
				state = State.Disconnected;
				Engine.Broadcast("OnFailedToConnectToPhoton", connectFailure.Value);
				Engine.Broadcast("OnDisconnectedFromPhoton");
				return;
			}
			state = State.Connected;
			Engine.Broadcast("OnConnectedToPhoton");
			ToMaster();
		});
		return true;
	}

	// On the master server: into the lobby if autoJoinLobby, else OnConnectedToMaster.
	static void ToMaster()
	{
		if (autoJoinLobby)
			EnterLobby();
		else
			Engine.Broadcast("OnConnectedToMaster");
	}

	static void EnterLobby()
	{
		inLobby = true;
		Engine.Broadcast("OnJoinedLobby");
		Engine.Broadcast("OnReceivedRoomListUpdate");
	}

	public static void Disconnect()
	{
		if (offline)
		{
			offline = false;
			current = null;
			local.id = -1;
			offlineMaster = null;
			pending.Clear();
			Engine.Broadcast("OnDisconnectedFromPhoton");
			return;
		}
		if (state == State.Disconnected || state == State.Disconnecting)
			return;
		pending.Clear();
		state = State.Disconnecting;
		Later(() => Drop(null));
	}

	// Test call: the established connection breaks (OnConnectionFail(cause), OnDisconnectedFromPhoton) on a later frame.
	public static void FailConnection(DisconnectCause cause)
	{
		if (!offline && state == State.Connected)
			Later(() => Drop(cause));
	}

	static void Drop(DisconnectCause? cause)
	{
		bool wasInRoom = current != null;
		LeaveCurrent();
		pending.Clear();
		state = State.Disconnected;
		busy = inLobby = false;
		if (cause != null)
			Engine.Broadcast("OnConnectionFail", cause.Value);
		else if (wasInRoom)
			Engine.Broadcast("OnLeftRoom");
		Engine.Broadcast("OnDisconnectedFromPhoton");
	}

	public static bool JoinLobby() { return JoinLobby(null); }

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (offline || !Ready("JoinLobby"))
			return false;
		Operation(EnterLobby);
		return true;
	}

	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		if (insideLobby)
			foreach (Room r in rooms)
				if (r.visibleField)
					list.Add(r.Listing());
		return list.ToArray();
	}

	public static bool CreateRoom(string roomName)
	{
		return CreateRoom(roomName, new RoomOptions(), null);
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (offline)
			return OfflineRoom(roomName, roomOptions, true);
		if (!Ready("CreateRoom"))
			return false;
		Operation(() =>
		{
			if (!string.IsNullOrEmpty(roomName) && rooms.Exists(r => r.nameField == roomName))
			{
				Engine.Broadcast("OnPhotonCreateRoomFailed");
				return;
			}
			Room made = new Room(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, roomOptions);
			rooms.Add(made);
			Enter(made);
			Engine.Broadcast("OnCreatedRoom");
			Engine.Broadcast("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (offline)
			return OfflineRoom(roomName, null, false);
		if (!Ready("JoinRoom"))
			return false;
		Operation(() =>
		{
			Room found = rooms.Find(r => r.nameField == roomName);
			if (found == null || !found.openField || Full(found))
				Engine.Broadcast("OnPhotonJoinRoomFailed");
			else
				Join(found);
		});
		return true;
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (offline)
			return OfflineRoom("offline room", null, false);
		if (!Ready("JoinRandomRoom"))
			return false;
		Operation(() =>
		{
			Room found = rooms.Find(r => r.openField && r.visibleField && !Full(r) && (expectedMaxPlayers == 0 || r.maxPlayersField == expectedMaxPlayers) && Matches(r, expectedCustomRoomProperties));
			if (found == null)
				Engine.Broadcast("OnPhotonRandomJoinFailed");
			else
				Join(found);
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (offline)
		{
			current = null;
			Engine.Broadcast("OnLeftRoom");
			return true;
		}
		if (current == null || state != State.Connected)
		{
			Debug.Log("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
			return false;
		}
		Operation(() =>
		{
			LeaveCurrent();
			Engine.Broadcast("OnLeftRoom");
			ToMaster();
		});
		return true;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		if (!connected)
		{
			Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
			return null;
		}
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null)
		{
			Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		if (prefab.GetComponent<PhotonView>() == null)
		{
			Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Prefab must have a PhotonView component.");
			return null;
		}
		// As PUN: the prefab's views get their new IDs (and so their owner) before the copy, and lose them after.
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>();
		int[] saved = new int[views.Length];
		for (int i = 0; i < views.Length; i++)
		{
			saved[i] = views[i].viewIdField;
			views[i].viewID = AllocateViewID();
		}
		GameObject made = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		for (int i = 0; i < views.Length; i++)
			views[i].viewID = saved[i];
		Engine.SendMessage(made, "OnPhotonInstantiate", new PhotonMessageInfo(local, time, made.GetComponent<PhotonView>()));
		return made;
	}

	static int AllocateViewID()
	{
		HashSet<int> used = new HashSet<int>();
		foreach (PhotonView view in Engine.Live<PhotonView>())
			used.Add(view.viewIdField);
		for (int i = 0; i < MAX_VIEW_IDS - 1; i++)
		{
			lastViewSubId = lastViewSubId % (MAX_VIEW_IDS - 1) + 1;
			int id = local.id * MAX_VIEW_IDS + lastViewSubId;
			if (!used.Contains(id))
				return id;
		}
		Debug.Log("AllocateViewID() failed. User " + local.id + " is out of subIds, as all viewIDs are used.");
		return 0;
	}

	// PUN's routing: All and AllBuffered run here at once, MasterClient here if this client is master, Others go
	// only to the remote players. Online, what goes out is logged in sentRpcs.
	internal static void SendRpc(PhotonView view, string methodName, PhotonTargets target, object[] args)
	{
		if (!connected)
		{
			Debug.Log("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
			return;
		}
		if (current == null)
		{
			Debug.Log("Cannot send RPCs in Lobby! RPC dropped.");
			return;
		}
		bool here = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && (target != PhotonTargets.MasterClient || isMasterClient);
		if (!offline)
		{
			List<PhotonPlayer> to = new List<PhotonPlayer>();
			foreach (PhotonPlayer p in current.players)
				if (!p.isLocal && (target != PhotonTargets.MasterClient || p.id == current.masterId))
					to.Add(p);
			sentRpcs.Add(new SentRpc { view = view, viewID = view.viewIdField, method = methodName, target = target, args = args, to = to.ToArray() });
		}
		if (here)
			view.Execute(methodName, args, local);
	}

	// Test call: an RPC arrives from a remote player and runs on the given view now.
	public static void ReceiveRpc(PhotonPlayer sender, PhotonView view, string methodName, params object[] args)
	{
		view.Execute(methodName, args ?? new object[0], sender);
	}

	// Test call: a remote player's stream for a view arrives; every script of the view's object that serializes reads it.
	public static void ReceiveSerializeView(PhotonPlayer sender, PhotonView view, params object[] data)
	{
		PhotonMessageInfo info = new PhotonMessageInfo(sender, time, view);
		foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
		{
			System.Reflection.MethodInfo read = behaviour.GetType().GetMethod("OnPhotonSerializeView", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
			if (read != null)
				read.Invoke(behaviour, new object[] { new PhotonStream(false, data), info });
		}
	}

	// Test call: a remote player enters the room this client is in (OnPhotonPlayerConnected on a later frame).
	public static PhotonPlayer AddRemotePlayer(string name)
	{
		if (offline || current == null)
			throw new InvalidOperationException("AddRemotePlayer needs an online room (offline: " + offline + ")");
		PhotonPlayer remote = new PhotonPlayer(false, current.nextActorId++, name);
		current.players.Add(remote);
		Later(() => Engine.Broadcast("OnPhotonPlayerConnected", remote));
		return remote;
	}

	// Test call: a remote player leaves; if it was master, the lowest remaining ID takes over (OnMasterClientSwitched).
	public static void RemoveRemotePlayer(PhotonPlayer remote)
	{
		if (current == null || !current.players.Remove(remote))
			return;
		bool switched = remote.id == current.masterId;
		if (switched)
			NewMaster(current);
		PhotonPlayer master = masterClient;
		Later(() =>
		{
			Engine.Broadcast("OnPhotonPlayerDisconnected", remote);
			if (switched)
				Engine.Broadcast("OnMasterClientSwitched", master);
		});
	}

	// Test call: a room held by remote players is listed in the lobby (its properties all listed there).
	public static Room AddLobbyRoom(string name, Hashtable customProperties, int remotePlayers = 1, int maxPlayers = 9)
	{
		RoomOptions options = new RoomOptions { maxPlayers = maxPlayers, customRoomProperties = customProperties };
		List<string> listed = new List<string>();
		if (customProperties != null)
			foreach (object key in customProperties.Keys)
				listed.Add("" + key);
		options.customRoomPropertiesForLobby = listed.ToArray();
		Room made = new Room(name, options);
		for (int i = 0; i < remotePlayers; i++)
			made.players.Add(new PhotonPlayer(false, made.nextActorId++, "Remote" + (i + 1)));
		made.masterId = 1;
		rooms.Add(made);
		return made;
	}

	// The rooms the service holds (the test's and this client's).
	public static Room[] serverRooms { get { return rooms.ToArray(); } }

	static bool OfflineRoom(string roomName, RoomOptions options, bool created)
	{
		if (current != null)
		{
			Debug.Log((created ? "CreateRoom" : "JoinRoom") + " failed. In offline mode you still have to leave a room to enter another.");
			return false;
		}
		current = new Room(roomName, options);
		current.players.Add(local);
		local.id = 1;
		current.masterId = 1;
		offlineMaster = local;
		if (created)
			Engine.Broadcast("OnCreatedRoom");
		Engine.Broadcast("OnJoinedRoom");
		return true;
	}

	static bool Ready(string operation)
	{
		if (state == State.Connected && !busy && current == null)
			return true;
		Debug.Log(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
		return false;
	}

	static bool Full(Room r) { return r.maxPlayersField > 0 && r.players.Count >= r.maxPlayersField; }

	static bool Matches(Room r, Hashtable filter)
	{
		if (filter == null)
			return true;
		RoomInfo listed = r.Listing();
		foreach (KeyValuePair<object, object> pair in filter)
			if (!listed.customPropertiesField.ContainsKey(pair.Key) || !Equals(listed.customPropertiesField[pair.Key], pair.Value))
				return false;
		return true;
	}

	static void Enter(Room r)
	{
		inLobby = false;
		local.id = r.nextActorId++;
		r.players.Add(local);
		if (r.Player(r.masterId) == null)
			r.masterId = local.id;
		current = r;
	}

	static void Join(Room r)
	{
		Enter(r);
		Engine.Broadcast("OnJoinedRoom");
	}

	static void NewMaster(Room r)
	{
		r.masterId = 0;
		foreach (PhotonPlayer p in r.players)
			if (r.masterId == 0 || p.id < r.masterId)
				r.masterId = p.id;
	}

	// This client leaves the room it is in; an empty room closes, else the lowest remaining ID becomes master.
	static void LeaveCurrent()
	{
		if (current == null)
			return;
		current.players.Remove(local);
		if (current.players.Count == 0)
			rooms.Remove(current);
		else if (current.masterId == local.id)
			NewMaster(current);
		current = null;
		local.id = -1;
	}

	// An operation sent to the service: no other may start until its answer comes, on a later frame.
	static void Operation(Action answer)
	{
		busy = true;
		Later(() =>
		{
			busy = false;
			answer();
		});
	}

	static void Later(Action action)
	{
		if (!pump)
		{
			pump = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(pump);
			pump.AddComponent<PhotonHandler>();
		}
		pending.Add(new Pending { frame = Time.frameCount, action = action });
	}

	// Runs, once a frame, what was queued on an earlier frame.
	internal static void Dispatch()
	{
		while (pending.Count > 0 && pending[0].frame < Time.frameCount)
		{
			Action action = pending[0].action;
			pending.RemoveAt(0);
			action();
		}
	}
}

// PUN's hidden "PhotonMono" object: delivers the room service's answers each frame.
class PhotonHandler : UnityEngine.MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.Dispatch();
	}
}
