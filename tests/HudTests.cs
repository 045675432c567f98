// Job 27, the in-game HUD (screen 11): in the single player levels, reached from the main menu (Practice → the
// level → loading → in game), and in a multiplayer match. Each button acts on the player through UFPS (vp_FPInput
// takes the HUD's events); the labels, crosshair, radar, kill feed and dialogs show the result.
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class HudTests
{
	const string RIVAL = "Rival";

	// Practice → "Shooting range" (gunrange) or "Hunting" (rock) by its caption key, through the loading screen, into the game.
	static vp_FPPlayerEventHandler Play(string aLevelButton, bool aStart = true)
	{
		if (aStart)
			TestGame.StartAtMainMenu();
		TestGame.TapKey("btnMainPractice", 60);
		TestGame.TapKey(aLevelButton, 400);
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		return GameManager.Manager.mAppManager.PlayerEventHandler;
	}

	// A finger held on the button for some frames: the state while it is down, then released.
	static void Hold(string aFrameName, int aFrames, Action aWhileDown)
	{
		Vector2 vPoint = UIToolkit.tapPoint(TestGame.FindVisible(aFrameName)).Value;
		Vector2 vDevice = new Vector2(vPoint.x, Screen.height - vPoint.y);
		Engine.TouchDown(0, vDevice);
		Engine.Frames(aFrames);
		aWhileDown();
		Engine.TouchUp(0, vDevice);
		Engine.Frames(5);
	}

	static string Label(string aField)
	{
		return ((UITextInstance)typeof(MyUIGameLayoutForm).GetField(aField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(TestGame.Form)).text.Trim();
	}

	// Job 27: fire spends a round shown by the ammo label; a tap on the weapon panel reloads from a clip (clip label),
	// and a reload of a full gun is refused; a swipe there switches to the pistol, with its icon and its own counts.
	[Fact]
	public void FireReloadAndSwitchShowInTheLabels()
	{
		Play("btnGunrange");
		Assert.Equal(new[] { "30", "5", "100%" }, new[] { Label("mLabelAmmo"), Label("mLabelClip"), Label("mLabelHealth") });
		TestGame.Tap("bullet.png", 20);
		TestGame.Tap("bullet.png", 20);
		Assert.Equal("28", Label("mLabelAmmo"));
		TestGame.Tap("weapons_hud.png", 100);
		Assert.Equal(new[] { "30", "4" }, new[] { Label("mLabelAmmo"), Label("mLabelClip") });
		TestGame.Tap("weapons_hud.png", 100);
		Assert.Equal(new[] { "30", "4" }, new[] { Label("mLabelAmmo"), Label("mLabelClip") });
		TestGame.Run("drag 1205 23 1005 23", "frames 30");
		Assert.NotNull(TestGame.FindVisible("weapon_hud_20.png"));
		Assert.Equal(new[] { "12", "5" }, new[] { Label("mLabelAmmo"), Label("mLabelClip") });
	}

	// Job 27: aim zooms the camera while held; jump lifts the player until he lands; crouch and run last while held (run has its button with the Controls' run mode);
	// slow motion slows time (and the background sounds with it) until toggled off.
	[Fact]
	public void AimJumpCrouchRunAndSlowMotionActOnThePlayer()
	{
		TestGame.StartAtMainMenu();
		GameManager.Manager.mConfig.mRunWithButton = true;
		GameManager.Manager.mConfig.saveControlsConfig();
		vp_FPPlayerEventHandler vPlayer = Play("btnGunrange", false);
		Hold("aim.png", 10, () =>
		{
			Assert.True(vPlayer.Zoom.Active);
			Assert.Null(TestGame.FindVisible("cross_aim0.png"));
		});
		Assert.False(vPlayer.Zoom.Active);
		Assert.NotNull(TestGame.FindVisible("cross_aim0.png"));
		Hold("jump.png", 2, () => Assert.True(vPlayer.Jump.Active));
		TestGame.Run("frames 60");
		Hold("crouch.png", 5, () => Assert.True(vPlayer.Crouch.Active));
		Assert.False(vPlayer.Crouch.Active);
		Hold("running.png", 5, () => Assert.True(vPlayer.Run.Active));
		Assert.False(vPlayer.Run.Active);

		AudioSource vBreath = GameManager.Manager.mAppManager.PlayerBreathBG;
		TestGame.Tap("slomo.png", 30);
		Assert.True(vPlayer.SlomoActive.Get());
		Assert.Equal(Time.timeScale, vBreath.pitch);
		TestGame.Tap("slomo_press.png", 20);
		Assert.False(vPlayer.SlomoActive.Get());
		Assert.Equal(1f, vBreath.pitch);
	}

	// Job 27: with the sniper of the second loadout, aim opens the scope (its overlay and a narrower view) instead.
	[Fact]
	public void TheSniperScopeOpensOnAim()
	{
		TestGame.StartAtMainMenu();
		GameManager.Manager.mConfig.mSelectedLoadoutIndex = 1;
		Play("btnGunrange", false);
		Camera vCamera = GameManager.Manager.mAppManager.Camera.GetComponent<Camera>();
		Hold("aim.png", 10, () =>
		{
			Assert.Equal(30f, vCamera.fieldOfView);
			Assert.NotNull(TestGame.FindVisible("sniper_view_landscape.png"));
		});
		TestGame.Run("frames 30");
		Assert.Equal(75f, vCamera.fieldOfView);
		Assert.Null(TestGame.FindVisible("sniper_view_landscape.png"));
	}

	// Job 27: in single player the clips never run out: the reload that takes the last clip refills them (20).
	[Fact]
	public void TheLastClipIsRefilledInSinglePlayer()
	{
		Play("btnGunrange");
		for (int i = 4; i >= 1; i--)
		{
			TestGame.Tap("bullet.png", 20);
			TestGame.Tap("weapons_hud.png", 100);
			Assert.Equal(i.ToString(), Label("mLabelClip"));
		}
		TestGame.Tap("bullet.png", 20);
		TestGame.Tap("weapons_hud.png", 100);
		Assert.Equal(new[] { "30", "20" }, new[] { Label("mLabelAmmo"), Label("mLabelClip") });
	}

	// Job 27: the throwable button takes the grenades and throws one on release (looking up, far enough not to be
	// hurt); once none is left it goes away, until the next game.
	[Fact]
	public void TheGrenadeButtonThrowsUntilNoneIsLeft()
	{
		vp_FPPlayerEventHandler vPlayer = Play("btnGunrange");
		TestGame.Run("drag 800 500 800 400");
		Hold("grenade_frag.png", 5, () => Assert.Equal("31Grenades", vPlayer.CurrentWeaponName.Get()));
		TestGame.Run("frames 60");
		Assert.Equal(1, TestGame.Count("Grenade_Frag_HD(Clone)"));
		Assert.Equal("2", vPlayer.GetItemCount.Send("GrenadeClip"));
		TestGame.Run("frames 100");
		Assert.Equal("1M4", vPlayer.CurrentWeaponName.Get());
		TestGame.Tap("grenade_frag.png", 160);
		TestGame.Tap("grenade_frag.png", 160);
		Assert.Null(TestGame.FindVisible("grenade_frag.png"));
		Assert.NotNull(TestGame.FindVisible("bullet.png"));
		TestGame.Tap("pause.png", 100);
		TestGame.TapKey("btnMainMenu", 700);
		Play("btnGunrange", false);
		Assert.Equal("3", vPlayer.GetItemCount.Send("GrenadeClip"));
		Assert.NotNull(TestGame.FindVisible("grenade_frag.png"));
	}

	// Job 27: on the hunting level the CPU soldiers' shots take the health shown; the death puts the HUD away and
	// shows the kills scored; 6 s later the main menu comes back.
	[Fact]
	public void ADeathEndsTheSinglePlayerGame()
	{
		vp_FPPlayerEventHandler vPlayer = Play("btnHunting");
		for (int i = 0; i < 40 && vPlayer.Health.Get() == 100; i++)
			TestGame.Seconds(0.2f);
		Assert.Equal(vPlayer.Health.Get() + "%", Label("mLabelHealth"));
		Assert.NotEqual("100%", Label("mLabelHealth"));
		for (int i = 0; i < 100 && !vPlayer.Dead.Active; i++)
			TestGame.Seconds(0.2f);
		TestGame.Seconds(0.5f);
		Assert.Null(TestGame.FindVisible("bullet.png"));
		Assert.True(TestGame.Shows(string.Format(LanguageManager.GetText("labelNumberOfKill"), 0)));
		Assert.True(TestGame.ShowsKey("labelNumberOfKillBad"));
		TestGame.Run("frames 700");
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
	}

	// Job 27: on the hunting level the radar shows the three CPU soldiers; the crosshair is red on the one ahead,
	// opens up with a shot and is white again once the player looks away.
	[Fact]
	public void TheRadarAndTheCrosshairShowTheSoldiers()
	{
		Play("btnHunting");
		Assert.Equal(3, Program.Screen().FindAll(l => l.Contains("radar_dot.png")).Count);
		Assert.NotNull(TestGame.FindVisible("cross_aim_red0.png"));
		TestGame.Tap("bullet.png", 0);
		Assert.Null(TestGame.FindVisible("cross_aim_red0.png"));
		Assert.Contains(Program.Screen(), l => l.Contains("cross_aim_red"));
		TestGame.Run("frames 20");
		Assert.NotNull(TestGame.FindVisible("cross_aim_red0.png"));
		TestGame.Run("drag 800 400 1000 400", "frames 20");
		Assert.NotNull(TestGame.FindVisible("cross_aim0.png"));
	}

	// Job 27, in a match: the HUD is up from the start; the rival's kill shows in the kill feed (for 10 s) and offers
	// the loadout cards; the one picked is the weapon of the respawn, with the health and the clips back; the time
	// button opens and closes the scoreboard.
	[Fact]
	public void InAMatchTheKillFeedLoadoutPickAndScoreboardShow()
	{
		PhotonPlayer vRival = PlayMatch();
		TestGame.Tap("bullet.png", 20);
		Assert.Equal("29", Label("mLabelAmmo"));
		TestGame.Tap("weapons_hud.png", 100);
		Assert.Equal("4", Label("mLabelClip"));

		Send(vRival, "Damaged", RIVAL, GameManager.Manager.PlayerName, 100, false, true, 1, Vector3.zero, Vector3.zero);
		TestGame.Seconds(0.5f);
		Assert.Equal(1, GuiLines(RIVAL));
		Assert.Equal(1, GuiLines(GameManager.Manager.PlayerName));
		Assert.Null(TestGame.FindVisible("bullet.png"));
		TestGame.Tap("weapon_hud_5.png", 5);
		Assert.Null(TestGame.FindVisible("loadout.png"));
		TestGame.Seconds(4);
		Assert.Equal("100%", Label("mLabelHealth"));
		Assert.Equal("5Sniper", GameManager.Manager.mAppManager.PlayerEventHandler.CurrentWeaponName.Get());
		Assert.NotNull(TestGame.FindVisible("bullet.png"));
		Assert.Equal("5", GameManager.Manager.mAppManager.PlayerEventHandler.GetItemCount.Send("AmmoClip"));

		TestGame.Run("tap 640 32", "frames 60");
		Assert.Equal(2, GuiLines(RIVAL));
		TestGame.Run("tap 640 32", "frames 60");
		Assert.Equal(1, GuiLines(RIVAL));
		TestGame.Seconds(6);
		Assert.Equal(0, GuiLines(RIVAL));
	}

	// The OnGUI texts (kill feed, scoreboard names) showing this text.
	static int GuiLines(string aText)
	{
		return Program.Screen().FindAll(l => l.StartsWith("gui ") && l.Contains("\"" + aText + "\"")).Count;
	}

	static void Send(PhotonPlayer aFrom, string aMethod, params object[] aArgs)
	{
		PhotonNetwork.SendRpcAs(aFrom, GameManager.Manager.matchmaking.controller.photonView, aMethod, aArgs);
	}

	// A free-for-all match against the rival, as the host plays it.
	static PhotonPlayer PlayMatch()
	{
		TestGame.PlayMatch(0);
		return Array.Find(PhotonNetwork.otherPlayers, p => p.name == RIVAL);
	}
}
