/*
 * Builds and runs the in-game touch HUD for a first-person game: action buttons, the weapon, ammo
 * and health panel, match timer and round labels, team progress bars, crosshairs, the sniper scope
 * overlay, kill feed, chat and voice indicators, and a loadout picker shown after death. Touches
 * are passed on through static events such as On_FireDown. Game, camera and network news arrives
 * through the handlers subscribed in registerEvents and through the OnStart_/OnStop_ methods that
 * the player event handler calls. createLayout builds every widget, then subscribes to events,
 * then applies the saved layout; preDestroy unsubscribes before destroy frees each widget. Button
 * positions and sizes persist in four encrypted text files under Application.persistentDataPath,
 * and most methods read shared state from mConfig, the player event handler and
 * GameManager.Manager.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// In-game form derived from MyUIForm. Most handlers return early while mPlayerHandler.Fly is
/// active, so the HUD is left untouched in that state.
/// </summary>
public class MyUIGameLayoutForm : MyUIForm
{
	/// <summary>
	/// Signature of the touch events below. The pressed UIButton is passed through, so a listener
	/// can tell apart buttons that share a handler, such as mFireButton and mFire2Button, which
	/// both call onFireDown and onFireUp.
	/// </summary>
	public delegate void OnButtonEvent(UIButton sender);
	/// <summary>
	/// Used by the slomo toggle events, which carry no sender because the toggle state alone
	/// decides which of On_SlomoDown or On_SlomoUp is raised.
	/// </summary>
	public delegate void OnToggleButtonEvent();


	/// <summary>
	/// Number of crosshair images per colour. updateCrossAim treats its argument as an index in
	/// 0..CROSS_AIM_LEVEL-1, so a value outside that range leaves every white and red crosshair
	/// hidden.
	/// </summary>
	public const int CROSS_AIM_LEVEL = 10;
	/// <summary>
	/// Base depth for every widget in this form. Widgets are created at MAIN_Z+2 to MAIN_Z+4, and
	/// child icons and labels get a smaller offset than the panel they are parented to.
	/// </summary>
	public const int MAIN_Z = 10;

	/// <summary>
	/// Share of the main HUD panel's height and width set aside for the weapon picture. onSetWeapon
	/// centres the weapon sprite inside that area.
	/// </summary>
	private const float WEAPON_HUD_HEIGHT = (0.67f);
	private const float WEAPON_HUD_WIDTH = (0.9789f);
	private const float BOTTOM_HUD_HEIGHT = (0.32f);
	/// <summary>
	/// Fractions of the main HUD width at which the ammo, clip and health labels end on their
	/// right. Each label's left offset is (1 - labelWidth / (RATIO * hudWidth)) * RATIO, which
	/// equals RATIO minus the label's width fraction. Example: a health label one tenth of the HUD
	/// wide gives 0.826 - 0.1 = 0.726.
	/// </summary>
	private const float BULLET_HUD_WIDTH = (0.2105f);
	private const float CLIP_HUD_WIDTH = (0.49f);
	private const float HEALTH_HUD_WIDTH = (0.826f);

	/// <summary>
	/// Selectors for the switch in updateLabel. Any other value updates nothing.
	/// </summary>
	private const int AMMO_ID = 1;
	private const int CLIP_ID = 2;
	private const int HEALTH_ID = 3;
	/// <summary>
	/// Starting values of the per-line countdowns kept in mChatLineTimes and mKillLineTimes.
	/// updateGameTime decrements each entry by one per call and removes it when it reaches zero.
	/// </summary>
	private const int CHAT_INFO_VISIBILITY_TIME = 13; // In second
	private const int KILL_INFO_VISIBILITY_TIME = 4; // In second
	private const int KILLFEED_VISIBILITY_TIME = 10; // In second
	private const int SLOMO_INFO_VISIBILITY_TIME = 2; // In second

	/// <summary>
	/// Arrow button size as a fraction of screen width and height. Example: on a 1920x1080 screen
	/// each arrow is about 161 by 338 pixels.
	/// </summary>
	private const float ARROW_BUTTON_SIZE_RATIO_X = (0.084f);
	private const float ARROW_BUTTON_SIZE_RATIO_Y = (0.3125f);
	/// <summary>
	/// Default size multiplier for most action buttons. mFire2Button applies it on top of the aim
	/// default, so its default is 1.25 * 1.25 = 1.5625 times the aim sprite. Example: a 100 px aim
	/// sprite gives an aim default of 125 and a fire2 default of 156.25.
	/// </summary>
	private const float BUTTON_SIZE_INCREASE = (1.25f);

	/// <summary>
	/// One loadout card with its primary, secondary and throwable icons parented to it. mLoadout
	/// holds three cards, and every button of card i carries i in userData1.
	/// </summary>
	protected struct UILoadout
	{
		public UIButton mMainLoadout;
		public UIButton mPrimary;
		public UIButton mSecondary;
		public UIButton mThrowable;
	}

	/// <summary>
	/// Sprite pair drawn for one kill-feed line. Entries share their string key with
	/// mKillLineTimes, so updateGameTime can destroy both sprites when that line expires.
	/// </summary>
	private struct KillFeed
	{
		public UIButton mWeapon;
		public UIButton mBG;
	}


	protected GameObject mPlayer;
	protected vp_FPInput mFpInput;
	protected vp_FPPlayerEventHandler mPlayerHandler;
	/// <summary>
	/// Camera object of the killer, looked up in onPlayerKilled when the local player dies.
	/// </summary>
	protected GameObject mEnemyCam;
	private UIButton mCrossAimOutOfRange;
	/// <summary>
	/// Shared progress bar. onBombDefusing fills it, and onPlayerDead shows it reset to zero in
	/// multiplayer.
	/// </summary>
	private UIProgressBar mProgress;

	/// <summary>
	/// Index i matches mConfig.mSelectedLoadoutIndex during createGameLayout and the userData1
	/// value read back in onButtonUp.
	/// </summary>
	protected UILoadout[] mLoadout = new UILoadout[3];

	/// <summary>
	/// Number of button lines that loadConfig reads after the transparency line of
	/// LayoutConfig.txt. It must equal the number of button lines saveConfig writes to that file
	/// (fire, aim, jump, crouch, slomo), or loading fails and falls back to defaults.
	/// </summary>
	protected const int NB_BUTTONS = 5;
	/// <summary>
	/// Default button sizes captured when the widgets are created. The setDefaultButtonsSizeAndPos
	/// methods restore them, and saveConfig2 uses the main HUD pair as a minimum size.
	/// </summary>
	protected float mFireDefaultW;
	protected float mFireDefaultH;
	protected float mRunDefaultW;
	protected float mRunDefaultH;
	protected float mRadarDefaultW;
	protected float mRadarDefaultH;
	protected float mAimDefaultW;
	protected float mAimDefaultH;
	protected float mJoystickDefaultW;
	protected float mJoystickDefaultH;
	protected float mFire2DefaultW;
	protected float mFire2DefaultH;
	protected float mJumpDefaultW;
	protected float mJumpDefaultH;
	protected float mThrowableDefaultW;
	protected float mThrowableDefaultH;
	protected float mCrouchDefaultW;
	protected float mCrouchDefaultH;
	protected float mSlomoDefaultW;
	protected float mSlomoDefaultH;
	protected float mChatDefaultW;
	protected float mChatDefaultH;
	protected float mMainHudDefaultW;
	protected float mMainHudDefaultH;
	protected UIButton mFireButton;
	protected UIButton mRunButton;
	protected UIButton mAimButton;
	protected UIButton mFire2Button;
	protected UIButton mJoystickButton;
	protected UIButton mJumpButton;
	protected UIButton mThrowableButton;
	protected UIButton mCrouchButton;
	protected UIButton mChatButton;
	protected UIButton mPauseButton;
	protected UIButton mTeamHud;
	/// <summary>
	/// Layout-only widgets: both are created hidden, yet their positions are saved and loaded.
	/// refreshLayout moves the radar to mRadarButtonLayout's position.
	/// </summary>
	protected UIButton mSlomoButtonLayout;
	protected UIButton mRadarButtonLayout;
	/// <summary>
	/// Uses the slomo images and receives the slomo size and the saved slomo position. It is
	/// created hidden.
	/// </summary>
	protected UIButton mTurnButton;
	protected UIButton mPreviousArrowButton;
	protected UIButton mNextArrowButton;
	protected UIButton mGameTimeButton;

	/// <summary>
	/// Toggle whose selected state raises On_SlomoDown or On_SlomoUp through onToggleButtonChange.
	/// It is hidden in multiplayer.
	/// </summary>
	protected UIToggleButton mSlomoButton;
	/// <summary>
	/// Team progress bars parented to mTeamHud. The second one is inversed and re-anchored to the
	/// top right each time its value changes.
	/// </summary>
	private UIProgressBar mTeamHud1;
	private UIProgressBar mTeamHud2;

	protected UIButton mMainHud;
	protected UIButton mWeaponButton;
	protected UIButton mGameModeHud;
	protected UIButton mVoiceChatHud;
	protected UIButton mRoundButton;

	protected UITextInstance mLabelAmmo;
	protected UITextInstance mLabelClip;
	protected UITextInstance mLabelHealth;
	protected UITextInstance mLabelGameTime;
	protected UITextInstance mLabelVoiceChat;
	protected UITextInstance mLabelTextChat;
	protected UITextInstance mLabelKillInfo;
	protected UITextInstance mLabelGlobalMessage;
	protected UITextInstance mLabelGlobalMessageBG;
	protected UITextInstance mRoundLabel;

	/// <summary>
	/// Full-screen scope overlay. While it is visible, onFire adds a recoil kick, and onGamePaused
	/// records its visibility so the scope is reopened after returning from the options screen.
	/// </summary>
	protected UIButton mZoomView;
	/// <summary>
	/// Field of view to return to after a shot's snap-in. onZoomStarted sets it to -1 to mean not
	/// captured yet, and the first shot in onFire then reads the camera's value.
	/// </summary>
	private float mOriginalZoomFov;
	/// <summary>
	/// mSniperViewActive is true while the overlay is open; mSniperViewInProgress is true between
	/// zoom start and the delayed openZoomView.
	/// </summary>
	private bool mSniperViewActive = false;
	private bool mSniperViewInProgress = false;
	private int mKillInfoSecondRemaining;
	/// <summary>
	/// Countdowns decremented once per updateGameTime call. The global message hides at zero or
	/// below, and the player join/leave info is removed the same way.
	/// </summary>
	private int mGlobalMessageSecondRemaining;
	private int mPlayersMessageSecondRemaining;
	/// <summary>
	/// Keyed by the decimal string of mChatLineId or mKillLineId. Each value is the number of
	/// updateGameTime calls the line still stays on screen.
	/// </summary>
	private Dictionary<string, int> mChatLineTimes = new Dictionary<string, int>();
	private Dictionary<string, int> mKillLineTimes = new Dictionary<string, int>();
	private Dictionary<string, KillFeed> mKillSpriteTimes = new Dictionary<string, KillFeed>();
	/// <summary>
	/// Counters that grow by one per added line and are never reset, so keys stay unique for the
	/// form's lifetime.
	/// </summary>
	private int mChatLineId = 0;
	private int mKillLineId = 0;
	private string mVoicePlayerName;
	private UIButton[] mCrossAimButtons = new UIButton[CROSS_AIM_LEVEL];
	private UIButton[] mCrossAimRedButtons = new UIButton[CROSS_AIM_LEVEL];

	/// <summary>
	/// Current index into PhotonNetwork.playerList for getAnotherEnemy. It wraps around at both
	/// ends.
	/// </summary>
	private int mEnemyCamIdx = 0;

	protected FPSRadar mRadar;
	private MyUIInGameScoreDialog mInGameDlg;
	private MyUISingleScoreDialog mSinglePlayerScore;

	/// <summary>
	/// Sniper recoil state used by onFire. mPullSniperInScope marks weapons that leave the scope
	/// after each shot. mSniperFireScopeInProgress blocks aim input during that cycle.
	/// mSniperZoomCancel records an aim release that should stop the automatic re-zoom.
	/// </summary>
	private float mSniperSnapInFov = 0.0f;
	private float mRenderingDamping = 0.0f;
	private bool mPullSniperInScope;
	private bool mSniperZoomCancel;
	private bool mSniperFireScopeInProgress;



	/// <summary>
	/// Caches the player object and its vp_ components, and adds a fresh FPSRadar to the player.
	/// Registering with the player event handler is what lets the OnStart_/OnStop_ methods below be
	/// called; destroy undoes both with mRadar.destroy and Unregister.
	/// </summary>
	public MyUIGameLayoutForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext)
	{
		mPlayer = GameManager.Manager.mAppManager.Player;

		mFpInput = mPlayer.GetComponent<vp_FPInput>();
		mPlayerHandler = mPlayer.GetComponent<vp_FPPlayerEventHandler>();
		mRadar = mPlayer.AddComponent<FPSRadar>();
		mPlayerHandler.Register(this);
	}

	/// <summary>
	/// Runs after the form is laid out. It reloads the control settings and positions the radar,
	/// resets the layout once after a resolution change, then sets HUD visibility for the current
	/// state.
	/// </summary>
	public override void refreshLayout()
	{
		base.refreshLayout();

		mConfig.loadControlsConfig();

		// Deferred by 0.2 s through vp_Timer, so the radar takes mRadarButtonLayout's position as
		// it stands when the timer fires, not at this call.
		vp_Timer.In(0.2f, delegate()
		{
			mRadar.setPosition(mRadarButtonLayout.position.x, mRadarButtonLayout.position.y);
		});

		// mScreenResolutionResetDone is saved to the settings file right away, so the default
		// layout replaces the saved one only once per resolution change.
		if (UI.resolutionChanged && !mConfig.mScreenResolutionResetDone)
		{
			setDefaultButtonsSizeAndPos();
			saveConfig();
			mConfig.mScreenResolutionResetDone = true;
			mConfig.saveGameSettingsConfig1();
		}

		MyUI.clearPlayerNameInfo();
		MyUI.clearPlayerLoginInfo();

		// While flying, every HUD button is hidden and nothing else below runs.
		if (mPlayerHandler.Fly.Active)
		{
			updateButtonsVisibility(false);
		}
		else
		{
			if (mScreenId != MyUI.SCREEN_LAYOUT)
			{
				  // Set opacity for joystick button
				setWidgetsAlpha(mConfig.mHUDTransparency);
			}

			// In single player a death can be pending when the form is rebuilt.
			// onPlayerDead(false) shows the score dialog and schedules onMatchEnd, and the action
			// buttons are shown regardless.
			if (!mContext.multiplayer)
			{
				if (mPlayerHandler.Dead.Active)
				{
					// We should be here after playing the cinematic
					onPlayerDead(false);
				}

				updateActionButtonsVisibility(true);
			}
			else
			{
				MyUI.showChatInGame();
			}
		}
	}

	// Events
	public static event OnButtonEvent On_FireDown;
	public static event OnButtonEvent On_FireUp;
	public static event OnButtonEvent On_RunDown;
	public static event OnButtonEvent On_RunUp;
	public static event OnButtonEvent On_AimDown;
	public static event OnButtonEvent On_AimUp;
	public static event OnButtonEvent On_JumpDown;
	public static event OnButtonEvent On_JumpUp;
	public static event OnButtonEvent On_ThrowableDown;
	public static event OnButtonEvent On_ThrowableUp;
	public static event OnButtonEvent On_CrouchDown;
	public static event OnButtonEvent On_CrouchUp;
	public static event OnButtonEvent On_ReloadDown;
	public static event OnToggleButtonEvent On_SlomoDown;
	public static event OnToggleButtonEvent On_SlomoUp;
	public static event OnButtonEvent On_TurnDown;
	public static event OnButtonEvent On_TurnUp;

	/// <summary>
	/// Subscribes the form's handlers to camera, weapon, shooter, pickup, damage and GameManager
	/// events. Every subscription here must be mirrored in unregisterEvents, or a destroyed form's
	/// handlers keep firing on widgets that no longer exist.
	/// </summary>
	private void registerEvents()
	{
		vp_FPCamera.On_ZoomStarted += new vp_FPCamera.OnZoomStart(onZoomStarted);
		vp_FPCamera.On_ZoomStopped += new vp_FPCamera.OnZoomStart(onZoomStopped);
		vp_FPWeaponHandler.On_SetWeapon += new vp_FPWeaponHandler.OnWeaponEvent(onSetWeapon);
		vp_Shooter.On_FireShot += new vp_Shooter.OnShotEvent(onFire);
		vp_Pickup.On_PickupItem += new vp_Pickup.OnPickupEvent(onPickup);
		vp_PlayerDamageHandler.On_PlayerDamaged += new vp_PlayerDamageHandler.OnDamageEvent(onPlayerDamaged);

		GameManager.On_MP_Player_Respawn += onPlayerRespawn;
		GameManager.On_MP_Player_Dead += onPlayerDead;
		GameManager.On_MP_Match_Game_Time_Notify += updateGameTime;
		GameManager.On_MP_Voice_Owner_Changed	+= onSpeakerOwnerChanged;
		GameManager.On_MP_Voice_Speaking_Changed += onSpeakerOwnerSpeakingChanged;
		GameManager.On_MP_Team_Progress_Changed += onTeamProgressChanged;
		GameManager.On_MP_Player_Killed += onPlayerKilled;
		GameManager.On_MP_SlomoMode_Changed += onSlomoChanged;
		GameManager.On_MFi_Controller_Config_Changed += onMFiControllerChanged;
		GameManager.On_Game_Paused += onGamePaused;
		GameManager.On_Wolf_Grabbed += onWolfGrabbed;
		GameManager.On_MP_Match_PlayerStateChanged += onPlayerStateChanged;
		GameManager.On_MP_Match_HotJoin_TooLate += onHotJoinTooLate;
		GameManager.On_MP_Match_Chat += onChatReceived;
		GameManager.On_MP_Bomb_State_Changed += onBombStateChanged;
		GameManager.On_MP_Bomb_Defusing += onBombDefusing;
		GameManager.On_Grenade_Empty += onEmptyGrenade;
	}

	private void unregisterEvents()
	{
		// Removing with a new delegate instance works because C# delegates compare equal when they
		// point at the same method on the same target.
		vp_FPCamera.On_ZoomStarted -= new vp_FPCamera.OnZoomStart(onZoomStarted);
		vp_FPCamera.On_ZoomStopped -= new vp_FPCamera.OnZoomStart(onZoomStopped);
		vp_FPWeaponHandler.On_SetWeapon -= new vp_FPWeaponHandler.OnWeaponEvent(onSetWeapon);
		vp_Shooter.On_FireShot -= new vp_Shooter.OnShotEvent(onFire);
		vp_Pickup.On_PickupItem -= new vp_Pickup.OnPickupEvent(onPickup);
		vp_PlayerDamageHandler.On_PlayerDamaged -= new vp_PlayerDamageHandler.OnDamageEvent(onPlayerDamaged);

		GameManager.On_MP_Player_Respawn -= onPlayerRespawn;
		GameManager.On_MP_Player_Dead -= onPlayerDead;
		GameManager.On_MP_Match_Game_Time_Notify -= updateGameTime;
		GameManager.On_MP_Voice_Owner_Changed -= onSpeakerOwnerChanged;
		GameManager.On_MP_Voice_Speaking_Changed -= onSpeakerOwnerSpeakingChanged;
		GameManager.On_MP_Team_Progress_Changed -= onTeamProgressChanged;
		GameManager.On_MP_Player_Killed -= onPlayerKilled;
		GameManager.On_MP_SlomoMode_Changed -= onSlomoChanged;
		GameManager.On_MFi_Controller_Config_Changed -= onMFiControllerChanged;
		GameManager.On_Game_Paused -= onGamePaused;
		GameManager.On_Wolf_Grabbed -= onWolfGrabbed;
		GameManager.On_MP_Match_PlayerStateChanged -= onPlayerStateChanged;
		GameManager.On_MP_Match_HotJoin_TooLate -= onHotJoinTooLate;
		GameManager.On_MP_Match_Chat -= onChatReceived;
		GameManager.On_MP_Bomb_State_Changed -= onBombStateChanged;
		GameManager.On_MP_Bomb_Defusing -= onBombDefusing;
		GameManager.On_Grenade_Empty -= onEmptyGrenade;
	}

	/// <summary>
	/// Widgets are created before events are subscribed, because any handler touches them. The
	/// saved layout is applied last so it overrides the default positions set at creation.
	/// </summary>
	public override void createLayout()
	{
		createGameLayout();

		registerEvents();

		loadConfig();

		if (mContext != null)
		{
			// With a match running, hideHUD decides whether input and buttons come back. Without a
			// running match, input is enabled but visibility is left to refreshLayout.
			if (mContext.matchRunning)
			{
				// Do not hide HUD if we are back from settings menu
				updateActionButtonsState(!mContext.hideHUD);
				updateActionButtonsVisibility(!mContext.hideHUD);

				// Remove Gun Stats menu
				if (GameManager.On_MP_Match_End_Load != null)
				{
					// On_MP_Match_End_Load is a static delegate on GameManager. It is called
					// directly, and only when something is attached to it.
					GameManager.On_MP_Match_End_Load();
				}
			}
			else
			{
				updateActionButtonsState(true);
			}

			if (!mPlayerHandler.Fly.Active)
			{
				if (!mContext.hideHUD)
				{
					// The argument is ignored: onSetWeapon reads the current weapon from the
					// player handler to build the weapon panel and labels.
					onSetWeapon(0);
				}

				// Do not open zoom view if we are back from settings menu
				if (mContext.sniperViewActive)
				{
					openZoomView();
				}
			}
		}
	}

	/// <summary>
	/// Creates every widget hidden or in its starting state. Positions set here are overridden by
	/// loadConfig in createLayout. With an MFi controller connected, the touch action buttons start
	/// hidden.
	/// </summary>
	protected void createGameLayout()
	{
		bool lMFiControllerConnected = mPlayerHandler.IsMFiControllerConnected.Get();

		// Default value : put it on when starting up.
		MyUI.gFPSCameraComponent.enabled = true;

		// Show always itemNames
		MyUIPlayerItem.HiddenMode = false;

		GameManager.Manager.mAppManager.Camera.showWeaponCamera();
		GameManager.Manager.mAppManager.PlayerCamera.GetComponent<IOCcam>().ToggleIOC(false);

		float screenRatio = (float)UI.width / (float)UI.height;
		// Picks the scope overlay by aspect ratio. Example: 1024x768 gives 1.33, which is at most
		// 1.5, so sniper_view.png is used; 1920x1080 gives 1.78, so sniper_view_landscape.png is
		// used.
		if (screenRatio <= (3f / 2f))
		{
			mZoomView = UIButton.create(UI.firstToolkit, "sniper_view.png", "sniper_view.png", 0, 0, MAIN_Z + 4);
		}
		else
		{
			mZoomView = UIButton.create(UI.firstToolkit, "sniper_view_landscape.png", "sniper_view_landscape.png", 0, 0, MAIN_Z + 4);
		}
		mZoomView.setSize(UI.width, UI.height);
		mZoomView.hidden = true;

		// Loadout
		int savedLoadoutIndex = mConfig.mSelectedLoadoutIndex;
		for (int i = 0; i < 3; i ++)
		{
			mConfig.mSelectedLoadoutIndex = i;

			// Sprite file names are built from the configured weapon indices plus fixed offsets,
			// so a matching image must exist for every weapon a loadout can hold.
			string primaryWeaponImg = "weapon_hud_" + (mConfig.getPrimaryWeapon() + 1) + ".png";
			string secondaryWeaponImg = "weapon_hud_" + (mConfig.getSecondaryWeapon() + 19 + 1) + ".png";
			string thrownWeaponImg = "weapon_hud_" + 31 + "_" + mConfig.getThrowableWeapon() + ".png";

			mLoadout[i].mMainLoadout = UIButton.create(UI.firstToolkit, "loadout.png", "loadout_press.png", 0, 0, MAIN_Z + 3);
			mLoadout[i].mMainLoadout.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
			mLoadout[i].mMainLoadout.onTouchUpInside += onButtonUp;
			mLoadout[i].mMainLoadout.userData1 = i;

			mLoadout[i].mPrimary = UIButton.create(UI.firstToolkit, primaryWeaponImg, primaryWeaponImg, 0, 0, MAIN_Z + 2);
			mLoadout[i].mPrimary.parentUIObject = mLoadout[i].mMainLoadout;
			mLoadout[i].mPrimary.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
			mLoadout[i].mPrimary.onTouchUpInside += onButtonUp;
			mLoadout[i].mPrimary.positionFromTop(.05f);
			mLoadout[i].mPrimary.userData1 = i;

			mLoadout[i].mSecondary = UIButton.create(UI.firstToolkit, secondaryWeaponImg, secondaryWeaponImg, 0, 0, MAIN_Z + 2);
			mLoadout[i].mSecondary.parentUIObject = mLoadout[i].mMainLoadout;
			mLoadout[i].mSecondary.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
			mLoadout[i].mSecondary.onTouchUpInside += onButtonUp;
			mLoadout[i].mSecondary.positionFromBottomLeft(.05f, .1f);
			mLoadout[i].mSecondary.userData1 = i;

			mLoadout[i].mThrowable = UIButton.create(UI.firstToolkit, thrownWeaponImg, thrownWeaponImg, 0, 0, MAIN_Z + 2);
			mLoadout[i].mThrowable.parentUIObject = mLoadout[i].mMainLoadout;
			mLoadout[i].mThrowable.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
			mLoadout[i].mThrowable.onTouchUpInside += onButtonUp;
			mLoadout[i].mThrowable.positionFromBottomRight(.05f, .1f);
			mLoadout[i].mThrowable.userData1 = i;

			// Cards are spread horizontally at offsets -0.3, 0 and 0.3 for indices 0, 1 and 2. All
			// three stay hidden until onPlayerDead shows them.
			mLoadout[i].mMainLoadout.positionFromBottom(.05f, (i == 0 ? -.3f : (i == 1 ? .0f : .3f)));

			mLoadout[i].mMainLoadout.hidden = true;
			mLoadout[i].mPrimary.hidden = true;
			mLoadout[i].mSecondary.hidden = true;
			mLoadout[i].mThrowable.hidden = true;
		}
		mConfig.mSelectedLoadoutIndex = savedLoadoutIndex;

		mFireButton = UIButton.create(UI.firstToolkit, "bullet.png", "bullet_press.png", 0, 0, MAIN_Z + 3);
		// The fire button's touch area is padded by a fifth of the screen width on each side, much
		// larger than the 20 scaled pixels the other buttons get.
		mFireButton.highlightedTouchOffsets = new UIEdgeOffsets(UI.width / 5);
		mFireButton.onTouchDown += onFireDown;
		mFireButton.onTouchUp += onFireUp;
		// Shown when firing by one button or by two buttons is enabled, unless a controller is
		// connected. Its default size is the raw sprite size, without BUTTON_SIZE_INCREASE.
		mFireButton.hidden = ((!mConfig.mFireWithButton && !mConfig.mFireWith2Buttons) || lMFiControllerConnected);
		mFireDefaultW = mFireButton.width;
		mFireDefaultH = mFireButton.height;
		// A marker is appended to the GameObject name of each action button.
		mFireButton.client.name += "_ACTION_";

		mAimButton = UIButton.create(UI.firstToolkit, "aim.png", "aim_press.png", 0, 0, MAIN_Z + 3);
		mAimButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mAimButton.onTouchDown += onAimDown;
		mAimButton.onTouchUp += onAimUp;
		mAimButton.hidden = lMFiControllerConnected;
		mAimDefaultW = mAimButton.width * BUTTON_SIZE_INCREASE;
		mAimDefaultH = mAimButton.height * BUTTON_SIZE_INCREASE;
		mAimButton.client.name += "_ACTION_";

		mFire2Button = UIButton.create(UI.firstToolkit, "bullet.png", "bullet_press.png", 0, 0, MAIN_Z + 3);
		mFire2Button.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mFire2Button.onTouchDown += onFireDown;
		mFire2Button.onTouchUp += onFireUp;
		mFire2Button.hidden = (!mConfig.mFireWith2Buttons || lMFiControllerConnected);
		mFire2DefaultW = mAimDefaultW * BUTTON_SIZE_INCREASE;
		mFire2DefaultH = mAimDefaultH * BUTTON_SIZE_INCREASE;
		mFire2Button.client.name += "_ACTION_";

		mRunButton = UIButton.create(UI.firstToolkit, "running.png", "running_press.png", 0, 0, MAIN_Z + 3);
		mRunButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mRunButton.onTouchDown += onRunDown;
		mRunButton.onTouchUp += onRunUp;
		mRunButton.hidden = (!mConfig.mRunWithButton || lMFiControllerConnected);
		mRunDefaultW = mRunButton.width * BUTTON_SIZE_INCREASE;
		mRunDefaultH = mRunButton.height * BUTTON_SIZE_INCREASE;
		mRunButton.client.name += "_ACTION_";

		mJumpButton = UIButton.create(UI.firstToolkit, "jump.png", "jump_press.png", 0, 0, MAIN_Z + 3);
		mJumpButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mJumpButton.onTouchDown += onJumpDown;
		mJumpButton.onTouchUp += onJumpUp;
		mJumpButton.hidden = lMFiControllerConnected;
		mJumpDefaultW = mJumpButton.width * BUTTON_SIZE_INCREASE;
		mJumpDefaultH = mJumpButton.height * BUTTON_SIZE_INCREASE;
		mJumpButton.client.name += "_ACTION_";

		// Builds mThrowableButton from the selected loadout's throwable. It must run before any
		// code below or in setDefaultButtonsSizeAndPos3 that uses that button.
		createThrowableSprite(false);

		mJoystickButton = UIButton.create(UI.firstToolkit, "joystick.png", "joystick.png", 0, 0, MAIN_Z + 3);
		mJoystickButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		// The joystick graphic is visible only on the layout screen, and only when the joystick is
		// static or set visible.
		mJoystickButton.hidden = mScreenId != MyUI.SCREEN_LAYOUT ||
								 (!mConfig.mJoystickStatic && !mConfig.mJoystickVisible) ||
								 lMFiControllerConnected; 
		// The joystick's default is twice the fire button's raw sprite size in each dimension.
		mJoystickDefaultW = mFireDefaultW * 2;
		mJoystickDefaultH = mFireDefaultH * 2;
		mJoystickButton.client.name += "_ACTION_";

		mCrouchButton = UIButton.create(UI.firstToolkit, "crouch.png", "crouch_press.png", 0, 0, MAIN_Z + 3);
		mCrouchButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mCrouchButton.onTouchDown += onCrouchDown;
		mCrouchButton.onTouchUp += onCrouchUp;
		mCrouchButton.hidden = lMFiControllerConnected;
		mCrouchDefaultW = mCrouchButton.width * BUTTON_SIZE_INCREASE;
		mCrouchDefaultH = mCrouchButton.height * BUTTON_SIZE_INCREASE;
		mCrouchButton.client.name += "_ACTION_";

		mChatButton = UIButton.create(UI.firstToolkit, "chat.png", "chat_press.png", 0, 0, MAIN_Z + 3);
		mChatButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mChatButton.onTouchUp += onChatUp;
		mChatDefaultW = mChatButton.width * BUTTON_SIZE_INCREASE;
		mChatDefaultH = mChatButton.height * BUTTON_SIZE_INCREASE;

		mSlomoButton = UIToggleButton.create(UI.firstToolkit, "slomo.png", "slomo_press.png", "slomo_press.png", 0, 0, MAIN_Z + 3);
		mSlomoButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mSlomoButton.onToggle += onToggleButtonChange;
		mSlomoButton.selected = false;
		mSlomoDefaultW = mSlomoButton.width * BUTTON_SIZE_INCREASE;
		mSlomoDefaultH = mSlomoButton.height * BUTTON_SIZE_INCREASE;
		mSlomoButton.hidden = mContext.multiplayer || lMFiControllerConnected;
		mSlomoButton.client.name += "_ACTION_";
		
		mSlomoButtonLayout = UIButton.create(UI.firstToolkit, "slomo.png", "slomo_press.png", 0, 0, MAIN_Z + 3);
		mSlomoButtonLayout.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mSlomoButtonLayout.hidden = true;
		mSlomoButtonLayout.client.name += "_ACTION_";

		mRadarButtonLayout = UIButton.create(UI.firstToolkit, "radar.png", "radar.png", 0, 0, MAIN_Z + 3);
		mRadarButtonLayout.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mRadarDefaultW = mRadarButtonLayout.width;
		mRadarDefaultH = mRadarButtonLayout.height;
		mRadarButtonLayout.hidden = true;

		mTurnButton = UIButton.create(UI.firstToolkit, "slomo.png", "slomo_press.png", 0, 0, MAIN_Z + 3);
		mTurnButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mTurnButton.onTouchDown += onTurnDown;
		mTurnButton.onTouchUp += onTurnUp;
		mTurnButton.hidden = true;
		mTurnButton.client.name += "_ACTION_";

		mPauseButton = UIButton.create(UI.firstToolkit, "pause.png", "pause_press.png", 0, 0, MAIN_Z + 3);
		mPauseButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mPauseButton.onTouchUpInside += onButtonUp;
		mPauseButton.positionFromTopLeft(0, 0);
		mPauseButton.setSize(mPauseButton.width, mPauseButton.height);
		mPauseButton.hidden = lMFiControllerConnected;

		mTeamHud = UIButton.create(UI.firstToolkit, "hud_team.png", "hud_team.png", 0, 0, MAIN_Z + 4);
		mTeamHud.positionFromTop(0.015f);
		mTeamHud.hidden = true;

		// mTeamHud1 fills from the left. mTeamHud2 is inversed and anchored to the top right, and
		// it is anchored again after setInversed and on every update in onTeamProgressChanged.
		mTeamHud1 = UIProgressBar.create(UI.firstToolkit, "hud_team_red.png", 0, 0, false, MAIN_Z + 3);
		mTeamHud1.parentUIObject = mTeamHud;
		mTeamHud1.positionFromTopLeft(0, 0);
		mTeamHud1.resizeTextureOnChange = true;
		mTeamHud1.value = 0f;
		mTeamHud1.hidden = true;

		mTeamHud2 = UIProgressBar.create(UI.firstToolkit, "hud_team_black.png", 0, 0, false, MAIN_Z + 2);
		mTeamHud2.parentUIObject = mTeamHud;
		mTeamHud2.positionFromTopRight(0, 0);
		mTeamHud2.resizeTextureOnChange = true;
		mTeamHud2.value = 0f;
		mTeamHud2.setInversed();
		mTeamHud2.positionFromTopRight(0, 0);
		mTeamHud2.hidden = true;

		// MyConfig.GameModesImg is indexed by mContext.gameModeId, so the context must carry a
		// valid mode id when the form is built.
		mGameModeHud = UIButton.create(UI.firstToolkit, MyConfig.GameModesImg[mContext.gameModeId] + "_small.png",
									   		MyConfig.GameModesImg[mContext.gameModeId] + "_small.png", 0, 0, MAIN_Z + 3);
		mGameModeHud.positionFromTopLeft(0.02f, 0.25f);
		mGameModeHud.hidden = !mContext.multiplayer;

		// The main weapon panel reloads when tapped and switches weapons when swiped.
		// mWeaponButton is parented to it with the same handlers, so touches on the weapon image
		// act the same way.
		mMainHud = UIButton.create(UI.firstToolkit, "weapons_hud.png", "weapons_hud.png", 0, 0, MAIN_Z + 3);
		mMainHud.onTouchUpInside += onReloadDown;
		mMainHud.onSwipe += onSwipeWeapon;
		mMainHud.trackSwipe();
		mMainHud.IgnoreSound = true;
		mMainHudDefaultW = mMainHud.width;
		mMainHudDefaultH = mMainHud.height;
		mMainHud.hidden = true;

		// The initial image is replaced in onSetWeapon, which destroys this button and creates one
		// for the current weapon id.
		string weaponImg = "weapon_hud_1.png";
		mWeaponButton = UIButton.create(UI.firstToolkit, weaponImg, weaponImg, 0, 0, MAIN_Z + 2);
		mWeaponButton.parentUIObject = mMainHud;
		mWeaponButton.onTouchUpInside += onReloadDown;
		mWeaponButton.onSwipe += onSwipeWeapon;
		mWeaponButton.trackSwipe();
		mWeaponButton.IgnoreSound = true;
		mWeaponButton.hidden = true;

		mLabelHealth = mTextCreator.addTextInstance("100%", 0, 0, 0.45f, MAIN_Z + 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Top);
		mLabelHealth.parentUIObject = mMainHud;
		float bottomOffset = 0.05f;
		float leftOffset = (1 - (mLabelHealth.width / (HEALTH_HUD_WIDTH * mMainHud.width))) * HEALTH_HUD_WIDTH;
		mLabelHealth.positionFromBottomLeft(bottomOffset, leftOffset);
		mLabelHealth.hidden = true;

		// The initial texts are padded to the same shape updateLabel produces for a one-digit
		// value: four spaces for ammo, two for clip. The label width measured here then matches
		// the right-alignment offset computed below.
		mLabelAmmo = mTextCreator.addTextInstance("    0", 0, 0, 0.45f, MAIN_Z + 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Top);
		mLabelAmmo.parentUIObject = mMainHud;
		bottomOffset = 0.05f;
		leftOffset = (1 - (mLabelAmmo.width / (BULLET_HUD_WIDTH * mMainHud.width))) * BULLET_HUD_WIDTH;
		mLabelAmmo.positionFromBottomLeft(bottomOffset, leftOffset);
		mLabelAmmo.hidden = true;

		mLabelClip = mTextCreator.addTextInstance("  0", 0, 0, 0.45f, MAIN_Z + 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Top);
		mLabelClip.parentUIObject = mMainHud;
		bottomOffset = 0.05f;
		leftOffset = (1 - (mLabelClip.width / (CLIP_HUD_WIDTH * mMainHud.width))) * CLIP_HUD_WIDTH;
		mLabelClip.positionFromBottomLeft(bottomOffset, leftOffset);
		mLabelClip.hidden = true;

		mGameTimeButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z + 3);
		mGameTimeButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mGameTimeButton.onTouchUpInside += onButtonUp;

		// The initial text has the same shape as updateGameTime's "  {0:00}:{1:00}" format.
		mLabelGameTime = mTextCreator.addTextInstance("  00:00", 0, 0, 0.35f, MAIN_Z + 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Top);
		mLabelGameTime.parentUIObject = mGameTimeButton;
		mLabelGameTime.positionCenter();
		mGameTimeButton.positionFromTop(0f);
		mLabelGameTime.hidden = true;
		mGameTimeButton.hidden = true;

		mRoundButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z + 3);
		mRoundButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mRoundButton.onTouchUpInside += onButtonUp;

		mRoundLabel = mTextCreator.addTextInstance("               ", 0, 0, 0.35f, MAIN_Z + 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Top);
		mRoundLabel.parentUIObject = mRoundButton;
		mRoundLabel.positionCenter();
		mRoundButton.positionFromTop(0.013f);
		mRoundLabel.hidden = true;
		mRoundButton.hidden = true;

		mVoiceChatHud = UIButton.create(UI.firstToolkit, "speaker.png", "speaker.png", 0, 0, MAIN_Z + 3);
		mVoiceChatHud.positionFromTopLeft(0.35f, 0.02f);
		mVoiceChatHud.hidden = true;

		mLabelVoiceChat = mTextCreator.addTextInstance(string.Empty, 0, 0, 0.65f, MAIN_Z + 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Top);
		// The voice label's top is 0.4 plus half the height difference between the speaker icon
		// and the label, so the two are vertically centred. Its left is just past the icon.
		// Example: icon 0.05 of the screen height and label 0.03 give a top of 0.41.
		mLabelVoiceChat.positionFromTopLeft((.4f + ((mVoiceChatHud.height / (float)UI.height) - (mLabelVoiceChat.height / (float)UI.height)) / 2), 0.02f + ((mVoiceChatHud.width / (float)UI.width) + .01f));
		mLabelVoiceChat.hidden = true;

		mLabelTextChat = mTextCreator.addTextInstance(string.Empty, 0, 0, 0.65f, MAIN_Z + 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Top);
		mLabelTextChat.positionFromTopLeft(0.35f, 0.02f);
		mLabelTextChat.hidden = true;

		mLabelKillInfo = mTextCreator.addTextInstance(string.Empty, 0, 0, 0.65f, MAIN_Z + 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Top);
		mLabelKillInfo.positionFromTopRight(0.22f, 0.02f);
		mLabelKillInfo.hidden = true;

		// These settings affect text created afterwards through mTextCreator. The two global
		// message labels wrap to the screen width minus 150 scaled pixels.
		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		mTextCreator.lineWrapWidth = (((float)UI.width) - (150 * UI.UIScaleFactor));

		// Black copy drawn one depth step behind the white label. showGlobalMessage offsets it by
		// 0.002 so it reads as a shadow.
		mLabelGlobalMessageBG = mTextCreator.addTextInstance(LanguageManager.GetText("labelRoundProtect") + "                                                                                                     ", 0, 0, 0.85f, MAIN_Z + 3, Color.black, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		mLabelGlobalMessageBG.positionFromCenter(-0.20f, 0f);

		mLabelGlobalMessage = mTextCreator.addTextInstance(LanguageManager.GetText("labelRoundProtect") + "                                                                                                     ", 0, 0, 0.85f, MAIN_Z + 2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		mLabelGlobalMessage.positionFromCenter(-0.20f, 0f);
		mLabelGlobalMessage.hidden = true;
		mLabelGlobalMessageBG.hidden = true;

		mProgress = UIProgressBar.create(UI.firstToolkit, "progressbar.png", 0, 0, MAIN_Z + 3);
		// Centres the progress bar horizontally, taking its width as 350 scaled pixels. Example:
		// scale factor 1 on a 1400 px screen gives (1 - 0.25) / 2 = 0.375.
		float textXDiff = ((1f - (350f * UI.UIScaleFactor) / (float)UI.width) / 2f);
		mProgress.positionFromTopLeft(.25f, textXDiff);
		mProgress.resizeTextureOnChange = true;
		mProgress.value = 0f;
		mProgress.hidden = true;

		// The arrows also route their touches to onButtonUp and are shown only when other code
		// unhides them. onPlayerRespawn hides them again.
		mNextArrowButton = UIButton.create("arrow_right.png", "arrow_right_press.png", 0, 0);
		mNextArrowButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mNextArrowButton.onTouchUpInside += onButtonUp;
		mNextArrowButton.setSize(ARROW_BUTTON_SIZE_RATIO_X * UI.width, ARROW_BUTTON_SIZE_RATIO_Y * UI.height);
		mNextArrowButton.positionFromRight(0);
		mNextArrowButton.userDataExtended = 1;
		mNextArrowButton.hidden = true;

		mPreviousArrowButton = UIButton.create("arrow_left.png", "arrow_left_press.png", 0, 0);
		mPreviousArrowButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPreviousArrowButton.onTouchUpInside += onButtonUp;
		mPreviousArrowButton.setSize(ARROW_BUTTON_SIZE_RATIO_X * UI.width, ARROW_BUTTON_SIZE_RATIO_Y * UI.height);
		mPreviousArrowButton.positionFromLeft(0);
		mPreviousArrowButton.userDataExtended = 1;
		mPreviousArrowButton.hidden = true;

		// Ten crosshair images per colour, one per spread level (CROSS_AIM_LEVEL). They
		// start hidden and fully transparent until showCrossAim sets their alpha.
		for (int i = 0; i < CROSS_AIM_LEVEL; i++)
		{
			mCrossAimButtons[i] = UIButton.create(UI.firstToolkit, ("cross_aim" + i + ".png"), ("cross_aim" + i + ".png"), 0, 0, MAIN_Z + 2);
			mCrossAimButtons[i].setSize(mCrossAimButtons[i].width * 1.5f, mCrossAimButtons[i].height * 1.5f);
			mCrossAimButtons[i].positionCenter();
			mCrossAimButtons[i].setAlpha(0f);
			mCrossAimButtons[i].hidden = true;
		}

		// Red crosshair set, shown instead of the white one while the player aims at a shootable
		// object.
		for (int i = 0; i < CROSS_AIM_LEVEL; i++)
		{
			mCrossAimRedButtons[i] = UIButton.create(UI.firstToolkit, ("cross_aim_red" + i + ".png"), ("cross_aim_red" + i + ".png"), 0, 0, MAIN_Z + 2);
			mCrossAimRedButtons[i].setSize(mCrossAimRedButtons[i].width * 1.5f, mCrossAimRedButtons[i].height * 1.5f);
			mCrossAimRedButtons[i].positionCenter();
			mCrossAimRedButtons[i].setAlpha(0f);
			mCrossAimRedButtons[i].hidden = true;
		}

		// Shown in place of both crosshair sets when the target is out of range.
		mCrossAimOutOfRange = UIButton.create(UI.firstToolkit, ("cross_aim_out_of_range.png"), ("cross_aim_out_of_range.png"), 0, 0, MAIN_Z + 2);
		mCrossAimOutOfRange.positionCenter();
		mCrossAimOutOfRange.hidden = true;
	}

	/// <summary>
	/// Clears the crosshair and timer widgets and unsubscribes from all events before destroy runs,
	/// so no event can reach the form between the two calls.
	/// </summary>
	public override void preDestroy()
	{
		base.preDestroy();

		MyUI.clearPlayerNameInfo();
		MyUI.clearChatInGame();

		processCrossAim(false);
		hideCrossAim();

		mLabelGameTime.hidden = true;
		mGameTimeButton.hidden = true;
		mRoundLabel.hidden = true;
		mRoundButton.hidden = true;

		unregisterEvents();
	}

	/// <summary>
	/// Frees the radar, every widget, the kill-feed sprites still listed and any open dialog. It
	/// expects createGameLayout to have run, since every widget field is dereferenced.
	/// </summary>
	public override void destroy()
	{
		base.destroy();

		mRadar.destroy();
		mConfig.destroy(mRadar);
		mPlayerHandler.Unregister(this);

		mPlayer = null;
		mFpInput = null;
		mPlayerHandler = null;

		mProgress.destroy();
		mProgress = null;
		mFireButton.destroy();
		mFireButton = null;
		mAimButton.destroy();
		mAimButton = null;
		mFire2Button.destroy();
		mFire2Button = null;
		mJoystickButton.destroy();
		mJoystickButton = null;
		mRunButton.destroy();
		mRunButton = null;
		mJumpButton.destroy();
		mJumpButton = null;
		mThrowableButton.destroy();
		mThrowableButton = null;
		mCrouchButton.destroy();
		mCrouchButton = null;
		mChatButton.destroy();
		mChatButton = null;
		mSlomoButton.destroy();
		mSlomoButton = null;
		mSlomoButtonLayout.destroy();
		mSlomoButtonLayout = null;
		mRadarButtonLayout.destroy();
		mRadarButtonLayout = null;
		mPauseButton.destroy();
		mPauseButton = null;
		mTurnButton.destroy();
		mTurnButton = null;
		mLabelGlobalMessage.destroy();
		mLabelGlobalMessage = null;
		mLabelGlobalMessageBG.destroy();
		mLabelGlobalMessageBG = null;
		mZoomView.destroy();
		mZoomView = null;

		for (int i = 0; i < 3; i++)
		{
			mLoadout[i].mPrimary.destroy();
			mLoadout[i].mPrimary = null;
			mLoadout[i].mSecondary.destroy();
			mLoadout[i].mSecondary = null;
			mLoadout[i].mThrowable.destroy();
			mLoadout[i].mThrowable = null;
			mLoadout[i].mMainLoadout.destroy();
			mLoadout[i].mMainLoadout = null;
		}

		mMainHud.destroy();
		mMainHud = null;
		mWeaponButton.destroy();
		mWeaponButton = null;
		mLabelAmmo.destroy();
		mLabelAmmo = null;
		mLabelClip.destroy();
		mLabelClip = null;
		mLabelHealth.destroy();
		mLabelHealth = null;
		mLabelGameTime.destroy();
		mLabelGameTime = null;
		mGameTimeButton.destroy();
		mGameTimeButton = null;
		mRoundLabel.destroy();
		mRoundLabel = null;
		mRoundButton.destroy();
		mRoundButton = null;
		mLabelVoiceChat.destroy();
		mLabelVoiceChat = null;
		mLabelTextChat.destroy();
		mLabelTextChat = null;
		mVoiceChatHud.destroy();
		mVoiceChatHud = null;
		mLabelKillInfo.destroy();
		mLabelKillInfo = null;

		// Only sprites of kill lines not yet expired remain in mKillSpriteTimes; updateGameTime
		// destroys the others as they expire.
		var lKillSpriteKeys = new List<string>(mKillSpriteTimes.Keys);
		foreach (string lKillSpriteId in lKillSpriteKeys)
		{
			mKillSpriteTimes[lKillSpriteId].mWeapon.destroy();
			mKillSpriteTimes[lKillSpriteId].mBG.destroy();
		}

		mTeamHud.destroy();
		mTeamHud = null;
		mTeamHud1.destroy();
		mTeamHud1 = null;
		mTeamHud2.destroy();
		mTeamHud2 = null;
		mGameModeHud.destroy();
		mGameModeHud = null;
		mPreviousArrowButton.destroy();
		mPreviousArrowButton = null;
		mNextArrowButton.destroy();
		mNextArrowButton = null;

		for (int i = 0; i < CROSS_AIM_LEVEL; i++)
		{
			mCrossAimButtons[i].destroy();
			mCrossAimButtons[i] = null;
			mCrossAimRedButtons[i].destroy();
			mCrossAimRedButtons[i] = null;
		}
		mCrossAimOutOfRange.destroy();
		mCrossAimOutOfRange = null;

		if (mInGameDlg != null)
		{
			mInGameDlg.destroy();
			mInGameDlg = null;
		}

		if (mSinglePlayerScore != null)
		{
			mSinglePlayerScore.destroy();
			mSinglePlayerScore = null;
		}

		MyUI.clearPlayerNameInfo();
		MyUI.clearPlayerLoginInfo();
	}

	/// <summary>
	/// Steps the alpha of every HUD widget by ALPHA_STEP up or down. With a controller connected
	/// the touch buttons are skipped. The joystick is stepped only on the layout screen and the
	/// radar only off it. Kill-feed sprites and crosshairs are left alone here, unlike
	/// setWidgetsAlpha.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}

		bool lMFiControllerConnected = mPlayerHandler.IsMFiControllerConnected.Get();

		base.updateWidgetsAlpha(aDecrease);

		if (mScreenId != MyUI.SCREEN_LAYOUT)
		{
			mRadar.updateWidgetsAlpha(aDecrease);
		}

		if (mInGameDlg != null)
		{
			mInGameDlg.updateWidgetsAlpha(aDecrease);
		}

		if (mSinglePlayerScore != null)
		{
			mSinglePlayerScore.updateWidgetsAlpha(aDecrease);
		}

		if (aDecrease)
		{
			if (!lMFiControllerConnected)
			{
				mFireButton.decreaseAlpha(ALPHA_STEP);
				mAimButton.decreaseAlpha(ALPHA_STEP);
				mFire2Button.decreaseAlpha(ALPHA_STEP);
				if (mScreenId == MyUI.SCREEN_LAYOUT)
				{
					mJoystickButton.decreaseAlpha(ALPHA_STEP);
				}
				mRunButton.decreaseAlpha(ALPHA_STEP);
				mJumpButton.decreaseAlpha(ALPHA_STEP);
				mThrowableButton.decreaseAlpha(ALPHA_STEP);
				mCrouchButton.decreaseAlpha(ALPHA_STEP);
				mChatButton.decreaseAlpha(ALPHA_STEP);
				mSlomoButton.decreaseAlpha(ALPHA_STEP);
				mSlomoButtonLayout.decreaseAlpha(ALPHA_STEP);
				mRadarButtonLayout.decreaseAlpha(ALPHA_STEP);
				mPauseButton.decreaseAlpha(ALPHA_STEP);
				mTurnButton.decreaseAlpha(ALPHA_STEP);
			}
			mMainHud.decreaseAlpha(ALPHA_STEP);
			mWeaponButton.decreaseAlpha(ALPHA_STEP);
			mLabelAmmo.decreaseAlpha(ALPHA_STEP);
			mLabelClip.decreaseAlpha(ALPHA_STEP);
			mLabelHealth.decreaseAlpha(ALPHA_STEP);
			mLabelGameTime.decreaseAlpha(ALPHA_STEP);
			mRoundLabel.decreaseAlpha(ALPHA_STEP);
			mLabelVoiceChat.decreaseAlpha(ALPHA_STEP);
			mLabelTextChat.decreaseAlpha(ALPHA_STEP);
			mVoiceChatHud.decreaseAlpha(ALPHA_STEP);
			mLabelKillInfo.decreaseAlpha(ALPHA_STEP);
			mTeamHud.decreaseAlpha(ALPHA_STEP);
			mTeamHud1.decreaseAlpha(ALPHA_STEP);
			mTeamHud2.decreaseAlpha(ALPHA_STEP);
			mGameModeHud.decreaseAlpha(ALPHA_STEP);
			mLabelGlobalMessage.decreaseAlpha(ALPHA_STEP);
			mLabelGlobalMessageBG.decreaseAlpha(ALPHA_STEP);
			mPreviousArrowButton.decreaseAlpha(ALPHA_STEP);
			mNextArrowButton.decreaseAlpha(ALPHA_STEP);
		}
		else
		{
			if (!lMFiControllerConnected)
			{
				mFireButton.increaseAlpha(ALPHA_STEP);
				mAimButton.increaseAlpha(ALPHA_STEP);
				mFire2Button.increaseAlpha(ALPHA_STEP);
				if (mScreenId == MyUI.SCREEN_LAYOUT)
				{
					mJoystickButton.increaseAlpha(ALPHA_STEP);
				}
				mRunButton.increaseAlpha(ALPHA_STEP);
				mJumpButton.increaseAlpha(ALPHA_STEP);
				mThrowableButton.increaseAlpha(ALPHA_STEP);
				mCrouchButton.increaseAlpha(ALPHA_STEP);
				mChatButton.increaseAlpha(ALPHA_STEP);
				mSlomoButton.increaseAlpha(ALPHA_STEP);
				mSlomoButtonLayout.increaseAlpha(ALPHA_STEP);
				mRadarButtonLayout.increaseAlpha(ALPHA_STEP);
				mPauseButton.increaseAlpha(ALPHA_STEP);
				mTurnButton.increaseAlpha(ALPHA_STEP);
			}
			mMainHud.increaseAlpha(ALPHA_STEP);
			mWeaponButton.increaseAlpha(ALPHA_STEP);
			mLabelAmmo.increaseAlpha(ALPHA_STEP);
			mLabelClip.increaseAlpha(ALPHA_STEP);
			mLabelHealth.increaseAlpha(ALPHA_STEP);
			mLabelGameTime.increaseAlpha(ALPHA_STEP);
			mRoundLabel.increaseAlpha(ALPHA_STEP);
			mLabelVoiceChat.increaseAlpha(ALPHA_STEP);
			mLabelTextChat.increaseAlpha(ALPHA_STEP);
			mVoiceChatHud.increaseAlpha(ALPHA_STEP);
			mLabelKillInfo.increaseAlpha(ALPHA_STEP);
			mTeamHud.increaseAlpha(ALPHA_STEP);
			mTeamHud1.increaseAlpha(ALPHA_STEP);
			mTeamHud2.increaseAlpha(ALPHA_STEP);
			mGameModeHud.increaseAlpha(ALPHA_STEP);
			mLabelGlobalMessage.increaseAlpha(ALPHA_STEP);
			mLabelGlobalMessageBG.increaseAlpha(ALPHA_STEP);
			mPreviousArrowButton.increaseAlpha(ALPHA_STEP);
			mNextArrowButton.increaseAlpha(ALPHA_STEP);
		}
	}

	/// <summary>
	/// Sets one absolute alpha on every HUD widget, with the same controller, joystick and radar
	/// rules as updateWidgetsAlpha. It also covers kill-feed sprites and crosshairs.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage)
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}

		bool lMFiControllerConnected = mPlayerHandler.IsMFiControllerConnected.Get();

		base.setWidgetsAlpha(aPercentage);

		if (mScreenId != MyUI.SCREEN_LAYOUT)
		{
			mRadar.setWidgetsAlpha(aPercentage);
		}

		if (mInGameDlg != null)
		{
			mInGameDlg.setWidgetsAlpha(aPercentage);
		}

		if (mSinglePlayerScore != null)
		{
			mSinglePlayerScore.setWidgetsAlpha(aPercentage);
		}

		if (!lMFiControllerConnected)
		{
			mFireButton.setAlpha(aPercentage);
			mAimButton.setAlpha(aPercentage);
			mFire2Button.setAlpha(aPercentage);
			if (mScreenId == MyUI.SCREEN_LAYOUT)
			{
				mJoystickButton.setAlpha(aPercentage);
			}
			mRunButton.setAlpha(aPercentage);
			mJumpButton.setAlpha(aPercentage);
			mThrowableButton.setAlpha(aPercentage);
			mCrouchButton.setAlpha(aPercentage);
			mChatButton.setAlpha(aPercentage);
			mSlomoButton.setAlpha(aPercentage);
			mSlomoButtonLayout.setAlpha(aPercentage);
			mRadarButtonLayout.setAlpha(aPercentage);
			mPauseButton.setAlpha(aPercentage);
			mTurnButton.setAlpha(aPercentage);
		}
		mMainHud.setAlpha(aPercentage);
		mWeaponButton.setAlpha(aPercentage);
		mLabelAmmo.setAlpha(aPercentage);
		mLabelClip.setAlpha(aPercentage);
		mLabelHealth.setAlpha(aPercentage);
		// While the player is dead, the timer and round labels keep their current alpha.
		if (!mPlayerHandler.Dead.Active)
		{
			mLabelGameTime.setAlpha(aPercentage);
			mRoundLabel.setAlpha(aPercentage);
		}
		mLabelVoiceChat.setAlpha(aPercentage);
		mLabelTextChat.setAlpha(aPercentage);
		mVoiceChatHud.setAlpha(aPercentage);
		mLabelKillInfo.setAlpha(aPercentage);

		var lKillSpriteKeys = new List<string>(mKillSpriteTimes.Keys);
		foreach (string lKillSpriteId in lKillSpriteKeys)
		{
			mKillSpriteTimes[lKillSpriteId].mWeapon.setAlpha(aPercentage);
			mKillSpriteTimes[lKillSpriteId].mBG.setAlpha(aPercentage);
		}

		mTeamHud.setAlpha(aPercentage);
		mTeamHud1.setAlpha(aPercentage);
		mTeamHud2.setAlpha(aPercentage);
		mGameModeHud.setAlpha(aPercentage);
		mLabelGlobalMessage.setAlpha(aPercentage);
		mLabelGlobalMessageBG.setAlpha(aPercentage);
		mPreviousArrowButton.setAlpha(aPercentage);
		mNextArrowButton.setAlpha(aPercentage);

		// Cross aim is fully opaque with the standard HUD transparency
		float lCrossAimAlpha = (aPercentage == mConfig.mHUDTransparency) ? 1f : aPercentage;
		for (int i = 0; i < CROSS_AIM_LEVEL; i++)
		{
			mCrossAimButtons[i].setAlpha(lCrossAimAlpha);
		}
		for (int i = 0; i < CROSS_AIM_LEVEL; i++)
		{
			mCrossAimRedButtons[i].setAlpha(lCrossAimAlpha);
		}
		mCrossAimOutOfRange.setAlpha(lCrossAimAlpha);
	}

	/// <summary>
	/// The slomo flag itself is not read. The background sound is refreshed 0.2 s later, once the
	/// state change has been applied elsewhere.
	/// </summary>
	void onSlomoChanged(bool aSlomoActive)
	{
		vp_Timer.In(0.2f, delegate ()
		{
			GameManager.Manager.mAppManager.refreshBGSound();
		});
	}

	/// <summary>
	/// The argument is unused: updateActionButtonsVisibility reads the controller state itself and
	/// hides or shows the touch buttons accordingly.
	/// </summary>
	void onMFiControllerChanged(bool aMFiConnected)
	{
		updateActionButtonsVisibility(true);
	}

	void onTeamProgressChanged(float aProg1, float aProg2)
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}

		// The team bars appear only in team games and only while the local player is alive. The
		// new progress values are applied in that case only.
		if (GameManager.Manager.matchmaking.controller.isTeamGame() &&
		    !mPlayerHandler.Dead.Active)
		{
			mTeamHud.hidden = false;
			mTeamHud1.hidden = false;
			mTeamHud2.hidden = false;

			mTeamHud1.value = aProg1;
			mTeamHud2.value = aProg2;
			mTeamHud2.positionFromTopRight(0, 0);
		}
	}

	/// <summary>
	/// Sets the global flag that createThrowableSprite and both visibility methods consult to keep
	/// the throwable button hidden. onPlayerKilled clears it when the local player dies.
	/// </summary>
	void onEmptyGrenade()
	{
		mThrowableButton.hidden = true;
		GameManager.Manager.ThrowableAmmoEmpty = true;
	}

	void onBombDefusing(bool aDefusing, float aProgress)
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}

		// While defusing, the bar follows the reported progress and hides itself once the value
		// reaches 1. Interrupted defusing resets it to 0 and hides it.
		if (aDefusing)
		{
			mProgress.hidden = false;
			mProgress.value = aProgress;
			if (mProgress.value >= 1f)
			{
				mProgress.hidden = true;
			}
		}
		else
		{
			mProgress.value = 0f;
			mProgress.hidden = true;
			GameManager.debugLog("Bomb has failed to be defused!");
		}
	}

	void onBombStateChanged(string aPlayername, bool aPlanted, int aTargetIdx)
	{
		GameManager.debugLog("onBombStateChanged(): " + aPlayername + " planted/defuse " + aPlanted);

		// Acts only in game mode 5. It closes any open score dialog and shows the planted or
		// defused message for four updateGameTime calls.
		if (GameManager.Manager.gameInfo.gameModeId == 5)
		{
			// Destroy dialog if opened
			if (mInGameDlg != null)
			{
				mInGameDlg.destroy();
				mInGameDlg = null;
			}

			showGlobalMessage(aPlanted ? LanguageManager.GetText("labelBombPlanted") : LanguageManager.GetText("labelBombDefused"), -0.15f, 0, 4);
		}
	}

	/// <summary>
	/// Shows aText on the white label and on its black shadow, which is shifted by +0.002 on x and
	/// -0.002 on y. updateGameTime hides both once the countdown reaches zero or below. Example:
	/// aVisibilityTime 0, as passed by onRoundEndStarts, goes to -1 on the next call, which hides
	/// the message.
	/// </summary>
	void showGlobalMessage(string aText, float aX, float aY, int aVisibilityTime)
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}

		mGlobalMessageSecondRemaining = aVisibilityTime;
		mLabelGlobalMessageBG.hidden = false;
		mLabelGlobalMessageBG.text = aText;
		mLabelGlobalMessageBG.positionFromCenter(aX + (0.002f), aY - (0.002f));
		mLabelGlobalMessageBG.setAlpha(mConfig.mHUDTransparency);

		mLabelGlobalMessage.hidden = false;
		mLabelGlobalMessage.text = aText;
		mLabelGlobalMessage.positionFromCenter(aX, aY);
		mLabelGlobalMessage.setAlpha(mConfig.mHUDTransparency);
	}

	void onChatReceived(string aPlayername, string aMsg)
	{
		// MyUI gets the chat label's position with y negated. removeChatLine takes no id, so
		// expiry depends on there being one MyUI line for each entry added here.
		MyUI.addChatLine(aPlayername, aMsg, new Rect(mLabelTextChat.position.x, -mLabelTextChat.position.y, 0, 0));
		mChatLineTimes.Add(mChatLineId.ToString(), CHAT_INFO_VISIBILITY_TIME);
		mChatLineId += 1;
	}

	void onPlayerStateChanged(string aPlayername, bool aJoined)
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}

		// The "u" key is shared with the voice chat display, so a join or leave notice replaces
		// any speaker name shown. The notice is removed after four updateGameTime calls.
		MyUI.setPlayerLoginInfo("u", string.Format(LanguageManager.GetText(aJoined ? "labelJoined" : "labelLeft"), aPlayername), new Rect(mLabelVoiceChat.position.x, -mLabelVoiceChat.position.y, (UI.width / 2), mLabelVoiceChat.height));
		MyUI.showPlayerNameInGame();
		mPlayersMessageSecondRemaining = 4;
	}

	void onHotJoinTooLate()
	{
		GameManager.debugLog("onHotJoinTooLate(): BEGIN");
		// Leaves the match: mainui is loaded with a context that navigates to the match creation
		// screen with multiplayer off.
		MyUIContext myUIContext = new MyUIContext();
		// The player goes back to the match creation screen, with multiplayer off.
		myUIContext.screenIdToNavigate = MyUI.SCREEN_MPMATCH_CREATE;
		myUIContext.multiplayer = false;
		myUIContext.matchRunning = true;
		MyUIGameInfo gameInfo = new MyUIGameInfo();
		gameInfo.levelName = "mainui";
		gameInfo.context = myUIContext;
		loadGame(gameInfo);
	}

	void onSpeakerOwnerChanged(string aPlayername, bool aAcquired)
	{
		GameManager.debugLog("onSpeakerOwnerChanged(): speaker = " + aPlayername + ", acquired = " + aAcquired);
		// The name is kept only on acquire, so onSpeakerOwnerSpeakingChanged shows the last player
		// who acquired the speaker. The name and icon are shown only when that player is local.
		if (aAcquired)
		{
			mVoicePlayerName = aPlayername;
		}

		if (GameManager.Manager.IsLocalPlayer(aPlayername))
		{
			if (aAcquired)
			{
				MyUI.setPlayerLoginInfo("u", aPlayername, new Rect(mLabelVoiceChat.position.x, -mLabelVoiceChat.position.y, mLabelVoiceChat.width, mLabelVoiceChat.height));
				MyUI.showPlayerNameInGame();
			}
			else
			{
				MyUI.removePlayerLoginInfo("u");
			}

			mVoiceChatHud.hidden = !aAcquired;
		}
	}

	/// <summary>
	/// Shows mVoicePlayerName and the speaker icon while speech is active and removes both when it
	/// stops.
	/// </summary>
	void onSpeakerOwnerSpeakingChanged(bool aStarting)
	{
		if (aStarting)
		{
			MyUI.setPlayerLoginInfo("u", mVoicePlayerName, new Rect(mLabelVoiceChat.position.x, -mLabelVoiceChat.position.y, mLabelVoiceChat.width, mLabelVoiceChat.height));
			MyUI.showPlayerNameInGame();
		}
		else
		{
			MyUI.removePlayerLoginInfo("u");
		}

		mVoiceChatHud.hidden = !aStarting;
	}

	void onPlayerKilled(string aKillerPlayer, string aKilledPlayer, int aWeaponID)
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}

		GameManager.debugLog("onPlayerKilled(): " + aKilledPlayer + " has been killed by " + aKillerPlayer + " (wid: " + aWeaponID + ")");
		// A suicide is detected by equal killer and victim names. It still plays the broadcast
		// sound and camera logic but adds no kill-feed line.
		bool lSuicide = aKillerPlayer.Equals(aKilledPlayer);

		// The death broadcast sound plays only in multiplayer matches that do not allow respawn.
		if (mContext.multiplayer &&
			GameManager.Manager.IsMPGameRunning() &&
			!GameManager.Manager.matchmaking.controller.isRespawnAllowed())
		{
			GameManager.Manager.mAppManager.playSound(GameManager.Manager.DeathBroadCastSound, false);
		}

		if (GameManager.Manager.IsLocalPlayer(aKilledPlayer))
		{
			GameManager.Manager.ThrowableAmmoEmpty = false;

			// The killer's EnemyCam child is shown to the dead local player. If the killer has
			// none, the first object tagged Enemy is used. The camera is disabled then enabled
			// after its clear flags change.
			mEnemyCam = MyConfig.getChildGameObject(GameManager.Manager.getEnemyForPlayer(aKillerPlayer), "EnemyCam");
			if (mEnemyCam == null)
			{
				mEnemyCam = MyConfig.getChildGameObject(GameObject.FindWithTag("Enemy"), "EnemyCam");
			}

			if (mEnemyCam != null)
			{
				Camera lCam = mEnemyCam.GetComponent<Camera>();
				EdgeDetectionColor lEdge = mEnemyCam.GetComponent<EdgeDetectionColor>();

				lCam.clearFlags = CameraClearFlags.Skybox;
				lCam.enabled = false;
				lCam.enabled = true;

				// System should be activated only when local player is dead
				GameManager.Manager.mAppManager.PlayerCamera.GetComponent<IOCcam>().ToggleIOC(true);

				GameManager.debugLog("onPlayerKilled(): " + aKillerPlayer + " camera shown");
			}
		}

		if (!lSuicide)
		{
			// One id keys the MyUI line, the countdown and the sprite pair. The background is
			// highlighted when the local player is the killer or the victim.
			MyUI.addKillLine(aKillerPlayer, aKilledPlayer, mKillLineId, new Rect(mLabelKillInfo.position.x, -mLabelKillInfo.position.y, 0, 0));
			mKillLineTimes.Add(mKillLineId.ToString(), KILLFEED_VISIBILITY_TIME);
			mKillSpriteTimes.Add(mKillLineId.ToString(), createKillSprite(aWeaponID, (GameManager.Manager.IsLocalPlayer(aKilledPlayer) || GameManager.Manager.IsLocalPlayer(aKillerPlayer))));
			mKillLineId += 1;
		}
	}

	/// <summary>
	/// Places the kill-feed sprite of line aId at (x, -y): the weapon icon when aBG is false, the
	/// background otherwise. The background stretches to 10 px short of the screen's right edge;
	/// example: x 1500 on a 1920 px screen gives a width of 410. An id no longer in
	/// mKillSpriteTimes throws on lookup, and the empty catch turns the call into a no-op.
	/// </summary>
	public override void updateKillInfo(int aId, float x, float y, bool aBG)
	{
		try
		{
			if (!aBG)
			{
				mKillSpriteTimes[aId.ToString()].mWeapon.hidden = false;
				mKillSpriteTimes[aId.ToString()].mWeapon.setAlpha(mConfig.mHUDTransparency);
				mKillSpriteTimes[aId.ToString()].mWeapon.position = new Vector3(x, -y, mKillSpriteTimes[aId.ToString()].mWeapon.position.z);
			}
			else
			{
				mKillSpriteTimes[aId.ToString()].mBG.hidden = false;
				mKillSpriteTimes[aId.ToString()].mBG.setSize(UI.width - x - 10, mKillSpriteTimes[aId.ToString()].mBG.height);
				mKillSpriteTimes[aId.ToString()].mBG.setAlpha(mConfig.mHUDTransparency);
				mKillSpriteTimes[aId.ToString()].mBG.position = new Vector3(x, -y, mKillSpriteTimes[aId.ToString()].mBG.position.z);
			}
		}
		catch (Exception) 
		{			
		}
	}

	/// <summary>
	/// Creates both kill-feed sprites hidden. updateKillInfo reveals and positions them. The weapon
	/// image name comes straight from the weapon id, so a killfeed sprite must exist for each id
	/// reported.
	/// </summary>
	KillFeed createKillSprite(int aWeaponID, bool aLocalPlayerAffected)
	{
		KillFeed lKillSprite = new KillFeed();

		string weaponImage = "weapon_killfeed_" + aWeaponID + ".png";
		string bgImage = aLocalPlayerAffected ? "killfeed_bg_selected.png" : "killfeed_bg.png";
		lKillSprite.mBG = UIButton.create(UI.firstToolkit, bgImage, bgImage, 0, 0, MAIN_Z + 3);
		lKillSprite.mBG.hidden = true;
		lKillSprite.mWeapon = UIButton.create(UI.firstToolkit, weaponImage, weaponImage, 0, 0, MAIN_Z + 2);
		lKillSprite.mWeapon.hidden = true;

		return lKillSprite;
	}

	/// <summary>
	/// Rebuilds mThrowableButton for the selected loadout's throwable: index 0 and 1 pick their own
	/// images and any other value the frag image. userData1 stores the index for onThrowableDown.
	/// The button starts hidden when aLoadout is true, as when a loadout is picked while dead,
	/// until the next visibility update.
	/// </summary>
	void createThrowableSprite(bool aLoadout)
	{
		if (mThrowableButton != null)
		{
			mThrowableButton.destroy();
		}

		bool lMFiControllerConnected = mPlayerHandler.IsMFiControllerConnected.Get();
		int weapon = mConfig.getThrowableWeapon();
		string picture = (weapon == 0 ? "grenade_flash" : (weapon == 1 ? "grenade_smoke" : "grenade_frag"));
		mThrowableButton = UIButton.create(UI.firstToolkit, picture + ".png", picture + "_press.png", 0, 0, MAIN_Z + 3);
		mThrowableButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(20 * UI.UIScaleFactor));
		mThrowableButton.onTouchDown += onThrowableDown;
		mThrowableButton.onTouchUp += onThrowableUp;
		mThrowableButton.hidden = (lMFiControllerConnected || aLoadout || GameManager.Manager.ThrowableAmmoEmpty);
		mThrowableDefaultW = mThrowableButton.width * BUTTON_SIZE_INCREASE;
		mThrowableDefaultH = mThrowableButton.height * BUTTON_SIZE_INCREASE;
		mThrowableButton.client.name += "_ACTION_";

		mThrowableButton.userData1 = weapon;
	}

	/// <summary>
	/// Called on each match time notification. It drives the timer text, the round label and every
	/// countdown in the form. Example: 125.7 remaining gives min 2 and sec 5, shown as "  02:05".
	/// </summary>
	void updateGameTime(float aRemainingTime)
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}

		int min = (int)(aRemainingTime / 60);
		int sec = (int)(aRemainingTime % 60);

		try
		{
			// The first notification while the timer is hidden reveals it when the player is
			// alive, and the round label in modes 4 and 5. It also calls onTeamProgressChanged
			// with zeros, which shows the team bars in team games.
			if (mLabelGameTime.hidden)
			{
				if (!mPlayerHandler.Dead.Active)
				{
					mLabelGameTime.hidden = false;
					mGameTimeButton.hidden = false;

					if (GameManager.Manager.gameInfo.gameModeId == 5 ||
						GameManager.Manager.gameInfo.gameModeId == 4)
					{
						mRoundLabel.hidden = false;
						mRoundButton.hidden = false;
					}
				}

				// Normally used if the new is played during a game where team is used
				onTeamProgressChanged(0f, 0f);
			}

			// Fires for any remaining time from 59 up to just under 60. The follow-up sound 1.7 s
			// later is chosen 50/50, since Random.Range with ints excludes the upper bound 2.
			if (min == 0 && sec == 59)
			{
				GameManager.Manager.mAppManager.playSound(GameManager.Manager.OneMinuteLeftSound, false);
				vp_Timer.In(1.7f, delegate ()
				{
					if (UnityEngine.Random.Range(0, 2) == 0)
					{
						GameManager.Manager.mAppManager.playSound(GameManager.Manager.GogogoSound, false);
					}
					else
					{
						GameManager.Manager.mAppManager.playSound(GameManager.Manager.ComeOnSound, false);
					}
				});
			}

			mLabelGameTime.text = string.Format("  {0:00}:{1:00}", min, sec);
			if (GameManager.Manager.gameInfo.gameModeId == 5)
			{ // BOMB
				mRoundLabel.text = GameManager.Manager.matchmaking.controller.isLocalPlayerProtecting() ? LanguageManager.GetText("labelTerrorist") : LanguageManager.GetText("labelPolice");
			}
			else if (GameManager.Manager.gameInfo.gameModeId == 4)
			{ // HUNT
				mRoundLabel.text = GameManager.Manager.matchmaking.controller.isLocalPlayerProtecting() ? LanguageManager.GetText("labelProtectors") : LanguageManager.GetText("labelHunters");
				mRadar.refreshWolfState(false);
			}

			mGlobalMessageSecondRemaining--;
			if (mGlobalMessageSecondRemaining <= 0)
			{
				mLabelGlobalMessage.hidden = true;
				mLabelGlobalMessageBG.hidden = true;
			}

			mPlayersMessageSecondRemaining--;
			if (mPlayersMessageSecondRemaining <= 0)
			{
				MyUI.removePlayerLoginInfo("u");
			}

			//Update Chat display
			var lChatLineKeys = new List<string>(mChatLineTimes.Keys);
			for (int i=0; i<lChatLineKeys.Count; i++)
			{
				string lChatLineId = lChatLineKeys[i];
				int lChatLineTime = mChatLineTimes[lChatLineId];
				lChatLineTime--;

				if (lChatLineTime <= 0)
				{ // destroy
					mChatLineTimes.Remove(lChatLineId);
					MyUI.removeChatLine();
				}
				else 
				{ // resynch second left
					mChatLineTimes[lChatLineId] = lChatLineTime;
				}
			}

			//Update Kill Info display
			lChatLineKeys = new List<string>(mKillLineTimes.Keys);
			for (int i = 0; i < lChatLineKeys.Count; i++)
			{
				string lKillLineId = lChatLineKeys[i];
				int lKillLineTime = mKillLineTimes[lKillLineId];
				lKillLineTime--;

				if (lKillLineTime <= 0)
				{ // destroy
					mKillLineTimes.Remove(lKillLineId);
					if (mKillSpriteTimes.ContainsKey(lKillLineId))
					{
						mKillSpriteTimes[lKillLineId].mWeapon.destroy();
						mKillSpriteTimes[lKillLineId].mBG.destroy();
						mKillSpriteTimes.Remove(lKillLineId);
					}
					MyUI.removeKillLine();
				}
				else
				{ // resynch second left
					mKillLineTimes[lKillLineId] = lKillLineTime;
				}
			}
		}
		catch (System.Exception lExcep)
		{
			GameManager.Manager.reportExceptionDetected("updateGameTime(): EXCEPTION " + lExcep);
		}
	}

	/// <summary>
	/// aCrossAimValue picks one crosshair level. The red set is used when aiming at something
	/// shootable, and the out-of-range image replaces both when the target is too far. The value is
	/// passed to the weapon's projectile spread even while the crosshair is hidden.
	/// </summary>
	public override void updateCrossAim(int aCrossAimValue)
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}

		bool lAimingShootableObject = GameManager.Manager.mAppManager.PlayerEventHandler.AimingShootableObject.Get();
		bool lAimAtTooFar = GameManager.Manager.mAppManager.PlayerEventHandler.AimingShootableOutOfRange.Get();

		if (!lAimAtTooFar)
		{
			mCrossAimOutOfRange.hidden = true;
			for (int i = 0; i < CROSS_AIM_LEVEL; i++)
			{
				if (lAimingShootableObject)
				{
					mCrossAimRedButtons[i].hidden = (i != aCrossAimValue);
					mCrossAimButtons[i].hidden = true;
				}
				else
				{
					mCrossAimButtons[i].hidden = (i != aCrossAimValue);
					mCrossAimRedButtons[i].hidden = true;
				}
			}
		}
		else
		{
			hideCrossAim();
			mCrossAimOutOfRange.hidden = false;
		}

		vp_FPWeaponShooter lWeaponShooter = mPlayer.GetComponentInChildren<vp_FPWeaponShooter>();

		if (lWeaponShooter != null)
		{
			lWeaponShooter.updateProjectileSpread(aCrossAimValue);
		}

		// For a strong sniper weapon everything just shown is hidden again, so no crosshair
		// appears with it.
		if(mConfig.isCurrentWeaponStrongSniper())
		{
			processCrossAim(false);
			hideCrossAim();
		}
	}

	void hideCrossAim()
	{
		for (int i = 0; i < CROSS_AIM_LEVEL; i++)
		{
			mCrossAimButtons[i].hidden = true;
			mCrossAimRedButtons[i].hidden = true;
		}
		mCrossAimOutOfRange.hidden = true;
	}

	/// <summary>
	/// Resets HUD transparency to 0.7 and every button to its default size and a
	/// handedness-dependent position: left-handed mirrors fire, aim, jump, slomo and turn to the
	/// left and crouch to the right. It finishes with the three group resets, which each
	/// loadConfigN also uses alone when its own file fails.
	/// </summary>
	protected void setDefaultButtonsSizeAndPos()
	{
		mConfig.mHUDTransparency = 0.7f;
		mFireButton.setSize(mFireDefaultW, mFireDefaultH);
		mAimButton.setSize(mAimDefaultW, mAimDefaultH);
		mJumpButton.setSize(mJumpDefaultW, mJumpDefaultH);
		mCrouchButton.setSize(mCrouchDefaultW, mCrouchDefaultH);
		mSlomoButton.setSize(mSlomoDefaultW, mSlomoDefaultH);
		mSlomoButtonLayout.setSize(mSlomoDefaultW, mSlomoDefaultH);
		mTurnButton.setSize(mSlomoDefaultW, mSlomoDefaultH);

		if (mConfig.mLeftHanded)
		{
			mFireButton.positionFromBottomLeft(0.1f, 0.1f);
			mAimButton.positionFromBottomLeft(0.02f, 0.02f);
			mJumpButton.positionFromBottomLeft(0.3f, 0.01f);
			mCrouchButton.positionFromBottomRight(0.01f, 0.3f);
			
			mSlomoButton.positionFromBottomLeft(0.6f, 0.01f);
			mSlomoButtonLayout.positionFromBottomLeft(0.6f, 0.01f);
			mTurnButton.positionFromBottomLeft(0.03f, 0.1f);
		}
		else
		{
			mFireButton.positionFromBottomRight(0.1f, 0.1f);
			mAimButton.positionFromBottomRight(0.02f, 0.02f);
			mJumpButton.positionFromBottomRight(0.3f, 0.01f);
			mCrouchButton.positionFromBottomLeft(0.01f, 0.3f);

			mSlomoButton.positionFromBottomRight(0.6f, 0.01f);
			mSlomoButtonLayout.positionFromBottomRight(0.6f, 0.01f);
			mTurnButton.positionFromBottomRight(0.03f, 0.1f);
		}

		setDefaultButtonsSizeAndPos1();
		setDefaultButtonsSizeAndPos2();
		setDefaultButtonsSizeAndPos3();
	}

	/// <summary>
	/// Default for the chat button only, the group stored in LayoutConfig1.txt.
	/// </summary>
	protected void setDefaultButtonsSizeAndPos1()
	{
		mChatButton.setSize(mChatDefaultW, mChatDefaultH);
		
		if (mConfig.mLeftHanded)
		{
			mChatButton.positionFromTopRight(0.2f, 0.02f);
		}
		else
		{
			mChatButton.positionFromTopLeft(0.2f, 0.02f);
		}
	}

	/// <summary>
	/// Default for the main weapon panel only, the group stored in LayoutConfig2.txt.
	/// </summary>
	protected void setDefaultButtonsSizeAndPos2()
	{
		mMainHud.setSize(mMainHudDefaultW, mMainHudDefaultH);
  
		if (mConfig.mLeftHanded)
		{
			mMainHud.positionFromTopLeft(0.01f, 0.01f);
		}
		else
		{
			mMainHud.positionFromTopRight(0.01f, 0.01f);
		}
	}

	/// <summary>
	/// Defaults for the group stored in LayoutConfig3.txt: throwable, fire2, run, joystick and
	/// radar layout button.
	/// </summary>
	protected void setDefaultButtonsSizeAndPos3()
	{
		mThrowableButton.setSize(mThrowableDefaultW, mThrowableDefaultH);
		mFire2Button.setSize(mFire2DefaultW, mFire2DefaultH);
		mRunButton.setSize(mRunDefaultW, mRunDefaultH);
		mJoystickButton.setSize(mJoystickDefaultW, mJoystickDefaultH);
		mRadarButtonLayout.setSize(mRadarDefaultW, mRadarDefaultH);

		if (mConfig.mLeftHanded)
		{
			mThrowableButton.positionFromBottomLeft(0.6f, 0.1f);
			mFire2Button.positionFromTopRight(0.3f, 0.15f);
			mJoystickButton.positionFromBottomRight(0.05f, 0.05f);
			mRunButton.positionFromBottomLeft(0.04f, 0.4f);
			mRadarButtonLayout.positionFromTopRight(0.01f, 0.1f);
		}
		else
		{
			mThrowableButton.positionFromBottomRight(0.6f, 0.1f);
			mFire2Button.positionFromTopLeft(0.3f, 0.15f);
			mJoystickButton.positionFromBottomLeft(0.05f, 0.05f);
			mRunButton.positionFromBottomRight(0.04f, 0.4f);
			mRadarButtonLayout.positionFromTopLeft(0.01f, 0.1f);
		}
	}

	/// <summary>
	/// Hides the timer and round labels, disables input and closes both dialogs before the base
	/// class handles the match end.
	/// </summary>
	public override void onMatchEnd()
	{
		mLabelGameTime.hidden = true;
		mGameTimeButton.hidden = true;
		mRoundLabel.hidden = true;
		mRoundButton.hidden = true;
		updateActionButtonsState(false);

		// Destroy dialog if opened
		if (mInGameDlg != null)
		{
			mInGameDlg.destroy();
			mInGameDlg = null;
		}

		// In case of Single Player mode
		if (mSinglePlayerScore != null)
		{
			mSinglePlayerScore.destroy();
			mSinglePlayerScore = null;
		}

		base.onMatchEnd();
	}

	/// <summary>
	/// The round message depends on the mode and, in modes 4 and 5, on whether the local player
	/// protects. With visibility 0 it hides on the next updateGameTime call, or when onRoundEndEnds
	/// runs. Other modes show an empty message.
	/// </summary>
	public override void onRoundEndStarts()
	{
		// Destroy dialog if opened
		if (mInGameDlg != null)
		{
			mInGameDlg.destroy();
			mInGameDlg = null;
		}

		mProgress.value = 0f;

		string lMessage = string.Empty;
		if (GameManager.Manager.gameInfo.gameModeId == 2)
		{
			lMessage = LanguageManager.GetText("labelTheWolfRound");
		}
		else if (GameManager.Manager.gameInfo.gameModeId == 4)
		{
			lMessage = GameManager.Manager.matchmaking.controller.isLocalPlayerProtecting() ? LanguageManager.GetText("labelRoundProtect") : LanguageManager.GetText("labelRoundHunt");
		}
		else if (GameManager.Manager.gameInfo.gameModeId == 5)
		{
			lMessage = GameManager.Manager.matchmaking.controller.isLocalPlayerProtecting() ? LanguageManager.GetText("labelRoundPlanBomb") : LanguageManager.GetText("labelRoundDefuse");
		}
		showGlobalMessage(lMessage, -0.15f, 0, 0);
	}

	public override void onRoundEndEnds()
	{
		mLabelGlobalMessage.hidden = true;
		mLabelGlobalMessageBG.hidden = true;
	}

	/// <summary>
	/// Pads numbers with spaces so right-aligned labels keep a steady width. Example for ammo: 7
	/// formats as "007", which starts with "00", giving "    7"; 42 gives "  42"; 120 gives "120".
	/// A negative value formats with a leading minus and gets no padding.
	/// </summary>
	void updateLabel(int aId, int aNewValue)
	{
		switch (aId)
		{
			case AMMO_ID:
			string count = string.Format("{0:000}", aNewValue);
			if (count.StartsWith("00"))
			{
				mLabelAmmo.text = "    " + aNewValue;
			}
			else if (count.StartsWith("0"))
			{
				mLabelAmmo.text = "  " + aNewValue;
			}
			else
			{
				mLabelAmmo.text = "" + aNewValue;
			}
			mLabelAmmo.hidden = false;
			mLabelAmmo.setAlpha(mConfig.mHUDTransparency);
			break;
			
			case CLIP_ID:
			count = string.Format("{0:00}", aNewValue);
			if (count.StartsWith("0"))
			{
				mLabelClip.text = "  " + aNewValue;
			}
			else
			{
				mLabelClip.text = "" + aNewValue;
			}
			mLabelClip.hidden = false;
			mLabelClip.setAlpha(mConfig.mHUDTransparency);
			break;
			
			case HEALTH_ID:
			count = string.Format("{0:000}", aNewValue);
			if (count.StartsWith("00"))
			{
				mLabelHealth.text = "    " + aNewValue + "%";
			}
			else if (count.StartsWith("0"))
			{
				mLabelHealth.text = "  " + aNewValue + "%";
			}
			else
			{
				mLabelHealth.text = "" + aNewValue + "%";
			}
			mLabelHealth.hidden = false;
			mLabelHealth.setAlpha(mConfig.mHUDTransparency);
			// Health stays hidden while the weapon panel is hidden, so it never shows without its
			// panel.
			if(mWeaponButton.hidden)
			{
				mLabelHealth.hidden = true;
			}
			break;
		}
	}

	/// <summary>
	/// The argument is ignored: the current weapon name and id come from the player handler. Empty
	/// names, bomb planting and grenades leave the HUD unchanged. On the tutorial screen the weapon
	/// only gets ammo instead of a HUD image.
	/// </summary>
	protected virtual void onSetWeapon(int aWeaponID = 0)
	{
		string weaponName = mPlayerHandler.CurrentWeaponName.Get();
		int weaponID = mPlayerHandler.CurrentWeaponID.Get();

		GameManager.debugLog("onSetWeapon(): " + weaponName + " ammo --> " + mPlayerHandler.CurrentWeaponAmmoCount.Get());
		if (!string.IsNullOrEmpty(weaponName) && !weaponName.Equals("30BombPlanting") && !weaponName.Equals("31Grenades"))
		{
			if (mScreenId != MyUI.SCREEN_TUTORIAL)
			{
				updateWeaponVisibility(true);

				// The weapon image is replaced by creating a new button. The old handlers are
				// detached before it is destroyed, and the new one is wired the same way.
				mWeaponButton.onTouchUpInside -= onReloadDown;
				mWeaponButton.onSwipe -= onSwipeWeapon;
				mWeaponButton.destroy();
				mWeaponButton = UIButton.create(UI.firstToolkit, ("weapon_hud_" + weaponID + ".png"), ("weapon_hud_" + weaponID + ".png"), 0, 0, MAIN_Z + 3);
				mWeaponButton.parentUIObject = mMainHud;
				mWeaponButton.onTouchUpInside += onReloadDown;
				mWeaponButton.onSwipe += onSwipeWeapon;
				mWeaponButton.trackSwipe();
				mWeaponButton.IgnoreSound = true;
				// Centres the weapon image in its reserved area. Example: a weapon half the
				// panel's height gives (1 - 0.5 / 0.67) / 2 ≈ 0.127 as the top offset.
				float topOffset = (1 - (mWeaponButton.height / (WEAPON_HUD_HEIGHT * mMainHud.height))) / 2;
				float rightOffset = (1 - (mWeaponButton.width / (WEAPON_HUD_WIDTH * mMainHud.width))) / 2;
				mWeaponButton.positionFromTopRight(topOffset, rightOffset);

				setWidgetsAlpha(mConfig.mHUDTransparency);

				updateAmmoAndClip();
			}
			else
			{
				GameManager.Manager.mAppManager.PlayerEventHandler.AddAmmo.Try(weaponName);
				
				setWidgetsAlpha(mConfig.mHUDTransparency);
			}

			// Weapon id 25 gets no crosshair; every other weapon shows it through showCrossAim.
			if (weaponID == 25)
			{
				processCrossAim(false);
				hideCrossAim();
			}
			else
			{
				showCrossAim();
			}
		}
	}

	/// <summary>
	/// aSpectating is unused. In multiplayer the progress bar is reset and the loadout cards appear
	/// for picking the next loadout. In single player the score dialog opens once, only on the rock
	/// level, and onMatchEnd follows 6 s later.
	/// </summary>
	void onPlayerDead(bool aSpectating)
	{
		if (mContext.multiplayer &&
			!mPlayerHandler.Fly.Active)
		{
			mProgress.value = 0f;
			mProgress.hidden = false;
			updateLoadoutVisibility(true);
		}
		else if (!mContext.multiplayer)
		{
			// Display score dialog in case of single player

			if (mSinglePlayerScore == null && Application.loadedLevelName.Equals("rock"))
			{
				MyUIContext context = new MyUIContext();
				mSinglePlayerScore = new MyUISingleScoreDialog(this, context);
				mSinglePlayerScore.createDialog();
			}

			vp_Timer.In(6f, onMatchEnd);
		}
	}

	void onPlayerRespawn(Vector3 aPosition)
	{
		// In single player the method stops here, so only multiplayer respawns restore the HUD.
		CharacterController lCharacter = mPlayer.GetComponent<CharacterController>();
		if (!mContext.multiplayer)
		{
			return;
		}

		lCharacter.enabled = true;

		if (mInGameDlg != null)
		{
			mInGameDlg.destroy();
			mInGameDlg = null;
			MyUI.destroyContainers();
		}

		// Every Enemy-tagged object's EnemyCam is disabled, which ends the death view of the
		// killer.
		GameObject[] lEnemyCams = GameObject.FindGameObjectsWithTag("Enemy");
		if (lEnemyCams != null)
		{
			foreach (GameObject lEnemyCam in lEnemyCams)
			{
				GameObject lEnemyCamObj = MyConfig.getChildGameObject(lEnemyCam, "EnemyCam");
				if (lEnemyCamObj != null && lEnemyCamObj.GetComponent<Camera>() != null)
				{
					lEnemyCamObj.GetComponent<Camera>().enabled = false;
					mNextArrowButton.hidden = true;
					mPreviousArrowButton.hidden = true;
					fillActionableButtons(null);
				}
			}
		}

		// Player is back : defaulting to fine, just in case
		GameManager.Manager.mAppManager.PlayerCamera.GetComponent<IOCcam>().ToggleIOC(false);

		setWidgetsAlpha(mConfig.mHUDTransparency);
		// The health label is refreshed before the buttons come back, since health may have been
		// reset by the respawn.
		updateLabel(MyUIGameLayoutForm.HEALTH_ID, mPlayerHandler.Health.Get());
		updateActionButtonsState(true);
		updateActionButtonsVisibility(true);
		updateLoadoutVisibility(false);
		showCrossAim();
	}

	/// <summary>
	/// The damage amount is not used; the label shows the handler's current health.
	/// </summary>
	void onPlayerDamaged(int aDamage)
	{
		int lHealth = mPlayerHandler.Health.Get();
		updateLabel(HEALTH_ID, lHealth);
	}

	/// <summary>
	/// Each shot refreshes ammo. With the scope open and not opening, it also plays a kick: the
	/// field of view snaps in, and the overlay scales from 1 to 1.05 and back over 0.07 s.
	/// </summary>
	protected void onFire(Vector3 aPosition)
	{
		updateAmmoAndClip();

		if (!mZoomView.hidden && !mSniperViewInProgress)
		{
			// Check before we snap-in or out
			float lOriginalZoomScale = 1.05f; // this lead to 6 pixels
			float lSnapInZoomScale = 1.23f;
			float lSnapTimeSec = 0.07f;

			if (mOriginalZoomFov < 0f)
			{
				mOriginalZoomFov = GameManager.Manager.mAppManager.Camera.RenderingFieldOfView;
				mRenderingDamping = GameManager.Manager.mAppManager.Camera.RenderingZoomDamping;

				// Increase value to hide black-outside zoom-out
				GameManager.Manager.mAppManager.Camera.RenderingZoomDamping = (mRenderingDamping * 1.3f);
			}

			if (mPullSniperInScope)
			{
				mSniperFireScopeInProgress = true;
				mSniperZoomCancel = false;
			}

			// Example: an original field of view of 30 gives 30 * 1.23 - 30 = 6.9 as the snap-in
			// value, restored 0.0595 s later by sniperScopeSnapBackToNormal.
			mSniperSnapInFov = (mOriginalZoomFov * lSnapInZoomScale - mOriginalZoomFov);
			sniperScopeSnapIn();

			UIAnimation lScaleAnimation = mZoomView.scaleFromTo(lSnapTimeSec, new Vector3(1f, 1f, 1f), 
															             new Vector3(lOriginalZoomScale, lOriginalZoomScale, 1f),
															             Easing.Exponential.easeOut);
			lScaleAnimation.autoreverse = true;

			// The offsets keep the enlarged overlay centred. Example: a 1920x1080 overlay grows by
			// 96x54, so it moves to (-48, 27) during the kick.
			float lOriginalZoomOffsetX = -(lOriginalZoomScale * mZoomView.width - mZoomView.width);
			float lOriginalZoomOffsetY = (lOriginalZoomScale * mZoomView.height - mZoomView.height);

			UIAnimation lPositionAnimation = mZoomView.positionFromTo(lSnapTimeSec, 
															  mZoomView.position,
			                                                  new Vector3(lOriginalZoomOffsetX / 2, lOriginalZoomOffsetY / 2, mZoomView.position.z),
			                                                  Easing.Exponential.easeOut);

			lPositionAnimation.autoreverse = true;

			vp_Timer.In(lSnapTimeSec * 0.85f, sniperScopeSnapBackToNormal);

			// Scope-pulling weapons leave zoom 0.28 s after the shot. If ammo remains, zoom
			// restarts 0.9 s later unless the aim button was released meanwhile.
			// mSniperFireScopeInProgress blocks aim input until that decision.
			if (mPullSniperInScope)
			{ // zoom out
				vp_Timer.In(lSnapTimeSec * 4, delegate ()
				{
					mPlayerHandler.Zoom.Stop();
					if (mPlayerHandler.CurrentWeaponAmmoCount.Get() > 0)
					{ // Get a second chance to hold zoom a little bit
						vp_Timer.In(0.9f, delegate ()
						{
							if (!mSniperZoomCancel)
							{
								mPlayerHandler.Zoom.TryStart();
							}
							mSniperFireScopeInProgress = false;
						});
					}
					else
					{
						mSniperFireScopeInProgress = false;
					}
				});
			}
		}
	}

	/// <summary>
	/// Applies mSniperSnapInFov to the rendering camera; Zoom then applies the change.
	/// </summary>
	void sniperScopeSnapIn()
	{
		GameManager.Manager.mAppManager.Camera.RenderingFieldOfView = mSniperSnapInFov;
		GameManager.Manager.mAppManager.Camera.Zoom();
	}

	void sniperScopeSnapBackToNormal()
	{
		GameManager.Manager.mAppManager.Camera.RenderingFieldOfView = mOriginalZoomFov;
		GameManager.Manager.mAppManager.Camera.Zoom();
	}

	/// <summary>
	/// An ammo clip pickup refreshes the labels; a slomo pickup turns slow motion on.
	/// </summary>
	void onPickup(string aInventoryName)
	{
		if ("AmmoClip".Equals(aInventoryName))
		{
			updateAmmoAndClip();
		}
		else if ("Slomo".Equals(aInventoryName))
		{
			GameManager.Manager.mAppManager.PlayerEventHandler.SlomoActive.Set(true);
		}
	}

	/// <summary>
	/// Called through the player event handler when death begins: crosshair, action buttons and
	/// weapon panel are hidden.
	/// </summary>
	protected void OnStart_Dead()
	{
		processCrossAim(false);
		hideCrossAim();
		updateActionButtonsVisibility(false);
		updateWeaponVisibility(false);
	}

	protected void OnStop_Dead()
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}
	}

	protected void OnStart_Zoom()
	{
		processCrossAim(false);
		hideCrossAim();
	}

	protected void OnStop_Zoom()
	{
		showCrossAim();
	}

	/// <summary>
	/// Outside multiplayer, a reload with no ammo clips left adds 20 AmmoClip and 20 PistolClip, so
	/// offline play never runs dry.
	/// </summary>
	protected void OnStart_Reload()
	{
		if (mContext == null || !mContext.multiplayer)
		{
			int count = int.Parse(mPlayerHandler.GetItemCount.Send("AmmoClip"));
			if (count == 0)
			{
				GameManager.Manager.mAppManager.PlayerEventHandler.AddItem.Try("AmmoClip", 20);
				GameManager.Manager.mAppManager.PlayerEventHandler.AddItem.Try("PistolClip", 20);
			}
		}

		processCrossAim(false);
		hideCrossAim();
	}

	/// <summary>
	/// After a reload, the listed names (bomb planting, grenades and 25KnifeKabar) skip the ammo
	/// refresh and crosshair.
	/// </summary>
	protected void OnStop_Reload()
	{
		string weaponName = mPlayerHandler.CurrentWeaponName.Get();

		if (!string.IsNullOrEmpty(weaponName) && !weaponName.Equals("30BombPlanting")  && !weaponName.Equals("31Grenades") && !weaponName.Equals("25KnifeKabar"))
		{
			updateAmmoAndClip();

			showCrossAim();
		}
	}

	/// <summary>
	/// The crosshair returns only when gameplay input is allowed, a weapon with id above 0 is held
	/// and zoom is off. Its alpha is set to the HUD transparency here, not the 1 setWidgetsAlpha
	/// uses.
	/// </summary>
	void showCrossAim()
	{
		if (mPlayerHandler.AllowGameplayInput.Get() && (mPlayerHandler.CurrentWeaponID.Get() > 0) && (!mPlayerHandler.Zoom.Active))
		{
			for (int i = 0; i < CROSS_AIM_LEVEL; i++)
			{
				mCrossAimButtons[i].setAlpha(mConfig.mHUDTransparency);
				mCrossAimRedButtons[i].setAlpha(mConfig.mHUDTransparency);
			}
			processCrossAim(true);
		}
	}

	private void updateLoadoutVisibility(bool aShow)
	{
		for (int i = 0; i < 3; i ++)
		{
			mLoadout[i].mMainLoadout.hidden = !aShow;
			mLoadout[i].mPrimary.hidden = !aShow;
			mLoadout[i].mSecondary.hidden = !aShow;
			mLoadout[i].mThrowable.hidden = !aShow;
		}
	}

	/// <summary>
	/// Not on the tutorial screen. Weapon 25 hides the ammo and clip labels. Weapons 20 and 21
	/// count PistolClip and the others AmmoClip. Health is refreshed along with them.
	/// </summary>
	private void updateAmmoAndClip()
	{
		if (mScreenId != MyUI.SCREEN_TUTORIAL)
		{
			int lWeaponId = mPlayerHandler.CurrentWeaponID.Get();
			if (lWeaponId != 25)
			{
				int lClipCount = 0;

				if (lWeaponId != 20 && lWeaponId != 21)
				{
					lClipCount = int.Parse(mPlayerHandler.GetItemCount.Send("AmmoClip"));
				}
				else
				{
					lClipCount = int.Parse(mPlayerHandler.GetItemCount.Send("PistolClip"));
				}

				updateLabel(AMMO_ID, mPlayerHandler.CurrentWeaponAmmoCount.Get());
				updateLabel(CLIP_ID, lClipCount);
				updateLabel(HEALTH_ID, mPlayerHandler.Health.Get());
			}
			else
			{
				mLabelAmmo.hidden = true;
				mLabelClip.hidden = true;
			}
		}
	}

	/// <summary>
	/// Only weapons whose name contains Sniper open the scope overlay. The in-progress flag ignores
	/// repeated starts until openZoomView runs 0.06 s later. mOriginalZoomFov is set to -1 so the
	/// next shot captures a fresh value.
	/// </summary>
	protected virtual void onZoomStarted()
	{
		string weaponName = mPlayerHandler.CurrentWeaponName.Get();

		if (weaponName != null)
		{
			if (weaponName.IndexOf("Sniper") >= 0)
			{ // Init starting dezoom
				if (!mSniperViewInProgress)
				{
					mSniperViewInProgress = true;
					mPullSniperInScope = mConfig.isCurrentWeaponPullSniper();
					mOriginalZoomFov = -1f;
					vp_Timer.In(0.06f, this.openZoomView);
				}
			}
		}
	}

	/// <summary>
	/// Closes the overlay for sniper weapons or whenever it is open. If openZoomView is still
	/// pending, closing waits 0.35 s, after the open timer has fired.
	/// </summary>
	protected virtual void onZoomStopped()
	{
		string weaponName = mPlayerHandler.CurrentWeaponName.Get();
		if (weaponName != null)
		{
			if ((weaponName.IndexOf("Sniper") >= 0) || mSniperViewActive || !mZoomView.hidden)
			{
				if (mSniperViewInProgress)
				{
					vp_Timer.In(0.35f, this.closeZoomView);
				}
				else
				{ // close dezoom menu immediately
					vp_Timer.In(0.01f, this.closeZoomView);
				}
			}
		}
	}

	/// <summary>
	/// Narrows the view to 30, hides the weapon camera and switches to aim sensitivity. It ends the
	/// in-progress state begun by onZoomStarted.
	/// </summary>
	void openZoomView()
	{
		GameManager.Manager.mAppManager.Camera.setFieldOfView(30f);
		mZoomView.hidden = false;

		GameManager.Manager.mAppManager.Camera.hideWeaponCamera();

		mSniperViewActive = true;
		mSniperViewInProgress = false;

		GameManager.Manager.mAppManager.Camera.updateMouseSensitivity(GameManager.Manager.mConfig.mAimSensitivity);
	}

	/// <summary>
	/// Restores a field of view of 75, the weapon camera and joystick input, and clears all scope
	/// flags. The damping saved in onFire is restored, and the camera's current field of view
	/// becomes the value sniperScopeSnapBackToNormal applies.
	/// </summary>
	void closeZoomView()
	{
		GameManager.Manager.mAppManager.Camera.setFieldOfView(75f);
		GameManager.Manager.mAppManager.Camera.showWeaponCamera();

		mZoomView.hidden = true;
		mPlayerHandler.AllowJoystickInput.Set(true); // Just in case

		mSniperViewActive = false;
		mPullSniperInScope = false;
		mSniperViewInProgress = false;
		GameManager.Manager.mAppManager.Controller.ZoomingInUse = false;

		// We may be back from Settings Menu
		GameManager.Manager.mAppManager.Camera.RenderingZoomDamping = mRenderingDamping;
		mOriginalZoomFov = GameManager.Manager.mAppManager.Camera.getFieldOfView();
		sniperScopeSnapBackToNormal();
	}

	/// <summary>
	/// LayoutConfig.txt holds the transparency, then one "x y z w h" line each for fire, aim, jump,
	/// crouch and the slomo layout button, in the order loadConfig reads them. Values use up to
	/// seven decimals; example: 12.5 is written as 12.5 and 3 as 3. A write error is logged, and
	/// the other three files and the control settings are still saved.
	/// </summary>
	protected void saveConfig()
	{
		StreamWriter lSw = null;
		string lFilename = Application.persistentDataPath + "/LayoutConfig.txt";

		try
		{
			lSw = new StreamWriter(lFilename);

			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mConfig.mHUDTransparency)));

			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mFireButton.position.x) + " " +
								string.Format("{0:0.#######}", mFireButton.position.y) + " " +
								string.Format("{0:0.#######}", mFireButton.position.z) + " " +
								string.Format("{0:0.#######}", mFireButton.width) + " " +
								string.Format("{0:0.#######}", mFireButton.height)));
			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mAimButton.position.x) + " " +
								string.Format("{0:0.#######}", mAimButton.position.y) + " " +
								string.Format("{0:0.#######}", mAimButton.position.z) + " " +
								string.Format("{0:0.#######}", mAimButton.width) + " " +
								string.Format("{0:0.#######}", mAimButton.height)));
			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mJumpButton.position.x) + " " +
								string.Format("{0:0.#######}", mJumpButton.position.y) + " " +
								string.Format("{0:0.#######}", mJumpButton.position.z) + " " +
								string.Format("{0:0.#######}", mJumpButton.width) + " " +
								string.Format("{0:0.#######}", mJumpButton.height)));
			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mCrouchButton.position.x) + " " +
								string.Format("{0:0.#######}", mCrouchButton.position.y) + " " +
								string.Format("{0:0.#######}", mCrouchButton.position.z) + " " +
								string.Format("{0:0.#######}", mCrouchButton.width) + " " +
								string.Format("{0:0.#######}", mCrouchButton.height)));
			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mSlomoButtonLayout.position.x) + " " +
								string.Format("{0:0.#######}", mSlomoButtonLayout.position.y) + " " +
								string.Format("{0:0.#######}", mSlomoButtonLayout.position.z) + " " +
								string.Format("{0:0.#######}", mSlomoButtonLayout.width) + " " +
								string.Format("{0:0.#######}", mSlomoButtonLayout.height)));
		}
		catch
		{
			GameManager.debugLog("Exception to save layout config, sorry!");
		}
		finally
		{
			if (lSw != null)
			{
				lSw.Close();
			}
		}

		saveConfig1();
		saveConfig2();
		saveConfig3();
		mConfig.saveControlsConfig();
	}

	void saveConfig1()
	{
		StreamWriter lSw = null;
		string lFilename = Application.persistentDataPath + "/LayoutConfig1.txt";

		try
		{
			lSw = new StreamWriter(lFilename);

			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mChatButton.position.x) + " " +
								string.Format("{0:0.#######}", mChatButton.position.y) + " " +
								string.Format("{0:0.#######}", mChatButton.position.z) + " " +
								string.Format("{0:0.#######}", mChatButton.width) + " " +
								string.Format("{0:0.#######}", mChatButton.height)));
		}
		catch
		{
			GameManager.debugLog("Exception to save layout config1, sorry!");
		}
		finally
		{
			if (lSw != null)
			{
				lSw.Close();
			}
		}
	}

	/// <summary>
	/// Before saving, a main HUD smaller than its default in either dimension goes back to the
	/// default size. Example: a 300x120 default resized to 250x120 is saved as 300x120.
	/// </summary>
	void saveConfig2()
	{
		StreamWriter lSw = null;
		string lFilename = Application.persistentDataPath + "/LayoutConfig2.txt";

		if ((mMainHud.width < mMainHudDefaultW) || (mMainHud.height < mMainHudDefaultH))
		{
			mMainHud.setSize(mMainHudDefaultW, mMainHudDefaultH);
		}

		try
		{
			lSw = new StreamWriter(lFilename);

			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mMainHud.position.x) + " " +
								string.Format("{0:0.#######}", mMainHud.position.y) + " " +
								string.Format("{0:0.#######}", mMainHud.position.z) + " " +
								string.Format("{0:0.#######}", mMainHud.width) + " " +
								string.Format("{0:0.#######}", mMainHud.height)));
		}
		catch
		{
			GameManager.debugLog("Exception to save layout config2, sorry!");
		}
		finally
		{
			if (lSw != null)
			{
				lSw.Close();
			}
		}
	}

	void saveConfig3()
	{
		StreamWriter lSw = null;
		string lFilename = Application.persistentDataPath + "/LayoutConfig3.txt";

		try
		{
			lSw = new StreamWriter(lFilename);

			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mThrowableButton.position.x) + " " +
								string.Format("{0:0.#######}", mThrowableButton.position.y) + " " +
								string.Format("{0:0.#######}", mThrowableButton.position.z) + " " +
								string.Format("{0:0.#######}", mThrowableButton.width) + " " +
								string.Format("{0:0.#######}", mThrowableButton.height)));

			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mFire2Button.position.x) + " " +
								string.Format("{0:0.#######}", mFire2Button.position.y) + " " +
								string.Format("{0:0.#######}", mFire2Button.position.z) + " " +
								string.Format("{0:0.#######}", mFire2Button.width) + " " +
								string.Format("{0:0.#######}", mFire2Button.height)));

			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mRunButton.position.x) + " " +
								string.Format("{0:0.#######}", mRunButton.position.y) + " " +
								string.Format("{0:0.#######}", mRunButton.position.z) + " " +
								string.Format("{0:0.#######}", mRunButton.width) + " " +
								string.Format("{0:0.#######}", mRunButton.height)));

			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mJoystickButton.position.x) + " " +
								string.Format("{0:0.#######}", mJoystickButton.position.y) + " " +
								string.Format("{0:0.#######}", mJoystickButton.position.z) + " " +
								string.Format("{0:0.#######}", mJoystickButton.width) + " " +
								string.Format("{0:0.#######}", mJoystickButton.height)));

			// The radar line stores position only, and loadConfig3 reads three values for it.
			lSw.WriteLine(mConfig.encrypt(string.Format("{0:0.#######}", mRadarButtonLayout.position.x) + " " +
								string.Format("{0:0.#######}", mRadarButtonLayout.position.y) + " " +
								string.Format("{0:0.#######}", mRadarButtonLayout.position.z)));
			// Derives the joystick's touch zone from its button: radius is half the width, and the
			// centre is in screen coordinates with y measured from the bottom. Example: a 200 px
			// joystick at (40, -700) on a 1080 px screen gives radius 100, x 140 and y 280.
			// saveConfig writes the control settings after this runs.
			mConfig.mJoystickZoneRadius = (mJoystickButton.width / 2);
			mConfig.mJoystickPosX = mJoystickButton.position.x + mConfig.mJoystickZoneRadius;
			mConfig.mJoystickPosY = UI.height - (Mathf.Abs(mJoystickButton.position.y) + mConfig.mJoystickZoneRadius);
		}
		catch
		{
			GameManager.debugLog("Exception to save layout config3, sorry!");
		}
		finally
		{
			if (lSw != null)
			{
				lSw.Close();
			}
		}
	}

	/// <summary>
	/// Applies LayoutConfig.txt. A missing file, a short line or a bad number jumps to the catch,
	/// which runs setDefaultButtonsSizeAndPos and resets every group and the transparency.
	/// loadConfig1 to loadConfig3 then run anyway and reapply their own files over those defaults.
	/// </summary>
	protected void loadConfig()
	{
		StreamReader lSr = null;
		string lFilename = Application.persistentDataPath + "/LayoutConfig.txt";
		char[] delimiterChars = { ' ' };

		try
		{
			lSr = new StreamReader(lFilename);

			int lLine = 0;
			string lText = mConfig.decrypt(lSr.ReadLine());
			string[] lWords = lText.Split(delimiterChars);
			mConfig.mHUDTransparency = System.Convert.ToSingle(lWords[0].Trim());

			while (lLine < NB_BUTTONS)
			{
				lText = mConfig.decrypt(lSr.ReadLine());
				lWords = lText.Split(delimiterChars);
				float x = System.Convert.ToSingle(lWords[0].Trim());
				float y = System.Convert.ToSingle(lWords[1].Trim());
				float z = System.Convert.ToSingle(lWords[2].Trim());
				float w = System.Convert.ToSingle(lWords[3].Trim());
				float h = System.Convert.ToSingle(lWords[4].Trim());

				switch (lLine)
				{
					case 0:
						mFireButton.position = new Vector3(x, y, z);
						mFireButton.setSize(w, h);
						break;
					case 1:
						mAimButton.position = new Vector3(x, y, z);
						mAimButton.setSize(w, h);
						break;
					case 2:
						mJumpButton.position = new Vector3(x, y, z);
						mJumpButton.setSize(w, h);
						break;
					case 3:
						mCrouchButton.position = new Vector3(x, y, z);
						mCrouchButton.setSize(w, h);
						break;
					case 4:
						// The saved slomo line positions and sizes three buttons: the toggle, its
						// layout copy and the turn button.
						mSlomoButton.position = new Vector3(x, y, z);
						mSlomoButton.setSize(w, h);
						mSlomoButtonLayout.position = new Vector3(x, y, z);
						mSlomoButtonLayout.setSize(w, h);
						mTurnButton.position = new Vector3(x, y, z);
						mTurnButton.setSize(w, h);
						break;
				}
				lLine++;
			}
		}
		catch
		{
			GameManager.debugLog("Exception to load layout config, sorry, falling back on default!");
			setDefaultButtonsSizeAndPos();
		}
		finally
		{
			if (lSr != null)
			{
				lSr.Close();
			}
		}

		loadConfig1();
		loadConfig2();
		loadConfig3();
	}

	/// <summary>
	/// Applies LayoutConfig1.txt to the chat button, or its default on any failure.
	/// </summary>
	void loadConfig1()
	{
		StreamReader lSr = null;
		string lFilename = Application.persistentDataPath + "/LayoutConfig1.txt";
		char[] delimiterChars = { ' ' };

		try
		{
			lSr = new StreamReader(lFilename);

			int lLine = 0;
			string lText = mConfig.decrypt(lSr.ReadLine());
			string[] lWords = lText.Split(delimiterChars);
			float x = System.Convert.ToSingle(lWords[0].Trim());
			float y = System.Convert.ToSingle(lWords[1].Trim());
			float z = System.Convert.ToSingle(lWords[2].Trim());
			float w = System.Convert.ToSingle(lWords[3].Trim());
			float h = System.Convert.ToSingle(lWords[4].Trim());

			mChatButton.position = new Vector3(x, y, z);
			mChatButton.setSize(w, h);
		}
		catch
		{
			GameManager.debugLog("Exception to load layout config1, sorry, falling back on default!");
			setDefaultButtonsSizeAndPos1();
		}
		finally
		{
			if (lSr != null)
			{
				lSr.Close();
			}
		}
	}

	/// <summary>
	/// Applies LayoutConfig2.txt to the main weapon panel, or its default on any failure.
	/// </summary>
	void loadConfig2()
	{
		StreamReader lSr = null;
		string lFilename = Application.persistentDataPath + "/LayoutConfig2.txt";
		char[] delimiterChars = { ' ' };

		try
		{
			lSr = new StreamReader(lFilename);

			int lLine = 0;
			string lText = mConfig.decrypt(lSr.ReadLine());
			string[] lWords = lText.Split(delimiterChars);
			float x = System.Convert.ToSingle(lWords[0].Trim());
			float y = System.Convert.ToSingle(lWords[1].Trim());
			float z = System.Convert.ToSingle(lWords[2].Trim());
			float w = System.Convert.ToSingle(lWords[3].Trim());
			float h = System.Convert.ToSingle(lWords[4].Trim());

			mMainHud.position = new Vector3(x, y, z);
			mMainHud.setSize(w, h);
			GameManager.debugLog("loadConfig2() : " + mMainHud.position);
		}
		catch
		{
			GameManager.debugLog("Exception to load layout config2, sorry, falling back on default!");
			setDefaultButtonsSizeAndPos2();
		}
		finally
		{
			if (lSr != null)
			{
				lSr.Close();
			}
		}
	}

	/// <summary>
	/// Applies LayoutConfig3.txt to the throwable, fire2, run, joystick and radar layout buttons in
	/// the order saveConfig3 writes them. onButtonUp also calls it after a loadout pick, because
	/// createThrowableSprite rebuilds the throwable at its sprite size. A failure on any line
	/// resets the whole group, including lines already applied.
	/// </summary>
	void loadConfig3()
	{
		StreamReader lSr = null;
		string lFilename = Application.persistentDataPath + "/LayoutConfig3.txt";
		char[] delimiterChars = { ' ' };

		try
		{
			lSr = new StreamReader(lFilename);

			int lLine = 0;
			string lText = mConfig.decrypt(lSr.ReadLine());
			string[] lWords = lText.Split(delimiterChars);
			float x = System.Convert.ToSingle(lWords[0].Trim());
			float y = System.Convert.ToSingle(lWords[1].Trim());
			float z = System.Convert.ToSingle(lWords[2].Trim());
			float w = System.Convert.ToSingle(lWords[3].Trim());
			float h = System.Convert.ToSingle(lWords[4].Trim());

			mThrowableButton.position = new Vector3(x, y, z);
			mThrowableButton.setSize(w, h);

			lText = mConfig.decrypt(lSr.ReadLine());
			lWords = lText.Split(delimiterChars);
			x = System.Convert.ToSingle(lWords[0].Trim());
			y = System.Convert.ToSingle(lWords[1].Trim());
			z = System.Convert.ToSingle(lWords[2].Trim());
			w = System.Convert.ToSingle(lWords[3].Trim());
			h = System.Convert.ToSingle(lWords[4].Trim());

			mFire2Button.position = new Vector3(x, y, z);
			mFire2Button.setSize(w, h);

			lText = mConfig.decrypt(lSr.ReadLine());
			lWords = lText.Split(delimiterChars);
			x = System.Convert.ToSingle(lWords[0].Trim());
			y = System.Convert.ToSingle(lWords[1].Trim());
			z = System.Convert.ToSingle(lWords[2].Trim());
			w = System.Convert.ToSingle(lWords[3].Trim());
			h = System.Convert.ToSingle(lWords[4].Trim());

			mRunButton.position = new Vector3(x, y, z);
			mRunButton.setSize(w, h);

			lText = mConfig.decrypt(lSr.ReadLine());
			lWords = lText.Split(delimiterChars);
			x = System.Convert.ToSingle(lWords[0].Trim());
			y = System.Convert.ToSingle(lWords[1].Trim());
			z = System.Convert.ToSingle(lWords[2].Trim());
			w = System.Convert.ToSingle(lWords[3].Trim());
			h = System.Convert.ToSingle(lWords[4].Trim());

			mJoystickButton.position = new Vector3(x, y, z);
			mJoystickButton.setSize(w, h);

			lText = mConfig.decrypt(lSr.ReadLine());
			lWords = lText.Split(delimiterChars);
			x = System.Convert.ToSingle(lWords[0].Trim());
			y = System.Convert.ToSingle(lWords[1].Trim());
			z = System.Convert.ToSingle(lWords[2].Trim());

			mRadarButtonLayout.position = new Vector3(x, y, z);
		}
		catch
		{
			GameManager.debugLog("Exception to load layout config3, sorry, falling back on default!");
			setDefaultButtonsSizeAndPos3();
		}
		finally
		{
			if (lSr != null)
			{
				lSr.Close();
			}
		}
	}

	/// <summary>
	/// Enables or disables gameplay input, sets pause to the opposite value, and sets each HUD
	/// button's disabled flag to match.
	/// </summary>
	protected virtual void updateActionButtonsState(bool aActivate)
	{
		mPlayerHandler.AllowGameplayInput.Set(aActivate);
		mPlayerHandler.PauseGame.Set(!aActivate);
		mFireButton.disabled = !aActivate;
		mAimButton.disabled = !aActivate;
		mFire2Button.disabled = !aActivate;
		mJoystickButton.disabled = !aActivate;
		mRunButton.disabled = !aActivate;
		mJumpButton.disabled = !aActivate;
		mThrowableButton.disabled = !aActivate;
		mCrouchButton.disabled = !aActivate;
		mChatButton.disabled = !aActivate;
		mSlomoButton.disabled = !aActivate;
		mSlomoButtonLayout.disabled = !aActivate;
		mRadarButtonLayout.disabled = !aActivate;
		mPauseButton.disabled = !aActivate;
		mWeaponButton.disabled = !aActivate;
		mMainHud.disabled = !aActivate;
	}

	/// <summary>
	/// Recomputes each action button from the config, the connected controller and aShow. Jump and
	/// crouch are hidden while the local player is the one grabbed by the wolf. Team and mode
	/// widgets change only while the CharacterController is enabled. In multiplayer the timer and
	/// round widgets are dimmed to 0.15 instead of hidden.
	/// </summary>
	protected virtual void updateActionButtonsVisibility(bool aShow)
	{
		if (mPlayerHandler.Fly.Active)
		{
			return;
		}

		bool lMFiControllerConnected = mPlayerHandler.IsMFiControllerConnected.Get();
		CharacterController lCharacter = mPlayer.GetComponent<CharacterController>();

		mFireButton.hidden = (!mConfig.mFireWithButton && !mConfig.mFireWith2Buttons) || !aShow || lMFiControllerConnected;
		mFire2Button.hidden = !mConfig.mFireWith2Buttons || !aShow || lMFiControllerConnected;
		mRunButton.hidden = !mConfig.mRunWithButton || !aShow || lMFiControllerConnected;
		mAimButton.hidden = !aShow || lMFiControllerConnected;
		if (mScreenId == MyUI.SCREEN_LAYOUT)
		{
			mJoystickButton.hidden = (!mConfig.mJoystickStatic && !mConfig.mJoystickVisible) || !aShow || lMFiControllerConnected;
			mThrowableButton.hidden = !aShow || lMFiControllerConnected;
		}
		else
		{
			mThrowableButton.hidden = !aShow || lMFiControllerConnected || GameManager.Manager.ThrowableAmmoEmpty;
			mJoystickButton.hidden = true;
		}
		mJumpButton.hidden = !aShow || lMFiControllerConnected || (GameManager.Manager.WolfGrabbed && GameManager.Manager.PlayerName.Equals(GameManager.Manager.PlayerWhoGrabbed));
		mCrouchButton.hidden = !aShow || lMFiControllerConnected || (GameManager.Manager.WolfGrabbed && GameManager.Manager.PlayerName.Equals(GameManager.Manager.PlayerWhoGrabbed));
		mSlomoButton.hidden = !aShow || mContext.multiplayer || lMFiControllerConnected;
		mPauseButton.hidden = !aShow || lMFiControllerConnected;
		mChatButton.hidden = !aShow || !mContext.multiplayer;

		if (lCharacter.enabled)
		{
			mTeamHud.hidden = !aShow || !mContext.multiplayer || !GameManager.Manager.matchmaking.controller.isTeamGame();
			mTeamHud1.hidden = !aShow || !mContext.multiplayer || !GameManager.Manager.matchmaking.controller.isTeamGame();
			mTeamHud2.hidden = !aShow || !mContext.multiplayer || !GameManager.Manager.matchmaking.controller.isTeamGame();
			mGameModeHud.hidden = !aShow || !mContext.multiplayer;
		}

		if (mContext.multiplayer)
		{
			mGameTimeButton.setAlpha(aShow ? mConfig.mHUDTransparency : 0.15f);
			mLabelGameTime.setAlpha(aShow ? mConfig.mHUDTransparency : 0.15f);
			mRoundButton.setAlpha(aShow ? mConfig.mHUDTransparency : 0.15f);
			mRoundLabel.setAlpha(aShow ? mConfig.mHUDTransparency : 0.15f);
		}

		// The chat button rule above is overridden here: off the layout screen, a living
		// multiplayer player keeps chat visible, dimmed when the HUD is hidden. On the layout
		// screen it follows aShow at full HUD transparency.
		if (mScreenId != MyUI.SCREEN_LAYOUT)
		{
			mRadar.hidden = !aShow;
			if (mContext.multiplayer && lCharacter.enabled)
			{ // Someone can dead and respawn at same time
				mChatButton.hidden = false;
				mChatButton.setAlpha(aShow ? mConfig.mHUDTransparency : 0.15f);
			}
		}
		else
		{
			mChatButton.hidden = !aShow;
			mChatButton.setAlpha(mConfig.mHUDTransparency);
		}
	}

	/// <summary>
	/// Shows or hides every HUD widget with no config checks; refreshLayout uses it while flying.
	/// The throwable stays hidden when grenades are empty.
	/// </summary>
	protected virtual void updateButtonsVisibility(bool aShow)
	{
		mFireButton.hidden = !aShow;
		mAimButton.hidden = !aShow;
		mFire2Button.hidden = !aShow;
		mJoystickButton.hidden = !aShow;
		mRunButton.hidden = !aShow;
		mJumpButton.hidden = !aShow;
		mThrowableButton.hidden = !aShow || GameManager.Manager.ThrowableAmmoEmpty;
		mCrouchButton.hidden = !aShow;
		mChatButton.hidden = !aShow;
		mSlomoButton.hidden = !aShow;
		mRadar.hidden = !aShow;
		mWeaponButton.hidden = !aShow;
		mMainHud.hidden = !aShow;
		mTeamHud.hidden = !aShow;
		mTeamHud1.hidden = !aShow;
		mTeamHud2.hidden = !aShow;
		mGameModeHud.hidden = !aShow;
		mGameTimeButton.hidden = !aShow;
		mLabelGameTime.hidden = !aShow;
		mRoundButton.hidden = !aShow;
		mRoundLabel.hidden = !aShow;

		// Pause button is also used in hot seat
		mPauseButton.hidden = false;
		if (aShow)
		{
			mPauseButton.setAlpha(mConfig.mHUDTransparency);
		}
		else
		{
			mPauseButton.setAlpha(0f);
		}
	}

	/// <summary>
	/// On the tutorial screen the weapon panel and its labels are always hidden.
	/// </summary>
	protected void updateWeaponVisibility(bool aShow)
	{
		if (mScreenId == MyUI.SCREEN_TUTORIAL)
		{
			aShow = false;
		}

		mWeaponButton.hidden = !aShow;
		mMainHud.hidden = !aShow;
		mLabelHealth.hidden = !aShow;
		mLabelAmmo.hidden = !aShow;
		mLabelClip.hidden = !aShow;
	}

	/// <summary>
	/// Each touch handler below passes the press to its static event when at least one listener is
	/// attached.
	/// </summary>
	protected virtual void onFireDown(UIButton sender)
	{
		if (On_FireDown != null)
		{
			On_FireDown(sender);
		}
	}

	protected virtual void onFireUp(UIButton sender)
	{
		if (On_FireUp != null)
		{
			On_FireUp(sender);
		}
	}

	protected virtual void onRunDown(UIButton sender)
	{
		if (On_RunDown != null)
		{
			On_RunDown(sender);
		}
	}

	protected virtual void onRunUp(UIButton sender)
	{
		if (On_RunUp != null)
		{
			On_RunUp(sender);
		}
	}

	protected virtual void onAimDown(UIButton sender)
	{
		// During the fire-scope cycle a press is ignored; a release sets mSniperZoomCancel so the
		// pending re-zoom in onFire does not start.
		if (mSniperFireScopeInProgress)
		{ // ignored during zooming in/out
			return;
		}

		if (On_AimDown != null)
		{
			On_AimDown(sender);
		}
	}

	protected virtual void onAimUp(UIButton sender)
	{
		if (mSniperFireScopeInProgress)
		{ // ignored during zooming in/out
			mSniperZoomCancel = true;
			return;
		}

		if (On_AimUp != null)
		{
			On_AimUp(sender);
		}
	}

	protected virtual void onJumpDown(UIButton sender)
	{
		if (On_JumpDown != null)
		{
			On_JumpDown(sender);
		}
	}

	protected virtual void onJumpUp(UIButton sender)
	{
		if (On_JumpUp != null)
		{
			On_JumpUp(sender);
		}
	}

	protected virtual void onThrowableDown(UIButton sender)
	{
		// The grenade type stored by createThrowableSprite is published before listeners handle
		// the throw.
		GameManager.Manager.GrenadeType = (int) sender.userData1;
		if (On_ThrowableDown != null)
		{
			On_ThrowableDown(sender);
		}
	}

	protected virtual void onThrowableUp(UIButton sender)
	{
		if (On_ThrowableUp != null)
		{
			On_ThrowableUp(sender);
		}
	}

	protected virtual void onCrouchDown(UIButton sender)
	{
		if (On_CrouchDown != null)
		{
			On_CrouchDown(sender);
		}
	}

	protected virtual void onCrouchUp(UIButton sender)
	{
		if (On_CrouchUp != null)
		{
			On_CrouchUp(sender);
		}
	}

	protected virtual void onChatUp(UIButton sender)
	{
		MyUI.openKeyboard();
	}

	protected virtual void onTurnDown(UIButton sender)
	{
		if (On_TurnDown != null)
		{
			On_TurnDown(sender);
		}
	}

	protected virtual void onTurnUp(UIButton sender)
	{
		if (On_TurnUp != null)
		{
			On_TurnUp(sender);
		}
	}

	/// <summary>
	/// Selecting the slomo toggle raises On_SlomoDown, and deselecting it raises On_SlomoUp.
	/// </summary>
	public void onToggleButtonChange(UIToggleButton sender, bool selected)
	{
		if (selected)
		{
			if (On_SlomoDown != null)
			{
				On_SlomoDown();
			}
		}
		else
		{
			if (On_SlomoUp != null)
			{
				On_SlomoUp();
			}
		}
	}

	protected virtual void onReloadDown(UIButton sender)
	{
		if (On_ReloadDown != null)
		{
			On_ReloadDown(sender);
		}
	}

	/// <summary>
	/// When grabbed, running, jumping and crouching stop at once, and the jump and crouch buttons
	/// hide until the grab ends.
	/// </summary>
	void onWolfGrabbed(bool aGrabbed)
	{

		if (aGrabbed)
		{
			GameManager.Manager.mAppManager.PlayerEventHandler.Run.Stop();
			GameManager.Manager.mAppManager.PlayerEventHandler.Jump.Stop();
			GameManager.Manager.mAppManager.PlayerEventHandler.Crouch.Stop();
		}

		mJumpButton.hidden = (aGrabbed);
		mCrouchButton.hidden = (aGrabbed);
	}

	/// <summary>
	/// Steps mEnemyCamIdx forward or back through PhotonNetwork.playerList, wrapping at both ends
	/// and skipping local players, for at most one pass. Example: four players, index 3, next gives
	/// 0. It returns null outside a running multiplayer game, on a null entry, or when only local
	/// players are found.
	/// </summary>
	GameObject getAnotherEnemy(bool aNext)
	{
		GameObject lTarget = null;

		if (GameManager.Manager.IsMPGameRunning())
		{
			int lPlayerCount = PhotonNetwork.playerList.Length;
			for (int lTry = 0; lTry < lPlayerCount; lTry++)
			{
				mEnemyCamIdx = (aNext ? mEnemyCamIdx + 1 : mEnemyCamIdx - 1);
				if (mEnemyCamIdx >= PhotonNetwork.playerList.Length)
				{
					mEnemyCamIdx = 0;
				}
				else if (mEnemyCamIdx < 0)
				{
					mEnemyCamIdx = PhotonNetwork.playerList.Length - 1;
				}

				PhotonPlayer lPlayerId = PhotonNetwork.playerList[mEnemyCamIdx];
				if (lPlayerId == null)
				{
					break;
				}

				if (GameManager.Manager.IsLocalPlayer(lPlayerId.name))
				{ // Retry with the next player in case of multiple local player
					continue;
				}

				lTarget = GameManager.Manager.getEnemyForPlayer(lPlayerId.name);
				break;
			}
		}

		return (lTarget);
	}

	/// <summary>
	/// Clears the fire-scope flag so aim input is not left blocked, then switches weapon in the
	/// swipe direction.
	/// </summary>
	void onSwipeWeapon(UIButton sender, SwipeDirection direction)
	{
		GameManager.debugLog("onSwipeWeapon(): " + direction);

		// Reset the hud zoom
		mSniperFireScopeInProgress = false;

		mConfig.switchWeapon(direction);
	}

	/// <summary>
	/// Ignored until the form is ready. Pause clears readiness so repeated taps cannot open options
	/// twice. The timer and round buttons toggle the in-game score dialog and dim the HUD to 0.15
	/// while it is open. Any other sender is handled as a loadout pick, with the index in its
	/// userData1.
	/// </summary>
	void onButtonUp(UIButton sender)
	{
		if (!mFormIsReady)
		{
			return;
		}

		if (sender == mPauseButton)
		{
			mFormIsReady = false;
			onGamePaused();
		}
		else if (sender == mGameTimeButton || sender == mRoundButton)
		{
			if (mInGameDlg != null)
			{
				mInGameDlg.destroy();
				mInGameDlg = null;
				MyUI.destroyContainers();

				setWidgetsAlpha(mConfig.mHUDTransparency);
			}
			else
			{
				setWidgetsAlpha(0.15f);

				MyUIContext myUIContext = new MyUIContext();
				myUIContext.teamGamePlay = mContext.teamGamePlay;
				myUIContext.matchRunning = true;
				myUIContext.showScore = false;
				myUIContext.showRank = false;
				myUIContext.showGameScore = false;
				myUIContext.showInGameInfo = true;
				myUIContext.animEnterPlayer = true;
				mInGameDlg = new MyUIInGameScoreDialog(this, myUIContext);
				mInGameDlg.createDialog();
			}
		}
		else if (sender != null)
		{
			// Loadout menu
			mConfig.mSelectedLoadoutIndex = (int)sender.userData1;
			createThrowableSprite(true);
			loadConfig3();
			updateLoadoutVisibility(false);
		}		
	}

	/// <summary>
	/// Input is cut before navigating. The context carries whether the scope overlay is open, so
	/// createLayout can reopen it on return.
	/// </summary>
	void onGamePaused()
	{
		// Just in case
		mPlayerHandler.AllowGameplayInput.Set(false);
		mPlayerHandler.PauseGame.Set(true);

		MyUIContext myUIContext = new MyUIContext();
		myUIContext.inGameOptions = true;
		myUIContext.matchRunning = mContext.matchRunning;
		myUIContext.sniperViewActive = !mZoomView.hidden;
		myUIContext.multiplayer = mContext.multiplayer;
		myUIContext.gameModeId = mContext.gameModeId;
		myUIContext.teamGamePlay = mContext.teamGamePlay;
		navigateTo(MyUI.SCREEN_OPTIONS, myUIContext);
	}
}
