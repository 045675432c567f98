using UnityEngine;
using Xunit;

public class SmallComponentsTests
{
	// Job 32: an AutoDestroy object is gone after its delay, and not before.
	[Fact]
	public void AutoDestroyRemovesItsObjectAfterTheDelay()
	{
		TestGame.Start("grenades");
		GameObject vShell = new GameObject("Shell");
		vShell.AddComponent<AutoDestroy>().TimeToDestroy = 0.5f;
		TestGame.Run("frames 20");
		Assert.Equal(1, TestGame.Count("Shell"));
		TestGame.Run("frames 10");
		Assert.Equal(0, TestGame.Count("Shell"));
	}

	// Job 32: a grenade that hits the ground plays its bounce sound, unless sounds are off.
	[Fact]
	public void AGrenadeHittingTheGroundSoundsUnlessSoundsAreOff()
	{
		GrenadeTests.GunRange(GrenadeTests.FRAG);
		GameObject vGrenade = GrenadeTests.Throw("grenade_frag.png", "Grenade_Frag_HD(Clone)");
		Assert.True(vGrenade.GetComponent<AudioSource>().isPlaying);
		GameManager.Manager.mConfig.mSFXSoundEnabled = false;
		TestGame.Run("frames 100");
		vGrenade = GrenadeTests.Throw("grenade_frag.png", "Grenade_Frag_HD(Clone)");
		Assert.False(vGrenade.GetComponent<AudioSource>().isPlaying);
	}

	// Job 32: the red dot of the gun in hand (the M4, at the gun range) shows while the right mouse button is held.
	[Fact]
	public void TheRedDotShowsWhileTheRightButtonIsHeld()
	{
		GrenadeTests.GunRange(GrenadeTests.FRAG);
		RedDot_example vSight = GameManager.Manager.mAppManager.Player.GetComponentInChildren<RedDot_example>();
		Assert.False(vSight.redDot.GetComponent<Renderer>().enabled);
		Engine.Key(KeyCode.Mouse1, true);
		TestGame.Run("frames 2");
		Assert.True(vSight.redDot.GetComponent<Renderer>().enabled);
		Engine.Key(KeyCode.Mouse1, false);
		TestGame.Run("frames 2");
		Assert.False(vSight.redDot.GetComponent<Renderer>().enabled);
	}

	// Job 32: a shot at an enemy soldier deals the gun's damage (10) times the zone's: 4 on the head here, 1
	// on the body, as its energy bar shows.
	[Fact]
	public void AShotDealsItsDamageTimesTheZones()
	{
		vp_FPPlayerEventHandler vPlayer = GrenadeTests.GunRange(GrenadeTests.FRAG);
		// the soldier that Matchmaking makes for a member of the match
		GameObject vSoldier = (GameObject)Object.Instantiate(Resources.Load("RemotePlayer", typeof(GameObject)));
		vSoldier.name = vSoldier.GetComponent<Player>().CharacterName = "Ivan";
		vSoldier.GetComponentInChildren<SphereCollider>().GetComponent<DamageZone>().Damage = 4f;
		vSoldier.transform.position = vPlayer.transform.position + new Vector3(0f, 0f, 5f);
		Transform vBar = vSoldier.transform.Find("EnergyBar");
		TestGame.Tap("bullet.png", 20);
		Assert.Equal(0.6f, vBar.localScale.x, 3);
		vSoldier.transform.position += new Vector3(0f, 0.5f, 0f);
		TestGame.Tap("bullet.png", 20);
		Assert.Equal(0.5f, vBar.localScale.x, 3);
	}
}
