/*
 * Lets the player pick a UI language by scrolling a horizontal strip of country-flag buttons and
 * saves the choice when leaving through the back button. Position i in the name, display, country
 * and offset arrays and in mLanguagesButton all describe the same language. The selected index and
 * scroll offset live in mConfig, where loadConfig, setDefault, onSpriteChanged and scroll write
 * them and the alpha methods read them. createLayout builds the widgets and then calls loadConfig,
 * and scroll ignores input until refreshLayout has set mInitDone.
 */
using UnityEngine;

public class MyUILanguageForm : MyUIForm
{
	private const int LANG_CAPACTIY = 6;

	/// <summary>
	/// Left margin of the enter button, scaled to the screen; createLayout subtracts it twice from
	/// the panel width, so the button is inset by the same amount on both sides.
	/// </summary>
	public int FIRST_COLUMN_LEFT = (int)(30 * UI.UIScaleFactor);
	public int FIRST_COLUMN_TOP = (int)(30 * UI.UIScaleFactor);

    private UIButton mEnterButton;
    private UIButton mSelectedButton;

    private UITextInstance mLabelEnter;
    private UITextInstance mLabelSelected;
    private UIVerticalPanel mVerticalPanel;

    private UIScrollableHorizontalLayout mCountryScroller;
    private UIButton[] mLanguagesButton;

    /// <summary>
    /// Scroll offset for each language, in array order; setDefault scrolls to mLanguagesOffset[i]
    /// when language i is the current one.
    /// </summary>
    private int[] mLanguagesOffset = new int[] {
        (int)(-70f * UI.UIScaleFactor),
        (int)(-250f * UI.UIScaleFactor),
        (int)(-415f * UI.UIScaleFactor),
        (int)(-570f * UI.UIScaleFactor),
        (int)(-737f * UI.UIScaleFactor),
        (int)(-910f * UI.UIScaleFactor),
        (int)(-1080f * UI.UIScaleFactor)
    };

    /// <summary>
    /// Compared with LanguageManager.CurrentLanguage.ToString() in setDefault and passed to
    /// saveLanguageConfig, so each entry must match that string exactly.
    /// </summary>
    private string[] mLanguagesName = new string[]
    {
        "English",
        "French",
        "Spanish",
        "Italian",
        "German",
        "Dutch",
        "Portuguese",
    };

    /// <summary>
    /// Text shown in mLabelSelected for each language.
    /// </summary>
    private string[] mLanguagesId = new string[]
    {
        "English",
        "Français",
        "Español",
        "Italiano",
        "Deutsch",
        "Nederlands",
        "Português"
    };

    /// <summary>
    /// Used both as the flag sprite file name (code + ".png") and as each button's userData, which
    /// onSpriteChanged matches to find the index.
    /// </summary>
    private string[] mCountriesId = new string[]
    {
        "UK",
        "FR",
        "ES",
        "IT",
        "DE",
        "NL",
        "BR"
    };

    /// <summary>
    /// Stays false until the first refreshLayout; until then scroll returns true without moving the
    /// selection.
    /// </summary>
    private bool mInitDone;

