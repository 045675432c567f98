/*
 * Country-picker screen: a framed panel holds a heading, a hidden tip row and a label with the
 * current country code, and a horizontal scroller holds one image button per entry of
 * mConfig.mCountriesId. createLayout builds every widget and ends with loadConfig, which restores
 * the saved index and scroll offset from mConfig or falls back to DEFAULT_COUNTRY. The selection
 * lives in mConfig.mSelectedIndexCountry and mSelectedOffsetCountry. It is updated by the
 * scroller's onSpriteChanged callback and by step-wise scroll input. Pressing back saves it and
 * returns to the options screen.
 */
using UnityEngine;

public class MyUICountryForm : MyUIForm
{
	// Countries
	private UIButton mEnterButton;
	private UIButton mTipButton;
	private UIButton mSelectedButton;
	private UITextInstance mLabelEnter;
	private UITextInstance mLabelTip;
	private UITextInstance mLabelSelected;
	private UIVerticalPanel mVerticalPanel;
	private UIScrollableHorizontalLayout mCountryScroller;
	/// <summary>
	/// Code matched against each button's userData in setDefault; if no country id equals it, the
	/// default falls back to index 0 with offset 0.
	/// </summary>
	public const string DEFAULT_COUNTRY = "CA";
	/// <summary>
	/// One button per entry of mConfig.mCountriesId, in the same order, so an index here is also an
	/// index into the id list and the value kept in mConfig.mSelectedIndexCountry.
	/// </summary>
	public UIButton[] mCountriesButton;

    /// <summary>
    /// Set by refreshLayout; until then scroll ignores input and returns true.
    /// </summary>
    private bool mInitDone = false;

	public int FIRST_COLUMN_LEFT = (int) (30.0f * UI.UIScaleFactor);
	public int FIRST_COLUMN_TOP = (int) (30.0f * UI.UIScaleFactor);
    /// <summary>
    /// Scroll offset used when the default country is chosen; the constructor multiplies it by
    /// UI.UIScaleFactor, so with a scale of 2 it becomes -9750.
    /// </summary>
    public int DEFAULT_COUNTRY_OFFSET = -4875;

	public MyUICountryForm (short aScreenId, MyUIContext aContext) : base (aScreenId, aContext)
	{
		mCountriesButton = new UIButton[mConfig.mCountriesId.Length];
		mScrollerSelectorScreen = true;
        DEFAULT_COUNTRY_OFFSET = (int)(UI.UIScaleFactor * DEFAULT_COUNTRY_OFFSET);       
	}

    public override void refreshLayout()
    {
        base.refreshLayout();

        mInitDone = true;
    }

	public override void createLayout ()
	{		
        createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;
		fillActionableButtons(new UIObject[]{mBackButton});

        mVerticalPanel = UIVerticalPanel.create("frame.png", Uni2D.Layout.UIAbstractContainer.UILayoutType.AbsoluteLayout);

		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
	
        mEnterButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, FIRST_COLUMN_TOP);

        mLabelEnter = mTextCreator.addTextInstance(LanguageManager.GetText("labelEnterCountry"), 0, 0, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelEnter.parentUIObject = mEnterButton;
		mLabelEnter.positionFromTopLeft(0, 0);

        mTipButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, 400);

