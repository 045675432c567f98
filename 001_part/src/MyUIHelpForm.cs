/*
 * Shows a paged help screen with one game mode at a time: its image, its title on the image and a
 * wrapped description below, with left and right arrows to step through the modes listed in
 * MyConfig. The constructor sizes one image button per entry of MyConfig.GameModesImg and loads
 * the game toolkit. createLayout builds the widgets and shows mode 0, and destroy unloads the
 * toolkit and releases each widget. mSelectedIndex is the shared cursor: selectNextItem moves it
 * and toggles the arrows, updateSelectedItem redraws for it, and setNavigationButtons rebuilds the
 * focusable set from the visible arrows.
 */
using UnityEngine;

public class MyUIHelpForm : MyUIForm
{
    /// <summary>
    /// Horizontal margin as a screen fraction. It sets the description's wrap inset on each side of
    /// the image, the previous button's bottom-left offsets and the counter's right offset.
    /// </summary>
    private const float ITEM_DESC_LEFT_PERCENT = 0.05f;
    private const float ITEM_DESC_TOP_PERCENT = 1.0f;

    /// <summary>
    /// Arrow size as fractions of the screen: on a 1280x800 screen each arrow is 0.084*1280 =
    /// 107.52 wide and 0.3125*800 = 250 high.
    /// </summary>
    private const float
    ARROW_BUTTON_SIZE_RATIO_X = 0.084f,
    ARROW_BUTTON_SIZE_RATIO_Y = 0.3125f;

    private UIButton mScreenTitleButton;
    private UITextInstance mLabelScreenTitle;

    private UITextInstance mLabelSelected;
    private UITextInstance mDescSelected;
    private UITextInstance mPreviousCaption;
    private UITextInstance mCounterCaption;

    private UIButton mNextArrowButton;
    private UIButton mPreviousArrowButton;
    private UIButton mPreviousButton;

    private UIButton mCounterButton;
    
    /// <summary>
    /// Index of the mode on screen. updateSelectedItem uses it for GameModesTitle, GameModesDesc
    /// and mGameButton alike, so those arrays are indexed in step.
    /// </summary>
    private int mSelectedIndex;

    /// <summary>
    /// One image button per game mode, all created hidden; updateSelectedItem shows the one at
    /// mSelectedIndex.
    /// </summary>
    private UIButton[] mGameButton;

    public MyUIHelpForm(short aScreenId, MyUIContext aContext)
        : base(aScreenId, aContext)
    {
        // Only the array is allocated here; the buttons themselves are created in createLayout.
        mGameButton = new UIButton[MyConfig.GameModesImg.Length];

        UI.loadUIToolkit("UIToolkit_game");
    }
    public override void refreshLayout()
    {
        base.refreshLayout();
    }

