using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GrenadeTests
{
	// The loadout's throwable, as the weapons screen saves it (GameManager.BACKPACK_ITEMS).
	internal const int FLASH = 0, SMOKE = 1, FRAG = 2;

	// The gun range (nobody shoots there), reached as a player does (main menu, Practice, Gun range, loading),
	// with this throwable in the loadout; the player's event handler.
	internal static vp_FPPlayerEventHandler GunRange(int aThrowable)
	{
		TestGame.StartAtMainMenu();
		GameManager.Manager.mConfig.setThrowableWeapon(aThrowable);
		TestGame.Run("tap 640 417", "frames 60", "tap 640 360", "frames 400");
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		return GameManager.Manager.mAppManager.PlayerEventHandler;
	}

	// Throws with the HUD's button and lets the grenade land; the grenade.
	internal static GameObject Throw(string aButton, string aGrenade)
	{
		List<GameObject> vBefore = Named(aGrenade);
		TestGame.Tap(aButton, 50);
		return Named(aGrenade).Find(g => !vBefore.Contains(g));
	}

	static List<GameObject> Named(string aName)
	{
		List<GameObject> vFound = new List<GameObject>();
		foreach (Transform vTransform in Object.FindObjectsOfType<Transform>())
			if (vTransform.name == aName)
				vFound.Add(vTransform.gameObject);
		return vFound;
	}

	// Runs until the grenade goes off (its mesh is hidden), and two frames more.
	internal static void Fuse(GameObject aGrenade)
	{
		for (int i = 0; i < 300 && aGrenade.GetComponent<Renderer>().enabled; i++)
			TestGame.Run("frames 1");
		TestGame.Run("frames 2");
	}

	static bool Blinded()
	{
		return TestGame.Shows("gui texture [0,0 1280x720] \"FlashTexture\"");
	}

	// Job 28: a frag thrown with the HUD's button goes off 4 s after the throw, takes 200 x (1 - d / 15) from
	// the player d metres away, and is gone 5 s after its blast.
	[Fact]
	public void AFragFromTheThrowButtonHurtsThePlayerByHisDistance()
	{
		vp_FPPlayerEventHandler vPlayer = GunRange(FRAG);
		float vThrown = Time.time;
		GameObject vGrenade = Throw("grenade_frag.png", "Grenade_Frag_HD(Clone)");
		float vDistance = Vector3.Distance(vGrenade.transform.position, vPlayer.transform.position);
		Assert.InRange(vDistance, 5f, 15f);
		Fuse(vGrenade);
		Assert.InRange(Time.time - vThrown, 4.3f, 4.5f);
		int vHealth = 100 - (int)(200f * (1f - vDistance / 15f));
		Assert.Equal(vHealth, vPlayer.Health.Get());
		Assert.True(TestGame.Shows("\"  " + vHealth + "%\""));
		Assert.True(vGrenade.GetComponentInChildren<ParticleSystem>().isPlaying);
		TestGame.Run("frames 240");
		Assert.Equal(1, TestGame.Count("Grenade_Frag_HD(Clone)"));
		TestGame.Run("frames 20");
		Assert.Equal(0, TestGame.Count("Grenade_Frag_HD(Clone)"));
	}

	// A man of the level: a CPU soldier (or a wolf) with its body and its head.
	static void Body(string aName, Vector3 aFeet, Component aBrain)
	{
		GameObject vBody = aBrain.gameObject;
		vBody.name = aName;
		vBody.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
		GameObject vHead = new GameObject("Head", typeof(SphereCollider));
		vHead.transform.SetParent(vBody.transform, false);
		vHead.transform.localPosition = new Vector3(0f, 1.7f, 0f);
		vBody.transform.position = aFeet;
	}

	static void CpuSoldier(string aName, Vector3 aFeet)
	{
		SoldierSmartAI vBrain = new GameObject().AddComponent<SoldierSmartAI>();
		vBrain.CPUName = aName;
		Body("CPU", aFeet, vBrain);
	}

	// The blast reaches, once each, the characters within 15 m that see it: not a wolf, not one farther,
	// not the player behind a wall.
	[Fact]
	public void AFragSparesWolvesAndWhatIsOutOfReachOrOutOfSight()
	{
		vp_FPPlayerEventHandler vPlayer = GunRange(FRAG);
		List<string> vHits = new List<string>();
		GrenadeFrag.On_Damage_Grenade += (aHit, aForce, aRadius, aPosition, aDamage) => vHits.Add(aHit.transform.root.name + " " + aDamage);
		GameObject vGrenade = Throw("grenade_frag.png", "Grenade_Frag_HD(Clone)");
		Vector3 vAt = vGrenade.transform.position;
		CpuSoldier("Hans", vAt + new Vector3(3f, 0f, 0f));
		CpuSoldier("Fritz", vAt + new Vector3(0f, 0f, 17f));
		Body("wolf", vAt + new Vector3(-3f, 0f, 0f), new GameObject().AddComponent<AnimalAI>());
		BoxCollider vWall = new GameObject("Wall").AddComponent<BoxCollider>();
		vWall.size = new Vector3(4f, 4f, 0.3f);
		vWall.transform.position = Vector3.Lerp(vPlayer.transform.position, vAt, 0.5f);
		Fuse(vGrenade);
		Assert.Equal(new[] { "CPU 160" }, vHits);
		Assert.Equal(100, vPlayer.Health.Get());
	}

	// Job 28 on the hunting level: a frag thrown over the CPU soldiers reaches each of them (all within 7.5 m, so
	// all are killed).
	[Fact]
	public void AFragKillsTheHuntingSoldiersAroundIt()
	{
		TestGame.StartAtMainMenu();
		TestGame.TapKey("btnMainPractice");
		TestGame.TapKey("btnHunting", 400);
		// the look swipe turns at the Controls' aim sensitivity (0.35 by default)
		TestGame.Run("drag 800 500 800 214");
		Fuse(Throw("grenade_frag.png", "Grenade_Frag_HD(Clone)"));
		Assert.Equal(3, GameManager.Manager.SinglePlayerNumberOfKill);
	}

	// Job 28 in a match: a lethal frag on the rival's soldier throws his ragdoll and reports the kill; once he
	// respawns (his bones back in pose) a rifle's bullet takes its full 10 from him.
	[Fact]
	public void AFragKillsARivalWhoComesBackWhole()
	{
		TestGame.PlayMatch(0);
		PhotonPlayer vRival = PhotonNetwork.otherPlayers[0];
		GameObject vSoldier = GameManager.Manager.getEnemyForPlayer(vRival.name);
		TestGame.Run("drag 800 500 800 400");
		GameObject vGrenade = Throw("grenade_frag.png", "Grenade_Frag_HD(Clone)");
		TestGame.Run("frames 75");
		Vector3 vNear = vGrenade.transform.position + new Vector3(1.5f, 0f, 0f);
		PhotonNetwork.SendRpcAs(vRival, GameManager.Manager.matchmaking.controller.photonView, "SyncPlayerUpdate", vRival.name, vNear, Quaternion.identity, 0f, "Idle_06", (short)1);
		Fuse(vGrenade);
		Assert.Contains(PhotonNetwork.SentRpcs, r => r.Method == "Damaged" && r.Args[1].Equals(vRival.name) && (bool)r.Args[4] && r.Args[5].Equals(31));
		Assert.True(vSoldier.GetComponent<ThirdPersonSimpleAnimation>().isDead());

		Vector3 vBack = GameManager.Manager.mAppManager.Player.transform.position + new Vector3(0f, 0f, 8f);
		PhotonNetwork.SendRpcAs(vRival, GameManager.Manager.matchmaking.controller.photonView, "Respawn", vRival.name, vBack);
		PhotonNetwork.SendRpcAs(vRival, GameManager.Manager.matchmaking.controller.photonView, "SyncPlayerUpdate", vRival.name, vBack, Quaternion.identity, 0f, "Idle_06", (short)2);
		TestGame.Run("frames 50");
		TestGame.LookAt(vSoldier);
		TestGame.Tap("bullet.png", 20);
		Assert.Equal(10, PhotonNetwork.SentRpcs.FindLast(r => r.Method == "Damaged").Args[2]);
	}

	// Job 28: a flashbang that goes off in sight whites the screen out and stops the gun for 3 s; the
	// overlay lasts 9 s.
	[Fact]
	public void AFlashbangInSightBlindsThePlayer()
	{
		vp_FPPlayerEventHandler vPlayer = GunRange(FLASH);
		GameObject vGrenade = Throw("grenade_flash.png", "Grenade_Flashbang_HD(Clone)");
		Fuse(vGrenade);
		Assert.True(Blinded());
		Assert.False(vPlayer.Attack.TryStart());
		TestGame.Run("frames 150");
		Assert.True(Blinded());
		Assert.True(vPlayer.Attack.TryStart());
		vPlayer.Attack.Stop();
		TestGame.Run("frames 320");
		Assert.False(Blinded());
	}

	// Farther than 5 m it blinds only a player who faces it, and nobody behind a wall; nearer, it blinds
	// whatever the facing.
	[Fact]
	public void AFlashbangBlindsOnlyWhomItReaches()
	{
		GunRange(FLASH);
		GameObject vGrenade = Throw("grenade_flash.png", "Grenade_Flashbang_HD(Clone)");
		TestGame.Run("drag 800 300 1160 300");
		Fuse(vGrenade);
		Assert.False(Blinded());

		TestGame.Run("frames 60", "drag 800 300 1160 300");
		vGrenade = Throw("grenade_flash.png", "Grenade_Flashbang_HD(Clone)");
		BoxCollider vWall = new GameObject("Wall").AddComponent<BoxCollider>();
		vWall.size = new Vector3(4f, 4f, 0.3f);
		vWall.transform.position = Vector3.Lerp(GameManager.Manager.mAppManager.Player.transform.position, vGrenade.transform.position, 0.5f);
		Fuse(vGrenade);
		Assert.False(Blinded());

		TestGame.Run("frames 60", "drag 900 300 900 480");
		vGrenade = Throw("grenade_flash.png", "Grenade_Flashbang_HD(Clone)");
		TestGame.Run("drag 900 480 900 300", "drag 800 300 1160 300");
		Fuse(vGrenade);
		Assert.True(Blinded());
	}

	// Job 28: a smoke grenade smokes 3 s after the throw, for 12 s, then fades and is gone.
	[Fact]
	public void ASmokeGrenadeSmokesThenFadesAway()
	{
		GunRange(SMOKE);
		GameObject vGrenade = Throw("grenade_smoke.png", "Grenade_Smoke_HD(Clone)");
		ParticleSystem vSmoke = vGrenade.GetComponentInChildren<ParticleSystem>();
		TestGame.Run("frames 100");
		Assert.False(vSmoke.isPlaying);
		TestGame.Run("frames 30");
		Assert.True(vSmoke.isPlaying);
		TestGame.Run("frames 600");
		Assert.False(vSmoke.isPlaying);
		TestGame.Run("frames 640");
		Assert.InRange(((Color32)vSmoke.GetComponent<Renderer>().material.GetColor("_TintColor")).a, 100, 155);
		TestGame.Run("frames 660");
		Assert.Equal(0, TestGame.Count("Grenade_Smoke_HD(Clone)"));
	}
}
