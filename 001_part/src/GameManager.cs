using UnityEngine;
using System;
using System.Collections.Generic;
using Billing;
using GameServer;

// The game's hub, on AppControler beside MyConfig and MyUI: the account and the server, the multiplayer
// session, purchases, ads, sounds, the menus' 3D soldiers and the gameplay state that the scripts share,
// and the static events through which they tell each other what happens.
public class GameManager : MonoBehaviour
{
	// CLASS INSTANCE
	public static GameManager Manager { get; private set; }

	// The login form's actions: its widgets' focus kinds (MyUIForm.adjustSelection) and the screens it leaves to
	public enum eMainActions
	{
		LOGIN		= 1,	// text button
		AUTO_LOGIN	= 3,	// toggle
		BACK		= 1,	// main menu
		PLAY		= 12	// lobby
	}

	public enum eNavigationWarnings
	{
		AD_WARNING	= 17	// the error dialog's notice that ads come with the free game
	}

	// Build indices of the scenes: the splash, "bootloader", "mainui" and "empty" come first (0 to 3); from
	// FPS_TDM_SMALL on, every scene is a level
	public enum BuildScenes
	{
		FPS_TDM_SMALL = 4
	}

	// Grenade types, as GrenadeType holds them
	public enum BACKPACK_ITEMS
	{
		FLASH	= 0,
		SMOKE	= 1,
		FRAG	= 2
	}

	// Weapon ids of damage that no held weapon deals
	public static class MULTIPLAYER_WEAPONS
	{
		public const int EXPLOSION = 31;
	}

	private const string INAPP_SOLDIER		= "nbs.inapp.soldier_cuztomization";
	private const string INAPP_REMOVE_ADS	= "quavovex.inapp.removeads";
	private const string STORE_URL			= "market://details?id=game.example";
	private const float AD_INTERVAL			= 600f;		// seconds between two ads
	private const float SPAWN_CLEARANCE		= 5f;		// metres kept between a spawn point and an enemy
	private const int SKILL_STEP			= 500;		// score points per room skill level
	private const int SKILL_LEVELS			= 10;
	private const string PREFS_LAST_AD		= "LastAdPlayed";
	private const string PREFS_REGION		= "MPRegion";

	private static readonly CloudRegionCode[] REGIONS = { CloudRegionCode.eu, CloudRegionCode.us, CloudRegionCode.usw, CloudRegionCode.sa,
	                                                      CloudRegionCode.asia, CloudRegionCode.jp, CloudRegionCode.kr, CloudRegionCode.au };
	private static readonly string[] REGION_NAMES = { "Europe", "USA East", "USA West", "South America", "Asia", "Japan", "Korea", "Australia" };

	// MENUS AND DEVICE EVENTS
	public static Action<bool> On_Next_Actionable_Item;
	public static Action<bool> On_Previous_Actionable_Item;
	public static Action On_Actionable_Cancel;
	public static Action On_Actionable_Select;
	public static Action<bool> On_MFi_Controller_Config_Changed;
	public static Action<bool> On_Joystick_Update;
	public static Action On_Game_Paused;
	public static Action<string, bool> On_InApp_Purchase_Completed;
	public static Action<int> On_Referral_Completed;

	// ACCOUNT EVENTS
	public static Action<bool, int> On_MP_Network_Login_Completed;
	public static Action On_MP_Friends_Loaded;
	public static Action On_MP_Leaderboard_Loaded;

	// MATCHMAKING EVENTS (the waiting room and the vote)
	public static Action On_MP_Match_Launch;
	public static Action On_MP_Match_Player_Ready;
	public static Action On_MP_Match_Quit;
	public static Action On_MP_Network_Init_Completed;
	public static Action<string, MyUIPlayerInfo, bool> On_MP_Match_Joined;
	public static Action<string> On_MP_Match_Left;
	public static Action On_MP_Match_FailedToJoin;
	public static Action On_MP_Match_FailedToJoin_NoAvailablePlayer;
	public static Action<int> On_MP_Match_FailedToJoin_Many;
	public static Action On_MP_Match_FailedToRematch_NoAvailablePlayer;
	public static Action<bool> On_MP_Match_OfficiallyJoined;
	public static Action On_MP_Match_Waiting_To_Begin;
	public static Action<string> On_MP_Match_Waiting_Time_Notify;
	public static Action On_MP_Match_Waiting_Time_Notify_Start;
	public static Action On_MP_Match_Waiting_Time_Notify_End;
	public static Action<float> On_MP_Match_Voting_Completed;
	public static Action<string> On_MP_Match_Selection_Completed;
	public static Action<string> On_MP_Player_Become_HotJoin;
	public static Action<MyUIGameInfo> On_MP_Match_Begin_Load;
	public static Action<bool> On_MP_Score_Completed;

