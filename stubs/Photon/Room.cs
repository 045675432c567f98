// Stand-in for PUN classic's PhotonPlayer, RoomInfo, Room, RoomOptions, TypedLobby, FriendInfo and
// CloudRegionCode. Rooms and players live in PhotonNetwork's in-process cloud.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum CloudRegionCode
{
	eu = 0,
	us = 1,
	asia = 2,
	jp = 3,
	none = 4,
	au = 5,
	usw = 6,
	sa = 7,
	cae = 8,
	kr = 9,
	@in = 10,
	ru = 11,
	rue = 12
}

public class PhotonPlayer
{
	public string name { get; set; }
	public int ID { get; internal set; }
	public bool IsLocal { get; private set; }
	public Hashtable customProperties { get; private set; }

	internal PhotonPlayer(string aName, bool aLocal, int aId)
	{
		name = aName;
		IsLocal = aLocal;
		ID = aId;
		customProperties = new Hashtable();
	}

	public override string ToString()
	{
		return "#" + ID.ToString("00") + " '" + name + "'";
	}
}

// What the lobby lists about a room: a snapshot with the lobby-listed properties only.
public class RoomInfo
{
	protected string mName;
	protected int mPlayerCount;
	protected int mMaxPlayers;
	protected bool mOpen;
	protected bool mVisible;
	protected Hashtable mProperties;

	internal RoomInfo(string aName, int aPlayerCount, int aMaxPlayers, bool aOpen, bool aVisible, Hashtable aProperties)
	{
		mName = aName;
		mPlayerCount = aPlayerCount;
		mMaxPlayers = aMaxPlayers;
		mOpen = aOpen;
		mVisible = aVisible;
		mProperties = aProperties;
	}

	public string name
	{
		get { return mName; }
	}

	public virtual int playerCount
	{
		get { return mPlayerCount; }
	}

	public int maxPlayers
	{
		get { return mMaxPlayers; }
	}

	public bool open
	{
		get { return mOpen; }
	}

	public Hashtable customProperties
	{
		get { return mProperties; }
	}
}

// A room of the cloud, live (PhotonNetwork.room is one).
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal string[] lobbyKeys;	// null: every property is listed in the lobby
	internal int masterId;
	internal int lastActorId;

	internal Room(string aName, int aMaxPlayers, bool aOpen, bool aVisible, Hashtable aProperties, string[] aLobbyKeys)
		: base(aName, 0, aMaxPlayers, aOpen, aVisible, new Hashtable())
	{
		if (aProperties != null)
		{
			mProperties.Merge(aProperties);
		}
		lobbyKeys = aLobbyKeys;
	}

	public override int playerCount
	{
		get { return players.Count; }
	}

	public new int maxPlayers
	{
		get { return mMaxPlayers; }
		set { mMaxPlayers = value; }
	}

	public new bool open
	{
		get { return mOpen; }
		set { mOpen = value; }
	}

	public bool visible
	{
		get { return mVisible; }
		set { mVisible = value; }
	}

	// Merges the update (a null value removes a key) and tells the scene, as PUN does.
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		mProperties.Merge(propertiesToSet);
		if (PhotonNetwork.room == this)
		{
			PhotonNetwork.Callback("OnPhotonCustomRoomPropertiesChanged", new object[] { propertiesToSet });
		}
	}

	internal bool IsFull
	{
		get { return mMaxPlayers > 0 && players.Count >= mMaxPlayers; }
	}

	internal RoomInfo ToLobbyInfo()
	{
		Hashtable listed = new Hashtable();
		foreach (KeyValuePair<object, object> entry in mProperties)
		{
			if (lobbyKeys == null || System.Array.IndexOf(lobbyKeys, entry.Key as string) >= 0)
			{
				listed[entry.Key] = entry.Value;
			}
		}
		return new RoomInfo(mName, players.Count, mMaxPlayers, mOpen, mVisible, listed);
	}

	// Random join: visible, open, with space, and every expected property equal to a listed one.
	internal bool Matches(Hashtable aExpected, byte aExpectedMaxPlayers)
	{
		if (!mVisible || !mOpen || IsFull || (aExpectedMaxPlayers != 0 && aExpectedMaxPlayers != mMaxPlayers))
		{
			return false;
		}
		if (aExpected != null)
		{
			Hashtable listed = ToLobbyInfo().customProperties;
			foreach (KeyValuePair<object, object> entry in aExpected)
			{
				if (!listed.ContainsKey(entry.Key) || !Equals(listed[entry.Key], entry.Value))
				{
					return false;
				}
			}
		}
		return true;
	}

	internal void AddPlayer(PhotonPlayer aPlayer)
	{
		aPlayer.ID = ++lastActorId;
		players.Add(aPlayer);
		if (masterId == 0)
		{
			masterId = aPlayer.ID;
		}
	}

	// Removes a player; the one with the lowest ID becomes master if the master left. True if it changed.
	internal bool RemovePlayer(PhotonPlayer aPlayer)
	{
		players.Remove(aPlayer);
		if (aPlayer.ID != masterId)
		{
			return false;
		}
		masterId = 0;
		foreach (PhotonPlayer player in players)
		{
			if (masterId == 0 || player.ID < masterId)
			{
				masterId = player.ID;
			}
		}
		return true;
	}
}

public class RoomOptions
{
	public byte maxPlayers;
	public bool isOpen = true;
	public bool isVisible = true;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
}

public class FriendInfo
{
	public string Name { get; internal set; }
	public bool IsOnline { get; internal set; }
	public string Room { get; internal set; }
}