    public MyUILanguageForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext)
    {
		// Sized from mLanguagesId so that one flag button exists per language.
		mLanguagesButton = new UIButton[mLanguagesId.Length];

	    mScrollerSelectorScreen = true;
	}

    public override void refreshLayout()
    {
        base.refreshLayout();
        mInitDone = true;
    }

	public override void createLayout()
	{
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;
		fillActionableButtons(new UIObject[] { mBackButton });

		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		{
			mVerticalPanel.beginUpdates();
			{
				mVerticalPanel.spacing = 0;
				
				mEnterButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png",
													FIRST_COLUMN_LEFT, FIRST_COLUMN_TOP);

				mLabelEnter = mTextCreator.addTextInstance(LanguageManager.GetText("labelEnterLanguage"), 0.0f, 0.0f, 0.85f, -1,
										Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
				mLabelEnter.parentUIObject = mEnterButton;
				mLabelEnter.positionFromTopLeft(0.0f, 0.0f);

				mSelectedButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", 0, 0);

				// Its text is replaced with the selected language's display name by loadConfig or
				// setDefault.
				mLabelSelected = mTextCreator.addTextInstance("T", 0.0f, 0.0f, 0.85f, -1, Color.white,
															UITextAlignMode.Center, UITextVerticalAlignMode.Middle);

				mLabelSelected.parentUIObject = mSelectedButton;
				mLabelSelected.positionCenter();
				
				const float PAGE_SIZE = 120;
				
				mCountryScroller = new UIScrollableHorizontalLayout((int)(20 * UI.UIScaleFactor));
				mCountryScroller.beginUpdates();
				{
					float lHeight = 250 * UI.UIScaleFactor;
					mCountryScroller.edgeInsets = new UIEdgeInsets((int)(40 * UI.UIScaleFactor), (int)(50 * UI.UIScaleFactor), (int)(20 * UI.UIScaleFactor), (int)(50 * UI.UIScaleFactor));
					float lWidth = 220 * UI.UIScaleFactor;
					mCountryScroller.setSize(lWidth, lHeight);
					mCountryScroller.pagingEnabled = false;
					mCountryScroller.pageWidth = PAGE_SIZE * UI.UIScaleFactor;
					mCountryScroller.positionFromCenter(-0.08f, 0f);
					mCountryScroller.onSpriteChanged += onSpriteChanged;

					for (int lButtonIndex = 0; lButtonIndex < mLanguagesId.Length; lButtonIndex++)
					{
						mLanguagesButton[lButtonIndex] = UIButton.create(mCountryUiToolkit, mCountriesId[lButtonIndex] + ".png", mCountriesId[lButtonIndex] + ".png", 
																		  0, 0);
						// The country code in userData is what onSpriteChanged later compares to
						// map a focused sprite back to its index.
						mLanguagesButton[lButtonIndex].userData = mCountriesId[lButtonIndex];
						mLanguagesButton[lButtonIndex].userDataExtended = LANG_CAPACTIY;
						mCountryScroller.addChild(mLanguagesButton[lButtonIndex]);
						addActionableButtons(new UIObject[] { mLanguagesButton[lButtonIndex] });
					}
				}
				mCountryScroller.endUpdates();
				mCountryScroller.endUpdates();

				mVerticalPanel.addChild(mEnterButton, mSelectedButton);
			}
			mVerticalPanel.endUpdates();
			setFramePosition(mVerticalPanel);
			// Sized here, after endUpdates and setFramePosition, because it needs the panel's
			// final width; for example, with a scale of 1 and a 600-wide panel the button is 600 -
			// 30 * 2 = 540 wide and as tall as its label.
			mEnterButton.setSize(mVerticalPanel.width - FIRST_COLUMN_LEFT * 2, mLabelEnter.height);

			mSelectedButton.positionFromCenter(-0.14f, 0f);
		}

		// Runs last, because it writes mLabelSelected and scrolls mCountryScroller, which must
		// already exist.
		loadConfig();
	}

	/***
	 * De-alloc
	 ***/
	public override void destroy()
	{
		// Each owned widget is destroyed and nulled after the base teardown, and the flag buttons
		// are destroyed one by one.
		base.destroy();

		mVerticalPanel.destroy();
		mVerticalPanel = null;

		mCountryScroller.destroy();
		mCountryScroller = null;

		for (int lCountry = 0; lCountry < mLanguagesButton.Length; lCountry++)
		{
			mLanguagesButton[lCountry].destroy();
			mLanguagesButton[lCountry] = null;
		}

		mLabelEnter.destroy();
		mLabelEnter = null;
		mEnterButton.destroy();
		mEnterButton = null;

		mSelectedButton.destroy();
		mSelectedButton = null;
		mLabelSelected.destroy();
		mLabelSelected = null;
	}

	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);

		if (aDecrease)
		{
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
            mLabelEnter.decreaseAlpha(ALPHA_STEP);
            mEnterButton.decreaseAlpha(ALPHA_STEP);

			mSelectedButton.decreaseAlpha(ALPHA_STEP);
            mLabelSelected.decreaseAlpha(ALPHA_STEP);

			// Only the selected flag and its neighbours are faded: index 0 fades buttons 0 and 1,
			// index 1 to 4 fades i-1, i and i+1, and index 5 or 6 fades the last two buttons.
			if (mConfig.mSelectedLangIndexCountry == 0)
			{
				mLanguagesButton[0].decreaseAlpha(ALPHA_STEP);
				mLanguagesButton[1].decreaseAlpha(ALPHA_STEP);

			}
			else if (mConfig.mSelectedLangIndexCountry < mLanguagesButton.Length - 2)
			{
				mLanguagesButton[mConfig.mSelectedLangIndexCountry - 1].decreaseAlpha(ALPHA_STEP);
				mLanguagesButton[mConfig.mSelectedLangIndexCountry].decreaseAlpha(ALPHA_STEP);
				mLanguagesButton[mConfig.mSelectedLangIndexCountry + 1].decreaseAlpha(ALPHA_STEP);
			}
			else
			{
				mLanguagesButton[mLanguagesButton.Length - 2].decreaseAlpha(ALPHA_STEP);
				mLanguagesButton[mLanguagesButton.Length - 1].decreaseAlpha(ALPHA_STEP);
			}
		}
		else
		{
            mVerticalPanel.increaseAlpha(ALPHA_STEP);
            mLabelEnter.increaseAlpha(ALPHA_STEP);
            mEnterButton.increaseAlpha(ALPHA_STEP);

			mSelectedButton.increaseAlpha(ALPHA_STEP);
            mLabelSelected.increaseAlpha(ALPHA_STEP);
			
			if (mConfig.mSelectedLangIndexCountry == 0)
			{
				mLanguagesButton[0].increaseAlpha(ALPHA_STEP);
				mLanguagesButton[1].increaseAlpha(ALPHA_STEP);
			}
			else if (mConfig.mSelectedLangIndexCountry < mLanguagesButton.Length - 2)
			{
				mLanguagesButton[mConfig.mSelectedLangIndexCountry - 1].increaseAlpha(ALPHA_STEP);
				mLanguagesButton[mConfig.mSelectedLangIndexCountry].increaseAlpha(ALPHA_STEP);
				mLanguagesButton[mConfig.mSelectedLangIndexCountry + 1].increaseAlpha(ALPHA_STEP);
			}
			else
			{
				mLanguagesButton[mLanguagesButton.Length - 2].increaseAlpha(ALPHA_STEP);
				mLanguagesButton[mLanguagesButton.Length - 1].increaseAlpha(ALPHA_STEP);
			}
		}
	}
	
	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);

        mVerticalPanel.setAlpha(aPercentage);
        mLabelEnter.setAlpha(aPercentage);
        mEnterButton.setAlpha(aPercentage);

		mSelectedButton.setAlpha(aPercentage);
        mLabelSelected.setAlpha(aPercentage);

		// Uses the same neighbour choice as updateWidgetsAlpha, but sets an absolute alpha instead
		// of stepping it.
		if (mConfig.mSelectedLangIndexCountry == 0)
		{
			mLanguagesButton[0].setAlpha(aPercentage);
			mLanguagesButton[1].setAlpha(aPercentage);
		}
		else if (mConfig.mSelectedLangIndexCountry < mLanguagesButton.Length - 2)
		{
			mLanguagesButton[mConfig.mSelectedLangIndexCountry - 1].setAlpha(aPercentage);
			mLanguagesButton[mConfig.mSelectedLangIndexCountry].setAlpha(aPercentage);
			mLanguagesButton[mConfig.mSelectedLangIndexCountry + 1].setAlpha(aPercentage);
		}
		else
		{
			mLanguagesButton[mLanguagesButton.Length - 2].setAlpha(aPercentage);
			mLanguagesButton[mLanguagesButton.Length - 1].setAlpha(aPercentage);
		}
		
	}

	/***
	* Event delegate
	***/
	private void onSpriteChanged(UISprite aSelectedSprite, int aScrollOffset)
	{
		// Finds the flag whose country code equals the focused sprite's userData; if none matches,
		// mConfig and the label stay unchanged and only the log line runs.
		for (int lButtonCounter = 0; lButtonCounter < mLanguagesButton.Length; lButtonCounter++)
		{
			if (mLanguagesButton[lButtonCounter].userData.ToString().Equals((string)aSelectedSprite.userData))
			{
				mConfig.mSelectedLangIndexCountry = lButtonCounter;
				mConfig.mSelectedLangOffsetCountry = aScrollOffset;
				mLabelSelected.text = mLanguagesId[lButtonCounter];
				refreshFocus(aSelectedSprite);
				break;
			}
		}

		GameManager.debugLog("onSpriteChanged(): " + mLabelSelected.text + " --> " + aScrollOffset);
    }
	
	
	void onButtonUp(UIButton sender)
	{
		// Taps are ignored until the form reports itself ready; clearing the flag before
		// navigating makes any later taps during the transition return here.
		if (!mFormIsReady)
		{
			return;
		}

		if (sender == mBackButton)
		{
			mFormIsReady = false;
			// Saved before navigateBack so that the choice is stored before the options screen
			// takes over.
			saveConfig();
			navigateBack(MyUI.SCREEN_OPTIONS, new MyUIContext());
		}
    }

    private void setDefault()
    {
        mConfig.mSelectedLangIndexCountry = 0;
        mConfig.mSelectedLangOffsetCountry = 0;

        // Falls back to index 0 with offset 0 when no name matches; for example, a current
        // language of "German" gives index 4, offset -737 * scale and the label "Deutsch".
        for (int lLanguage = 0; lLanguage < mLanguagesName.Length; lLanguage++)
        {
            
            if (mLanguagesName[lLanguage].Equals(LanguageManager.CurrentLanguage.ToString()))
            { 
                mConfig.mSelectedLangIndexCountry = lLanguage;
                mConfig.mSelectedLangOffsetCountry = mLanguagesOffset[lLanguage];
                break;
            }
        }

        mLabelSelected.text = mLanguagesId[mConfig.mSelectedLangIndexCountry];
        mCountryScroller.scrollTo(mConfig.mSelectedLangOffsetCountry, false);
    }

    /***
    * Save and read configuration
    ***/
    void saveConfig()
    {
        // Stores the language name, not the index or the display text.
        mConfig.saveLanguageConfig(mLanguagesName[mConfig.mSelectedLangIndexCountry]);
    }


    private void loadConfig()
    {
        // On success the index and offset already held in mConfig are applied; otherwise
        // setDefault derives them from the current language.
        bool lSuccess = mConfig.loadLanguageConfig();

        if (lSuccess)
        {
            mLabelSelected.text = mLanguagesId[mConfig.mSelectedLangIndexCountry];
            mCountryScroller.scrollTo(mConfig.mSelectedLangOffsetCountry, false);
        }
        else
        {
            setDefault();
        }
		// Whichever path was taken, the flag at the selected index becomes the default button.
		setDefaultButton(mLanguagesButton[mConfig.mSelectedLangIndexCountry]);
	}

	/***
    * Scroller
    ***/
	public override bool scroll(int aOffset, bool aAnimated)
	{
		bool lScrolling = false;

        if (!mInitDone)
        {
            return true;
        }

		// Input is taken only when the previous scroll animation has finished, so a held input
		// moves the selection at most one step per finished scroll.
		if (mCountryScroller != null && mCountryScroller.isScrollingDone())
		{
			int lPrevIndex = mConfig.mSelectedLangIndexCountry;
			// Any positive offset moves right and zero or negative moves left, one step, clamped
			// to 0 to Length - 1; for example, at index 6 a positive offset gives Min(7, 6) = 6.
			if (aOffset > 0)
			{
				mConfig.mSelectedLangIndexCountry = System.Math.Min(mConfig.mSelectedLangIndexCountry + 1, mLanguagesId.Length - 1);
			}
			else
			{
				mConfig.mSelectedLangIndexCountry = System.Math.Max(mConfig.mSelectedLangIndexCountry - 1, 0);
			}

			// At either end the index does not change, so nothing scrolls and false is returned.
			if (lPrevIndex != mConfig.mSelectedLangIndexCountry)
			{
				mCountryScroller.scrollToChild(mLanguagesButton[mConfig.mSelectedLangIndexCountry], aOffset > 0);
				lScrolling = true;
			}
		}

		return lScrolling;
	}
}
