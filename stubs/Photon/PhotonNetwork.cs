// Stand-in for PUN classic's PhotonNetwork: no network, one in-process "cloud" holding the rooms
// this client creates and the rooms a test or the host adds for remote players. Operations take
// effect on the next frame (the round trip), and PUN's callbacks (OnJoinedLobby, OnJoinedRoom, ...)
// then go to every MonoBehaviour in the scene that defines them, through a hidden MonoBehaviour
// kept with DontDestroyOnLoad. Remote players run no code here: they come and go, and send RPCs,
// only through the stand-in extras at the end (a test's or the host's own calls).
// All regions share the one cloud.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
	class Pending
	{
		public int frame;
		public float time;
		public Action action;
	}

	static readonly List<Room> sRooms = new List<Room>();
	static readonly List<Pending> sQueue = new List<Pending>();
	static PhotonPlayer sLocal = new PhotonPlayer("", true, -1);
	static Room sRoom;
	static bool sConnected;
	static bool sConnecting;
	static bool sInsideLobby;
	static CloudRegionCode sRegion = CloudRegionCode.none;
	static float sRoundTrip;
	static PhotonHandler sHandler;

	// With autoJoinLobby (PUN's default) a connection ends in the lobby (OnJoinedLobby), else on the
	// master server (OnConnectedToMaster).
	public static bool autoJoinLobby = true;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;

	// Filled by FindFriends (null before).
	public static List<FriendInfo> Friends { get; private set; }

	//--- State

	public static bool connected
	{
		get { return sConnected; }
	}

	public static bool connecting
	{
		get { return sConnecting; }
	}

	public static bool inRoom
	{
		get { return sRoom != null; }
	}

	public static Room room
	{
		get { return sRoom; }
	}

	public static CloudRegionCode CloudRegion
	{
		get { return sRegion; }
	}

	public static PhotonPlayer player
	{
		get { return sLocal; }
	}

	public static string playerName
	{
		get { return sLocal.name; }
		set { sLocal.name = value; }
	}

	// The room's players ordered by ID (outside a room: the local player alone).
	public static PhotonPlayer[] playerList
	{
		get
		{
			if (sRoom == null)
			{
				return new PhotonPlayer[] { sLocal };
			}
			List<PhotonPlayer> list = new List<PhotonPlayer>(sRoom.players);
			list.Sort((a, b) => a.ID.CompareTo(b.ID));
			return list.ToArray();
		}
	}

	public static PhotonPlayer[] otherPlayers
	{
		get { return Array.FindAll(playerList, p => !p.IsLocal); }
	}

	public static PhotonPlayer masterClient
	{
		get { return sRoom == null ? null : sRoom.players.Find(p => p.ID == sRoom.masterId); }
	}

	public static bool isMasterClient
	{
		get { return sRoom != null && sRoom.masterId == sLocal.ID; }
	}

	public static int countOfRooms
	{
		get { return sConnected ? sRooms.Count : 0; }
	}

	public static int countOfPlayersInRooms
	{
		get
		{
			int count = 0;
			if (sConnected)
			{
				foreach (Room aRoom in sRooms)
				{
					count += aRoom.playerCount;
				}
			}
			return count;
		}
	}

	public static int countOfPlayers
	{
		get { return sConnected ? countOfPlayersInRooms + (sRoom == null ? 1 : 0) + LobbyPlayers.Count : 0; }
	}

	// Round trip of the last operation, in ms: in-process it is one frame.
	public static int GetPing()
	{
		return sConnected ? Mathf.RoundToInt(sRoundTrip * 1000) : 0;
	}

	// The lobby's list: the visible rooms, with their lobby-listed properties.
	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		if (sConnected && (sInsideLobby || sRoom != null))
		{
			foreach (Room aRoom in sRooms)
			{
				if (aRoom.visible)
				{
					list.Add(aRoom.ToLobbyInfo());
				}
			}
		}
		return list.ToArray();
	}

	//--- Connection

	// CloudRegionCode.none picks the best region: they are all the same cloud here, so eu.
	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
	{
		if (sConnected || sConnecting)
		{
			Debug.LogWarning("PhotonNetwork: connect refused, already connected or connecting.");
			return false;
		}
		sConnecting = true;
		Enqueue(() =>
		{
			if (!sConnecting)
			{
				return;
			}
			sConnecting = false;
			sConnected = true;
			sRegion = region == CloudRegionCode.none ? CloudRegionCode.eu : region;
			EnterMaster();
		});
		return true;
	}

	// Takes effect at once (so a new connect may follow); OnLeftRoom and OnDisconnectedFromPhoton come next frame.
	public static void Disconnect()
	{
		if (!sConnected && !sConnecting)
		{
			return;
		}
		bool wasInRoom = sRoom != null;
		if (wasInRoom)
		{
			LeaveCurrentRoom();
		}
		sConnected = false;
		sConnecting = false;
		sInsideLobby = false;
		sRegion = CloudRegionCode.none;
		Enqueue(() =>
		{
			if (wasInRoom)
			{
				Dispatch("OnLeftRoom", null);
			}
			Dispatch("OnDisconnectedFromPhoton", null);
		});
	}

	public static bool JoinLobby()
	{
		if (!sConnected || sRoom != null || sInsideLobby)
		{
			Debug.LogWarning("PhotonNetwork: JoinLobby needs a connection, outside the lobby and rooms.");
			return false;
		}
		Enqueue(() =>
		{
			if (sConnected && sRoom == null && !sInsideLobby)
			{
				JoinLobbyNow();
			}
		});
		return true;
	}

	static void JoinLobbyNow()
	{
		sInsideLobby = true;
		Dispatch("OnJoinedLobby", null);
		Dispatch("OnReceivedRoomListUpdate", null);
	}

	static void EnterMaster()
	{
		if (autoJoinLobby)
		{
			JoinLobbyNow();
		}
		else
		{
			Dispatch("OnConnectedToMaster", null);
		}
	}

	//--- Rooms

	// A null name lets the cloud name the room. OnCreatedRoom then OnJoinedRoom, or OnPhotonCreateRoomFailed.
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!ReadyForRoom("CreateRoom"))
		{
			return false;
		}
		RoomOptions options = roomOptions ?? new RoomOptions();
		Enqueue(() =>
		{
			if (!sConnected || sRoom != null)
			{
				return;
			}
			string name = roomName ?? Guid.NewGuid().ToString();
			if (FindRoom(name) != null)
			{
				Dispatch("OnPhotonCreateRoomFailed", new object[] { new object[] { (short)32766, "A game with the specified id already exist." } });
				return;
			}
			Room created = new Room(name, options.maxPlayers, options.isOpen, options.isVisible, options.customRoomProperties,
				options.customRoomPropertiesForLobby ?? new string[0]);
			sRooms.Add(created);
			EnterRoom(created);
			Dispatch("OnCreatedRoom", null);
			Dispatch("OnJoinedRoom", null);
		});
		return true;
	}

	// OnJoinedRoom, or OnPhotonJoinRoomFailed if the room is missing, closed or full.
	public static bool JoinRoom(string roomName)
	{
		if (!ReadyForRoom("JoinRoom"))
		{
			return false;
		}
		Enqueue(() =>
		{
			if (!sConnected || sRoom != null)
			{
				return;
			}
			Room target = FindRoom(roomName);
			if (target == null || !target.open || target.IsFull)
			{
				short code = (short)(target == null ? 32758 : !target.open ? 32764 : 32765);
				string message = target == null ? "Game does not exist" : !target.open ? "Game closed" : "Game full";
				Dispatch("OnPhotonJoinRoomFailed", new object[] { new object[] { code, message } });
				return;
			}
			EnterRoom(target);
			Dispatch("OnJoinedRoom", null);
		});
		return true;
	}

	public static bool JoinRandomRoom()
	{
		return JoinRandomRoom(null, 0);
	}

	// Joins the oldest visible, open room with space whose lobby-listed properties hold every expected
	// value (and whose maxPlayers is the expected one, unless 0); else OnPhotonRandomJoinFailed.
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!ReadyForRoom("JoinRandomRoom"))
		{
			return false;
		}
		Enqueue(() =>
		{
			if (!sConnected || sRoom != null)
			{
				return;
			}
			Room target = sRooms.Find(r => r.Matches(expectedCustomRoomProperties, expectedMaxPlayers));
			if (target == null)
			{
				Dispatch("OnPhotonRandomJoinFailed", new object[] { new object[] { (short)32760, "No match found" } });
				return;
			}
			EnterRoom(target);
			Dispatch("OnJoinedRoom", null);
		});
		return true;
	}

	// OnLeftRoom, then back to the lobby (or master) as after connecting.
	public static bool LeaveRoom()
	{
		if (sRoom == null)
		{
			Debug.LogWarning("PhotonNetwork: LeaveRoom outside a room.");
			return false;
		}
		Enqueue(() =>
		{
			if (sRoom == null)
			{
				return;
			}
			LeaveCurrentRoom();
			Dispatch("OnLeftRoom", null);
			EnterMaster();
		});
		return true;
	}

	static bool ReadyForRoom(string aOperation)
	{
		if (!sConnected || sRoom != null)
		{
			Debug.LogError("PhotonNetwork: " + aOperation + " needs a connection and no current room.");
			return false;
		}
		return true;
	}

	static Room FindRoom(string aName)
	{
		return sRooms.Find(r => r.name == aName);
	}

	static void EnterRoom(Room aRoom)
	{
		sInsideLobby = false;
		aRoom.AddPlayer(sLocal);
		sRoom = aRoom;
	}

	// Leaves the room (dropped when nobody is left).
	static void LeaveCurrentRoom()
	{
		Room left = sRoom;
		sRoom = null;
		left.RemovePlayer(sLocal);
		if (left.playerCount == 0)
		{
			sRooms.Remove(left);
		}
		sLocal.ID = -1;
	}

	//--- Friends

	// Friends: online when in a room of the cloud (with its name) or when it is this client.
	public static bool FindFriends(string[] friendsToFind)
	{
		if (!sConnected)
		{
			return false;
		}
		Enqueue(() =>
		{
			List<FriendInfo> list = new List<FriendInfo>();
			foreach (string name in friendsToFind)
			{
				Room where = sRooms.Find(r => r.players.Exists(p => p.name == name));
				list.Add(new FriendInfo
				{
					Name = name,
					IsOnline = where != null || (sConnected && name == sLocal.name),
					Room = where != null ? where.name : ""
				});
			}
			Friends = list;
			Dispatch("OnUpdatedFriendList", null);
		});
		return true;
	}

	//--- RPCs

	// Runs here for the targets that include this client (at once, or next frame when via the server);
	// the part for remote players is recorded in SentRpcs.
	internal static void SendRpc(PhotonView aView, string aMethod, PhotonTargets aTarget, PhotonPlayer aPlayer, object[] aArgs)
	{
		if (sRoom == null)
		{
			Debug.LogWarning("PhotonNetwork: RPC " + aMethod + " outside a room is not sent.");
			return;
		}
		bool local;
		List<PhotonPlayer> remotes = new List<PhotonPlayer>();
		if (aPlayer != null)
		{
			local = aPlayer.IsLocal;
			if (!local)
			{
				remotes.Add(aPlayer);
			}
		}
		else if (aTarget == PhotonTargets.MasterClient)
		{
			local = isMasterClient;
			if (!local && masterClient != null)
			{
				remotes.Add(masterClient);
			}
		}
		else
		{
			local = aTarget != PhotonTargets.Others && aTarget != PhotonTargets.OthersBuffered;
			remotes.AddRange(otherPlayers);
		}
		if (remotes.Count > 0)
		{
			if (SentRpcs.Count >= 1000)
			{
				SentRpcs.RemoveAt(0);
			}
			SentRpcs.Add(new RemoteRpc { View = aView, Method = aMethod, Args = aArgs, To = remotes.ToArray() });
		}
		if (!local)
		{
			return;
		}
		if (aTarget == PhotonTargets.AllViaServer || aTarget == PhotonTargets.AllBufferedViaServer)
		{
			Enqueue(() => ExecuteRpc(aView, aMethod, aArgs, sLocal));
		}
		else
		{
			ExecuteRpc(aView, aMethod, aArgs, sLocal);
		}
	}

	// Calls the [PunRPC] methods named aMethod on the view's GameObject whose parameters fit the
	// arguments (plus a last PhotonMessageInfo, if declared).
	static void ExecuteRpc(PhotonView aView, string aMethod, object[] aArgs, PhotonPlayer aSender)
	{
		if (aView == null)
		{
			return;
		}
		object[] args = aArgs ?? new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour behaviour in aView.GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.Name != aMethod || !method.IsDefined(typeof(PunRPC), true))
				{
					continue;
				}
				object[] callArgs = FitArguments(method.GetParameters(), args, new PhotonMessageInfo(aSender, aView));
				if (callArgs == null)
				{
					continue;
				}
				found = true;
				try
				{
					method.Invoke(behaviour, callArgs);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
		if (!found)
		{
			Debug.LogError("PhotonView ID " + aView.viewID + " has no [PunRPC] method " + aMethod + " taking " + args.Length + " fitting arguments.");
		}
	}

	static object[] FitArguments(ParameterInfo[] aParameters, object[] aArgs, PhotonMessageInfo aInfo)
	{
		int count = aArgs.Length;
		bool withInfo = aParameters.Length == count + 1 && aParameters[count].ParameterType == typeof(PhotonMessageInfo);
		if (aParameters.Length != count && !withInfo)
		{
			return null;
		}
		for (int i = 0; i < count; i++)
		{
			Type type = aParameters[i].ParameterType;
			if (aArgs[i] == null ? type.IsValueType : !type.IsInstanceOfType(aArgs[i]))
			{
				return null;
			}
		}
		object[] call = new object[aParameters.Length];
		Array.Copy(aArgs, call, count);
		if (withInfo)
		{
			call[count] = aInfo;
		}
		return call;
	}

	//--- Callbacks on the next frame

	internal static void Callback(string aName, object[] aArgs)
	{
		Enqueue(() => Dispatch(aName, aArgs));
	}

	static void Enqueue(Action aAction)
	{
		if (sHandler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			sHandler = go.AddComponent<PhotonHandler>();
		}
		sQueue.Add(new Pending { frame = Time.frameCount, time = Time.realtimeSinceStartup, action = aAction });
	}

	// Runs what was queued in earlier frames (PhotonHandler.Update); a failure is logged as Unity does.
	internal static void RunQueue()
	{
		int due = 0;
		while (due < sQueue.Count && sQueue[due].frame < Time.frameCount)
		{
			due++;
		}
		List<Pending> run = sQueue.GetRange(0, due);
		sQueue.RemoveRange(0, due);
		foreach (Pending pending in run)
		{
			sRoundTrip = Time.realtimeSinceStartup - pending.time;
			try
			{
				pending.action();
			}
			catch (Exception e)
			{
				Engine.Exceptions.Add(e);
				Debug.LogException(e);
			}
		}
	}

	// Sends a callback to each MonoBehaviour of the scene that defines it, with no parameters or with aArgs.
	static void Dispatch(string aName, object[] aArgs)
	{
		object[] args = aArgs ?? new object[0];
		foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			if (behaviour == null)
			{
				continue;
			}
			foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.Name != aName)
				{
					continue;
				}
				int count = method.GetParameters().Length;
				if (count != 0 && count != args.Length)
				{
					continue;
				}
				try
				{
					method.Invoke(behaviour, count == 0 ? null : args);
				}
				catch (TargetInvocationException e)
				{
					Engine.Exceptions.Add(e.InnerException);
					Debug.LogException(e.InnerException);
				}
				break;
			}
		}
	}

	//--- Stand-in extras (not PUN): remote players for tests and the host

	public class RemoteRpc
	{
		public PhotonView View;
		public string Method;
		public object[] Args;
		public PhotonPlayer[] To;
	}

	// RPCs this client sent to remote players (the latest 1000).
	public static readonly List<RemoteRpc> SentRpcs = new List<RemoteRpc>();

	// Remote players online outside any room (counted in countOfPlayers).
	public static readonly List<string> LobbyPlayers = new List<string>();

	// A room of remote players (the first is its master); every property is listed in the lobby.
	public static Room AddRemoteRoom(string roomName, int maxPlayers, Hashtable properties, params string[] playerNames)
	{
		Room added = new Room(roomName, maxPlayers, true, true, properties, null);
		foreach (string name in playerNames)
		{
			added.AddPlayer(new PhotonPlayer(name, false, 0));
		}
		sRooms.Add(added);
		if (sInsideLobby)
		{
			Callback("OnReceivedRoomListUpdate", null);
		}
		return added;
	}

	// A remote player joins the current room: OnPhotonPlayerConnected next frame.
	public static PhotonPlayer AddRemotePlayer(string name, Hashtable properties = null)
	{
		if (sRoom == null)
		{
			throw new InvalidOperationException("AddRemotePlayer: not in a room.");
		}
		PhotonPlayer added = new PhotonPlayer(name, false, 0);
		if (properties != null)
		{
			added.customProperties.Merge(properties);
		}
		sRoom.AddPlayer(added);
		Callback("OnPhotonPlayerConnected", new object[] { added });
		return added;
	}

	// A remote player leaves the current room: OnPhotonPlayerDisconnected (and OnMasterClientSwitched).
	public static void RemoveRemotePlayer(string name)
	{
		PhotonPlayer gone = sRoom == null ? null : sRoom.players.Find(p => !p.IsLocal && p.name == name);
		if (gone == null)
		{
			throw new InvalidOperationException("RemoveRemotePlayer: no remote player " + name + " in the room.");
		}
		bool masterChanged = sRoom.RemovePlayer(gone);
		Callback("OnPhotonPlayerDisconnected", new object[] { gone });
		if (masterChanged)
		{
			Callback("OnMasterClientSwitched", new object[] { masterClient });
		}
	}

	// An RPC from a remote player of the room reaches this client: it runs next frame, in order with the callbacks.
	public static void SendRpcAs(PhotonPlayer sender, PhotonView view, string methodName, params object[] parameters)
	{
		if (sRoom == null || !sRoom.players.Contains(sender) || sender.IsLocal)
		{
			throw new InvalidOperationException("SendRpcAs: " + sender + " is not a remote player of the room.");
		}
		Enqueue(() => ExecuteRpc(view, methodName, parameters, sender));
	}

	// A remote player's PhotonNetwork.Instantiate: next frame its clone of the prefab is on this client too.
	public static void InstantiateRemote(string prefabName, Vector3 position, Quaternion rotation)
	{
		Enqueue(() => UnityEngine.Object.Instantiate((GameObject)Resources.Load(prefabName, typeof(GameObject)), position, rotation));
	}

	// A remote player's PhotonNetwork.Destroy of an object his game instantiated: next frame its clone is gone here too.
	public static void DestroyRemote(string prefabName)
	{
		Enqueue(() => UnityEngine.Object.Destroy(GameObject.Find(prefabName + "(Clone)")));
	}

	// Back to the start: disconnected, no rooms, nothing queued (for tests, with Engine.Reset).
	public static void ResetStandIn()
	{
		sRooms.Clear();
		sQueue.Clear();
		SentRpcs.Clear();
		LobbyPlayers.Clear();
		sLocal = new PhotonPlayer("", true, -1);
		sRoom = null;
		sConnected = false;
		sConnecting = false;
		sInsideLobby = false;
		sRegion = CloudRegionCode.none;
		sRoundTrip = 0;
		Friends = null;
		autoJoinLobby = true;
	}
}

// The hidden per-frame runner of the stand-in (created on first use).
public class PhotonHandler : MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.RunQueue();
	}
}
