/*
 * Boots the user interface, switches between screen forms, and draws immediate-mode labels and
 * text fields over them. Awake registers the first instance as Manager. Start waits for the
 * UICamera child, runs Init to find and hide the scene objects, subscribes to MyUIForm and shooter
 * events, and starts loadMainUi, which loads the first scene, shows the first screen and sets
 * mMainUiReady. OnGUI draws nothing until that flag is set. After that it renders the static
 * dictionaries and lists that other code fills through the static set, add, show and clear
 * methods. Navigation events run navigateTo or navigateBack, which animate the UI camera's
 * orthographic size around createScreen. The periodic update coroutines run while their bool flags
 * stay true, and the matching event handlers clear those flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Easing;

public class MyUI : MonoBehaviour
{  
	// Generic values
	public const float FADING_STEP_PERCENTAGE           = 0.15f;
	/// <summary>
	/// Amount added to or subtracted from the UI camera's orthographic size on each frame of a
	/// screen transition. For example, the incoming animation in navigateTo runs from 700 down to a
	/// resting size of 300 in nine frames: 700, 650, …, 300.
	/// </summary>
	public const float CAMERA_FOCUS_STEP_PERCENTAGE 	= 50f;
	public const float TEXT_BUTTON_SCALE_FACTOR     	= 0.85f;
	public const float SMALL_TEXT_BUTTON_SCALE_FACTOR   = 0.65f;
	public const float SMALL2_TEXT_BUTTON_SCALE_FACTOR  = 0.55f;
	public const float EXSMALL_TEXT_BUTTON_SCALE_FACTOR  = 0.45f;
	public const float EXEXSMALL_TEXT_BUTTON_SCALE_FACTOR  = 0.35f;
	public const float TOGGLE_BUTTON_TEXT_OFF_ALPHA  	= 0.35f;
	public const float TOGGLE_BUTTON_OFF_ALPHA  		= 0.4f;
	public const float DIALOG_FADING_FACTOR  			= 0.15f;
	public const float DIALOG_FADING_EXTREME_FACTOR		= 0.05f;
	/// <summary>
	/// These three widths are assigned near the end of loadMainUi as a base width times
	/// UI.UIScaleFactor, so a scale of 2 gives 440 and 550. OnGUI returns early until mMainUiReady
	/// is set after these assignments, so it never reads them while they are still unset.
	/// </summary>
	private float 	   PLAYER_NAME_WIDTH_MAX;
	private float 	   PLAYER_NAME_PROFILE_WIDTH_MAX;
	private float 	   PLAYER_NAME_LONG_WIDTH_MAX;
	
	// UI position
	public const float POSITION_SCREEN_TITLE            = 0.025f;

	// UPDATE 
	public const float GENERIC_UPDATE_RATE          	= 0.7f;
	/// <summary>
	/// Tick interval, in seconds, for updateAddingScore and updateCrossAim. At 0.04 s that is about
	/// 25 ticks per second.
	/// </summary>
	private const float MP_SCORE_SPEEP_UPDATE			= 0.04f;

	// FOCUS BUTTON TYPES
	public const int FOCUS_BUTTON_TYPE_STD           	= 1;
	public const int FOCUS_BUTTON_TYPE_EXSMALL      	= 2;
	public const int FOCUS_BUTTON_TYPE_SMALL        	= 3;
	public const int FOCUS_BUTTON_TYPE_MEDIUM        	= 4;
	public const int FOCUS_BUTTON_TYPE_EXXSMALL        	= 5;
	public const int FOCUS_BUTTON_TYPE_SCROLLBUTTON    	= 6;
	public const int FOCUS_BUTTON_TYPE_EXYSMALL        	= 7;

	// SCREEN ID
	public const short SCREEN_INVALID                	= 0;
	public const short SCREEN_MAIN                   	= 1;
	public const short SCREEN_OPTIONS                	= 2;
	public const short SCREEN_SOUND                  	= 3;
	public const short SCREEN_CONTROLS               	= 4;
	public const short SCREEN_LAYOUT                 	= 5;
	public const short SCREEN_COUNTRY                	= 6;
	public const short SCREEN_LANGUAGE               	= 7;
	public const short SCREEN_GAMEWIZARD_P1          	= 8;
	public const short SCREEN_GAMEWIZARD_P2          	= 9;
	public const short SCREEN_INGAME                 	= 11;
	public const short SCREEN_MPLOBBY                	= 12;
	public const short SCREEN_MPCUSTOMIZE_PHOTO      	= 13;
	public const short SCREEN_MPMATCH_CREATE         	= 14;
	public const short SCREEN_MPMATCH_SCORE          	= 15;
	public const short SCREEN_TUTORIAL               	= 16;
	public const short SCREEN_LOADING                	= 17;
	public const short SCREEN_GAMESETTINGS           	= 18;
	public const short SCREEN_SINGLEPLAYER           	= 19;
	public const short SCREEN_MPLOGIN                	= 20;
	public const short SCREEN_MPFRIENDS              	= 21;
	public const short SCREEN_MPWEAPONS              	= 22;
	public const short SCREEN_RANKING                	= 23;
	public const short SCREEN_ABOUT                  	= 24;
	public const short SCREEN_HELP                   	= 25;
	public const short SCREEN_GUEST_PLAYER           	= 26;
	public const short SCREEN_SOLDIER                	= 27;
	
	// PLAYER 
	private GameObject mPlayerObj = null;
	
	// UI CAMERA
	private Camera 		mUiCamera   		= null;
	private GameObject 	mUiCameraObject   	= null;

	/// <summary>
	/// These objects are found by name in Init and deactivated right away. vp_Utility.Activate is
	/// used on them later: loadMainUi and loadGame switch gPhotoCardObj on or off, so it is shown
	/// only on the main menu.
	/// </summary>
	public static GameObject gUILightWeaponsObj    	= null;
	public static GameObject gUISoldierObj     		= null;
	public static GameObject gUISoldierObj1    		= null;
	public static GameObject gUISoldierObj2    		= null;
	public static GameObject gUISoldierObj3    		= null;
	/// <summary>
	/// Disabled in Init and when returning to mainui. loadGame enables it after loading any level
	/// other than mainui.
	/// </summary>
	public static Camera gFPSCameraComponent    	= null;
	public static GameObject gPhotoCardObj    		= null;

	// CURRENT UI CONTEXT
	private MyUIForm mCurrentScreen = null;
	
	// CLASS INSTANCE
	public static MyUI Manager { get; private set; }

	// UI PLAYER NAME INFO 
	private class UIPlayerInfo
	{
		public string playername;
		public string clan;
		public Rect pos;
		public bool medalContext;
		public UIPlayerInfo() {}
	}
	private class ChatInfo 
	{
		public string playername;
		public string msg;
		public Rect pos;
		public ChatInfo() {}
	}
	private class KillInfo 
	{
		public int id;
		public string killer;
		public string killed;
		public string msg;
		public Rect pos;
		public KillInfo() {}
	}
	/// <summary>
	/// The two name dictionaries are keyed by player name. mPlayerLogin is keyed by the
	/// single-letter field keys "u", "p", "e" and "c" and stores only the rectangle for each field;
	/// the field values live in the static strings further down.
	/// </summary>
	private static Dictionary<string, UIPlayerInfo> mPlayerNames = new Dictionary<string, UIPlayerInfo>();
	private static Dictionary<string, UIPlayerInfo> mPlayerMedalNames = new Dictionary<string, UIPlayerInfo>();
	private static Dictionary<string, Rect> 		mPlayerLogin = new Dictionary<string, Rect>();
	/// <summary>
	/// Both lists are first-in, first-out: the add methods append and the remove methods drop index
	/// 0. OnGUI draws them newest first, starting from the rectangle of the oldest entry.
	/// </summary>
	private static List<ChatInfo> 					mChatLines   = new List<ChatInfo>();
	private static List<KillInfo> 					mKillLines   = new List<KillInfo>();

	// UI SETTINGS
	private static bool mUseGUILayout = false;
	private static bool mUseGUIMedalLayout = false;
	private static bool mUseLongPlayerName = false;
	private static bool mUseGUIText = false;
	private static bool mUseGUILabel = false;
	private static bool mUseGUILabelForInGame = false;
	private static bool mUseGUILabelForChat = false;
	/// <summary>
	/// Recomputed from the level name by showChatInGame. It selects white or black chat message
	/// text.
	/// </summary>
	private static bool mUseWhiteColor = true;

	// APP MANAGER
	private AppManager mAppManager = null;

	// UI ASSETS
	private static GameObject sUiObject = null;

	// HUD DAMAGE EFFECT
	private float mHUDDamageValue = HUD_DAMAGE_FADING_TIME;
	private const float HUD_DAMAGE_FADING_TIME = 0.8f;
	/// <summary>
	/// Apart from its name, this value (20) is used throughout OnGUI as the base font size and as
	/// an x offset, always multiplied by UI.UIScaleFactor.
	/// </summary>
	private const float HUD_DAMAGE_RENDERING_FPS = 20f;
	private bool mHUDDamageActive = false;

	// CROSS AIM
	private bool mCrossAimActive = false;
	private int mCrossAimValue = 0;
	/// <summary>
	/// Index i holds the tagged object whose name is i as a string. A slot with no object of that
	/// name stays null.
	/// </summary>
	public static GameObject[] gUIThrowableWeaponsObj = null;
	public static GameObject[] gUISecondaryWeaponsObj = null;
	public static GameObject[] gUIWeaponsObj = null;

	// WEAPON SCREEN PLAYER INFO
	private static string mPlayerUsername = null;
	private static string mPlayerPassword = null;
	private static string mPlayerEmail = null;
	private static string mPlayerClan = null;

	// MP SCORE 
	private bool mAddingScoreActive = false;
	private bool mUpdateGenericActive = false;
	private bool mAlphaActive = false;

	// APP
	private static bool mMainUiReady = false;
	/// <summary>
	/// Opened by openKeyboard. The chat block of OnGUI polls it and sets it back to null once the
	/// keyboard closes; clearChatInGame also sets it to null.
	/// </summary>
	private static TouchScreenKeyboard mKeyboard = null;

	// ORIGINAL QUALITY LEVEL
	private static int mOriginalQualityLevel;

	// FPS HELPER
	private FPSHUD mFPSRateHelper = null;
	
	// CAMERA ORTHOGRAPHIC VALUE HOLDER
	private float mOrthoGraphicSize;

	// KEYBOARD TEXT
	private static string keyboardText = null;
	
	void Awake()
	{
		// Only the first instance is registered. A second instance returns here and leaves Manager
		// pointing at the first.
		if (Manager) {
			return;
		}
	
		Manager = this;
	}

	// Use this for initialization
	IEnumerator Start () 
	{
		GameObject vAppCtrl = GameObject.Find("AppControler");
		mUiCameraObject = MyConfig.getChildGameObject(vAppCtrl, "UICamera");
		
		// Checks once per frame until the UICamera child exists. Init, the event subscriptions and
		// loadMainUi all wait until it appears.
		while(mUiCameraObject == null) {
			yield return null;
			mUiCameraObject = MyConfig.getChildGameObject(vAppCtrl, "UICamera");
		}
		
		sUiObject = MyConfig.getChildGameObject(vAppCtrl, "UI");
		mUiCamera = mUiCameraObject.GetComponent<Camera>();
		
		// Init has to run before loadMainUi starts, because loadMainUi uses mAppManager and
		// gPhotoCardObj, which Init assigns.
		Init();
		
		// Register events
		MyUIForm.On_NavigateTo += onNavigateTo;
		MyUIForm.On_NavigateBack += onNavigateBack;
		MyUIForm.On_LoadGame += onLoadGame;
		
		vp_Shooter.On_FireShot2 += onFire;

		MyUIForm.On_ProcessCrossAim += onStartCrossAimUpdate;
		MyUIForm.On_ProcessUpdateGeneric += onStartUpdateGeneric;
		MyUIForm.On_ProcessAddingScore += onStartAddingScore;
		MyUIForm.On_ProcessAlpha += onStartAlpha;
		
		MyUIForm.On_PrepareAnthemMusic += onPrepareAnthemMusic;
	
		StartCoroutine(loadMainUi());

	}

	private void Init()
	{
		// GameObject.Find returns only active objects, so each object is looked up before it is
		// deactivated further down.
		GameObject appCtrl 	= GameObject.Find("AppControler");
		mPlayerObj 	     	= GameObject.Find("AdvancedPlayer");
		gFPSCameraComponent = GameObject.Find("FPSCamera").GetComponent<Camera>();

		gUISoldierObj 	= GameObject.Find("UISoldierHD");
		gUISoldierObj1 	= GameObject.Find("UISoldierHD_1");
		gUISoldierObj2 	= GameObject.Find("UISoldierHD_2");
		gUISoldierObj3 	= GameObject.Find("UISoldierHD_3");
		gPhotoCardObj 	= GameObject.Find("PhotoCard");
		
		mFPSRateHelper = appCtrl.GetComponent<FPSHUD>();
			
		mAppManager 		= new AppManager(mPlayerObj);

		// LIGHT WEAPONS
		gUILightWeaponsObj   = GameObject.Find("light_weapon");
		vp_Utility.Activate(gUILightWeaponsObj, false);

		// USE NON STARTING WEAPONS
		gUIWeaponsObj 	= new GameObject[GameManager.Manager.mConfig.WeaponsNameLabel.Length];
		GameObject[] vGameObject_Weapons = GameObject.FindGameObjectsWithTag("PrimaryWeapon");
		for (int i=0; i<gUIWeaponsObj.Length; i++) {
			for (int j=0; j<vGameObject_Weapons.Length; j++) {
				if (vGameObject_Weapons[j].name.Equals(i.ToString())) {
					gUIWeaponsObj[i] = vGameObject_Weapons[j];
					vp_Utility.Activate(gUIWeaponsObj[i], false);
					break;
				}
			}
		}
		
		// USE SECONDARY WEAPONS
		gUISecondaryWeaponsObj = new GameObject[GameManager.Manager.mConfig.SecondaryWeaponsNameLabel.Length];
		GameObject[] vGameObject_SecondaryWeapons = GameObject.FindGameObjectsWithTag("SecondaryWeapon");
		for (int i=0; i<gUISecondaryWeaponsObj.Length; i++) {
			for (int j=0; j<vGameObject_SecondaryWeapons.Length; j++) {
				if (vGameObject_SecondaryWeapons[j].name.Equals(i.ToString())) {
					gUISecondaryWeaponsObj[i] = vGameObject_SecondaryWeapons[j];
					vp_Utility.Activate(gUISecondaryWeaponsObj[i], false);
					break;
				}
			}
		}

		// USE THROWABLE WEAPONS
		gUIThrowableWeaponsObj = new GameObject[GameManager.Manager.mConfig.ThrowableWeaponsNameLabel.Length];
		GameObject[] vGameObject_Throwables = GameObject.FindGameObjectsWithTag("Throwable");
		for (int i=0; i<gUIThrowableWeaponsObj.Length; i++) {
			for (int j=0; j<vGameObject_Throwables.Length; j++) {
				if (vGameObject_Throwables[j].name.Equals(i.ToString())) {
					gUIThrowableWeaponsObj[i] = vGameObject_Throwables[j];
					vp_Utility.Activate(gUIThrowableWeaponsObj[i], false);
					break;
				}
			}
		}

		// Persistent
		DontDestroyOnLoad(this.gameObject);
		DontDestroyOnLoad(mPlayerObj);
		
		// SOLDIERS
		GameManager.Manager.trackUISoldier(0);
		GameManager.Manager.trackUISoldier(1);
		GameManager.Manager.trackUISoldier(2);
		GameManager.Manager.trackUISoldier(3);

		vp_Utility.Activate(gUISoldierObj, false); 
		vp_Utility.Activate(gUISoldierObj1, false); 
		vp_Utility.Activate(gUISoldierObj2, false); 
		vp_Utility.Activate(gUISoldierObj3, false); 

		// UI FPS CAMERA
		gFPSCameraComponent.enabled = false;

		// PHOTO CARD
		vp_Utility.Activate(gPhotoCardObj, false); 
	}

	// LOAD THE APP
	private IEnumerator loadMainUi() 
	{
		// Waits half a second, then loads the tutorial scene if it has not been shown yet and the
		// main menu scene otherwise.
		yield return new WaitForSeconds(0.5f);
		
		if (GameManager.Manager.mConfig.mTutorialShown) {
			Application.LoadLevel("mainui");
		} else {
			Application.LoadLevel("tutorial");
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// Saves UI.instance and UI.firstToolkit after the new scene loads, then writes them back
		// half a second later. Any change to these statics in between is undone.
		UI instance = UI.instance;
		UIToolkit firstToolkit = UI.firstToolkit;
		GameManager.debugLog("firstToolkit = " + firstToolkit);
		Destroy(GameObject.Find("UISplash"));
		
		yield return new WaitForSeconds(0.5f);
		
		UI.instance = instance;
		UI.firstToolkit = firstToolkit;
		GameManager.debugLog("UI.firstToolkit = " + UI.firstToolkit);
		// Captured only after the scene load. The navigation coroutines animate to and from this
		// value.
		mOrthoGraphicSize = mUiCamera.orthographicSize;

		// When the tutorial has already been shown, the main screen opens through the animated
		// navigation and a benchmark starts. Otherwise the device is marked powerful and allowed
		// without measuring, and the tutorial form is created directly, with no transition.
		if (GameManager.Manager.mConfig.mTutorialShown) {
			onNavigateTo(MyUI.SCREEN_MAIN, null);
			GameManager.Manager.mAppManager.playMusic(GameManager.Manager.MainMusic, true);
			vp_Utility.Activate(gPhotoCardObj, true);
			StartCoroutine(computePowerFullDevice());
		} else {			
			GameManager.Manager.SetDynamicPowerfullDevice(true);
			GameManager.Manager.SetDynamicAllowedDevice(true);

			QualitySettings.vSyncCount		= 0;
			Application.targetFrameRate		= 60;

			mAppManager.Teleport(MyConfig.INIT_POS_TUTORIAL, new Vector2(0.0f, 0.0f));
			createScreen(SCREEN_TUTORIAL, new MyUIContext());
		}
		
		// On the main path this is safe to call because StartCoroutine runs navigateTo up to its
		// first yield. With no current screen, that means createScreen has already set
		// mCurrentScreen before the incoming animation's first frame.
		mCurrentScreen.setFormReady();
		GameManager.Manager.initializeInAppComponent();
		GameManager.Manager.InitAdManager();

		// Computed before mMainUiReady is set, so the first OnGUI pass that draws names already
		// has real limits.
		PLAYER_NAME_WIDTH_MAX = 220f * UI.UIScaleFactor;
		PLAYER_NAME_PROFILE_WIDTH_MAX = 275f * UI.UIScaleFactor;
		PLAYER_NAME_LONG_WIDTH_MAX = 220f * UI.UIScaleFactor;

		mMainUiReady = true;
	}
	
	private IEnumerator computePowerFullDevice()
	{
		bool vRetry = false;
		// Unity reports system memory in megabytes, so this check needs about 1.1 GB.
		bool vMemoryGood = SystemInfo.systemMemorySize >= 1100;

		Application.targetFrameRate = 60;
		yield return new WaitForSeconds(1);

		// Takes up to two 2-second samples. A sample of at least 50 FPS with enough memory marks
		// the device powerful. The first failing sample only sets vRetry, and the second failing
		// sample marks it slow. For example, samples of 42 then 55 with 2 GB end as powerful. With
		// less than 1100 MB, it always takes two samples and ends as slow.
		while (true) {
			mFPSRateHelper.resetFPSRate();
			yield return new WaitForSeconds(2);
			int vFPSrate = mFPSRateHelper.getCurrentFPSRate();
			
			if (vFPSrate >= 50 && vMemoryGood) {
				GameManager.debugLog("computePowerFullDevice(): PowerFull dev --> " + vFPSrate);
				GameManager.Manager.SetDynamicPowerfullDevice(true);
				GameManager.Manager.SetDynamicAllowedDevice(true);
				break;
			}

			if (!vRetry) {
				vRetry = true;
				continue;
			}

			GameManager.debugLog("computePowerFullDevice(): Slow dev --> " + vFPSrate);
			GameManager.Manager.SetDynamicPowerfullDevice(false);
			GameManager.Manager.SetDynamicAllowedDevice(true);
			break;
		}
		
		// The helper is only needed for this measurement. Afterwards the frame cap drops to 30
		// with vsync off.
		Destroy(mFPSRateHelper);
		mFPSRateHelper = null;
		

		QualitySettings.vSyncCount		= 0;
		Application.targetFrameRate		= 30;
	}

	public static bool isMainUiReady()
	{
		return mMainUiReady;	
	}
	
	// CREATE A NEW SCREEN
	private void createScreen(short aScreenId, MyUIContext aContext = null)
	{
		// Errors from destroying the old form or its containers are logged and reported, but the
		// new form is still created.
		if (mCurrentScreen != null) {
			try {

				mCurrentScreen.destroy();
				destroyContainers();

			} catch (System.Exception ex) {
				
				GameManager.debugLog("Exception createScreen(1) --> " + ex);
				GameManager.Manager.reportExceptionDetected("Exception createScreen(1) --> " + ex);
				
			}
		}
		
		// Each case builds its form and lays it out. Exceptions from the constructor or
		// createLayout reach the caller: navigateTo and navigateBack catch them and quit the app.
		// An id with no case leaves mCurrentScreen unchanged.
		switch(aScreenId) {
		
		case SCREEN_LOADING:
			mCurrentScreen = new MyUILoadingForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
			
		case SCREEN_MAIN:
			mCurrentScreen = new MyUIMainForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;

		case SCREEN_OPTIONS:
			mCurrentScreen = new MyUIOptionsForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
						
		case SCREEN_SOUND:
			mCurrentScreen = new MyUISoundForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;

		case SCREEN_CONTROLS:
			mCurrentScreen = new MyUIControlsForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
						
		case SCREEN_LAYOUT:
			mCurrentScreen = new MyUILayoutForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;

		case SCREEN_COUNTRY:
			mCurrentScreen = new MyUICountryForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
						
		case SCREEN_LANGUAGE:
			mCurrentScreen = new MyUILanguageForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;

		case SCREEN_GAMEWIZARD_P1:
			mCurrentScreen = new MyUIGameWizardP1Form(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
						
		case SCREEN_GAMEWIZARD_P2:
			mCurrentScreen = new MyUIGameWizardP2Form(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
			
		case SCREEN_INGAME:
			mCurrentScreen = new MyUIGameLayoutForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;

		case SCREEN_MPLOBBY:
			mCurrentScreen = new MyUIMPLobbyForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
						
		case SCREEN_MPCUSTOMIZE_PHOTO:
			mCurrentScreen = new MyUIMPCustomizePhotoForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;

		case SCREEN_MPMATCH_CREATE:
			mCurrentScreen = new MyUIMPMatchCreationForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
						
		case SCREEN_MPMATCH_SCORE:
			mCurrentScreen = new MyUIMPMatchScoreForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
			
		case SCREEN_TUTORIAL:
			mCurrentScreen = new MyUITutorialForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
			
		case SCREEN_GAMESETTINGS:
			mCurrentScreen = new MyUIGameSettingsForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
			
		case SCREEN_SINGLEPLAYER:
			mCurrentScreen = new MyUISinglePlayerForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
			
		case SCREEN_MPLOGIN:
			mCurrentScreen = new MyUIMPLoginForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
			
		case SCREEN_MPFRIENDS:
			mCurrentScreen = new MyUIMPFriendsForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;

		case SCREEN_MPWEAPONS:
			mCurrentScreen = new MyUIWeaponsForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;

		case SCREEN_RANKING:
			mCurrentScreen = new MyUIMPRankingForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
			
		case SCREEN_ABOUT:
			mCurrentScreen = new MyUIAboutForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
			
		case SCREEN_HELP:
			mCurrentScreen = new MyUIHelpForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;

		case SCREEN_GUEST_PLAYER:
			mCurrentScreen = new MyUIGuestPlayerForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;
			
		case SCREEN_SOLDIER:
			mCurrentScreen = new MyUISoldierCustomisationForm(aScreenId, aContext);
			mCurrentScreen.createLayout();
			break;

		}
	}

	public bool isScreenActive(int aScreenId)
	{
		// False before the first screen exists.
		return ((mCurrentScreen != null) && (mCurrentScreen.mScreenId == aScreenId));
	}
	
	// PLAYER NAME

	public static void setPlayerNameInfo(string aPlayerName, Rect aPosition, string aPlayerClan)
	{
		// remove 
		removePlayerNameInfo(aPlayerName);
		// Removing first turns this into an insert-or-replace. Dictionary.Add throws on a
		// duplicate key, so a repeated name would throw without the removal.
		UIPlayerInfo vInfo = new UIPlayerInfo();
		vInfo.playername 	= aPlayerName;
		vInfo.clan 			= aPlayerClan;
		vInfo.pos 			= aPosition;
		GameManager.debugLog("setPlayerNameInfo(): player: " + aPlayerName + ", clan: " + aPlayerClan);
		mPlayerNames.Add(aPlayerName, vInfo);
	}

	/// <summary>
	/// Same insert-or-replace as above, but into the separate medal dictionary that OnGUI's medal
	/// block draws.
	/// </summary>
	public static void setPlayerNameMedalInfo(string aPlayerName, Rect aPosition, string aPlayerClan)
	{
		// remove 
		removePlayerNameMedalInfo(aPlayerName);
		UIPlayerInfo vInfo = new UIPlayerInfo();
		vInfo.playername 	= aPlayerName;
		vInfo.clan 			= aPlayerClan;
		vInfo.pos 			= aPosition;
		vInfo.medalContext  = true;
		GameManager.debugLog("setPlayerNameMedalInfo(): player: " + aPlayerName + ", clan: " + aPlayerClan);
		mPlayerMedalNames.Add(aPlayerName, vInfo);
	}

	public static void removePlayerNameInfo(string aPlayerName)
	{
		if (mPlayerNames.ContainsKey(aPlayerName)) {
			mPlayerNames.Remove(aPlayerName);
		}
	}

	public static void removePlayerNameMedalInfo(string aPlayerName)
	{
		if (mPlayerMedalNames.ContainsKey(aPlayerName)) {
			mPlayerMedalNames.Remove(aPlayerName);
		}
	}

	/// <summary>
	/// The long-name mode selects PLAYER_NAME_LONG_WIDTH_MAX and left alignment in OnGUI. The
	/// normal mode uses the standard width and centred text.
	/// </summary>
	public static void showPlayerNameInfo(bool aUseLongPlayerName)
	{
		mUseGUILayout = true;
		mUseLongPlayerName = aUseLongPlayerName;
	}

	public static void showPlayerNameInfoMedal()
	{
		mUseGUIMedalLayout = true;
	}
	
	/// <summary>
	/// Only hides the names; the entries stay, so a later show call redraws them.
	/// </summary>
	public static void hidePlayerNameInfo()
	{
		mUseGUILayout = false;
	}
	
	/// <summary>
	/// Hides the names and also drops every entry, so names must be set again before showing.
	/// </summary>
	public static void clearPlayerNameInfo()
	{
		mUseGUILayout = false;
		mPlayerNames.Clear();
	}

	public static void clearMedalPlayerNameInfo()
	{
		mUseGUIMedalLayout = false;
		mPlayerMedalNames.Clear();
	}

	public static void addChatLine(string aPlayerName, string aMsg, Rect aPosition)
	{
		// Nothing caps the list here. Old lines leave only through removeChatLine or
		// clearChatInGame.
		ChatInfo vChatInfo = new ChatInfo();
		vChatInfo.msg 			= aMsg;
		vChatInfo.pos 			= aPosition;
		vChatInfo.playername 	= aPlayerName;
		
		mChatLines.Add(vChatInfo);
	}

	public static void addKillLine(string aKillerName, string aKilledName, int aId, Rect aPosition)
	{
		// The msg field is never set here. OnGUI draws kill lines only when both names are
		// non-empty.
		KillInfo vInfo = new KillInfo();
		vInfo.id = aId;
		vInfo.pos = aPosition;
		vInfo.killer = aKillerName;
		vInfo.killed = aKilledName;

		mKillLines.Add(vInfo);
	}

	public static void removeChatLine()
	{
		if (mChatLines.Count > 0) {
			mChatLines.RemoveAt(0);
		}
	}
	
	public static void removeKillLine()
	{
		if (mKillLines.Count > 0) {
			mKillLines.RemoveAt(0);
		}
	}

	/// <summary>
	/// Stores the field's rectangle under its key and the value in the matching static string. For
	/// example, ("u", "player1", r) sets mPlayerUsername. Any other key records only a position.
	/// </summary>
	public static void setPlayerLoginInfo(string aKey, string aValue, Rect aPosition)
	{
		// remove 
		removePlayerLoginInfo(aKey);

		mPlayerLogin.Add(aKey, aPosition);

		if (aKey.Equals("u")) {
			mPlayerUsername = aValue;
		} else if (aKey.Equals("p")) {
			mPlayerPassword = aValue;			
		} else if (aKey.Equals("e")) {
			mPlayerEmail = aValue;			
		} else if (aKey.Equals("c")) {
			mPlayerClan = aValue;			
		}
	}

	public static string getPlayerLoginInfo(string aKey) 
	{
		// Returns an empty string for a key that was never registered or is not one of the four
		// known keys. A registered key returns the current string, which may already have been
		// edited by OnGUI's text fields.
		string vInfo = string.Empty;

		if (mPlayerLogin.ContainsKey(aKey)) {
			if (aKey.Equals("u")) {
				vInfo = mPlayerUsername;			
			} else if (aKey.Equals("p")) {
				vInfo = mPlayerPassword;			
			} else if (aKey.Equals("e")) {
				vInfo = mPlayerEmail;			
			} else if (aKey.Equals("c")) {
				vInfo = mPlayerClan;			
			}
		}

		return vInfo;
	}
	
	public static void removePlayerLoginInfo(string aKey)
	{
		if (mPlayerLogin.ContainsKey(aKey)) {
			mPlayerLogin.Remove(aKey);
		}
	}
	
	public static void showPlayerName()
	{
		mUseGUILabel = true;
	}

	public static void showPlayerNameInGame()
	{
		mUseGUILabelForInGame = true;
	}

	public static void showChatInGame()
	{
		mUseGUILabelForChat = true;
		
		mUseWhiteColor = (GameManager.Manager.gameInfo.levelName.Equals("japanese_village") ||
		                  GameManager.Manager.gameInfo.levelName.Equals("construction") || 
		                  GameManager.Manager.gameInfo.levelName.Equals("helipad") ||
		                  GameManager.Manager.gameInfo.levelName.Equals("ww2") ||
		                  GameManager.Manager.gameInfo.levelName.Equals("ww2_night") ||
		                  GameManager.Manager.gameInfo.levelName.Equals("shipyard")); 
	}

	/// <summary>
	/// Also drops any open keyboard reference. Text typed into it is then never sent, because OnGUI
	/// only sends text from a non-null mKeyboard.
	/// </summary>
	public static void clearChatInGame()
	{
		mUseGUILabelForChat = false;
		mChatLines.Clear();
		mKillLines.Clear();

		mKeyboard = null;
	}

	public static void showPlayerLoginInfo()
	{
		mUseGUIText = true;
	}
	
	public static void hidePlayerLoginInfo()
	{
		// Hides every login-related drawing but keeps the registered positions.
		mUseGUIText = false;
		mUseGUILabel = false;
		mUseGUILabelForInGame = false;
	}
	
	/// <summary>
	/// Unlike hidePlayerLoginInfo, this also removes the field positions, so the login blocks of
	/// OnGUI have nothing to draw until setPlayerLoginInfo runs again.
	/// </summary>
	public static void clearPlayerLoginInfo()
	{
		mPlayerLogin.Clear();
		mUseGUIText = false;
		mUseGUILabel = false;
		mUseGUILabelForInGame = false;
	}
	
	public void OnGUI()
	{
		// Unity can call OnGUI more than once per frame, for layout and repaint events. Every
		// block below rebuilds its text on each call.
		if (!mMainUiReady) {
			return;
		}

		if (mUseGUILayout && !MyUIPlayerItem.HiddenMode) {
			float vGlobalWidthMax = mUseLongPlayerName ? PLAYER_NAME_LONG_WIDTH_MAX : PLAYER_NAME_WIDTH_MAX;

			// The friends and ranking screens allow 2.3 times the width. At a scale of 1.5 that is
			// 220 × 1.5 × 2.3 = 759.
			if (mCurrentScreen.mScreenId == SCREEN_MPFRIENDS || mCurrentScreen.mScreenId == SCREEN_RANKING) {
				vGlobalWidthMax *= 2.3f;
			}

			foreach (KeyValuePair<string, UIPlayerInfo> item in mPlayerNames) {
				UIPlayerInfo vInfo  = item.Value;
				Rect vPosition 		= vInfo.pos;

				string vText;
				if (!string.IsNullOrEmpty(vInfo.clan)) {
					// The clan tag is compared case-insensitively: "mod" is drawn yellow, "dev"
					// red, and anything else white.
					string vClanColor = vInfo.clan.ToUpper().Equals("MOD") ? "yellow" : (vInfo.clan.ToUpper().Equals("DEV") ? "red" : "white");
					vText 			   =  "<size="+ HUD_DAMAGE_RENDERING_FPS * UI.UIScaleFactor +"><color="+vClanColor+">["+ vInfo.clan +"]</color> <color=white>"+ vInfo.playername + "</color></size>";
				} else {
					vText 			   =  "<color=white><size="+ HUD_DAMAGE_RENDERING_FPS * UI.UIScaleFactor +">"+ vInfo.playername + "</size></color>";
				}

				GUIContent vContent 	= new GUIContent(vText);
				Vector2 vSize 			= GUI.skin.label.CalcSize(vContent);
				// GetStyle returns the skin's shared Label style object, so this alignment also
				// applies to later GUI.Label calls made with that style.
				GUIStyle vLabelStyle	= GUI.skin.GetStyle("Label");

				if (mUseLongPlayerName) {
					vLabelStyle.alignment = TextAnchor.MiddleLeft;
				} else {
					vLabelStyle.alignment = TextAnchor.MiddleCenter;
				}

				// Drops one character at a time from the end and appends "...", stopping at the
				// first version that fits. The clan prefix is never shortened. If nothing fits,
				// the loop ends with just "..." after the tag.
				if (vSize.x > vGlobalWidthMax) {
					for(int vCounter = vInfo.playername.Length - 1; vCounter >= 0; vCounter--) {
					
						string vTempTextLabel = vInfo.playername.Substring(0, vCounter) + "...";

						if (!string.IsNullOrEmpty(vInfo.clan)) {
							string vClanColor = vInfo.clan.ToUpper().Equals("MOD") ? "yellow" : (vInfo.clan.ToUpper().Equals("DEV") ? "red" : "white");
							vText 			   =  "<size="+ HUD_DAMAGE_RENDERING_FPS * UI.UIScaleFactor +"><color="+vClanColor+">["+ vInfo.clan +"]</color> <color=white>"+ vTempTextLabel + "</color></size>";
						} else {
							vText 			   =  "<color=white><size="+HUD_DAMAGE_RENDERING_FPS * UI.UIScaleFactor+">"+ vTempTextLabel + "</size></color>";
						}
					
						vContent 		= new GUIContent(vText);
						vSize 			= GUI.skin.label.CalcSize(vContent);

						if (vSize.x <= vGlobalWidthMax) {
							break;
						}
					}
				}

				// The width is fixed to the limit rather than the measured width, so centred names
				// share one box width starting at pos.x. The height comes from the last
				// measurement.
				vPosition.width 	= vGlobalWidthMax;
				vPosition.height 	= vSize.y;

				GUI.Label(vPosition, vContent, vLabelStyle);
			}
		}

		if (mUseGUIMedalLayout) {
			
			// The medal block's limit is the standard width divided by 1.5, for example 220 / 1.5
			// ≈ 146.7 at scale 1, with text at 14 × scale.
			float vGlobalWidthMax = 	PLAYER_NAME_WIDTH_MAX / 1.5f;
			
			foreach (KeyValuePair<string, UIPlayerInfo> item in mPlayerMedalNames) {
				UIPlayerInfo vInfo  = item.Value;
				Rect vPosition 		= vInfo.pos;
				
				string vText 			   =  "<color=white><size="+ 14 * UI.UIScaleFactor +">"+ vInfo.playername + "</size></color>";
				
				GUIContent vContent 	= new GUIContent(vText);
				Vector2 vSize 			= GUI.skin.label.CalcSize(vContent);
				GUIStyle vLabelStyle	= GUI.skin.GetStyle("Label");
				
				vLabelStyle.alignment = TextAnchor.MiddleCenter;
								
				if (vSize.x > vGlobalWidthMax) {
					for(int vCounter = vInfo.playername.Length - 1; vCounter >= 0; vCounter--) {
						
						string vTempTextLabel = vInfo.playername.Substring(0, vCounter) + "...";
						
						vText 			   =  "<color=white><size="+14 * UI.UIScaleFactor+">"+ vTempTextLabel + "</size></color>";
						
						vContent 		= new GUIContent(vText);
						vSize 			= GUI.skin.label.CalcSize(vContent);
						
						if (vSize.x <= vGlobalWidthMax) {
							break;
						}
					}
				}
				
				vPosition.width 	= vGlobalWidthMax;
				vPosition.height 	= vSize.y;
				
				GUI.Label(vPosition, vContent, vLabelStyle);
			}
		}

		// Loops over every login entry but draws only for the "u" key. Shortened candidates are
		// built at the smaller size 20 × scale instead of 26, so a truncated name also renders
		// smaller.
		if (mUseGUILabel) {
			foreach (KeyValuePair<string, Rect> item in mPlayerLogin) {
				GUIStyle vLabelStyle = GUI.skin.GetStyle("Label");
				string vText 			= "<color=white><size="+ 26 * UI.UIScaleFactor +">"+ mPlayerUsername + "</size></color>";
				GUIContent vContent 	= new GUIContent(vText);
				Vector2 vSize 			= GUI.skin.label.CalcSize(vContent);
				
				vLabelStyle.alignment = TextAnchor.MiddleLeft;
				
				if (vSize.x > PLAYER_NAME_PROFILE_WIDTH_MAX) {
					for(int vCounter = mPlayerUsername.Length - 1; vCounter >= 0; vCounter--) {
						
						string vTempTextLabel = mPlayerUsername.Substring(0, vCounter) + "...";
						
						vText 			   =  "<color=white><size="+ HUD_DAMAGE_RENDERING_FPS * UI.UIScaleFactor +">"+ vTempTextLabel + "</size></color>";
						
						vContent 		= new GUIContent(vText);
						vSize 			= GUI.skin.label.CalcSize(vContent);
						
						if (vSize.x <= PLAYER_NAME_PROFILE_WIDTH_MAX) {
							break;
						}
					}
				}

				if (item.Key.Equals("u")) {
					GUI.Label(item.Value, new GUIContent(vText), vLabelStyle);					
				}
			}
		}

		// Applies the configured HUD transparency to GUI.color while the username is drawn, then
		// restores full alpha so later GUI drawing is not faded.
		if (mUseGUILabelForInGame) {
			float vTempOffset = 0f;

			GUIStyle vLabelStyle = GUI.skin.GetStyle("Label");
			vLabelStyle.alignment = TextAnchor.MiddleLeft;
			vLabelStyle.fontSize = (int) (HUD_DAMAGE_RENDERING_FPS * UI.UIScaleFactor);
			
			Color vCurrentColor  = GUI.color;
			vCurrentColor.a  = GameManager.Manager.mConfig.mHUDTransparency;
			
			GUI.color = vCurrentColor;

			if (mPlayerLogin.ContainsKey("u")) {
				string vText 			= "<color=white><size="+ HUD_DAMAGE_RENDERING_FPS * UI.UIScaleFactor +">"+ mPlayerUsername + "</size></color>";
				GUIContent vContent 	= new GUIContent(vText);
				Vector2 vSize 			= GUI.skin.label.CalcSize(vContent);

				Rect vLabelPos = mPlayerLogin["u"];
				vLabelPos.width = vSize.x;
				vLabelPos.height = vSize.y;

				// Measures the rich-text version to size the rectangle, but draws the plain
				// username using the style's fontSize set above.
				GUI.Label(vLabelPos, mPlayerUsername, vLabelStyle);			
			}

			vCurrentColor.a  = 1.0f;
			GUI.color = vCurrentColor;
		}

		// GUI.TextField and the related controls return the edited string on each call, so writing
		// the result back is what keeps the user's typing. The About screen uses a multi-line area
		// of up to 3000 characters, and the password is masked with '*'.
		if (mUseGUIText) {
			GUI.skin.textField.fontSize = (int) (HUD_DAMAGE_RENDERING_FPS * UI.UIScaleFactor);

			foreach (KeyValuePair<string, Rect> item in mPlayerLogin) {
				if (item.Key.Equals("u")) {
					if (mCurrentScreen != null && mCurrentScreen.mScreenId == SCREEN_ABOUT) {
						mPlayerUsername = GUI.TextArea(item.Value,  mPlayerUsername, 3000);
					} else {
						mPlayerUsername = GUI.TextField(item.Value, mPlayerUsername, (int)PlayerRegisterDefine.USER_NAME_TEXT_LENGTH);
					}
				} else if (item.Key.Equals("p")) {
					mPlayerPassword = GUI.PasswordField(item.Value, mPlayerPassword, '*',(int)PlayerRegisterDefine.USER_PASSWORD_TEXT_LENGTH);
				} else if (item.Key.Equals("e")) {
					mPlayerEmail = GUI.TextField(item.Value, mPlayerEmail, (int)PlayerRegisterDefine.USER_EMAIL_TEXT_LENGTH);
				} else if (item.Key.Equals("c")) {
					mPlayerClan = GUI.TextField(item.Value, mPlayerClan, (int)PlayerRegisterDefine.USER_CLAN_TEXT_LENGTH);
				}
			}
		}

		// TEXT IN GAME
		if (mUseGUILabelForChat) {

			// Sets the shared Label style's alignment and font size for both the chat lines and
			// the kill lines below.
			GUIStyle vLabelStyle = GUI.skin.GetStyle("Label");
			vLabelStyle.alignment = TextAnchor.MiddleLeft;
			vLabelStyle.fontSize = (int) (15f * UI.UIScaleFactor);

			// Player names are yellow. Messages are white on the levels listed in showChatInGame
			// and black elsewhere. Both take the HUD transparency as alpha.
			Color vUsernameColor = Color.yellow;
			Color vChatMsgColor = mUseWhiteColor ? Color.white : Color.black;

			vChatMsgColor.a = GameManager.Manager.mConfig.mHUDTransparency;
			vUsernameColor.a = GameManager.Manager.mConfig.mHUDTransparency;

			if (mChatLines.Count > 0) {
				// Starts at the oldest entry's rectangle and walks from newest to oldest, moving
				// down each time, so the newest line is on top. The step is height / 1.5 × scale,
				// so a 24-high line at scale 2 moves 32.
				Rect vLabelPos = mChatLines[0].pos;

				for(int i=mChatLines.Count - 1; i >= 0; i--) {

					ChatInfo vChatInfo  = mChatLines[i];
					string vFriendName	= "<color=yellow><size="+ 15 * UI.UIScaleFactor +">"+ vChatInfo.playername + "</size></color>";
					string vChatMsg 	= "<color=white><size="+ 15 * UI.UIScaleFactor +">"+ ": " + vChatInfo.msg + "</size></color>";
					
					GUIContent vContentFriendName 	= new GUIContent(vFriendName);
					GUIContent vContentChatMsg 		= new GUIContent(vChatMsg);
					Vector2 vSizeFriendName 		= GUI.skin.label.CalcSize(vContentFriendName);
					Vector2 vSizeChatMsg 			= GUI.skin.label.CalcSize(vContentChatMsg);
					
					vLabelPos.x 		= vChatInfo.pos.x;
					vLabelPos.width 	= vSizeFriendName.x + vSizeChatMsg.x;
					vLabelPos.height 	= vSizeFriendName.y;

					// The name and the ": message" part are drawn as two labels, the second
					// shifted right by the measured name width.
					GUI.color = vUsernameColor;
					GUI.Label(vLabelPos, vChatInfo.playername, vLabelStyle);
					vLabelPos.x += vSizeFriendName.x;

					GUI.color = vChatMsgColor;
					GUI.Label(vLabelPos, ": " + vChatInfo.msg, vLabelStyle);
			
					vLabelPos.y += vSizeFriendName.y / 1.5f * UI.UIScaleFactor;
				}
			}

			if (mKillLines.Count > 0) {

				// In the kill feed the killer is drawn white and the killed player red, both with
				// HUD transparency. Entries missing either name are skipped without moving down.
				vChatMsgColor = Color.white;
				vChatMsgColor.a = GameManager.Manager.mConfig.mHUDTransparency;

				Color vClanColor = Color.red;
				vClanColor.a = GameManager.Manager.mConfig.mHUDTransparency;

				Rect vLabelPos = mKillLines[0].pos;
				
				for(int i=mKillLines.Count - 1; i >= 0; i--) {
					
					float vKilledWidth = 0f;
					KillInfo vKillInfo  = mKillLines[i];

					if (!string.IsNullOrEmpty(vKillInfo.killer) && !string.IsNullOrEmpty(vKillInfo.killed)) {

						string vKiller	= "<color=yellow><size="+ 15 * UI.UIScaleFactor +">"+ vKillInfo.killer + "</size></color>";
						string vKilled	= "<color=white><size="+ 15 * UI.UIScaleFactor +">"+ vKillInfo.killed + "</size></color>";
						
						GUIContent vContentKiller 	= new GUIContent(vKiller);
						GUIContent vContentKilled 	= new GUIContent(vKilled);
						Vector2 vSizeKiller 		= GUI.skin.label.CalcSize(vContentKiller);
						Vector2 vSizeKilled 		= GUI.skin.label.CalcSize(vContentKilled);
												
						// Right-aligns the feed at pos.x. For example, at scale 1 with pos.x 800,
						// killed width 60 and killer width 70: killed starts at 740 and its point
						// goes to the form at 655. The killer starts at 800 − (70 + 60 + 100) =
						// 570, with its point at 550.
						vLabelPos.x 		= vKillInfo.pos.x;
						vLabelPos.width 	= vSizeKilled.x;
						vLabelPos.height 	= vSizeKilled.y;			
						vLabelPos.x 		-= vSizeKilled.x ;

						vKilledWidth = vLabelPos.width;
						
						GUI.color = vClanColor;
						GUI.Label(vLabelPos, vKillInfo.killed, vLabelStyle);

						// Passes the current form a position just left of the killed name, with
						// false, so the form can place something beside this line's id.
						mCurrentScreen.updateKillInfo(vKillInfo.id, 
						                              (vLabelPos.x - 85f * UI.UIScaleFactor), 
						                              (vLabelPos.y + 1f * UI.UIScaleFactor), false);
						
						vLabelPos.x 		= vKillInfo.pos.x;
						vLabelPos.width 	= vSizeKiller.x;
						vLabelPos.height 	= vSizeKiller.y;
						vLabelPos.x 		-= vSizeKiller.x + vKilledWidth + 100f * UI.UIScaleFactor;
						
						GUI.color = vChatMsgColor;
						GUI.Label(vLabelPos, vKillInfo.killer, vLabelStyle);
									
						// The same kind of update for the killer name, this time with true.
						mCurrentScreen.updateKillInfo(vKillInfo.id, 
						                              (vLabelPos.x - HUD_DAMAGE_RENDERING_FPS * UI.UIScaleFactor), 
						                              (vLabelPos.y - 3f * UI.UIScaleFactor), true);
						
						vLabelPos.y += (vSizeKiller.y + 2) * UI.UIScaleFactor;

					}

				}
			}

			// Reads the keyboard text on every OnGUI call while the chat block is active, so the
			// last text is still in keyboardText when the keyboard closes.
			if (mKeyboard != null) {
				keyboardText = mKeyboard.text;
			}

			if (mKeyboard != null) {
				// Whether the keyboard was cancelled, finished or lost focus, any non-empty text
				// is sent if a chat handler is subscribed, and then the state resets.
				if (mKeyboard.wasCanceled || mKeyboard.done || !mKeyboard.active) {
					
					GameManager.debugLog("Keyboard closing event recorded. current text = " + keyboardText);
					
					if (!string.IsNullOrEmpty(keyboardText) && GameManager.On_Chat_Send != null) {
						GameManager.On_Chat_Send(keyboardText);
					}
					
					keyboardText = string.Empty;
					mKeyboard = null;
				}
			}

			// Restores an opaque white GUI.color so drawing after this block is not tinted.
			vChatMsgColor = Color.white;
			vChatMsgColor.a = 1f;
			GUI.color = vChatMsgColor;
		}
	}

	public static void openKeyboard()
	{
		// Opens the default touch keyboard with empty text. Any earlier keyboard reference is
		// replaced.
		mKeyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
	}

	// EVENTS
	private void onPrepareAnthemMusic(AudioClip aVictoryAnthem)
	{
		// The clip is played only once it is ready, inside the coroutine.
		StartCoroutine(prepareAnthemMusic(aVictoryAnthem));
	}

	private void onLoadGame(MyUIGameInfo aInfo)
	{		
		StartCoroutine(loadGame(aInfo));
	}
	
	private void onNavigateTo(short aScreenId, MyUIContext aContext)
	{
		StartCoroutine(navigateTo(aScreenId, aContext));
	}
	
	private void onNavigateBack(short aScreenId, MyUIContext aContext)
	{
		StartCoroutine(navigateBack(aScreenId, aContext));
	}

	// CROSS AIM EVENTS
	private void onStartAlpha(bool aStart, UIObject aUIObject)
	{
		// Each start call begins another pulsing coroutine without checking for one already
		// running. A single stop clears the shared flag that every such loop checks.
		if (aStart) {
			StartCoroutine(updateAlpha(aUIObject));
		} else {
			mAlphaActive = false;
		}
	}

	private void onStartAddingScore(bool aStart)
	{
		if (aStart) {
			// Like onStartAlpha, each start call begins a new loop that shares mAddingScoreActive.
			StartCoroutine(updateAddingScore());
		} else {
			mAddingScoreActive = false;
		}
	}

	private void onStartUpdateGeneric(bool aStart, float aTimeToWait)
	{
		if (aStart) {
			StartCoroutine(updateGeneric(aTimeToWait));
		} else {
			mUpdateGenericActive = false;
		}
	}

	private void onStartCrossAimUpdate(bool aStart)
	{
		if (aStart) {
			// Only one cross-aim loop runs at a time, because this flag is set true when the
			// coroutine starts.
			if (!mCrossAimActive) {
				StartCoroutine(updateCrossAim());
			}
		} else {
			mCrossAimActive = false;
		}
	}
	
	// FIRE EVENT
	private void onFire(float aSpread)
	{
		if (mCrossAimActive) {
			// The spread is multiplied by 8 while running and by 5 otherwise, truncated to an int,
			// and added with a cap of 9. For example, spread 0.3 while running gives 2.4 → 2, so 8
			// becomes 9.
			float vTempUpdateSpeed = (GameManager.Manager.mAppManager.PlayerEventHandler.Run.Active) ? aSpread * 8f : aSpread * 5f;
			mCrossAimValue = Mathf.Min(9, mCrossAimValue + (int)vTempUpdateSpeed);
			mCurrentScreen.updateCrossAim(mCrossAimValue);
		}
	}

	public IEnumerator updateGeneric(float aTimeToWait)
	{		
		mUpdateGenericActive = true;
		
		// The form updates immediately, then again every aTimeToWait seconds until the flag is
		// cleared.
		while(mUpdateGenericActive) {
			mCurrentScreen.updateGeneric();
			yield return new WaitForSeconds(aTimeToWait);
		}
		
		mUpdateGenericActive = false;
	}

	public IEnumerator updateAlpha(UIObject aUIObject)
	{		
		mAlphaActive = true;
		
		// Each cycle fades to 0.1 over half a second and back to 1 over another half second. The
		// flag is checked once per full cycle, so a stop takes effect up to about one second
		// later.
		while(mAlphaActive) {
			UIAnimation vAnim = aUIObject.alphaTo(0.5f, 0.1f, Linear.easeIn);
			yield return vAnim.chain();

			vAnim = aUIObject.alphaTo(0.5f, 1f, Linear.easeOut);
			yield return vAnim.chain();
		}
	}

	public IEnumerator updateAddingScore()
	{		
		mAddingScoreActive = true;
		
		// Calls the form's score step every 0.04 s. The loop ends only when onStartAddingScore
		// receives false.
		while(mAddingScoreActive) {
			mCurrentScreen.updateAddingScore();
			yield return new WaitForSeconds(MP_SCORE_SPEEP_UPDATE);
		}
	}

	public IEnumerator updateCrossAim()
	{		
		mCrossAimActive = true;
		// Resets the spread value at each start. A full value of 9 decays back to 0 in nine ticks,
		// about 0.36 s.
		mCrossAimValue = 0;
		
		while(mCrossAimActive) {
			mCurrentScreen.updateCrossAim(mCrossAimValue);
			if (mCrossAimValue > 0) {
				mCrossAimValue = Mathf.Max(0, mCrossAimValue - 1);
			}
			yield return new WaitForSeconds(MP_SCORE_SPEEP_UPDATE);
		}
		
		mCrossAimActive = false;
	}

	   #region "Voice record"
	public IEnumerator recordVoice()
	{    
		// The null device means the default microphone. The clip is 5 seconds long, does not loop,
		// and is recorded at 44100 Hz. If a recording is already running, the clip already on the
		// AudioSource is used instead.
		if (!Microphone.IsRecording(null)) { 
			GetComponent<AudioSource>().clip = Microphone.Start(null, false, 5, 44100);     
			GameManager.debugLog("Starting recording = " + GetComponent<AudioSource>().clip);
		}
		
		while (Microphone.IsRecording(null)) {  
			yield return null;
		}
		
		GameManager.debugLog("Recording completed");
		
		GameManager.debugLog("Saving audio");

		// The waiting loop above ends when the 5-second recording stops. The clip is then written
		// through SavWav under the name "test".
		SavWav.Save("test", GetComponent<AudioSource>().clip);
		yield return null;
	}
	#endregion

	#region "Anthem audios mr"
	private IEnumerator prepareAnthemMusic(AudioClip aVictoryAnthem)
	{
		// Checks once per frame until the clip reports it is ready, then hands it to
		// AppManager.playMusic.
		while (!aVictoryAnthem.isReadyToPlay) {
			yield return null;
		}
		
		GameManager.Manager.mAppManager.playMusic(aVictoryAnthem, true);
	}
	#endregion

	public IEnumerator loadGame(MyUIGameInfo aInfo)
	{
		// The CharacterController stays disabled through the whole load. Further down, only the
		// tutorial, gunrange, rock and survival levels turn it back on.
		CharacterController vCharCtrl = mPlayerObj.GetComponent<CharacterController>();
		vCharCtrl.enabled = false;

		// reset player settinds and actions
		GameManager.Manager.mAppManager.PlayerEventHandler.SetWeapon.Stop(0f);
		// Stops the current weapon and requests slot 0, then clears MegaSpeed, input and slow
		// motion so the player starts the next level in a neutral state.
		GameManager.Manager.mAppManager.PlayerEventHandler.SetWeapon.TryStart<int>(0);
		
		GameManager.Manager.HideStaticJoystick = false;
		GameManager.Manager.MegaSpeed = false;
		GameManager.Manager.mAppManager.PlayerEventHandler.SetState("MegaSpeed", false, true, false);

		GameManager.Manager.mAppManager.PlayerEventHandler.AllowGameplayInput.Set(false);
		GameManager.Manager.mAppManager.PlayerEventHandler.SlomoActive.Set(false);
		
		// stop sound
		GameManager.Manager.mAppManager.stopSound();
		GameManager.Manager.mAppManager.refreshBGSound();

		// The music fades out over 2 seconds, but only when music is enabled in the config.
		if (GameManager.Manager.mConfig.mMusicEnabled) {
			StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerMusic, 
			                                                     2f, MyConfig.Fade.Out));
		}
		
		GameManager.Manager.mAppManager.stopBGSound();
		
		yield return new WaitForSeconds(0.5f);

		// Tell user we're loading
		if (aInfo.context != null) {
			// Shows the loading screen through the current form, using the caller's context or a
			// fresh one.
			mCurrentScreen.navigateTo(SCREEN_LOADING, aInfo.context);
		} else {
			mCurrentScreen.navigateTo(SCREEN_LOADING, new MyUIContext());
		}

		// Wait 5 seconds to force time loading
		yield return new WaitForSeconds(5);

		// load new level
		mAppManager.loadLevel("empty");
		
		// UNLOAD STUFF
		Resources.UnloadUnusedAssets();
		// The "empty" level is loaded first, and unused assets are unloaded and collected
		// afterwards, so the previous level's resources are released before the target level
		// loads.
		System.GC.Collect();
		
		yield return new WaitForSeconds(0.2f);
		
		// calculate local hour
		System.TimeZone vTimeZone 		= System.TimeZone.CurrentTimeZone;
		System.TimeSpan vTimeZoneOffset = vTimeZone.GetUtcOffset(System.DateTime.Now);
		
		// The local hour is the UTC hour plus the whole-hour offset. For example, UTC 03 with a −5
		// hour offset gives −2.
		int vTimeHour 					= System.DateTime.UtcNow.Hour + vTimeZoneOffset.Hours;
		
		if(aInfo.levelName.Equals("ww2") && (vTimeHour >= 20 || vTimeHour <= 5)) {
			mAppManager.loadLevel(aInfo.levelName);
		} else {
			mAppManager.loadLevel(aInfo.levelName);
		}
		
		yield return new WaitForSeconds(1f);
		
		// Every level except the main menu enables the FPS camera and calls CreateClod on its
		// IOCcam component.
		if (aInfo.levelName != "mainui") {
			gFPSCameraComponent.enabled = true;
			GameManager.Manager.mAppManager.Camera.GetComponent<IOCcam>().CreateClod();
		}
		
		//stop sound	
		GameManager.Manager.mAppManager.stopSound();
		GameManager.Manager.mAppManager.refreshBGSound();
		
		// context to launch
		bool vMainMenu  	= false;
		MyUIContext vContext= new MyUIContext();
		
		// reset dead event
		GameManager.Manager.mAppManager.PlayerEventHandler.Dead.Stop(0.0f);
		GameManager.Manager.SinglePlayerNumberOfKill = 0;
		
		// set frame rate
		QualitySettings.vSyncCount 		= 0;
		// Levels run at the configured frame rate. The mainui branch below lowers it to 30.
		Application.targetFrameRate 	= GameManager.Manager.mConfig.mFPSRate;

		if (aInfo.levelName == "tutorial") {
			
			vCharCtrl.enabled = true;
			mAppManager.Teleport(MyConfig.INIT_POS_TUTORIAL, new Vector2(0f, 0f));

			// The tutorial branch reads aInfo.context without a null check, so callers loading the
			// tutorial must supply a context.
			vContext.manualLaunch = aInfo.context.manualLaunch;
			
			mCurrentScreen.navigateTo(SCREEN_TUTORIAL, vContext);
			
		}else if (aInfo.levelName == "gunrange") {			
			vCharCtrl.enabled = true;
			// Requests the configured primary weapon's slot, which is the config index plus one,
			// before teleporting to the gun range.
			GameManager.Manager.mAppManager.PlayerEventHandler.SetWeapon.TryStart<int>(GameManager.Manager.mConfig.getPrimaryWeapon() + 1);
			mAppManager.Teleport(MyConfig.INIT_POS_GUNRANGE, new Vector2(0f, 0f));
			mCurrentScreen.navigateTo(SCREEN_INGAME, vContext);
			
		}else if(aInfo.context != null && aInfo.context.multiplayer ) {
			// disable wild animals
			GameManager.Manager.disableEnemyAnimals();
			
			// load info on game manager depends on selected game mode
			GameManager.Manager.mConfig.loadRespawnPosition(aInfo.context.teamGamePlay);
			
			// set context to match running
			aInfo.context.matchRunning = true;
			
			// The multiplayer branch marks the caller's context as a running match with the HUD
			// hidden, then teleports to a spawn point chosen by level name. A level name not
			// listed here gets no teleport.
			aInfo.context.hideHUD = true;
			if (aInfo.levelName == "thecube") {
				mAppManager.Teleport(MyConfig.INIT_POS_THECUBE, new Vector2(70f, 90f));
			}  else if (aInfo.levelName == "helipad") {
				mAppManager.Teleport(MyConfig.INIT_POS_HELIPAD, new Vector2(33f, 190f));
			} else if (aInfo.levelName == "construction") {
				mAppManager.Teleport(MyConfig.INIT_POS_CONSTRUCTION, new Vector2(25f, 35f));
			} else if (aInfo.levelName == "ww2" || 
			           aInfo.levelName == "ww2_night") {
				mAppManager.Teleport(MyConfig.INIT_POS_WW2, new Vector2(30f, -49f));
			} else if (aInfo.levelName == "shipyard") {
				mAppManager.Teleport(MyConfig.INIT_POS_SHIPYARD, new Vector2(18f, 50f));
			} else if (aInfo.levelName == "japanese_village") {
				mAppManager.Teleport(MyConfig.INIT_POS_JAPANESE_VILLAGE, new Vector2(380.1291f, -82.76238f));
			}

			mCurrentScreen.navigateTo(SCREEN_INGAME, aInfo.context);

			// Game mode 3 turns MegaSpeed back on; the reset at the start of this coroutine had
			// turned it off.
			if (GameManager.Manager.gameInfo.gameModeId == 3) {
				mAppManager.PlayerEventHandler.SetState("MegaSpeed", true, true, false);
				GameManager.Manager.MegaSpeed = true;
			}
			
		}else if (aInfo.levelName == "mainui") {
			
			// Returning to the menu caps the rate at 30, disables the FPS camera, restarts the
			// main music and goes back to the requested screen.
			vMainMenu = true;

			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 30;
			GameManager.debugLog("loadGame(): Maximum FPS set to = " + Application.targetFrameRate);
			
			gFPSCameraComponent.enabled = false;
			GameManager.Manager.mAppManager.playMusic(GameManager.Manager.MainMusic, true);

			// A missing target (SCREEN_INVALID) falls back to the options screen.
			if (aInfo.context != null && aInfo.context.screenIdToNavigate != SCREEN_INVALID) {
				
				mCurrentScreen.navigateBack(aInfo.context.screenIdToNavigate, aInfo.context);
				
			} else {
				GameManager.debugLog("Fall back, navigating to options.");
				// Fallback
				
				mCurrentScreen.navigateBack(SCREEN_OPTIONS, vContext);
			}
			
		} else {
			
			GameManager.Manager.mAppManager.PlayerEventHandler.SetWeapon.TryStart<int>(GameManager.Manager.mConfig.getPrimaryWeapon() + 1);
			
			// Only rock and survival re-enable the CharacterController in this branch. Other
			// single-player levels keep it disabled and are not teleported.
			if (aInfo.levelName == "rock") {
				vCharCtrl.enabled = true;
				mAppManager.Teleport(MyConfig.INIT_POS_ROCK, new Vector2(0f, 0f));
			} else if (aInfo.levelName == "survival") {
				vCharCtrl.enabled = true;
				mAppManager.Teleport(MyConfig.INIT_POS_SURVIVAL, new Vector2(0f, -180f));
			}
			
			mCurrentScreen.navigateTo(SCREEN_INGAME, vContext);
			
		}
		
		// Only the main menu shows the photo card.
		if (vMainMenu) {
			vp_Utility.Activate(gPhotoCardObj, true);
		} else {
			vp_Utility.Activate(gPhotoCardObj, false);
		}

		yield return null;
	}
	
	
	// UI NAVIGATION
	public IEnumerator navigateTo(short aScreenId, MyUIContext aContext) 
	{
		// The outgoing screen shrinks the camera from its current size to above 0 while its
		// widgets fade. The new screen then grows in from 700 down to the resting size. For
		// example, with a resting size of 320: 320, 270, …, 20 takes 7 frames, and 700, 650, …,
		// 350 takes 8 frames before the snap back to 320.
		float vOriginalValue = mOrthoGraphicSize;
		
		// ORTHOGRAPHIC CAMERA
		if (mCurrentScreen != null) {
			try {
				
				mCurrentScreen.preDestroy();

			} catch (System.Exception ex) {
				
				GameManager.debugLog("Exception navigatingTO(1) --> " + ex);
				GameManager.Manager.reportExceptionDetected("Exception navigatingTO(1) --> " + ex);
				
			}
			
			// MOVE CAMERA TO SIDE
			for (float i=mUiCamera.orthographicSize; i > 0f; i -= CAMERA_FOCUS_STEP_PERCENTAGE) {
				mUiCamera.orthographicSize = i;

				try {
					
					mCurrentScreen.updateWidgetsAlpha(true);
					
				} catch (System.Exception ex) {
					
					GameManager.debugLog("Exception navigatingTO(2) --> " + ex);
					GameManager.Manager.reportExceptionDetected("Exception navigatingTO(2) --> " + ex);
					
				}
				
				yield return null;
			}
		}

		try {
			
			// A failure creating the new screen quits the application and ends the coroutine. The
			// other steps only log and report their failures and carry on.
			createScreen(aScreenId, aContext);
			
		} catch (System.Exception ex) {
			
			GameManager.debugLog("Exception navigatingTO --> " + ex);
			GameManager.Manager.reportExceptionDetected("Exception navigatingTO --> " + ex);

			Application.Quit();
			yield break;
		}
	
		try {
			
			mCurrentScreen.setWidgetsAlpha(0.0f);
			
		} catch (System.Exception ex) {
			
			GameManager.debugLog("Exception navigatingTO(3) --> " + ex);
			GameManager.Manager.reportExceptionDetected("Exception navigatingTO(3) --> " + ex);
			
		}

		// MOVE CAMERA FOCUS TO NEW SCREEN
		for (float i=700f; i >= vOriginalValue; i -= CAMERA_FOCUS_STEP_PERCENTAGE) {
			mUiCamera.orthographicSize = i;
			
			try {
				
				mCurrentScreen.updateWidgetsAlpha(false);
				
			} catch (System.Exception ex) {
				
				GameManager.debugLog("Exception navigatingTO(4) --> " + ex);
				GameManager.Manager.reportExceptionDetected("Exception navigatingTO(4) --> " + ex);
				
			}
			
			yield return null;
		}

		try {
			// Stepping by 50 rarely lands exactly on the resting size, so the size is set exactly
			// here before the form is made fully visible and ready.
			mUiCamera.orthographicSize = mOrthoGraphicSize;
			mCurrentScreen.setWidgetsAlpha(1.0f);
			mCurrentScreen.refreshLayout();
			mCurrentScreen.setFormReady();
		} catch (System.Exception ex) {
			
			GameManager.debugLog("Exception navigatingTO(END) --> " + ex);
			GameManager.Manager.reportExceptionDetected("Exception navigatingTO(END) --> " + ex);
			
			Application.Quit();
		}
		
	}
	
	public IEnumerator navigateBack(short aScreenId, MyUIContext aContext) 
	{
		// Mirrors navigateTo. The outgoing screen grows from the resting size up to 700, and the
		// new one grows from 0 up to the resting size. For example, with 320: 320 to 670 takes 8
		// frames and 0 to 300 takes 7, followed by the snap back to 320.
		float vOriginalValue = mOrthoGraphicSize;

		// ORTHOGRAPHIC CAMERA
		if (mCurrentScreen != null) {
			try {
				
				mCurrentScreen.preDestroy();
				
			} catch (System.Exception ex) {
				
				GameManager.debugLog("Exception navigatingBACK(1) --> " + ex);
				GameManager.Manager.reportExceptionDetected("Exception navigatingBACK(1) --> " + ex);
				
			}
			
			// MOVE CAMERA TO SIDE
			for (float i=vOriginalValue; i <= 700f; i += CAMERA_FOCUS_STEP_PERCENTAGE) {
				mUiCamera.orthographicSize = i;
				
				try {

					mCurrentScreen.updateWidgetsAlpha(true);
					
				} catch (System.Exception ex) {
				
					GameManager.debugLog("Exception navigatingBACK(2) --> " + ex);
					GameManager.Manager.reportExceptionDetected("Exception navigatingBACK(2) --> " + ex);
					
				}
				
				yield return null;
			}
		}
		
		try {
		
			// As in navigateTo, only a creation failure quits the application.
			createScreen(aScreenId, aContext);
			
		} catch (System.Exception ex) {
			
			GameManager.debugLog("Exception navigatingBACK --> " + ex);
			GameManager.Manager.reportExceptionDetected("Exception navigatingBACK --> " + ex);
			
			Application.Quit();
			yield break;
		}
		
		try {
			
			mCurrentScreen.setWidgetsAlpha(0.0f);
			
		} catch (System.Exception ex) {

			GameManager.debugLog("Exception navigatingBACK(3) --> " + ex);
			GameManager.Manager.reportExceptionDetected("Exception navigatingBACK(3) --> " + ex);

		}
		
		// MOVE CAMERA FOCUS TO NEW SCREEN
		for (float i=0; i <= vOriginalValue; i += CAMERA_FOCUS_STEP_PERCENTAGE) {

			mUiCamera.orthographicSize = i;
			
			try {

				mCurrentScreen.updateWidgetsAlpha(false);

			} catch (System.Exception ex) {
				
				GameManager.debugLog("Exception navigatingBACK(4) --> " + ex);
				GameManager.Manager.reportExceptionDetected("Exception navigatingBACK(4) --> " + ex);
				
			}
			
			yield return null;
		}
		
		try {
			mUiCamera.orthographicSize = mOrthoGraphicSize;
			mCurrentScreen.setWidgetsAlpha(1.0f);
			mCurrentScreen.refreshLayout();
			mCurrentScreen.setFormReady();
		} catch (System.Exception ex) {
			
			GameManager.debugLog("Exception navigatingBACK(END) --> " + ex);
			GameManager.Manager.reportExceptionDetected("Exception navigatingBACK(END) --> " + ex);
			
			Application.Quit();
		}
	}

	public static void destroyContainers()
	{
		// GetComponentsInChildren without arguments skips inactive objects, so only active
		// containers anywhere under the UI root are found. Destroy takes effect at the end of the
		// frame, not immediately.
		Transform[] vChildren = sUiObject.GetComponentsInChildren<Transform>();
		foreach(Transform vChild in vChildren) {
			if (vChild.gameObject.name.Equals("UIVerticalLayout") || 
			    vChild.gameObject.name.Equals("UIVerticalPanel") || 
			    vChild.gameObject.name.Equals("UIHorizontalLayout") ||
			    vChild.gameObject.name.Equals("UIScrollableHorizontalLayout") ||
			    vChild.gameObject.name.Equals("UIScrollableVerticalLayout")) {
				Destroy(vChild.gameObject);
			}
		}
	}
}
