/*
 * Builds the first wizard screen, where the player picks a game mode by stepping with left and
 * right arrows through one image, title and description at a time, and then passes the pick to the
 * second wizard screen. mSelectedIndex is the shared state: loadConfig seeds it from a text file
 * under persistentDataPath, selectNextItem moves it, updateSelectedItem redraws from it, and the
 * Continue handler saves it and hands it on. createLayout creates every widget, so the other
 * widget methods need it to have run first. While GameManager reports a match wait, a countdown
 * caption appears and fades toward red. Pressing Continue passes its remaining time and current
 * color forward, and the wait's end event hands control to chooseRandomAndNavigates.
 */
using System;
using System.IO;
using UnityEngine;

public class MyUIGameWizardP1Form : MyUIForm
{
	private const float ITEM_DESC_LEFT_PERCENT = 0.05f;
	private const float ITEM_DESC_TOP_PERCENT = 1f;
	/// <summary>
	/// Arrow size as fractions of UI.width and UI.height. createLayout repeats these values as
	/// literals, so a change here must be made there too.
	/// </summary>
	private const float ARROW_BUTTON_SIZE_RATIO_X = 0.084f;
	private const float ARROW_BUTTON_SIZE_RATIO_Y = 0.3125f;
	private UIButton mScreenTitleButton;
	private UITextInstance mLabelScreenTitle;
	private UITextInstance mLabelSelected;
	private UITextInstance mDescSelected;
	private UITextInstance mContinueCaption;
	private UITextInstance mPreviousCaption;
	private UITextInstance mCounterCaption;
	private UIButton mNextArrowButton;
	private UIButton mPreviousArrowButton;
	private UIButton mContinueButton;
	private UIButton mPreviousButton;
	private UIButton mCounterButton;
	/// <summary>
	/// The counter caption's color animation, kept so Continue can read the caption's current color
	/// part way through the fade.
	/// </summary>
	private UIAnimation mColorAnim;
	/// <summary>
	/// Index into the parallel MyConfig.GameModesImg, GameModesTitle and GameModesDesc arrays, so
	/// those arrays must hold at least as many entries as the index can reach.
	/// </summary>
	private int mSelectedIndex;
	/// <summary>
	/// One button per mode image. Only the selected one is ever shown.
	/// </summary>
	private UIButton[] mGameButton;

	public MyUIGameWizardP1Form(short aScreenId, MyUIContext aContext)
		: base(aScreenId, aContext)
	{
		// The array is sized here, but its buttons are created only in createLayout.
		mGameButton = new UIButton[MyConfig.GameModesImg.Length];
	}

	public override void refreshLayout()
	{
		base.refreshLayout();
		// Each handler subscribed here is removed in destroy.
		GameManager.On_MP_Match_Waiting_Time_Notify += onMatchWaitingTimeNotify;
		GameManager.On_MP_Match_Waiting_Time_Notify_Start += onMatchWaitingTimeNotifyStart;
		GameManager.On_MP_Match_Waiting_Time_Notify_End += onMatchWaitingTimeNotifyEnd;
		// When the context already carries a countdown, the red fade restarts at once instead of
		// waiting for the start event.
		if (mContext != null && mContext.timeRemaining != 0f)
		{
			onMatchWaitingTimeNotifyStart();
		}
	}

