using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

// The game's settings and tables, on AppControler: what the player chose in the forms (each group saved
// to its own file under persistentDataPath, one encrypted value a line), the levels, game modes, weapons,
// countries and soldier heads, the start and spawn points of each level, and a few shared helpers.
public class MyConfig : MonoBehaviour
{
	public enum Fade
	{
		In,
		Out
	}

	// LEVELS: the levels offered in multiplayer (vote screens, random choice); each has a
	// "UIToolkit_<level>" atlas with "<level>.png", an image and a title key at the same index
	public static string[] GameLevels = { "thecube", "helipad", "construction", "ww2", "shipyard", "japanese_village" };
	public static string[] GameImageName = { "thecube", "helipad", "construction", "ww2", "shipyard", "japanese_village" };
	public static string[] GameStringTitle = { "labelLevelTheCube", "labelLevelHelipad", "labelLevelConstruction", "labelLevelWW2", "labelLevelShipyard", "labelLevelJapaneseVillage" };

	// GAME MODES: the id is the index (the wizard passes an index, the random choice a value):
	// 0 free for all, 1 team deathmatch, 2 wolf, 3 mega speed, 4 hunt, 5 bomb
	public static int[] GameModes = { 0, 1, 2, 3, 4, 5 };
	public static string[] GameModesImg = { "mode_ffa", "mode_tdm", "mode_wolf", "mode_speed", "mode_hunt", "mode_bomb" };
	public static string[] GameModesTitle = { "labelModeFFA", "labelModeTDM", "labelModeWolf", "labelModeSpeed", "labelModeHunt", "labelModeBomb" };
	public static string[] GameModesTitleShort = { "labelModeFFAShort", "labelModeTDMShort", "labelModeWolfShort", "labelModeSpeedShort", "labelModeHuntShort", "labelModeBombShort" };
	public static string[] GameModesDesc = { "labelModeFFADesc", "labelModeTDMDesc", "labelModeWolfDesc", "labelModeSpeedDesc", "labelModeHuntDesc", "labelModeBombDesc" };
	// minutes
	public static int[] GameModesTimeLimit = { 10, 10, 8, 5, 12, 12 };

	// START POSITIONS
	// The tutorial's run step ends when the player, running forward (+z), reaches z = -55
	// (MyUITutorialForm.updateGeneric), so its start lies behind that line.
	public static readonly Vector3 INIT_POS_TUTORIAL = new Vector3(0f, 1.1f, -80f);
	public static readonly Vector3 INIT_POS_GUNRANGE = new Vector3(10f, 1.1f, -5f);
	public static readonly Vector3 INIT_POS_ROCK = new Vector3(-12f, 2.1f, 8f);
	public static readonly Vector3 INIT_POS_SURVIVAL = new Vector3(40f, 1.6f, 40f);
	public static readonly Vector3 INIT_POS_THECUBE = new Vector3(28f, 40.1f, 26f);
	public static readonly Vector3 INIT_POS_HELIPAD = new Vector3(26f, 6.1f, 14f);
	public static readonly Vector3 INIT_POS_CONSTRUCTION = new Vector3(72f, 15.1f, -24f);
	public static readonly Vector3 INIT_POS_WW2 = new Vector3(58f, 1.1f, -78f);
	public static readonly Vector3 INIT_POS_SHIPYARD = new Vector3(-4f, 4.1f, -10f);
	public static readonly Vector3 INIT_POS_JAPANESE_VILLAGE = new Vector3(296f, 14.6f, 358f);

	// SPAWN POINTS: a ring around the level's start position, each point facing the centre
	private const int RESPAWN_COUNT = 8;
	private const int TEAM_RESPAWN_COUNT = 4;
	private const float RESPAWN_RADIUS = 12f;