	// MATCH EVENTS
	public static Action On_MP_Match_Begin;
	public static Action On_MP_Match_End;
	public static Action On_MP_Match_End_Load;
	public static Action On_MP_Round_End_Starts;
	public static Action On_MP_Round_End_Ends;
	public static Action On_MP_Match_Left_Indirect;
	public static Action<float> On_MP_Match_Game_Time_Notify;
	public static Action<string, bool> On_MP_Match_PlayerStateChanged;
	public static Action On_MP_Match_HotJoin_TooLate;
	public static Action<string> On_Chat_Send;
	public static Action<string, string> On_MP_Match_Chat;
	public static Action<string, bool> On_MP_Voice_Owner_Changed;
	public static Action<bool> On_MP_Voice_Speaking_Changed;
	public static Action<float, float> On_MP_Team_Progress_Changed;
	public static Action<bool> On_MP_SlomoMode_Changed;
	public static Action<string, bool, int> On_MP_Bomb_State_Changed;
	public static Action<bool, float> On_MP_Bomb_Defusing;
	public static Action<string, Vector3, Quaternion, string> On_MP_Object_Update;
	public static Action<string, string, bool> On_MP_Object_Update_Status;
	public static Action<string, string, int> On_MP_Player_Killed;
	public static Action<bool> On_MP_Player_Dead;
	public static Action<Vector3> On_MP_Player_Respawn;
	public static Action<int, Vector3> On_MP_Player_Damaged;
	public static Action<string, Vector3, Vector3, bool> On_MP_Enemy_Dead;
	public static Action<string, Vector3> On_MP_Enemy_Respawn;
	public static Action<string, int, Vector3> On_MP_Enemy_Damage_Received;

	// GAMEPLAY EVENTS
	public static Action<int> On_Grenade_Thrown;
	public static Action On_Grenade_Empty;
	public static Action<float, Vector3> On_Player_Shockwave;
	public static Action<int, Vector3> On_Damage_Internal;
	public static Action<bool> On_Wolf_Grabbed;

	// PARTS
	public MyConfig mConfig;
	public AppManager mAppManager;
	public Matchmaking matchmaking;

	// SOUNDS AND MUSIC
	public AudioClip MainMusic;
	public AudioClip WarBGMusic;
	public AudioClip ShipYardBGMusic;
	public AudioClip CubeBGMusic;
	public AudioClip JapeneseBGMusic;
	public AudioClip ConstructionBGMusic;
	public AudioClip HeliportBGMusic;
	public AudioClip WinEndMatchMusic;
	public AudioClip WinEndMatchSpecialMusic;
	public AudioClip[] FragSound;
	public AudioClip BreathingSound;
	public AudioClip BreathingRunCatchingSoundLong;
	public AudioClip BreathingRunCatchingSoundShort;
	public AudioClip RunningSound;
	public AudioClip BleedingRecovery1;
	public AudioClip BleedingRecovery2;
	public AudioClip Hitmarker;
	public AudioClip GogogoSound;
	public AudioClip ComeOnSound;
	public AudioClip DeathBroadCastSound;
	public AudioClip OneMinuteLeftSound;

	// GAMEPLAY STATE
	public int GrenadeType = (int)BACKPACK_ITEMS.FRAG;
	public bool ThrowableAmmoEmpty;
	public bool MegaSpeed;
	public bool HideStaticJoystick;
	public int NumberOfKill;
	public int SinglePlayerNumberOfKill;
	public bool PlayerRespawning;
	public bool PlayerRespawningForReal;
	public bool WolfGrabbed;
	public string PlayerWhoGrabbed;

	// THE PLAYER (as the server knows them)
	public string PlayerName;
	public string PlayerClan;
	public long PlayerRank;
	public long PlayerKillsStat;
	public long PlayerDeathsStat;
	public long PlayerHeadshotsStat;
	private int mScore;
	private int mGamesPlayed;
	private bool mBonusSession;

	// MULTIPLAYER SESSION
	public MyUIGameInfo gameInfo = new MyUIGameInfo { levelName = string.Empty };
	public bool mIsHost;
	public bool PlayingRanked;
	public bool RoomListReady;
	public float LastConnectRequestTime;
	public string FriendRoomToJoin;
	public int PlayerRespawnId = -1;
	public string PlayerTeamRespawnId;
	public bool PlayerRespawnIdDone;
	public bool gameMPReadyForStartMatchSequence;
	public bool gameMPSelectingMatch;
	public bool gameMPSelectingRandom;
	public bool gameMPSelectionAckReceived;
	public bool gameMPSelectionDone;
	public string gameMPSelectedPlayername;
	private CloudRegionCode mLoginRegion;
	private string mLoginPassword;
	private bool mLoginPending;
	private bool mDisconnecting;

