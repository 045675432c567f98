// Job 13: the single player menu (19): Hunting, Gun range and Tutorial each go through the loading screen (17) to
// their level, with the player at the level's start; these levels have no music of their own.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SinglePlayerTests
{

	// Main menu → Practice → this button; the loading screen shows, then the level's screen.
	static void Launch(string aButtonKey)
	{
		TestGame.StartAtMainMenu();
		TestGame.TapKey("btnMainPractice");
		Assert.Equal(MyUI.SCREEN_SINGLEPLAYER, TestGame.ScreenId);
		TestGame.TapKey(aButtonKey);
		Assert.Equal(MyUI.SCREEN_LOADING, TestGame.ScreenId);
		TestGame.Run("frames 360");
	}

	static Vector3 PlayerPosition
	{
		get { return GameManager.Manager.mAppManager.Player.transform.position; }
	}

	[Fact]
	public void HuntingLoadsTheRockLevelAtItsStartWithNoMusic()
	{
		Launch("btnHunting");
		Assert.Equal("rock", Application.loadedLevelName);
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		Assert.Equal(MyConfig.INIT_POS_ROCK, PlayerPosition);
		Assert.False(GameManager.Manager.mAppManager.PlayerMusic.isPlaying);
	}

	// The gun range hands the player his primary weapon; the tutorial is launched by hand (it comes back here).
	[Fact]
	public void GunRangeHoldsThePrimaryWeaponAndTheTutorialKnowsItWasLaunchedByHand()
	{
		Launch("btnGunrange");
		Assert.Equal("gunrange", Application.loadedLevelName);
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		Assert.Equal(MyConfig.INIT_POS_GUNRANGE, PlayerPosition);
		Assert.Equal(GameManager.Manager.mConfig.getPrimaryWeapon() + 1, GameManager.Manager.mAppManager.PlayerEventHandler.CurrentWeaponID.Get());

		Launch("btnTutorial");
		Assert.Equal("tutorial", Application.loadedLevelName);
		Assert.Equal(MyUI.SCREEN_TUTORIAL, TestGame.ScreenId);
		Assert.Equal(MyConfig.INIT_POS_TUTORIAL, PlayerPosition);
		Assert.True(TestGame.Form.mContext.manualLaunch);
	}
}