	// WEAPONS: UFPS weapon id = primary + 1, secondary + 20 (25 is the knife), throwable 31 with
	// the type FLASH=0, SMOKE=1, FRAG=2
	private const int WEAPON_PULL_SNIPER = 6;
	private const int WEAPON_STRONG_SNIPER = 7;
	private const int WEAPON_KNIFE = 25;
	public string[] WeaponsNameLabel = { "labelWeaponM4", "labelWeaponAK47", "labelWeaponMP5", "labelWeaponShotgun", "labelWeaponSniper", "labelWeaponBoltSniper", "labelWeaponHeavySniper", "labelWeaponMachineGun" };
	public string[] SecondaryWeaponsNameLabel = { "labelWeaponPistol", "labelWeaponMagnum", "labelWeaponUzi", "labelWeaponSawedOff", "labelWeaponSkorpion", "labelWeaponKnife" };
	public string[] ThrowableWeaponsNameLabel = { "labelWeaponFlash", "labelWeaponSmoke", "labelWeaponFrag" };

	// SOLDIER: head sprites "head<N>" (N is the real head index, one digit)
	public string[] SoldierHeadNameRes = { "head1", "head2", "head3", "head4", "head5", "head6", "head7", "head8" };
	private const int MATERIAL_HEAD = 0;
	private const int MATERIAL_PHOTO = 1;
	private const int MATERIAL_BODY = 4;
	private const int MATERIAL_PANTS = 5;

	// COUNTRIES: flag frame names, by country name; "XX" (index 0) is no country
	public string[] mCountriesId = {
		"XX", "AF", "AL", "DZ", "AS", "AD", "AO", "AG", "AR", "AM", "AW", "AU", "AT", "AZ", "BS", "BH", "BD", "BB", "BY", "BE", "BZ", "BJ",
		"BT", "BO", "BA", "BW", "BR", "BN", "BG", "BF", "BI", "KH", "CM", "CA", "CV", "CF", "TD", "CL", "CN", "CO", "KM", "CG",
		"CD", "CR", "CI", "HR", "CU", "CY", "CZ", "DK", "DJ", "DM", "DO", "EC", "EG", "SV", "GQ", "ER", "EE", "SZ", "ET", "FJ",
		"FI", "FR", "GA", "GM", "GE", "DE", "GH", "GR", "GD", "GT", "GN", "GW", "GY", "HT", "HN", "HK", "HU", "IS", "IN", "ID",
		"IR", "IQ", "IE", "IL", "IT", "JM", "JP", "JO", "KZ", "KE", "KI", "KW", "KG", "LA", "LV", "LB", "LS", "LR", "LY", "LI",
		"LT", "LU", "MG", "MW", "MY", "MV", "ML", "MT", "MH", "MR", "MU", "MX", "FM", "MD", "MC", "MN", "ME", "MA", "MZ", "MM",
		"NA", "NR", "NP", "NL", "NZ", "NI", "NE", "NG", "KP", "MK", "NO", "OM", "PK", "PW", "PS", "PA", "PG", "PY", "PE", "PH",
		"PL", "PT", "PR", "QA", "RO", "RU", "RW", "KN", "LC", "VC", "WS", "SM", "ST", "SA", "SN", "RS", "SC", "SL", "SG", "SK",
		"SI", "SB", "SO", "ZA", "KR", "SS", "ES", "LK", "SD", "SR", "SE", "CH", "SY", "TW", "TJ", "TZ", "TH", "TL", "TG", "TO",
		"TT", "TN", "TR", "TM", "TV", "UG", "UA", "AE", "UK", "US", "UY", "UZ", "VU", "VA", "VE", "VN", "YE", "ZM", "ZW" };

	// CONTROLS (saveControlsConfig)
	public bool mLeftHanded = false;
	public bool mFireWithButton = true;
	public bool mFireWith2Buttons = false;
	public bool mRunWithButton = false;
	public bool mJoystickVisible = true;
	public bool mJoystickStatic = false;
	public float mAimSensitivity = 0.35f;
	public float mMoveSensitivity = 0.5f;
	public float mJoystickZoneRadius = 0f;
	public float mJoystickPosX = 0f;
	public float mJoystickPosY = 0f;
	public bool mTutorialShown = false;
	public bool mCustomizationTipShown = false;
	// kept by the HUD in its own layout file
	public float mHUDTransparency = 0.7f;

	// GAME SETTINGS (saveGameSettingsConfig, 1 and 2)
	public bool mSFXSoundEnabled = true;
	public bool mMusicEnabled = true;
	public bool mAutoSignin = true;
	public bool mInverseY = false;
	public bool mReferralDone = false;
	public bool mRatingDone = false;
	public bool mRatingReady = false;
	public int mRatingShownCount = 0;
	public int mFPSRate = 30;
	public bool mScreenResolutionResetDone = false;
	public bool mAdWarningDone = false;
	public int mGraphicSetting = 2;

