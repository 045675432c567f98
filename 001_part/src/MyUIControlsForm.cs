/*
 * Builds and runs a controls settings screen: rows of mutually exclusive toggle buttons for
 * handedness, fire mode, run mode and joystick mode, plus an aim-sensitivity slider and buttons
 * for defaults and for the layout screen. createLayout positions every widget from pixel offsets
 * computed in the constructor, then calls loadConfig, which fills the widgets from mConfig through
 * updateWidgetsState. Toggle and slider events write the chosen option back into mConfig and save
 * it at once. The widget fields are shared by createLayout, destroy and the two alpha methods, so
 * a new widget has to be added to all four.
 */
using UnityEngine;


public class MyUIControlsForm : MyUIForm
{
	/// <summary>
	/// Scaled sizes are truncated to whole pixels when the object is built, e.g. 180 at scale 1.5
	/// gives 270 and at scale 1.33 gives 239 (from 239.4).
	/// </summary>
	private int COLUMN_WIDTH = (int)(180f * UI.UIScaleFactor);

	private int COLUMN_HEIGHT = (int)(70f * UI.UIScaleFactor);

	private int FIRST_COLUMN_LEFT = (int)(30f * UI.UIScaleFactor);

	private int FIRST_COLUMN_TOP = (int)(30f * UI.UIScaleFactor);

	/// <summary>
	/// Fields from here on that have no initializer are derived from the scaled sizes in the
	/// constructor.
	/// </summary>
	private int SECOND_COLUMN_LEFT;

	private int SECOND_COLUMN_TOP;

	private int COLUMN_SPACING = (int)(23f * UI.UIScaleFactor);

	private int THIRD_COLUMN_SMALL_LEFT;

	private int FOURTH_COLUMN_SMALL_LEFT;

	private int THIRD_COLUMN_TOP;

	private int THIRD_COLUMN_LEFT;

	private int FOURTH_COLUMN_TOP;

	private int FIFTH_COLUMN_TOP;

	private int SIXTH_COLUMN_TOP;

	private UIButton mHandedButton;

	private UIToggleButton mEnabledLeftHandedButton;

	private UIToggleButton mEnabledRightHandedButton;

	private UITextInstance mLabelLeftHanded;

	private UITextInstance mLabelRightHanded;

	private UITextInstance mLabelHanded;

	private UIVerticalPanel mVerticalPanel;

	private UIButton mFireButton;

	private UIToggleButton mFireControlButton;

	private UIToggleButton mFireControl2Buttons;

	private UIToggleButton mFireDTButton;

	private UITextInstance mLabelFire;

	private UITextInstance mLabelButton;

	private UITextInstance mLabel2Buttons;

	private UITextInstance mLabelDT;

	private UIButton mJoystickButton;

	private UIToggleButton mStaticButton;

	private UIToggleButton mStaticFloatingButton;

	private UIToggleButton mDynamicButton;

	private UITextInstance mLabelJoystick;

	private UITextInstance mLabelStatic;

	private UITextInstance mLabelStaticFloating;

	private UITextInstance mLabelDynamic;

	private UIButton mRunButton;

	private UIToggleButton mRunControlButton;

	private UIToggleButton mRunDTButton;

	private UITextInstance mLabelRun;

	private UITextInstance mLabelRunButton;

	private UITextInstance mLabelRunDT;

	private UIButton mAimButton;

	private UITextInstance mLabelAim;

	private UISlider mAimSlider;

	private UIButton mDefaultButton;

	private UIButton mLayoutButton;

	private UITextInstance mLabelDefault;

	private UITextInstance mLabelLayout;

