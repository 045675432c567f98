// Jobs 23-25: the match room and its vote, a match of each mode with a remote player, and the score screen; the
// host's commands for the other players (Rivals) act for their clients.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static TestGame;

public class MatchTests
{
	const string RIVAL = TestGame.RIVAL;
	const string LEVEL = TestGame.LEVEL;

	static string Me
	{
		get { return GameManager.Manager.PlayerName; }
	}

	static MatchController Controller
	{
		get { return GameManager.Manager.matchmaking.controller; }
	}

	static void Send(PhotonPlayer aFrom, string aMethod, params object[] aArgs)
	{
		PhotonNetwork.SendRpcAs(aFrom, Controller.photonView, aMethod, aArgs);
	}

	static PhotonPlayer Player(string aName)
	{
		return Array.Find(PhotonNetwork.otherPlayers, p => p.name == aName);
	}

	static List<PhotonNetwork.RemoteRpc> Sent(string aMethod)
	{
		return PhotonNetwork.SentRpcs.FindAll(r => r.Method == aMethod);
	}

	static PhotonPlayer PlayMatch(int aMode)
	{
		TestGame.PlayMatch(aMode);
		return Player(RIVAL);
	}

	// The rival kills the local player, whose client reports the death and respawns after its delay.
	static void RivalKillsMe(PhotonPlayer aRival)
	{
		Send(aRival, "Damaged", aRival.name, Me, 100, false, true, 1, Vector3.zero, Vector3.zero);
		Seconds(4, 0.5f);
	}

	// Job 23: Play opens a room, which a rival online joins; the vote opens; the local vote is made on the game
	// wizard; the roulette stops on one of the two votes, and that match loads for both.
	[Fact]
	public void AVoteOnTheWizardGoesThroughTheRouletteToTheChosenMatch()
	{
		IntoLobbyAsGuest();
		Run("rival " + RIVAL);
		TapKey("btnPlay");
		Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
		Seconds(2);
		Assert.True(Shows("\"2/8\""));
		VoteOnWizard(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_CREATE, ScreenId);
		Assert.True(Shows(LanguageManager.GetText("labelModeTDMShort") + " / " + LanguageManager.GetText("labelLevelHelipad")));
		Run("vote Rival 4 shipyard", "frames 60");
		Assert.True(ShowsKey("labelMatchSelectingGame"));
		// the pick is told only once the roulette stops, and it is the vote the roulette stopped on
		for (int i = 0; i < 1000 && !GameManager.Manager.gameMPSelectionDone; i++)
			Run("frames 1");
		Assert.Empty(Sent("CompleteMatchSelection"));
		bool vMine = GameManager.Manager.gameMPSelectedPlayername == Me;
		for (int i = 0; i < 30 && Sent("LoadMatch").Count == 0; i++)
			Seconds(0.5f);
		Assert.True(ShowsKey("labelMatchPreparing"));
		Assert.Equal(GameManager.Manager.gameMPSelectedPlayername, Sent("CompleteMatchSelection")[0].Args[0]);
		object[] vLoad = Sent("LoadMatch")[0].Args;
		Assert.Equal(vMine ? LEVEL : "shipyard", vLoad[0]);
		Assert.Equal(vMine ? 1 : 4, vLoad[1]);
		Dictionary<string, bool> vTeam1 = (Dictionary<string, bool>)vLoad[3];
		Assert.NotEqual(vTeam1[Me], vTeam1[RIVAL]);
		Seconds(12);
		Assert.Equal(vMine ? LEVEL : "shipyard", Application.loadedLevelName);
		Assert.Equal(vMine ? 1 : 4, GameManager.Manager.gameInfo.gameModeId);
	}