	// FRIENDS AND LEADERBOARDS (the leaderboards in rank order)
	public Dictionary<string, Dictionary<string, string>> PlayerFriendsInfo = new Dictionary<string, Dictionary<string, string>>();
	public OrderedDictionary<string, Dictionary<string, string>> PlayerLeaderboardInfo = new OrderedDictionary<string, Dictionary<string, string>>();
	public OrderedDictionary<string, Dictionary<string, string>> CountryLeaderboardInfo = new OrderedDictionary<string, Dictionary<string, string>>();
	public bool FriendsLoaded;
	public bool LeaderboardLoaded;
	private bool mFindingFriends;

	// DEVICE, PURCHASES AND ADS
	private bool mPowerfullDevice = true;
	private bool mAllowedDevice = true;
	private bool mInAppReady;
	private bool mControllerConnected;
	private AdColonyManager mAdManager;

	// MENUS' 3D SOLDIERS: UISoldierHD and UISoldierHD_1.._3, kept while they are hidden
	private GameObject[] mUISoldiers = new GameObject[4];

	void Awake()
	{
		// Only the first instance sets Manager, as MyUI does.
		if (Manager)
		{
			return;
		}
		Manager = this;
		DontDestroyOnLoad(gameObject);

		// The player's saved settings, read before MyUI.Start uses them (LanguageManager reads the language)
		mConfig = GetComponent<MyConfig>();
		mConfig.loadControlsConfig();
		mConfig.loadGameSettingsConfig();
		mConfig.loadGameSettingsConfig1();
		mConfig.loadGameSettingsConfig2();
		mConfig.loadCountryConfig();
		mConfig.loadSoldierConfig();
		mConfig.loadWeaponsConfig();
		mConfig.loadMultiplayerConfig();
		mConfig.loadMultiplayerConfig1();
		mAppManager = new AppManager(GameObject.Find("AdvancedPlayer"));
		// The multiplayer match (it waits for On_MP_Match_Launch)
		matchmaking = gameObject.AddComponent<Matchmaking>();

		MainMusic = loadSound("MainMusic");
		WarBGMusic = loadSound("WarBGMusic");
		ShipYardBGMusic = loadSound("ShipYardBGMusic");
		CubeBGMusic = loadSound("CubeBGMusic");
		JapeneseBGMusic = loadSound("JapeneseBGMusic");
		ConstructionBGMusic = loadSound("ConstructionBGMusic");
		HeliportBGMusic = loadSound("HeliportBGMusic");
		WinEndMatchMusic = loadSound("WinEndMatchMusic");
		WinEndMatchSpecialMusic = loadSound("WinEndMatchSpecialMusic");
		FragSound = new AudioClip[] { loadSound("FragSound1"), loadSound("FragSound2"), loadSound("FragSound3") };
		BreathingSound = loadSound("BreathingSound");
		BreathingRunCatchingSoundLong = loadSound("BreathingRunCatchingSoundLong");
		BreathingRunCatchingSoundShort = loadSound("BreathingRunCatchingSoundShort");
		RunningSound = loadSound("RunningSound");
		BleedingRecovery1 = loadSound("BleedingRecovery1");
		BleedingRecovery2 = loadSound("BleedingRecovery2");
		Hitmarker = loadSound("Hitmarker");
		GogogoSound = loadSound("GogogoSound");
		ComeOnSound = loadSound("ComeOnSound");
		DeathBroadCastSound = loadSound("DeathBroadCastSound");
		OneMinuteLeftSound = loadSound("OneMinuteLeftSound");
	}

	void Update()
	{
		updateController();
	}

	void OnApplicationPause(bool aPaused)
	{
		if (aPaused)
		{
			On_Game_Paused?.Invoke();
		}
	}

	public static void debugLog(string aMessage)
	{
		Debug.Log(aMessage);
	}

	private static AudioClip loadSound(string aName)
	{
		return Resources.Load<AudioClip>("Sounds/" + aName);
	}

	#region "Game controller"
	// The MFi controller, read as these buttons and axes: it counts as connected from its first input. Its
	// pad moves the menus' focus, A presses it, B goes back; its sticks drive the tutorial.
	private static readonly string[] CONTROLLER_BUTTONS = { "MFi A", "MFi B", "MFi Pause", "MFi Left", "MFi Right", "MFi Up", "MFi Down" };

