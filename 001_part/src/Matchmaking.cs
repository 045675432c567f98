using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/**
 * The match's life on top of Photon and MatchController: the room (Network), the members and their
 * profiles, the wait and the vote, the roulette, the load, the rounds, the end and the score. It sends
 * MatchController's RPCs and makes the remote soldiers. The host (GameManager.mIsHost) decides: it
 * launches the selection, picks the vote, loads, starts and ends the match; every client follows the RPCs.
 */
public class Matchmaking : MonoBehaviour
{
	private enum eState
	{
		IDLE,			// not in a room
		WAITING_PLAYER,	// fewer than MIN_PLAYERS players
		WAITING_VOTE,	// the vote's countdown runs
		SELECTING,		// the roulette, then the chosen vote
		LOADING,		// the level loads
		RUNNING,
		ROUND_END,		// the break between two rounds
		ENDED,			// the score screen
		SPECTATING		// joined while a match runs
	}

	private const int MATCH_VIEW_ID			= 1;	// the MatchController's (scene) view
	private const int SOLDIER_VIEW			= 1;	// a soldier's view is its player's ID * 1000 + this
	private const int MIN_PLAYERS			= 2;
	private const int LAST_ROUND			= 2;	// rounds count from 0: three rounds
	private const float VOTE_TIME			= 30f;	// seconds, every time below in seconds
	private const float VOTE_RED_TIME		= 9f;	// the countdown's last seconds turn red
	private const float VOTE_GRACE			= 5f;	// the host's wait for late votes
	private const float SELECTION_TIME		= 30f;	// the longest wait for the roulette to stop
	private const float PREPARE_TIME		= 3f;
	private const float LOAD_TIME			= 30f;	// the host's wait for every level loaded
	private const float ROUND_BREAK			= 5f;
	private const float SCORE_TIME			= 15f;
	private const float HOT_JOIN_MIN_TIME	= 30f;	// a match closer to its end takes no one more
	private const string REMOTE_PLAYER_PREFAB	= "RemotePlayer";
	// Room property: the remaining seconds of the running match ("0" when none, as EndMatch writes it)
	private const string ROOM_RUNNING		= "__|running|__";

	public MatchController controller;

	private static Matchmaking sCurrent;

	private eState mState = eState.IDLE;
	private float mTimer;
	private float mIntroTimer;
	private Network mNetwork;
	private PhotonView mView;
	private bool mVoted;
	private bool mRedNotified;
	private string mSelectedPlayer;
	private bool mSelectionSent;
	private string mLevel;
	private int mGameMode;
	private bool mRanked;
	private float mRoundTime;
	private bool mLevelLoaded;
	private bool mMatchStarted;
	private bool mHotJoin;
	// The match's HUD is up (MyUIGameLayoutForm made for the running match); the match begins only then.
	private bool mHudShown;
	private bool mRecording;
	private bool mSpeaker;
	private bool mScoreToSave;
	private Dictionary<string, bool> mSeen = new Dictionary<string, bool>();

	void Awake()
	{
		GameObject vMatchObject = new GameObject("MatchController");
		DontDestroyOnLoad(vMatchObject);
		mView = vMatchObject.AddComponent<PhotonView>();
		mView.viewID = MATCH_VIEW_ID;
		controller = vMatchObject.AddComponent<MatchController>();
		controller.matchMaking = this;
		controller.OnLoadMatch += onLoadMatch;
		controller.OnMatchStarted += onMatchStarted;
		controller.OnRoundEnded += onRoundEnded;
		controller.OnMatchEnded += onMatchEnded;
		controller.OnCreateRemotePlayer += onCreateRemotePlayer;
		controller.OnSendPhotonPlayerInfo += sendPlayerInfo;
		controller.OnSendPhotonBasicPlayerInfo += sendBasicPlayerInfo;

		// One match at a time: a new game's Matchmaking takes the events from the old one.
		if (sCurrent != null)
		{
			sCurrent.OnDestroy();
		}
		sCurrent = this;
		GameManager.On_MP_Match_Launch += launch;
		GameManager.On_MP_Match_Quit += quit;
		GameManager.On_MP_Match_Player_Ready += onPlayerReady;
		GameManager.On_MP_Match_Voting_Completed += onVotingCompleted;
		GameManager.On_MP_Match_Selection_Completed += onSelectionCompleted;
		GameManager.On_MP_Voice_Owner_Changed += onVoiceOwnerChanged;
		GameManager.On_Chat_Send += onChatSend;
		GameManager.On_Grenade_Thrown += onGrenadeThrown;
		GameManager.On_MP_Player_Dead += onPlayerDead;
		GameManager.On_MP_Player_Respawn += onPlayerRespawn;
		GameManager.On_Wolf_Grabbed += onWolfGrabbed;
		GameManager.On_MP_Match_End_Load += onMatchHudShown;
		vp_Pickup.On_PickupItem += onPickupItem;

		InvokeRepeating("onTick", 1f, 1f);
	}

	void OnDestroy()
	{
		GameManager.On_MP_Match_Launch -= launch;
		GameManager.On_MP_Match_Quit -= quit;
		GameManager.On_MP_Match_Player_Ready -= onPlayerReady;
		GameManager.On_MP_Match_Voting_Completed -= onVotingCompleted;
		GameManager.On_MP_Match_Selection_Completed -= onSelectionCompleted;
		GameManager.On_MP_Voice_Owner_Changed -= onVoiceOwnerChanged;
		GameManager.On_Chat_Send -= onChatSend;
		GameManager.On_Grenade_Thrown -= onGrenadeThrown;
		GameManager.On_MP_Player_Dead -= onPlayerDead;
		GameManager.On_MP_Player_Respawn -= onPlayerRespawn;
		GameManager.On_Wolf_Grabbed -= onWolfGrabbed;
		GameManager.On_MP_Match_End_Load -= onMatchHudShown;
		vp_Pickup.On_PickupItem -= onPickupItem;
	}

