/*
 * Each arrow button steps one field of the selected loadout in mConfig through selectNextItem.
 * That method wraps the value within its table, records which slot the soldier should hold, and
 * then refreshes both the captions (updateValues) and the 3D soldier and models (showSelection).
 * The constructor switches on the soldier and light objects and finds the 3D camera, which
 * refreshLayout, onButtonUp and preDestroy then reconfigure. The alpha, layout and destroy methods
 * all walk the row arrays that createLayout fills, so they depend on it having run. destroy hides
 * all three model tables and switches the soldier and light off again.
 */
using UnityEngine;

// The lobby's weapon screen: the weapons of a loadout (primary, secondary and throwable, among
// MyConfig's weapon tables) and the camo of the primary and secondary. The menu soldier holds the
// weapon last changed, whose model is shown beside him; back saves the loadouts and returns to the lobby.
public class MyUIWeaponsForm : MyUIForm
{
	private const int MAIN_Z = 12;

	private const int LOADOUTS_COUNT = 3;

	private const int CAMOS_COUNT = 12;

	/// <summary>
	/// These are instance fields scaled by UI.UIScaleFactor when the form is built, and the int
	/// cast truncates. For example, a factor of 1.5 gives SECOND_COLUMN_LEFT = 420 and ROW_HEIGHT =
	/// 90.
	/// </summary>
	private int FIRST_COLUMN_LEFT = (int)(30f * UI.UIScaleFactor);
	private int FIRST_COLUMN_TOP = (int)(30f * UI.UIScaleFactor);
	private int SECOND_COLUMN_LEFT = (int)(280f * UI.UIScaleFactor);
	private int THIRD_COLUMN_LEFT = (int)(560f * UI.UIScaleFactor);
	private int COLUMN_SPACING = (int)(15f * UI.UIScaleFactor);
	private int ROW_HEIGHT = (int)(60f * UI.UIScaleFactor);

	// Rows of the screen, each with its title, its value and two arrows
	private const int ROW_LOADOUT = 0;
	private const int ROW_PRIMARY = 1;
	private const int ROW_PRIMARY_CAMO = 2;
	private const int ROW_SECONDARY = 3;
	private const int ROW_SECONDARY_CAMO = 4;
	private const int ROW_THROWABLE = 5;
	private const int ROWS_COUNT = 6;

	/// <summary>
	/// This array is indexed by the ROW_ constants, so its order must match them; both camo rows
	/// share the one label.
	/// </summary>
	private static readonly string[] ROW_TITLES = { "labelLoadout", "labelPrimaryWeapon", "labelCamo", "labelSecondaryWeapon", "labelCamo", "labelThrowableWeapon" };

	// The weapon that the soldier holds
	private const int SLOT_PRIMARY = 0;
	private const int SLOT_SECONDARY = 1;
	private const int SLOT_THROWABLE = 2;

	private UIVerticalPanel mVerticalPanel;

	private UITextInstance mLabelScreenTitle;

	private UITextInstance[] mTitleCaption = new UITextInstance[ROWS_COUNT];

	private UITextInstance[] mValueCaption = new UITextInstance[ROWS_COUNT];

	private UIButton[] mPreviousArrowButton = new UIButton[ROWS_COUNT];

	private UIButton[] mNextArrowButton = new UIButton[ROWS_COUNT];

	/// <summary>
	/// The slot starts at primary, so the first showSelection from refreshLayout puts the primary
	/// weapon in the soldier's hands.
	/// </summary>
	private int mShownSlot = SLOT_PRIMARY;

	private GameObject m3DUICamera;

	public MyUIWeaponsForm(short aScreenId, MyUIContext aContext)
		: base(aScreenId, aContext)
	{
		vp_Utility.Activate(MyUI.gUISoldierObj, true);
		vp_Utility.Activate(MyUI.gUILightWeaponsObj, true);
		m3DUICamera = GameObject.Find("UI3DCamera");
	}

	public override void refreshLayout()
	{
		base.refreshLayout();
		// As in the lobby: the 3D soldier draws over the 2D menu.
		m3DUICamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
		m3DUICamera.GetComponent<Camera>().orthographicSize = mConfig.getSoldierCameraSize();
		m3DUICamera.GetComponent<Camera>().enabled = false;
		m3DUICamera.GetComponent<Camera>().enabled = true;
		showSelection();
	}