	// Job 23: a room opened with nobody else online, or with every other player busy in a full running match,
	// has nobody to play with; a rival coming online after Play joins; the vote's countdown ends in a random vote;
	// the other player leaving then leaves nobody to play against.
	[Fact]
	public void TheRoomNeedsASecondPlayerAndTheCountdownVotesAtRandom()
	{
		IntoLobbyAsGuest();
		TapKey("btnPlay");
		Assert.True(ShowsKey("errorNoPlayer"));
		Tap("back.png");
		Run("room Boss 200 a b c d e f g");
		TapKey("btnPlay");
		Seconds(5);
		Assert.True(Shows(string.Format(LanguageManager.GetText("errorPlayerBusyMany"), 1)));
		Tap("back.png");
		TapKey("btnPlay");
		Run("rival " + RIVAL);
		Seconds(2);
		Assert.True(ShowsKey("btnVote") && ShowsKey("btnRandom"));
		Assert.Empty(Sent("MatchSelected"));
		Seconds(30);
		object[] vVote = Assert.Single(Sent("MatchSelected")).Args;
		Assert.Equal(Me, vVote[0]);
		Assert.True((bool)vVote[3]);
		Assert.Contains((string)vVote[1], MyConfig.GameLevels);
		Run("leave " + RIVAL);
		Seconds(1);
		Assert.True(ShowsKey("errorRematchNoPlayer"));
		Tap("back.png");
		Assert.Equal(MyUI.SCREEN_MPLOBBY, ScreenId);
		Assert.False(PhotonNetwork.inRoom);
	}

	// Job 23: a player leaving while the roulette is on his slot, the last one, leaves it to the others: it still
	// stops on one of them and their match loads.
	[Fact]
	public void APlayerLeavingDuringTheRouletteLeavesItToTheOthers()
	{
		IntoLobbyAsGuest();
		Run("rival " + RIVAL, "rival Bob");
		TapKey("btnPlay");
		Seconds(2);
		VoteOnWizard(3);
		Run("vote " + RIVAL + " 3 " + LEVEL, "vote Bob 3 " + LEVEL);
		for (int i = 0; i < 300 && !OnSlotOf("Bob"); i++)
			Run("frames 1");
		Assert.True(OnSlotOf("Bob"));
		Run("leave Bob");
		for (int i = 0; i < 60 && Sent("LoadMatch").Count == 0; i++)
			Seconds(0.5f, 0.02f);
		Assert.Single(Sent("LoadMatch"));
	}

	// The roulette's highlight is on this player's slot: the highlighted button is on the row of his name.
	static bool OnSlotOf(string aName)
	{
		string vName = NameLabel(aName);
		string vSlot = Program.Screen().Find(l => l.Contains(" highlighted"));
		if (vName == null || vSlot == null)
			return false;
		float vY = float.Parse(Regex.Match(vName, @",([\d.]+) ").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
		int vTop = int.Parse(Regex.Match(vSlot, @" y=(\d+)").Groups[1].Value);
		return vY >= vTop && vY < vTop + int.Parse(Regex.Match(vSlot, @" h=(\d+)").Groups[1].Value);
	}

	// Job 24 (TDM): the rival's kills count for its team; the 50th ends the match for everyone, long before the
	// time limit, and the winning side scores more.
	[Fact]
	public void TeamDeathmatchEndsWhenATeamReachesFiftyKills()
	{
		PhotonPlayer vRival = PlayMatch(1);
		for (int i = 0; i < 49; i++)
			RivalKillsMe(vRival);
		Assert.Equal(MyUI.SCREEN_INGAME, ScreenId);
		Assert.Equal(49, Controller.getMemberInfo(RIVAL).kill);
		Assert.Equal(49, Controller.getMemberInfo(Me).death);
		Assert.Equal(49, Sent("Dead").Count);
		Assert.Empty(Sent("EndMatch"));
		RivalKillsMe(vRival);
		Assert.Single(Sent("EndMatch"));
		Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, ScreenId);
		Assert.Equal(RIVAL, Controller.getPlayerInfoByRank(1).playerName);
		Assert.Equal(Controller.isPlayerPartOfTeam1(RIVAL), Controller.isTeam1Winners());
	}

	// A round of the hunt or bomb mode lasts a third of the mode's time limit.
	static float RoundTime(int aMode)
	{
		return MyConfig.GameModesTimeLimit[aMode] * 60 / 3f;
	}