	#region "State asked by the match creation form"
	public bool isMatchWaitingForPlayer()
	{
		return mState == eState.WAITING_PLAYER;
	}

	public bool isMatchWaitingForPlayerVote()
	{
		return mState == eState.WAITING_VOTE;
	}

	public bool isSelectingMatch()
	{
		return mState == eState.SELECTING;
	}

	// Tells On_MP_Match_Joined again for every member whose profile is known, the last one with
	// aLastMember set; aRefresh also asks the other members to send their profile again.
	public void broadcastMatchMembers(bool aRefresh)
	{
		List<MyUIPlayerInfo> vInfos = new List<MyUIPlayerInfo>();
		foreach (PhotonPlayer vMember in controller.Members)
		{
			MyUIPlayerInfo vInfo = controller.getMemberInfo(vMember.name);
			if (vInfo != null)
			{
				vInfos.Add(vInfo);
			}
		}
		for (int i = 0; i < vInfos.Count; i++)
		{
			if (GameManager.On_MP_Match_Joined != null)
			{
				GameManager.On_MP_Match_Joined(vInfos[i].playerName, vInfos[i], i == vInfos.Count - 1);
			}
		}
		if (aRefresh && PhotonNetwork.inRoom)
		{
			send("SendPhotonPlayerInfo", PhotonTargets.Others, GameManager.Manager.PlayerName);
		}
	}
	#endregion

	#region "Senders used by Player, ThirdPersonSimpleAnimation and MatchController"
	public void syncPlayer(Vector3 aPos, Quaternion aRot, float aRotCamX, string aAnim, short aPacketId, PhotonPlayer[] aPlayers)
	{
		foreach (PhotonPlayer vPlayer in aPlayers)
		{
			sendTo(vPlayer, "SyncPlayerUpdate", GameManager.Manager.PlayerName, aPos, aRot, aRotCamX, aAnim, aPacketId);
		}
	}

	public void syncPlayerAndGrenade(Vector3 aPos, Quaternion aRot, float aRotCamX, string aAnim, short aPacketId, Vector3 aPosGrenade, Quaternion aRotGrenade, PhotonPlayer[] aPlayers)
	{
		foreach (PhotonPlayer vPlayer in aPlayers)
		{
			sendTo(vPlayer, "SyncPlayerAndGrenadeUpdate", GameManager.Manager.PlayerName, aPos, aRot, aRotCamX, aAnim, aPacketId, aPosGrenade, aRotGrenade);
		}
	}

	// A hit by the local player (or the local player's own regeneration, as a negative damage): every
	// client counts it. A kill also tells the victim where the hit came from, for its ragdoll.
	public void onEnemyDamaged(string aVictimName, int aDamage, bool aHeadShot, bool aDead, int aWeaponId, Vector3 aSource, Vector3 aHitPoint)
	{
		if (!PhotonNetwork.inRoom)
		{
			return;
		}
		send("Damaged", PhotonTargets.All, GameManager.Manager.PlayerName, aVictimName, aDamage, aHeadShot, aDead, aWeaponId, aSource, aHitPoint);

		PhotonPlayer vVictim = controller.getMemberByName(aVictimName);
		if (aDead && vVictim != null && !vVictim.IsLocal)
		{
			sendTo(vVictim, "SyncPlayerDamagePosition", aVictimName, aHitPoint, aHitPoint - aSource, string.Empty);
		}
	}

	// The master client arbitrates the speaker token.
	public void tryAcquireSpeakerOwnership(string aPlayerName)
	{
		send("AcquireSpeakerOwnership", PhotonTargets.MasterClient, aPlayerName);
	}

	public void speakerOwnershipAcquired(string aPlayerName)
	{
		send("SpeakerOwnershipAcquired", PhotonTargets.All, aPlayerName);
	}
	#endregion

	#region "Room"
	// The match creation form opens without a match: find or make a room.
	private void launch()
	{
		GameManager.debugLog("Matchmaking.launch()");
		leave();
		mNetwork = gameObject.AddComponent<Network>();
	}

	private void quit()
	{
		GameManager.debugLog("Matchmaking.quit()");
		leave();
		GameManager.Manager.gameMPReadyForStartMatchSequence = false;
	}

	// Disabling Network leaves the room.
	private void leave()
	{
		stopLocalPlayer();
		if (mNetwork != null)
		{
			Destroy(mNetwork);
			mNetwork = null;
		}
		controller.reset();
		mState = eState.IDLE;
	}

	void OnJoinedRoom()
	{
		string vMe = GameManager.Manager.PlayerName;
		bool vSpectator = getRoomRemainingTime() > 0;
		GameManager.debugLog("Matchmaking.OnJoinedRoom(): " + PhotonNetwork.room.name + ", spectator " + vSpectator);

		controller.reset();
		clearMatch();
		controller.AddMember(PhotonNetwork.room, vMe, vSpectator);
		foreach (PhotonPlayer vMember in PhotonNetwork.otherPlayers)
		{
			controller.AddMember(PhotonNetwork.room, vMember.name);
		}
		mState = vSpectator ? eState.SPECTATING : eState.WAITING_PLAYER;

		sendPlayerInfo(null);
		send("SendPhotonPlayerInfo", PhotonTargets.Others, vMe);

		if (GameManager.On_MP_Match_Joined != null)
		{
			GameManager.On_MP_Match_Joined(vMe, controller.getMemberInfo(vMe), false);
		}
		if (GameManager.On_MP_Match_OfficiallyJoined != null)
		{
			GameManager.On_MP_Match_OfficiallyJoined(vSpectator);
		}
		if (PhotonNetwork.otherPlayers.Length == 0)
		{
			noPlayerAvailable();
		}
	}