	// MULTIPLAYER (saveMultiplayerConfig and 1)
	public string mUsername = string.Empty;
	public string mPassword = string.Empty;
	public string mClan = string.Empty;

	// SOLDIER (saveSoldierConfig)
	public int mSelectedHeadIndex = 1;
	public int mSelectedHeadColorIndex = 1;
	public int mSelectedBodyColorIndex = 1;
	public bool mSoldierUnlockFeaturePurchased = false;
	public bool mLowPowerDeviceWarningShown = false;

	// PHOTO (savePhotoConfig)
	public string mPhotoCardPath = string.Empty;
	public string mPhotoNetworkPath = string.Empty;
	public int mPhotoPosX = 0;
	public int mPhotoPosY = 0;
	public int mPhotoCardWidth = 0;
	public int mPhotoCardHeight = 0;
	public float mPhotoScaleFactor = 1f;
	public bool mPhotoTipsShown = false;

	// COUNTRY AND LANGUAGE (saveCountryConfig, saveLanguageConfig)
	public int mSelectedIndexCountry = 0;
	public int mSelectedOffsetCountry = 0;
	public int mSelectedLangIndexCountry = 0;
	public int mSelectedLangOffsetCountry = 0;

	// LOADOUTS (saveWeaponsConfig): three, the selected one gives the weapons of the match
	public int mSelectedLoadoutIndex = 0;
	private int[] mPrimaryWeapon = { 0, 4, 3 };
	private int[] mPrimaryCamo = { 0, 0, 0 };
	private int[] mSecondaryWeapon = { 0, 1, 5 };
	private int[] mSecondaryCamo = { 0, 0, 0 };
	private int[] mThrowableWeapon = { 2, 0, 1 };

	private GameObject mRespawnRoot = null;
	private List<GameObject> mRespawnPoints = new List<GameObject>();
	private List<GameObject> mTeamRespawnPoints = new List<GameObject>();

	private static readonly byte[] CRYPT_KEY = Encoding.UTF8.GetBytes("AppControler");

	#region "Helpers"
	// Depth first, inactive children too; null when absent (or without a parent).
	public static GameObject getChildGameObject(GameObject aParent, string aName)
	{
		if (aParent == null)
		{
			return null;
		}
		foreach (Transform vChild in aParent.transform)
		{
			if (vChild.name == aName)
			{
				return vChild.gameObject;
			}
			GameObject vFound = getChildGameObject(vChild.gameObject, aName);
			if (vFound != null)
			{
				return vFound;
			}
		}
		return null;
	}

	public static bool isVisibleToCamera(Camera aCamera, Vector3 aPosition)
	{
		Vector3 vPoint = aCamera.WorldToScreenPoint(aPosition);
		return vPoint.z > 0f && vPoint.x >= 0f && vPoint.x <= Screen.width && vPoint.y >= 0f && vPoint.y <= Screen.height;
	}

	// A new texture aHeight x aWidth: source pixel (x, y) goes to (y, aWidth - 1 - x).
	public Texture2D rotate90ClockWise(Texture2D aTexture, int aWidth, int aHeight)
	{
		Color[] vSource = aTexture.GetPixels();
		Color[] vRotated = new Color[vSource.Length];
		for (int y = 0; y < aHeight; y++)
		{
			for (int x = 0; x < aWidth; x++)
			{
				vRotated[(aWidth - 1 - x) * aHeight + y] = vSource[y * aWidth + x];
			}
		}
		Texture2D vResult = new Texture2D(aHeight, aWidth);
		vResult.SetPixels(vRotated);
		vResult.Apply();
		vResult.name = aTexture.name;
		return vResult;
	}

	// Ramps the volume up to 1, or down to 0 and then stops the source. It starts nothing: whoever
	// plays the clip (muted when sounds are off) does.
	public IEnumerator fadeAudio(AudioSource aSource, float aSeconds, Fade aFade)
	{
		float vFrom = aSource.volume;
		float vTo = (aFade == Fade.In) ? 1f : 0f;
		for (float vTime = 0f; vTime < aSeconds; vTime += Time.deltaTime)
		{
			aSource.volume = Mathf.Lerp(vFrom, vTo, vTime / aSeconds);
			yield return null;
		}
		aSource.volume = vTo;
		if (aFade == Fade.Out)
		{
			aSource.Stop();
		}
	}