	private void updateController()
	{
		bool vMoveStick = Input.GetAxisRaw("MFi Move X") != 0f || Input.GetAxisRaw("MFi Move Y") != 0f;
		bool vLookStick = Input.GetAxisRaw("MFi Look X") != 0f || Input.GetAxisRaw("MFi Look Y") != 0f;
		bool vUsed = vMoveStick || vLookStick;
		foreach (string vButton in CONTROLLER_BUTTONS)
		{
			vUsed |= Input.GetButtonDown(vButton);
		}
		if (!vUsed)
		{
			return;
		}

		if (!mControllerConnected)
		{
			mControllerConnected = true;
			mAppManager.PlayerEventHandler.IsMFiControllerConnected.Set(true);
			On_MFi_Controller_Config_Changed?.Invoke(true);
		}

		if (Input.GetButtonDown("MFi Right") || Input.GetButtonDown("MFi Down"))
		{
			On_Next_Actionable_Item?.Invoke(Input.GetButtonDown("MFi Right"));
		}
		if (Input.GetButtonDown("MFi Left") || Input.GetButtonDown("MFi Up"))
		{
			On_Previous_Actionable_Item?.Invoke(Input.GetButtonDown("MFi Left"));
		}
		if (Input.GetButtonDown("MFi A"))
		{
			On_Actionable_Select?.Invoke();
		}
		if (Input.GetButtonDown("MFi B"))
		{
			On_Actionable_Cancel?.Invoke();
		}
		if (Input.GetButtonDown("MFi Pause"))
		{
			On_Game_Paused?.Invoke();
		}
		if (vMoveStick)
		{
			On_Joystick_Update?.Invoke(true);
		}
		if (vLookStick)
		{
			On_Joystick_Update?.Invoke(false);
		}
	}
	#endregion

	#region "Device"
	// Measured by MyUI once the main menu shows; until then the device counts as powerful and allowed.
	public bool IsPowerfullDevice()
	{
		return mPowerfullDevice;
	}

	public void SetDynamicPowerfullDevice(bool aPowerfull)
	{
		mPowerfullDevice = aPowerfull;
	}

	public bool IsAllowedDevice()
	{
		return mAllowedDevice;
	}

	public void SetDynamicAllowedDevice(bool aAllowed)
	{
		mAllowedDevice = aAllowed;
	}
	#endregion

	#region "Account and connection"
	// Signs in, creates the account or opens a guest session on the game server, then connects to Photon;
	// the answer is On_MP_Network_Login_Completed(connected, the server's status code).
	public void connectToMPServer(CloudRegionCode aRegion, string aUser, string aPassword, string aEmail, string aClan, bool aCreateAccount, bool aGuest)
	{
		mLoginRegion = aRegion;
		mLoginPassword = aGuest ? string.Empty : aPassword;
		string vCountry = getCountryId();
		if (aGuest)
		{
			Server.SignInGuest(vCountry, Application.version, onSignedIn);
		}
		else if (aCreateAccount)
		{
			Server.CreateAccount(aUser, aPassword, aEmail, vCountry, Application.version, onSignedIn);
		}
		else
		{
			Server.SignIn(aUser, aPassword, aClan, vCountry, Application.version, onSignedIn);
		}
	}

	private void onSignedIn(int aStatus, Session aSession)
	{
		if (aStatus != Server.OK)
		{
			debugLog("connectToMPServer(): refused, status " + aStatus);
			On_MP_Network_Login_Completed?.Invoke(false, aStatus);
			return;
		}
		setProfile(aSession.Player);
		mBonusSession = aSession.BonusSession;
		// The login form saves these once the connection is complete.
		mConfig.mUsername = PlayerName;
		mConfig.mPassword = mLoginPassword;
		mConfig.mClan = PlayerClan;
		mLoginPending = true;
		hotConnectToMPServer(mLoginRegion);
	}

	// CloudRegionCode.none reconnects to the region chosen last (or lets Photon choose).
	public void hotConnectToMPServer(CloudRegionCode aRegion)
	{
		if (aRegion == CloudRegionCode.none)
		{
			aRegion = (CloudRegionCode)PlayerPrefs.GetInt(PREFS_REGION, (int)CloudRegionCode.none);
		}
		else
		{
			PlayerPrefs.SetInt(PREFS_REGION, (int)aRegion);
			PlayerPrefs.Save();
		}
		disconnectFromMPServer();
		PhotonNetwork.playerName = PlayerName;
		PhotonNetwork.ConnectToRegion(aRegion, Application.version);
	}