	// The local player's room opened with nobody in it: nobody else online, or all of them in other rooms' matches.
	private void noPlayerAvailable()
	{
		if (PhotonNetwork.countOfPlayers <= 1)
		{
			if (GameManager.On_MP_Match_FailedToJoin_NoAvailablePlayer != null)
			{
				GameManager.On_MP_Match_FailedToJoin_NoAvailablePlayer();
			}
		}
		else if (PhotonNetwork.countOfPlayers == PhotonNetwork.countOfPlayersInRooms && GameManager.On_MP_Match_FailedToJoin_Many != null)
		{
			GameManager.On_MP_Match_FailedToJoin_Many(PhotonNetwork.countOfRooms - 1);
		}
	}

	void OnPhotonCreateRoomFailed()
	{
		GameManager.debugLog("Matchmaking.OnPhotonCreateRoomFailed()");
		if (GameManager.On_MP_Match_FailedToJoin != null)
		{
			GameManager.On_MP_Match_FailedToJoin();
		}
	}

	void OnLeftRoom()
	{
		if (mState != eState.IDLE)
		{
			stopLocalPlayer();
			controller.reset();
			mState = eState.IDLE;
		}
	}

	void OnPhotonPlayerConnected(PhotonPlayer aPlayer)
	{
		GameManager.debugLog("Matchmaking.OnPhotonPlayerConnected(): " + aPlayer.name);
		controller.AddMember(PhotonNetwork.room, aPlayer.name);
		if (GameManager.On_MP_Match_PlayerStateChanged != null)
		{
			GameManager.On_MP_Match_PlayerStateChanged(aPlayer.name, true);
		}
		if (GameManager.Manager.mIsHost && isMatchPlaying() && mTimer > HOT_JOIN_MIN_TIME)
		{
			hotJoin(aPlayer);
		}
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer aPlayer)
	{
		GameManager.debugLog("Matchmaking.OnPhotonPlayerDisconnected(): " + aPlayer.name);
		controller.RemoveMember(PhotonNetwork.room, aPlayer.name);
		mSeen.Remove(aPlayer.name);
		if (GameManager.On_MP_Match_PlayerStateChanged != null)
		{
			GameManager.On_MP_Match_PlayerStateChanged(aPlayer.name, false);
		}
		if (mVoted && mState == eState.WAITING_VOTE && controller.getActivePlayerCount() < MIN_PLAYERS &&
		    GameManager.On_MP_Match_FailedToRematch_NoAvailablePlayer != null)
		{
			GameManager.On_MP_Match_FailedToRematch_NoAvailablePlayer();
		}
	}

	// The remaining seconds of the room's running match, 0 when none runs.
	private int getRoomRemainingTime()
	{
		int vRemaining;
		string vRunning = PhotonNetwork.room.customProperties[ROOM_RUNNING] as string;
		return (vRunning != null && int.TryParse(vRunning, out vRemaining)) ? vRemaining : 0;
	}

	private void setRoomRemainingTime(float aTime)
	{
		Hashtable vProperties = new Hashtable();
		vProperties.Add(ROOM_RUNNING, ((int)aTime).ToString());
		PhotonNetwork.room.SetCustomProperties(vProperties);
	}
	#endregion

	#region "Profiles"
	// The local player's profile, to a member or (null) to all the others.
	private void sendPlayerInfo(string aMemberName)
	{
		PhotonPlayer vTo = aMemberName == null ? null : controller.getMemberByName(aMemberName);
		if (aMemberName != null && vTo == null)
		{
			return;
		}
		GameManager vManager = GameManager.Manager;
		string vMe = vManager.PlayerName;
		sendProfile(vTo, "SyncGameCountry", vMe, vManager.mConfig.mSelectedIndexCountry);
		sendProfile(vTo, "SyncGameClan", vMe, vManager.PlayerClan ?? string.Empty);
		sendProfile(vTo, "SyncGameMPScore", vMe, vManager.getEroceReyalp());
		sendProfile(vTo, "SyncGameMPRank", vMe, vManager.PlayerRank);
		sendProfile(vTo, "SyncGameMPKills", vMe, vManager.PlayerKillsStat);
		sendProfile(vTo, "SyncGameMPDeaths", vMe, vManager.PlayerDeathsStat);
		sendProfile(vTo, "SyncGameMPHeadshot", vMe, vManager.PlayerHeadshotsStat);
		sendProfile(vTo, "SyncGameMPGameplayed", vMe, vManager.getGPReyalp());
		sendProfile(vTo, "SyncGameSoldierColorIdx", vMe, vManager.mConfig.mSelectedBodyColorIndex);
		sendProfile(vTo, "SyncGameSoldierHeadColorIdx", vMe, vManager.mConfig.mSelectedHeadColorIndex);
		sendProfile(vTo, "SyncGameSoldierHeadIdx", vMe, vManager.mConfig.mSelectedHeadIndex);
		sendProfile(vTo, "SyncGameSoldierCamoIdx", vMe, vManager.mConfig.getPrimaryCamo());
		sendProfile(vTo, "SyncGameSoldierWeaponIdx", vMe, vManager.mConfig.getPrimaryWeapon());
		sendProfile(vTo, "SyncGamePowerfullDevice", vMe, vManager.IsPowerfullDevice());
		sendProfile(vTo, "SyncGameFriends", vMe, vManager.getLocalPlayerFriendsListInRoom());
		sendProfile(vTo, "SyncSpectator", vMe, controller.isPlayerSpectator(vMe));
		// No photo is sent as the one byte "~", which deletes the member's old one.
		string vPhoto = vManager.mConfig.mPhotoNetworkPath;
		sendProfile(vTo, "SyncPlayerPhoto", vMe, (!string.IsNullOrEmpty(vPhoto) && File.Exists(vPhoto)) ? File.ReadAllBytes(vPhoto) : new byte[] { (byte)'~' });
	}

