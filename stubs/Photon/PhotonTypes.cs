// Stand-in for Photon PUN 1.51's plain types: PhotonTargets, DisconnectCause, LobbyType, TypedLobby, RoomOptions,
// RoomInfo, Room, PhotonPlayer, PhotonStream, PhotonMessageInfo, the [RPC] attribute, ExitGames.Client.Photon.Hashtable
// and PUN's IDictionary extensions (Merge).
using System;
using System.Collections;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace UnityEngine
{
	// PUN on Wii U supplies the [RPC] attribute itself.
	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute
	{
	}
}

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		// As Photon's: a missing key reads as null.
		public new object this[object key]
		{
			get
			{
				object value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}
	}
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum DisconnectCause
{
	ExceptionOnConnect = 1023,
	SecurityExceptionOnConnect = 1022,
	TimeoutDisconnect = 1040,
	DisconnectByClientTimeout = 1040,
	InternalReceiveException = 1039,
	DisconnectByServer = 1041,
	DisconnectByServerTimeout = 1041,
	DisconnectByServerUserLimit = 1042,
	DisconnectByServerLogic = 1043,
	Exception = 1026,
	InvalidRegion = 32756,
	MaxCcuReached = 32757,
	InvalidAuthentication = 32767,
	AuthenticationTicketExpired = 32753,
}

public enum LobbyType : byte { Default = 0, SqlLobby = 2 }

public class TypedLobby
{
	public string Name;
	public LobbyType Type;

	public TypedLobby() { Name = string.Empty; }
	public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public int maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby = new string[0];
}

// A room as listed in the lobby (PhotonNetwork.GetRoomList gives snapshots).
public class RoomInfo
{
	internal string nameField;
	internal int playerCountField;
	internal int maxPlayersField;
	internal bool openField = true;
	internal bool visibleField = true;
	internal Hashtable customPropertiesField = new Hashtable();

	public string name { get { return nameField; } }
	public virtual int playerCount { get { return playerCountField; } }
	public int maxPlayers { get { return maxPlayersField; } }
	public bool open { get { return openField; } }
	public bool visible { get { return visibleField; } }
	public Hashtable customProperties { get { return customPropertiesField; } }
	public override string ToString() { return "Room '" + nameField + "' " + playerCount + "/" + maxPlayersField + (openField ? "" : " closed"); }
}

// The room this client is in. The in-process room service keeps the same object, so what is set here is what the
// lobby and the other (test) players see.
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal string[] lobbyProperties = new string[0];
	internal int masterId;
	internal int nextActorId = 1;

	internal Room(string roomName, RoomOptions options)
	{
		nameField = roomName;
		if (options == null)
			return;
		openField = options.isOpen;
		visibleField = options.isVisible;
		maxPlayersField = options.maxPlayers;
		if (options.customRoomPropertiesForLobby != null)
			lobbyProperties = options.customRoomPropertiesForLobby;
		if (options.customRoomProperties != null)
			SetCustomProperties(options.customRoomProperties);
	}

	public override int playerCount { get { return players.Count; } }
	/// <summary>
	/// Unlike PUN, which sends a changed open or visible flag to the server as a room property,
	/// these setters only set the field on the shared room object, which GetRoomList, JoinRoom and
	/// JoinRandomRoom then read directly.
	/// </summary>
	public new bool open { get { return openField; } set { openField = value; } }
	public new bool visible { get { return visibleField; } set { visibleField = value; } }
	public string[] propertiesListedInLobby { get { return lobbyProperties; } }

	/// <summary>
	/// Unlike PUN, which also sends the change to the server and raises
	/// OnPhotonCustomRoomPropertiesChanged, this stub only updates the table on the shared room
	/// object, so the lobby listing sees the change at once and no callback is sent.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null)
			return;
		// As PUN: string keys only; the room's own table (the game passes it back) is left as it is.
		if (!ReferenceEquals(propertiesToSet, customPropertiesField))
			foreach (KeyValuePair<object, object> pair in propertiesToSet)
				if (pair.Key is string)
					customPropertiesField[pair.Key] = pair.Value;
		List<object> nulls = new List<object>();
		foreach (KeyValuePair<object, object> pair in customPropertiesField)
			if (pair.Value == null)
				nulls.Add(pair.Key);
		foreach (object key in nulls)
			customPropertiesField.Remove(key);
	}

	internal PhotonPlayer Player(int id) { return players.Find(p => p.ID == id); }

	internal RoomInfo Listing()
	{
		RoomInfo info = new RoomInfo { nameField = nameField, playerCountField = players.Count, maxPlayersField = maxPlayersField, openField = openField, visibleField = visibleField };
		foreach (string key in lobbyProperties)
			if (customPropertiesField.ContainsKey(key))
				info.customPropertiesField[key] = customPropertiesField[key];
		return info;
	}
}

public class PhotonPlayer
{
	internal int id;
	public readonly bool isLocal;
	public string name;

	internal PhotonPlayer(bool isLocal, int id, string name)
	{
		this.isLocal = isLocal;
		this.id = id;
		this.name = name;
	}

	public int ID { get { return id; } }
	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }
	public override string ToString() { return "#" + id + " '" + name + "'" + (isLocal ? " (local)" : ""); }
}

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
	{
		sender = player;
		this.timestamp = timestamp;
		photonView = view;
	}
}

public class PhotonStream
{
	readonly bool write;
	readonly List<object> data;
	int current;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return write; } }
	public bool isReading { get { return !write; } }
	public int Count { get { return data.Count; } }

	public void SendNext(object obj)
	{
		if (!write)
		{
			UnityEngine.Debug.Log("Error: you cannot write/send to a stream that is in reading mode");
			return;
		}
		// On the wire an enum travels as its underlying integer.
		if (obj is Enum)
			obj = Convert.ChangeType(obj, Enum.GetUnderlyingType(obj.GetType()));
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (write)
		{
			UnityEngine.Debug.Log("Error: you cannot read this stream that you are writing!");
			return null;
		}
		return data[current++];
	}

	public object[] ToArray() { return data.ToArray(); }
}

public static class Extensions
{
	public static void Merge(this IDictionary target, IDictionary addHash)
	{
		if (addHash == null || target.Equals(addHash))
			return;
		foreach (object key in addHash.Keys)
			target[key] = addHash[key];
	}
}
