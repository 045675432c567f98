using UnityEngine;
using Xunit;

public class ReloaderTests
{
	// Holds the HUD's fire button down for these frames.
	static void Fire(int aFrames)
	{
		Vector2 vAt = UIToolkit.tapPoint(TestGame.FindVisible("bullet.png")).Value;
		Engine.TouchDown(0, new Vector2(vAt.x, Screen.height - vAt.y));
		TestGame.Run("frames " + aFrames);
		Engine.TouchUp(0, new Vector2(vAt.x, Screen.height - vAt.y));
		TestGame.Run("frames 2");
	}

	static string Ammo(vp_FPPlayerEventHandler aPlayer)
	{
		return aPlayer.CurrentWeaponAmmoCount.Get() + " " + aPlayer.GetItemCount.Send("AmmoClip");
	}

	// Job 30: a tap on the weapon reloads it: the gun does not shoot until the reload clip (1.5 s) has
	// played, then it is full and one clip fewer is left.
	[Fact]
	public void AReloadTakesAClipAndLastsItsClip()
	{
		vp_FPPlayerEventHandler vPlayer = GrenadeTests.GunRange(GrenadeTests.FRAG);
		Fire(30);
		string vLeft = "\"  " + vPlayer.CurrentWeaponAmmoCount.Get() + "\"";
		Assert.False(TestGame.Shows("\"  30\""));
		TestGame.Tap("weapon_hud_1.png", 1);
		Fire(60);
		Assert.True(TestGame.Shows(vLeft));
		Assert.True(TestGame.Shows("\"  5\""));
		TestGame.Run("frames 12");
		Assert.True(TestGame.Shows("\"  30\""));
		Assert.True(TestGame.Shows("\"  4\""));
		Fire(10);
		Assert.False(TestGame.Shows("\"  30\""));
	}

	// With a start and an end clip (a gun loaded shell by shell), the reload plays the start, the reload clip
	// once for each round put in, and the end: 0.4 + 2 x 1.5 + 0.6 s for two rounds.
	[Fact]
	public void AShellByShellReloadLastsOneClipPerRound()
	{
		vp_FPPlayerEventHandler vPlayer = GrenadeTests.GunRange(GrenadeTests.FRAG);
		vp_FPWeaponReloader vReloader = GameObject.Find("1M4").GetComponent<vp_FPWeaponReloader>();
		Animation vModel = vReloader.GetComponent<vp_FPWeapon>().WeaponModel.GetComponent<Animation>();
		vReloader.AnimationReloadPre = new AnimationClip { name = "reload_start", length = 0.4f };
		vReloader.AnimationReloadPost = new AnimationClip { name = "reload_end", length = 0.6f };
		vModel.AddClip(vReloader.AnimationReloadPre, "reload_start");
		vModel.AddClip(vReloader.AnimationReloadPost, "reload_end");
		Fire(20);
		Assert.Equal("28 5", Ammo(vPlayer));
		TestGame.Tap("weapon_hud_1.png", 190);
		Assert.True(vPlayer.Reload.Active);
		Assert.True(vModel.IsPlaying("reload_end"));
		TestGame.Run("frames 10");
		Assert.False(vPlayer.Reload.Active);
		Assert.Equal("30 4", Ammo(vPlayer));
	}
}
