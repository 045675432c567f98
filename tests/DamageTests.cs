using UnityEngine;
using Xunit;

public class DamageTests
{
	// A frag thrown from the gun range's start, where the player stays; the blast has just gone off.
	static vp_FPPlayerEventHandler Blast(string aLook)
	{
		vp_FPPlayerEventHandler vPlayer = GrenadeTests.GunRange(GrenadeTests.FRAG);
		TestGame.Run(aLook);
		GrenadeTests.Fuse(GrenadeTests.Throw("grenade_frag.png", "Grenade_Frag_HD(Clone)"));
		return vPlayer;
	}

	// Job 29: a blast 9.5 m away takes 73 points, which come back 5 at a time (the first within a second,
	// then every 4 s), up to full health and no further.
	[Fact]
	public void AHurtPlayerRegainsFivePointsEveryFourSeconds()
	{
		Blast("frames 1");
		Assert.True(TestGame.Shows("\"  27%\""));
		TestGame.Run("frames 50");
		Assert.True(TestGame.Shows("\"  32%\""));
		TestGame.Run("frames 150");
		Assert.True(TestGame.Shows("\"  32%\""));
		TestGame.Run("frames 50");
		Assert.True(TestGame.Shows("\"  37%\""));
		TestGame.Run("frames 2800");
		Assert.True(TestGame.Shows("\"100%\""));
	}

	// Job 29: a player killed by his own grenade loses the HUD and his gun, and is back on the main menu, whole,
	// once the practice has ended.
	[Fact]
	public void APlayerKilledByHisOwnGrenadeEndsThePractice()
	{
		vp_FPPlayerEventHandler vPlayer = Blast("drag 900 300 900 480");
		Assert.True(vPlayer.Dead.Active);
		Assert.Equal(0, vPlayer.Health.Get());
		Assert.Equal(0, vPlayer.CurrentWeaponID.Get());
		Assert.DoesNotContain(Program.Screen(), l => l.StartsWith("ui button"));
		TestGame.Run("frames 750");
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
		Assert.False(vPlayer.Dead.Active);
		Assert.Equal(100, vPlayer.Health.Get());
	}

	// Job 29: a landing plays one of the fall sounds, at a random pitch from 1 to 1.5; none while sounds
	// are off.
	[Fact]
	public void ALandingPlaysAFallSoundWhenSoundsAreOn()
	{
		GrenadeTests.GunRange(GrenadeTests.FRAG);
		AudioSource vVoice = GameManager.Manager.mAppManager.Player.GetComponent<AudioSource>();
		TestGame.Tap("jump.png", 50);
		Assert.Equal(new[] { "FallImpactSound" }, vVoice.OneShots.ConvertAll(c => c.name));
		Assert.InRange(vVoice.pitch, 1f, 1.5f);
		GameManager.Manager.mConfig.mSFXSoundEnabled = false;
		TestGame.Tap("jump.png", 50);
		Assert.Single(vVoice.OneShots);
	}
}