	public override void createLayout()
	{
		for (int i = 0; i < MyConfig.GameModesImg.Length; i++)
		{
			// Buttons begin hidden, and updateSelectedItem reveals the selected one.
			mGameButton[i] = UIButton.create(mGameUiToolkit, MyConfig.GameModesImg[i] + ".png", MyConfig.GameModesImg[i] + ".png");
			mGameButton[i].hidden = true;
		}
		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		// The wrap width leaves a 5% margin on each side of the first mode image. For example, a
		// width of 400 gives 400 - 400*0.05*2 = 360.
		mTextCreator.lineWrapWidth = mGameButton[0].width - mGameButton[0].width * 0.05f * 2f;
		mScreenTitleButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png");
		mLabelScreenTitle = mTextCreator.addTextInstance(LanguageManager.GetText("labelGameSelection"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelScreenTitle.parentUIObject = mScreenTitleButton;
		mLabelScreenTitle.positionCenter();
		mScreenTitleButton.positionFromTop(MyUI.POSITION_SCREEN_TITLE);
		mLabelSelected = mTextCreator.addTextInstance("TEST", 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		// The selected-mode title starts without a parent. The alpha methods use a non-null parent
		// as their sign that a game button is on show.
		mLabelSelected.parentUIObject = null;
		mDescSelected = mTextCreator.addTextInstance("TEST", 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
		mDescSelected.parentUIObject = null;
		mContinueButton = UIButton.create("text_button.png", "text_button_press.png");
		mContinueButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mContinueButton.onTouchUpInside += onButtonUp;
		mContinueCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnNext"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mContinueCaption.parentUIObject = mContinueButton;
		mContinueCaption.positionCenter();
		mContinueButton.userDataExtended = 1;
		mContinueButton.setSize(CUSTOMIZED_TEXT_WIDTH, mContinueButton.height);
		mContinueButton.positionFromBottomRight(0.05f, 0.05f);
		mPreviousButton = UIButton.create("text_button.png", "text_button_press.png");
		mPreviousButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPreviousButton.onTouchUpInside += onButtonUp;
		mPreviousCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnPrevious"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mPreviousCaption.parentUIObject = mPreviousButton;
		mPreviousCaption.positionCenter();
		mPreviousButton.setSize(CUSTOMIZED_TEXT_WIDTH, mPreviousButton.height);
		mPreviousButton.positionFromBottomLeft(0.05f, 0.05f);
		mPreviousButton.userDataExtended = 1;
		mPreviousButton.hidden = true;
		mPreviousCaption.hidden = true;
		// A black or missing context color falls back to white.
		Color color = ((mContext == null || mContext.textColor == Color.black) ? Color.white : mContext.textColor);
		mCounterButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png");
		// The counter stays hidden until a positive time arrives through onMatchWaitingTimeNotify.
		mCounterCaption = mTextCreator.addTextInstance("0:000", 0f, 0f, 0.85f, -1, color, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		mCounterCaption.parentUIObject = mCounterButton;
		mCounterCaption.positionFromTop(0f);
		mCounterButton.setSize(mCounterCaption.width, mCounterCaption.height);
		mCounterButton.positionFromTopRight(0.025f, 0.05f);
		mCounterButton.hidden = true;
		mCounterCaption.hidden = true;
		mNextArrowButton = UIButton.create("arrow_right.png", "arrow_right_press.png");
		mNextArrowButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mNextArrowButton.onTouchUpInside += onButtonUp;
		mNextArrowButton.setSize(0.084f * UI.width, 0.3125f * UI.height);
		mNextArrowButton.positionFromRight(0f);
		mNextArrowButton.userDataExtended = 1;
		mPreviousArrowButton = UIButton.create("arrow_left.png", "arrow_left_press.png");
		mPreviousArrowButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPreviousArrowButton.onTouchUpInside += onButtonUp;
		mPreviousArrowButton.setSize(0.084f * UI.width, 0.3125f * UI.height);
		mPreviousArrowButton.positionFromLeft(0f);
		mPreviousArrowButton.userDataExtended = 1;
		// loadConfig already redraws the selection. The next call draws it again, and both then
		// hide only button 0 as the previous item before showing the current one.
		loadConfig();
		updateSelectedItem(0);
		setNavigationButtons();
	}

	/// <summary>
	/// Rebuilds the focusable set from the arrows that are currently visible plus Continue. Focus
	/// goes to aDefault if one is given, or else to Continue.
	/// </summary>
	private void setNavigationButtons(UIButton aDefault = null)
	{
		fillActionableButtons(null);
		if (!mPreviousArrowButton.hidden)
		{
			addActionableButtons(mPreviousArrowButton);
		}
		if (!mNextArrowButton.hidden)
		{
			addActionableButtons(mNextArrowButton);
		}
		addActionableButtons(mContinueButton);
		if (aDefault != null)
		{
			setDefaultButton(aDefault);
		}
		else
		{
			setDefaultButton(mContinueButton);
		}
		// The hidden Previous button still serves as the negative, or back, action.
		setDefaultNegativeButton(mPreviousButton);
		setFocus();
	}

	public override void destroy()
	{
		base.destroy();
		GameManager.On_MP_Match_Waiting_Time_Notify -= onMatchWaitingTimeNotify;
		GameManager.On_MP_Match_Waiting_Time_Notify_Start -= onMatchWaitingTimeNotifyStart;
		GameManager.On_MP_Match_Waiting_Time_Notify_End -= onMatchWaitingTimeNotifyEnd;
		// Every mode button is destroyed, not just the visible one.
		for (int i = 0; i < mGameButton.Length; i++)
		{
			mGameButton[i].destroy();
			mGameButton[i] = null;
		}
		mLabelScreenTitle.destroy();
		mLabelScreenTitle = null;
		mScreenTitleButton.destroy();
		mScreenTitleButton = null;
		mLabelSelected.destroy();
		mLabelSelected = null;
		mDescSelected.destroy();
		mDescSelected = null;
		mContinueButton.destroy();
		mContinueButton = null;
		mContinueCaption.destroy();
		mContinueCaption = null;
		mNextArrowButton.destroy();
		mNextArrowButton = null;
		mPreviousArrowButton.destroy();
		mPreviousArrowButton = null;
		mPreviousButton.destroy();
		mPreviousButton = null;
		mPreviousCaption.destroy();
		mPreviousCaption = null;
		mCounterButton.destroy();
		mCounterButton = null;
		mCounterCaption.destroy();
		mCounterCaption = null;
		mColorAnim = null;
	}

	public override void updateWidgetsAlpha(bool aDecrease)
	{
		if (aDecrease)
		{
			mLabelScreenTitle.decreaseAlpha(ALPHA_STEP);
			mScreenTitleButton.decreaseAlpha(ALPHA_STEP);
			mLabelSelected.decreaseAlpha(ALPHA_STEP);
			mDescSelected.decreaseAlpha(ALPHA_STEP);
			// Only the selected mode button is faded, because the others stay hidden.
			if (mLabelSelected.parentUIObject != null)
			{
				mGameButton[mSelectedIndex].decreaseAlpha(ALPHA_STEP);
			}
			mContinueButton.decreaseAlpha(ALPHA_STEP);
			mContinueCaption.decreaseAlpha(ALPHA_STEP);
			mNextArrowButton.decreaseAlpha(ALPHA_STEP);
			mPreviousArrowButton.decreaseAlpha(ALPHA_STEP);
			mPreviousButton.decreaseAlpha(ALPHA_STEP);
			mPreviousCaption.decreaseAlpha(ALPHA_STEP);
			mCounterButton.decreaseAlpha(ALPHA_STEP);
			mCounterCaption.decreaseAlpha(ALPHA_STEP);
		}
		else
		{
			mLabelScreenTitle.increaseAlpha(ALPHA_STEP);
			mScreenTitleButton.increaseAlpha(ALPHA_STEP);
			mLabelSelected.increaseAlpha(ALPHA_STEP);
			mDescSelected.increaseAlpha(ALPHA_STEP);
			if (mLabelSelected.parentUIObject != null)
			{
				mGameButton[mSelectedIndex].increaseAlpha(ALPHA_STEP);
			}
			mContinueButton.increaseAlpha(ALPHA_STEP);
			mContinueCaption.increaseAlpha(ALPHA_STEP);
			mNextArrowButton.increaseAlpha(ALPHA_STEP);
			mPreviousArrowButton.increaseAlpha(ALPHA_STEP);
			mPreviousButton.increaseAlpha(ALPHA_STEP);
			mPreviousCaption.increaseAlpha(ALPHA_STEP);
			mCounterButton.increaseAlpha(ALPHA_STEP);
			mCounterCaption.increaseAlpha(ALPHA_STEP);
		}
	}

	public override void setWidgetsAlpha(float aPercentage)
	{
		mLabelScreenTitle.setAlpha(aPercentage);
		mScreenTitleButton.setAlpha(aPercentage);
		mLabelSelected.setAlpha(aPercentage);
		mDescSelected.setAlpha(aPercentage);
		if (mLabelSelected.parentUIObject != null)
		{
			mGameButton[mSelectedIndex].setAlpha(aPercentage);
		}
		mContinueButton.setAlpha(aPercentage);
		mContinueCaption.setAlpha(aPercentage);
		mNextArrowButton.setAlpha(aPercentage);
		mPreviousArrowButton.setAlpha(aPercentage);
		mPreviousButton.setAlpha(aPercentage);
		mPreviousCaption.setAlpha(aPercentage);
		mCounterButton.setAlpha(aPercentage);
		mCounterCaption.setAlpha(aPercentage);
	}

	private void onMatchWaitingTimeNotify(string aTimeRemaining)
	{
		mCounterButton.hidden = false;
		mCounterCaption.hidden = false;
		if (Convert.ToDouble(aTimeRemaining) <= 0.0)
		{
			mCounterButton.hidden = true;
			mCounterCaption.hidden = true;
		}
		else
		{
			mCounterCaption.text = aTimeRemaining;
			// The button is resized to the new caption so that its bounds follow the text width.
			mCounterButton.setSize(mCounterCaption.width, mCounterCaption.height);
		}
	}

	private void onMatchWaitingTimeNotifyStart()
	{
		if (mContext != null && mContext.timeRemaining != 0f)
		{
			// The fade toward red uses the carried remaining time as its duration, so it finishes
			// when the wait does.
			mColorAnim = mCounterCaption.colorTo(mContext.timeRemaining, new Color(0.9f, 0.1f, 0.1f), Easing.Linear.easeInOut);
		}
		else
		{
			// With no carried time, the fade uses a fixed duration of 9.
			mColorAnim = mCounterCaption.colorTo(9f, new Color(0.9f, 0.1f, 0.1f), Easing.Linear.easeInOut);
		}
	}

	private void onMatchWaitingTimeNotifyEnd()
	{
		// Control passes to chooseRandomAndNavigates once the wait is over.
		chooseRandomAndNavigates();
	}

	private void onButtonUp(UIButton sender)
	{
		// Taps are ignored until the form is ready. Both navigating branches clear the flag so
		// that a second tap cannot navigate twice.
		if (!mFormIsReady)
		{
			return;
		}
		if (sender == mPreviousButton)
		{
			mFormIsReady = false;
			navigateBack();
		}
		else if (sender == mPreviousArrowButton)
		{
			selectNextItem(false);
		}
		else if (sender == mNextArrowButton)
		{
			selectNextItem(true);
		}
		else
		{
			if (sender != mContinueButton)
			{
				return;
			}
			mFormIsReady = false;
			saveConfig();
			MyUIContext myUIContext = new MyUIContext();
			myUIContext.gameModeId = mSelectedIndex;
			// The time and color are passed on only while a countdown is showing.
			if (!mCounterButton.hidden)
			{
				// The remaining time is read back from the caption text, which holds the last
				// value that onMatchWaitingTimeNotify received.
				myUIContext.timeRemaining = (float)Convert.ToDouble(mCounterCaption.text);
				if (mColorAnim != null)
				{
					// Only RGB is copied, so the new Color has an alpha of 1. createLayout reads
					// textColor this way, except that black falls back to white.
					myUIContext.textColor = new Color(mColorAnim.sprite.color.r, mColorAnim.sprite.color.g, mColorAnim.sprite.color.b);
				}
			}
			navigateTo(MyUI.SCREEN_GAMEWIZARD_P2, myUIContext);
		}
	}

	/// <summary>
	/// Moves the selection one step and keeps the arrows consistent with it. For example, with 3
	/// modes at index 1, Next gives index 2, which equals Length - 1, so the Next arrow hides and
	/// the Previous arrow shows.
	/// </summary>
	private void selectNextItem(bool aNext)
	{
		int selectedIndex = mSelectedIndex;
		if (aNext)
		{
			// Bounds come from GameModesTitle, while mGameButton is sized from GameModesImg, so
			// the two must match in length.
			if (mSelectedIndex + 1 < MyConfig.GameModesTitle.Length)
			{
				mSelectedIndex++;
				if (mSelectedIndex == MyConfig.GameModesTitle.Length - 1)
				{
					mNextArrowButton.hidden = true;
				}
				mPreviousArrowButton.hidden = false;
			}
		}
		else if (mSelectedIndex - 1 >= 0)
		{
			mSelectedIndex--;
			if (mSelectedIndex == 0)
			{
				mPreviousArrowButton.hidden = true;
			}
			mNextArrowButton.hidden = false;
		}
		if (selectedIndex != mSelectedIndex)
		{
			updateSelectedItem(selectedIndex);
		}
		// Focus stays on the arrow that was pressed. If that arrow just hid at an end of the list,
		// focus moves to the opposite arrow.
		UIButton focusButton = ( aNext ? mNextArrowButton : mPreviousArrowButton);
		if (focusButton.hidden)
		{
			focusButton = ( aNext ? mPreviousArrowButton : mNextArrowButton);
		}
		setNavigationButtons(focusButton);
	}

	private void updateSelectedItem(int aPreviousIndex)
	{
		// The titles and descriptions are language keys that LanguageManager resolves.
		mLabelSelected.text = LanguageManager.GetText(MyConfig.GameModesTitle[mSelectedIndex]);
		mDescSelected.text = LanguageManager.GetText(MyConfig.GameModesDesc[mSelectedIndex]);
		// The old button is hidden before the new one is shown. When both indexes are equal, the
		// button ends up visible.
		mGameButton[aPreviousIndex].hidden = true;
		mGameButton[mSelectedIndex].hidden = false;
		// Reparenting makes positionCenter place the title over the current mode image.
		mLabelSelected.parentUIObject = mGameButton[mSelectedIndex];
		// This only hides arrows at the ends. selectNextItem is what shows them again.
		if (mSelectedIndex == 0)
		{
			mPreviousArrowButton.hidden = true;
		}
		else if (mSelectedIndex == MyConfig.GameModesTitle.Length - 1)
		{
			mNextArrowButton.hidden = true;
		}
		mGameButton[mSelectedIndex].positionFromTop(0.15f);
		mGameButton[mSelectedIndex].setAlpha(0.7f);
		mLabelSelected.positionCenter();
		// The description sits 3% of the screen height below the image. For example, an image 0.4
		// of the screen tall at 0.15 gives 0.18 + 0.4 = 0.58.
		mDescSelected.positionFromTop(0.18f + mGameButton[mSelectedIndex].height / UI.height);
	}

	private void saveConfig()
	{
		StreamWriter streamWriter = null;
		// The file holds one line with the selected index as text.
		string path = Application.persistentDataPath + "/GameWizardP1.txt";
		try
		{
			streamWriter = new StreamWriter(path);
			streamWriter.WriteLine(mSelectedIndex);
		}
		catch
		{
			GameManager.debugLog("Exception to save wizard config, sorry!");
		}
		// The writer is closed outside the try, so it is also closed when WriteLine throws.
		if (streamWriter != null)
		{
			streamWriter.Close();
		}
	}

	private void loadConfig()
	{
		StreamReader streamReader = null;
		string path = Application.persistentDataPath + "/GameWizardP1.txt";
		char[] separator = new char[1] { ' ' };
		try
		{
			// A missing file, an empty file (null line), or text that is not a number all throw
			// and fall back on index 0.
			streamReader = new StreamReader(path);
			string firstLine = streamReader.ReadLine();
			// Only the first space-separated token is read.
			string[] tokens = firstLine.Split(separator);
			// A stored index outside the range of game modes falls back on the default.
			mSelectedIndex = Convert.ToInt32(tokens[0].Trim());
			if (mSelectedIndex < 0 || mSelectedIndex >= mGameButton.Length)
			{
				setDefault();
			}
		}
		catch
		{
			GameManager.debugLog("Exception to load language config, sorry, falling back on default!");
			setDefault();
		}
		if (streamReader != null)
		{
			streamReader.Close();
		}
		// The result is drawn at once. Passing 0 hides button 0 before the loaded index is shown.
		updateSelectedItem(0);
	}

	private void setDefault()
	{
		// Index 0 is the first game mode.
		mSelectedIndex = 0;
	}
}