	public void disconnectFromMPServer()
	{
		if (PhotonNetwork.connected || PhotonNetwork.connecting)
		{
			mDisconnecting = true;
			PhotonNetwork.Disconnect();
		}
		RoomListReady = false;
	}

	// Ends the multiplayer session: the connection and what was loaded for it.
	public void Shutdown()
	{
		disconnectFromMPServer();
		mLoginPending = false;
		mIsHost = false;
		FriendRoomToJoin = null;
		PlayerFriendsInfo.Clear();
		PlayerLeaderboardInfo.Clear();
		CountryLeaderboardInfo.Clear();
		FriendsLoaded = false;
		LeaderboardLoaded = false;
	}

	public string[] getAllCloudRegionsName()
	{
		return REGION_NAMES;
	}

	public CloudRegionCode[] getAllCloudRegionsValue()
	{
		return REGIONS;
	}

	public string getConnectedServerString()
	{
		return PhotonNetwork.connected ? REGION_NAMES[Array.IndexOf(REGIONS, PhotonNetwork.CloudRegion)] : "NONE";
	}

	public int getConnectedServerPing()
	{
		return PhotonNetwork.GetPing();
	}

	public bool IsMPGameRunning()
	{
		return PhotonNetwork.inRoom && matchmaking != null;
	}

	public bool IsLocalPlayer(string aPlayerName)
	{
		return !string.IsNullOrEmpty(aPlayerName) && aPlayerName.Equals(PlayerName);
	}

	// The room skill level ("s") of a score.
	public int getPlayerRoomFilter(int aScore)
	{
		return Mathf.Clamp((aScore - Server.START_SCORE) / SKILL_STEP, 0, SKILL_LEVELS - 1);
	}

	// PHOTON CALLBACKS (the room list is read in the lobby)
	void OnConnectedToMaster()
	{
		PhotonNetwork.JoinLobby();
	}

	void OnJoinedLobby()
	{
		if (mLoginPending)
		{
			mLoginPending = false;
			refreshFriendsStatus(true);
			On_MP_Network_Login_Completed?.Invoke(true, Server.OK);
		}
	}

	void OnReceivedRoomListUpdate()
	{
		RoomListReady = true;
	}

	void OnJoinedRoom()
	{
		mIsHost = PhotonNetwork.isMasterClient;
	}

	void OnMasterClientSwitched(PhotonPlayer aNewMaster)
	{
		mIsHost = PhotonNetwork.isMasterClient;
	}

	void OnLeftRoom()
	{
		mIsHost = false;
	}

	// A connection lost without being asked for (through disconnectFromMPServer) leaves the match or the
	// lobby indirectly.
	void OnDisconnectedFromPhoton()
	{
		RoomListReady = false;
		if (!mDisconnecting)
		{
			On_MP_Match_Left_Indirect?.Invoke();
		}
		mDisconnecting = false;
	}

	void OnUpdatedFriendList()
	{
		if (mFindingFriends)
		{
			mFindingFriends = false;
			setFriendsLoaded();
		}
	}
	#endregion

	#region "Player stats"
	private void setProfile(Profile aPlayer)
	{
		PlayerName = aPlayer.Name;
		PlayerClan = aPlayer.Clan;
		PlayerRank = aPlayer.Rank;
		PlayerKillsStat = aPlayer.Kills;
		PlayerDeathsStat = aPlayer.Deaths;
		PlayerHeadshotsStat = aPlayer.Headshots;
		mScore = aPlayer.Score;
		mGamesPlayed = aPlayer.GamesPlayed;
	}

	public int getEroceReyalp()
	{
		return mScore;
	}

	public int getGPReyalp()
	{
		return mGamesPlayed;
	}

	public void setGPReyalp(int aGamesPlayed)
	{
		mGamesPlayed = aGamesPlayed;
	}

	// A match's result for the local player: kept at once, and sent to the server, whose answer (its own
	// totals and the new rank) replaces it.
	public void setPlayerScore(int aMPScore, int aMatchScore, int aKills, int aDeaths, int aHeadshots, int aStrongKills, bool aRanked, int aModeResult, int aKillBonus)
	{
		debugLog("setPlayerScore(): " + aMPScore + " (match " + aMatchScore + ", mode result " + aModeResult + ", ranked " + aRanked + ")");
		if (aRanked)
		{
			mScore = aMPScore;
		}
		Server.SubmitMatch(PlayerName, aMatchScore, aRanked, aKills, aDeaths, aHeadshots, setProfile);
	}