    public override void createLayout()
    {
        createBackButton();
        // The back button shares onButtonUp with the arrows, which tells them apart by sender.
        mBackButton.onTouchUpInside += onButtonUp;

        for (int i = 0; i < MyConfig.GameModesImg.Length; i++)
        {
            mGameButton[i] = UIButton.create(mGameUiToolkit, MyConfig.GameModesImg[i] + ".png", MyConfig.GameModesImg[i] + ".png");
            mGameButton[i].hidden = true;
        }

        mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
        // The description wraps to the image width minus a 5% margin on each side, e.g. a 400-wide
        // image gives 400 - 400*0.05*2 = 360. Button 0 is measured, so every mode's description
        // wraps to the first image's width.
        mTextCreator.lineWrapWidth = mGameButton[0].width - mGameButton[0].width * ITEM_DESC_LEFT_PERCENT * 2.0f;

        // Screen TITLE
        mScreenTitleButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png");
        mLabelScreenTitle = mTextCreator.addTextInstance(LanguageManager.GetText("labelHelpGameMode"), 0,0, 0.85f);
        mLabelScreenTitle.parentUIObject = mScreenTitleButton;
        mLabelScreenTitle.positionCenter();
        mScreenTitleButton.positionFromTop(MyUI.POSITION_SCREEN_TITLE);

        // ITEM SELECTED
        mLabelSelected = mTextCreator.addTextInstance("TEST", 0,0, 0.85f);        
        // Stays unparented until updateSelectedItem attaches it to the current mode image; the
        // alpha methods test this parent to know whether a mode image is on screen.
        mLabelSelected.parentUIObject = null;

        mDescSelected = mTextCreator.addTextInstance("TEST", 0,0, 0.65f, -1, UnityEngine.Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mDescSelected.parentUIObject = null;

        mPreviousButton = UIButton.create("text_button.png", "text_button_press.png");
        mPreviousButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mPreviousButton.onTouchUpInside += onButtonUp;

        mPreviousCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnPrevious"), 0, 0, 0.65f);
        mPreviousCaption.parentUIObject = mPreviousButton;
        mPreviousCaption.positionCenter();

        mPreviousButton.setSize(CUSTOMIZED_TEXT_WIDTH, mPreviousButton.height);
        mPreviousButton.positionFromBottomLeft(ITEM_DESC_LEFT_PERCENT, ITEM_DESC_LEFT_PERCENT);
        mPreviousButton.userDataExtended = 1;
        // Hidden, but still registered as the default negative button in setNavigationButtons.
        mPreviousButton.hidden = true;
        mPreviousCaption.hidden = true;

        // COUNTER
        UnityEngine.Color lColor = mContext != null && mContext.textColor != UnityEngine.Color.black ? mContext.textColor : UnityEngine.Color.white;
        mCounterButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png");        
        mCounterCaption = mTextCreator.addTextInstance("0:000", 0,0, 0.85f, -1, lColor, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
        mCounterCaption.parentUIObject = mCounterButton;
        mCounterCaption.positionFromTop(0);
        // The button is sized to its caption so the top-right placement fits the text.
        mCounterButton.setSize(mCounterCaption.width, mCounterCaption.height);
        mCounterButton.positionFromTopRight(0.025f, ITEM_DESC_LEFT_PERCENT);
        mCounterButton.hidden = true;
        mCounterCaption.hidden = true;

        // ARROWS
        mNextArrowButton = UIButton.create("arrow_right.png", "arrow_right_press.png");
        mNextArrowButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mNextArrowButton.onTouchUpInside += onButtonUp;
        mNextArrowButton.setSize(ARROW_BUTTON_SIZE_RATIO_X  * UI.width, ARROW_BUTTON_SIZE_RATIO_Y * UI.height);
        mNextArrowButton.positionFromRight(0);        
        mNextArrowButton.userDataExtended = 1;

        mPreviousArrowButton = UIButton.create("arrow_left.png", "arrow_left_press.png");
        mPreviousArrowButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mPreviousArrowButton.onTouchUpInside += onButtonUp;
        mPreviousArrowButton.setSize(ARROW_BUTTON_SIZE_RATIO_X  * UI.width, ARROW_BUTTON_SIZE_RATIO_Y * UI.height);
        mPreviousArrowButton.positionFromLeft(0);        
        mPreviousArrowButton.userDataExtended = 1;

        // Order matters: the index is reset, updateSelectedItem shows mode 0 and hides the
        // previous arrow, and only then does setNavigationButtons read the arrows' hidden flags to
        // decide which are focusable.
        setDefault();

        updateSelectedItem(0);

        setNavigationButtons(null);
    }

    /// <summary>
    /// Rebuilds the focusable set from scratch: the back button always, then each arrow only if it
    /// is visible. Focus defaults to aDefault, or to the back button when aDefault is null, and
    /// setFocus runs last so it sees the finished set.
    /// </summary>
    private void setNavigationButtons(UIButton aDefault = null)
    {
        fillActionableButtons(mBackButton);
        if (!mPreviousArrowButton.hidden)
        {
            addActionableButtons(mPreviousArrowButton);
        }
        if (!mNextArrowButton.hidden)
        {
            addActionableButtons(mNextArrowButton);
        }
        if (aDefault != null)
        {
            setDefaultButton(aDefault);
        }
        else
        {
            setDefaultButton(mBackButton);
        }
        setDefaultNegativeButton(mPreviousButton);

        setFocus();
    }

    public override void destroy()
    {
        // Base teardown runs first, then the toolkit loaded in the constructor is unloaded and
        // each widget is destroyed and nulled; the form cannot be used after this.
        base.destroy();
        UI.unloadUIToolkit("UIToolkit_game");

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
    }

    public override void updateWidgetsAlpha(bool aDecrease)
    {
        base.updateWidgetsAlpha(aDecrease);

        // Steps every widget one ALPHA_STEP toward transparent or opaque; the mode image is
        // included only once updateSelectedItem has parented the title to it.
        if (aDecrease)
        {
            mLabelScreenTitle.decreaseAlpha(ALPHA_STEP);
            mScreenTitleButton.decreaseAlpha(ALPHA_STEP);

            mLabelSelected.decreaseAlpha(ALPHA_STEP);
            mDescSelected.decreaseAlpha(ALPHA_STEP);
            if (mLabelSelected.parentUIObject != null)
                mGameButton[mSelectedIndex].decreaseAlpha(ALPHA_STEP);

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
                mGameButton[mSelectedIndex].increaseAlpha(ALPHA_STEP);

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
        base.setWidgetsAlpha(aPercentage);

        mLabelScreenTitle.setAlpha(aPercentage);
        mScreenTitleButton.setAlpha(aPercentage);

        mLabelSelected.setAlpha(aPercentage);
        mDescSelected.setAlpha(aPercentage);

        if (mLabelSelected.parentUIObject != null)
            mGameButton[mSelectedIndex].setAlpha(aPercentage);

        mNextArrowButton.setAlpha(aPercentage);
        mPreviousArrowButton.setAlpha(aPercentage);
        mPreviousButton.setAlpha(aPercentage);
        mPreviousCaption.setAlpha(aPercentage);

        mCounterButton.setAlpha(aPercentage);
        mCounterCaption.setAlpha(aPercentage);
    }

    private void onButtonUp(UIButton sender)
    {
        // Taps are ignored until the form is ready. The back branch clears the flag before
        // navigating, so repeated taps during the transition do nothing.
        if (!mFormIsReady)
            return;

        if (sender == mBackButton)
        {
            mFormIsReady = false;
            // Returns to the options screen with a fresh empty context.
            navigateBack(MyUI.SCREEN_OPTIONS, new MyUIContext());
        }
        else if (sender == mPreviousArrowButton)
        {
            selectNextItem(false); // Previous
        }
        else if (sender == mNextArrowButton)
        {
            selectNextItem(true); // Next
        }
    }

    /// <summary>
    /// Moves one step forward or back within the GameModesTitle range; at either end the index
    /// stays put. Example with three modes at index 1 going next: the index becomes 2, which is
    /// last, so the next arrow hides and the previous arrow shows.
    /// </summary>
    private void selectNextItem(bool aNext)
    {
        int lPreviousIndex = mSelectedIndex;

        if (aNext)
        {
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
        else
        {
            if (mSelectedIndex - 1 >= 0)
            {
                mSelectedIndex--;
                if (mSelectedIndex == 0)
                {
                    mPreviousArrowButton.hidden = true;
                }
                mNextArrowButton.hidden = false;
            }
        }

        // Redraws only when the index changed, passing the old index so its image gets hidden.
        if (lPreviousIndex != mSelectedIndex)
        {
            updateSelectedItem(lPreviousIndex);
        }

        // Focus stays on the arrow just used. If reaching the end hid that arrow, focus moves to
        // the opposite one: in the three-mode example the next arrow is now hidden, so focus lands
        // on the previous arrow.
        UIButton lDefault = aNext ? mNextArrowButton : mPreviousArrowButton;
        if (lDefault.hidden)
        {
            lDefault = aNext ? mPreviousArrowButton : mNextArrowButton;
        }

        setNavigationButtons(lDefault);
    }

    /// <summary>
    /// Swaps in the current mode's title and description, hides the image at aPreviousIndex and
    /// shows the current one. On the first call both indices are 0, so the hide and the show hit
    /// the same button and it ends up visible.
    /// </summary>
    private void updateSelectedItem(int aPreviousIndex)
    {
        mLabelSelected.text = LanguageManager.GetText(MyConfig.GameModesTitle[mSelectedIndex]);
        mDescSelected.text = LanguageManager.GetText(MyConfig.GameModesDesc[mSelectedIndex]);

        mGameButton[aPreviousIndex].hidden = true;
        mGameButton[mSelectedIndex].hidden = false;

        mLabelSelected.parentUIObject = mGameButton[mSelectedIndex];

        // This only hides arrows; selectNextItem is what shows them again.
        if (mSelectedIndex == 0)
            mPreviousArrowButton.hidden = true;
        else if (mSelectedIndex == MyConfig.GameModesTitle.Length - 1)
            mNextArrowButton.hidden = true;

        mGameButton[mSelectedIndex].positionFromTop(0.15f);
        // The mode image is drawn at 70% opacity and the title is centred on it.
        mGameButton[mSelectedIndex].setAlpha(0.7f);
        mLabelSelected.positionCenter();

        // The description starts 0.03 below the image's bottom edge, since the image top is at
        // 0.15. A 200-high image on an 800-high screen puts the description at 0.18 + 200/800 =
        // 0.43.
        mDescSelected.positionFromTop(0.18f + mGameButton[mSelectedIndex].height / UI.height);
    }

    private void setDefault()
    {
        mSelectedIndex = 0;
    }
}