	private void sendProfile(PhotonPlayer aTo, string aMethod, params object[] aArgs)
	{
		if (aTo == null)
		{
			send(aMethod, PhotonTargets.Others, aArgs);
		}
		else
		{
			sendTo(aTo, aMethod, aArgs);
		}
	}

	// What a member in the match level needs of the local player: its soldier.
	private void sendBasicPlayerInfo(string aMemberName)
	{
		PhotonPlayer vTo = controller.getMemberByName(aMemberName);
		if (vTo != null && mLevelLoaded && !controller.isPlayerSpectator(GameManager.Manager.PlayerName))
		{
			GameManager vManager = GameManager.Manager;
			sendTo(vTo, "CreateRemotePlayer", vManager.PlayerName, PhotonNetwork.player.ID, vManager.mConfig.mSelectedBodyColorIndex,
			       vManager.mConfig.getPrimaryWeapon(), vManager.mConfig.getPrimaryCamo(), vManager.mConfig.mSelectedHeadIndex,
			       vManager.mConfig.mSelectedHeadColorIndex, vManager.PlayerClan ?? string.Empty);
		}
	}
	#endregion

	#region "Wait, vote and selection"
	// The local vote, made on the game wizard or at random.
	private void onPlayerReady()
	{
		if (mVoted || !PhotonNetwork.inRoom)
		{
			return;
		}
		mVoted = true;
		GameManager vManager = GameManager.Manager;
		send("Ready", PhotonTargets.All, vManager.PlayerName);
		send("MatchSelected", PhotonTargets.All, vManager.PlayerName, vManager.gameInfo.levelName, vManager.gameInfo.gameModeId, vManager.gameMPSelectingRandom);
	}

	private void tickWaiting()
	{
		if (controller.getActivePlayerCount() < MIN_PLAYERS)
		{
			mState = eState.WAITING_PLAYER;
			return;
		}
		if (mState == eState.WAITING_PLAYER)
		{
			// The countdown starts once the match creation form shows.
			if (!GameManager.Manager.gameMPReadyForStartMatchSequence)
			{
				return;
			}
			mState = eState.WAITING_VOTE;
			mTimer = VOTE_TIME;
			mRedNotified = false;
			if (GameManager.On_MP_Match_Waiting_To_Begin != null)
			{
				GameManager.On_MP_Match_Waiting_To_Begin();
			}
		}

		mTimer -= 1f;
		if (!mVoted && mTimer >= 0f)
		{
			if (GameManager.On_MP_Match_Waiting_Time_Notify != null)
			{
				GameManager.On_MP_Match_Waiting_Time_Notify(((int)mTimer).ToString());
			}
			if (!mRedNotified && mTimer <= VOTE_RED_TIME)
			{
				mRedNotified = true;
				if (GameManager.On_MP_Match_Waiting_Time_Notify_Start != null)
				{
					GameManager.On_MP_Match_Waiting_Time_Notify_Start();
				}
			}
			// The forms then vote at random for the local player.
			if (mTimer <= 0f && GameManager.On_MP_Match_Waiting_Time_Notify_End != null)
			{
				GameManager.On_MP_Match_Waiting_Time_Notify_End();
			}
		}

		if (GameManager.Manager.mIsHost && (controller.MatchReady || mTimer <= -VOTE_GRACE))
		{
			launchSelection();
		}
	}

	// The host starts the roulette among the members' votes; without any, the countdown starts again.
	private void launchSelection()
	{
		if (drawVoter() == null)
		{
			mTimer = VOTE_TIME;
			return;
		}
		send("LaunchMatchSelection", PhotonTargets.All, UnityEngine.Random.Range(10f, 20f));
	}

	// A member who voted, drawn at random; null when nobody did.
	private string drawVoter()
	{
		List<string> vVoters = new List<string>();
		foreach (PhotonPlayer vMember in controller.Members)
		{
			if (controller.isPlayerReady(vMember.name) && !string.IsNullOrEmpty(controller.getMemberLevel(vMember.name)))
			{
				vVoters.Add(vMember.name);
			}
		}
		return (vVoters.Count > 0) ? vVoters[UnityEngine.Random.Range(0, vVoters.Count)] : null;
	}

	// The roulette starts on every client.
	private void onVotingCompleted(float aRandomRange)
	{
		mState = eState.SELECTING;
		mTimer = SELECTION_TIME;
		mSelectionSent = false;
	}

	private void onSelectionCompleted(string aPlayerName)
	{
		mSelectedPlayer = aPlayerName;
	}