	// Scores count double (told by the server at sign-in).
	public bool isBonusSession()
	{
		return mBonusSession;
	}

	private string getCountryId()
	{
		return mConfig.mCountriesId[mConfig.mSelectedIndexCountry];
	}
	#endregion

	#region "Friends and leaderboards"
	// Asks the server for the friends (when aReloadList or none are held) and Photon for their online state;
	// On_MP_Friends_Loaded follows.
	public bool refreshFriendsStatus(bool aReloadList)
	{
		if (string.IsNullOrEmpty(PlayerName))
		{
			return false;
		}
		FriendsLoaded = false;
		if (aReloadList || PlayerFriendsInfo.Count == 0)
		{
			Server.GetFriends(PlayerName, onFriendsList);
		}
		else
		{
			findFriends();
		}
		return true;
	}

	private void onFriendsList(List<Profile> aFriends)
	{
		PlayerFriendsInfo.Clear();
		foreach (Profile vFriend in aFriends)
		{
			PlayerFriendsInfo[vFriend.Name] = friendInfo(vFriend.Score, vFriend.Rank, vFriend.Country, vFriend.Kills, vFriend.Deaths,
			                                             vFriend.Headshots, vFriend.GamesPlayed, vFriend.Clan);
		}
		findFriends();
	}

	private void findFriends()
	{
		string[] vNames = new List<string>(PlayerFriendsInfo.Keys).ToArray();
		mFindingFriends = vNames.Length > 0 && PhotonNetwork.FindFriends(vNames);
		if (!mFindingFriends)
		{
			setFriendsLoaded();
		}
	}

	private void setFriendsLoaded()
	{
		FriendsLoaded = true;
		On_MP_Friends_Loaded?.Invoke();
	}

	private static Dictionary<string, string> friendInfo(int aScore, long aRank, string aCountry, long aKills, long aDeaths, long aHeadshots, long aGamesPlayed, string aClan)
	{
		Dictionary<string, string> vInfo = new Dictionary<string, string>();
		vInfo["score"] = aScore.ToString();
		vInfo["rank"] = aRank.ToString();
		vInfo["country"] = aCountry;
		vInfo["killTotal"] = aKills.ToString();
		vInfo["deathTotal"] = aDeaths.ToString();
		vInfo["headshotTotal"] = aHeadshots.ToString();
		vInfo["gamePlayed"] = aGamesPlayed.ToString();
		vInfo["clan"] = aClan;
		return vInfo;
	}

	public void addFriend(string aPlayerName, int aScoreMP, long aRankMP, string aCountryId, long aKills, long aDeaths, long aHeadshots, long aGamesPlayed, string aClan)
	{
		PlayerFriendsInfo[aPlayerName] = friendInfo(aScoreMP, aRankMP, aCountryId, aKills, aDeaths, aHeadshots, aGamesPlayed, aClan);
		Server.AddFriend(PlayerName, aPlayerName);
	}

	public void removeFriend(string aPlayerName)
	{
		PlayerFriendsInfo.Remove(aPlayerName);
		Server.RemoveFriend(PlayerName, aPlayerName);
	}

	// The friends who are in the current room.
	public string[] getLocalPlayerFriendsListInRoom()
	{
		List<string> vFriends = new List<string>();
		foreach (PhotonPlayer vPlayer in PhotonNetwork.playerList)
		{
			if (PlayerFriendsInfo.ContainsKey(vPlayer.name))
			{
				vFriends.Add(vPlayer.name);
			}
		}
		return vFriends.ToArray();
	}

	// On_MP_Leaderboard_Loaded follows.
	public bool refreshLeaderboards()
	{
		LeaderboardLoaded = false;
		Server.GetLeaderboards(onLeaderboards);
		return true;
	}

	private void onLeaderboards(List<Profile> aPlayers, List<KeyValuePair<string, int>> aCountries)
	{
		PlayerLeaderboardInfo.Clear();
		foreach (Profile vPlayer in aPlayers)
		{
			Dictionary<string, string> vInfo = new Dictionary<string, string>();
			vInfo["score"] = vPlayer.Score.ToString();
			vInfo["country"] = vPlayer.Country;
			vInfo["clan"] = vPlayer.Clan;
			PlayerLeaderboardInfo[vPlayer.Name] = vInfo;
		}
		CountryLeaderboardInfo.Clear();
		foreach (KeyValuePair<string, int> vCountry in aCountries)
		{
			Dictionary<string, string> vInfo = new Dictionary<string, string>();
			vInfo["countryScore"] = vCountry.Value.ToString();
			CountryLeaderboardInfo[vCountry.Key] = vInfo;
		}
		LeaderboardLoaded = true;
		On_MP_Leaderboard_Loaded?.Invoke();
	}
	#endregion

