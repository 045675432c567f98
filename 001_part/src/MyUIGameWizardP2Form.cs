/*
 * Level-selection step of a match-setup wizard. It shows one level image at a time with its
 * localized title, steps through the levels with arrow buttons, and passes the chosen level name
 * and the incoming game mode to the match-creation screen. The constructor loads one UI toolkit
 * per entry in MyConfig.GameLevels. createLayout builds the level buttons from those toolkits and
 * restores the last chosen index from a text file; Continue writes that index back. mSelectedIndex
 * is shared by the arrows, updateSelectedItem, the alpha helpers and navigation. GameManager
 * events drive a waiting-time counter, which fades toward red, and when the wait ends the screen
 * hands off to chooseRandomAndNavigates.
 */
using UnityEngine;
using System.IO;
using System;

public class MyUIGameWizardP2Form : MyUIForm 
{
	/// <summary>
	/// Fractions of the screen or parent passed to the positionFrom calls. ITEM_DESC_LEFT_PERCENT
	/// also serves as the bottom and side margin of the Previous, Continue and counter buttons, and
	/// as the text wrap margin.
	/// </summary>
	private const float ITEM_TITLE_LEFT_PERCENT = 0.1f;
	private const float ITEM_TITLE_TOP_PERCENT = 0.75f;
	private const float ITEM_DESC_LEFT_PERCENT = 0.05f;
	private const float ITEM_DESC_TOP_PERCENT = 1.0f;

	/// <summary>
	/// Arrow size as a fraction of the screen, applied to UI.width and UI.height. On a 1000 x 640
	/// screen each arrow is 84 x 200.
	/// </summary>
	private const float ARROW_BUTTON_SIZE_RATIO_X = 0.084f;
	private const float ARROW_BUTTON_SIZE_RATIO_Y = 0.3125f;

	UIButton mScreenTitleButton;
	UITextInstance mLabelScreenTitle;
	UITextInstance mLabelSelected;
	UITextInstance mDescSelected;
	UITextInstance mContinueCaption;
	UITextInstance mPreviousCaption;
	UITextInstance mCounterCaption;

	UIButton mNextArrowButton;
	UIButton mPreviousArrowButton;

	UIButton mContinueButton;
	UIButton mPreviousButton;
	UIButton mCounterButton;

	UIAnimation mColorAnim;

	/// <summary>
	/// Index shared by MyConfig.GameLevels, MyConfig.GameStringTitle, mGameButton and mLevelInfo.
	/// selectNextItem and loadConfig keep it within 0 to GameStringTitle.Length - 1.
	/// </summary>
	int mSelectedIndex;

	/// <summary>
	/// createLayout makes one button per GameImageName entry and reads mLevelInfo at the same
	/// index, so GameLevels needs at least as many entries as GameImageName.
	/// </summary>
	UIButton[] mGameButton;

	WizardLevelInfo[] mLevelInfo;

	public MyUIGameWizardP2Form (short aScreenId, MyUIContext aContext) : base (aScreenId, aContext)
	{
		mGameButton = new UIButton[MyConfig.GameImageName.Length];
		mLevelInfo = new WizardLevelInfo[MyConfig.GameLevels.Length];
		for(int i = 0; i < MyConfig.GameLevels.Length; i++)
		{
			string level = MyConfig.GameLevels[i];
			// WizardLevelInfo is a struct, so assigning through mLevelInfo[i] writes directly into
			// the array element.
			mLevelInfo[i].mLevelUiToolkitName = "UIToolkit_" + level;
			mLevelInfo[i].mLevelNameImage = level + ".png";
			// Each level needs a scene object named "UIToolkit_" plus the level name; this lookup
			// runs after the matching loadUIToolkit call.
			UI.loadUIToolkit(mLevelInfo[i].mLevelUiToolkitName);

			// Each level needs a loaded object named "UIToolkit_" plus the level name. If
			// GameObject.Find returns null, the GetComponent call throws and construction fails.
			mLevelInfo[i].mLevelUiToolkit = GameObject.Find(mLevelInfo[i].mLevelUiToolkitName).GetComponent<UIToolkit>();
		}
	}

