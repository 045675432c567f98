// Jobs 23-25: the match room and its vote, a match of each mode with a remote player added through the Photon
// stand-in (the tests act for it with the RPCs its client would send), and the score screen.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MatchTests
{
	const string RIVAL = "Rival";
	const string LEVEL = "helipad";

	static string Me
	{
		get { return GameManager.Manager.PlayerName; }
	}

	static MatchController Controller
	{
		get { return GameManager.Manager.matchmaking.controller; }
	}

	// Game time in bigger frame steps (the match counts whole seconds, one tick a frame at most).
	static void Seconds(float aSeconds, float aStep = 0.1f)
	{
		Engine.FrameStep = aStep;
		Engine.Frames(Mathf.CeilToInt(aSeconds / aStep));
		Engine.FrameStep = 0.02f;
	}

	// Main menu → Multiplayer → play as guest; the lobby's ad notice is closed.
	static void IntoLobbyAsGuest()
	{
		TestGame.StartAtMainMenu();
		TestGame.TapKey("btnMultiplayer");
		TestGame.TapKey("btnPlayAsGuest", 100);
		TestGame.TapKey("btnOk");
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
	}

	static void Send(PhotonPlayer aFrom, string aMethod, params object[] aArgs)
	{
		PhotonNetwork.SendRpcAs(aFrom, Controller.photonView, aMethod, aArgs);
	}

	// A remote player comes into the room and sends its profile, as its client does on joining.
	static PhotonPlayer Join(string aName, bool aSpectator = false)
	{
		PhotonPlayer vPlayer = PhotonNetwork.AddRemotePlayer(aName);
		SendProfile(vPlayer, aSpectator);
		return vPlayer;
	}

	// Its profile (what Matchmaking sends for the local player); a spectator joined while a match ran.
	static void SendProfile(PhotonPlayer aPlayer, bool aSpectator)
	{
		string vName = aPlayer.name;
		Send(aPlayer, "SyncGameCountry", vName, 3);
		Send(aPlayer, "SyncGameClan", vName, "");
		Send(aPlayer, "SyncGameMPScore", vName, 5200);
		Send(aPlayer, "SyncGameMPRank", vName, 7L);
		Send(aPlayer, "SyncGameMPKills", vName, 40L);
		Send(aPlayer, "SyncGameMPDeaths", vName, 20L);
		Send(aPlayer, "SyncGameMPHeadshot", vName, 5L);
		Send(aPlayer, "SyncGameMPGameplayed", vName, 4);
		Send(aPlayer, "SyncGameSoldierColorIdx", vName, 0);
		Send(aPlayer, "SyncGameSoldierHeadColorIdx", vName, 0);
		Send(aPlayer, "SyncGameSoldierHeadIdx", vName, 0);
		Send(aPlayer, "SyncGameSoldierCamoIdx", vName, 0);
		Send(aPlayer, "SyncGameSoldierWeaponIdx", vName, 0);
		Send(aPlayer, "SyncGamePowerfullDevice", vName, true);
		Send(aPlayer, "SyncGameFriends", vName, new string[0]);
		Send(aPlayer, "SyncSpectator", vName, aSpectator);
		Send(aPlayer, "SyncPlayerPhoto", vName, new byte[] { (byte)'~' });
	}

	// A remote player's vote, as its client sends it (once).
	static void Vote(PhotonPlayer aPlayer, int aMode, string aLevel = LEVEL)
	{
		Send(aPlayer, "Ready", aPlayer.name);
		Send(aPlayer, "MatchSelected", aPlayer.name, aLevel, aMode, false);
	}

	// Vote → the game mode (screen 8) and the level (screen 9) picked with the arrows → back to the room.
	static void VoteOnWizard(int aMode, string aLevel = LEVEL)
	{
		TestGame.TapKey("btnVote");
		PickOnWizard(aMode);
		TestGame.TapKey("btnNext");
		PickOnWizard(Array.IndexOf(MyConfig.GameLevels, aLevel));
		TestGame.TapKey("btnStart");
	}

	// The wizard opens on the last pick: back to the first item (its left arrow then hides), then right.
	static void PickOnWizard(int aIndex)
	{
		while (UIToolkit.findVisible("arrow_left.png") != null)
			TestGame.Tap("arrow_left.png", 5);
		for (int i = 0; i < aIndex; i++)
			TestGame.Tap("arrow_right.png", 5);
	}

	static List<PhotonNetwork.RemoteRpc> Sent(string aMethod)
	{
		return PhotonNetwork.SentRpcs.FindAll(r => r.Method == aMethod);
	}

	// What the remote player's client does once the host loads the match: its level is loaded, and it answers the
	// local client's call for soldiers with its own.
	static void LoadAs(PhotonPlayer aPlayer)
	{
		Send(aPlayer, "LevelLoaded", aPlayer.name);
		Send(aPlayer, "CreateRemotePlayer", aPlayer.name, aPlayer.ID, 0, 0, 0, 0, 0, "");
	}

	// From the lobby: Play, the rival joins, both vote this mode, the roulette, the load; the match runs on the HUD.
	static PhotonPlayer PlayMatch(int aMode)
	{
		IntoLobbyAsGuest();
		TestGame.TapKey("btnPlay");
		PhotonPlayer vRival = Join(RIVAL);
		Seconds(2);
		VoteOnWizard(aMode);
		Vote(vRival, aMode);
		// once the local level is loaded (its client asks the others for their soldiers)
		for (int i = 0; i < 60 && Sent("SendPhotonBasicPlayerInfo").Count == 0; i++)
			Seconds(0.5f);
		LoadAs(vRival);
		for (int i = 0; i < 40 && !(TestGame.ScreenId == MyUI.SCREEN_INGAME && Controller.Joined); i++)
			Seconds(0.5f);
		// the match begins on the next second's tick
		Seconds(1);
		Assert.Equal(LEVEL, Application.loadedLevelName);
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		return vRival;
	}

	// The rival kills the local player, whose client reports the death and respawns after its delay.
	static void RivalKillsMe(PhotonPlayer aRival)
	{
		Send(aRival, "Damaged", aRival.name, Me, 100, false, true, 1, Vector3.zero, Vector3.zero);
		Seconds(4, 0.5f);
	}

	// Job 23: Play opens a room; with a second player the vote opens; the local vote is made on the game wizard;
	// the roulette draws one of the two votes and that match loads for both.
	[Fact]
	public void AVoteOnTheWizardGoesThroughTheRouletteToTheChosenMatch()
	{
		IntoLobbyAsGuest();
		TestGame.TapKey("btnPlay");
		Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
		Assert.True(TestGame.Shows("\"1/8\""));
		PhotonPlayer vRival = Join(RIVAL);
		Seconds(2);
		Assert.True(TestGame.Shows("\"2/8\""));
		VoteOnWizard(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_CREATE, TestGame.ScreenId);
		Assert.True(TestGame.Shows(LanguageManager.GetText("labelModeTDMShort") + " / " + LanguageManager.GetText("labelLevelHelipad")));
		Vote(vRival, 4, "shipyard");
		Seconds(1.5f);
		Assert.True(TestGame.ShowsKey("labelMatchSelectingGame"));
		for (int i = 0; i < 30 && Sent("LoadMatch").Count == 0; i++)
			Seconds(0.5f);
		Assert.True(TestGame.ShowsKey("labelMatchPreparing"));
		bool vMine = GameManager.Manager.gameMPSelectedPlayername == Me;
		object[] vLoad = Sent("LoadMatch")[0].Args;
		Assert.Equal(vMine ? LEVEL : "shipyard", vLoad[0]);
		Assert.Equal(vMine ? 1 : 4, vLoad[1]);
		Dictionary<string, bool> vTeam1 = (Dictionary<string, bool>)vLoad[3];
		Assert.NotEqual(vTeam1[Me], vTeam1[RIVAL]);
		Seconds(12);
		Assert.Equal(vMine ? LEVEL : "shipyard", Application.loadedLevelName);
		Assert.Equal(vMine ? 1 : 4, GameManager.Manager.gameInfo.gameModeId);
	}

	// Job 23: alone, the room waits; the vote's countdown ends in a random vote; the other player leaving then
	// leaves nobody to play against.
	[Fact]
	public void TheRoomWaitsForASecondPlayerAndTheCountdownVotesAtRandom()
	{
		IntoLobbyAsGuest();
		TestGame.TapKey("btnPlay");
		Seconds(5);
		Assert.False(TestGame.ShowsKey("btnVote"));
		Assert.True(TestGame.Shows("\"1/8\""));
		PhotonPlayer vRival = Join(RIVAL);
		Seconds(2);
		Assert.True(TestGame.ShowsKey("btnVote") && TestGame.ShowsKey("btnRandom"));
		Assert.Empty(Sent("MatchSelected"));
		Seconds(30);
		object[] vVote = Assert.Single(Sent("MatchSelected")).Args;
		Assert.Equal(Me, vVote[0]);
		Assert.True((bool)vVote[3]);
		Assert.Contains((string)vVote[1], MyConfig.GameLevels);
		PhotonNetwork.RemoveRemotePlayer(RIVAL);
		Seconds(1);
		Assert.True(TestGame.ShowsKey("errorRematchNoPlayer"));
		TestGame.Tap("back.png");
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		Assert.False(PhotonNetwork.inRoom);
	}

	// Job 24 (TDM): the rival's kills count for its team; the 50th ends the match for everyone, long before the
	// time limit, and the winning side scores more.
	[Fact]
	public void TeamDeathmatchEndsWhenATeamReachesFiftyKills()
	{
		PhotonPlayer vRival = PlayMatch(1);
		for (int i = 0; i < 49; i++)
			RivalKillsMe(vRival);
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		Assert.Equal(49, Controller.getMemberInfo(RIVAL).kill);
		Assert.Equal(49, Controller.getMemberInfo(Me).death);
		Assert.Equal(49, Sent("Dead").Count);
		Assert.Empty(Sent("EndMatch"));
		RivalKillsMe(vRival);
		Assert.Single(Sent("EndMatch"));
		Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, TestGame.ScreenId);
		Assert.Equal(RIVAL, Controller.getPlayerInfoByRank(1).playerName);
		Assert.Equal(Controller.isPlayerPartOfTeam1(RIVAL), Controller.isTeam1Winners());
	}

	// A round of the hunt or bomb mode lasts a third of the mode's time limit.
	static float RoundTime(int aMode)
	{
		return MyConfig.GameModesTimeLimit[aMode] * 60 / 3f;
	}

	// Job 24 (hunt): three rounds, the sides taking turns to protect the wolf; its death ends a round early for
	// the hunters, the clock gives it to the protectors; the side with more rounds wins the match.
	[Fact]
	public void HuntIsPlayedInThreeRoundsWonByTheWolfsDeathOrTheClock()
	{
		PhotonPlayer vRival = PlayMatch(4);
		Assert.Equal(Controller.isPlayerPartOfTeam1(Me), Controller.isLocalPlayerProtecting());
		for (int vRound = 0; vRound < 3; vRound++)
		{
			bool vProtecting = Controller.isLocalPlayerProtecting();
			Assert.Equal(vRound, Controller.getRound());
			if (vProtecting)
			{
				// the rival hunts and kills the wolf
				Send(vRival, "UpdateObjectStatus", "yp_dead", RIVAL, false);
				Seconds(1.5f);
			}
			else
			{
				Seconds(RoundTime(4) - 5, 1f);
				Assert.Equal(vRound, Controller.getRound());
				Seconds(6, 1f);
			}
			Assert.False(Controller.isLocalPlayerWinLastRound());
			if (vRound < 2)
			{
				Assert.Equal(vRound + 1, Sent("EndRound").Count);
				// the break shows the local player's role in the next round, the other one
				Assert.True(TestGame.ShowsKey(vProtecting ? "labelRoundHunt" : "labelRoundProtect"));
				Seconds(6);
			}
		}
		Assert.Single(Sent("EndMatch"));
		Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, TestGame.ScreenId);
		Assert.Equal(Controller.isPlayerPartOfTeam1(RIVAL), Controller.isTeam1Winners());
		Assert.Equal(!Controller.isPlayerPartOfTeam1(RIVAL), Controller.isTeam2Winners());
	}

	// Job 24 (bomb): three rounds, the sides taking turns to plant; a planted bomb left to the clock wins the round
	// for the planting side, a defuse ends it early for the defenders.
	[Fact]
	public void BombModeIsPlayedInThreeRoundsWonByTheBombOrTheDefuse()
	{
		PhotonPlayer vRival = PlayMatch(5);
		Assert.Equal(Controller.isPlayerPartOfTeam1(Me), Controller.isLocalPlayerProtecting());
		for (int vRound = 0; vRound < 3; vRound++)
		{
			bool vPlanting = Controller.isLocalPlayerProtecting();
			if (vPlanting)
			{
				// the rival defends and defuses: the round ends at the next second
				Send(vRival, "BombState", RIVAL, false, 0);
				Seconds(1.5f);
			}
			else
			{
				// the rival plants: its client's bomb is on every client
				Send(vRival, "BombState", RIVAL, true, 0);
				GameObject vBomb = new GameObject("Bomb(Clone)");
				Seconds(0.5f);
				Assert.True(TestGame.ShowsKey("labelBombPlanted"));
				Seconds(RoundTime(5) - 5, 1f);
				Assert.Equal(vRound, Controller.getRound());
				Seconds(6, 1f);
				UnityEngine.Object.Destroy(vBomb);
			}
			Assert.False(Controller.isLocalPlayerWinLastRound());
			if (vRound < 2)
			{
				Assert.Equal(vRound + 1, Controller.getRound());
				Assert.True(TestGame.ShowsKey(vPlanting ? "labelRoundDefuse" : "labelRoundPlanBomb"));
				Seconds(6);
			}
		}
		Assert.Single(Sent("EndMatch"));
		Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, TestGame.ScreenId);
		Assert.Equal(Controller.isPlayerPartOfTeam1(RIVAL), Controller.isTeam1Winners());
	}

	// Job 24 (wolf): the clock ends it (nothing in these sources grabs the wolf, whose holding would score).
	[Fact]
	public void TheWolfModeEndsAtItsTimeLimit()
	{
		PlayMatch(2);
		Seconds(MyConfig.GameModesTimeLimit[2] * 60 - 4, 1f);
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		Assert.Empty(Sent("EndMatch"));
		Seconds(3, 1f);
		Assert.Single(Sent("EndMatch"));
		Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, TestGame.ScreenId);
	}

	// Job 24: chat typed on the HUD goes to the other players and shows, as does theirs; the voice recording
	// started from the options takes the speaker token, which the host grants.
	[Fact]
	public void ChatAndTheVoiceTokenReachTheOtherPlayers()
	{
		PhotonPlayer vRival = PlayMatch(0);
		TestGame.Tap("chat.png", 5);
		TestGame.Run("type hello all", "frames 5");
		object[] vChat = Assert.Single(Sent("Chatting")).Args;
		Assert.Equal(new object[] { Me, "hello all" }, vChat);
		Assert.True(TestGame.Shows("hello all"));
		Send(vRival, "Chatting", RIVAL, "gg");
		Seconds(0.2f);
		Assert.True(TestGame.Shows("gg"));

		TestGame.Tap("pause.png");
		TestGame.TapKey("btnStartRecording");
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		Seconds(1.5f);
		Assert.Equal(new object[] { Me }, Assert.Single(Sent("SpeakerOwnershipAcquired")).Args);
		Assert.NotNull(UIToolkit.findVisible("speaker.png"));
		// the recording ends after its 5 s and the token is given back
		Seconds(5);
		Assert.Equal(new object[] { Me }, Assert.Single(Sent("ReleaseSpeakerOwnership")).Args);
		Assert.Null(UIToolkit.findVisible("speaker.png"));
		// with the rival speaking, a free-for-all has no room for a second speaker
		Send(vRival, "AcquireSpeakerOwnership", RIVAL);
		Seconds(0.2f);
		Assert.Equal(2, Sent("SpeakerOwnershipAcquired").Count);
		TestGame.Tap("pause.png");
		TestGame.TapKey("btnStartRecording");
		Seconds(1.5f);
		Assert.Equal(2, Sent("SpeakerOwnershipAcquired").Count);
		Assert.Null(UIToolkit.findVisible("speaker.png"));
	}

	// Job 24: a player joining the running match is announced and taken in by the host (team, load, counts),
	// its soldier comes; players leaving are announced, and the last one leaving ends the match.
	[Fact]
	public void APlayerJoiningTheRunningMatchIsTakenInAndTheLastOneLeavingEndsIt()
	{
		PhotonPlayer vRival = PlayMatch(1);
		RivalKillsMe(vRival);
		Seconds(30);
		PhotonPlayer vLate = Join("Late", true);
		Seconds(0.5f);
		Assert.True(TestGame.Shows(string.Format(LanguageManager.GetText("labelJoined"), "Late")));
		PhotonNetwork.RemoteRpc vLoad = Assert.Single(Sent("LoadMatch").FindAll(r => r.To[0] == vLate));
		Assert.Equal(LEVEL, vLoad.Args[0]);
		Dictionary<string, bool> vTeam1 = (Dictionary<string, bool>)vLoad.Args[3];
		Assert.Equal(3, vTeam1.Count);
		// the late player's team is the smaller one, team 1 when both are even
		Assert.NotEqual(vTeam1[Me], vTeam1[RIVAL]);
		Assert.True(vTeam1["Late"]);
		Assert.Contains(Sent("SyncInGameStats"), r => r.To[0] == vLate && RIVAL.Equals(r.Args[0]) && 1.Equals(r.Args[1]));
		// its client leaves the spectators, loads the level and sends its soldier
		Send(vLate, "SyncSpectator", "Late", false);
		LoadAs(vLate);
		Seconds(0.5f);
		Assert.True(Controller.isPlayerHotJoin("Late"));
		Assert.NotNull(GameManager.Manager.getEnemyForPlayer("Late"));
		Assert.Equal(3, Controller.getActivePlayerCount());

		PhotonNetwork.RemoveRemotePlayer("Late");
		Seconds(0.5f);
		Assert.True(TestGame.Shows(string.Format(LanguageManager.GetText("labelLeft"), "Late")));
		Assert.Null(GameManager.Manager.getEnemyForPlayer("Late"));
		Seconds(2);
		Assert.Empty(Sent("EndMatch"));
		PhotonNetwork.RemoveRemotePlayer(RIVAL);
		Seconds(2);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, TestGame.ScreenId);
	}

	// Job 24: Play finds another host's open room whose match runs: the local player watches, the host takes it
	// in, it loads the level and plays the time left; the host ends the match.
	[Fact]
	public void JoiningAnotherHostsRunningMatchPlaysTheTimeLeft()
	{
		IntoLobbyAsGuest();
		ExitGames.Client.Photon.Hashtable vProperties = new ExitGames.Client.Photon.Hashtable();
		vProperties.Add("s", 0);
		vProperties.Add("low", true);
		vProperties.Add("__|running|__", "200");
		PhotonNetwork.AddRemoteRoom("BossRoom", 8, vProperties, "Boss");
		TestGame.TapKey("btnPlay");
		Assert.Equal("BossRoom", PhotonNetwork.room.name);
		Assert.False(GameManager.Manager.mIsHost);
		PhotonPlayer vBoss = PhotonNetwork.otherPlayers[0];
		SendProfile(vBoss, false);
		Seconds(1);
		Assert.True(TestGame.ShowsKey("labelMatchSpectator"));
		Assert.Contains(Sent("SyncSpectator"), r => r.Args[0].Equals(Me) && true.Equals(r.Args[1]));

		// the host's hot join
		Send(vBoss, "SyncPlayerTeam", Me, true);
		Send(vBoss, "LoadMatch", LEVEL, 1, true, new Dictionary<string, bool> { { "Boss", false }, { Me, true } },
			new Dictionary<string, int> { { Me, 1 } }, new Dictionary<string, string> { { Me, "1_0" } });
		Send(vBoss, "SyncInGameStats", "Boss", 3, 1, 0, 0, 3, 1, 0, true);
		for (int i = 0; i < 40 && Application.loadedLevelName != LEVEL; i++)
			Seconds(0.5f);
		LoadAs(vBoss);
		Seconds(3);
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		Assert.Contains(Sent("SyncSpectator"), r => r.Args[0].Equals(Me) && false.Equals(r.Args[1]));
		Assert.Contains(Sent("CreateRemotePlayer"), r => r.Args[0].Equals(Me) && r.To[0] == vBoss);
		Assert.NotNull(GameManager.Manager.getEnemyForPlayer("Boss"));
		Assert.Equal(3, Controller.getMemberInfo("Boss").kill);
		// the clock goes on from the room's time left
		Assert.True(TestGame.Shows("03:1"));
		Send(vBoss, "EndMatch");
		Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, TestGame.ScreenId);
		Assert.Empty(Sent("EndMatch"));
	}

	// Job 25: the podium ranks the players by their match score; the table then tallies each one's match score
	// onto the MP score, which is kept with the stats; after the score, the room again, where a rematch is voted
	// and played to its end (the rival leaving).
	[Fact]
	public void TheScoreScreenRanksThePlayersAndLeadsBackToTheRoomForARematch()
	{
		PhotonPlayer vRival = PlayMatch(0);
		RivalKillsMe(vRival);
		RivalKillsMe(vRival);
		// a free-for-all ends with its clock
		for (int i = 0; i < 700 && Sent("EndMatch").Count == 0; i++)
			Seconds(1, 1f);
		Seconds(5);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, TestGame.ScreenId);
		Assert.Equal(RIVAL, Controller.getPlayerInfoByRank(1).playerName);
		Assert.Equal(Me, Controller.getPlayerInfoByRank(2).playerName);
		// the podium's MP scores, then the table's tally: the rival's 2 kills onto its 5200
		Assert.True(TestGame.Shows("\"5200\""));
		Seconds(3);
		Assert.True(TestGame.Shows("\"5202\""));
		Assert.False(TestGame.Shows("\"5203\""));
		for (int i = 0; i < 30 && TestGame.ScreenId != MyUI.SCREEN_MPMATCH_CREATE; i++)
			Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_CREATE, TestGame.ScreenId);
		Assert.Equal(2, GameManager.Manager.PlayerDeathsStat);
		Assert.Equal(1, GameManager.Manager.getGPReyalp());
		Assert.Equal(5000, GameManager.Manager.getEroceReyalp());

		Seconds(2);
		VoteOnWizard(4);
		Vote(vRival, 4);
		for (int i = 0; i < 60 && Sent("SendPhotonBasicPlayerInfo").Count < 2; i++)
			Seconds(0.5f);
		LoadAs(vRival);
		Seconds(3);
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		Assert.Equal(4, GameManager.Manager.gameInfo.gameModeId);
		PhotonNetwork.RemoveRemotePlayer(RIVAL);
		Seconds(2);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, TestGame.ScreenId);
	}

	// Job 24 (Player, ThirdPersonSimpleAnimation): the rival's soldier follows its client's packets, falls when
	// its client reports the death, comes back where it respawns and carries the weapon it switches to; the local
	// soldier's own packets go to the rival.
	[Fact]
	public void TheRivalsSoldierFollowsItsClient()
	{
		PhotonPlayer vRival = PlayMatch(0);
		GameObject vSoldier = GameManager.Manager.getEnemyForPlayer(RIVAL);
		ThirdPersonSimpleAnimation vBody = vSoldier.GetComponent<ThirdPersonSimpleAnimation>();
		Vector3 vMe = GameManager.Manager.mAppManager.Player.transform.position;
		Assert.Contains(Sent("SyncPlayerUpdate"), r => r.To[0] == vRival && ((Vector3)r.Args[1] - vMe).magnitude < 0.5f);
		Vector3 vThere = vMe + new Vector3(3f, 0f, 8f);
		Send(vRival, "SyncPlayerUpdate", RIVAL, vThere, Quaternion.identity, 0f, "Walk", (short)1);
		Seconds(2);
		Assert.True((vSoldier.transform.position - vThere).magnitude < 0.1f);
		Assert.Equal("Walk", vBody.animationName);
		Send(vRival, "Dead", RIVAL, false);
		Seconds(0.5f);
		Assert.True(vBody.isDead());
		Assert.False(vSoldier.GetComponent<CharacterController>().enabled);
		Vector3 vBack = vMe + new Vector3(-5f, 0f, 10f);
		Send(vRival, "Respawn", RIVAL, vBack);
		Send(vRival, "SyncPlayerUpdate", RIVAL, vBack, Quaternion.identity, 0f, "Idle_06", (short)2);
		Seconds(0.5f);
		Assert.False(vBody.isDead());
		Assert.True(vSoldier.GetComponent<CharacterController>().enabled);
		Assert.True((vSoldier.transform.position - vBack).magnitude < 0.1f);
		// Player's own RPC, on the soldier's view
		PhotonNetwork.SendRpcAs(vRival, vSoldier.GetComponent<PhotonView>(), "SetWeapon", 21, 0);
		Seconds(0.5f);
		Assert.True(vSoldier.transform.Find("21Magnum").gameObject.activeSelf);
		Assert.False(vSoldier.transform.Find("1M4").gameObject.activeSelf);
	}

	// Job 29 in a match: after the first respawn (at the point the host dealt), a respawn takes a spawn point that
	// no rival's soldier stands on; here rivals' soldiers stand on six of the eight points.
	[Fact]
	public void ARespawnTakesASpawnPointNoRivalStandsOn()
	{
		PhotonPlayer vRival = PlayMatch(0);
		RivalKillsMe(vRival);
		GameObject vSoldier = GameManager.Manager.getEnemyForPlayer(RIVAL);
		MyConfig vConfig = GameManager.Manager.mConfig;
		for (int i = 1; i < 7; i++)
			UnityEngine.Object.Instantiate(vSoldier).transform.position = vConfig.getRespawnPositionFromId(i).transform.position;
		vSoldier.transform.position = new Vector3(0f, -100f, 0f);
		for (int i = 0; i < 5; i++)
		{
			RivalKillsMe(vRival);
			Vector3 vAt = GameManager.Manager.mAppManager.Player.transform.position;
			Assert.Contains(new[] { 0, 7 }, p => (vConfig.getRespawnPositionFromId(p).transform.position - vAt).magnitude < 2f);
		}
	}
}