	#region "Server reports"
	public void sendComments(string aUser, string aText)
	{
		Server.Report("comment", aUser, aText);
	}

	// The answer is On_Referral_Completed(status).
	public void sendReferral(string aUser, string aReferrer)
	{
		Server.Refer(aUser, aReferrer, vStatus => On_Referral_Completed?.Invoke(vStatus));
	}

	public void sendReportAbuse(string aPlayerName)
	{
		Server.Report("abuse", PlayerName, aPlayerName);
	}

	public void reportExceptionDetected(string aException)
	{
		Server.Report("exception", PlayerName, aException);
	}
	#endregion

	#region "In-app purchases"
	// The store answers whether a product is bought; the config only remembers the soldier purchase.
	public void initializeInAppComponent()
	{
		mInAppReady = true;
		debugLog("initializeInAppComponent(): supported = " + InAppStore.IsSupported);
	}

	public bool isInAppSupported()
	{
		return mInAppReady && InAppStore.IsSupported;
	}

	public bool isInAppPurchased(string aProductId)
	{
		return InAppStore.IsPurchased(aProductId);
	}

	public bool isAnyInAppPurchasedBesideFace()
	{
		return isInAppPurchased(INAPP_SOLDIER) || isInAppPurchased(INAPP_REMOVE_ADS);
	}

	// A purchase that the config remembers but the store does not confirm.
	public bool isInAppFakey()
	{
		return mConfig.mSoldierUnlockFeaturePurchased && !isInAppPurchased(INAPP_SOLDIER);
	}

	public string getInAppPriceTag(string aProductId)
	{
		return InAppStore.PriceTag(aProductId);
	}

	// The answer is On_InApp_Purchase_Completed(productId, purchased).
	public void purchaseInApp(string aProductId)
	{
		InAppStore.Purchase(aProductId, onPurchaseCompleted);
	}

	private void onPurchaseCompleted(string aProductId, bool aPurchased)
	{
		debugLog("onPurchaseCompleted(): " + aProductId + " --> " + aPurchased);
		if (aPurchased && aProductId == INAPP_SOLDIER)
		{
			mConfig.mSoldierUnlockFeaturePurchased = true;
			mConfig.saveSoldierConfig();
		}
		On_InApp_Purchase_Completed?.Invoke(aProductId, aPurchased);
	}

	// One On_InApp_Purchase_Completed answers: the first product restored, or none.
	public void restoreInAppPurchases()
	{
		InAppStore.Restore(vProducts => On_InApp_Purchase_Completed?.Invoke(vProducts.Length > 0 ? vProducts[0] : string.Empty, vProducts.Length > 0));
	}

	public void openOnlineStoreLink()
	{
		Application.OpenURL(STORE_URL);
	}
	#endregion

	#region "Ads"
	public void InitAdManager()
	{
		if (mAdManager == null)
		{
			mAdManager = new AdColonyManager();
			mAdManager.Initialize();
		}
	}

	// Plays an ad when one is due (none yet, or AD_INTERVAL since the last) and ads were not bought off;
	// true when one plays.
	public bool PlayAd()
	{
		if (mAdManager == null || isInAppPurchased(INAPP_REMOVE_ADS))
		{
			return false;
		}
		string vLast = PlayerPrefs.GetString(PREFS_LAST_AD, string.Empty);
		if (vLast.Length > 0 && (DateTime.UtcNow - new DateTime(long.Parse(vLast), DateTimeKind.Utc)).TotalSeconds < AD_INTERVAL)
		{
			return false;
		}
		return mAdManager.PlayAdVideo();
	}

	public void RefreshLastAdPlayed()
	{
		PlayerPrefs.SetString(PREFS_LAST_AD, DateTime.UtcNow.Ticks.ToString());
		PlayerPrefs.Save();
	}

	public void reportAdsView(bool aStarted, string aAdNetwork)
	{
		Server.Report("ads", PlayerName, (aStarted ? "started on " : "watched on ") + aAdNetwork);
	}
	#endregion

	#region "Voice recording"
	public bool isRecordingAvailable()
	{
		return Microphone.devices.Length > 0;
	}

	public bool isCurrentlyRecording()
	{
		return Microphone.IsRecording(null);
	}

	// MyUI records up to 5 s and saves the clip when the recording ends.
	public void startRecording()
	{
		MyUI.Manager.StartCoroutine(MyUI.Manager.recordVoice());
	}