	public void destroy(UnityEngine.Object aObject)
	{
		Destroy(aObject);
	}

	public void destroyMainTexture(Renderer aRenderer)
	{
		Destroy(aRenderer.material.mainTexture);
		aRenderer.material.mainTexture = null;
	}

	// The layout and settings files' lines: UTF-8, xor-ed with a key, in Base64 (one line, no spaces).
	public string encrypt(string aText)
	{
		return Convert.ToBase64String(xor(Encoding.UTF8.GetBytes(aText)));
	}

	public string decrypt(string aText)
	{
		return Encoding.UTF8.GetString(xor(Convert.FromBase64String(aText)));
	}

	private static byte[] xor(byte[] aBytes)
	{
		for (int i = 0; i < aBytes.Length; i++)
		{
			aBytes[i] ^= CRYPT_KEY[i % CRYPT_KEY.Length];
		}
		return aBytes;
	}
	#endregion

	#region "Levels and spawn points"
	// Title key of a level; the levels outside multiplayer are practice.
	public string getLevelTitle(string aLevelName)
	{
		int vIndex = Array.IndexOf(GameLevels, aLevelName == "ww2_night" ? "ww2" : aLevelName);
		return (vIndex >= 0) ? GameStringTitle[vIndex] : "labelLevelPractice";
	}

	private static Vector3 getLevelStartPosition(string aLevelName)
	{
		switch (aLevelName)
		{
		case "tutorial": return INIT_POS_TUTORIAL;
		case "gunrange": return INIT_POS_GUNRANGE;
		case "rock": return INIT_POS_ROCK;
		case "survival": return INIT_POS_SURVIVAL;
		case "thecube": return INIT_POS_THECUBE;
		case "helipad": return INIT_POS_HELIPAD;
		case "construction": return INIT_POS_CONSTRUCTION;
		case "ww2":
		case "ww2_night": return INIT_POS_WW2;
		case "shipyard": return INIT_POS_SHIPYARD;
		case "japanese_village": return INIT_POS_JAPANESE_VILLAGE;
		}
		return Vector3.zero;
	}

	// Builds the loaded level's spawn points: "respawn_0".."respawn_7" all around, and for team games
	// "1_0".."1_3" on one side and "2_0".."2_3" on the other (the team respawn ids that Matchmaking deals).
	public void loadRespawnPosition(bool aTeamGamePlay)
	{
		if (mRespawnRoot != null)
		{
			Destroy(mRespawnRoot);
		}
		mRespawnPoints.Clear();
		mTeamRespawnPoints.Clear();

		string vLevel = Application.loadedLevelName;
		Vector3 vCentre = getLevelStartPosition(vLevel);
		mRespawnRoot = new GameObject("RespawnPoints");
		for (int i = 0; i < RESPAWN_COUNT; i++)
		{
			mRespawnPoints.Add(createRespawnPoint("respawn_" + i, vCentre, 360f * i / RESPAWN_COUNT));
		}
		if (aTeamGamePlay)
		{
			for (int i = 0; i < TEAM_RESPAWN_COUNT; i++)
			{
				mTeamRespawnPoints.Add(createRespawnPoint("1_" + i, vCentre, -30f + 20f * i));
				mTeamRespawnPoints.Add(createRespawnPoint("2_" + i, vCentre, 150f + 20f * i));
			}
		}
		GameManager.debugLog("loadRespawnPosition(): " + vLevel + ", team = " + aTeamGamePlay);
	}

	private GameObject createRespawnPoint(string aName, Vector3 aCentre, float aAngle)
	{
		GameObject vPoint = new GameObject(aName);
		vPoint.transform.parent = mRespawnRoot.transform;
		float vRadian = aAngle * Mathf.Deg2Rad;
		vPoint.transform.position = aCentre + new Vector3(Mathf.Sin(vRadian), 0f, Mathf.Cos(vRadian)) * RESPAWN_RADIUS;
		vPoint.transform.rotation = Quaternion.Euler(0f, aAngle + 180f, 0f);
		return vPoint;
	}