	public override void createLayout()
	{
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;

		mLabelScreenTitle = mTextCreator.addTextInstance(LanguageManager.GetText("labelWeapons"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelScreenTitle.positionFromTop(MyUI.POSITION_SCREEN_TITLE);

		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		mVerticalPanel.beginUpdates();
		// One row a line: the title on the left, the value between the two arrows.
		int lTop = FIRST_COLUMN_TOP;
		for (int i = 0; i < ROWS_COUNT; i++)
		{
			mTitleCaption[i] = mTextCreator.addTextInstance(LanguageManager.GetText(ROW_TITLES[i]), FIRST_COLUMN_LEFT, lTop, 0.65f, MAIN_Z - 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
			mPreviousArrowButton[i] = createArrowButton("arrow_left.png", "arrow_left_press.png", SECOND_COLUMN_LEFT, lTop);
			// The value starts empty and sits just right of the left arrow plus the spacing;
			// updateValues at the end of createLayout fills it in.
			mValueCaption[i] = mTextCreator.addTextInstance("", SECOND_COLUMN_LEFT + mPreviousArrowButton[i].width + COLUMN_SPACING, lTop, 0.65f, MAIN_Z - 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
			mNextArrowButton[i] = createArrowButton("arrow_right.png", "arrow_right_press.png", THIRD_COLUMN_LEFT, lTop);
			// Only the arrows become children of the panel, while the captions are tied to it
			// through parentUIObject.
			mVerticalPanel.addChild(mPreviousArrowButton[i], mNextArrowButton[i]);
			mTitleCaption[i].parentUIObject = mVerticalPanel;
			mValueCaption[i].parentUIObject = mVerticalPanel;
			lTop += ROW_HEIGHT;
		}
		mVerticalPanel.endUpdates();
		setFramePosition(mVerticalPanel);

		// The back button opens the actionable list and stays the default; the arrows are appended
		// row by row after it.
		fillActionableButtons(mBackButton);
		for (int i = 0; i < ROWS_COUNT; i++)
		{
			addActionableButtons(mPreviousArrowButton[i], mNextArrowButton[i]);
		}
		setDefaultButton(mBackButton);

		updateValues();
	}

	private UIButton createArrowButton(string aFrame, string aHighlightedFrame, int aX, int aY)
	{
		UIButton lButton = UIButton.create(UI.firstToolkit, aFrame, aHighlightedFrame, aX, aY, MAIN_Z);
		lButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		lButton.onTouchUpInside += onButtonUp;
		// The soldier form's arrow size: 2/3 of the sprite's width and 0.4 of its height.
		lButton.setSize(lButton.width * 2f / 3f, lButton.height * 0.4f);
		lButton.userDataExtended = 1;
		return lButton;
	}

	public override void preDestroy()
	{
		base.preDestroy();
		// Puts the shared 3D camera back to size 5, as the soldier form does.
		m3DUICamera.GetComponent<Camera>().orthographicSize = 5f;
	}

	public override void destroy()
	{
		base.destroy();
		mVerticalPanel.destroy();
		mVerticalPanel = null;
		mLabelScreenTitle.destroy();
		mLabelScreenTitle = null;
		for (int i = 0; i < ROWS_COUNT; i++)
		{
			mTitleCaption[i].destroy();
			mTitleCaption[i] = null;
			mValueCaption[i].destroy();
			mValueCaption[i] = null;
			mPreviousArrowButton[i].destroy();
			mPreviousArrowButton[i] = null;
			mNextArrowButton[i].destroy();
			mNextArrowButton[i] = null;
		}
		// Passing -1 matches no index, so every model in each table is deactivated.
		showWeaponModel(MyUI.gUIWeaponsObj, -1);
		showWeaponModel(MyUI.gUISecondaryWeaponsObj, -1);
		showWeaponModel(MyUI.gUIThrowableWeaponsObj, -1);
		vp_Utility.Activate(MyUI.gUILightWeaponsObj, false);
		vp_Utility.Activate(MyUI.gUISoldierObj, false);
	}

	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		if (aDecrease)
		{
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			mLabelScreenTitle.decreaseAlpha(ALPHA_STEP);
			for (int i = 0; i < ROWS_COUNT; i++)
			{
				mTitleCaption[i].decreaseAlpha(ALPHA_STEP);
				mValueCaption[i].decreaseAlpha(ALPHA_STEP);
				mPreviousArrowButton[i].decreaseAlpha(ALPHA_STEP);
				mNextArrowButton[i].decreaseAlpha(ALPHA_STEP);
			}
			return;
		}
		mVerticalPanel.increaseAlpha(ALPHA_STEP);
		mLabelScreenTitle.increaseAlpha(ALPHA_STEP);
		for (int i = 0; i < ROWS_COUNT; i++)
		{
			mTitleCaption[i].increaseAlpha(ALPHA_STEP);
			mValueCaption[i].increaseAlpha(ALPHA_STEP);
			mPreviousArrowButton[i].increaseAlpha(ALPHA_STEP);
			mNextArrowButton[i].increaseAlpha(ALPHA_STEP);
		}
	}

	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mVerticalPanel.setAlpha(aPercentage);
		mLabelScreenTitle.setAlpha(aPercentage);
		for (int i = 0; i < ROWS_COUNT; i++)
		{
			mTitleCaption[i].setAlpha(aPercentage);
			mValueCaption[i].setAlpha(aPercentage);
			mPreviousArrowButton[i].setAlpha(aPercentage);
			mNextArrowButton[i].setAlpha(aPercentage);
		}
	}

	private void onButtonUp(UIButton sender)
	{
		// Touches are dropped until the form is ready. Clearing the flag on back also drops any
		// further taps while the navigation runs.
		if (!mFormIsReady)
		{
			return;
		}
		if (sender == mBackButton)
		{
			mFormIsReady = false;
			m3DUICamera.GetComponent<Camera>().enabled = false;
			// The loadouts are saved before leaving, so any arrow changes made on this screen are
			// persisted.
			mConfig.saveWeaponsConfig();
			navigateBack(MyUI.SCREEN_MPLOBBY, null);
			return;
		}
		// Every row is checked, but a sender can match at most one arrow, so only one value moves
		// per tap.
		for (int i = 0; i < ROWS_COUNT; i++)
		{
			if (sender == mPreviousArrowButton[i])
			{
				selectNextItem(i, -1);
			}
			else if (sender == mNextArrowButton[i])
			{
				selectNextItem(i, 1);
			}
		}
	}

	// Steps the row's value by aStep, wrapping around its table
	private void selectNextItem(int aRow, int aStep)
	{
		switch (aRow)
		{
		case ROW_LOADOUT:
			mConfig.mSelectedLoadoutIndex = wrap(mConfig.mSelectedLoadoutIndex + aStep, LOADOUTS_COUNT);
			// Switching loadout goes back to showing its primary weapon.
			mShownSlot = SLOT_PRIMARY;
			break;
		case ROW_PRIMARY:
			// The modulus is the table's length, so stepping past the last primary returns to
			// index 0.
			mConfig.setPrimaryWeapon(wrap(mConfig.getPrimaryWeapon() + aStep, mConfig.WeaponsNameLabel.Length));
			mShownSlot = SLOT_PRIMARY;
			break;
		case ROW_PRIMARY_CAMO:
			mConfig.setPrimaryCamo(wrap(mConfig.getPrimaryCamo() + aStep, CAMOS_COUNT));
			mShownSlot = SLOT_PRIMARY;
			break;
		case ROW_SECONDARY:
			mConfig.setSecondaryWeapon(wrap(mConfig.getSecondaryWeapon() + aStep, mConfig.SecondaryWeaponsNameLabel.Length));
			mShownSlot = SLOT_SECONDARY;
			break;
		case ROW_SECONDARY_CAMO:
			mConfig.setSecondaryCamo(wrap(mConfig.getSecondaryCamo() + aStep, CAMOS_COUNT));
			mShownSlot = SLOT_SECONDARY;
			break;
		case ROW_THROWABLE:
			mConfig.setThrowableWeapon(wrap(mConfig.getThrowableWeapon() + aStep, mConfig.ThrowableWeaponsNameLabel.Length));
			mShownSlot = SLOT_THROWABLE;
			break;
		}
		GameManager.debugLog("MyUIWeaponsForm: loadout " + mConfig.mSelectedLoadoutIndex + " = " + mConfig.getPrimaryWeapon() + "/" + mConfig.getPrimaryCamo() + ", " +
		                     mConfig.getSecondaryWeapon() + "/" + mConfig.getSecondaryCamo() + ", " + mConfig.getThrowableWeapon());
		updateValues();
		showSelection();
	}

	private static int wrap(int aValue, int aCount)
	{
		// Adding aCount first keeps a step of -1 from 0 non-negative. With 3 loadouts, 0 - 1 gives
		// (-1 + 3) % 3 = 2, and 2 + 1 gives (3 + 3) % 3 = 0. This holds for any aValue from
		// -aCount upward.
		return (aValue + aCount) % aCount;
	}

	// The selected loadout's weapon names and camo numbers
	private void updateValues()
	{
		// Loadouts and camos are shown 1-based, so index 0 appears as "1".
		mValueCaption[ROW_LOADOUT].text = (mConfig.mSelectedLoadoutIndex + 1).ToString();
		mValueCaption[ROW_PRIMARY].text = LanguageManager.GetText(mConfig.WeaponsNameLabel[mConfig.getPrimaryWeapon()]);
		mValueCaption[ROW_PRIMARY_CAMO].text = (mConfig.getPrimaryCamo() + 1).ToString();
		mValueCaption[ROW_SECONDARY].text = LanguageManager.GetText(mConfig.SecondaryWeaponsNameLabel[mConfig.getSecondaryWeapon()]);
		mValueCaption[ROW_SECONDARY_CAMO].text = (mConfig.getSecondaryCamo() + 1).ToString();
		mValueCaption[ROW_THROWABLE].text = LanguageManager.GetText(mConfig.ThrowableWeaponsNameLabel[mConfig.getThrowableWeapon()]);
	}

	// The soldier holds the weapon of the shown slot (UFPS ids: primary + 1, secondary + 20, throwable
	// 31), and only its model is shown
	private void showSelection()
	{
		// 31 with camo 0 serves the throwable slot, which neither branch below changes. Primary
		// index 4 becomes id 5; secondary index 2 becomes id 22.
		int lWeaponId = 31;
		int lCamo = 0;
		if (mShownSlot == SLOT_PRIMARY)
		{
			lWeaponId = mConfig.getPrimaryWeapon() + 1;
			lCamo = mConfig.getPrimaryCamo();
		}
		else if (mShownSlot == SLOT_SECONDARY)
		{
			lWeaponId = mConfig.getSecondaryWeapon() + 20;
			lCamo = mConfig.getSecondaryCamo();
		}
		GameManager.Manager.updateUISoldierWeapon(0, "UISoldierHD", lWeaponId, lCamo);

		// Only the shown slot's table gets a real index; the other two get -1, so their models are
		// all hidden.
		showWeaponModel(MyUI.gUIWeaponsObj, (mShownSlot == SLOT_PRIMARY) ? mConfig.getPrimaryWeapon() : -1);
		showWeaponModel(MyUI.gUISecondaryWeaponsObj, (mShownSlot == SLOT_SECONDARY) ? mConfig.getSecondaryWeapon() : -1);
		showWeaponModel(MyUI.gUIThrowableWeaponsObj, (mShownSlot == SLOT_THROWABLE) ? mConfig.getThrowableWeapon() : -1);
	}

	// Shows the model at aIndex of the table (none with -1); a slot may have no model
	private static void showWeaponModel(GameObject[] aModels, int aIndex)
	{
		for (int i = 0; i < aModels.Length; i++)
		{
			// Null entries are skipped, so a weapon without a model shows nothing and raises no
			// error.
			if (aModels[i] != null)
			{
				vp_Utility.Activate(aModels[i], i == aIndex);
			}
		}
	}
}