	// The host tells the vote on which its roulette stops, then loads it.
	private void tickSelecting()
	{
		mTimer -= 1f;
		GameManager vManager = GameManager.Manager;
		if (!vManager.mIsHost || (mTimer > 0f && (mSelectionSent || !vManager.gameMPSelectionDone)))
		{
			return;
		}
		if (!mSelectionSent && vManager.gameMPSelectionDone)
		{
			mSelectedPlayer = vManager.gameMPSelectedPlayername;
		}
		// The chosen player left, or has no vote: draw again.
		if (mSelectedPlayer != null && (controller.getMemberByName(mSelectedPlayer) == null || string.IsNullOrEmpty(controller.getMemberLevel(mSelectedPlayer))))
		{
			mSelectedPlayer = null;
			mSelectionSent = false;
		}
		if (!mSelectionSent)
		{
			if (mSelectedPlayer == null)
			{
				mSelectedPlayer = drawVoter();
				if (mSelectedPlayer == null)
				{
					mState = eState.WAITING_PLAYER;
					return;
				}
			}
			mSelectionSent = true;
			mTimer = PREPARE_TIME;
			send("CompleteMatchSelection", PhotonTargets.All, mSelectedPlayer);
		}
		else
		{
			loadMatch();
		}
	}

	// Teams alternate over the players in a random order; each player gets its own spawn point.
	private void loadMatch()
	{
		List<string> vPlayers = new List<string>();
		foreach (PhotonPlayer vMember in controller.Members)
		{
			if (!controller.isPlayerSpectator(vMember.name))
			{
				vPlayers.Insert(UnityEngine.Random.Range(0, vPlayers.Count + 1), vMember.name);
			}
		}
		Dictionary<string, bool> vTeam1 = new Dictionary<string, bool>();
		Dictionary<string, int> vRespawnId = new Dictionary<string, int>();
		Dictionary<string, string> vTeamRespawn = new Dictionary<string, string>();
		for (int i = 0; i < vPlayers.Count; i++)
		{
			vTeam1[vPlayers[i]] = (i % 2) == 0;
			vRespawnId[vPlayers[i]] = i;
			vTeamRespawn[vPlayers[i]] = getTeamRespawnId(vTeam1[vPlayers[i]], i / 2);
		}
		send("LoadMatch", PhotonTargets.All, controller.getMemberLevel(mSelectedPlayer), controller.getMemberGamemodeId(mSelectedPlayer), true, vTeam1, vRespawnId, vTeamRespawn);
	}
	#endregion

	#region "Load, rounds and end"
	private void onLoadMatch(string aLevelname, int aGameMode, bool aRankedMatch, Dictionary<string, bool> aPlayerTeam1, Dictionary<string, int> aPlayerRespawnId, Dictionary<string, string> aPlayerTeamRespawn)
	{
		GameManager vManager = GameManager.Manager;
		string vMe = vManager.PlayerName;
		GameManager.debugLog("Matchmaking.onLoadMatch(): " + aLevelname + " - " + aGameMode);

		// A spectator that the host takes in joins the running match.
		mHotJoin = mState == eState.SPECTATING;
		if (!mHotJoin)
		{
			controller.ResetGameScore();
		}
		controller.ResetGameHealth(false);
		if (mHotJoin)
		{
			send("SyncSpectator", PhotonTargets.Others, vMe, false);
		}

		vManager.WolfGrabbed = false;
		mLevel = aLevelname;
		mGameMode = aGameMode;
		mRanked = aRankedMatch;
		mLevelLoaded = false;
		mHudShown = false;
		mMatchStarted = false;
		mSeen.Clear();
		controller.setGameController(createGameController(aGameMode));
		// A round lasts the mode's time limit (minutes); a round-based mode shares it among its rounds.
		mRoundTime = MyConfig.GameModesTimeLimit[aGameMode] * 60f;
		if (controller.isMatchRoundBased())
		{
			mRoundTime /= LAST_ROUND + 1;
		}

		vManager.PlayingRanked = aRankedMatch;
		vManager.PlayerRespawnId = aPlayerRespawnId.ContainsKey(vMe) ? aPlayerRespawnId[vMe] : -1;
		vManager.PlayerTeamRespawnId = aPlayerTeamRespawn.ContainsKey(vMe) ? aPlayerTeamRespawn[vMe] : null;
		vManager.PlayerRespawnIdDone = false;

		MyUIContext vContext = new MyUIContext();
		vContext.multiplayer = true;
		vContext.gameModeId = aGameMode;
		vContext.levelName = aLevelname;
		vContext.ranked = aRankedMatch;
		vContext.teamGamePlay = controller.isTeamGame();
		vContext.team1 = controller.isPlayerPartOfTeam1(vMe);
		MyUIGameInfo vInfo = new MyUIGameInfo();
		vInfo.levelName = aLevelname;
		vInfo.gameModeId = aGameMode;
		vInfo.context = vContext;
		vManager.gameInfo = vInfo;

		mState = eState.LOADING;
		mTimer = LOAD_TIME;
		if (GameManager.On_MP_Match_Begin_Load != null)
		{
			GameManager.On_MP_Match_Begin_Load(vInfo);
		}
	}

	// The id of a team's spawn point (MyConfig names them "1_0".., "2_0"..).
	private string getTeamRespawnId(bool aTeam1, int aIndex)
	{
		return (aTeam1 ? "1_" : "2_") + aIndex;
	}

	private IGameController createGameController(int aGameMode)
	{
		switch (aGameMode)
		{
		case 1:
			return new MatchController.TDMController(controller);
		case 2:
			return new MatchController.SDController(controller);
		case 4:
			return new MatchController.SPController(controller);
		case 5:
			return new MatchController.BDController(controller);
		default:	// free for all, and mega speed
			return new MatchController.FFAController(controller);
		}
	}

	// The match level is loaded: the local soldier starts sending, and every member learns of it.
	void OnLevelWasLoaded(int aLevel)
	{
		if (mState != eState.LOADING || mLevelLoaded || !Application.loadedLevelName.Equals(mLevel))
		{
			return;
		}
		mLevelLoaded = true;
		string vMe = GameManager.Manager.PlayerName;
		startLocalPlayer();
		send("LevelLoaded", PhotonTargets.All, vMe);
		foreach (PhotonPlayer vMember in PhotonNetwork.otherPlayers)
		{
			sendBasicPlayerInfo(vMember.name);
		}
		send("SendPhotonBasicPlayerInfo", PhotonTargets.Others, vMe);
	}