	// A random spawn point (a team one if asked and there are some); the points are built again
	// when the level that had them is gone.
	public GameObject getRespawnPosition(bool aTeamSpawn)
	{
		if (mRespawnRoot == null)
		{
			loadRespawnPosition(false);
		}
		List<GameObject> vPoints = (aTeamSpawn && mTeamRespawnPoints.Count > 0) ? mTeamRespawnPoints : mRespawnPoints;
		return vPoints[UnityEngine.Random.Range(0, vPoints.Count)];
	}

	public GameObject getRespawnPositionFromId(int aId)
	{
		if (mRespawnRoot == null)
		{
			loadRespawnPosition(false);
		}
		return mRespawnPoints[Mathf.Abs(aId) % mRespawnPoints.Count];
	}

	// null when the level has no team point of that id
	public GameObject getTeamRespawnPositionFromId(string aId)
	{
		if (mRespawnRoot == null)
		{
			return null;
		}
		return mTeamRespawnPoints.Find(vPoint => vPoint.name == aId);
	}
	#endregion

	#region "Weapons"
	public int getPrimaryWeapon()
	{
		return mPrimaryWeapon[mSelectedLoadoutIndex];
	}

	public int getPrimaryCamo()
	{
		return mPrimaryCamo[mSelectedLoadoutIndex];
	}

	public int getSecondaryWeapon()
	{
		return mSecondaryWeapon[mSelectedLoadoutIndex];
	}

	public int getSecondaryCamo()
	{
		return mSecondaryCamo[mSelectedLoadoutIndex];
	}

	public int getThrowableWeapon()
	{
		return mThrowableWeapon[mSelectedLoadoutIndex];
	}

	// The setters change the selected loadout (mSelectedLoadoutIndex); saveWeaponsConfig keeps them.
	public void setPrimaryWeapon(int aWeapon)
	{
		mPrimaryWeapon[mSelectedLoadoutIndex] = aWeapon;
	}

	public void setPrimaryCamo(int aCamo)
	{
		mPrimaryCamo[mSelectedLoadoutIndex] = aCamo;
	}

	public void setSecondaryWeapon(int aWeapon)
	{
		mSecondaryWeapon[mSelectedLoadoutIndex] = aWeapon;
	}

	public void setSecondaryCamo(int aCamo)
	{
		mSecondaryCamo[mSelectedLoadoutIndex] = aCamo;
	}

	public void setThrowableWeapon(int aWeapon)
	{
		mThrowableWeapon[mSelectedLoadoutIndex] = aWeapon;
	}

	private static int currentWeaponId()
	{
		return GameManager.Manager.mAppManager.PlayerEventHandler.CurrentWeaponID.Get();
	}

	// The heavy sniper: no crosshair, and one shot kills.
	public bool isCurrentWeaponStrongSniper()
	{
		return currentWeaponId() == WEAPON_STRONG_SNIPER;
	}

	// Bolt-action snipers leave the scope after each shot.
	public bool isCurrentWeaponPullSniper()
	{
		int vId = currentWeaponId();
		return vId == WEAPON_PULL_SNIPER || vId == WEAPON_STRONG_SNIPER;
	}

	public bool isOneKillWeapon()
	{
		int vId = currentWeaponId();
		return vId == WEAPON_STRONG_SNIPER || vId == WEAPON_KNIFE;
	}

	// The HUD's weapon swipe: right or up takes the next weapon of the loadout, left or down the
	// previous one (primary, secondary).
	public void switchWeapon(SwipeDirection aDirection)
	{
		vp_FPPlayerEventHandler vPlayer = GameManager.Manager.mAppManager.PlayerEventHandler;
		int[] vWeapons = { getPrimaryWeapon() + 1, getSecondaryWeapon() + 20 };
		int vCurrent = vPlayer.CurrentWeaponID.Get();
		int vStep = (aDirection == SwipeDirection.Left || aDirection == SwipeDirection.Down) ? -1 : 1;
		int vNext = vWeapons[(Array.IndexOf(vWeapons, vCurrent) + vStep + vWeapons.Length) % vWeapons.Length];
		GameManager.debugLog("switchWeapon(): " + aDirection + " " + vCurrent + " --> " + vNext);
		if (vNext != vCurrent)
		{
			vPlayer.SetWeapon.Stop();
			vPlayer.SetWeapon.TryStart(vNext);
		}
	}
	#endregion