        mLabelTip = mTextCreator.addTextInstance(LanguageManager.GetText("labelCountry"), 0, 0, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelTip.parentUIObject = mTipButton;
		mLabelTip.positionFromTopLeft(0, 0);
		// The tip row is laid out in the panel but starts hidden.
		mTipButton.hidden = true;
		mLabelTip.hidden = true;


		mSelectedButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", 0, 0);
        

        // Placeholder text; loadConfig or setDefault replaces it with the selected country code.
        mLabelSelected = mTextCreator.addTextInstance("T", 0, 0, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelSelected.parentUIObject = mSelectedButton;
		mLabelSelected.positionCenter();

	
		mCountryScroller = new UIScrollableHorizontalLayout((int) (UI.UIScaleFactor * 20));
		mCountryScroller.beginUpdates();
        float height = 250 * UI.UIScaleFactor;        
		mCountryScroller.edgeInsets = new UIEdgeInsets ((int) (UI.UIScaleFactor * 40), (int) (UI.UIScaleFactor * 50), (int)(UI.UIScaleFactor * 20), (int)(UI.UIScaleFactor * 50));
        float width = 220 * UI.UIScaleFactor;
		mCountryScroller.setSize(width, height);
		mCountryScroller.pagingEnabled = false;
		mCountryScroller.pageWidth = UI.UIScaleFactor * 120;
		mCountryScroller.positionFromCenter(-0.08f,0);
		mCountryScroller.onSpriteChanged += onSpriteChanged;

		// Each button's image is named after its country id, and the id is stored in userData,
		// which onSpriteChanged and setDefault compare against to recover an index.
		for (int i = 0; i < mConfig.mCountriesId.Length; i++)
		{
			mCountriesButton[i] = UIButton.create(mCountryUiToolkit,mConfig.mCountriesId[i]+".png",mConfig.mCountriesId[i]+".png",0,0);
			mCountriesButton[i].userData = mConfig.mCountriesId[i];
			mCountriesButton[i].userDataExtended = 6;

			mCountryScroller.addChild(new UISprite[]{mCountriesButton[i]});
				
			addActionableButtons(new UIObject[]{mCountriesButton[i]});
		}
		mCountryScroller.endUpdates();
		mCountryScroller.endUpdates();

		mVerticalPanel.addChild(new UISprite[]
	       {mEnterButton, mSelectedButton, mTipButton});		

		mVerticalPanel.endUpdates();

		setFramePosition(mVerticalPanel);

		// Sized after the panel is positioned, using its width minus the left margin on both
		// sides, so the label rows span the frame's inner width.
		mEnterButton.setSize(mVerticalPanel.width - FIRST_COLUMN_LEFT*2, mLabelEnter.height);
		mTipButton.setSize(mVerticalPanel.width - FIRST_COLUMN_LEFT*2, mLabelTip.height);

        mSelectedButton.positionFromCenter(-0.14f, 0);            
		// Must come last: it reads mCountriesButton, mLabelSelected and mCountryScroller, all
		// created above.
		loadConfig();
	}

	public override void destroy ()
	{
		base.destroy ();	

		mVerticalPanel.destroy();
		mVerticalPanel = null;

		mCountryScroller.destroy();
		mCountryScroller = null;

		for (int i = 0; i < mCountriesButton.Length; i++)
		{
			mCountriesButton[i].destroy();
			mCountriesButton[i] = null;
		}

		mLabelEnter.destroy();
		mLabelEnter = null;
		mLabelTip.destroy();	
		mLabelTip = null;
	
		mEnterButton.destroy();	
		mEnterButton = null;
		mTipButton.destroy();			
		mTipButton = null;

		mSelectedButton.destroy();
		mSelectedButton = null;
		mLabelSelected.destroy();	
		mLabelSelected = null;
	}
    #region QuestionActions
	/// <summary>
	/// Only a window of country buttons around the selection gets the alpha step. Index 0 touches
	/// buttons 0 and 1. An index below Length-2 touches the selection and both neighbours.
	/// Otherwise only the last two are touched. With 10 countries, index 5 fades 4, 5 and 6, while
	/// index 8 or 9 fades 8 and 9. The first and last cases index two buttons, so they need at
	/// least two countries.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease)
	{
        base.updateWidgetsAlpha(aDecrease);

		if(aDecrease)
		{
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			mLabelEnter.decreaseAlpha(ALPHA_STEP);
			mLabelTip.decreaseAlpha(ALPHA_STEP);
			mEnterButton.decreaseAlpha(ALPHA_STEP);
			mTipButton.decreaseAlpha(ALPHA_STEP);
			
			
			mSelectedButton.decreaseAlpha(ALPHA_STEP);
			mLabelSelected.decreaseAlpha(ALPHA_STEP);
			

			if (mConfig.mSelectedIndexCountry == 0)
			{
			    mCountriesButton[0].decreaseAlpha(ALPHA_STEP);
				mCountriesButton[1].decreaseAlpha(ALPHA_STEP);
			}
			else if (mConfig.mSelectedIndexCountry < mCountriesButton.Length - 2)
			{
				mCountriesButton[mConfig.mSelectedIndexCountry-1].decreaseAlpha(ALPHA_STEP);
				mCountriesButton[mConfig.mSelectedIndexCountry].decreaseAlpha(ALPHA_STEP);
				mCountriesButton[mConfig.mSelectedIndexCountry+1].decreaseAlpha(ALPHA_STEP);
			}
			else
			{
				mCountriesButton[mCountriesButton.Length - 2].decreaseAlpha(ALPHA_STEP);
				mCountriesButton[mCountriesButton.Length - 1].decreaseAlpha(ALPHA_STEP);
			}

		}
		else
		{	
			mVerticalPanel.increaseAlpha(ALPHA_STEP);
            mLabelEnter.increaseAlpha(ALPHA_STEP);
			mLabelTip.increaseAlpha(ALPHA_STEP);
			mEnterButton.increaseAlpha(ALPHA_STEP);
			mTipButton.increaseAlpha(ALPHA_STEP);
			
			mSelectedButton.increaseAlpha(ALPHA_STEP);
			mLabelSelected.increaseAlpha(ALPHA_STEP);

			if (mConfig.mSelectedIndexCountry == 0)
			{
				mCountriesButton[0].increaseAlpha(ALPHA_STEP);
				mCountriesButton[1].increaseAlpha(ALPHA_STEP);
			}
			else if (mConfig.mSelectedIndexCountry < mCountriesButton.Length - 2)
			{
				mCountriesButton[mConfig.mSelectedIndexCountry-1].increaseAlpha(ALPHA_STEP);
				mCountriesButton[mConfig.mSelectedIndexCountry].increaseAlpha(ALPHA_STEP);
				mCountriesButton[mConfig.mSelectedIndexCountry+1].increaseAlpha(ALPHA_STEP);
			}
			else
			{
				mCountriesButton[mCountriesButton.Length - 2].increaseAlpha(ALPHA_STEP);
				mCountriesButton[mCountriesButton.Length - 1].increaseAlpha(ALPHA_STEP);
			}
		}
	}

    /// <summary>
    /// Uses the same window of country buttons as updateWidgetsAlpha; buttons outside it keep their
    /// current alpha.
    /// </summary>
    public override void setWidgetsAlpha(float aPercentage)
    {
        base.setWidgetsAlpha(aPercentage);

        mVerticalPanel.setAlpha(aPercentage);
        mLabelEnter.setAlpha(aPercentage);
        mLabelTip.setAlpha(aPercentage);
        mEnterButton.setAlpha(aPercentage);
        mTipButton.setAlpha(aPercentage);


        mSelectedButton.setAlpha(aPercentage);
        mLabelSelected.setAlpha(aPercentage);


        if (mConfig.mSelectedIndexCountry == 0)
        {
            mCountriesButton[0].setAlpha(aPercentage);
            mCountriesButton[1].setAlpha(aPercentage);
        }
        else if (mConfig.mSelectedIndexCountry < mCountriesButton.Length - 2)
        {
            mCountriesButton[mConfig.mSelectedIndexCountry - 1].setAlpha(aPercentage);
            mCountriesButton[mConfig.mSelectedIndexCountry].setAlpha(aPercentage);
            mCountriesButton[mConfig.mSelectedIndexCountry + 1].setAlpha(aPercentage);
        }
        else
        {
            mCountriesButton[mCountriesButton.Length - 2].setAlpha(aPercentage);
            mCountriesButton[mCountriesButton.Length - 1].setAlpha(aPercentage);
        }        
    }
	
	/// <summary>
	/// Scroller callback: shows the new sprite's userData as the selected code, then finds the
	/// button with that code and stores its index and the scroller offset in mConfig before moving
	/// focus. If no button matches, the label changes but mConfig keeps its old values.
	/// </summary>
	private void onSpriteChanged(UISprite aSelectedSprite, int aScrollOffset)
	{
		mLabelSelected.text = (string) aSelectedSprite.userData;
		
		for (int i = 0; i < mCountriesButton.Length; i++)
		{
			if (mCountriesButton[i].userData.ToString().Equals(mLabelSelected.text))
			{
				mConfig.mSelectedIndexCountry = i;
				mConfig.mSelectedOffsetCountry = aScrollOffset;
				refreshFocus(aSelectedSprite);
				break;
			}
		}
	}




	private void onButtonUp (UIButton sender)
	{
        if (!mFormIsReady)
        {
            return;
        }

        if (sender == mBackButton)
        {
            // Cleared first so further taps during navigation are dropped by the readiness check
            // above.
            mFormIsReady = false;
            saveConfig();
            navigateBack(MyUI.SCREEN_OPTIONS, new MyUIContext());
        }		
	}

	/// <summary>
	/// Picks DEFAULT_COUNTRY with the scaled DEFAULT_COUNTRY_OFFSET, or index 0 and offset 0 when
	/// that code is absent, then shows its code and scrolls to it.
	/// </summary>
	private void setDefault()
	{
		mConfig.mSelectedIndexCountry = 0;
		mConfig.mSelectedOffsetCountry = 0;
		
		for (int i = 0; i < mCountriesButton.Length; i++)
		{
			if (mCountriesButton[i].userData.ToString().Equals(DEFAULT_COUNTRY))
			{
				mConfig.mSelectedIndexCountry = i;
				mConfig.mSelectedOffsetCountry = DEFAULT_COUNTRY_OFFSET;
				break;
			}
		}
		mLabelSelected.text = (string) mCountriesButton[mConfig.mSelectedIndexCountry].userData;
		mCountryScroller.scrollTo(mConfig.mSelectedOffsetCountry, false); 
	}	
	
        private void saveConfig()
	{
		mConfig.saveCountryConfig();
	}	

	/// <summary>
	/// When the stored country config loads, its index and offset are applied directly, so the
	/// stored index must fall within mCountriesButton; otherwise setDefault runs. Either way the
	/// selected country's button becomes the default button.
	/// </summary>
	private void loadConfig()
	{
		if (mConfig.loadCountryConfig())
		{
			mLabelSelected.text = (string) mCountriesButton[mConfig.mSelectedIndexCountry].userData;
        	mCountryScroller.scrollTo(mConfig.mSelectedOffsetCountry, false); 
		}
		else
		{
        	setDefault();
		}

		setDefaultButton(mCountriesButton[mConfig.mSelectedIndexCountry]);
	}
        #endregion

	/// <summary>
	/// Moves the selection one step per call, and only once the scroller has finished its previous
	/// motion. A positive aOffset goes forward; zero or negative goes back, clamped to 0..Length-1.
	/// With 10 countries at index 9, a positive offset leaves 9 and returns false. At index 3 it
	/// moves to 4, scrolls to that child and returns true.
	/// </summary>
	public override bool scroll (int aOffset, bool aAnimated)
	{
		bool scrollChanged = false;
        if (!mInitDone)
        {
            return true;
        }

		if (mCountryScroller != null &&
			mCountryScroller.isScrollingDone())
		{
			int selectedButtonId = mConfig.mSelectedIndexCountry;

			if (aOffset > 0)
			{
				mConfig.mSelectedIndexCountry = System.Math.Min(mConfig.mSelectedIndexCountry + 1, mConfig.mCountriesId.Length - 1);
			}
			else
			{
				mConfig.mSelectedIndexCountry = System.Math.Max(mConfig.mSelectedIndexCountry - 1, 0);
			}			
			if (selectedButtonId != mConfig.mSelectedIndexCountry)
			{
				mCountryScroller.scrollToChild(mCountriesButton[mConfig.mSelectedIndexCountry], aOffset > 0);
				scrollChanged = true;
			}
		}
		return scrollChanged;
	}
}
