// The other players' games, which run no code here: typed commands stand for them, through the Photon
// stand-in's remote players. A rival comes online and joins the local player's room as soon as there is one;
// every remote player of that room sends his profile once, as the game's Matchmaking does on joining.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Rivals : MonoBehaviour
{
	// Matchmaking's room property: the seconds left of the room's running match
	const string ROOM_RUNNING = "__|running|__";

	readonly HashSet<string> mProfilesSent = new HashSet<string>();

	// rival NAME, vote NAME MODE LEVEL, loaded NAME, rpc NAME METHOD ARGS..., spawn NAME PREFAB,
	// destroy NAME PREFAB, leave NAME, room HOST SECONDS [PLAYER...]; false for another command.
	public static bool Command(string aCommand, string aRest)
	{
		string[] vWords = aRest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (aCommand)
		{
		case "rival":
			PhotonNetwork.LobbyPlayers.Add(vWords[0]);
			Runner();
			break;
		case "vote":
			Send(vWords[0], "Ready", vWords[0]);
			Send(vWords[0], "MatchSelected", vWords[0], vWords[2], int.Parse(vWords[1]), false);
			break;
		case "loaded":
			Send(vWords[0], "LevelLoaded", vWords[0]);
			Send(vWords[0], "CreateRemotePlayer", vWords[0], Player(vWords[0]).ID, 0, 0, 0, 0, 0, "");
			break;
		case "rpc":
			Send(vWords[0], vWords[1], Arguments(vWords[1], vWords[2..]));
			break;
		case "spawn":
			GameObject vSoldier = GameManager.Manager.getEnemyForPlayer(vWords[0]);
			PhotonNetwork.InstantiateRemote(vWords[1], vSoldier != null ? vSoldier.transform.position : Vector3.zero, Quaternion.identity);
			break;
		case "destroy":
			PhotonNetwork.DestroyRemote(vWords[1]);
			break;
		case "leave":
			if (!PhotonNetwork.LobbyPlayers.Remove(vWords[0]))
				PhotonNetwork.RemoveRemotePlayer(vWords[0]);
			break;
		case "room":
			Hashtable vProperties = new Hashtable();
			vProperties.Add("s", 0);
			vProperties.Add("low", true);
			vProperties.Add(ROOM_RUNNING, vWords[1]);
			PhotonNetwork.AddRemoteRoom(vWords[0], 8, vProperties, Array.FindAll(vWords, w => w != vWords[1]));
			Runner();
			break;
		default:
			return false;
		}
		Engine.Frames(2);
		return true;
	}

	static void Runner()
	{
		if (FindObjectOfType(typeof(Rivals)) == null)
			DontDestroyOnLoad(new GameObject("Rivals", typeof(Rivals)));
	}

	// The rivals online join the local player's room; each remote player there sends his profile once a room.
	void Update()
	{
		if (!PhotonNetwork.inRoom)
			return;
		// one who joins a running match watches it
		int vRunning;
		bool vSpectator = int.TryParse(PhotonNetwork.room.customProperties[ROOM_RUNNING] as string, out vRunning) && vRunning > 0;
		foreach (string vName in PhotonNetwork.LobbyPlayers)
		{
			PhotonNetwork.AddRemotePlayer(vName);
			SendProfile(vName, vSpectator);
		}
		PhotonNetwork.LobbyPlayers.Clear();
		foreach (PhotonPlayer vPlayer in PhotonNetwork.otherPlayers)
			if (mProfilesSent.Add(PhotonNetwork.room.name + "/" + vPlayer.name))
				SendProfile(vPlayer.name, false);
	}

	// What Matchmaking sends of a player: a new player's profile, no photo (the one byte "~").
	void SendProfile(string aName, bool aSpectator)
	{
		mProfilesSent.Add(PhotonNetwork.room.name + "/" + aName);
		Send(aName, "SyncGameCountry", aName, 0);
		Send(aName, "SyncGameClan", aName, "");
		Send(aName, "SyncGameMPScore", aName, 1000);
		Send(aName, "SyncGameMPRank", aName, 1L);
		Send(aName, "SyncGameMPKills", aName, 0L);
		Send(aName, "SyncGameMPDeaths", aName, 0L);
		Send(aName, "SyncGameMPHeadshot", aName, 0L);
		Send(aName, "SyncGameMPGameplayed", aName, 0);
		foreach (string vMethod in new[] { "SyncGameSoldierColorIdx", "SyncGameSoldierHeadColorIdx", "SyncGameSoldierHeadIdx", "SyncGameSoldierCamoIdx", "SyncGameSoldierWeaponIdx" })
			Send(aName, vMethod, aName, 0);
		Send(aName, "SyncGamePowerfullDevice", aName, true);
		Send(aName, "SyncGameFriends", aName, new string[0]);
		Send(aName, "SyncSpectator", aName, aSpectator);
		Send(aName, "SyncPlayerPhoto", aName, new byte[] { (byte)'~' });
	}

	static PhotonPlayer Player(string aName)
	{
		return Array.Find(PhotonNetwork.otherPlayers, p => p.name == aName);
	}

	static void Send(string aFrom, string aMethod, params object[] aArgs)
	{
		PhotonNetwork.SendRpcAs(Player(aFrom), GameManager.Manager.matchmaking.controller.photonView, aMethod, aArgs);
	}

	// The typed words as the arguments of the match's RPC of that name and count: numbers, true / false,
	// vectors and rotations (Euler angles) as x,y,z, dictionaries as key:value,key:value; the last text takes
	// the rest of the line.
	static object[] Arguments(string aMethod, string[] aWords)
	{
		MethodInfo vMethod = Array.Find(typeof(MatchController).GetMethods(), m => m.Name == aMethod && m.IsDefined(typeof(PunRPC), false) && m.GetParameters().Length <= aWords.Length);
		ParameterInfo[] vParameters = vMethod.GetParameters();
		object[] vArgs = new object[vParameters.Length];
		for (int i = 0; i < vArgs.Length; i++)
		{
			string vWord = i == vArgs.Length - 1 ? string.Join(" ", aWords, i, aWords.Length - i) : aWords[i];
			vArgs[i] = Parse(vParameters[i].ParameterType, vWord);
		}
		return vArgs;
	}

	static object Parse(Type aType, string aWord)
	{
		if (aType == typeof(string))
			return aWord;
		if (aType == typeof(Vector3) || aType == typeof(Quaternion))
		{
			float[] vXyz = Array.ConvertAll(aWord.Split(','), w => float.Parse(w, CultureInfo.InvariantCulture));
			Vector3 vVector = new Vector3(vXyz[0], vXyz[1], vXyz[2]);
			return aType == typeof(Vector3) ? vVector : (object)Quaternion.Euler(vVector);
		}
		if (aType.IsGenericType && aType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			System.Collections.IDictionary vDictionary = (System.Collections.IDictionary)Activator.CreateInstance(aType);
			foreach (string vPair in aWord.Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] vKeyValue = vPair.Split(':', 2);
				vDictionary[vKeyValue[0]] = Parse(aType.GetGenericArguments()[1], vKeyValue[1]);
			}
			return vDictionary;
		}
		return Convert.ChangeType(aWord, aType, CultureInfo.InvariantCulture);
	}
}