	#region "Soldier and country"
	// Dresses a soldier's body mesh (materials: 0 head, 1 photo, 4 body, 5 pants) and puts the photo
	// "<aPhotoName>.png" of persistentDataPath on it when there is one. aSlot: the menu soldier, -1 in a match.
	public void setSoldierTexture(int aSlot, GameObject aSoldier, string aPhotoName, int aColor, int aHead, int aHeadColor)
	{
		GameManager.debugLog("setSoldierTexture(): slot " + aSlot + ", " + aPhotoName + ", body " + aColor + ", head " + aHead + "_" + aHeadColor);
		Renderer vBody = aSoldier.GetComponentInChildren<SkinnedMeshRenderer>(true);
		if (vBody == null)
		{
			return;
		}
		Material[] vMaterials = vBody.materials;
		setMaterialTexture(vMaterials, MATERIAL_HEAD, Resources.Load<Texture2D>("head" + aHead + "_" + aHeadColor));
		setMaterialTexture(vMaterials, MATERIAL_BODY, Resources.Load<Texture2D>("body" + aColor));
		setMaterialTexture(vMaterials, MATERIAL_PANTS, Resources.Load<Texture2D>("pants" + aColor));
		string vPhoto = Path.Combine(Application.persistentDataPath, aPhotoName + ".png");
		if (File.Exists(vPhoto))
		{
			Texture2D vTexture = new Texture2D(2, 2);
			vTexture.LoadImage(File.ReadAllBytes(vPhoto));
			vTexture.name = "__dyn__" + aPhotoName;
			setMaterialTexture(vMaterials, MATERIAL_PHOTO, vTexture);
		}
		vBody.materials = vMaterials;
	}

	private static void setMaterialTexture(Material[] aMaterials, int aIndex, Texture aTexture)
	{
		if (aIndex < aMaterials.Length)
		{
			aMaterials[aIndex].mainTexture = aTexture;
		}
	}

	// The 3D soldier preview's orthographic size: a little wider on narrow screens.
	public float getSoldierCameraSize()
	{
		return ((float)Screen.width / Screen.height < 1.5f) ? 1.3f : 1.1f;
	}

	// Index in mCountriesId, 0 (no country) when unknown.
	public int getCountryIndex(string aCountryId)
	{
		return Mathf.Max(0, Array.IndexOf(mCountriesId, aCountryId));
	}

	// A saved account, not a guest one.
	public bool hasMPAccount()
	{
		return loadMultiplayerConfig() && !string.IsNullOrEmpty(mUsername) && !mUsername.StartsWith("PlayerGuest");
	}
	#endregion

	#region "Save and load"
	// Invert Y, which the Controls' default resets, is kept with the game settings
	public void saveControlsConfig()
	{
		saveGameSettingsConfig();
		saveConfig("ControlsConfig.txt", mLeftHanded, mFireWithButton, mFireWith2Buttons, mRunWithButton, mJoystickVisible,
				mJoystickStatic, mAimSensitivity, mMoveSensitivity, mJoystickZoneRadius, mJoystickPosX, mJoystickPosY,
				mTutorialShown, mCustomizationTipShown);
	}

	public bool loadControlsConfig()
	{
		return loadConfig("ControlsConfig.txt", aLines =>
		{
			mLeftHanded = bool.Parse(aLines[0]);
			mFireWithButton = bool.Parse(aLines[1]);
			mFireWith2Buttons = bool.Parse(aLines[2]);
			mRunWithButton = bool.Parse(aLines[3]);
			mJoystickVisible = bool.Parse(aLines[4]);
			mJoystickStatic = bool.Parse(aLines[5]);
			mAimSensitivity = toFloat(aLines[6]);
			mMoveSensitivity = toFloat(aLines[7]);
			mJoystickZoneRadius = toFloat(aLines[8]);
			mJoystickPosX = toFloat(aLines[9]);
			mJoystickPosY = toFloat(aLines[10]);
			mTutorialShown = bool.Parse(aLines[11]);
			mCustomizationTipShown = bool.Parse(aLines[12]);
		});
	}