	// The host starts once every player's level is loaded (or the wait is over). The match begins here
	// once started and once the in-game screen is up, so that the HUD sees the first spawn.
	private void tickLoading()
	{
		mTimer -= 1f;
		if (GameManager.Manager.mIsHost && !mMatchStarted && !mHotJoin && (controller.MatchLoaded || mTimer <= 0f))
		{
			setRoomRemainingTime(mRoundTime);
			send("NotifyJoined", PhotonTargets.All, true);
			send("StartMatch", PhotonTargets.All);
		}
		if (!mLevelLoaded || !mHudShown || !(mMatchStarted || mHotJoin))
		{
			return;
		}
		if (!mHotJoin)
		{
			beginMatch(mRoundTime);
			return;
		}
		int vRemaining = getRoomRemainingTime();
		if (vRemaining <= 0)
		{
			GameManager.debugLog("Matchmaking: the match ended while loading, too late to join");
			stopLocalPlayer();
			mState = eState.WAITING_PLAYER;
			if (GameManager.On_MP_Match_HotJoin_TooLate != null)
			{
				GameManager.On_MP_Match_HotJoin_TooLate();
			}
			return;
		}
		beginMatch(vRemaining);
	}

	private void onMatchStarted()
	{
		mMatchStarted = true;
	}

	private void onMatchHudShown()
	{
		mHudShown = true;
	}

	private void beginMatch(float aTime)
	{
		GameManager.debugLog("Matchmaking.beginMatch(): " + aTime + " s");
		beginRound(aTime);
		if (GameManager.On_MP_Round_End_Starts != null)
		{
			GameManager.On_MP_Round_End_Starts();
		}
		mIntroTimer = ROUND_BREAK;
	}

	private void beginRound(float aTime)
	{
		mState = eState.RUNNING;
		mTimer = aTime;
		GameManager.Manager.PlayerRespawnIdDone = false;
		if (GameManager.On_MP_Match_Begin != null)
		{
			GameManager.On_MP_Match_Begin();
		}
	}

	private bool isMatchPlaying()
	{
		return mState == eState.RUNNING || mState == eState.ROUND_END;
	}

	private void tickRunning()
	{
		mTimer -= 1f;
		if (GameManager.On_MP_Match_Game_Time_Notify != null)
		{
			GameManager.On_MP_Match_Game_Time_Notify(Mathf.Max(mTimer, 0f));
		}
		if (mIntroTimer > 0f)
		{
			mIntroTimer -= 1f;
			if (mIntroTimer <= 0f && GameManager.On_MP_Round_End_Ends != null)
			{
				GameManager.On_MP_Round_End_Ends();
			}
		}
		updateCulling();
		// Every client counts the wolf and bomb seconds, as it counts the kills.
		controller.updateTeamBasedGameProgress();

		if (!GameManager.Manager.mIsHost)
		{
			return;
		}
		setRoomRemainingTime(Mathf.Max(mTimer, 1f));

		if (mTimer <= 0f || controller.isMatchCompleted())
		{
			bool vOver = !controller.isMatchRoundBased() || controller.getRound() >= LAST_ROUND ||
			            controller.getActivePlayerCount() <= 1 || controller.allMemberOfSameTeam();
			send(vOver ? "EndMatch" : "EndRound", PhotonTargets.All);
		}
	}

	// The break between two rounds, with the next round's role shown.
	private void onRoundEnded()
	{
		mState = eState.ROUND_END;
		mTimer = ROUND_BREAK;
		if (GameManager.On_MP_Round_End_Starts != null)
		{
			GameManager.On_MP_Round_End_Starts();
		}
	}

	private void tickRoundEnd()
	{
		mTimer -= 1f;
		if (mTimer > 0f)
		{
			return;
		}
		if (GameManager.On_MP_Round_End_Ends != null)
		{
			GameManager.On_MP_Round_End_Ends();
		}
		beginRound(mRoundTime);
	}

	private void onMatchEnded()
	{
		GameManager.debugLog("Matchmaking.onMatchEnded()");
		mScoreToSave = mState != eState.SPECTATING;
		mState = eState.ENDED;
		mTimer = SCORE_TIME;
		mHotJoin = false;
		stopLocalPlayer();
		releaseWolf();

		if (GameManager.Manager.mIsHost)
		{
			Dictionary<string, int> vScores = new Dictionary<string, int>();
			foreach (PhotonPlayer vMember in controller.Members)
			{
				MyUIPlayerInfo vInfo = controller.getMemberInfo(vMember.name);
				if (vInfo != null)
				{
					vScores[vMember.name] = vInfo.score;
				}
			}
			send("SyncGameScore", PhotonTargets.Others, vScores);
			send("NotifyJoined", PhotonTargets.All, false);
		}
		if (GameManager.On_MP_Match_End != null)
		{
			GameManager.On_MP_Match_End();
		}
	}

	// After the score, the room waits for the next vote.
	private void tickEnded()
	{
		mTimer -= 1f;
		if (mTimer > 0f)
		{
			return;
		}
		// The score screen tallies the match score onto the MP score shown, which takes it in only now.
		if (mScoreToSave)
		{
			mScoreToSave = false;
			controller.updateMPScore();
		}
		string vMe = GameManager.Manager.PlayerName;
		if (controller.isPlayerSpectator(vMe))
		{
			send("SyncSpectator", PhotonTargets.All, vMe, false);
		}
		clearMatch();
		mState = eState.WAITING_PLAYER;
		if (GameManager.On_MP_Score_Completed != null)
		{
			GameManager.On_MP_Score_Completed(PhotonNetwork.inRoom);
		}
	}