	/// <summary>
	/// Derived positions are computed here because a C# field initializer cannot read other
	/// instance fields. At scale 1: SECOND_COLUMN_LEFT = 30 + 180 = 210, and the *_TOP values step
	/// down by 70 as rows: 100, 170, 240, 310, then SIXTH_COLUMN_TOP = (int)(30 + 385) = 415, which
	/// leaves an extra half row of gap above the bottom buttons.
	/// </summary>
	public MyUIControlsForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext)
	{
		SECOND_COLUMN_LEFT = FIRST_COLUMN_LEFT + COLUMN_WIDTH;
		SECOND_COLUMN_TOP = FIRST_COLUMN_TOP + COLUMN_HEIGHT;
		THIRD_COLUMN_TOP = FIRST_COLUMN_TOP + 2 * COLUMN_HEIGHT;
		// Full-width buttons sit one BUTTON_WIDTH_DLG plus COLUMN_SPACING to the right of the
		// second column. Three-option rows use the narrower BUTTON_WIDTH_SMALL_DLG instead, so
		// three of them fit in about the width of two full-width buttons.
		THIRD_COLUMN_LEFT = SECOND_COLUMN_LEFT + BUTTON_WIDTH_DLG + COLUMN_SPACING;
		THIRD_COLUMN_SMALL_LEFT = SECOND_COLUMN_LEFT + BUTTON_WIDTH_SMALL_DLG + COLUMN_SPACING;
		FOURTH_COLUMN_TOP = FIRST_COLUMN_TOP + 3 * COLUMN_HEIGHT;
		FOURTH_COLUMN_SMALL_LEFT = THIRD_COLUMN_SMALL_LEFT + BUTTON_WIDTH_SMALL_DLG + COLUMN_SPACING;
		FIFTH_COLUMN_TOP = FIRST_COLUMN_TOP + 4 * COLUMN_HEIGHT;
		SIXTH_COLUMN_TOP = (int)(FIRST_COLUMN_TOP + 5.5f * COLUMN_HEIGHT);
	}

	/// <summary>
	/// Runs the base refresh first, then sets the widgets again from mConfig, so they match the
	/// stored settings after any refresh.
	/// </summary>
	public override void refreshLayout()
	{
		base.refreshLayout();
		updateWidgetsState();
	}

	/// <summary>
	/// Every row follows the same pattern. A transparent UIButton in the first column holds the
	/// left-aligned row title. Toggle buttons in the later columns each have a centred label
	/// parented to them, so the label moves with its button. Any selected value set here is
	/// overwritten by loadConfig at the end of this method.
	/// </summary>
	public override void createLayout()
	{
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;
		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		// beginUpdates and endUpdates bracket all addChild calls on this AbsoluteLayout panel, so
		// each child keeps the x and y it was created with.
		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		mHandedButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, FIRST_COLUMN_TOP);
		mLabelHanded = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelHanded"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mLabelHanded.parentUIObject = mHandedButton;
		mLabelHanded.positionFromLeft(0f);
		mHandedButton.setSize(COLUMN_WIDTH, mHandedButton.height);
		mEnabledLeftHandedButton = UIToggleButton.create("text_button.png", "text_button.png", "text_button_press.png", SECOND_COLUMN_LEFT, FIRST_COLUMN_TOP);
		mEnabledLeftHandedButton.onToggle += UIToggleButtonChanged;
		mEnabledLeftHandedButton.setSize(BUTTON_WIDTH_DLG, mEnabledLeftHandedButton.height);
		// Handedness row: left and right form a two-option group, and only the left button's state
		// is stored in mConfig.mLeftHanded.
		mEnabledLeftHandedButton.selected = mConfig.mLeftHanded;
		mLabelLeftHanded = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelLeftHanded"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelLeftHanded.parentUIObject = mEnabledLeftHandedButton;
		mLabelLeftHanded.positionCenter();
		// userData ties each toggle to its label. userDataExtended is set to 1 on every
		// interactive control built in this method.
		mEnabledLeftHandedButton.userData = mLabelLeftHanded;
		mEnabledLeftHandedButton.userDataExtended = 1;
		mEnabledRightHandedButton = UIToggleButton.create("text_button.png", "text_button.png", "text_button_press.png", THIRD_COLUMN_LEFT, FIRST_COLUMN_TOP);
		mEnabledRightHandedButton.onToggle += UIToggleButtonChanged;
		mEnabledRightHandedButton.setSize(BUTTON_WIDTH_DLG, mEnabledRightHandedButton.height);
		mLabelRightHanded = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelRightHanded"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelRightHanded.parentUIObject = mEnabledRightHandedButton;
		mLabelRightHanded.positionCenter();
		mEnabledRightHandedButton.userData = mLabelRightHanded;
		mEnabledRightHandedButton.userDataExtended = 1;
		// Fire row: three small buttons whose shared state is held in two flags. mFireDTButton has
		// no flag of its own; it stands for both flags being false.
		mFireButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, SECOND_COLUMN_TOP);
		mLabelFire = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelFire"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mLabelFire.parentUIObject = mFireButton;
		mLabelFire.positionFromLeft(0f);
		mFireButton.setSize(COLUMN_WIDTH, mFireButton.height);
		mFireControlButton = UIToggleButton.create("text_button.png", "text_button.png", "text_button_press.png", SECOND_COLUMN_LEFT, SECOND_COLUMN_TOP);
		mFireControlButton.onToggle += UIToggleButtonChanged;
		mFireControlButton.setSize(BUTTON_WIDTH_SMALL_DLG, mFireControlButton.height);
		mFireControlButton.selected = mConfig.mFireWithButton;
		mLabelButton = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnButton"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelButton.parentUIObject = mFireControlButton;
		mLabelButton.positionCenter();
		mFireControlButton.userData = mLabelButton;
		mFireControlButton.userDataExtended = 1;
		mFireControl2Buttons = UIToggleButton.create("text_button.png", "text_button.png", "text_button_press.png", THIRD_COLUMN_SMALL_LEFT, SECOND_COLUMN_TOP);
		mFireControl2Buttons.onToggle += UIToggleButtonChanged;
		mFireControl2Buttons.setSize(BUTTON_WIDTH_SMALL_DLG, mFireControl2Buttons.height);
		mFireControl2Buttons.selected = mConfig.mFireWithButton;
		mLabel2Buttons = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btn2Buttons"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabel2Buttons.parentUIObject = mFireControl2Buttons;
		mLabel2Buttons.positionCenter();
		mFireControl2Buttons.userData = mLabel2Buttons;
		mFireControl2Buttons.userDataExtended = 1;
		mFireDTButton = UIToggleButton.create("text_button.png", "text_button.png", "text_button_press.png", FOURTH_COLUMN_SMALL_LEFT, SECOND_COLUMN_TOP);
		mFireDTButton.onToggle += UIToggleButtonChanged;
		mFireDTButton.setSize(BUTTON_WIDTH_SMALL_DLG, mFireDTButton.height);
		mLabelDT = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnDoubletap"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelDT.parentUIObject = mFireDTButton;
		mLabelDT.positionCenter();
		mFireDTButton.userData = mLabelDT;
		mFireDTButton.userDataExtended = 1;
		// Run row: two full-width options, and only mRunControlButton's state is stored, in
		// mConfig.mRunWithButton.
		mRunButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, THIRD_COLUMN_TOP);
		mLabelRun = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelRun"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mLabelRun.parentUIObject = mRunButton;
		mLabelRun.positionFromLeft(0f);
		mRunButton.setSize(COLUMN_WIDTH, mRunButton.height);
		mRunControlButton = UIToggleButton.create("text_button.png", "text_button.png", "text_button_press.png", SECOND_COLUMN_LEFT, THIRD_COLUMN_TOP);
		mRunControlButton.onToggle += UIToggleButtonChanged;
		mRunControlButton.setSize(BUTTON_WIDTH_DLG, mRunControlButton.height);
		mRunControlButton.selected = mConfig.mRunWithButton;
		mLabelRunButton = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnButton"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelRunButton.parentUIObject = mRunControlButton;
		mLabelRunButton.positionCenter();
		mRunControlButton.userData = mLabelRunButton;
		mRunControlButton.userDataExtended = 1;
		mRunDTButton = UIToggleButton.create("text_button.png", "text_button.png", "text_button_press.png", THIRD_COLUMN_LEFT, THIRD_COLUMN_TOP);
		mRunDTButton.onToggle += UIToggleButtonChanged;
		mRunDTButton.setSize(BUTTON_WIDTH_DLG, mRunDTButton.height);
		mLabelRunDT = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelAutomatic"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelRunDT.parentUIObject = mRunDTButton;
		mLabelRunDT.positionCenter();
		mRunDTButton.userData = mLabelRunDT;
		mRunDTButton.userDataExtended = 1;
		// Two-word row titles are split over two lines. For French, Spanish, Italian and
		// Portuguese the two lines are swapped, so labelJoystick comes first.
		string labelText = LanguageManager.GetText("labelVirtual") + "\n" + LanguageManager.GetText("labelJoystick");
		if (LanguageManager.isLanguageFrench() || LanguageManager.isLanguageSpanish() || LanguageManager.isLanguageItalian() || LanguageManager.isLanguagePortuguese())
		{
			labelText = LanguageManager.GetText("labelJoystick") + "\n" + LanguageManager.GetText("labelVirtual");
		}
		mJoystickButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, FOURTH_COLUMN_TOP);
		mLabelJoystick = MyUIForm.mTextCreator.addTextInstance(labelText, 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mLabelJoystick.parentUIObject = mJoystickButton;
		mLabelJoystick.positionFromLeft(0f);
		mJoystickButton.setSize(COLUMN_WIDTH, mJoystickButton.height);
		// Joystick row: mStaticButton maps to mJoystickVisible and mStaticFloatingButton to
		// mJoystickStatic. mDynamicButton stands for both being false.
		mStaticButton = UIToggleButton.create("text_button.png", "text_button.png", "text_button_press.png", SECOND_COLUMN_LEFT, FOURTH_COLUMN_TOP);
		mStaticButton.onToggle += UIToggleButtonChanged;
		mStaticButton.setSize(BUTTON_WIDTH_SMALL_DLG, mStaticButton.height);
		mStaticButton.selected = mConfig.mJoystickVisible;
		mLabelStatic = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelStatic"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelStatic.parentUIObject = mStaticButton;
		mLabelStatic.positionCenter();
		mStaticButton.userData = mLabelStatic;
		mStaticButton.userDataExtended = 1;
		mStaticFloatingButton = UIToggleButton.create("text_button.png", "text_button.png", "text_button_press.png", THIRD_COLUMN_SMALL_LEFT, FOURTH_COLUMN_TOP);
		mStaticFloatingButton.onToggle += UIToggleButtonChanged;
		mStaticFloatingButton.setSize(BUTTON_WIDTH_SMALL_DLG, mStaticFloatingButton.height);
		mStaticFloatingButton.selected = mConfig.mJoystickStatic;
		mLabelStaticFloating = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnFloatingStatic"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelStaticFloating.parentUIObject = mStaticFloatingButton;
		mLabelStaticFloating.positionCenter();
		mStaticFloatingButton.userData = mLabelStaticFloating;
		mStaticFloatingButton.userDataExtended = 1;
		mDynamicButton = UIToggleButton.create("text_button.png", "text_button.png", "text_button_press.png", FOURTH_COLUMN_SMALL_LEFT, FOURTH_COLUMN_TOP);
		mDynamicButton.onToggle += UIToggleButtonChanged;
		mDynamicButton.setSize(BUTTON_WIDTH_SMALL_DLG, mDynamicButton.height);
		mLabelDynamic = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelDynamic"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelDynamic.parentUIObject = mDynamicButton;
		mLabelDynamic.positionCenter();
		mDynamicButton.userData = mLabelDynamic;
		mDynamicButton.userDataExtended = 1;
		// The aim title is built with the same line swap used for the joystick title.
		labelText = LanguageManager.GetText("labelAim") + "\n" + LanguageManager.GetText("labelSensitivity");
		if (LanguageManager.isLanguageFrench() || LanguageManager.isLanguageSpanish() || LanguageManager.isLanguageItalian() || LanguageManager.isLanguagePortuguese())
		{
			labelText = LanguageManager.GetText("labelSensitivity") + "\n" + LanguageManager.GetText("labelAim");
		}
		mAimButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, FIFTH_COLUMN_TOP);
		mLabelAim = MyUIForm.mTextCreator.addTextInstance(labelText, 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mLabelAim.parentUIObject = mAimButton;
		mLabelAim.positionFromLeft(0f);
		mAimButton.setSize(COLUMN_WIDTH, mAimButton.height);
		mAimSlider = UISlider.create("knob.png", "slider.png", SECOND_COLUMN_LEFT, FIFTH_COLUMN_TOP, UISliderLayout.Horizontal, 2, true);
		// Touch offsets are scaled like the layout: 30 and 20 pixels at scale 1.
		mAimSlider.highlightedTouchOffsets = new UIEdgeOffsets((int)(30f * UI.UIScaleFactor), (int)(20f * UI.UIScaleFactor), (int)(30f * UI.UIScaleFactor), (int)(20f * UI.UIScaleFactor));
		mAimSlider.onChange += onSliderChanged;
		mAimSlider.value = mConfig.mAimSensitivity;
		// Width 2 * BUTTON_WIDTH_DLG + COLUMN_SPACING starts at SECOND_COLUMN_LEFT. It therefore
		// ends at the right edge of the full-width buttons in the third column, because
		// THIRD_COLUMN_LEFT = SECOND_COLUMN_LEFT + BUTTON_WIDTH_DLG + COLUMN_SPACING.
		mAimSlider.setSize(2 * BUTTON_WIDTH_DLG + COLUMN_SPACING, mAimSlider.height);
		// updateTransform is called after the size change, so the slider is drawn with its new
		// width.
		mAimSlider.updateTransform();
		mAimSlider.userDataExtended = 1;
		// Default and layout are plain push buttons routed through onButtonUp, not toggles, so
		// they carry no userData.
		mDefaultButton = UIButton.create("text_button.png", "text_button_press.png", FIRST_COLUMN_LEFT, SIXTH_COLUMN_TOP);
		mDefaultButton.onTouchUpInside += onButtonUp;
		mDefaultButton.setSize(BUTTON_WIDTH_DLG, mDefaultButton.height);
		mLabelDefault = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnDefault"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelDefault.parentUIObject = mDefaultButton;
		mLabelDefault.positionCenter();
		mDefaultButton.userDataExtended = 1;
		mLayoutButton = UIButton.create("text_button.png", "text_button_press.png", THIRD_COLUMN_LEFT, SIXTH_COLUMN_TOP);
		mLayoutButton.onTouchUpInside += onButtonUp;
		mLayoutButton.setSize(BUTTON_WIDTH_DLG, mLayoutButton.height);
		mLabelLayout = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnCustomizeLayout"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelLayout.parentUIObject = mLayoutButton;
		mLabelLayout.positionCenter();
		mLayoutButton.userDataExtended = 1;
		// Only buttons and the slider are added as panel children. Text labels follow through
		// parentUIObject instead.
		mVerticalPanel.addChild(mHandedButton);
		mVerticalPanel.addChild(mEnabledLeftHandedButton);
		mVerticalPanel.addChild(mEnabledRightHandedButton);
		mVerticalPanel.addChild(mFireButton);
		mVerticalPanel.addChild(mFireControlButton);
		mVerticalPanel.addChild(mFireControl2Buttons);
		mVerticalPanel.addChild(mFireDTButton);
		mVerticalPanel.addChild(mRunButton);
		mVerticalPanel.addChild(mRunControlButton);
		mVerticalPanel.addChild(mRunDTButton);
		mVerticalPanel.addChild(mJoystickButton);
		mVerticalPanel.addChild(mStaticButton);
		mVerticalPanel.addChild(mStaticFloatingButton);
		mVerticalPanel.addChild(mDynamicButton);
		mVerticalPanel.addChild(mAimButton);
		mVerticalPanel.addChild(mAimSlider);
		mVerticalPanel.addChild(mDefaultButton);
		mVerticalPanel.addChild(mLayoutButton);
		mVerticalPanel.endUpdates();
		// Frame position is set only after endUpdates, once every child has been added.
		setFramePosition(mVerticalPanel);
		// Must follow widget creation, because loadConfig writes into the toggles and the slider.
		loadConfig();
		// Thirteen controls are registered here. The transparent title buttons and the slider are
		// not in the list.
		fillActionableButtons(new UIObject[13]
		{
			mBackButton,
			mEnabledLeftHandedButton,
			mEnabledRightHandedButton,
			mFireControlButton,
			mFireControl2Buttons,
			mFireDTButton,
			mRunControlButton,
			mRunDTButton,
			mStaticButton,
			mStaticFloatingButton,
			mDynamicButton,
			mDefaultButton,
			mLayoutButton
		});
		setDefaultButton(mLayoutButton);
	}

	/// <summary>
	/// Forwards an external toggle event to the same handler used for touches. A null sender is
	/// ignored.
	/// </summary>
	public override void toggle(UIToggleButton sender, bool selected)
	{
		if (sender != null)
		{
			UIToggleButtonChanged(sender, selected);
		}
	}

	/// <summary>
	/// Base cleanup runs first. Then each widget and label is destroyed and its field set to null.
	/// After this, any method on this form that touches a widget throws NullReferenceException, so
	/// no refresh, alpha or event call may follow destroy.
	/// </summary>
	public override void destroy()
	{
		base.destroy();
		mVerticalPanel.destroy();
		mVerticalPanel = null;
		mHandedButton.destroy();
		mHandedButton = null;
		mLabelHanded.destroy();
		mLabelHanded = null;
		mEnabledLeftHandedButton.destroy();
		mEnabledLeftHandedButton = null;
		mEnabledRightHandedButton.destroy();
		mEnabledRightHandedButton = null;
		mLabelLeftHanded.destroy();
		mLabelLeftHanded = null;
		mLabelRightHanded.destroy();
		mLabelRightHanded = null;
		mFireButton.destroy();
		mFireButton = null;
		mLabelFire.destroy();
		mLabelFire = null;
		mFireControlButton.destroy();
		mFireControlButton = null;
		mFireControl2Buttons.destroy();
		mFireControl2Buttons = null;
		mFireDTButton.destroy();
		mFireDTButton = null;
		mLabelButton.destroy();
		mLabelButton = null;
		mLabel2Buttons.destroy();
		mLabel2Buttons = null;
		mLabelDT.destroy();
		mLabelDT = null;
		mJoystickButton.destroy();
		mJoystickButton = null;
		mLabelJoystick.destroy();
		mLabelJoystick = null;
		mStaticButton.destroy();
		mStaticButton = null;
		mDynamicButton.destroy();
		mDynamicButton = null;
		mLabelStatic.destroy();
		mLabelStatic = null;
		mLabelDynamic.destroy();
		mLabelDynamic = null;
		mStaticFloatingButton.destroy();
		mStaticFloatingButton = null;
		mLabelStaticFloating.destroy();
		mLabelStaticFloating = null;
		mRunButton.destroy();
		mRunButton = null;
		mLabelRun.destroy();
		mLabelRun = null;
		mRunControlButton.destroy();
		mRunControlButton = null;
		mRunDTButton.destroy();
		mRunDTButton = null;
		mLabelRunButton.destroy();
		mLabelRunButton = null;
		mLabelRunDT.destroy();
		mLabelRunDT = null;
		mAimButton.destroy();
		mAimButton = null;
		mLabelAim.destroy();
		mLabelAim = null;
		mAimSlider.destroy();
		mAimSlider = null;
		mDefaultButton.destroy();
		mDefaultButton = null;
		mLabelDefault.destroy();
		mLabelDefault = null;
		mLayoutButton.destroy();
		mLayoutButton = null;
		mLabelLayout.destroy();
		mLabelLayout = null;
	}

	/// <summary>
	/// Each call moves every widget and label by one ALPHA_STEP in the direction given by
	/// aDecrease. Both branches must list the same widgets as setWidgetsAlpha, or some widgets
	/// would lag behind during a fade.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		if (aDecrease)
		{
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			mHandedButton.decreaseAlpha(ALPHA_STEP);
			mLabelHanded.decreaseAlpha(ALPHA_STEP);
			mEnabledLeftHandedButton.decreaseAlpha(ALPHA_STEP);
			mEnabledRightHandedButton.decreaseAlpha(ALPHA_STEP);
			mLabelLeftHanded.decreaseAlpha(ALPHA_STEP);
			mLabelRightHanded.decreaseAlpha(ALPHA_STEP);
			mFireButton.decreaseAlpha(ALPHA_STEP);
			mLabelFire.decreaseAlpha(ALPHA_STEP);
			mFireControlButton.decreaseAlpha(ALPHA_STEP);
			mFireControl2Buttons.decreaseAlpha(ALPHA_STEP);
			mFireDTButton.decreaseAlpha(ALPHA_STEP);
			mLabelButton.decreaseAlpha(ALPHA_STEP);
			mLabel2Buttons.decreaseAlpha(ALPHA_STEP);
			mLabelDT.decreaseAlpha(ALPHA_STEP);
			mJoystickButton.decreaseAlpha(ALPHA_STEP);
			mLabelJoystick.decreaseAlpha(ALPHA_STEP);
			mStaticButton.decreaseAlpha(ALPHA_STEP);
			mDynamicButton.decreaseAlpha(ALPHA_STEP);
			mLabelStatic.decreaseAlpha(ALPHA_STEP);
			mLabelDynamic.decreaseAlpha(ALPHA_STEP);
			mStaticFloatingButton.decreaseAlpha(ALPHA_STEP);
			mLabelStaticFloating.decreaseAlpha(ALPHA_STEP);
			mRunButton.decreaseAlpha(ALPHA_STEP);
			mLabelRun.decreaseAlpha(ALPHA_STEP);
			mRunControlButton.decreaseAlpha(ALPHA_STEP);
			mRunDTButton.decreaseAlpha(ALPHA_STEP);
			mLabelRunButton.decreaseAlpha(ALPHA_STEP);
			mLabelRunDT.decreaseAlpha(ALPHA_STEP);
			mAimButton.decreaseAlpha(ALPHA_STEP);
			mLabelAim.decreaseAlpha(ALPHA_STEP);
			mAimSlider.decreaseAlpha(ALPHA_STEP);
			mDefaultButton.decreaseAlpha(ALPHA_STEP);
			mLabelDefault.decreaseAlpha(ALPHA_STEP);
			mLayoutButton.decreaseAlpha(ALPHA_STEP);
			mLabelLayout.decreaseAlpha(ALPHA_STEP);
		}
		else
		{
			mVerticalPanel.increaseAlpha(ALPHA_STEP);
			mHandedButton.increaseAlpha(ALPHA_STEP);
			mLabelHanded.increaseAlpha(ALPHA_STEP);
			mEnabledLeftHandedButton.increaseAlpha(ALPHA_STEP);
			mEnabledRightHandedButton.increaseAlpha(ALPHA_STEP);
			mLabelLeftHanded.increaseAlpha(ALPHA_STEP);
			mLabelRightHanded.increaseAlpha(ALPHA_STEP);
			mFireButton.increaseAlpha(ALPHA_STEP);
			mLabelFire.increaseAlpha(ALPHA_STEP);
			mFireControlButton.increaseAlpha(ALPHA_STEP);
			mFireDTButton.increaseAlpha(ALPHA_STEP);
			mLabelButton.increaseAlpha(ALPHA_STEP);
			mLabelDT.increaseAlpha(ALPHA_STEP);
			mFireControl2Buttons.increaseAlpha(ALPHA_STEP);
			mLabel2Buttons.increaseAlpha(ALPHA_STEP);
			mJoystickButton.increaseAlpha(ALPHA_STEP);
			mLabelJoystick.increaseAlpha(ALPHA_STEP);
			mStaticButton.increaseAlpha(ALPHA_STEP);
			mDynamicButton.increaseAlpha(ALPHA_STEP);
			mLabelStatic.increaseAlpha(ALPHA_STEP);
			mLabelDynamic.increaseAlpha(ALPHA_STEP);
			mStaticFloatingButton.increaseAlpha(ALPHA_STEP);
			mLabelStaticFloating.increaseAlpha(ALPHA_STEP);
			mRunButton.increaseAlpha(ALPHA_STEP);
			mLabelRun.increaseAlpha(ALPHA_STEP);
			mRunControlButton.increaseAlpha(ALPHA_STEP);
			mRunDTButton.increaseAlpha(ALPHA_STEP);
			mLabelRunButton.increaseAlpha(ALPHA_STEP);
			mLabelRunDT.increaseAlpha(ALPHA_STEP);
			mAimButton.increaseAlpha(ALPHA_STEP);
			mLabelAim.increaseAlpha(ALPHA_STEP);
			mAimSlider.increaseAlpha(ALPHA_STEP);
			mDefaultButton.increaseAlpha(ALPHA_STEP);
			mLabelDefault.increaseAlpha(ALPHA_STEP);
			mLayoutButton.increaseAlpha(ALPHA_STEP);
			mLabelLayout.increaseAlpha(ALPHA_STEP);
		}
	}

	/// <summary>
	/// Sets one absolute alpha on every widget and label, unlike updateWidgetsAlpha, which steps
	/// them relative to their current value.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mVerticalPanel.setAlpha(aPercentage);
		mHandedButton.setAlpha(aPercentage);
		mLabelHanded.setAlpha(aPercentage);
		mEnabledLeftHandedButton.setAlpha(aPercentage);
		mEnabledRightHandedButton.setAlpha(aPercentage);
		mLabelLeftHanded.setAlpha(aPercentage);
		mLabelRightHanded.setAlpha(aPercentage);
		mFireButton.setAlpha(aPercentage);
		mLabelFire.setAlpha(aPercentage);
		mFireControlButton.setAlpha(aPercentage);
		mFireControl2Buttons.setAlpha(aPercentage);
		mFireDTButton.setAlpha(aPercentage);
		mLabelButton.setAlpha(aPercentage);
		mLabel2Buttons.setAlpha(aPercentage);
		mLabelDT.setAlpha(aPercentage);
		mJoystickButton.setAlpha(aPercentage);
		mLabelJoystick.setAlpha(aPercentage);
		mStaticButton.setAlpha(aPercentage);
		mDynamicButton.setAlpha(aPercentage);
		mLabelStatic.setAlpha(aPercentage);
		mLabelDynamic.setAlpha(aPercentage);
		mStaticFloatingButton.setAlpha(aPercentage);
		mLabelStaticFloating.setAlpha(aPercentage);
		mRunButton.setAlpha(aPercentage);
		mLabelRun.setAlpha(aPercentage);
		mRunControlButton.setAlpha(aPercentage);
		mRunDTButton.setAlpha(aPercentage);
		mLabelRunButton.setAlpha(aPercentage);
		mLabelRunDT.setAlpha(aPercentage);
		mAimButton.setAlpha(aPercentage);
		mLabelAim.setAlpha(aPercentage);
		mAimSlider.setAlpha(aPercentage);
		mDefaultButton.setAlpha(aPercentage);
		mLabelDefault.setAlpha(aPercentage);
		mLayoutButton.setAlpha(aPercentage);
		mLabelLayout.setAlpha(aPercentage);
	}

	/// <summary>
	/// Taps are ignored unless mFormIsReady is true. Both navigation branches clear the flag before
	/// leaving, so a second tap during the transition does nothing.
	/// </summary>
	private void onButtonUp(UIButton sender)
	{
		if (mFormIsReady)
		{
			if (sender == mBackButton)
			{
				mFormIsReady = false;
				// A fresh context copies only these six fields from the current one before
				// returning to the options screen.
				MyUIContext backContext = new MyUIContext();
				backContext.inGameOptions = mContext.inGameOptions;
				backContext.matchRunning = mContext.matchRunning;
				backContext.sniperViewActive = mContext.sniperViewActive;
				backContext.multiplayer = mContext.multiplayer;
				backContext.gameModeId = mContext.gameModeId;
				backContext.teamGamePlay = mContext.teamGamePlay;
				navigateBack(MyUI.SCREEN_OPTIONS, backContext);
			}
			else if (sender == mDefaultButton)
			{
				// Defaults are written to mConfig and the widgets, and saved straight away.
				// loadConfig calls setDefault without saving.
				setDefault();
				saveConfig();
			}
			else if (sender == mLayoutButton)
			{
				mFormIsReady = false;
				// Same six-field copy as the back branch, but this one moves forward to the layout
				// screen.
				MyUIContext layoutContext = new MyUIContext();
				layoutContext.inGameOptions = mContext.inGameOptions;
				layoutContext.matchRunning = mContext.matchRunning;
				layoutContext.sniperViewActive = mContext.sniperViewActive;
				layoutContext.multiplayer = mContext.multiplayer;
				layoutContext.gameModeId = mContext.gameModeId;
				layoutContext.teamGamePlay = mContext.teamGamePlay;
				navigateTo(MyUI.SCREEN_LAYOUT, layoutContext);
			}
		}
	}

	/// <summary>
	/// Resets every controls setting, including mMoveSensitivity and mInverseY, which have no
	/// widget on this screen, then syncs the widgets. Saving is left to the caller. With these
	/// values, fire selects mFireControlButton, run selects mRunDTButton and the joystick selects
	/// mStaticButton.
	/// </summary>
	private void setDefault()
	{
		mConfig.mLeftHanded = false;
		mConfig.mFireWithButton = true;
		mConfig.mFireWith2Buttons = false;
		mConfig.mRunWithButton = false;
		mConfig.mJoystickVisible = true;
		mConfig.mJoystickStatic = false;
		mConfig.mAimSensitivity = 0.35f;
		mConfig.mMoveSensitivity = 0.5f;
		mConfig.mInverseY = false;
		updateWidgetsState();
	}

	/// <summary>
	/// Writes mConfig into the widgets, the reverse of UIToggleButtonChanged. In each three-option
	/// group, disabled is set equal to selected, so the chosen option is disabled and the other two
	/// are enabled.
	/// </summary>
	private void updateWidgetsState()
	{
		mEnabledLeftHandedButton.selected = mConfig.mLeftHanded;
		// selected is assigned before the group helper runs, so the helper receives the stored
		// state.
		updateRadioButton(mEnabledLeftHandedButton, mEnabledLeftHandedButton, mEnabledRightHandedButton);
		mFireControlButton.selected = mConfig.mFireWithButton;
		mFireControlButton.disabled = mFireControlButton.selected;
		mFireControl2Buttons.selected = mConfig.mFireWith2Buttons;
		mFireControl2Buttons.disabled = mFireControl2Buttons.selected;
		// The third fire option is derived: with mFireWithButton and mFireWith2Buttons both false,
		// mFireDTButton is selected. If either flag is true, it is not.
		mFireDTButton.selected = (!mConfig.mFireWithButton && !mConfig.mFireWith2Buttons);
		mFireDTButton.disabled = mFireDTButton.selected;
		update3RadioButton(mFireControlButton, mFireControlButton, mFireControl2Buttons, mFireDTButton, true);
		mRunControlButton.selected = mConfig.mRunWithButton;
		updateRadioButton(mRunControlButton, mRunControlButton, mRunDTButton);
		mStaticButton.selected = mConfig.mJoystickVisible;
		mStaticButton.disabled = mStaticButton.selected;
		mStaticFloatingButton.selected = mConfig.mJoystickStatic;
		mStaticFloatingButton.disabled = mStaticFloatingButton.selected;
		// Same derivation as the fire row: mDynamicButton is selected only when both
		// mJoystickStatic and mJoystickVisible are false.
		mDynamicButton.selected = (!mConfig.mJoystickStatic && !mConfig.mJoystickVisible);
		mDynamicButton.disabled = mDynamicButton.selected;
		update3RadioButton(mStaticButton, mStaticButton, mStaticFloatingButton, mDynamicButton, true);
		mAimSlider.value = mConfig.mAimSensitivity;
	}

	/// <summary>
	/// Every change on this screen persists immediately through this call. Nothing is held back for
	/// a later batch save.
	/// </summary>
	private void saveConfig()
	{
		mConfig.saveControlsConfig();
	}

	/// <summary>
	/// If loading fails, the defaults fill mConfig and the widgets but are not saved. If it
	/// succeeds, the widgets are filled from the loaded values.
	/// </summary>
	private void loadConfig()
	{
		if (!mConfig.loadControlsConfig())
		{
			setDefault();
		}
		else
		{
			updateWidgetsState();
		}
	}

	/// <summary>
	/// Only mAimSlider updates a setting, but the config is saved on every call whichever slider
	/// raised it. A drag can therefore save many times.
	/// </summary>
	public override void onSliderChanged(UISlider sender, float aValue)
	{
		if (sender == mAimSlider)
		{
			mConfig.mAimSensitivity = aValue;
		}
		saveConfig();
	}

	/// <summary>
	/// Finds the sender's group and lets the group helper set the selection with the sender as the
	/// chosen option. It then reads the resulting button states back into mConfig and saves. A
	/// sender that matches no group still triggers a save.
	/// </summary>
	public void UIToggleButtonChanged(UIToggleButton sender, bool selected)
	{
		if (sender == mEnabledLeftHandedButton || sender == mEnabledRightHandedButton)
		{
			updateRadioButton(sender, mEnabledLeftHandedButton, mEnabledRightHandedButton);
			mConfig.mLeftHanded = mEnabledLeftHandedButton.selected;
		}
		else if (sender == mFireControlButton || sender == mFireControl2Buttons || sender == mFireDTButton)
		{
			update3RadioButton(sender, mFireControlButton, mFireControl2Buttons, mFireDTButton, false);
			// Only two of the three fire buttons are stored. A mFireDTButton choice is kept as
			// both flags false, which updateWidgetsState reads back as that button selected.
			mConfig.mFireWithButton = mFireControlButton.selected;
			mConfig.mFireWith2Buttons = mFireControl2Buttons.selected;
		}
		else if (sender == mRunControlButton || sender == mRunDTButton)
		{
			updateRadioButton(sender, mRunControlButton, mRunDTButton);
			mConfig.mRunWithButton = mRunControlButton.selected;
		}
		else if (sender == mStaticButton || sender == mStaticFloatingButton || sender == mDynamicButton)
		{
			update3RadioButton(sender, mStaticButton, mStaticFloatingButton, mDynamicButton, false);
			// The joystick row is stored the same way: mDynamicButton is kept as both flags false.
			mConfig.mJoystickStatic = mStaticFloatingButton.selected;
			mConfig.mJoystickVisible = mStaticButton.selected;
		}
		saveConfig();
	}
}