	public void saveGameSettingsConfig()
	{
		saveConfig("GameSettingsConfig.txt", mSFXSoundEnabled, mMusicEnabled, mAutoSignin, mInverseY, mReferralDone,
				mRatingDone, mRatingReady, mRatingShownCount);
	}

	public bool loadGameSettingsConfig()
	{
		return loadConfig("GameSettingsConfig.txt", aLines =>
		{
			mSFXSoundEnabled = bool.Parse(aLines[0]);
			mMusicEnabled = bool.Parse(aLines[1]);
			mAutoSignin = bool.Parse(aLines[2]);
			mInverseY = bool.Parse(aLines[3]);
			mReferralDone = bool.Parse(aLines[4]);
			mRatingDone = bool.Parse(aLines[5]);
			mRatingReady = bool.Parse(aLines[6]);
			mRatingShownCount = toInt(aLines[7]);
		});
	}

	public void saveGameSettingsConfig1()
	{
		saveConfig("GameSettingsConfig1.txt", mFPSRate, mScreenResolutionResetDone, mAdWarningDone);
	}

	public bool loadGameSettingsConfig1()
	{
		return loadConfig("GameSettingsConfig1.txt", aLines =>
		{
			mFPSRate = toInt(aLines[0]);
			mScreenResolutionResetDone = bool.Parse(aLines[1]);
			mAdWarningDone = bool.Parse(aLines[2]);
		});
	}

	// The graphics level is also the engine's quality level.
	public void saveGameSettingsConfig2()
	{
		QualitySettings.SetQualityLevel(mGraphicSetting, true);
		saveConfig("GameSettingsConfig2.txt", mGraphicSetting);
	}

	public bool loadGameSettingsConfig2()
	{
		return loadConfig("GameSettingsConfig2.txt", aLines =>
		{
			mGraphicSetting = toInt(aLines[0]);
			QualitySettings.SetQualityLevel(mGraphicSetting, true);
		});
	}

	public void saveMultiplayerConfig()
	{
		saveConfig("MultiplayerConfig.txt", mUsername, mPassword);
	}

	public bool loadMultiplayerConfig()
	{
		return loadConfig("MultiplayerConfig.txt", aLines =>
		{
			mUsername = aLines[0];
			mPassword = aLines[1];
		});
	}

	public void saveMultiplayerConfig1()
	{
		saveConfig("MultiplayerConfig1.txt", mClan);
	}

	public bool loadMultiplayerConfig1()
	{
		return loadConfig("MultiplayerConfig1.txt", aLines => mClan = aLines[0]);
	}

	public void saveSoldierConfig()
	{
		saveConfig("SoldierConfig.txt", mSelectedHeadIndex, mSelectedHeadColorIndex, mSelectedBodyColorIndex,
				mSoldierUnlockFeaturePurchased, mLowPowerDeviceWarningShown);
	}

	public bool loadSoldierConfig()
	{
		return loadConfig("SoldierConfig.txt", aLines =>
		{
			mSelectedHeadIndex = toInt(aLines[0]);
			mSelectedHeadColorIndex = toInt(aLines[1]);
			mSelectedBodyColorIndex = toInt(aLines[2]);
			mSoldierUnlockFeaturePurchased = bool.Parse(aLines[3]);
			mLowPowerDeviceWarningShown = bool.Parse(aLines[4]);
		});
	}

	public void savePhotoConfig()
	{
		saveConfig("PhotoConfig.txt", mPhotoCardPath, mPhotoNetworkPath, mPhotoPosX, mPhotoPosY, mPhotoCardWidth,
				mPhotoCardHeight, mPhotoScaleFactor, mPhotoTipsShown);
	}

	public bool loadPhotoConfig()
	{
		return loadConfig("PhotoConfig.txt", aLines =>
		{
			mPhotoCardPath = aLines[0];
			mPhotoNetworkPath = aLines[1];
			mPhotoPosX = toInt(aLines[2]);
			mPhotoPosY = toInt(aLines[3]);
			mPhotoCardWidth = toInt(aLines[4]);
			mPhotoCardHeight = toInt(aLines[5]);
			mPhotoScaleFactor = toFloat(aLines[6]);
			mPhotoTipsShown = bool.Parse(aLines[7]);
		});
	}