	// override of base class methods
	public override void refreshLayout ()
	{
		base.refreshLayout ();

		// Each of these subscriptions is matched by an unsubscribe in destroy.
		GameManager.On_MP_Match_Waiting_Time_Notify += onMatchWaitingTimeNotify;
		GameManager.On_MP_Match_Waiting_Time_Notify_Start += onMatchWaitingTimeNotifyStart;
		GameManager.On_MP_Match_Waiting_Time_Notify_End += onMatchWaitingTimeNotifyEnd;

		// A nonzero timeRemaining in the incoming context restarts the colour fade right away
		// instead of waiting for the start event.
		if(mContext != null && mContext.timeRemaining != 0)
		{
			onMatchWaitingTimeNotifyStart();
		}
	}

	public override void createLayout ()
	{
		for(int i = 0; i < MyConfig.GameImageName.Length; i++)
		{
			mGameButton[i] = UIButton.create(mLevelInfo[i].mLevelUiToolkit, mLevelInfo[i].mLevelNameImage, mLevelInfo[i].mLevelNameImage);
			// Each level image is shown at half its texture size.
			mGameButton[i].setSize(mGameButton[i].width / 2, mGameButton[i].height / 2);
			// Every level button starts hidden; updateSelectedItem reveals only the selected one.
			mGameButton[i].hidden = true;
		}

		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		// Wrap width is the halved image width minus the margin on both sides. For a 400-wide
		// button that is 400 - 40 = 360.
		mTextCreator.lineWrapWidth = mGameButton[0].width - (mGameButton[0].width * ITEM_DESC_LEFT_PERCENT * 2);

		mScreenTitleButton = UIButton.create ("text_button_transparent.png","text_button_transparent.png");
		mLabelScreenTitle = mTextCreator.addTextInstance (LanguageManager.GetText ("labelLevelSelection"), 0, 0,0.85f);
		mLabelScreenTitle.parentUIObject = mScreenTitleButton;
		mLabelScreenTitle.positionCenter ();
		mScreenTitleButton.positionFromTop (MyUI.POSITION_SCREEN_TITLE);

		mLabelSelected = mTextCreator.addTextInstance ("TEST", 0, 0,0.85f);
		// The label stays unparented until updateSelectedItem attaches it to the selected game
		// button. The alpha helpers test this parent to decide whether a game button is showing.
		mLabelSelected.parentUIObject = null;

		mContinueButton = UIButton.create ("text_button.png","text_button_press.png");
		mContinueButton.highlightedTouchOffsets = new UIEdgeOffsets (EDGE_STD_OFFSET);
		mContinueButton.onTouchUpInside += onButtonUp;
		mContinueCaption = mTextCreator.addTextInstance (LanguageManager.GetText ("btnStart"),0,0,0.65f);
		mContinueCaption.parentUIObject = mContinueButton;
		mContinueCaption.positionCenter ();
		mContinueButton.userDataExtended = 1;
		mContinueButton.setSize (CUSTOMIZED_TEXT_WIDTH, mContinueButton.height);
		mContinueButton.positionFromBottomRight(ITEM_DESC_LEFT_PERCENT, ITEM_DESC_LEFT_PERCENT);

		mPreviousButton = UIButton.create ("text_button.png","text_button_press.png");
		mPreviousButton.highlightedTouchOffsets = new UIEdgeOffsets (EDGE_STD_OFFSET);
		mPreviousButton.onTouchUpInside += onButtonUp;
		mPreviousCaption = mTextCreator.addTextInstance (LanguageManager.GetText ("btnPrevious"),0,0,0.65f);
		mPreviousCaption.parentUIObject = mPreviousButton;
		mPreviousCaption.positionCenter ();
		mPreviousButton.userDataExtended = 1;
		mPreviousButton.setSize (CUSTOMIZED_TEXT_WIDTH, mPreviousButton.height);
		mPreviousButton.positionFromBottomLeft(ITEM_DESC_LEFT_PERCENT, ITEM_DESC_LEFT_PERCENT);

		// Black counts as no colour given. A colour carried in the context keeps the counter's
		// current tint when the screen is re-entered.
		Color text_color = mContext != null && mContext.textColor != Color.black ? mContext.textColor : Color.white;
		mCounterButton = UIButton.create ("text_button_transparent.png","text_button_transparent.png");
		// The initial text only sets the caption size copied onto the counter button; real values
		// arrive in onMatchWaitingTimeNotify.
		mCounterCaption = mTextCreator.addTextInstance ("0:000", 0, 0,0.85f, -1, text_color, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		mCounterCaption.parentUIObject = mCounterButton;
		mCounterCaption.positionFromTop (0);
		mCounterButton.setSize (mCounterCaption.width, mCounterCaption.height);
		mCounterButton.positionFromTopRight (0.025f, ITEM_DESC_LEFT_PERCENT);
		// The counter stays hidden until a notify event reports a positive time.
		mCounterButton.hidden = true;
		mCounterCaption.hidden = true;

		mNextArrowButton = UIButton.create ("arrow_right.png","arrow_right_press.png");
		mNextArrowButton.highlightedTouchOffsets = new UIEdgeOffsets (EDGE_STD_OFFSET);
		mNextArrowButton.onTouchUpInside += onButtonUp;
		mNextArrowButton.setSize(ARROW_BUTTON_SIZE_RATIO_X * UI.width, ARROW_BUTTON_SIZE_RATIO_Y * UI.height);
		mNextArrowButton.positionFromRight (0);
		mNextArrowButton.userDataExtended = 1;

		mPreviousArrowButton = UIButton.create ("arrow_left.png","arrow_left_press.png");
		mPreviousArrowButton.highlightedTouchOffsets = new UIEdgeOffsets (EDGE_STD_OFFSET);
		mPreviousArrowButton.onTouchUpInside += onButtonUp;
		mPreviousArrowButton.setSize(ARROW_BUTTON_SIZE_RATIO_X * UI.width, ARROW_BUTTON_SIZE_RATIO_Y * UI.height);
		mPreviousArrowButton.positionFromLeft (0);
		mPreviousArrowButton.userDataExtended = 1;

		// loadConfig sets mSelectedIndex before the arrows' hidden flags are read.
		// setNavigationButtons must come after, because only visible arrows enter the focus list.
		loadConfig();
		updateSelectedItem (0);
		setNavigationButtons ();
	}

	/// <summary>
	/// Rebuilds the focus list in the order Previous, each visible arrow, then Continue. Default
	/// focus goes to aDefault, or Continue when none is given, and Previous is set as the negative
	/// action.
	/// </summary>
	void setNavigationButtons (UIButton aDefault = null)
	{
		fillActionableButtons(mPreviousButton);

		if(!mPreviousArrowButton.hidden)
		{
			addActionableButtons(mPreviousArrowButton);
		}
		if(!mNextArrowButton.hidden)
		{
			addActionableButtons(mNextArrowButton);
		}

		addActionableButtons(mContinueButton);

		if(aDefault != null)
		{
			setDefaultButton (aDefault);
		}
		else
		{
			setDefaultButton (mContinueButton);
		}

		setDefaultNegativeButton (mPreviousButton);
		// will be called on activate in base class
		setFocus ();
	}

	/// <summary>
	/// Unloads each toolkit the constructor loaded, using the same names.
	/// </summary>
	public override void preDestroy ()
	{
		base.preDestroy ();
		for(int i = 0; i < MyConfig.GameLevels.Length; i++)
		{
			UI.unloadUIToolkit(mLevelInfo[i].mLevelUiToolkitName);
		}
	}

	/// <summary>
	/// Removes the three GameManager handlers added in refreshLayout, then destroys every widget
	/// and clears the references.
	/// </summary>
	public override void destroy ()
	{
		base.destroy ();

		GameManager.On_MP_Match_Waiting_Time_Notify -= onMatchWaitingTimeNotify;
		GameManager.On_MP_Match_Waiting_Time_Notify_Start -= onMatchWaitingTimeNotifyStart;
		GameManager.On_MP_Match_Waiting_Time_Notify_End -= onMatchWaitingTimeNotifyEnd;

		for(int i = 0; i < mGameButton.Length; i++)
		{
			mGameButton[i].destroy ();
			mGameButton[i] = null;
		}
		mLabelScreenTitle.destroy ();
		mLabelScreenTitle = null;
		mScreenTitleButton.destroy ();
		mScreenTitleButton = null;

		mLabelSelected.destroy ();
		mLabelSelected = null;

		mContinueButton.destroy ();
		mContinueButton = null;
		mContinueCaption.destroy ();
		mContinueCaption = null;
		mNextArrowButton.destroy ();
		mNextArrowButton = null;
		mPreviousArrowButton.destroy ();
		mPreviousArrowButton = null;

		mPreviousButton.destroy ();
		mPreviousButton = null;
		mPreviousCaption.destroy ();
		mPreviousCaption = null;

		mCounterButton.destroy ();
		mCounterButton = null;
		mCounterCaption.destroy ();
		mCounterCaption = null;

		mColorAnim = null;
	}

	// update widgets alpha helper methods
	public override void updateWidgetsAlpha (bool aDecrease)
	{
		if(aDecrease)
		{
			mLabelScreenTitle.decreaseAlpha (0.15f);
			mScreenTitleButton.decreaseAlpha (0.15f);
			mLabelSelected.decreaseAlpha (0.15f);
			if(mLabelSelected.parentUIObject != null)
			{
				mGameButton [mSelectedIndex].decreaseAlpha (0.15f);
			}

			mContinueButton.decreaseAlpha (0.15f);
			mContinueCaption.decreaseAlpha (0.15f);
			mNextArrowButton.decreaseAlpha (0.15f);
			mPreviousArrowButton.decreaseAlpha (0.15f);

			mPreviousButton.decreaseAlpha (0.15f);
			mPreviousCaption.decreaseAlpha (0.15f);

			mCounterButton.decreaseAlpha (0.15f);
			mCounterCaption.decreaseAlpha (0.15f);
		}
		else
		{
			mLabelScreenTitle.increaseAlpha (0.15f);
			mScreenTitleButton.increaseAlpha (0.15f);
			mLabelSelected.increaseAlpha (0.15f);
			if(mLabelSelected.parentUIObject != null)
			{
				mGameButton [mSelectedIndex].increaseAlpha (0.15f);
			}

			mContinueButton.increaseAlpha (0.15f);
			mContinueCaption.increaseAlpha (0.15f);
			mNextArrowButton.increaseAlpha (0.15f);
			mPreviousArrowButton.increaseAlpha (0.15f);

			mPreviousButton.increaseAlpha (0.15f);
			mPreviousCaption.increaseAlpha (0.15f);

			mCounterButton.increaseAlpha (0.15f);
			mCounterCaption.increaseAlpha (0.15f);
		}
	}

	public override void setWidgetsAlpha (float aPercentage)
	{
		mLabelScreenTitle.setAlpha (aPercentage);
		mScreenTitleButton.setAlpha (aPercentage);
		mLabelSelected.setAlpha (aPercentage);
		if(mLabelSelected.parentUIObject != null)
		{
			mGameButton [mSelectedIndex].setAlpha (aPercentage);
		}

		mContinueButton.setAlpha (aPercentage);
		mContinueCaption.setAlpha (aPercentage);
		mNextArrowButton.setAlpha (aPercentage);
		mPreviousArrowButton.setAlpha (aPercentage);

		mPreviousButton.setAlpha (aPercentage);
		mPreviousCaption.setAlpha (aPercentage);

		mCounterButton.setAlpha (aPercentage);
		mCounterCaption.setAlpha (aPercentage);
	}

	void onMatchWaitingTimeNotify(String aTimeRemaining)
	{
		mCounterButton.hidden = false;
		mCounterCaption.hidden = false;

		if(Convert.ToDouble(aTimeRemaining) <= 0)
		{
			mCounterButton.hidden = true;
			mCounterCaption.hidden = true;
		}
		else
		{
			mCounterCaption.text = aTimeRemaining;
			mCounterButton.setSize (mCounterCaption.width, mCounterCaption.height);
		}
	}

	/// <summary>
	/// The fade to red lasts the context's timeRemaining when one was passed, otherwise 9. For
	/// example, a context with 4.5 fades over 4.5.
	/// </summary>
	void onMatchWaitingTimeNotifyStart()
	{
		if(mContext != null && mContext.timeRemaining != 0)
		{
			mColorAnim = mCounterCaption.colorTo (mContext.timeRemaining, new Color (0.9f, 0.1f, 0.1f), Easing.Linear.easeInOut);
		}
		else
		{
			mColorAnim = mCounterCaption.colorTo (9, new Color (0.9f, 0.1f, 0.1f), Easing.Linear.easeInOut);
		}
	}

	/// <summary>
	/// When the wait ends, control goes to chooseRandomAndNavigates rather than waiting for a
	/// button press.
	/// </summary>
	void onMatchWaitingTimeNotifyEnd()
	{
		chooseRandomAndNavigates ();
	}

	// events
	void onButtonUp (UIButton sender)
	{
		// non consentiamo di premere piu bottoni
		if (!mFormIsReady) {
			return;
		}

		if (sender == mPreviousButton) {
			mFormIsReady = false;
			MyUIContext aContext = new MyUIContext();
			// A visible counter means a wait is running. Its text is parsed back as the remaining
			// time, and the current tint is copied with alpha reset to 1, so the previous screen
			// can continue the countdown.
			if(!mCounterButton.hidden)
			{
				aContext.timeRemaining = (float)Convert.ToDouble(mCounterCaption.text);
				if(mColorAnim != null)
				{
					aContext.textColor = new Color (mColorAnim.sprite.color.r, mColorAnim.sprite.color.g, mColorAnim.sprite.color.b);
				}		
			}
			navigateBack (MyUI.SCREEN_GAMEWIZARD_P1, aContext);
		} else if(sender == mPreviousArrowButton) {
			selectNextItem (false);
		} else if(sender == mNextArrowButton) {
			selectNextItem (true);
		} else if (sender == mContinueButton) {
			mFormIsReady = false;

			// saving last selected level
			saveConfig();

			MyUIContext aContext = new MyUIContext();
			// Reads mContext without a null check, so this path expects the screen to have been
			// opened with a context.
			aContext.gameModeId = mContext.gameModeId;
			aContext.levelName = MyConfig.GameLevels[mSelectedIndex];
			navigateTo (MyUI.SCREEN_MPMATCH_CREATE, aContext);
		}
	}

	/// <summary>
	/// Moves one step and clamps at both ends. It hides the arrow at the edge reached and re-shows
	/// the opposite one. With 3 titles at index 1, Next gives index 2, hides the next arrow and
	/// shows the previous one. Focus then falls back to the previous arrow, because the pressed
	/// arrow is hidden.
	/// </summary>
	void selectNextItem (bool aNext)
	{
		int previous_index = mSelectedIndex;

		if(aNext)
		{
			if(mSelectedIndex + 1 < MyConfig.GameStringTitle.Length)
			{
				mSelectedIndex ++;
				if(mSelectedIndex == MyConfig.GameStringTitle.Length - 1)
				{
					mNextArrowButton.hidden = true;
				}
				mPreviousArrowButton.hidden = false;
			}
		}
		else
		{
			if(mSelectedIndex - 1 >= 0)
			{
				mSelectedIndex --;
				if(mSelectedIndex == 0)
				{
					mPreviousArrowButton.hidden = true;
				}
				mNextArrowButton.hidden = false;
			}
		}

		// A press at either end leaves the index unchanged, so the displayed item is not redrawn.
		if(previous_index != mSelectedIndex)
		{
			updateSelectedItem (previous_index);
		}

		UIButton aDefault = aNext ? mNextArrowButton : mPreviousArrowButton;
		if(aDefault.hidden)
		{
			aDefault = aNext ? mPreviousArrowButton : mNextArrowButton;
		}
		setNavigationButtons (aDefault);
	}

	/// <summary>
	/// The previous button is hidden before the selected one is shown, so passing the current
	/// index, as the initial call with 0 does, still leaves the selection visible. This method only
	/// hides edge arrows; re-showing them is left to selectNextItem.
	/// </summary>
	void updateSelectedItem (int aPreviousIndex)
	{
		mLabelSelected.text = LanguageManager.GetText (MyConfig.GameStringTitle[mSelectedIndex]);

		mGameButton [aPreviousIndex].hidden = true;
		mGameButton [mSelectedIndex].hidden = false;
		mLabelSelected.parentUIObject = mGameButton [mSelectedIndex];

		if(mSelectedIndex == 0)
		{
			mPreviousArrowButton.hidden = true;
		}
		else if(mSelectedIndex == MyConfig.GameStringTitle.Length - 1)
		{
			mNextArrowButton.hidden = true;
		}

		// The label is positioned after being parented to the selected image, so it moves with
		// that image.
		mGameButton [mSelectedIndex].positionFromTop (0.15f);
		mLabelSelected.positionFromTopLeft(ITEM_TITLE_TOP_PERCENT, ITEM_TITLE_LEFT_PERCENT);
	}

	// saving/loading helpers
	void saveConfig()
	{
		StreamWriter fileWriter = null;
		string aFilePath = UnityEngine.Application.persistentDataPath + "/GameWizardP2.txt";
		try {
			fileWriter = new StreamWriter (aFilePath);
			fileWriter.WriteLine (mSelectedIndex.ToString());                   
		}
		catch {
			GameManager.debugLog ("Exception to save wizard config, sorry!");
		}
		
		if (fileWriter != null) {
			fileWriter.Close ();
		}
	}

	/// <summary>
	/// Takes the first space-separated token of the first line as the index. A missing file, an
	/// empty file (ReadLine returns null, so Split throws), a non-number or an out-of-range value
	/// all end with index 0.
	/// </summary>
	void loadConfig()
	{
		StreamReader fileReader = null;
		string aFilePath = UnityEngine.Application.persistentDataPath + "/GameWizardP2.txt";
		char[] delimiterChars = {' '};
		
		try {
			fileReader = new StreamReader (aFilePath);
			string selectedIndexLine = fileReader.ReadLine();
			string[] tokens = selectedIndexLine.Split (delimiterChars);
			mSelectedIndex = Convert.ToInt32 (tokens[0].Trim());
			if (mSelectedIndex < 0 || mSelectedIndex >= MyConfig.GameStringTitle.Length) {
				setDefault ();
			}
		} catch {
			GameManager.debugLog ("Exception to load language config, sorry, falling back on default!");
			// falling back because of a malformed saved file probably...
			setDefault ();
		}
		
		if (fileReader != null) {
			fileReader.Close ();
		}

		// Redraws with 0 as the previous index, which hides button 0 before the loaded selection
		// is shown.
		updateSelectedItem (0);
	}

	void setDefault()
	{
		mSelectedIndex = 0;
	}

	/// <summary>
	/// Per-level data filled in by the constructor: the loaded toolkit, the name it was loaded and
	/// unloaded under, and the image file name used for both button states.
	/// </summary>
	struct WizardLevelInfo
	{
		public UIToolkit mLevelUiToolkit;
		public string mLevelUiToolkitName;
		public string mLevelNameImage;
	}
}