	public void stopRecording()
	{
		Microphone.End(null);
	}
	#endregion

	#region "Soldiers"
	// The soldier's textures are the materials of its body mesh: the first argument of updateUISoldierHead /
	// Body / Pants is the material slot. Its weapons are children named as UFPS names weapons, id first
	// ("1M4", "31Grenades"); the one held is the one active.
	public void trackUISoldier(int aSlot)
	{
		mUISoldiers[aSlot] = GameObject.Find(aSlot == 0 ? "UISoldierHD" : "UISoldierHD_" + aSlot);
	}

	public void updateUISoldierHead(int aMaterial, int aHead, int aColour)
	{
		setUISoldierTexture(aMaterial, "head" + aHead + "_" + aColour);
	}

	public void updateUISoldierBody(int aMaterial, int aColour)
	{
		setUISoldierTexture(aMaterial, "body" + aColour);
	}

	public void updateUISoldierPants(int aMaterial, int aColour)
	{
		setUISoldierTexture(aMaterial, "pants" + aColour);
	}

	public void updateUISoldierWeapon(int aSlot, string aSoldierName, int aWeaponId, int aCamo)
	{
		showSoldierWeapon(mUISoldiers[aSlot], aWeaponId, aCamo);
	}

	private void setUISoldierTexture(int aMaterial, string aTexture)
	{
		Renderer vBody = mUISoldiers[0].GetComponentInChildren<SkinnedMeshRenderer>(true);
		Material[] vMaterials = vBody.materials;
		vMaterials[aMaterial].mainTexture = Resources.Load<Texture2D>(aTexture);
		vBody.materials = vMaterials;
	}

	private static void showSoldierWeapon(GameObject aSoldier, int aWeaponId, int aCamo)
	{
		foreach (Transform vChild in aSoldier.GetComponentsInChildren<Transform>(true))
		{
			int vDigits = 0;
			while (vDigits < vChild.name.Length && char.IsDigit(vChild.name[vDigits]))
			{
				vDigits++;
			}
			if (vDigits == 0 || vChild == aSoldier.transform)
			{
				continue;
			}
			bool vHeld = int.Parse(vChild.name.Substring(0, vDigits)) == aWeaponId;
			vChild.gameObject.SetActive(vHeld);
			Renderer vRenderer = vChild.GetComponentInChildren<Renderer>(true);
			if (vHeld && vRenderer != null)
			{
				vRenderer.material.mainTexture = Resources.Load<Texture2D>("camo" + aCamo);
			}
		}
	}

	// The remote soldiers of a match: the Player components other than the local player's.
	public GameObject getEnemyForPlayer(string aPlayerName)
	{
		foreach (Player vSoldier in FindObjectsOfType<Player>())
		{
			if (vSoldier.gameObject != mAppManager.Player && vSoldier.CharacterName == aPlayerName)
			{
				return vSoldier.gameObject;
			}
		}
		return null;
	}

	public void setEnemyWeaponForPlayer(string aPlayerName, int aOldWeaponId, int aNewWeaponId, int aCamo)
	{
		GameObject vEnemy = getEnemyForPlayer(aPlayerName);
		if (vEnemy != null)
		{
			showSoldierWeapon(vEnemy, aNewWeaponId, aCamo);
		}
	}

	public void removeEnemyForPlayer(string aPlayerName)
	{
		GameObject vEnemy = getEnemyForPlayer(aPlayerName);
		if (vEnemy != null)
		{
			Destroy(vEnemy);
		}
	}

	// A spawn point is taken when a remote soldier stands within SPAWN_CLEARANCE of it.
	public bool isPositionCollidingWithEnemies(Vector3 aPosition)
	{
		foreach (Player vSoldier in FindObjectsOfType<Player>())
		{
			if (vSoldier.gameObject != mAppManager.Player && Vector3.Distance(vSoldier.transform.position, aPosition) < SPAWN_CLEARANCE)
			{
				return true;
			}
		}
		return false;
	}

	// A match level's own animals are switched off, but for the wolf in its modes (2 wolf, 4 hunt); a soldier's
	// (the carried wolf) stays.
	public void disableEnemyAnimals()
	{
		bool vWolfMode = gameInfo.gameModeId == 2 || gameInfo.gameModeId == 4;
		foreach (AnimalAI vAnimal in FindObjectsOfType<AnimalAI>())
		{
			if (vAnimal.GetComponentInParent<Player>() == null && !(vWolfMode && vAnimal.name == "wolf"))
			{
				vAnimal.gameObject.SetActive(false);
			}
		}
	}
	#endregion
}
