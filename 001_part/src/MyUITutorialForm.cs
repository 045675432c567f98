/*
 * Runs an interactive tutorial on top of the game layout form. It takes the player through
 * looking, moving, walking to a weapon, firing, running, crouching, picking up a sniper rifle and
 * zooming, then loads the menu level. The constructor subscribes to static game and touch events
 * and deactivates the pickups and extra enemies. createLayout builds the overlay widgets, enters
 * the first state and starts a periodic update. That update blinks hints and runs countdowns,
 * while event handlers (joystick, swipe, weapon change, enemy death, button presses) advance the
 * state through setState; destroy must remove every subscription the constructor added.
 */
using UnityEngine;
using System;

public class MyUITutorialForm : MyUIGameLayoutForm
{
	/// <summary>
	/// Members are declared in tutorial order, because most advances pass ++mTutorialState to
	/// setState; inserting or reordering members changes the sequence the player sees.
	/// </summary>
	enum TutorialState
	{
		HowtoLook,
		HowtoMove,
		HowtoMoveFwd,
		HowtoFire,
		HowtoFireLooking,
		HowtoRun,
		HowtoCrouch,
		GetTheSniper,
		HowtoZoom,
		Completed
	}

	/// <summary>
	/// Depth given to the two half-screen hint buttons.
	/// </summary>
	public const int MAIN_TUTORIAL_Z = 20;
	/// <summary>
	/// Seconds of swiping in the move zone that must accumulate in mStateDuration before a swipe
	/// end checks for too many separate swipes; it is reloaded after each check.
	/// </summary>
	private const float HOWTO_MOVEFWD_THRESHOLD = 0.5f;
	/// <summary>
	/// Seconds the red failure message stays before a new swipe start may put the get-weapon hint
	/// back.
	/// </summary>
	private const float MESSAGE_WAITING = 2f;
	/// <summary>
	/// Seconds between meeting a firing goal and moving to the next state.
	/// </summary>
	private const float NEXT_EVENT_WAITING = 5f;
	/// <summary>
	/// Seconds the tip label keeps pulsing after each state change before it is held at full alpha.
	/// </summary>
	private const float MSG_ANIM_TIME = 5f;
	/// <summary>
	/// Added to the visible progress bar on each qualifying joystick update or swipe event; 1 /
	/// 0.0075 ≈ 134 events fill a bar from 0 to 1.
	/// </summary>
	private const float PROGRESS_INC = 0.0075f;

	/// <summary>
	/// Scaled horizontal padding, e.g. 80 pixels at a scale factor of 2; it is subtracted on both
	/// sides to get the text wrap width.
	/// </summary>
	public int SIDE_PADDING = (int)(40 * UI.UIScaleFactor);

	private UIButton mHowtoMoveButton;
	private UIButton mHowtoLookButton;
	private UIButton mHowtoMoveFwdButton;

	/// <summary>
	/// Positioned three times in createLayout only to capture the three finger positions below,
	/// then kept hidden.
	/// </summary>
	private UIButton mTouchFinger;

	private UITextInstance mHowtoMoveTip;
	private UITextInstance mHowtoMoveTitle;
	private UITextInstance mHowtoLookTip;
	private UITextInstance mHowtoLookTitle;
	private UITextInstance mHowtoMoveFwdTip;
	private UISprite mTapAnimation;
	private UISprite mTapAnimation1;
	private UIProgressBar mProgress1;
	private UIProgressBar mProgress2;

	private Vector3 mTouchFingerStartPos;
	private Vector3 mTouchFingerTopPos;
	private Vector3 mTouchFingerDownPos;

	/// <summary>
	/// Counted down every update tick; while it is above zero, swipe starts leave the failure
	/// message in place.
	/// </summary>
	private float mMessageWaiting = 0f;

	/// <summary>
	/// Number of swipe starts in the move zone during HowtoMoveFwd since the last check in
	/// On_SwipeEnd.
	/// </summary>
	private int mMoveSwing = 0;
	/// <summary>
	/// Countdown used by processCounter once mStateDone is set.
	/// </summary>
	private float mCounter = 0f;
	/// <summary>
	/// Reduced by Time.deltaTime during qualifying joystick and swipe events; it is compared
	/// against zero only in the HowtoMoveFwd branch of On_SwipeEnd.
	/// </summary>
	private float mStateDuration = 0f;
	/// <summary>
	/// Per-state flag; once set, updateGeneric stops toggling that state's highlighted button, and
	/// in HowtoRun it arms the position check.
	/// </summary>
	private bool mAnimDone = false;
	/// <summary>
	/// Set when a firing goal is met; it lets processCounter start counting mCounter down.
	/// </summary>
	private bool mStateDone = false;
	/// <summary>
	/// While false, updateGeneric counts down mMsgTime and drives the tip's alpha; setState clears
	/// it on every change.
	/// </summary>
	private bool mMsgAnimDone = false;
	private float mMsgTime = 0f;

	private GameObject mSniperWeaponObj;
	private GameObject mWeaponObj;

	private GameObject mEnemyDummyObj;
	private GameObject mEnemySniperObj;

	private GameObject[] mEnemyDummyFireObj;

