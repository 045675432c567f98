// The scenes that the game loads by name, built as Unity would load them from the project's scene files:
// just the named objects, tags and components that the code looks up there, and the prefabs that it loads
// from Resources. Assets that the scenes' inspectors would hold (sounds, textures) are blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public static class Scenes
{
	public const string FIRST_SCENE = "splash";

	// The build order that GameManager.BuildScenes counts on: the splash, "bootloader", "mainui" and "empty" (in
	// which the code looks nothing up), then the levels.
	public static void Register()
	{
		Engine.RegisterScene(FIRST_SCENE, BuildSplash);
		Engine.RegisterScene("bootloader", BuildBootloader);
		Engine.RegisterScene("mainui", () => { });
		Engine.RegisterScene("empty", () => { });
		Engine.RegisterScene("tutorial", BuildTutorial);
		Engine.RegisterScene("gunrange", () => Ground(MyConfig.INIT_POS_GUNRANGE));
		Engine.RegisterScene("rock", BuildHunting);
		foreach (string vLevel in MyConfig.GameLevels)
			Engine.RegisterScene(vLevel, () => BuildMatchLevel(vLevel));
		Engine.RegisterScene("grenades", BuildGrenadeDemo);
		RegisterGrenades();
	}

	// The first scene: the splash form with its own UI root and its two toolkits; the form keeps the object
	// until MyUI destroys it.
	static void BuildSplash()
	{
		GameObject vSplash = Root("UISplash", typeof(UI), typeof(MyUISplashForm));
		Make("UIToolkit_tutorial_splash", vSplash, typeof(UIToolkit));
		Make("UIToolkit_game_splash", vSplash, typeof(UIToolkit));
		vSplash.SetActive(true);
	}

	// The boot scene: AppControler with the UI root and its toolkits, and what MyUI.Init finds there (the menus'
	// soldiers and their camera, the photo card, the light and the weapons, slotted by their names); the player
	// wakes first, as GameManager's Awake looks it up.
	static void BuildBootloader()
	{
		GameObject vApp = Root("AppControler", typeof(MyConfig), typeof(GameManager), typeof(MyUI), typeof(FPSHUD), typeof(AudioSource));
		MyConfig vConfig = vApp.GetComponent<MyConfig>();
		List<string> vWeapons = WeaponNames(vConfig);
		BuildPlayer(vWeapons);
		GameObject vUI = Make("UI", vApp, typeof(UI));
		// the first one is the main atlas (UI.firstToolkit)
		foreach (string vToolkit in new[] { "UIToolkit", "UIToolkit_country", "UIToolkit_game", "UIToolkit_soldier", "UIToolkit_tutorial" })
			Make(vToolkit, vUI, typeof(UIToolkit));
		foreach (string vLevel in MyConfig.GameLevels)
			Make("UIToolkit_" + vLevel, vUI, typeof(UIToolkit));
		Make("UI3DCamera", vApp, typeof(Camera));
		for (int i = 0; i < 4; i++)
			Soldier(Make(i == 0 ? "UISoldierHD" : "UISoldierHD_" + i, vApp), vWeapons, "Idle_05 funny");
		Make("PhotoCard", vApp, typeof(MeshRenderer));
		Make("light_weapon", vApp, typeof(Light));
		MenuWeapons(vApp, "PrimaryWeapon", vConfig.WeaponsNameLabel.Length);
		MenuWeapons(vApp, "SecondaryWeapon", vConfig.SecondaryWeaponsNameLabel.Length);
		MenuWeapons(vApp, "Throwable", vConfig.ThrowableWeaponsNameLabel.Length);
		vApp.SetActive(true);
		RegisterRemotePlayer(vWeapons);
	}

	// The UFPS weapons, named id first: the primaries from 1 and the secondaries from 20 after MyConfig's labels
	// ("labelWeaponM4" is "1M4"; 25 is the code's "25KnifeKabar"), the bomb 30 and the grenades 31.
	static List<string> WeaponNames(MyConfig aConfig)
	{
		List<string> vNames = new List<string>();
		for (int i = 0; i < aConfig.WeaponsNameLabel.Length; i++)
			vNames.Add((i + 1) + aConfig.WeaponsNameLabel[i].Replace("labelWeapon", ""));
		for (int i = 0; i < aConfig.SecondaryWeaponsNameLabel.Length; i++)
			vNames.Add(i + 20 == 25 ? "25KnifeKabar" : (i + 20) + aConfig.SecondaryWeaponsNameLabel[i].Replace("labelWeapon", ""));
		vNames.Add("30BombPlanting");
		vNames.Add("31Grenades");
		return vNames;
	}

	// AdvancedPlayer: the UFPS player and its camera (with the weapon camera and the weapons, put away), the
	// local soldier's Player and model-less ThirdPersonSimpleAnimation, and the inventory it starts each life with.
	static void BuildPlayer(List<string> aWeapons)
	{
		GameObject vPlayer = Root("AdvancedPlayer", typeof(CharacterController), typeof(AudioSource), typeof(vp_FPPlayerEventHandler),
			typeof(vp_FPController), typeof(vp_FPWeaponHandler), typeof(vp_FPInput), typeof(vp_PlayerDamageHandler),
			typeof(PhotonView), typeof(ThirdPersonSimpleAnimation), typeof(Player));
		vPlayer.GetComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
		vPlayer.GetComponent<vp_PlayerDamageHandler>().FallImpactSounds.Add(Resources.Load<AudioClip>("FallImpactSound"));
		GameObject vCamera = Make("FPSCamera", vPlayer, typeof(Camera), typeof(vp_FPCamera), typeof(IOCcam));
		vCamera.tag = "MainCamera";
		vCamera.transform.localPosition = new Vector3(0f, 1.75f, 0f);
		Make("WeaponCamera", vCamera, typeof(Camera));
		foreach (string vWeapon in aWeapons)
			Weapon(vCamera, vWeapon).SetActive(false);
		// the sources of the player's music and sounds (AppManager)
		foreach (string vSource in new[] { "PlayerMusic", "PlayerSound", "PlayerRunBG", "PlayerCatchBreathBG", "PlayerBreathBG" })
			Make(vSource, vPlayer, typeof(AudioSource)).GetComponent<AudioSource>().playOnAwake = false;
		Dictionary<string, int> vStock = vPlayer.GetComponent<vp_FPWeaponHandler>().StartItems;
		vStock["AmmoClip"] = 5;
		vStock["PistolClip"] = 5;
		vStock[GRENADE_CLIP] = 3;
		vPlayer.SetActive(true);
	}

	const string GRENADE_CLIP = "GrenadeClip";

	// A weapon: its model (with the idle and reload clips that the reloader plays), its gun and its reloader (and the
	// M4 its red dot sight); the grenades throw by their reload, with the hand controls and models that GrenadeManager
	// shows and hides.
	static GameObject Weapon(GameObject aCamera, string aName)
	{
		int vId = int.Parse(aName.Substring(0, aName.Length - aName.TrimStart("0123456789".ToCharArray()).Length));
		GameObject vWeapon = Make(aName, aCamera, typeof(AudioSource), typeof(vp_FPWeapon));
		Animation vModel = Make("model", vWeapon, typeof(MeshRenderer), typeof(Animation)).GetComponent<Animation>();
		vp_FPWeapon vGun = vWeapon.GetComponent<vp_FPWeapon>();
		vGun.WeaponModel = vModel.gameObject;
		vGun.AnimationAmbient.Add(Clip(vModel, "idle", 1f));
		vp_FPWeaponReloader vReloader;
		if (vId == 31)
		{
			vGun.ClipType = GRENADE_CLIP;
			vReloader = vWeapon.AddComponent<vp_FPWeaponReloader>();
			vReloader.AnimationReload1 = Clip(vModel, "throw_smoke", 0.8f);
			vReloader.AnimationReload2 = Clip(vModel, "throw_flash", 0.8f);
			GrenadeManager vGrenades = vWeapon.AddComponent<GrenadeManager>();
			vGrenades.GrenadeFrag = (GameObject)Resources.Load("Grenade_Frag_HD");
			vGrenades.GrenadeFlash = (GameObject)Resources.Load("Grenade_Flashbang_HD");
			vGrenades.GrenadeSmoke = (GameObject)Resources.Load("Grenade_Smoke_HD");
			Make("Grenade", Make("Grenade_ctrl", vModel.gameObject), typeof(MeshRenderer));
			Make("Flashbang_Grenade", Make("Grenade_ctrl1", vModel.gameObject), typeof(MeshRenderer));
			Make("Smoke_Grenade", Make("Grenade_ctrl2", vModel.gameObject), typeof(MeshRenderer));
		}
		else
		{
			// rounds: none for the knife and the bomb (which does not shoot), a pistol's clip, a rifle's clip
			vGun.MaxAmmo = vGun.AmmoCount = vId == 25 || vId == 30 ? 0 : vId >= 20 ? 12 : 30;
			vGun.ClipType = vId == 20 || vId == 21 ? "PistolClip" : "AmmoClip";
			if (vId != 30)
				vWeapon.AddComponent<vp_FPWeaponShooter>().ProjectileRange = vId == 25 ? 2f : 100f;
			vReloader = vWeapon.AddComponent<vp_FPWeaponReloader>();
			// the first rifle's sight, its red dot lit while aiming
			if (vId == 1)
				vWeapon.AddComponent<RedDot_example>().redDot = Make("RedDot", vModel.gameObject, typeof(MeshRenderer));
		}
		vReloader.AnimationReload = Clip(vModel, "reload", 1.5f);
		return vWeapon;
	}

	static AnimationClip Clip(Animation aAnimation, string aName, float aLength)
	{
		AnimationClip vClip = new AnimationClip();
		vClip.name = aName;
		vClip.length = aLength;
		aAnimation.AddClip(vClip, aName);
		return vClip;
	}

	// A soldier's body: the model with its six materials (head, photo, ..., body, pants) and its clips (the menus'
	// soldiers have their podium ones), and the weapons it can hold (GameManager shows the one held), named as
	// the player's.
	static GameObject Soldier(GameObject aSoldier, List<string> aWeapons, string aClips)
	{
		GameObject vModel = Make("marineHD_NEW", aSoldier, typeof(SkinnedMeshRenderer), typeof(Animation), typeof(AudioSource));
		Renderer vBody = vModel.GetComponent<Renderer>();
		vBody.materials = Array.ConvertAll(new int[6], i => new Material(vBody.sharedMaterial));
		foreach (string vClip in aClips.Split(' '))
			Clip(vModel.GetComponent<Animation>(), vClip, 1f);
		foreach (string vWeapon in aWeapons)
			Make(vWeapon, aSoldier, typeof(MeshRenderer)).SetActive(false);
		return vModel;
	}

	// Every clip that Player and ThirdPersonSimpleAnimation play on a soldier's body.
	const string SOLDIER_CLIPS = "Idle_06 fire_02_squat_knife firing_01_squat firing_01_standing firing_02_squat firing_02_squat_pistol " +
		"firing_02_standing firing_03_squat firing_03_standing firing_pistol_02 firing_pistol_idle hit_02 hit_02_knife hit_02_pistol " +
		"jump_start jump_start_knife jump_start_pistol knife_attack_01 knife_attack_idle reload_rifle run_03 run_03_knife run_03_pistol " +
		"run_jump_knife run_jump_pistol run_jump_start run_shooting run_shooting_knife run_shooting_pistol squat_back squat_back_knife " +
		"squat_back_pistol squat_idle_02 squat_idle_02_knife squat_idle_02_pistol squat_left squat_left_knife squat_left_pistol " +
		"squat_right squat_right_knife squat_right_pistol squat_walk_01 squat_walk_01_knife squat_walk_01_pistol squat_walk_shoot " +
		"squat_walk_shoot_knife squat_walk_shoot_pistol throw_grenade_01 walk_02 walk_02_knife walk_02_pistol walk_back walk_back_knife " +
		"walk_back_pistol walk_left walk_left_knife walk_left_pistol walk_right walk_right_knife walk_right_pistol walk_shooting working_01";

	// The others' soldier, which Matchmaking clones for each member: tagged "Enemy", with its body and clips, the
	// spine that turns and the bones that take the hits (the head's name says "Head"), the camera that shows a
	// killer, the energy bar and name tag, the effects of its hits, and the weapons whose shots it shows.
	static void RegisterRemotePlayer(List<string> aWeapons)
	{
		GameObject vSoldier = Engine.Prefab("RemotePlayer");
		vSoldier.tag = "Enemy";
		foreach (Type vType in new[] { typeof(CharacterController), typeof(AudioSource), typeof(IOCcustom), typeof(PhotonView), typeof(ThirdPersonSimpleAnimation), typeof(Player) })
			Fill(vSoldier.AddComponent(vType));
		// the body's controller stays within the bones, below the head, on the layer that bullets and blasts pass
		// (Ignore Raycast), so that they reach the bones' zones and rigidbodies
		vSoldier.layer = LayerMask.NameToLayer("Ignore Raycast");
		CharacterController vController = vSoldier.GetComponent<CharacterController>();
		vController.center = new Vector3(0f, 0.75f, 0f);
		vController.height = 1.5f;
		vController.radius = 0.25f;
		ThirdPersonSimpleAnimation vBody = vSoldier.GetComponent<ThirdPersonSimpleAnimation>();
		vBody.BloodImpactFx = Engine.Prefab("Effects/BloodImpact");
		vBody.BloodImpactFx.AddComponent<AutoDestroy>();
		vBody.HeadShotExplodeFx = Engine.Prefab("Effects/HeadShotExplode");
		vBody.HeadShotExplodeFx.AddComponent<AutoDestroy>();
		GameObject vModel = Soldier(vSoldier, aWeapons, SOLDIER_CLIPS);
		GameObject vSpine = Make("Bip01 Spine", Make("Bip01 Pelvis", Make("Bip01", Make("Root_Bone", vModel))), typeof(CapsuleCollider), typeof(Rigidbody), typeof(DamageZone));
		vSpine.transform.localPosition = new Vector3(0f, 1.2f, 0f);
		vSpine.GetComponent<CapsuleCollider>().radius = 0.35f;
		vSpine.GetComponent<CapsuleCollider>().height = 0.9f;
		GameObject vHead = Make("Bip01 Head", vSpine, typeof(SphereCollider), typeof(Rigidbody), typeof(DamageZone));
		vHead.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		vHead.GetComponent<SphereCollider>().radius = 0.15f;
		Make("head_1", vHead, typeof(MeshRenderer));
		foreach (Rigidbody vBone in vModel.GetComponentsInChildren<Rigidbody>(true))
			vBone.isKinematic = true;
		GameObject vCamera = Make("EnemyCam", vSoldier, typeof(Camera), typeof(EdgeDetectionColor));
		vCamera.transform.localPosition = new Vector3(0f, 2.5f, -3f);
		vCamera.GetComponent<Camera>().enabled = false;
		Make("EnergyBar", vSoldier, typeof(MeshRenderer)).transform.localPosition = new Vector3(0f, 2.2f, 0f);
		Make("NameTag", vSoldier, typeof(TextMesh), typeof(MeshRenderer)).transform.localPosition = new Vector3(0f, 2.4f, 0f);
		foreach (string vWeapon in aWeapons)
			Fill(vSoldier.transform.Find(vWeapon).gameObject.AddComponent<vp_Shooter>());
	}

	static void MenuWeapons(GameObject aParent, string aTag, int aCount)
	{
		for (int i = 0; i < aCount; i++)
			Make(i.ToString(), aParent, typeof(MeshRenderer)).tag = aTag;
	}

	// The tutorial, laid out ahead of the player's start (looking along +z): the two weapon pickups, the
	// dummy to shoot, the dummies tagged "EnemyDummy" to shoot while looking around, and the sniper off to
	// the right with his gun (it fires when the tutorial says, weakly).
	static void BuildTutorial()
	{
		Vector3 vStart = MyConfig.INIT_POS_TUTORIAL;
		Ground(vStart);
		Pickup("PickupAssaultUSA", vStart + new Vector3(0f, 0f, 6f), "1M4");
		// past the line (z = -55) that the run step ends at, since it is taken after that step
		Pickup("PickupSniper", vStart + new Vector3(3f, 0f, 30f), "5Sniper");
		Enemy("EnemyDummy", vStart + new Vector3(-2f, 0f, 15f));
		for (int i = 1; i <= 4; i++)
			Enemy("EnemyDummy" + i, vStart + new Vector3(-14f + 3f * i, 0f, 22f)).tag = "EnemyDummy";
		GameObject vSniper = Enemy("EnemySniper", vStart + new Vector3(12f, 0f, 40f));
		vp_Shooter vRifle = Make("SniperRifle", vSniper, typeof(AudioSource), typeof(vp_Shooter)).GetComponent<vp_Shooter>();
		vRifle.transform.localPosition = new Vector3(0f, 1.6f, 0.5f);
		vRifle.ProjectileFiringRate = 1.5f;
		vRifle.ProjectileDamage = 1;
	}

	// The hunting level: CPU soldiers ahead of the player's start that face him and shoot at him, and come
	// back after they die; each has its own name for the blasts that reach him.
	static void BuildHunting()
	{
		Vector3 vStart = MyConfig.INIT_POS_ROCK;
		Ground(vStart);
		Vector3[] vPlaces = { new Vector3(-6f, 0f, 25f), new Vector3(0f, 0f, 30f), new Vector3(7f, 0f, 22f) };
		for (int i = 0; i < vPlaces.Length; i++)
		{
			SoldierAI vSoldier = Enemy("Hunted" + (i + 1), vStart + vPlaces[i]).GetComponent<SoldierAI>();
			vSoldier.Sniper = true;
			vSoldier.mInvicible = false;
			vp_Shooter vRifle = Make("Rifle", vSoldier.gameObject, typeof(AudioSource), typeof(vp_Shooter)).GetComponent<vp_Shooter>();
			vRifle.transform.localPosition = new Vector3(0f, 1.6f, 0.5f);
			vRifle.ProjectileFiringRate = 1f;
			vRifle.ProjectileDamage = 5;
			vRifle.ShootingFromCPU = true;
		}
	}

	// A multiplayer level: the ground, the pickups that MatchController finds (tag "Pickup"), the slow motion
	// one by its name, with the sound it plays, and the wolf.
	static void BuildMatchLevel(string aLevel)
	{
		Vector3 vStart = LevelStart(aLevel);
		Ground(vStart);
		Pickup("PickupAmmo", vStart + new Vector3(4f, 0f, 4f), "AmmoClip").tag = "Pickup";
		GameObject vSlomo = Pickup("PickupSlomo", vStart + new Vector3(-4f, 0f, 4f), "Slomo");
		vSlomo.tag = "Pickup";
		vSlomo.AddComponent<AudioSource>().playOnAwake = false;
		// the wolf of the wolf modes, at the middle of the spawn points: a touch grabs it, the bullets can kill it
		GameObject vWolf = Make("wolf", null, typeof(SphereCollider), typeof(Rigidbody), typeof(MeshRenderer), typeof(AnimalAI));
		vWolf.transform.position = vStart;
		SphereCollider vBody = vWolf.GetComponent<SphereCollider>();
		vBody.isTrigger = true;
		vBody.center = new Vector3(0f, 0.5f, 0f);
		vBody.radius = 0.6f;
		vWolf.GetComponent<Rigidbody>().isKinematic = true;
	}

	static Vector3 LevelStart(string aLevel)
	{
		switch (aLevel)
		{
		case "thecube":
			return MyConfig.INIT_POS_THECUBE;
		case "helipad":
			return MyConfig.INIT_POS_HELIPAD;
		case "construction":
			return MyConfig.INIT_POS_CONSTRUCTION;
		case "ww2":
		case "ww2_night":
			return MyConfig.INIT_POS_WW2;
		case "shipyard":
			return MyConfig.INIT_POS_SHIPYARD;
		case "japanese_village":
			return MyConfig.INIT_POS_JAPANESE_VILLAGE;
		default:
			return Vector3.zero;
		}
	}

	// The ground, its top at the height of the level's start.
	static void Ground(Vector3 aStart)
	{
		BoxCollider vGround = Make("Ground", null, typeof(BoxCollider)).GetComponent<BoxCollider>();
		vGround.size = new Vector3(1000f, 1f, 1000f);
		vGround.transform.position = new Vector3(aStart.x, aStart.y - 0.5f, aStart.z);
	}

	static GameObject Pickup(string aName, Vector3 aPosition, string aInventoryName)
	{
		GameObject vPickup = Make(aName, null, typeof(MeshRenderer), typeof(vp_Pickup));
		vPickup.transform.position = aPosition;
		vPickup.GetComponent<vp_Pickup>().InventoryName = aInventoryName;
		return vPickup;
	}

	// A CPU soldier that bullets and blasts can hit (its character controller, a man-sized capsule from its feet).
	static GameObject Enemy(string aName, Vector3 aPosition)
	{
		GameObject vEnemy = Make(aName, null, typeof(CharacterController), typeof(SkinnedMeshRenderer), typeof(SoldierAI));
		vEnemy.transform.position = aPosition;
		CharacterController vBody = vEnemy.GetComponent<CharacterController>();
		vBody.center = new Vector3(0f, 1f, 0f);
		vBody.radius = 0.4f;
		return vEnemy;
	}

	// The grenades that the player throws and that MatchController makes for the others' throws: a body that
	// falls and bounces (with its sounds), and the worker with its effects, each effect a prefab of its own.
	static void RegisterGrenades()
	{
		ParticleSystem vSparks = Effect<ParticleSystem>("GrenadeSparkParticles");
		GrenadeFrag vFrag = Grenade<GrenadeFrag>("Grenade_Frag_HD");
		vFrag.GrenadeVideoParticles = Effect<ParticleSystem>("GrenadeVideoParticles");
		vFrag.GrenadeSmokeParticles = Effect<ParticleSystem>("GrenadeSmokeParticles");
		vFrag.GrenadeSparkParticles = vSparks;
		vFrag.GrenadeExplodeLight = Effect<Light>("GrenadeExplodeLight");
		vFrag.GrenadeExplodeAudio = Effect<AudioSource>("GrenadeExplodeAudio");
		GrenadeFlash vFlash = Grenade<GrenadeFlash>("Grenade_Flashbang_HD");
		vFlash.GrenadeSparkParticles = vSparks;
		vFlash.GrenadeFlashAudio = Effect<AudioSource>("GrenadeFlashAudio");
		GrenadeSmoke vSmoke = Grenade<GrenadeSmoke>("Grenade_Smoke_HD");
		// its clone is the grenade's child "WhiteSmoke_HD(Clone)", whose renderer fades
		vSmoke.SmokeGrenadeParticles = Effect<ParticleSystem>("WhiteSmoke_HD");
		vSmoke.SmokeGrenadeParticles.gameObject.AddComponent<Renderer>();
		vSmoke.SmokeGrenadeAudio = Effect<AudioSource>("SmokeGrenadeAudio");
	}

	static T Grenade<T>(string aPath) where T : Component
	{
		GameObject vGrenade = Engine.Prefab(aPath);
		vGrenade.AddComponent<Rigidbody>();
		vGrenade.AddComponent<SphereCollider>().radius = 0.05f;
		vGrenade.AddComponent<MeshRenderer>();
		AudioSource vBounce = vGrenade.AddComponent<AudioSource>();
		vBounce.playOnAwake = false;
		vBounce.clip = Resources.Load<AudioClip>("GrenadeBounce");
		vGrenade.AddComponent<GrenadeCollisionSound>().GrenadeCollisionAudio = new[] { vBounce };
		return (T)Fill(vGrenade.AddComponent<T>());
	}

	// An effect that a grenade clones and starts when it goes off.
	static T Effect<T>(string aName) where T : Component
	{
		T vEffect = Engine.Prefab("Effects/" + aName).AddComponent<T>();
		if (vEffect is ParticleSystem vParticles)
			vParticles.playOnAwake = false;
		if (vEffect is AudioSource vAudio)
			vAudio.playOnAwake = false;
		return vEffect;
	}

	// A scene root, inactive while it is built: its scripts wake together, as a loaded scene's do, when the
	// builder activates it.
	static GameObject Root(string aName, params Type[] aComponents)
	{
		GameObject vRoot = new GameObject(aName);
		vRoot.SetActive(false);
		foreach (Type vType in aComponents)
			Fill(vRoot.AddComponent(vType));
		return vRoot;
	}

	static GameObject Make(string aName, GameObject aParent, params Type[] aComponents)
	{
		GameObject vObject = new GameObject(aName);
		if (aParent != null)
			vObject.transform.SetParent(aParent.transform, false);
		foreach (Type vType in aComponents)
			Fill(vObject.AddComponent(vType));
		return vObject;
	}

	// The sounds and textures that a script's inspector would hold: blank placeholders.
	static Component Fill(Component aComponent)
	{
		foreach (FieldInfo vField in aComponent.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (vField.GetValue(aComponent) != null)
				continue;
			Type vType = vField.FieldType.IsArray ? vField.FieldType.GetElementType() : vField.FieldType;
			if (vType != typeof(AudioClip) && vType != typeof(Texture2D))
				continue;
			UnityEngine.Object vAsset = Resources.Load(vField.Name, vType);
			if (vField.FieldType.IsArray)
			{
				Array vArray = Array.CreateInstance(vType, 1);
				vArray.SetValue(vAsset, 0);
				vField.SetValue(aComponent, vArray);
			}
			else
				vField.SetValue(aComponent, vAsset);
		}
		return aComponent;
	}

	// 002_part's grenade demo: a camera holding the grenades, each template and effect in the scene, and the ground.
	static void BuildGrenadeDemo()
	{
		GameObject vCamera = new GameObject("Main Camera", typeof(Camera));
		vCamera.tag = "MainCamera";
		vCamera.transform.position = new Vector3(0, 1.6f, 0);
		GameObject vGround = new GameObject("Ground", typeof(BoxCollider));
		vGround.GetComponent<BoxCollider>().size = new Vector3(200, 1, 200);
		vGround.transform.position = new Vector3(0, -0.5f, 0);
		Grenades vDemo = new GameObject("Grenades").AddComponent<Grenades>();
		foreach (FieldInfo vField in typeof(Grenades).GetFields())
		{
			GameObject vObject = new GameObject(vField.Name);
			vObject.transform.position = vCamera.transform.position + vCamera.transform.forward * 0.5f;
			if (vField.FieldType == typeof(GameObject))
			{
				if (vField.Name.EndsWith("Grenade"))
				{
					// the body and collider of a thrown grenade (RegisterGrenades)
					vObject.AddComponent<Rigidbody>();
					vObject.AddComponent<SphereCollider>().radius = 0.05f;
				}
				vField.SetValue(vDemo, vObject);
			}
			else if (vField.FieldType == typeof(Texture2D))
				vField.SetValue(vDemo, new Texture2D(1, 1));
			else if (typeof(Component).IsAssignableFrom(vField.FieldType))
				vField.SetValue(vDemo, vObject.AddComponent(vField.FieldType));
		}
		vDemo.FlashbangGrenade.AddComponent<MeshRenderer>();
		vDemo.HoldPosition.transform.parent = vCamera.transform;
	}
}
