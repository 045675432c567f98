// Jobs 18 to 22 and 26: the lobby (12) and the screens it opens (photo 13, friends 21, weapons 22, ranking 23),
// and the profile dialog, driven through their buttons. Other players are made on the game server as their own
// clients would, and are online through the Photon stand-in's remote rooms and players.
using System.Linq;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Billing;
using GameServer;
using UnityEngine;
using Xunit;

public class LobbyTests
{
	// A new player, signed in and in the lobby.
	static void SignIn()
	{
		TestGame.StartAtMainMenu();
		LoginTests.CreateAccount("alice", "secret1");
	}

	// Back to the main menu and in again (automatic sign-in): the lobby reads the player from the server again.
	static void SignInAgain()
	{
		TestGame.Tap("back.png");
		TestGame.TapKey("btnMultiplayer", 120);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
	}

	static bool Shows(string aKey, params object[] aArgs)
	{
		return TestGame.Shows("\"" + string.Format(LanguageManager.GetText(aKey), aArgs) + "\"");
	}

	// Taps a player's row where MyUI draws the name.
	static void TapPlayer(string aName, int aFrames = 60)
	{
		string vLine = TestGame.NameLabel(aName);
		Assert.True(vLine != null, aName + " is not on screen");
		Match vRect = Regex.Match(vLine, @"\[(-?[\d.]+),(-?[\d.]+) ([\d.]+)x([\d.]+)\]");
		float x = float.Parse(vRect.Groups[1].Value, CultureInfo.InvariantCulture) + 10f;
		float y = float.Parse(vRect.Groups[2].Value, CultureInfo.InvariantCulture) + float.Parse(vRect.Groups[4].Value, CultureInfo.InvariantCulture) / 2f;
		TestGame.Run(FormattableString.Invariant($"tap {x} {y}"), "frames " + aFrames);
	}

	static System.Collections.Generic.List<string> Friends(string aName)
	{
		return Server.Load().Accounts.Find(a => a.Player.Name == aName).Friends;
	}