	/// <summary>
	/// Counts every CPU death reported while this form is subscribed and is never reset, so kills
	/// made in HowtoFire count toward the five needed in HowtoFireLooking.
	/// </summary>
	private int mNbEnemyDead = 0;

	public UIToolkit mTutorialUiToolkit;
	
	private TutorialState mTutorialState;

	/// <summary>
	/// Each static subscription here has a matching removal in destroy; a missing pair would leave
	/// the event holding this form after it is gone. The dummy found as EnemyDummy is not
	/// deactivated, so it is the first target, while the pickups, the sniper enemy and the tagged
	/// dummies wait for their states.
	/// </summary>
	public MyUITutorialForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext)
	{
		vp_FPWeaponHandler.On_SetWeapon += onSetWeapon;
		SoldierAI.On_CPU_Enemy_Dead += onCpuEnemyDead;
		vp_FPCamera.On_ZoomStarted += onZoomStarted;
		vp_FPCamera.On_ZoomStopped += onZoomStopped;
		GameManager.On_Joystick_Update += onMFiJoystickUpdate;
		vp_Shooter.On_FireShot += onFire;

		EasyTouch.On_SwipeStart += On_SwipeStart;
		EasyTouch.On_Swipe += On_Swipe;
		EasyTouch.On_SwipeEnd += On_SwipeEnd;

		// The toolkit must be loaded before the Find below, which looks up the object by that same
		// name.
		UI.loadUIToolkit("UIToolkit_tutorial");
		mTutorialUiToolkit = GameObject.Find("UIToolkit_tutorial").GetComponent<UIToolkit>();

		mWeaponObj = GameObject.Find("PickupAssaultUSA");
		mSniperWeaponObj = GameObject.Find("PickupSniper");

		mEnemyDummyObj = GameObject.Find("EnemyDummy");
		mEnemySniperObj = GameObject.Find("EnemySniper");

		mEnemyDummyFireObj = GameObject.FindGameObjectsWithTag("EnemyDummy");

		vp_Utility.Activate(mWeaponObj, false);
		vp_Utility.Activate(mSniperWeaponObj, false);
		vp_Utility.Activate(mEnemySniperObj, false);
		for (int i = 0; i < mEnemyDummyFireObj.Length; ++i)
		{
			vp_Utility.Activate(mEnemyDummyFireObj[i], false);
		}
    }

    /// <summary>
    /// Widgets keep the positions set in createLayout; a refresh does not move them.
    /// </summary>
    public override void refreshLayout()
    {
    }

	/// <summary>
	/// Builds the tutorial widgets, then the base game layout, then the tap animations, and only
	/// then enters HowtoLook and starts the update loop. The order matters because the base calls
	/// in between change the widgets' visibility.
	/// </summary>
	public override void createLayout()
	{
		mHowtoLookButton = UIButton.create(mTutorialUiToolkit, "tutorial_joystick.png", "tutorial_joystick_on.png", 0, 0, MAIN_TUTORIAL_Z);
		mHowtoMoveButton = UIButton.create(mTutorialUiToolkit, "tutorial_joystick.png", "tutorial_joystick_on.png", 0, 0, MAIN_TUTORIAL_Z);
		// Each hint button covers one half of the screen at full height, one for each thumb.
		mHowtoLookButton.setSize(UI.width / 2, UI.height);
		mHowtoMoveButton.setSize(UI.width / 2, UI.height);

		// Create Texts
		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		// Wrap width is the half-screen width less padding on both sides, e.g. 512 − 2 × 40 = 432
		// on a 1024-wide screen at scale 1.
		mTextCreator.lineWrapWidth = mHowtoLookButton.width - SIDE_PADDING * 2;

		mHowtoLookTitle = mTextCreator.addTextInstance(LanguageManager.GetText("labelTutorialLookArea"), 0.0f, 0.0f, 0.85f, 19, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mHowtoLookTitle.parentUIObject = mHowtoLookButton;
		mHowtoLookTitle.positionFromTop(0.15f);

		mHowtoLookTip = mTextCreator.addTextInstance(LanguageManager.GetText("labelTutorialLook"), 0.0f, 0.0f, 0.65f, 19, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mHowtoLookTip.parentUIObject = mHowtoLookButton;
		mHowtoLookTip.positionFromTop(0.3f);

        mProgress1 = UIProgressBar.create(mTutorialUiToolkit, "progressbar.png", 0, 0);
        mProgress1.parentUIObject = mHowtoLookButton;
        // Left offset as a fraction of the half-screen parent that centres a span of 350 scaled
        // pixels, e.g. width 1024 at scale 1: (512 − 350) / 2 / 512 ≈ 0.158.
        float lProgressBarWidth = (UI.width / 2f - 350 * UI.UIScaleFactor) / 2 / (UI.width / 2f);
        mProgress1.positionFromTopLeft(0.21f, lProgressBarWidth);

        mProgress1.resizeTextureOnChange = true;
        mProgress1.value = 0.0f;

		// The look area goes on the right for right-handed play and on the left for left-handed
		// play; the move area below takes the opposite side.
		if (mConfig.mLeftHanded)
			mHowtoLookButton.positionFromTopLeft(0, 0);
		else
			mHowtoLookButton.positionFromTopRight(0, 0);

		mHowtoMoveTitle = mTextCreator.addTextInstance(LanguageManager.GetText("labelTutorialMoveArea"), 0.0f, 0.0f, 0.85f, 19, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mHowtoMoveTitle.parentUIObject = mHowtoMoveButton;
		mHowtoMoveTitle.positionFromTop(0.15f);

		mHowtoMoveTip = mTextCreator.addTextInstance(LanguageManager.GetText("labelTutorialMove"), 0.0f, 0.0f, 0.65f, 19, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mHowtoMoveTip.parentUIObject = mHowtoMoveButton;
		mHowtoMoveTip.positionFromTop(0.3f);

        mProgress2 = UIProgressBar.create(mTutorialUiToolkit, "progressbar.png", 0, 0);
        mProgress2.parentUIObject = mHowtoMoveButton;
        lProgressBarWidth = (UI.width / 2f - 350 * UI.UIScaleFactor) / 2 / (UI.width / 2f);
        mProgress2.positionFromTopLeft(0.21f, lProgressBarWidth);

        mProgress2.resizeTextureOnChange = true;
        mProgress2.value = 0.0f;

		if (mConfig.mLeftHanded)
			mHowtoMoveButton.positionFromTopRight(0, 0);
		else
			mHowtoMoveButton.positionFromTopLeft(0, 0);

		// A strip one fifth the height of a half-screen button, on the first toolkit. Its tip text
		// is reused as the message line for every later state through createTipLabel.
		mHowtoMoveFwdButton = UIButton.create(UI.firstToolkit, "text_button_black.png", "text_button_black.png", 0, 0, 15);
		mHowtoMoveFwdButton.setSize(mHowtoLookButton.width, mHowtoLookButton.height / 5f);

		mHowtoMoveFwdTip = mTextCreator.addTextInstance(LanguageManager.GetText("labelTutorialGetWeapon"), 0.0f, 0.0f, 0.65f, 14, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mHowtoMoveFwdTip.parentUIObject = mHowtoMoveFwdButton;
		mHowtoMoveFwdTip.positionFromTop(0.15f);
		mHowtoMoveFwdButton.positionFromTop(0.1f);

		// Only the sign of the second argument flips with handedness, mirroring the finger
		// horizontally; each position is copied out right after placement.
		mTouchFinger = UIButton.create(mTutorialUiToolkit, "thumb_tap8_touch.png", "thumb_tap8_touch.png", 0, 0, 13);
		if (mConfig.mLeftHanded)
			mTouchFinger.positionFromCenter(0.5f, 0.25f);
		else
			mTouchFinger.positionFromCenter(0.5f, -0.25f);
		mTouchFingerDownPos = new Vector3(mTouchFinger.position.x, mTouchFinger.position.y, mTouchFinger.position.z);

		if (mConfig.mLeftHanded)
			mTouchFinger.positionFromCenter(-0.5f, 0.25f);
		else
			mTouchFinger.positionFromCenter(-0.5f, -0.25f);
		mTouchFingerTopPos = new Vector3(mTouchFinger.position.x, mTouchFinger.position.y, mTouchFinger.position.z);

		if (mConfig.mLeftHanded)
			mTouchFinger.positionFromCenter(0.0f, 0.25f);
		else
			mTouchFinger.positionFromCenter(0.0f, -0.25f);
		mTouchFingerStartPos = new Vector3(mTouchFinger.position.x, mTouchFinger.position.y, mTouchFinger.position.z);

		mTouchFinger.hidden = true;

		// The wrap settings are applied again after the base layout, so text created later uses
		// the half-screen width whatever the base left set.
		base.createGameLayout();

		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		mTextCreator.lineWrapWidth = mHowtoLookButton.width - SIDE_PADDING * 2;

		// With false, this class's override un-hides every tutorial widget; setState(HowtoLook)
		// below hides again those the first state does not need.
		updateActionButtonsState(false);

		loadConfig();

		// Fire, crouch and aim buttons are revealed one at a time by setState, in the states that
		// teach them.
		updateActionButtonsVisibility(false);
		updateWeaponVisibility(false);

		// Touch animation
		mTapAnimation = mTutorialUiToolkit.addSprite("thumb_tap1.png", 0, 0, 13);
		// Each of these animations has 15 frames at 0.05 s, i.e. 0.75 s; "dtouch" has 26 frames,
		// i.e. 1.3 s.
		mTapAnimation.addSpriteAnimation("tap", 0.05f, new string[]
		{
			"thumb_tap1.png", "thumb_tap2.png", "thumb_tap3.png", "thumb_tap4.png", "thumb_tap5.png", "thumb_tap6.png", "thumb_tap7.png", "thumb_tap8.png",
			"thumb_tap8.png", "thumb_tap8.png", "thumb_tap8.png", "thumb_tap8.png", "thumb_tap8.png", "thumb_tap8.png", "thumb_tap8.png"
		});
		mTapAnimation.addSpriteAnimation("touch", 0.05f, new string[]
		{
			"thumb_tap1.png", "thumb_tap2.png", "thumb_tap3.png", "thumb_tap4.png", "thumb_tap5.png", "thumb_tap6.png", "thumb_tap7.png", "thumb_tap8_touch.png",
			"thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png"
		});
		mTapAnimation.addSpriteAnimation("dtouch", 0.05f, new string[]
		{
			"thumb_tap1.png", "thumb_tap2.png", "thumb_tap3.png", "thumb_tap4.png", "thumb_tap5.png", "thumb_tap6.png", "thumb_tap7.png", "thumb_tap8_touch.png", 
			"thumb_tap5.png", "thumb_tap3.png", "thumb_tap1.png", "thumb_tap3.png", "thumb_tap5.png", 
			"thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", 
			"thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png"
		});

		mTapAnimation.positionFromLeft(0.2f);
		mTapAnimation.hidden = true;

        mTapAnimation1 = mTutorialUiToolkit.addSprite("thumb_tap1.png", 0, 0, 13);
        mTapAnimation1.addSpriteAnimation("tap", 0.05f, new string[]
		{
			"thumb_tap1.png", "thumb_tap2.png", "thumb_tap3.png", "thumb_tap4.png", "thumb_tap5.png", "thumb_tap6.png", "thumb_tap7.png", "thumb_tap8.png",
			"thumb_tap8.png", "thumb_tap8.png", "thumb_tap8.png", "thumb_tap8.png", "thumb_tap8.png", "thumb_tap8.png", "thumb_tap8.png"
		});
        mTapAnimation1.addSpriteAnimation("touch", 0.05f, new string[]
		{
			"thumb_tap1.png", "thumb_tap2.png", "thumb_tap3.png", "thumb_tap4.png", "thumb_tap5.png", "thumb_tap6.png", "thumb_tap7.png", "thumb_tap8_touch.png",
			"thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png"
		});
        mTapAnimation1.addSpriteAnimation("dtouch", 0.05f, new string[]
		{
			"thumb_tap1.png", "thumb_tap2.png", "thumb_tap3.png", "thumb_tap4.png", "thumb_tap5.png", "thumb_tap6.png", "thumb_tap7.png", "thumb_tap8_touch.png", 
			"thumb_tap5.png", "thumb_tap3.png", "thumb_tap1.png", "thumb_tap3.png", "thumb_tap5.png", 
			"thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", 
			"thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png"
		});

        mTapAnimation1.positionFromRight(0.2f);
        mTapAnimation1.hidden = true;

		// The first state must be set before the periodic update starts, so the first tick already
		// sees a valid state.
		setState(TutorialState.HowtoLook);

		processUpdateGeneric(true, MyUI.GENERIC_UPDATE_RATE);
	}

	/// <summary>
	/// Stops the periodic update before teardown so updateGeneric does not run on widgets that
	/// destroy is about to null.
	/// </summary>
	public override void preDestroy()
	{
		base.preDestroy();

		processUpdateGeneric(false, MyUI.GENERIC_UPDATE_RATE);
	}

	/// <summary>
	/// Mirrors the constructor's subscriptions one for one, unloads the tutorial toolkit and
	/// destroys each widget. Sprite animations are stopped and destroyed before their sprite.
	/// </summary>
	public override void destroy()
	{
		base.destroy();

		UI.unloadUIToolkit("UIToolkit_tutorial");
		mTutorialUiToolkit = null;

		vp_FPWeaponHandler.On_SetWeapon -= onSetWeapon;
		SoldierAI.On_CPU_Enemy_Dead -= onCpuEnemyDead;
		vp_FPCamera.On_ZoomStarted -= onZoomStarted;
		vp_FPCamera.On_ZoomStopped -= onZoomStopped;
		GameManager.On_Joystick_Update -= onMFiJoystickUpdate;
		vp_Shooter.On_FireShot -= onFire;

		EasyTouch.On_SwipeStart -= On_SwipeStart;
		EasyTouch.On_Swipe -= On_Swipe;
		EasyTouch.On_SwipeEnd -= On_SwipeEnd;

		mHowtoMoveButton.destroy();
		mHowtoMoveButton = null;
		mHowtoMoveTitle.destroy();
		mHowtoMoveTitle = null;
		mHowtoMoveTip.destroy();
		mHowtoMoveTip = null;

		mHowtoLookButton.destroy();
		mHowtoLookButton = null;
		mHowtoLookTitle.destroy();
		mHowtoLookTitle = null;
		mHowtoLookTip.destroy();
		mHowtoLookTip = null;

		mHowtoMoveFwdButton.destroy();
		mHowtoMoveFwdButton = null;
		mHowtoMoveFwdTip.destroy();
		mHowtoMoveFwdTip = null;

		mTouchFinger.destroy();
		mTouchFinger = null;

        mTapAnimation.stopSpriteAnimation("tap");
        mTapAnimation.destroyAnimation("tap");
        mTapAnimation.stopSpriteAnimation("touch");
        mTapAnimation.destroyAnimation("touch");
        mTapAnimation.stopSpriteAnimation("dtouch");
        mTapAnimation.destroyAnimation("dtouch");
        mTapAnimation.destroy();
        mTapAnimation = null;
        mTapAnimation1.stopSpriteAnimation("tap");
        mTapAnimation1.destroyAnimation("tap");
        mTapAnimation1.stopSpriteAnimation("touch");
        mTapAnimation1.destroyAnimation("touch");
        mTapAnimation1.stopSpriteAnimation("dtouch");
        mTapAnimation1.destroyAnimation("dtouch");
        mTapAnimation1.destroy();
        mTapAnimation1 = null;

        mProgress1.destroy();
        mProgress1 = null;
        mProgress2.destroy();
        mProgress2 = null;
	}

	/// <summary>
	/// Fades the tutorial widgets in step with the base widgets and keeps the radar hidden; the
	/// progress bars and tap sprites are not faded here.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		mRadar.hidden = true;

		if (aDecrease)
		{
			mHowtoMoveButton.decreaseAlpha(ALPHA_STEP);
			mHowtoLookTip.decreaseAlpha(ALPHA_STEP);
			mHowtoMoveTip.decreaseAlpha(ALPHA_STEP);
			mHowtoMoveTitle.decreaseAlpha(ALPHA_STEP);
			mHowtoLookButton.decreaseAlpha(ALPHA_STEP);
			mHowtoLookTitle.decreaseAlpha(ALPHA_STEP);
			mHowtoMoveFwdButton.decreaseAlpha(ALPHA_STEP);
			mHowtoMoveFwdTip.decreaseAlpha(ALPHA_STEP);
		}
		else
		{
			mHowtoMoveButton.increaseAlpha(ALPHA_STEP);
			mHowtoLookTip.increaseAlpha(ALPHA_STEP);
			mHowtoMoveTip.increaseAlpha(ALPHA_STEP);
			mHowtoMoveTitle.increaseAlpha(ALPHA_STEP);
			mHowtoLookButton.increaseAlpha(ALPHA_STEP);
			mHowtoLookTitle.increaseAlpha(ALPHA_STEP);
			mHowtoMoveFwdButton.increaseAlpha(ALPHA_STEP);
			mHowtoMoveFwdTip.increaseAlpha(ALPHA_STEP);
		}
	}

	/// <summary>
	/// Absolute version of updateWidgetsAlpha for the same set of widgets.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mRadar.hidden = true;

		mHowtoMoveButton.setAlpha(aPercentage);
		mHowtoLookTip.setAlpha(aPercentage);
		mHowtoMoveTip.setAlpha(aPercentage);
		mHowtoMoveTitle.setAlpha(aPercentage);
		mHowtoLookButton.setAlpha(aPercentage);
		mHowtoLookTitle.setAlpha(aPercentage);
		mHowtoMoveFwdButton.setAlpha(aPercentage);
		mHowtoMoveFwdTip.setAlpha(aPercentage);
	}

	/// <summary>
	/// Runs every GENERIC_UPDATE_RATE; flipping highlighted on each tick makes the current hint
	/// button blink until mAnimDone stops it.
	/// </summary>
	public override void updateGeneric()
	{
		// Animate Buttons for tutorial HowtoLook & HowtoMove
		switch (mTutorialState)
		{
			case TutorialState.HowtoLook:
				mHowtoLookButton.highlighted = !mHowtoLookButton.highlighted;
				break;
			case TutorialState.HowtoMove:
				mHowtoMoveButton.highlighted = !mHowtoMoveButton.highlighted;
				break;
			case TutorialState.HowtoFire:
                if (!mAnimDone)
                {
                    mFireButton.highlighted = !mFireButton.highlighted;
                }
				processCounter();
				break;
			case TutorialState.HowtoFireLooking:
				processCounter();
				break;
			case TutorialState.HowtoRun:
				if (!mAnimDone)
				{
					// HowtoRun first waits for the run action to be active (or for onRunDown),
					// then advances once the player's z reaches −55.
					if (mPlayerHandler.Run.Active) mAnimDone = true;
				}
				else if (mPlayer.transform.position.z >= -55.0f)
				{
					setState(TutorialState.HowtoCrouch);
				}
				break;
			case TutorialState.HowtoCrouch:
				if (!mAnimDone)
				{
					mCrouchButton.highlighted = !mCrouchButton.highlighted;
				}
				// Next state will be triggered by event.
				break;
			case TutorialState.HowtoZoom:
				if (!mAnimDone)
				{
					mAimButton.highlighted = !mAimButton.highlighted;
				}
				break;
		}

		// Counts down without a floor; only the sign matters to On_SwipeStart.
		mMessageWaiting -= MyUI.GENERIC_UPDATE_RATE;

		// While mMsgTime is positive, each tick restarts a 0.5 s bounce tween of the tip from 0.1
		// to 0.9 alpha; after MSG_ANIM_TIME seconds of ticks the tip is held at full alpha.
		if (!mMsgAnimDone)
		{
			mMsgTime -= MyUI.GENERIC_UPDATE_RATE;
			if (mMsgTime <= 0.0f)
			{
				mHowtoMoveFwdTip.setAlpha(1f);
			}
			else
			{
				mHowtoMoveFwdTip.alphaFromTo(0.5f, 0.1f, 0.9f, Easing.Bounce.easeInOut);
			}
		}
	}

	/// <summary>
	/// Called from the firing states; after mStateDone, mCounter falls by one tick interval per
	/// call, so with NEXT_EVENT_WAITING of 5 s the state moves HowtoFire → HowtoFireLooking or
	/// HowtoFireLooking → HowtoRun about 5 s after the goal.
	/// </summary>
	private void processCounter()
	{
		if (mStateDone)
		{
			mCounter -= MyUI.GENERIC_UPDATE_RATE;
			if (mCounter <= 0.0f)
			{
				setState(++mTutorialState);					
			}
		}
	}

	/// <summary>
	/// Configures widgets, scene objects and camera for newState, then restarts the tip pulse and
	/// stores the state.
	/// </summary>
	private void setState(TutorialState newState)
	{
		switch(newState)
		{
			// The static joystick is hidden while looking is taught; if the joystick is configured
			// visible, the title and area button are hidden but the tip stays.
			case TutorialState.HowtoLook:
				GameManager.Manager.HideStaticJoystick = true;
				mPlayerHandler.AllowGameplayInput.Set(true);

				mProgress1.hidden = false;
				mProgress2.hidden = true;
				mHowtoLookTitle.hidden = mConfig.mJoystickVisible;
				mHowtoLookTip.hidden = false;
				mHowtoLookButton.hidden = mConfig.mJoystickVisible;

				mHowtoMoveTitle.hidden = true;
				mHowtoMoveTip.hidden = true;
				mHowtoMoveButton.hidden = true;

				mHowtoMoveFwdButton.hidden = true;
				mHowtoMoveFwdTip.hidden = true;
				break;
			case TutorialState.HowtoMove:
				mProgress1.hidden = true;
				mProgress2.hidden = false;
				mHowtoLookTitle.hidden = true;
				mHowtoLookTip.hidden = true;
				mHowtoLookButton.hidden = true;

				mHowtoMoveTitle.hidden = mConfig.mJoystickVisible;
				mHowtoMoveTip.hidden = false;
				mHowtoMoveButton.hidden = mConfig.mJoystickVisible;

				mHowtoMoveFwdButton.hidden = true;
				mHowtoMoveFwdTip.hidden = true;

				// Controls config is reloaded before the static joystick is shown again for the
				// move step.
				mConfig.loadControlsConfig();
				GameManager.Manager.HideStaticJoystick = false;
				break;
			case TutorialState.HowtoMoveFwd:
				mProgress1.hidden = true;
				mProgress2.hidden = true;
				mHowtoLookTitle.hidden = true;
				mHowtoLookTip.hidden = true;
				mHowtoLookButton.hidden = true;

				mHowtoMoveTitle.hidden = true;
				mHowtoMoveTip.hidden = true;
				mHowtoMoveButton.hidden = true;

				mHowtoMoveFwdButton.hidden = false;
				mHowtoMoveFwdTip.hidden = false;
				
				// Resets the swipe check, reveals the rifle pickup and turns the camera toward it
				// over 0.4.
				mStateDuration = HOWTO_MOVEFWD_THRESHOLD;
				mMoveSwing = 0;

				vp_Utility.Activate(mWeaponObj, true);
        		GameManager.Manager.mAppManager.Camera.LookAt(mWeaponObj.transform.position, 0.4f);
				break;
			case TutorialState.HowtoFire:
				createTipLabel(LanguageManager.GetText("labelTutorialFire"), Color.white);

				// Widens the fire button's touch area by a fifth of the screen width on each edge.
				mFireButton.highlightedTouchOffsets = new UIEdgeOffsets(UI.width / 5);
				mFireButton.hidden = false;
				mFireButton.disabled = false;
				mAnimDone = false;
				mStateDone = false;

				GameManager.Manager.mAppManager.Camera.LookAt(mEnemyDummyObj.transform.position, 0.4f);
				break;
			// Reveals every EnemyDummy-tagged object; onCpuEnemyDead needs five total kills here.
			case TutorialState.HowtoFireLooking:
				createTipLabel(LanguageManager.GetText("labelTutorialFireLooking"), Color.white);

				for (int i = 0; i < mEnemyDummyFireObj.Length; ++i)
				{
					vp_Utility.Activate(mEnemyDummyFireObj[i], true);
				}
				mAnimDone = false;
				mStateDone = false;
				break;
			// Turns the sniper enemy into a CPU-shooting sniper and activates it, and shows the
			// message strip again.
			case TutorialState.HowtoRun:
				createTipLabel(LanguageManager.GetText("labelTutorialRun"), Color.white);

        		GameManager.Manager.mAppManager.Camera.LookAt(mEnemySniperObj.transform.position, 0.4f);
				SoldierAI lSoldierAI = mEnemySniperObj.GetComponent<SoldierAI>();
				lSoldierAI.Sniper = true;
				vp_Utility.Activate(mEnemySniperObj, true);
				vp_Shooter lShooter = mEnemySniperObj.GetComponentInChildren<vp_Shooter>();
				lShooter.ShootingFromCPU = true;
				mAnimDone = false;

				mHowtoMoveFwdButton.hidden = false;
				mHowtoMoveFwdTip.hidden = false;
				break;
			case TutorialState.HowtoCrouch:
				mTapAnimation.hidden = true;
				mTapAnimation1.hidden = true;

				createTipLabel(LanguageManager.GetText("labelTutorialCrouch"), Color.white);

				mCrouchButton.hidden = false;
				mCrouchButton.disabled = false;
				mAnimDone = false;
				break;
			// The sniper pickup appears here; onSetWeapon advances only when the new weapon name
			// contains "Sniper".
			case TutorialState.GetTheSniper:
				createTipLabel(LanguageManager.GetText("labelTutorialSniper"), Color.white);
				vp_Utility.Activate(mSniperWeaponObj, true);
				break;
			case TutorialState.HowtoZoom:
				createTipLabel(LanguageManager.GetText("labelTutorialZoom"), Color.white);

        		GameManager.Manager.mAppManager.Camera.LookAt(mEnemySniperObj.transform.position, 0.8f);
				mAimButton.hidden = false;
				mAimButton.disabled = false;
				mAnimDone = false;
				break;
			// Marks the tutorial as shown, saves it, then after 8 s loads the menu level, opening
			// customize when launched manually and the main screen otherwise.
			case TutorialState.Completed:
				createTipLabel(LanguageManager.GetText("labelTutorialCompleted"), Color.white);

				mConfig.mTutorialShown = true;
				mConfig.saveControlsConfig();

				vp_Timer.In(8, ()=>{
									MyUIContext lContext = new MyUIContext();
									lContext.screenIdToNavigate = mContext.manualLaunch ? (short)UIIds.UIID_customize : (short)UIIds.UIID_main;
									MyUIGameInfo lGameInfo = new MyUIGameInfo();
									lGameInfo.levelName = "mainui";
									lGameInfo.context = lContext;
									loadGame(lGameInfo);
									});
				break;
		}

		// Every change restarts the pulsing message; the state is stored after the switch, so the
		// cases above run before mTutorialState reflects a direct call.
		mMsgAnimDone = false;
		mMsgTime = MSG_ANIM_TIME;
		mTutorialState = newState;
	}

	/// <summary>
	/// The move-forward tip is the single message line for all states, so each call replaces the
	/// previous message.
	/// </summary>
	private void createTipLabel(string aStr, Color aColor)
	{
		mHowtoMoveFwdTip.text = aStr;
		mHowtoMoveFwdTip.color = aColor;
	}

	/// <summary>
	/// Any weapon set during HowtoMoveFwd advances to HowtoFire. During GetTheSniper, only a
	/// current weapon whose name contains "Sniper" advances, and a null name does not. The base
	/// handler runs in every case.
	/// </summary>
	protected override void onSetWeapon(int aWeaponID)
	{
		if (mTutorialState == TutorialState.HowtoMoveFwd)
		{
			setState(++mTutorialState);
		}
		else if (mTutorialState == TutorialState.GetTheSniper)
		{
			string lWeaponName = mPlayerHandler.CurrentWeaponName.Get();
			bool lSniperLoaded = (lWeaponName != null) && (lWeaponName.IndexOf("Sniper") >= 0);
			if (lSniperLoaded)
			{
				setState(++mTutorialState);
			}
		}
        base.onSetWeapon(aWeaponID);
	}

	/// <summary>
	/// In HowtoFire any kill starts the countdown; in HowtoFireLooking the total must reach five.
	/// Each further qualifying kill resets mCounter to 5 s and delays the advance. In HowtoZoom any
	/// kill completes the tutorial.
	/// </summary>
	void onCpuEnemyDead (string aCpuName)
	{
		++mNbEnemyDead;
		if ((mTutorialState == TutorialState.HowtoFire) || 
			((mTutorialState == TutorialState.HowtoFireLooking) && (mNbEnemyDead >= 5)))
		{
			mCounter = NEXT_EVENT_WAITING;
			mStateDone = true;
		}
		if (mTutorialState == TutorialState.HowtoZoom)
		{
			setState(++mTutorialState);
		}
	}

	/// <summary>
	/// Counts separate swipes in the move zone during HowtoMoveFwd and puts the get-weapon hint
	/// back once the failure message has timed out.
	/// </summary>
	private void On_SwipeStart( Gesture gesture )
	{
		if (mTutorialState != TutorialState.HowtoMoveFwd) return;
		if (!mFpInput.isGestureInJoystickZone("m", gesture)) return;

		if (mMessageWaiting <= 0.0f)
		{
			createTipLabel(LanguageManager.GetText("labelTutorialGetWeapon"), Color.white);
		}

		mMoveSwing++;
	}

	/// <summary>
	/// Joystick input fills the look bar in HowtoLook (aMoveJoystick false) or the move bar in
	/// HowtoMove (true). The step advances when its bar reaches 1, about 134 updates from 0. In
	/// HowtoCrouch an active crouch also advances.
	/// </summary>
	void onMFiJoystickUpdate(bool aMoveJoystick)
	{
		// HowtoLook or HowtoMove do
		if ((mTutorialState == TutorialState.HowtoLook && !aMoveJoystick) ||
			(mTutorialState == TutorialState.HowtoMove && aMoveJoystick))
		{
			mStateDuration -= Time.deltaTime;
			if (!mProgress1.hidden) 
			{
				mProgress1.value += PROGRESS_INC;
			}
			if (!mProgress2.hidden) 
			{
				mProgress2.value += PROGRESS_INC;
			}
			if ((mTutorialState == TutorialState.HowtoLook && mProgress1.value >= 1f) ||
				(mTutorialState == TutorialState.HowtoMove && mProgress2.value >= 1f))
			{
				setState(++mTutorialState);
			}
		}
		else if (mTutorialState == TutorialState.HowtoCrouch)
		{
			if (mPlayerHandler.Crouch.Active)
			{
				mAnimDone = true;
				setState(++mTutorialState);
			}
		}
	}

	/// <summary>
	/// Fills bars like the joystick handler but never advances; the check happens at swipe end. In
	/// HowtoMoveFwd both bars are hidden, so only mStateDuration drops.
	/// </summary>
	private void On_Swipe(Gesture gesture)
	{
		// HowtoLook or HowtoMove or HowtoMoveFwd do
		if ((mTutorialState == TutorialState.HowtoLook && mFpInput.isGestureInJoystickZone("c", gesture)) ||
			(mTutorialState == TutorialState.HowtoMove && mFpInput.isGestureInJoystickZone("m", gesture)) ||
			(mTutorialState == TutorialState.HowtoMoveFwd && mFpInput.isGestureInJoystickZone("m", gesture)))
		{
			mStateDuration -= Time.deltaTime;
			if (!mProgress1.hidden) 
			{
				mProgress1.value += PROGRESS_INC;
			}
			if (!mProgress2.hidden) 
			{
				mProgress2.value += PROGRESS_INC;
			}
		}
	}

	/// <summary>
	/// Touch users advance from the look or move step only when a swipe ends with the bar full.
	/// </summary>
	private void On_SwipeEnd( Gesture gesture )
	{
		// HowtoLook or HowtoMove do
		if ((mTutorialState == TutorialState.HowtoLook) ||
			(mTutorialState == TutorialState.HowtoMove))
		{
			if ((mTutorialState == TutorialState.HowtoLook && mProgress1.value >= 1f) ||
				(mTutorialState == TutorialState.HowtoMove && mProgress2.value >= 1f))
			{
				setState(++mTutorialState);
			}
		}
		else if (mTutorialState == TutorialState.HowtoMoveFwd)
		{
			if (mFpInput.isGestureInJoystickZone("m", gesture))
			{
				// Once 0.5 s of swiping has accumulated, more than two swipe starts count as
				// failing to hold a steady push. For example, three short swipes totalling 0.6 s
				// give mMoveSwing 3, so the red message shows and holds for 2 s; then both
				// counters reset.
				if (mStateDuration <= 0.0f)
				{
					if (mMoveSwing > 2)
					{
						createTipLabel(LanguageManager.GetText("labelTutorialFailsMoving"), Color.red);
						mMessageWaiting = MESSAGE_WAITING;
					}

					mMoveSwing = 0;
					mStateDuration = HOWTO_MOVEFWD_THRESHOLD;
				}
			}
		}
	}


	/// <summary>
	/// In HowtoZoom, zooming makes the sniper enemy killable by clearing mInvicible, so a kill can
	/// complete the tutorial.
	/// </summary>
	protected override void onZoomStarted()
	{
		base.onZoomStarted();
		if (mTutorialState == TutorialState.HowtoZoom)
		{
			mTapAnimation.hidden = true;
			mTapAnimation1.hidden = true;

			SoldierAI lSoldierAI = mEnemySniperObj.GetComponent<SoldierAI>();
			lSoldierAI.mInvicible = false;
		}
	}
	
    /// <summary>
    /// A fire press stops the fire button blinking; the countdown still waits for a kill.
    /// </summary>
    protected override void onFireDown(UIButton sender) 
	{
        base.onFireDown(sender);
		if (mTutorialState == TutorialState.HowtoFire)
		{
			mFireButton.highlightedTouchOffsets = new UIEdgeOffsets(UI.width / 5);
			mAnimDone = true;
		}
	}

    protected override void onFireUp(UIButton sender) 
	{
        base.onFireUp(sender);
	}

    /// <summary>
    /// The crouch button advances from HowtoCrouch; onMFiJoystickUpdate offers the same advance for
    /// an active crouch.
    /// </summary>
    protected override void onCrouchDown(UIButton sender) 
	{
        base.onCrouchDown(sender);
		if (mTutorialState == TutorialState.HowtoCrouch)
		{
			mAnimDone = true;
			setState(++mTutorialState);
		}
	}

    protected override void onCrouchUp(UIButton sender) 
	{
        base.onCrouchUp(sender);
	}

    /// <summary>
    /// In HowtoRun, a run press enables the aim button and arms the position check in
    /// updateGeneric.
    /// </summary>
    protected override void onRunDown(UIButton sender) 
	{
        base.onRunDown(sender);
		if (mTutorialState == TutorialState.HowtoRun)
		{
			mAimButton.disabled = false;
			mAnimDone = true;
		}
	}

    protected override void onRunUp(UIButton sender) 
	{
        base.onRunUp(sender);
	}
	
	private void onButtonUp(UIButton sender)
	{
		if (!mFormIsReady) return;
    }

	/// <summary>
	/// Hides all tutorial widgets when action buttons are activated and shows all of them
	/// otherwise, overriding setState's visibility until the next setState.
	/// </summary>
	protected override void updateActionButtonsState(bool aActivate)
	{
		base.updateActionButtonsState(aActivate);
		mHowtoMoveButton.hidden = aActivate;
		mHowtoLookTip.hidden = aActivate;
		mHowtoMoveTip.hidden = aActivate;
		mHowtoMoveTitle.hidden = aActivate;
		mHowtoLookButton.hidden = aActivate;
		mHowtoLookTitle.hidden = aActivate;
		mHowtoMoveFwdButton.hidden = aActivate;
		mHowtoMoveFwdTip.hidden = aActivate;
	}
}
