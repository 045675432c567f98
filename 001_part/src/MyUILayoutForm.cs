/*
 * Lets the player rearrange and resize the game HUD on screen. createLayout builds the editor's
 * own widgets: Default and Done buttons, a transparency slider, move/aim area labels split by a
 * divider, and a labelled gamepad diagram. It then builds the game HUD and wires its buttons to
 * onButtonDownDisabled. Touching one of those buttons puts the mSelectedButton highlight over it
 * and records it in mOwnerSelectedButton. EasyTouch drag and pinch handlers then move or resize
 * the highlight and that button together, gated by mEditMode, mIsMoving and mIsResizing. Done
 * saves the config and navigates back; destroy removes the EasyTouch handlers the constructor
 * added.
 */
using UnityEngine;

public class MyUILayoutForm : MyUIGameLayoutForm
{
	private UIButton mSaveButton;

	private UIButton mDefaultButton;

	private UIButton mMoveAreaButton;

	private UIButton mAimAreaButton;

	private UIButton mDividerButton;

	private UIButton mTransparencyButton;

	private UIButton mGamepadButton;

	private UITextInstance mSaveCaption;

	private UITextInstance mDefaultCaption;

	private UITextInstance mMoveCaption;

	private UITextInstance mAimCaption;

	private UITextInstance mDividerLine;

	private UITextInstance mTransparencyCaption;

	private UIHorizontalLayout mButtonLayout;

	private UIHorizontalLayout mLabelLayout;

	/// <summary>
	/// Highlight overlay drawn over the HUD button being edited. It is disabled and starts hidden;
	/// it is shown and sized to match the chosen button.
	/// </summary>
	private UIButton mSelectedButton;

	/// <summary>
	/// The HUD element currently being edited, or null when nothing is selected. Every drag and
	/// pinch handler checks it before doing anything.
	/// </summary>
	private UIButton mOwnerSelectedButton;

	private UISlider mAimSlider;

	private UITextInstance mMFiFire;

	private UITextInstance mMFiJump;

	private UITextInstance mMFiCrouch;

	private UITextInstance mMFiSlowmotion;

	private UITextInstance mMFiReload;

	private UITextInstance mMFiZoomIn;

	private UITextInstance mMFiZoomOut;

	private UITextInstance mMFiAim;

	private UITextInstance mMFiPause;

	private UITextInstance mMFiMove;

	private UITextInstance mMFiLook;

	private UITextInstance mMFiMenu;

	/// <summary>
	/// Fixed alpha that refreshLayout uses for the whole form while a controller is connected, in
	/// place of the saved HUD transparency.
	/// </summary>
	private const float ALPHA_GAMEPAD = 0.75f;

	/// <summary>
	/// Each spacing value is scaled by UI.UIScaleFactor and truncated to int; with a factor of 1.5,
	/// 30f becomes 45.
	/// </summary>
	public int FIRST_COLUMN_LEFT = (int)(30f * UI.UIScaleFactor);

	public int FIRST_COLUMN_TOP = (int)(30f * UI.UIScaleFactor);

	private int ROW_SPACING = (int)(25f * UI.UIScaleFactor);

	/// <summary>
	/// True while HUD buttons can be selected, dragged and pinched. updateActionButtonsState sets
	/// it to the inverse of its argument.
	/// </summary>
	private bool mEditMode = true;

	private UIButton mTipButton;

	private UIButton mOkButton;

	private UIButton mTipButton1;

	private UIButton mTipButton2;

	private UIButton mTipButton3;

	private UITextInstance mLabelTip;

	private UITextInstance mOkCaption;

	private UITextInstance mLabelTip1;

	private UITextInstance mLabelTip2;

	private UITextInstance mLabelTip3;

	private UIVerticalPanel mVerticalPanel;

	private UIAbsoluteLayout mVerticalLayout;

	/// <summary>
	/// mIsMoving is set when a HUD button is touched and cleared on touch up or when a two-finger
	/// touch starts a resize. mIsResizing lasts from a two-finger touch until the pinch ends.
	/// </summary>
	private bool mIsMoving;

	private bool mIsResizing;

	/// <summary>
	/// Aspect base used to rescale the main HUD during a pinch. It is -1 for every other element,
	/// which turns the aspect correction off.
	/// </summary>
	private float mOriginalW;

	private float mOriginalH;