	private void clearMatch()
	{
		GameManager vManager = GameManager.Manager;
		controller.MatchEndDone = false;
		mVoted = false;
		mSelectedPlayer = null;
		mSelectionSent = false;
		mLevelLoaded = false;
		mMatchStarted = false;
		mHotJoin = false;
		vManager.gameMPSelectingRandom = false;
		vManager.gameMPSelectionDone = false;
	}

	// The host takes a player who joins a running match in: the smaller team, the players' counts, the load.
	private void hotJoin(PhotonPlayer aPlayer)
	{
		GameManager.debugLog("Matchmaking.hotJoin(): " + aPlayer.name);
		Dictionary<string, bool> vTeam1 = new Dictionary<string, bool>();
		int vTeam1Count = 0;
		foreach (PhotonPlayer vMember in controller.Members)
		{
			if (vMember != aPlayer && !controller.isPlayerSpectator(vMember.name))
			{
				vTeam1[vMember.name] = controller.isPlayerPartOfTeam1(vMember.name);
				vTeam1Count += vTeam1[vMember.name] ? 1 : -1;
			}
		}
		vTeam1[aPlayer.name] = vTeam1Count <= 0;
		send("SyncPlayerTeam", PhotonTargets.All, aPlayer.name, vTeam1[aPlayer.name]);

		Dictionary<string, int> vRespawnId = new Dictionary<string, int>();
		vRespawnId[aPlayer.name] = vTeam1.Count - 1;
		Dictionary<string, string> vTeamRespawn = new Dictionary<string, string>();
		vTeamRespawn[aPlayer.name] = getTeamRespawnId(vTeam1[aPlayer.name], UnityEngine.Random.Range(0, 4));
		sendTo(aPlayer, "LoadMatch", mLevel, mGameMode, mRanked, vTeam1, vRespawnId, vTeamRespawn);

		int vTeam1Wins, vTeam2Wins, vRound;
		bool vTeamGame;
		controller.getStats(out vTeam1Wins, out vTeam2Wins, out vRound, out vTeamGame);
		foreach (string vMember in vTeam1.Keys)
		{
			MyUIPlayerInfo vInfo = controller.getMemberInfo(vMember);
			if (vInfo != null)
			{
				sendTo(aPlayer, "SyncInGameStats", vMember, vInfo.kill, vInfo.death, 0, 0, vTeam1Wins, vTeam2Wins, vRound, vTeamGame);
			}
		}
	}
	#endregion

	#region "Soldiers"
	// The local soldier: the UFPS player, with its view, Player and dummy third-person body.
	private void startLocalPlayer()
	{
		GameObject vLocal = GameManager.Manager.mAppManager.Player;
		vLocal.GetComponent<PhotonView>().viewID = PhotonNetwork.player.ID * 1000 + SOLDIER_VIEW;
		Player vPlayer = vLocal.GetComponent<Player>();
		vPlayer.CharacterName = GameManager.Manager.PlayerName;
		vPlayer.enabled = true;
		vPlayer.initRemotePlayer(true);
	}

	// Disabling the local Player drops its UFPS bindings; its coroutines stop with it.
	private void stopLocalPlayer()
	{
		Player vPlayer = GameManager.Manager.mAppManager.Player.GetComponent<Player>();
		if (vPlayer != null && vPlayer.enabled)
		{
			vPlayer.StopAllCoroutines();
			vPlayer.enabled = false;
		}
	}

	// A member's soldier in the match level (the RemotePlayer prefab: PhotonView, Player and
	// ThirdPersonSimpleAnimation), its view numbered as the member's own.
	private void onCreateRemotePlayer(string aPlayerName, int aPhotonPlayerId, int aSoldierColorIdx, int aSoldierWeaponIdx, int aSoldierCamoIdx, int aSoldierHeadIdx, int aSoldierHeadColorIdx, string aClan)
	{
		if (!mLevelLoaded || GameManager.Manager.IsLocalPlayer(aPlayerName) || GameManager.Manager.getEnemyForPlayer(aPlayerName) != null)
		{
			return;
		}
		GameManager.debugLog("Matchmaking.onCreateRemotePlayer(): " + aPlayerName);
		GameObject vSoldier = (GameObject)Instantiate(Resources.Load(REMOTE_PLAYER_PREFAB, typeof(GameObject)));
		vSoldier.name = aPlayerName;
		vSoldier.GetComponent<PhotonView>().viewID = aPhotonPlayerId * 1000 + SOLDIER_VIEW;
		Player vPlayer = vSoldier.GetComponent<Player>();
		vPlayer.CharacterName = aPlayerName;
		vPlayer.SoldierColor = aSoldierColorIdx;
		vPlayer.SoldierWeapon = aSoldierWeaponIdx + 1;
		vPlayer.mLatestSoldierWeapon = aSoldierWeaponIdx + 1;
		vPlayer.SoldierCamo = aSoldierCamoIdx;
		vPlayer.SoldierHead = aSoldierHeadIdx;
		vPlayer.SoldierHeadColor = aSoldierHeadColorIdx;
		vPlayer.Clan = aClan;
		vPlayer.initRemotePlayer(false);
		GameManager.Manager.setEnemyWeaponForPlayer(aPlayerName, 0, aSoldierWeaponIdx + 1, aSoldierCamoIdx);
	}