	// Job 24 (hunt): three rounds, the sides taking turns to protect the wolf; its death ends a round early for
	// the hunters (the rival's kill, or the local player's shots), the clock gives it to the protectors; the side
	// with more rounds wins the match.
	[Fact]
	public void HuntIsPlayedInThreeRoundsWonByTheWolfsDeathOrTheClock()
	{
		PhotonPlayer vRival = PlayMatch(4);
		Assert.Equal(Controller.isPlayerPartOfTeam1(Me), Controller.isLocalPlayerProtecting());
		bool vRivalKilled = false;
		for (int vRound = 0; vRound < 3; vRound++)
		{
			bool vProtecting = Controller.isLocalPlayerProtecting();
			Assert.Equal(vRound, Controller.getRound());
			if (vProtecting && !vRivalKilled)
			{
				// the rival hunts and kills the wolf
				vRivalKilled = true;
				Send(vRival, "UpdateObjectStatus", "yp_dead", RIVAL, false);
				Seconds(1.5f);
				Assert.False(Controller.isLocalPlayerWinLastRound());
			}
			else if (vProtecting)
			{
				Seconds(RoundTime(4) - 5, 1f);
				Assert.Equal(vRound, Controller.getRound());
				Seconds(6, 1f);
				Assert.True(Controller.isLocalPlayerWinLastRound());
			}
			else
			{
				GameObject vWolf = GameObject.Find("wolf");
				LookAt(vWolf);
				for (int i = 0; i < 40 && vWolf.activeSelf; i++)
					Tap("bullet.png", 5);
				Assert.Equal(new object[] { "yp_dead", Me, false }, Sent("UpdateObjectStatus")[^1].Args);
				Seconds(1.5f);
				Assert.True(Controller.isLocalPlayerWinLastRound());
			}
			if (vRound < 2)
			{
				Assert.Equal(vRound + 1, Sent("EndRound").Count);
				// the break shows the local player's role in the next round, the other one
				Assert.True(ShowsKey(vProtecting ? "labelRoundHunt" : "labelRoundProtect"));
				Seconds(6);
			}
		}
		Assert.Single(Sent("EndMatch"));
		Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, ScreenId);
		Assert.Equal(Controller.isPlayerPartOfTeam1(Me), Controller.isTeam1Winners());
		Assert.Equal(!Controller.isPlayerPartOfTeam1(Me), Controller.isTeam2Winners());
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
				Run("spawn Rival Bomb");
				Seconds(0.5f);
				Assert.True(ShowsKey("labelBombPlanted"));
				Seconds(RoundTime(5) - 5, 1f);
				Assert.Equal(vRound, Controller.getRound());
				Seconds(6, 1f);
				Run("destroy Rival Bomb");
				Assert.Equal(0, Count("Bomb(Clone)"));
			}
			Assert.False(Controller.isLocalPlayerWinLastRound());
			if (vRound < 2)
			{
				Assert.Equal(vRound + 1, Controller.getRound());
				Assert.True(ShowsKey(vPlanting ? "labelRoundDefuse" : "labelRoundPlanBomb"));
				Seconds(6);
			}
		}
		Assert.Single(Sent("EndMatch"));
		Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, ScreenId);
		Assert.Equal(Controller.isPlayerPartOfTeam1(RIVAL), Controller.isTeam1Winners());
	}

	// Job 24 (wolf): the local soldier grabs the wolf by touching it and carries it, his team counting the seconds;
	// his death releases it; a rival's grab puts it on the rival's soldier, for the rival's team.
	[Fact]
	public void TheWolfIsGrabbedByTouchAndCountsForItsCarriersTeam()
	{
		PhotonPlayer vRival = PlayMatch(2);
		GameObject vWolf = GameObject.Find("wolf");
		GameObject vMe = GameManager.Manager.mAppManager.Player;
		GameManager.Manager.mAppManager.Teleport(vWolf.transform.position, Vector2.zero);
		Seconds(5, 1f);
		Assert.Equal(vMe.transform, vWolf.transform.parent);
		Assert.Equal(new object[] { Me, true }, Assert.Single(Sent("SyncWolfInfo")).Args);
		Assert.True(TeamSeconds(Me) >= 3);
		Assert.Equal(0, TeamSeconds(RIVAL));
		RivalKillsMe(vRival);
		Assert.Null(vWolf.transform.parent);
		Assert.Contains(Sent("UpdateObjectStatus"), r => r.Args[0].Equals("yp") && r.Args[1].Equals(Me) && false.Equals(r.Args[2]));
		Send(vRival, "SyncWolfInfo", RIVAL, true);
		Seconds(3, 1f);
		Assert.Equal(GameManager.Manager.getEnemyForPlayer(RIVAL).transform, vWolf.transform.parent);
		Assert.True(TeamSeconds(RIVAL) >= 2);
	}

	// The seconds that this player's team held the wolf.
	static int TeamSeconds(string aPlayer)
	{
		int vTeam1, vTeam2, vRound;
		bool vTeamGame;
		Controller.getStats(out vTeam1, out vTeam2, out vRound, out vTeamGame);
		return Controller.isPlayerPartOfTeam1(aPlayer) ? vTeam1 : vTeam2;
	}

	// Job 24: chat typed on the HUD goes to the other players and shows, as does theirs; the voice recording
	// started from the options takes the speaker token, which the host grants.
	[Fact]
	public void ChatAndTheVoiceTokenReachTheOtherPlayers()
	{
		PhotonPlayer vRival = PlayMatch(0);
		Tap("chat.png", 5);
		Run("type hello all", "frames 5");
		object[] vChat = Assert.Single(Sent("Chatting")).Args;
		Assert.Equal(new object[] { Me, "hello all" }, vChat);
		Assert.True(Shows("hello all"));
		Send(vRival, "Chatting", RIVAL, "gg");
		Seconds(0.2f);
		Assert.True(Shows("gg"));

		Tap("pause.png");
		TapKey("btnStartRecording");
		Assert.Equal(MyUI.SCREEN_INGAME, ScreenId);
		Seconds(1.5f);
		Assert.Equal(new object[] { Me }, Assert.Single(Sent("SpeakerOwnershipAcquired")).Args);
		Assert.NotNull(TestGame.FindVisible("speaker.png"));
		// the recording ends after its 5 s and the token is given back
		Seconds(5);
		Assert.Equal(new object[] { Me }, Assert.Single(Sent("ReleaseSpeakerOwnership")).Args);
		Assert.Null(TestGame.FindVisible("speaker.png"));
		// with the rival speaking, a free-for-all has no room for a second speaker
		Send(vRival, "AcquireSpeakerOwnership", RIVAL);
		Seconds(0.2f);
		Assert.Equal(2, Sent("SpeakerOwnershipAcquired").Count);
		Tap("pause.png");
		TapKey("btnStartRecording");
		Seconds(1.5f);
		Assert.Equal(2, Sent("SpeakerOwnershipAcquired").Count);
		Assert.Null(TestGame.FindVisible("speaker.png"));
	}

	// Job 24: a player joining the running match is announced and taken in by the host (team, load, counts),
	// its soldier comes; players leaving are announced, and the last one leaving ends the match.
	[Fact]
	public void APlayerJoiningTheRunningMatchIsTakenInAndTheLastOneLeavingEndsIt()
	{
		PhotonPlayer vRival = PlayMatch(1);
		RivalKillsMe(vRival);
		Seconds(30);
		Run("rival Late");
		PhotonPlayer vLate = Player("Late");
		Seconds(0.5f);
		Assert.True(Shows(string.Format(LanguageManager.GetText("labelJoined"), "Late")));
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
		Run("loaded Late");
		Seconds(0.5f);
		Assert.True(Controller.isPlayerHotJoin("Late"));
		Assert.NotNull(GameManager.Manager.getEnemyForPlayer("Late"));
		Assert.Equal(3, Controller.getActivePlayerCount());

		Run("leave Late");
		Seconds(0.5f);
		Assert.True(Shows(string.Format(LanguageManager.GetText("labelLeft"), "Late")));
		Assert.Null(GameManager.Manager.getEnemyForPlayer("Late"));
		Seconds(2);
		Assert.Empty(Sent("EndMatch"));
		Run("leave " + RIVAL);
		Seconds(2);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, ScreenId);
	}

	// Job 24: Play finds another host's open room whose match runs: the local player watches, the host takes it
	// in, it loads the level and plays the time left; the host ends the match.
	[Fact]
	public void JoiningAnotherHostsRunningMatchPlaysTheTimeLeft()
	{
		IntoLobbyAsGuest();
		Run("room Boss 200");
		TapKey("btnPlay");
		Assert.Equal("Boss", PhotonNetwork.room.name);
		Assert.False(GameManager.Manager.mIsHost);
		PhotonPlayer vBoss = Player("Boss");
		Seconds(1);
		Assert.True(ShowsKey("labelMatchSpectator"));
		Assert.Contains(Sent("SyncSpectator"), r => r.Args[0].Equals(Me) && true.Equals(r.Args[1]));

		// the host's hot join
		Send(vBoss, "SyncPlayerTeam", Me, true);
		Send(vBoss, "LoadMatch", LEVEL, 1, true, new Dictionary<string, bool> { { "Boss", false }, { Me, true } },
			new Dictionary<string, int> { { Me, 1 } }, new Dictionary<string, string> { { Me, "1_0" } });
		Send(vBoss, "SyncInGameStats", "Boss", 3, 1, 0, 0, 3, 1, 0, true);
		for (int i = 0; i < 40 && Application.loadedLevelName != LEVEL; i++)
			Seconds(0.5f);
		Run("loaded Boss");
		Seconds(3);
		Assert.Equal(MyUI.SCREEN_INGAME, ScreenId);
		Assert.Contains(Sent("SyncSpectator"), r => r.Args[0].Equals(Me) && false.Equals(r.Args[1]));
		Assert.Contains(Sent("CreateRemotePlayer"), r => r.Args[0].Equals(Me) && r.To[0] == vBoss);
		Assert.NotNull(GameManager.Manager.getEnemyForPlayer("Boss"));
		Assert.Equal(3, Controller.getMemberInfo("Boss").kill);
		// the clock goes on from the room's time left
		Assert.True(Shows("03:1"));
		Send(vBoss, "EndMatch");
		Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, ScreenId);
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
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, ScreenId);
		Assert.Equal(RIVAL, Controller.getPlayerInfoByRank(1).playerName);
		Assert.Equal(Me, Controller.getPlayerInfoByRank(2).playerName);
		// the winner, of no country, gets the win music
		Assert.Equal(GameManager.Manager.WinEndMatchMusic, GameManager.Manager.mAppManager.PlayerMusic.clip);
		// the podium's MP scores and K/D (the rival's profile has no deaths), then the table's tally: the rival's
		// match score (+6 for a win over a higher score) onto its 1000
		Assert.True(Shows("\"1000\"") && Shows("\"0.00\""));
		Seconds(3);
		Assert.True(Shows("\"1006\"") && Shows("\"    +6\""));
		Assert.False(Shows("\"1007\""));
		for (int i = 0; i < 30 && ScreenId != MyUI.SCREEN_MPMATCH_CREATE; i++)
			Seconds(1);
		Assert.Equal(MyUI.SCREEN_MPMATCH_CREATE, ScreenId);
		Assert.Equal(2, GameManager.Manager.PlayerDeathsStat);
		Assert.Equal(1, GameManager.Manager.getGPReyalp());
		Assert.Equal(5000, GameManager.Manager.getEroceReyalp());

		Seconds(2);
		VoteOnWizard(4);
		Run("vote Rival 4 " + LEVEL);
		for (int i = 0; i < 100 && Sent("SendPhotonBasicPlayerInfo").Count < 2; i++)
			Seconds(0.5f, 0.02f);
		Run("loaded " + RIVAL);
		Seconds(3);
		Assert.Equal(MyUI.SCREEN_INGAME, ScreenId);
		Assert.Equal(4, GameManager.Manager.gameInfo.gameModeId);
		Run("leave " + RIVAL);
		Seconds(2);
		Assert.Equal(MyUI.SCREEN_MPMATCH_SCORE, ScreenId);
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