	public MyUILayoutForm(short aScreenId, MyUIContext aContext)
		: base(aScreenId, aContext)
	{
		// Pinch and two-finger gestures must be enabled for the resize handlers below to receive
		// events. The subscriptions are to static EasyTouch events, so destroy has to remove them.
		EasyTouch.SetEnable2FingersGesture(true);
		EasyTouch.SetEnablePinch(true);
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
		EasyTouch.On_PinchIn += On_PinchIn;
		EasyTouch.On_PinchOut += On_PinchOut;
		EasyTouch.On_PinchEnd += On_PinchEnd;
		EasyTouch.On_TouchDown2Fingers += On_TouchDown2Fingers;
		EasyTouch.On_SimpleTap += On_SimpleTap;
	}

	public override void refreshLayout()
	{
		base.refreshLayout();
		bool controllerConnected = mPlayerHandler.IsMFiControllerConnected.Get();
		// Radar, pause and slow-motion controls stay hidden whenever the layout is refreshed in
		// the editor.
		mRadar.hidden = true;
		mPauseButton.hidden = true;
		mSlomoButton.hidden = true;
		if (controllerConnected)
		{
			// With a controller the diagram and widgets use the fixed ALPHA_GAMEPAD instead of the
			// saved HUD transparency.
			setWidgetsAlpha(ALPHA_GAMEPAD);
		}
		else
		{
			// Without a controller, only the base widgets get the saved transparency, through the
			// base call; the editor's own widgets keep their current alpha.
			base.setWidgetsAlpha(mConfig.mHUDTransparency);
		}
	}