	// Each remote player learns whether the local player sees it, to send less often when not.
	private void updateCulling()
	{
		foreach (Player vSoldier in FindObjectsOfType<Player>())
		{
			if (vSoldier.gameObject == GameManager.Manager.mAppManager.Player)
			{
				continue;
			}
			IOCcustom vOcclusion = vSoldier.GetComponent<IOCcustom>();
			bool vSeen = vOcclusion == null || vOcclusion.isSeen();
			bool vPrevious;
			PhotonPlayer vMember = controller.getMemberByName(vSoldier.CharacterName);
			if (vMember != null && (!mSeen.TryGetValue(vSoldier.CharacterName, out vPrevious) || vPrevious != vSeen))
			{
				mSeen[vSoldier.CharacterName] = vSeen;
				sendTo(vMember, "SyncPlayerCulling", GameManager.Manager.PlayerName, vSeen);
			}
		}
	}
	#endregion

	#region "Local events sent to the match"
	private void onChatSend(string aMessage)
	{
		if (PhotonNetwork.inRoom)
		{
			send("Chatting", PhotonTargets.All, GameManager.Manager.PlayerName, aMessage);
		}
	}

	private void onGrenadeThrown(int aGrenadeType)
	{
		if (isMatchPlaying())
		{
			send("ThrowGrenade", PhotonTargets.Others, GameManager.Manager.PlayerName, aGrenadeType);
		}
	}

	private void onPlayerDead(bool aSpectating)
	{
		releaseWolf();
		if (isMatchPlaying())
		{
			send("Dead", PhotonTargets.All, GameManager.Manager.PlayerName, aSpectating);
		}
	}

	private void onPlayerRespawn(Vector3 aPosition)
	{
		if (isMatchPlaying())
		{
			send("Respawn", PhotonTargets.All, GameManager.Manager.PlayerName, aPosition);
		}
	}

	// The wolf that the local soldier carries stays where he dies, or in the level when the match ends.
	private void releaseWolf()
	{
		AnimalAI vWolf = GameManager.Manager.mAppManager.Player.GetComponentInChildren<AnimalAI>();
		if (vWolf != null)
		{
			vWolf.releaseTheWolf(false, GameManager.Manager.PlayerName);
		}
	}

	// The wolf carried by the local player.
	private void onWolfGrabbed(bool aGrabbed)
	{
		if (!isMatchPlaying())
		{
			return;
		}
		if (aGrabbed)
		{
			send("SyncWolfInfo", PhotonTargets.Others, GameManager.Manager.PlayerName, true);
		}
		else
		{
			send("UpdateObjectStatus", PhotonTargets.Others, "yp", GameManager.Manager.PlayerName, false);
		}
	}

	// The wolf killed by the local player: in the hunt mode, the round goes to the hunters.
	public void onWolfKilled()
	{
		if (isMatchPlaying())
		{
			send("UpdateObjectStatus", PhotonTargets.All, "yp_dead", GameManager.Manager.PlayerName, false);
		}
	}

	// A pickup taken by the local player goes for everyone; slow motion too.
	private void onPickupItem(string aInventoryName)
	{
		if (!isMatchPlaying())
		{
			return;
		}
		Vector3 vPlayerPosition = GameManager.Manager.mAppManager.Player.transform.position;
		GameObject vNearest = null;
		foreach (GameObject vPickup in GameObject.FindGameObjectsWithTag("Pickup"))
		{
			vp_Pickup vPickupCom = vPickup.GetComponent<vp_Pickup>();
			if (vPickupCom != null && vPickupCom.InventoryName.Equals(aInventoryName) &&
			    (vNearest == null || Vector3.Distance(vPickup.transform.position, vPlayerPosition) < Vector3.Distance(vNearest.transform.position, vPlayerPosition)))
			{
				vNearest = vPickup;
			}
		}
		if (vNearest != null)
		{
			send("RemovePickup", PhotonTargets.Others, aInventoryName, vNearest.transform.position);
		}
		if (aInventoryName.Equals("Slomo"))
		{
			send("UpdateSlomoMode", PhotonTargets.Others, true);
		}
	}

	// The speaker token follows the local voice recording.
	private void updateVoice()
	{
		bool vRecording = Microphone.IsRecording(null);
		if (vRecording && !mRecording)
		{
			controller.tryAcquireSpeakerOwnership();
		}
		else if (!vRecording && mRecording && mSpeaker)
		{
			send("ReleaseSpeakerOwnership", PhotonTargets.All, GameManager.Manager.PlayerName);
		}
		mRecording = vRecording;
	}

	private void onVoiceOwnerChanged(string aPlayerName, bool aAcquired)
	{
		if (GameManager.Manager.IsLocalPlayer(aPlayerName))
		{
			mSpeaker = aAcquired;
		}
	}
	#endregion

	// Once a second.
	private void onTick()
	{
		if (!PhotonNetwork.inRoom)
		{
			return;
		}
		switch (mState)
		{
		case eState.WAITING_PLAYER:
		case eState.WAITING_VOTE:
			tickWaiting();
			break;
		case eState.SELECTING:
			tickSelecting();
			break;
		case eState.LOADING:
			tickLoading();
			break;
		case eState.RUNNING:
			tickRunning();
			break;
		case eState.ROUND_END:
			tickRoundEnd();
			break;
		case eState.ENDED:
			tickEnded();
			break;
		}
		if (isMatchPlaying())
		{
			updateVoice();
		}
	}

	private void send(string aMethod, PhotonTargets aTargets, params object[] aArgs)
	{
		mView.RPC(aMethod, aTargets, aArgs);
	}

	private void sendTo(PhotonPlayer aPlayer, string aMethod, params object[] aArgs)
	{
		mView.RPC(aMethod, aPlayer, aArgs);
	}
}