	public void saveCountryConfig()
	{
		saveConfig("CountryConfig.txt", mSelectedIndexCountry, mSelectedOffsetCountry);
	}

	public bool loadCountryConfig()
	{
		return loadConfig("CountryConfig.txt", aLines =>
		{
			mSelectedIndexCountry = toInt(aLines[0]);
			mSelectedOffsetCountry = toInt(aLines[1]);
		});
	}

	// aLanguage: a LanguageManager.Language name; the texts given from now on are in it.
	public void saveLanguageConfig(string aLanguage)
	{
		saveConfig("LanguageConfig.txt", aLanguage, mSelectedLangIndexCountry, mSelectedLangOffsetCountry);
		LanguageManager.CurrentLanguage = (LanguageManager.Language)Enum.Parse(typeof(LanguageManager.Language), aLanguage);
	}

	// Also makes LanguageManager use the saved language.
	public bool loadLanguageConfig()
	{
		return loadConfig("LanguageConfig.txt", aLines =>
		{
			LanguageManager.Language vLanguage = (LanguageManager.Language)Enum.Parse(typeof(LanguageManager.Language), aLines[0]);
			mSelectedLangIndexCountry = toInt(aLines[1]);
			mSelectedLangOffsetCountry = toInt(aLines[2]);
			LanguageManager.CurrentLanguage = vLanguage;
		});
	}

	public void saveWeaponsConfig()
	{
		List<object> vValues = new List<object> { mSelectedLoadoutIndex };
		for (int i = 0; i < mPrimaryWeapon.Length; i++)
		{
			vValues.AddRange(new object[] { mPrimaryWeapon[i], mPrimaryCamo[i], mSecondaryWeapon[i], mSecondaryCamo[i], mThrowableWeapon[i] });
		}
		saveConfig("WeaponsConfig.txt", vValues.ToArray());
	}

	public bool loadWeaponsConfig()
	{
		return loadConfig("WeaponsConfig.txt", aLines =>
		{
			mSelectedLoadoutIndex = toInt(aLines[0]);
			for (int i = 0; i < mPrimaryWeapon.Length; i++)
			{
				mPrimaryWeapon[i] = toInt(aLines[1 + i * 5]);
				mPrimaryCamo[i] = toInt(aLines[2 + i * 5]);
				mSecondaryWeapon[i] = toInt(aLines[3 + i * 5]);
				mSecondaryCamo[i] = toInt(aLines[4 + i * 5]);
				mThrowableWeapon[i] = toInt(aLines[5 + i * 5]);
			}
		});
	}

	// One value a line, each encrypted, written in the invariant culture.
	private void saveConfig(string aFile, params object[] aValues)
	{
		try
		{
			using (StreamWriter vSw = new StreamWriter(Path.Combine(Application.persistentDataPath, aFile)))
			{
				foreach (object vValue in aValues)
				{
					vSw.WriteLine(encrypt(Convert.ToString(vValue, CultureInfo.InvariantCulture)));
				}
			}
		}
		catch (Exception e)
		{
			GameManager.debugLog("Exception to save " + aFile + ": " + e.Message);
		}
	}

	// false when the file is missing (the values stay as they are) or cannot be read (a bad value stops
	// the reading there).
	private bool loadConfig(string aFile, Action<string[]> aApply)
	{
		string vFile = Path.Combine(Application.persistentDataPath, aFile);
		if (!File.Exists(vFile))
		{
			return false;
		}
		try
		{
			string[] vLines = File.ReadAllLines(vFile);
			for (int i = 0; i < vLines.Length; i++)
			{
				vLines[i] = decrypt(vLines[i]);
			}
			aApply(vLines);
			return true;
		}
		catch (Exception e)
		{
			GameManager.debugLog("Exception to load " + aFile + ": " + e.Message);
			return false;
		}
	}

	private static int toInt(string aText)
	{
		return int.Parse(aText, CultureInfo.InvariantCulture);
	}

	private static float toFloat(string aText)
	{
		return float.Parse(aText, CultureInfo.InvariantCulture);
	}
	#endregion
}