	/// <summary>
	/// The order of steps matters here. createGameLayout runs before the HUD buttons are wired, and
	/// loadConfig runs before the slider is set from mConfig.mHUDTransparency.
	/// </summary>
	public override void createLayout()
	{
		bool controllerConnected = mPlayerHandler.IsMFiControllerConnected.Get();
		// The divider is a transparent button 30 units wide and as tall as the screen. Its caption
		// is a column of bar characters centred on it, splitting the screen into the move and aim
		// halves.
		mDividerButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, 15);
		mDividerButton.setSize(30f, UI.height);
		mDividerLine = MyUIForm.mTextCreator.addTextInstance("|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n|\n", 0f, 0f, 0.85f, 14, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mDividerLine.parentUIObject = mDividerButton;
		mDividerLine.positionCenter();
		mDividerButton.positionFromTop(0f);
		// Area labels and the divider appear only in touch mode without a visible joystick, the
		// same rule updateActionButtonsState applies.
		mDividerButton.hidden = controllerConnected || mConfig.mJoystickVisible;
		mDividerLine.hidden = controllerConnected || mConfig.mJoystickVisible;
		mGamepadButton = UIButton.create(UI.firstToolkit, "gamepad.png", "gamepad.png", 0, 0, 10);
		// The gamepad image is drawn at three times its texture size. Each label below is placed
		// by fractional offsets relative to it, so the labels follow the image.
		mGamepadButton.setSize(mGamepadButton.width * 3f, mGamepadButton.height * 3f);
		mGamepadButton.positionFromCenter(0.13f, 0f);
		mMFiFire = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelFire"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiFire.parentUIObject = mGamepadButton;
		mMFiFire.positionFromTop(0.01f, 0.19f);
		mMFiAim = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelGyroscope"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiAim.parentUIObject = mGamepadButton;
		mMFiAim.positionFromTop(0.01f, -0.19f);
		mMFiZoomIn = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelZoomIn"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiZoomIn.parentUIObject = mGamepadButton;
		mMFiZoomIn.positionFromTop(0.065f, 0.35f);
		mMFiZoomOut = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelZoomOut"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiZoomOut.parentUIObject = mGamepadButton;
		mMFiZoomOut.positionFromTop(0.065f, -0.35f);
		mMFiJump = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelJump"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiJump.parentUIObject = mGamepadButton;
		mMFiJump.positionFromTop(0.53f, 0.35f);
		mMFiCrouch = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelCrouch"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiCrouch.parentUIObject = mGamepadButton;
		mMFiCrouch.positionFromTop(0.3f, 0.35f);
		mMFiSlowmotion = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelSlowMotion"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiSlowmotion.parentUIObject = mGamepadButton;
		mMFiSlowmotion.positionFromTop(0.4f, 0.38f);
		mMFiReload = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelReload"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiReload.parentUIObject = mGamepadButton;
		mMFiReload.positionFromTop(0.19f, 0.35f);
		mMFiPause = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelPause"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiPause.parentUIObject = mGamepadButton;
		mMFiPause.positionFromTop(0.01f);
		mMFiMove = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelMovement"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiMove.parentUIObject = mGamepadButton;
		mMFiMove.positionFromTop(0.39f, -0.38f);
		mMFiLook = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelAim"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiLook.parentUIObject = mGamepadButton;
		mMFiLook.positionFromBottom(0.007f, 0.14f);
		mMFiMenu = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelMenu"), 0f, 0f, 0.65f, 9, Color.black);
		mMFiMenu.parentUIObject = mGamepadButton;
		mMFiMenu.positionFromBottom(0.007f, -0.16f);
		mDefaultButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, 10);
		mDefaultButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mDefaultButton.onTouchUpInside += onButtonUp;
		mDefaultCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnDefault"), 0f, 0f, 0.85f, 9, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mDefaultCaption.parentUIObject = mDefaultButton;
		mDefaultCaption.positionCenter();
		// Both text buttons carry userDataExtended 1, and so does the slider below.
		mDefaultButton.userDataExtended = 1;
		mSaveButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, 10);
		mSaveButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mSaveButton.onTouchUpInside += onButtonUp;
		mSaveCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnDone"), 0f, 0f, 0.85f, 9, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mSaveCaption.parentUIObject = mSaveButton;
		mSaveCaption.positionCenter();
		mSaveButton.userDataExtended = 1;
		// The two buttons sit side by side with a scaled 40-unit gap, and the layout is placed
		// near the top of the screen.
		mButtonLayout = new UIHorizontalLayout((int)(40f * UI.UIScaleFactor));
		mButtonLayout.addChild(mDefaultButton, mSaveButton);
		mButtonLayout.matchSizeToContentSize();
		mButtonLayout.positionFromTop(0.035f);
		// The slider lines up with the left edge of the button row and sits below it.
		int aLeft = (int)mButtonLayout.position.x;
		// Worked example: if mSaveButton.position.y is -20 and its height is 40, aTop = 20 + 40 +
		// 20 = 80, so the slider sits half a button height below the row.
		int aTop = (int)(0f - mSaveButton.position.y + mSaveButton.height + mSaveButton.height / 2f);
		mAimSlider = UISlider.create(UI.firstToolkit, "knob.png", "slider.png", aLeft, aTop, UISliderLayout.Horizontal, 16, true);
		// Widens the slider's touch area by scaled margins so the knob is easier to grab.
		mAimSlider.highlightedTouchOffsets = new UIEdgeOffsets((int)(30f * UI.UIScaleFactor), (int)(20f * UI.UIScaleFactor), (int)(30f * UI.UIScaleFactor), (int)(20f * UI.UIScaleFactor));
		mAimSlider.onChange += onSliderChanged;
		// The slider is made as wide as the Done button.
		mAimSlider.setSize(mSaveButton.width, mAimSlider.height);
		mAimSlider.userDataExtended = 1;
		// Holds the "Transparency" caption, placed one caption height above the slider. The button
		// itself is hidden; only the caption's visibility changes later.
		mTransparencyButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", aLeft, (int)((float)aTop - mDefaultCaption.height), 15);
		mTransparencyCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelTransparency"), 0f, 0f, 0.65f, 14, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Bottom);
		mTransparencyCaption.parentUIObject = mTransparencyButton;
		mTransparencyCaption.positionFromLeft(0.01f);
		mTransparencyButton.hidden = true;
		string areaCaption = LanguageManager.GetText("labelMovement") + "\n" + LanguageManager.GetText("labelArea");
		// For these four languages the word order of the area caption is swapped, putting "Area"
		// first.
		if (LanguageManager.isLanguageFrench() || LanguageManager.isLanguageSpanish() || LanguageManager.isLanguageItalian() || LanguageManager.isLanguagePortuguese())
		{
			areaCaption = LanguageManager.GetText("labelArea") + "\n" + LanguageManager.GetText("labelMovement");
		}
		mMoveAreaButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, 15);
		mMoveCaption = MyUIForm.mTextCreator.addTextInstance(areaCaption, 0f, 0f, 0.85f, 14, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mMoveCaption.parentUIObject = mMoveAreaButton;
		mMoveCaption.positionCenter();
		mMoveCaption.hidden = controllerConnected || mConfig.mJoystickVisible;
		mMoveAreaButton.hidden = controllerConnected || mConfig.mJoystickVisible;
		areaCaption = LanguageManager.GetText("labelAim") + "\n" + LanguageManager.GetText("labelArea");
		if (LanguageManager.isLanguageFrench() || LanguageManager.isLanguageSpanish() || LanguageManager.isLanguageItalian() || LanguageManager.isLanguagePortuguese())
		{
			areaCaption = LanguageManager.GetText("labelArea") + "\n" + LanguageManager.GetText("labelAim");
		}
		mAimAreaButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, 15);
		mAimCaption = MyUIForm.mTextCreator.addTextInstance(areaCaption, 0f, 0f, 0.85f, 14, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mAimCaption.parentUIObject = mAimAreaButton;
		mAimCaption.positionCenter();
		mAimCaption.hidden = controllerConnected || mConfig.mJoystickVisible;
		mAimAreaButton.hidden = controllerConnected || mConfig.mJoystickVisible;
		// Spaces the two area labels a quarter of the screen width apart.
		mLabelLayout = new UIHorizontalLayout(UI.width / 4);
		// Left-handed mode swaps the labels so the aim area is on the left.
		if (mConfig.mLeftHanded)
		{
			mLabelLayout.addChild(mAimAreaButton, mMoveAreaButton);
		}
		else
		{
			mLabelLayout.addChild(mMoveAreaButton, mAimAreaButton);
		}
		mLabelLayout.matchSizeToContentSize();
		mLabelLayout.positionCenter();
		mSelectedButton = UIButton.create(UI.firstToolkit, "button_selected.png", "button_selected.png", 0, 0, 12);
		// A 50-unit scaled touch margin makes it easy to keep dragging from the highlight. Touches
		// on it reach onButtonDownDisabled because it is disabled.
		mSelectedButton.highlightedTouchOffsets = new UIEdgeOffsets((int)(50f * UI.UIScaleFactor));
		mSelectedButton.onTouchDownDisabled += onButtonDownDisabled;
		mSelectedButton.hidden = true;
		mSelectedButton.disabled = true;
		createGameLayout();
		// The FPS camera component is enabled only when the editor is opened from the in-game
		// options.
		MyUI.gFPSCameraComponent.enabled = mContext.inGameOptions;
		// Each HUD element reports touches through onTouchDownDisabled, which is how an element
		// becomes selected for editing.
		mFireButton.onTouchDownDisabled += onButtonDownDisabled;
		mAimButton.onTouchDownDisabled += onButtonDownDisabled;
		mRunButton.onTouchDownDisabled += onButtonDownDisabled;
		mFire2Button.onTouchDownDisabled += onButtonDownDisabled;
		mJoystickButton.onTouchDownDisabled += onButtonDownDisabled;
		mJumpButton.onTouchDownDisabled += onButtonDownDisabled;
		mThrowableButton.onTouchDownDisabled += onButtonDownDisabled;
		mCrouchButton.onTouchDownDisabled += onButtonDownDisabled;
		mChatButton.onTouchDownDisabled += onButtonDownDisabled;
		mMainHud.onTouchDownDisabled += onButtonDownDisabled;
		mSlomoButtonLayout.onTouchDownDisabled += onButtonDownDisabled;
		mRadarButtonLayout.onTouchDownDisabled += onButtonDownDisabled;
		// The slow-motion and radar layouts are still editable in touch mode. With a controller
		// connected they are hidden.
		mSlomoButtonLayout.hidden = controllerConnected;
		mRadarButtonLayout.hidden = controllerConnected;
		mSlomoButton.hidden = true;
		mPauseButton.hidden = true;
		mRadar.hidden = true;
		mMainHud.hidden = false;
		// Passing false puts the form into edit mode and sets the visibility of every editor
		// widget.
		updateActionButtonsState(false);
		loadConfig();
		mAimSlider.value = mConfig.mHUDTransparency;
		// Only these three controls go to fillActionableButtons. Done is both the default and the
		// negative default, so either path ends at the save branch of onButtonUp.
		fillActionableButtons(new UIObject[3] { mDefaultButton, mSaveButton, mAimSlider });
		setDefaultButton(mSaveButton);
		setDefaultNegativeButton(mSaveButton);
	}

	/// <summary>
	/// Tears down in reverse: first the base form, then the layouts, then the gesture hooks, then
	/// each editor widget.
	/// </summary>
	public override void destroy()
	{
		base.destroy();
		// remove: false detaches the children without destroying them, because each one is
		// destroyed explicitly below.
		mButtonLayout.removeAllChild(remove: false);
		mButtonLayout = null;
		mLabelLayout.removeAllChild(remove: false);
		mLabelLayout = null;
		// Removes the handlers so the static EasyTouch events no longer reach this destroyed form.
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_PinchIn -= On_PinchIn;
		EasyTouch.On_PinchOut -= On_PinchOut;
		EasyTouch.On_PinchEnd -= On_PinchEnd;
		EasyTouch.On_TouchDown2Fingers -= On_TouchDown2Fingers;
		EasyTouch.On_SimpleTap -= On_SimpleTap;
		EasyTouch.SetEnable2FingersGesture(false);
		mSaveButton.destroy();
		mSaveButton = null;
		mSaveCaption.destroy();
		mSaveCaption = null;
		mDefaultButton.destroy();
		mDefaultButton = null;
		mDefaultCaption.destroy();
		mDefaultCaption = null;
		mAimAreaButton.destroy();
		mAimAreaButton = null;
		mAimCaption.destroy();
		mAimCaption = null;
		mMoveAreaButton.destroy();
		mMoveAreaButton = null;
		mMoveCaption.destroy();
		mMoveCaption = null;
		mAimSlider.destroy();
		mAimSlider = null;
		mTransparencyButton.destroy();
		mTransparencyButton = null;
		mTransparencyCaption.destroy();
		mTransparencyCaption = null;
		mSelectedButton.destroy();
		mSelectedButton = null;
		// mOwnerSelectedButton is only cleared here, not destroyed, because it points at a HUD
		// element of the base form.
		mOwnerSelectedButton = null;
		mDividerButton.destroy();
		mDividerButton = null;
		mDividerLine.destroy();
		mDividerLine = null;
		mGamepadButton.destroy();
		mGamepadButton = null;
		mMFiFire.destroy();
		mMFiFire = null;
		mMFiJump.destroy();
		mMFiJump = null;
		mMFiCrouch.destroy();
		mMFiCrouch = null;
		mMFiSlowmotion.destroy();
		mMFiSlowmotion = null;
		mMFiReload.destroy();
		mMFiReload = null;
		mMFiZoomIn.destroy();
		mMFiZoomIn = null;
		mMFiZoomOut.destroy();
		mMFiZoomOut = null;
		mMFiAim.destroy();
		mMFiAim = null;
		mMFiPause.destroy();
		mMFiPause = null;
		mMFiMove.destroy();
		mMFiMove = null;
		mMFiLook.destroy();
		mMFiLook = null;
		mMFiMenu.destroy();
		mMFiMenu = null;
	}

	/// <summary>
	/// Applies the base step-up or step-down to every editor widget as well, in the same fixed list
	/// that setWidgetsAlpha uses.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		// The radar is forced hidden again after the base call.
		mRadar.hidden = true;
		if (aDecrease)
		{
			mSaveButton.decreaseAlpha();
			mSaveCaption.decreaseAlpha();
			mDefaultButton.decreaseAlpha();
			mDefaultCaption.decreaseAlpha();
			mAimAreaButton.decreaseAlpha();
			mAimCaption.decreaseAlpha();
			mMoveAreaButton.decreaseAlpha();
			mMoveCaption.decreaseAlpha();
			mSelectedButton.decreaseAlpha();
			mDividerButton.decreaseAlpha();
			mDividerLine.decreaseAlpha();
			mAimSlider.decreaseAlpha();
			mTransparencyCaption.decreaseAlpha();
			mGamepadButton.decreaseAlpha();
			mMFiFire.decreaseAlpha();
			mMFiJump.decreaseAlpha();
			mMFiCrouch.decreaseAlpha();
			mMFiSlowmotion.decreaseAlpha();
			mMFiReload.decreaseAlpha();
			mMFiZoomIn.decreaseAlpha();
			mMFiZoomOut.decreaseAlpha();
			mMFiAim.decreaseAlpha();
			mMFiPause.decreaseAlpha();
			mMFiMove.decreaseAlpha();
			mMFiLook.decreaseAlpha();
			mMFiMenu.decreaseAlpha();
		}
		else
		{
			mSaveButton.increaseAlpha();
			mSaveCaption.increaseAlpha();
			mDefaultButton.increaseAlpha();
			mDefaultCaption.increaseAlpha();
			mAimAreaButton.increaseAlpha();
			mAimCaption.increaseAlpha();
			mMoveAreaButton.increaseAlpha();
			mMoveCaption.increaseAlpha();
			mSelectedButton.increaseAlpha();
			mDividerButton.increaseAlpha();
			mDividerLine.increaseAlpha();
			mAimSlider.increaseAlpha();
			mTransparencyCaption.increaseAlpha();
			mGamepadButton.increaseAlpha();
			mMFiFire.increaseAlpha();
			mMFiJump.increaseAlpha();
			mMFiCrouch.increaseAlpha();
			mMFiSlowmotion.increaseAlpha();
			mMFiReload.increaseAlpha();
			mMFiZoomIn.increaseAlpha();
			mMFiZoomOut.increaseAlpha();
			mMFiAim.increaseAlpha();
			mMFiPause.increaseAlpha();
			mMFiMove.increaseAlpha();
			mMFiLook.increaseAlpha();
			mMFiMenu.increaseAlpha();
		}
	}

	/// <summary>
	/// Sets one alpha on the base widgets and on every editor widget. refreshLayout uses it for the
	/// controller case.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mRadar.hidden = true;
		mSaveButton.setAlpha(aPercentage);
		mSaveCaption.setAlpha(aPercentage);
		mDefaultButton.setAlpha(aPercentage);
		mDefaultCaption.setAlpha(aPercentage);
		mAimAreaButton.setAlpha(aPercentage);
		mAimCaption.setAlpha(aPercentage);
		mMoveAreaButton.setAlpha(aPercentage);
		mMoveCaption.setAlpha(aPercentage);
		mSelectedButton.setAlpha(aPercentage);
		mDividerButton.setAlpha(aPercentage);
		mDividerLine.setAlpha(aPercentage);
		mAimSlider.setAlpha(aPercentage);
		mTransparencyCaption.setAlpha(aPercentage);
		mGamepadButton.setAlpha(aPercentage);
		mMFiFire.setAlpha(aPercentage);
		mMFiJump.setAlpha(aPercentage);
		mMFiCrouch.setAlpha(aPercentage);
		mMFiSlowmotion.setAlpha(aPercentage);
		mMFiReload.setAlpha(aPercentage);
		mMFiZoomIn.setAlpha(aPercentage);
		mMFiZoomOut.setAlpha(aPercentage);
		mMFiAim.setAlpha(aPercentage);
		mMFiPause.setAlpha(aPercentage);
		mMFiMove.setAlpha(aPercentage);
		mMFiLook.setAlpha(aPercentage);
		mMFiMenu.setAlpha(aPercentage);
	}

	/// <summary>
	/// Called when a controller connects or disconnects. It reruns updateActionButtonsState(false)
	/// so the area labels, divider and gamepad diagram match the new state.
	/// </summary>
	public override void onMFiConfigChanged(bool aConnected)
	{
		base.onMFiConfigChanged(aConnected);
		updateActionButtonsState(false);
		updateActionButtonsVisibility(aShow: true);
		mRadar.hidden = true;
		mPauseButton.hidden = true;
	}

	/// <summary>
	/// Stores the value as the HUD transparency but applies it only to the base HUD widgets, so the
	/// editor controls keep their alpha while dragging.
	/// </summary>
	public override void onSliderChanged(UISlider sender, float aValue)
	{
		GameManager.debugLog("onSliderChanged(): aValue = " + aValue);
		mConfig.mHUDTransparency = aValue;
		base.setWidgetsAlpha(aValue);
	}

	/// <summary>
	/// Selects the touched HUD element in edit mode. A new element moves and resizes the highlight
	/// onto it. If the touch lands on the highlight itself, sender is mSelectedButton and the
	/// current owner stays selected. In both cases a drag starts.
	/// </summary>
	private void onButtonDownDisabled(UIButton sender)
	{
		if (mEditMode)
		{
			// First selection: the highlight is made visible.
			if (mSelectedButton.hidden)
			{
				mSelectedButton.position = sender.position;
				mSelectedButton.setSize(sender.width, sender.height);
				mSelectedButton.hidden = false;
				mOwnerSelectedButton = sender;
			}
			else if (mSelectedButton != sender)
			{
				mSelectedButton.position = sender.position;
				mSelectedButton.setSize(sender.width, sender.height);
				mOwnerSelectedButton = sender;
			}
			// Lets On_TouchDown move the selection until On_TouchUp clears this flag.
			mIsMoving = true;
		}
	}

	/// <summary>
	/// Moves the selected element by the gesture's frame delta while a drag is active.
	/// </summary>
	private void On_TouchDown(Gesture gesture)
	{
		if (mEditMode && mIsMoving && mOwnerSelectedButton != null)
		{
			// The delta is scaled by UIScaleFactor; a delta of (3, -2) at factor 2 moves by (6,
			// -4). Depth z is kept.
			Vector3 value = new Vector3(mSelectedButton.position.x + gesture.deltaPosition.x * UI.UIScaleFactor, mSelectedButton.position.y + gesture.deltaPosition.y * UI.UIScaleFactor, mSelectedButton.position.z);
			mSelectedButton.position = value;
			// Both objects get the same position, so the highlight stays exactly over the element.
			mOwnerSelectedButton.position = value;
		}
	}

	/// <summary>
	/// A tap while no drag is active clears the selection and hides the highlight.
	/// </summary>
	private void On_SimpleTap(Gesture gesture)
	{
		if (mEditMode && !mIsMoving && mOwnerSelectedButton != null)
		{
			mOwnerSelectedButton = null;
			mSelectedButton.hidden = true;
		}
	}

	/// <summary>
	/// Ends any drag. It runs for every touch up, so the next drag needs a new touch on a HUD
	/// element.
	/// </summary>
	private void On_TouchUp(Gesture gesture)
	{
		mIsMoving = false;
	}

	/// <summary>
	/// A second finger switches from moving to resizing. The radar layout is never resized.
	/// </summary>
	private void On_TouchDown2Fingers(Gesture gesture)
	{
		if (mEditMode && mOwnerSelectedButton != null && mOwnerSelectedButton != mRadarButtonLayout)
		{
			mIsResizing = true;
			mIsMoving = false;
			// Only the main HUD keeps its aspect ratio, using its default size as the base. -1
			// tells the pinch handlers to skip the correction.
			if (mOwnerSelectedButton == mMainHud)
			{
				mOriginalW = mMainHudDefaultW;
				mOriginalH = mMainHudDefaultH;
			}
			else
			{
				mOriginalW = -1f;
				mOriginalH = -1f;
			}
		}
	}

	/// <summary>
	/// Shrinks the element and the highlight by the pinch delta on both axes, so elements other
	/// than the main HUD lose their aspect ratio.
	/// </summary>
	private void On_PinchIn(Gesture gesture)
	{
		if (mEditMode && mIsResizing && mOwnerSelectedButton != null)
		{
			mOwnerSelectedButton.setSize(mOwnerSelectedButton.width - gesture.deltaPinch, mOwnerSelectedButton.height - gesture.deltaPinch);
			mSelectedButton.setSize(mSelectedButton.width - gesture.deltaPinch, mSelectedButton.height - gesture.deltaPinch);
			// Main HUD only: the shape is rebuilt from the highlight's new width. Default 300x150
			// pinched from width 300 to 280 gives scale 280/300, so both become 280x140.
			if (mOriginalW > 0f)
			{
				float scale = mSelectedButton.width / mOriginalW;
				mSelectedButton.setSize(mOriginalW * scale, mOriginalH * scale);
				mOwnerSelectedButton.setSize(mOriginalW * scale, mOriginalH * scale);
			}
			// Any resize marks the customization tip as shown.
			mConfig.mCustomizationTipShown = true;
		}
	}

	/// <summary>
	/// Mirror of On_PinchIn, growing by the delta instead of shrinking.
	/// </summary>
	private void On_PinchOut(Gesture gesture)
	{
		if (mEditMode && mIsResizing && mOwnerSelectedButton != null)
		{
			mOwnerSelectedButton.setSize(mOwnerSelectedButton.width + gesture.deltaPinch, mOwnerSelectedButton.height + gesture.deltaPinch);
			mSelectedButton.setSize(mSelectedButton.width + gesture.deltaPinch, mSelectedButton.height + gesture.deltaPinch);
			// Same aspect correction as in On_PinchIn. Base 300x150 grown to width 320 gives
			// 320x160.
			if (mOriginalW > 0f)
			{
				float scale = mSelectedButton.width / mOriginalW;
				mSelectedButton.setSize(mOriginalW * scale, mOriginalH * scale);
				mOwnerSelectedButton.setSize(mOriginalW * scale, mOriginalH * scale);
			}
			mConfig.mCustomizationTipShown = true;
		}
	}

	/// <summary>
	/// Ends the resize; a new two-finger touch is needed to resize again.
	/// </summary>
	private void On_PinchEnd(Gesture gesture)
	{
		mIsResizing = false;
	}

	private void onButtonUp(UIButton sender)
	{
		// Ignores button presses until the form is ready. Clearing the flag in the save branch
		// blocks a second save or navigation from a repeated tap.
		if (!mFormIsReady)
		{
			return;
		}
		bool controllerConnected = mPlayerHandler.IsMFiControllerConnected.Get();
		if (sender == mSaveButton)
		{
			mFormIsReady = false;
			// Saves the controls config and the form config before navigating away.
			mConfig.saveControlsConfig();
			saveConfig();
			// The new context for the controls screen copies only these six fields from the
			// current one.
			MyUIContext myUIContext = new MyUIContext();
			myUIContext.inGameOptions = mContext.inGameOptions;
			myUIContext.matchRunning = mContext.matchRunning;
			myUIContext.sniperViewActive = mContext.sniperViewActive;
			myUIContext.multiplayer = mContext.multiplayer;
			myUIContext.gameModeId = mContext.gameModeId;
			myUIContext.teamGamePlay = mContext.teamGamePlay;
			navigateBack(MyUI.SCREEN_CONTROLS, myUIContext);
		}
		else if (sender == mDefaultButton)
		{
			// With a controller connected, Default leaves HUD positions and sizes unchanged.
			if (!controllerConnected)
			{
				setDefaultButtonsSizeAndPos();
			}
			// Resyncs the slider with whatever value mConfig.mHUDTransparency holds after the
			// reset.
			mAimSlider.value = mConfig.mHUDTransparency;
		}
	}

	/// <summary>
	/// false means editing: the editor widgets are shown and mEditMode is on. true hides the editor
	/// widgets and turns edit mode off.
	/// </summary>
	protected override void updateActionButtonsState(bool aActivate)
	{
		bool controllerConnected = mPlayerHandler.IsMFiControllerConnected.Get();
		base.updateActionButtonsState(aActivate);
		mEditMode = !aActivate;
		mSaveButton.hidden = aActivate;
		mSaveCaption.hidden = aActivate;
		mDefaultButton.hidden = aActivate;
		mDefaultCaption.hidden = aActivate;
		// Area labels and the divider need three things: edit mode, no controller and no visible
		// joystick.
		mAimAreaButton.hidden = aActivate || controllerConnected || mConfig.mJoystickVisible;
		mAimCaption.hidden = aActivate || controllerConnected || mConfig.mJoystickVisible;
		mMoveAreaButton.hidden = aActivate || controllerConnected || mConfig.mJoystickVisible;
		mMoveCaption.hidden = aActivate || controllerConnected || mConfig.mJoystickVisible;
		mDividerButton.hidden = aActivate || controllerConnected || mConfig.mJoystickVisible;
		mDividerLine.hidden = aActivate || controllerConnected || mConfig.mJoystickVisible;
		// The gamepad diagram and its labels depend only on the controller, not on edit mode.
		mGamepadButton.hidden = !controllerConnected;
		mMFiFire.hidden = !controllerConnected;
		mMFiJump.hidden = !controllerConnected;
		mMFiCrouch.hidden = !controllerConnected;
		mMFiSlowmotion.hidden = !controllerConnected;
		mMFiReload.hidden = !controllerConnected;
		mMFiZoomIn.hidden = !controllerConnected;
		mMFiZoomOut.hidden = !controllerConnected;
		mMFiAim.hidden = !controllerConnected;
		mMFiPause.hidden = !controllerConnected;
		mMFiMove.hidden = !controllerConnected;
		mMFiLook.hidden = !controllerConnected;
		mMFiMenu.hidden = !controllerConnected;
		mRadar.hidden = true;
		// The slider and its caption follow edit mode only.
		mAimSlider.hidden = aActivate;
		mTransparencyCaption.hidden = aActivate;
	}
}