	// The weapon that the lobby's soldier holds: its active weapon child.
	static string HeldWeapon()
	{
		return GameObject.Find("UISoldierHD").GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name).First(n => char.IsDigit(n[0]));
	}

	// Job 18: the player's own stats as the server holds them (a K/D of 0 before any match), the server and its ping; the region dialog
	// connects to another region, which the lobby then shows.
	[Fact]
	public void TheLobbyShowsOwnStatsAndServerAndARegionCanBeChosen()
	{
		SignIn();
		Assert.True(Shows("labelKDRatio", 0f));
		Server.SubmitMatch("alice", 300, true, 7, 3, 2, p => { });
		SignInAgain();
		Assert.True(TestGame.Shows("\"5300\""));
		Assert.True(Shows("labelMPRank", 1));
		Assert.True(Shows("labelKills", 7));
		Assert.True(Shows("labelDeaths", 3));
		Assert.True(Shows("labelKDRatio", 7f / 3f));
		Assert.True(Shows("labelHeadshot", 2));
		Assert.True(Shows("labelGamePlayed", 1));
		Assert.True(Shows("labelPlayerOnline", "Europe", 0, 1));
		Assert.True(Shows("labelServerPing", PhotonNetwork.GetPing()));

		TestGame.Tap("server.png");
		Assert.True(TestGame.Shows("\"Australia\""));
		TestGame.TapKey("Japan");
		Assert.Equal(CloudRegionCode.jp, PhotonNetwork.CloudRegion);
		Assert.True(Shows("labelPlayerOnline", "Japan", 0, 1));
	}

	// Job 18: each button of the lobby opens its screen, whose back button returns to the lobby; the lobby's own
	// back button leaves the server.
	[Fact]
	public void EachLobbyButtonOpensItsScreen()
	{
		SignIn();
		var vButtons = new[] { ("photo_place_holder_small.png", MyUI.SCREEN_MPCUSTOMIZE_PHOTO), ("friends.png", MyUI.SCREEN_MPFRIENDS),
		                       ("leaderboards.png", MyUI.SCREEN_RANKING), ("weapon_button.png", MyUI.SCREEN_MPWEAPONS) };
		foreach (var (vFrame, vScreen) in vButtons)
		{
			TestGame.Tap(vFrame, 100);
			Assert.Equal(vScreen, TestGame.ScreenId);
			TestGame.Tap("back.png", 100);
			Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		}
		TestGame.TapKey("btnCustomize", 100);
		Assert.Equal(MyUI.SCREEN_SOLDIER, TestGame.ScreenId);
		TestGame.Tap("back.png", 100);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		TestGame.TapKey("btnPlay", 100);
		Assert.Equal(MyUI.SCREEN_MPMATCH_CREATE, TestGame.ScreenId);
		TestGame.Tap("back.png", 100);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);

		TestGame.Tap("back.png", 100);
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
		Assert.False(PhotonNetwork.connected);
	}

	// Job 18: the store refuses the purchase of "remove ads" (error 10); once ads are bought off, the button is gone.
	[Fact]
	public void RemoveAdsIsRefusedByTheStoreAndGoneOnceBought()
	{
		SignIn();
		TestGame.TapKey("btnDisableAds", 100);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		Assert.True(Shows("errorPayment"));
		TestGame.TapKey("btnOk");
		Assert.True(Shows("btnDisableAds"));

		InAppStore.MarkBought("quavovex.inapp.removeads");
		SignInAgain();
		Assert.False(Shows("btnDisableAds"));
	}

	// Job 19: another primary weapon, its camo, the secondary and the throwable are chosen on the weapon
	// screen; the lobby's soldier holds the new primary after back, and the choice is there on the next start.
	[Fact]
	public void ChosenWeaponsAreSavedAndTheLobbySoldierHoldsThem()
	{
		SignIn();
		Assert.Equal("1M4", HeldWeapon());
		TestGame.Tap("weapon_button.png", 100);
		string[] vRows = Program.Screen().Where(l => l.StartsWith("ui button arrow_right.png")).ToArray();
		foreach (int vRow in new[] { 1, 2, 3, 5 })
		{
			Match vAt = Regex.Match(vRows[vRow], @"tappable at (\d+),(\d+)");
			TestGame.Run("tap " + vAt.Groups[1].Value + " " + vAt.Groups[2].Value, "frames 5");
		}
		TestGame.Tap("back.png", 100);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		Assert.Equal("2AK47", HeldWeapon());

		TestGame.Restart();
		TestGame.TapKey("btnMultiplayer", 120);
		Assert.Equal("2AK47", HeldWeapon());
		TestGame.Tap("weapon_button.png", 100);
		Assert.True(Shows("labelWeaponAK47"));
		Assert.True(Shows("labelWeaponMagnum"));
		Assert.True(Shows("labelWeaponFlash"));
		Assert.True(TestGame.Shows("\"2\""));
	}

	// Job 20: the friends list, first empty, then with a friend online in a room and one offline (in a clan); one is
	// removed, name and clan, the room of the other is joined from their profile.
	[Fact]
	public void FriendsShowTheirOnlineStateAndCanBeRemovedOrJoined()
	{
		SignIn();
		TestGame.Tap("friends.png", 100);
		Assert.True(Shows("labelNoFriends"));
		TestGame.Tap("back.png", 100);

		LoginTests.OtherAccount("bob", "pass1");
		LoginTests.OtherAccount("carol", "pass1");
		Server.AddFriend("alice", "bob");
		Server.AddFriend("alice", "carol");
		Server.SignIn("carol", "pass1", "RED", "FR", "1.0", (s, p) => { });
		PhotonNetwork.AddRemoteRoom("bobroom", 8, new ExitGames.Client.Photon.Hashtable(), "bob");
		TestGame.Tap("friends.png", 100);
		Assert.True(TestGame.Shows("ui button online.png"));
		Assert.True(TestGame.Shows("ui button offline.png"));

		TapPlayer("[RED] carol");
		TestGame.TapKey("btnRemoveFriend");
		Assert.Equal(new[] { "bob" }, Friends("alice"));
		Assert.False(TestGame.Shows("carol\""));
		Assert.False(TestGame.Shows("ui button offline.png"));

		TapPlayer("bob");
		TestGame.TapKey("btnJoinGame", 150);
		Assert.Equal(MyUI.SCREEN_MPMATCH_CREATE, TestGame.ScreenId);
		Assert.Equal("bobroom", PhotonNetwork.room.name);
		Assert.Empty(Engine.Exceptions);
	}

	// Job 20: more friends than the list's 30 rows: it opens on the first ones, one under another.
	[Fact]
	public void MoreThanThirtyFriendsListTheFirstThirty()
	{
		SignIn();
		for (int i = 1; i <= 31; i++)
		{
			string vName = "f" + i.ToString("00");
			LoginTests.OtherAccount(vName, "pass1");
			Server.AddFriend("alice", vName);
		}
		TestGame.Tap("friends.png", 100);
		Assert.Empty(Engine.Exceptions);
		Assert.NotEqual(TestGame.NameLabel("f01").Replace("f01", ""), TestGame.NameLabel("f02").Replace("f02", ""));
	}

	// Job 21: the players' leaderboard, best score first, guests left out.
	[Fact]
	public void TheRankingListsPlayersByScore()
	{
		SignIn();
		LoginTests.OtherAccount("bob", "pass1");
		LoginTests.OtherAccount("carol", "pass1");
		Server.SubmitMatch("carol", 600, true, 0, 0, 0, p => { });
		Server.SubmitMatch("bob", 300, true, 0, 0, 0, p => { });
		Server.SignInGuest("FR", "1.0", (s, p) => { });
		TestGame.Tap("leaderboards.png", 100);
		string[] vNames = Program.Screen().Where(l => l.StartsWith("gui label")).Select(l => Regex.Match(l, "\"(.*)\"").Groups[1].Value).ToArray();
		Assert.Equal(new[] { "carol", "bob", "alice" }, vNames);
		Assert.True(TestGame.Shows("\"3.\""));
		Assert.True(TestGame.Shows("\"5600\""));
	}

	// Job 22: unpaid, the photo screen offers the purchase, which the store refuses (error 10 in the lobby); paid,
	// it takes a photo from the album (tips first) and keeps it for the soldier.
	[Fact]
	public void ThePhotoIsPaidAndUnpaidShowsThePurchase()
	{
		SignIn();
		TestGame.Tap("photo_place_holder_small.png", 100);
		Assert.True(Shows("labelPhotoSale1"));
		TestGame.TapKey("btnActivate", 100);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		Assert.True(Shows("errorPayment"));
		TestGame.TapKey("btnOk");

		InAppStore.MarkBought("nbs.inapp.photo_cuztomization");
		string vImage = System.IO.Path.Combine(TestGame.DataDir, "album.png");
		System.IO.File.WriteAllBytes(vImage, new Texture2D(300, 200).EncodeToPNG());
		Prime31.EtceteraAndroid.albumImagePath = vImage;
		TestGame.Tap("photo_place_holder_small.png", 100);
		Assert.True(Shows("labelPhotoPurchased"));
		TestGame.TapKey("btnTakePhoto");
		Assert.True(Shows("labelTipPhoto2"));
		TestGame.TapKey("btnOk", 30);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(TestGame.DataDir, "PhotoCard.png")));
		TestGame.Tap("back.png", 100);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(TestGame.DataDir, "PhotoNetwork.png")));
	}

	// Job 26: a player's profile in the match room shows their stats; they are added as a friend, removed, and
	// their photo reported; a guest cannot be added.
	[Fact]
	public void TheProfileShowsStatsAndAddsRemovesAndReports()
	{
		SignIn();
		LoginTests.OtherAccount("bob", "pass1");
		TestGame.TapKey("btnPlay", 100);
		Join("bob", 7, 3, new Texture2D(8, 8).EncodeToPNG());
		Join("PlayerGuest9", 0, 0, new byte[] { (byte)'~' });
		TestGame.Run("frames 100");

		TapPlayer("bob");
		Assert.True(Shows("labelKills", 7));
		Assert.True(Shows("labelDeaths", 3));
		Assert.True(Shows("labelKDRatio", 7f / 3f));
		TestGame.TapKey("btnAddFriend");
		Assert.Equal(new[] { "bob" }, Friends("alice"));

		TapPlayer("bob");
		Assert.False(Shows("btnAddFriend"));
		TestGame.TapKey("btnRemoveFriend");
		Assert.Empty(Friends("alice"));

		TapPlayer("bob");
		TestGame.TapKey("btnReport");
		Assert.Contains(Server.Load().Reports, r => r.Kind == "abuse" && r.From == "alice" && r.Text == "bob");

		TapPlayer("PlayerGuest9");
		Assert.False(Shows("btnAddFriend"));
		Assert.False(Shows("btnReport"));
		TestGame.TapKey("btnOk");
	}

	// A remote player joins the match room and tells the others about themselves, as their game does.
	static void Join(string aName, long aKills, long aDeaths, byte[] aPhoto)
	{
		PhotonPlayer vPlayer = PhotonNetwork.AddRemotePlayer(aName);
		PhotonView vView = GameManager.Manager.matchmaking.controller.photonView;
		void Send(string aMethod, params object[] aArgs) => PhotonNetwork.SendRpcAs(vPlayer, vView, aMethod, aArgs);
		Send("SyncGameCountry", aName, 3);
		Send("SyncGameClan", aName, "");
		Send("SyncGameMPScore", aName, 5100);
		Send("SyncGameMPRank", aName, 2L);
		Send("SyncGameMPKills", aName, aKills);
		Send("SyncGameMPDeaths", aName, aDeaths);
		Send("SyncGameMPHeadshot", aName, 2L);
		Send("SyncGameMPGameplayed", aName, 4);
		Send("SyncGameSoldierColorIdx", aName, 0);
		Send("SyncGameSoldierHeadColorIdx", aName, 0);
		Send("SyncGameSoldierHeadIdx", aName, 0);
		Send("SyncGameSoldierCamoIdx", aName, 0);
		Send("SyncGameSoldierWeaponIdx", aName, 0);
		Send("SyncGamePowerfullDevice", aName, true);
		Send("SyncGameFriends", aName, new string[0]);
		Send("SyncSpectator", aName, false);
		Send("SyncPlayerPhoto", aName, aPhoto);
	}
}
