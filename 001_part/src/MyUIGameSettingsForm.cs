/*
 * Builds and runs a settings screen inside a single framed panel. The panel holds two on/off
 * toggles (auto sign-in and inverted Y), two value rows stepped by arrow pairs (an FPS rate of 30
 * or 60, and a graphics level from 0 to 3), and a referral section with a send button and a status
 * line. createLayout creates the widgets, adds them to the panel, and only then positions them as
 * fractions of the panel's size. refreshLayout syncs the toggle captions, subscribes to
 * GameManager's referral-completed event, and shows a login-info input placed beside the referral
 * title. The button and toggle handlers write each change into mConfig and save it at once. The
 * alpha and destroy overrides walk the same widget set by hand.
 */
using UnityEngine;


public class MyUIGameSettingsForm : MyUIForm {
	
	/// <summary>
	/// Depth value passed to every UIButton.create and UIToggleButton.create call in createLayout,
	/// so all buttons and toggles share one layer.
	/// </summary>
	private const int MAIN_Z = 10;
    private UIButton mAutoLoginLabelButton;
    private UIButton mInvertedYLabelButton;
    private UIButton mReferralTitleButton;
    private UIButton mSendButton;
    private UIButton mReferralStatusButton;
    /// <summary>
    /// Arrow pair for the FPS row; onButtonUp treats both arrows alike.
    /// </summary>
    private UIButton mNextArrowButton;
    private UIButton mPreviousArrowButton;
    /// <summary>
    /// The "1" suffix marks the arrow pair for the graphics row, which steps the level up or down
    /// with wrap-around.
    /// </summary>
    private UIButton mNextArrowButton1;
    private UIButton mPreviousArrowButton1;
    private UIButton mFPSLabelButton;
    private UIButton mFPSValueButton;
    private UIButton mGraphicLabelButton;
    private UIButton mGraphicValueButton;
    
    private UIToggleButton mAutoSigninToggleButton;
    private UIToggleButton mInvertedYToggleButton;
    
    /// <summary>
    /// Caption pairs for the two toggles, parented to and centered on their toggle;
    /// updateToggleButtonText receives each pair with the toggle's selected state.
    /// </summary>
    private UITextInstance mLabelOn;
    private UITextInstance mLabelOff;
    private UITextInstance mLabelOn1;
    private UITextInstance mLabelOff1;
    private UITextInstance mAutoLoginLabelCaption;
    private UITextInstance mInvertedYLabelCaption;
    private UITextInstance mReferralTitleCaption;
    private UITextInstance mSendCaption;
    private UITextInstance mReferralStatusCaption;
    private UITextInstance mFPSLabelCaption;
	/// <summary>
	/// Holds the FPS value as text ("30" or "60"); onButtonUp reads it back to pick and parse the
	/// next value.
	/// </summary>
	private UITextInstance mFPSValueCaption;
    private UITextInstance mGraphicLabelCaption;
	private UITextInstance mGraphicValueCaption;
    
    private UIVerticalPanel mVerticalPanel;
	
	/// <summary>
	/// Passes the screen id and context straight to MyUIForm; the widgets are built later in
	/// createLayout.
	/// </summary>
	public MyUIGameSettingsForm(short aScreenId, MyUIContext aContext) :
		base(aScreenId, aContext) {
	}

	/// <summary>
	/// Runs the base refresh, re-syncs both toggle captions, subscribes onReferralCompleted
	/// (destroy removes it), and shows the referral input only when isReferralDisabled is false.
	/// </summary>
	public override void refreshLayout() {
		base.refreshLayout();
		
		updateToggleButtonText(mLabelOn, mLabelOff, mAutoSigninToggleButton.selected);
		updateToggleButtonText(mLabelOn1, mLabelOff1, mInvertedYToggleButton.selected);
		
		GameManager.On_Referral_Completed += onReferralCompleted;

        if (!isReferralDisabled()) {
            // The input rect is placed to the right of the referral title, using the title's y
            // negated and offsets scaled by UIScaleFactor. With a scale of 1 and the title at (40,
            // -300), the rect is (590, 320, 150, 25). The "u" key is the same key onButtonUp reads
            // as the referrer name.
            MyUI.setPlayerLoginInfo("u", string.Empty, new Rect(mReferralTitleButton.position.x + 550 * UI.UIScaleFactor,
                                                                -mReferralTitleButton.position.y + 20 * UI.UIScaleFactor,
                                                                150 * UI.UIScaleFactor,
                                                                25 * UI.UIScaleFactor));
            MyUI.showPlayerLoginInfo();
        }
	}
	
	/// <summary>
	/// Widgets are created at (0,0). They are added to the panel, the panel is finalized with
	/// endUpdates and setFramePosition, and only then is each widget positioned, because every
	/// position is a fraction of the panel's width or height.
	/// </summary>
	public override void createLayout() {
		//Create main frame, title and back button
		createBackButton();
		// The back button shares onButtonUp with the arrows and send button; that handler tells
		// them apart by sender.
		mBackButton.onTouchUpInside += onButtonUp;
		
		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		
		// mTextCreator is a static on MyUIForm, so these wrap settings stay set on the shared
		// creator after this form is built.
		MyUIForm.mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		// Labels wrap at the panel width minus 300 scaled units; the status caption further down
		// uses a wider limit.
		MyUIForm.mTextCreator.lineWrapWidth = mVerticalPanel.width - 300 * UI.UIScaleFactor;
		
		
		mAutoLoginLabelButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
        mAutoLoginLabelCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelAutoSignin"), 0f, 0f, 0.65f, 9,
                                                                        UnityEngine.Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        mAutoLoginLabelCaption.parentUIObject = mAutoLoginLabelButton;
        mAutoLoginLabelCaption.positionFromTopLeft(0f, 0f);
        // The transparent button is sized to its caption so its width can set the toggle's left
        // offset during positioning.
        mAutoLoginLabelButton.setSize(mAutoLoginLabelCaption.width, mAutoLoginLabelCaption.height);
    
    
        mAutoSigninToggleButton = UIToggleButton.create(UI.firstToolkit, "text_button_small_off.png", "text_button_small_on.png",
                                                        "text_button_small_press.png", 0, 0, MAIN_Z);
        mAutoSigninToggleButton.onToggle += UIToggleButtonChanged;
        // Initial state comes from the saved config value.
        mAutoSigninToggleButton.selected = mConfig.mAutoSignin;
        mAutoSigninToggleButton.userDataExtended = 3;
        
        mLabelOn = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelOn"), 0f, 0f, 0.65f, 9,
                                                         UnityEngine.Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mLabelOn.parentUIObject = mAutoSigninToggleButton;
        mLabelOn.positionCenter();
        mLabelOff = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelOff"), 0f, 0f, 0.65f, 9,
                                                          UnityEngine.Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mLabelOff.parentUIObject = mAutoSigninToggleButton;
        mLabelOff.positionCenter();
    
    
        mInvertedYLabelButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
        mInvertedYLabelCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelInvertY"), 0f, 0f, 0.65f, 9,
                                                           UnityEngine.Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        mInvertedYLabelCaption.parentUIObject = mInvertedYLabelButton;
        mInvertedYLabelCaption.positionFromTopLeft(0f, 0f);
        mInvertedYLabelButton.setSize(mInvertedYLabelCaption.width, mInvertedYLabelCaption.height);
        
        
        mInvertedYToggleButton = UIToggleButton.create(UI.firstToolkit, "text_button_small_off.png", "text_button_small_on.png",
                                                       "text_button_small_press.png", 0, 0, MAIN_Z);
        mInvertedYToggleButton.onToggle += UIToggleButtonChanged;
        mInvertedYToggleButton.selected = mConfig.mInverseY;
        mInvertedYToggleButton.userDataExtended = 3;
        
        mLabelOn1 = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelOn"), 0f, 0f, 0.65f, 9,
                                                         UnityEngine.Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mLabelOn1.parentUIObject = mInvertedYToggleButton;
        mLabelOn1.positionCenter();
        mLabelOff1 = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelOff"), 0f, 0f, 0.65f, 9,
                                                          UnityEngine.Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mLabelOff1.parentUIObject = mInvertedYToggleButton;
        mLabelOff1.positionCenter();
        
        
        mFPSLabelButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
        mFPSLabelCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelFPSRate"), 0f, 0f, 0.65f, 9,
                                                                 UnityEngine.Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        mFPSLabelCaption.parentUIObject = mFPSLabelButton;
        mFPSLabelCaption.positionFromTopLeft(0f, 0f);
        mFPSLabelButton.setSize(mFPSLabelCaption.width, mFPSLabelCaption.height);
        
        mFPSValueButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
        // Created with a blank placeholder; the real FPS value is assigned before the caption is
        // positioned and its size is copied to the button.
        mFPSValueCaption = MyUIForm.mTextCreator.addTextInstance("  ", 0f, 0f, 0.65f, 9,
                                                                 UnityEngine.Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        mFPSValueCaption.parentUIObject = mFPSValueButton;
        mFPSValueCaption.text = mConfig.mFPSRate.ToString();
        mFPSValueCaption.positionFromTopLeft(0f, 0f);
        mFPSValueButton.setSize(mFPSValueCaption.width, mFPSValueCaption.height);
        
        
        mNextArrowButton = UIButton.create(UI.firstToolkit, "arrow_right.png", "arrow_right_press.png", 0, 0, MAIN_Z);
        mNextArrowButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mNextArrowButton.onTouchUpInside += onButtonUp;
        // The two resizes together scale the arrow to 2/3 of its width and 0.4 of its height. For
        // example, a 96x96 image becomes 32x32, then 64x38.4.
        mNextArrowButton.setSize(mNextArrowButton.width / 3f, mNextArrowButton.height / 3f);
        // The second call doubles the width and adds 20% to the height of the already shrunk size.
        mNextArrowButton.setSize(mNextArrowButton.width * 2, mNextArrowButton.height * 1.2f);
        mNextArrowButton.userDataExtended = 1;
        
        mPreviousArrowButton = UIButton.create(UI.firstToolkit, "arrow_left.png", "arrow_left_press.png", 0, 0, MAIN_Z);
        mPreviousArrowButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mPreviousArrowButton.onTouchUpInside += onButtonUp;
        mPreviousArrowButton.setSize(mPreviousArrowButton.width / 3f, mPreviousArrowButton.height / 3f);
        mPreviousArrowButton.setSize(mPreviousArrowButton.width * 2, mPreviousArrowButton.height * 1.2f);
        mPreviousArrowButton.userDataExtended = 1;
        
        
        mGraphicLabelButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		mGraphicLabelCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelGraphics"), 0f, 0f, 0.65f, 9,
																 UnityEngine.Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        mGraphicLabelCaption.parentUIObject = mGraphicLabelButton;
        mGraphicLabelCaption.positionFromTopLeft(0f, 0f);
        mGraphicLabelButton.setSize(mGraphicLabelCaption.width, mGraphicLabelCaption.height);
        
        mGraphicValueButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
        // Blank placeholder; replaced by the level name on the next line.
        mGraphicValueCaption = MyUIForm.mTextCreator.addTextInstance("        ", 0f, 0f, 0.65f, 9,
		                                                 UnityEngine.Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        mGraphicValueCaption.parentUIObject = mGraphicValueButton;
        // Maps the level to text: 0 Low, 1 Medium, 2 Good, and any other value "Nice!". onButtonUp
        // uses the same mapping.
        mGraphicValueCaption.text = (mConfig.mGraphicSetting == 0) ? "Low" : (mConfig.mGraphicSetting == 1) ? "Medium" : (mConfig.mGraphicSetting == 2) ? "Good" : "Nice!";
        mGraphicValueCaption.positionFromTopLeft(0f, 0f);
        mGraphicValueButton.setSize(mGraphicValueCaption.width, mGraphicValueCaption.height);
        
        
        mNextArrowButton1 = UIButton.create(UI.firstToolkit, "arrow_right.png", "arrow_right_press.png", 0, 0, MAIN_Z);
        mNextArrowButton1.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mNextArrowButton1.onTouchUpInside += onButtonUp;
        mNextArrowButton1.setSize(mNextArrowButton1.width / 3f, mNextArrowButton1.height / 3f);
        mNextArrowButton1.setSize(mNextArrowButton1.width * 2, mNextArrowButton1.height * 1.2f);
        mNextArrowButton1.userDataExtended = 1;
        
        mPreviousArrowButton1 = UIButton.create(UI.firstToolkit, "arrow_left.png", "arrow_left_press.png", 0, 0, MAIN_Z);
        mPreviousArrowButton1.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mPreviousArrowButton1.onTouchUpInside += onButtonUp;
        mPreviousArrowButton1.setSize(mPreviousArrowButton1.width / 3f, mPreviousArrowButton1.height / 3f);
        mPreviousArrowButton1.setSize(mPreviousArrowButton1.width * 2, mPreviousArrowButton1.height * 1.2f);
        mPreviousArrowButton1.userDataExtended = 1;
		
		mReferralTitleButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		mReferralTitleCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelReferred"), 0f, 0f, 0.65f, 9,
		                                                              UnityEngine.Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mReferralTitleCaption.parentUIObject = mReferralTitleButton;
		mReferralTitleCaption.positionFromTopLeft(0f, 0f);
		// The title button spans 85% of the panel width instead of the caption width;
		// refreshLayout anchors the login input to this button's position.
		mReferralTitleButton.setSize(mVerticalPanel.width * 0.85f, mReferralTitleCaption.height);
		
		mSendButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mSendButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mSendButton.setSize(BUTTON_WIDTH_DLG, mSendButton.height);
        mSendButton.onTouchUpInside += onButtonUp;
		mSendCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnSend"), 0f, 0f, 0.65f, 9,
		                                                     UnityEngine.Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mSendCaption.parentUIObject = mSendButton;
		mSendCaption.positionCenter();
		// The send button's caption is centered on it and moves with the button when it is hidden
		// or faded.
		mSendButton.userDataExtended = 1;
		
		// Widens wrapping to the panel width minus 100 scaled units for the status caption created
		// next.
		MyUIForm.mTextCreator.lineWrapWidth = mVerticalPanel.width - 100 * UI.UIScaleFactor;
		
		mReferralStatusButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		// Starts as a long blank string and stays blank until onReferralCompleted sets the result
		// text; its height sizes the status button.
		mReferralStatusCaption = MyUIForm.mTextCreator.addTextInstance("                                                                                                              ", 0f, 0f, 0.65f, 9,
		                                                               UnityEngine.Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mReferralStatusCaption.parentUIObject = mReferralStatusButton;
		mReferralStatusCaption.positionFromTopLeft(0f, 0f);
		mReferralStatusButton.setSize(mVerticalPanel.width * 0.85f, mReferralStatusCaption.height);
        
        
		
		// Only buttons and toggles go into the panel; each caption is parented to its button
		// instead, and the back button is not added here.
		mVerticalPanel.addChild(
            mAutoLoginLabelButton,
            mInvertedYLabelButton,
            mReferralTitleButton,
            mAutoSigninToggleButton,
            mInvertedYToggleButton,
			mSendButton,
			mReferralStatusButton,
            mNextArrowButton,
            mPreviousArrowButton,
            mNextArrowButton1,
            mPreviousArrowButton1,
            mFPSLabelButton,
            mFPSValueButton,
            mGraphicLabelButton,
            mGraphicValueButton
		);
		mVerticalPanel.endUpdates();
		
		// The frame must be placed before the fractional positioning below, which reads the
		// panel's final width and height.
		setFramePosition(mVerticalPanel);
		
		
        // Toggle sits 5% from the top, with its left offset set to the label's width fraction plus
        // 5%, so it starts just after the label.
        mAutoSigninToggleButton.positionFromTopLeft(0.05f, mAutoLoginLabelButton.width / mVerticalPanel.width + 0.05f);
        // Centers the label vertically against the toggle. For a panel 400 high, a toggle 40 high
        // and a label 20 high: 0.05 + (0.10 - 0.05) / 2 = 0.075.
        mAutoLoginLabelButton.positionFromTopLeft(0.05f + ((mAutoSigninToggleButton.height / mVerticalPanel.height) - (mAutoLoginLabelButton.height / mVerticalPanel.height )) / 2, 0.05f);
        
        
        
        // The second row starts one auto sign-in toggle height below the first.
        mInvertedYToggleButton.positionFromTopLeft(0.05f + (mAutoSigninToggleButton.height / mVerticalPanel.height), mInvertedYLabelButton.width / mVerticalPanel.width + 0.05f);
        mInvertedYLabelButton.positionFromTopLeft(0.05f + (mAutoSigninToggleButton.height / mVerticalPanel.height) + ((mInvertedYToggleButton.height / mVerticalPanel.height) - (mInvertedYLabelButton.height / mVerticalPanel.height )) / 2, 0.05f);
            
		// The referral title starts halfway down the panel; the send button and status line are
		// anchored from the bottom.
		mReferralTitleButton.positionFromTopLeft(0.5f, 0.05f);
		
		mSendButton.positionFromBottom(0.2f);
	
		mReferralStatusButton.positionFromBottomLeft(0.05f, 0.05f);
        
        
        
        // Right offsets for the FPS row build up from the panel's right edge. Each offset adds the
        // previous widget's width fraction plus a small gap. For an 800-wide panel with 64-wide
        // arrows, a 40-wide value and a 160-wide label: 0.10, 0.17, 0.24, 0.45.
        float nextArrowRight = mNextArrowButton.width / mVerticalPanel.width + 0.02f;
        float fpsValueRightX = nextArrowRight + mFPSValueButton.width / mVerticalPanel.width + 0.02f;
        float previousArrowRightX = fpsValueRightX + mPreviousArrowButton.width / mVerticalPanel.width - 0.01f;
        float qualityLabelRightX = previousArrowRightX + mFPSLabelButton.width / mVerticalPanel.width + 0.01f;
        
        // Vertically centers the FPS label and value against the arrow height, using the same
        // formula as the toggle rows.
        float fpsRowTop = 0.05f + ((mPreviousArrowButton.height / mVerticalPanel.height) - (mFPSLabelButton.height / mVerticalPanel.height )) / 2;
        
        mNextArrowButton.positionFromTopRight(0.05f, nextArrowRight);
        mFPSValueButton.positionFromTopRight(fpsRowTop, fpsValueRightX);
        mPreviousArrowButton.positionFromTopRight(0.05f, previousArrowRightX);
        mFPSLabelButton.positionFromTopRight(fpsRowTop, qualityLabelRightX);
        
        
        
        // The graphics row starts at 25% of the panel height. It reuses the FPS row offsets plus
        // fixed extra shifts, because its own value and label widths are not measured.
        float graphicsRowTop = 0.25f + ((mPreviousArrowButton1.height / mVerticalPanel.height) - (mGraphicLabelButton.height / mVerticalPanel.height )) / 2;
        
        mNextArrowButton1.positionFromTopRight(0.25f, nextArrowRight);
        mGraphicValueButton.positionFromTopRight(graphicsRowTop, fpsValueRightX + 0.04f);
        mPreviousArrowButton1.positionFromTopRight(0.25f, previousArrowRightX + 0.05f);
        mGraphicLabelButton.positionFromTopRight(graphicsRowTop, qualityLabelRightX + 0.05f);
		
		
		// When referral is unavailable, its widgets stay in the panel but are hidden. The send
		// button is also left out of the list passed to fillActionableButtons.
		if (isReferralDisabled()) {
			mReferralTitleButton.hidden = true;
			mReferralTitleCaption.hidden = true;
			mReferralStatusButton.hidden = true;
			mReferralStatusCaption.hidden = true;
			mSendButton.hidden = true;
			mSendCaption.hidden = true;

            fillActionableButtons(mBackButton, mAutoSigninToggleButton, mPreviousArrowButton, mNextArrowButton, mPreviousArrowButton1, mNextArrowButton1, mInvertedYToggleButton);
            setDefaultButton(mBackButton);
	    }
		else {
            // Same list as above plus the send button; the back button is the default in both
            // cases.
            fillActionableButtons(mBackButton, mAutoSigninToggleButton, mPreviousArrowButton, mNextArrowButton, mPreviousArrowButton1, mNextArrowButton1, mInvertedYToggleButton, mSendButton);
			setDefaultButton(mBackButton);
		}
    }
	
	/// <summary>
	/// True when the referral is already done, the username is null or empty, or the username
	/// starts with "PlayerGuest". Because || short-circuits, IsNullOrEmpty runs first and
	/// StartsWith is never called on null.
	/// </summary>
	private bool isReferralDisabled() {
		return
			mConfig.mReferralDone ||
			string.IsNullOrEmpty(mConfig.mUsername) ||
			mConfig.mUsername.StartsWith("PlayerGuest");
	}

	/// <summary>
	/// Clears the login info that refreshLayout set and showed.
	/// </summary>
	public override void preDestroy() {
		base.preDestroy();
		
		MyUI.clearPlayerLoginInfo();
	}
	
	/// <summary>
	/// Unsubscribes first, so a late referral result cannot reach onReferralCompleted after its
	/// widgets are destroyed and nulled. Any widget added to the form must also be destroyed here;
	/// the back button is left to the base form.
	/// </summary>
	public override void destroy() {
		GameManager.On_Referral_Completed -= onReferralCompleted;
		
		base.destroy();
		
		mVerticalPanel.destroy();
		mVerticalPanel = null;
		
		mReferralTitleButton.destroy();
		mReferralTitleButton = null;
		mReferralTitleCaption.destroy();
		mReferralTitleCaption = null;
        
		mSendButton.destroy();
		mSendButton = null;
		mSendCaption.destroy();
		mSendCaption = null;

		mReferralStatusButton.destroy();
		mReferralStatusButton = null;
		mReferralStatusCaption.destroy();
		mReferralStatusCaption = null;
        
        
        mAutoSigninToggleButton.destroy();
		mAutoSigninToggleButton = null;
        mAutoLoginLabelButton.destroy();
		mAutoLoginLabelButton = null;
        mAutoLoginLabelCaption.destroy();
		mAutoLoginLabelCaption = null;
        mLabelOn.destroy();
		mLabelOn = null;
        mLabelOff.destroy();
		mLabelOff = null;
        
        
        mInvertedYToggleButton.destroy();
		mInvertedYToggleButton = null;
        mInvertedYLabelButton.destroy();
		mInvertedYLabelButton = null;
        mInvertedYLabelCaption.destroy();
		mInvertedYLabelCaption = null;
        mLabelOn1.destroy();
		mLabelOn1 = null;
        mLabelOff1.destroy();
		mLabelOff1 = null;
        
        
        mFPSLabelButton.destroy();
		mFPSLabelButton = null;
        mFPSLabelCaption.destroy();
		mFPSLabelCaption = null;
        mNextArrowButton.destroy();
		mNextArrowButton = null;
        mPreviousArrowButton.destroy();
		mPreviousArrowButton = null;
        mFPSValueButton.destroy();
		mFPSValueButton = null;
        mFPSValueCaption.destroy();
		mFPSValueCaption = null;
        
		
        mGraphicLabelButton.destroy();
		mGraphicLabelButton = null;
        mGraphicLabelCaption.destroy();
		mGraphicLabelCaption = null;
        mNextArrowButton1.destroy();
		mNextArrowButton1 = null;
        mPreviousArrowButton1.destroy();
		mPreviousArrowButton1 = null;
        mGraphicValueButton.destroy();
		mGraphicValueButton = null;
        mGraphicValueCaption.destroy();
		mGraphicValueCaption = null;
	}

	/// <summary>
	/// Steps every widget's alpha by ALPHA_STEP in one direction. Hidden referral widgets are
	/// stepped too, so they match the rest if they are shown later. The widget lists here and in
	/// setWidgetsAlpha must stay in step with createLayout.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease) {
		base.updateWidgetsAlpha(aDecrease);
		
		if (aDecrease) {
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			
            mAutoSigninToggleButton.decreaseAlpha(ALPHA_STEP);
            mLabelOn.decreaseAlpha(ALPHA_STEP);
            mLabelOff.decreaseAlpha(ALPHA_STEP);
            mAutoLoginLabelButton.decreaseAlpha(ALPHA_STEP);
            mAutoLoginLabelCaption.decreaseAlpha(ALPHA_STEP);
            
            mInvertedYToggleButton.decreaseAlpha(ALPHA_STEP);
            mLabelOn1.decreaseAlpha(ALPHA_STEP);
            mLabelOff1.decreaseAlpha(ALPHA_STEP);
            mInvertedYLabelButton.decreaseAlpha(ALPHA_STEP);
            mInvertedYLabelCaption.decreaseAlpha(ALPHA_STEP);
            
            mFPSLabelButton.decreaseAlpha(ALPHA_STEP);
            mFPSLabelCaption.decreaseAlpha(ALPHA_STEP);
            mNextArrowButton.decreaseAlpha(ALPHA_STEP);
            mPreviousArrowButton.decreaseAlpha(ALPHA_STEP);
            mFPSValueButton.decreaseAlpha(ALPHA_STEP);
            mFPSValueCaption.decreaseAlpha(ALPHA_STEP);
            
            mGraphicLabelButton.decreaseAlpha(ALPHA_STEP);
            mGraphicLabelCaption.decreaseAlpha(ALPHA_STEP);
            mNextArrowButton1.decreaseAlpha(ALPHA_STEP);
            mPreviousArrowButton1.decreaseAlpha(ALPHA_STEP);
            mGraphicValueButton.decreaseAlpha(ALPHA_STEP);
            mGraphicValueCaption.decreaseAlpha(ALPHA_STEP);
			
			mReferralTitleButton.decreaseAlpha(ALPHA_STEP);
			mReferralTitleCaption.decreaseAlpha(ALPHA_STEP);
			mSendButton.decreaseAlpha(ALPHA_STEP);
			mSendCaption.decreaseAlpha(ALPHA_STEP);
			mReferralStatusButton.decreaseAlpha(ALPHA_STEP);
			mReferralStatusCaption.decreaseAlpha(ALPHA_STEP);
		}
		else {
			mVerticalPanel.increaseAlpha(ALPHA_STEP);
			
            mAutoSigninToggleButton.increaseAlpha(ALPHA_STEP);
            mLabelOn.increaseAlpha(ALPHA_STEP);
            mLabelOff.increaseAlpha(ALPHA_STEP);
            mAutoLoginLabelButton.increaseAlpha(ALPHA_STEP);
            mAutoLoginLabelCaption.increaseAlpha(ALPHA_STEP);
            
            mInvertedYToggleButton.increaseAlpha(ALPHA_STEP);
            mLabelOn1.increaseAlpha(ALPHA_STEP);
            mLabelOff1.increaseAlpha(ALPHA_STEP);
            mInvertedYLabelButton.increaseAlpha(ALPHA_STEP);
            mInvertedYLabelCaption.increaseAlpha(ALPHA_STEP);
            
            mFPSLabelButton.increaseAlpha(ALPHA_STEP);
            mFPSLabelCaption.increaseAlpha(ALPHA_STEP);
            mNextArrowButton.increaseAlpha(ALPHA_STEP);
            mPreviousArrowButton.increaseAlpha(ALPHA_STEP);
            mFPSValueButton.increaseAlpha(ALPHA_STEP);
            mFPSValueCaption.increaseAlpha(ALPHA_STEP);
            
            mGraphicLabelButton.increaseAlpha(ALPHA_STEP);
            mGraphicLabelCaption.increaseAlpha(ALPHA_STEP);
            mNextArrowButton1.increaseAlpha(ALPHA_STEP);
            mPreviousArrowButton1.increaseAlpha(ALPHA_STEP);
            mGraphicValueButton.increaseAlpha(ALPHA_STEP);
            mGraphicValueCaption.increaseAlpha(ALPHA_STEP);
			
			mReferralTitleButton.increaseAlpha(ALPHA_STEP);
			mReferralTitleCaption.increaseAlpha(ALPHA_STEP);
			mSendButton.increaseAlpha(ALPHA_STEP);
			mSendCaption.increaseAlpha(ALPHA_STEP);
			mReferralStatusButton.increaseAlpha(ALPHA_STEP);
			mReferralStatusCaption.increaseAlpha(ALPHA_STEP);
		}
	}
	
	/// <summary>
	/// Sets one absolute alpha on the panel and on each widget, captions included, after the base
	/// form does its own.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage) {
		base.setWidgetsAlpha(aPercentage);
        
        
		mVerticalPanel.setAlpha(aPercentage);
		mAutoSigninToggleButton.setAlpha(aPercentage);
        mLabelOn.setAlpha(aPercentage);
        mLabelOff.setAlpha(aPercentage);
        mAutoLoginLabelButton.setAlpha(aPercentage);
        mAutoLoginLabelCaption.setAlpha(aPercentage);
        
        mInvertedYToggleButton.setAlpha(aPercentage);
        mLabelOn1.setAlpha(aPercentage);
        mLabelOff1.setAlpha(aPercentage);
        mInvertedYLabelButton.setAlpha(aPercentage);
        mInvertedYLabelCaption.setAlpha(aPercentage);
        
        mFPSLabelButton.setAlpha(aPercentage);
        mFPSLabelCaption.setAlpha(aPercentage);
        mNextArrowButton.setAlpha(aPercentage);
        mPreviousArrowButton.setAlpha(aPercentage);
        mFPSValueButton.setAlpha(aPercentage);
        mFPSValueCaption.setAlpha(aPercentage);
        
        mGraphicLabelButton.setAlpha(aPercentage);
        mGraphicLabelCaption.setAlpha(aPercentage);
        mNextArrowButton1.setAlpha(aPercentage);
        mPreviousArrowButton1.setAlpha(aPercentage);
        mGraphicValueButton.setAlpha(aPercentage);
        mGraphicValueCaption.setAlpha(aPercentage);
		
		mReferralTitleButton.setAlpha(aPercentage);
		mReferralTitleCaption.setAlpha(aPercentage);
		mSendButton.setAlpha(aPercentage);
		mSendCaption.setAlpha(aPercentage);
		mReferralStatusButton.setAlpha(aPercentage);
		mReferralStatusCaption.setAlpha(aPercentage);
	}

    /// <summary>
    /// Taps are ignored until mFormIsReady is set. The back branch clears that flag, so a second
    /// tap during navigation does nothing.
    /// </summary>
    private void onButtonUp(UIButton sender) {
		if (!mFormIsReady) {
			return;
		}
		if (sender==mBackButton) {
			mFormIsReady = false;
			// Builds a fresh context copying the six fields the options screen receives, rather
			// than passing this form's context object.
			MyUIContext lContext = new MyUIContext();
			lContext.inGameOptions = mContext.inGameOptions;
			lContext.matchRunning = mContext.matchRunning;
			lContext.sniperViewActive = mContext.sniperViewActive;
			lContext.multiplayer = mContext.multiplayer;
			lContext.gameModeId = mContext.gameModeId;
			lContext.teamGamePlay = mContext.teamGamePlay;

			navigateBack(MyUI.SCREEN_OPTIONS, lContext);
		}
		else if (sender == mSendButton) {
			GameManager.debugLog("mConfig.mUsername = " + mConfig.mUsername + " refferedBy = " + MyUI.getPlayerLoginInfo("u"));
	        // Sends the player's own username with the referrer typed into the "u" input. The
	        // result comes back through On_Referral_Completed to onReferralCompleted.
	        GameManager.Manager.sendReferral(mConfig.mUsername, MyUI.getPlayerLoginInfo("u"));
		}
		else if (sender == mPreviousArrowButton || sender == mNextArrowButton) {
            // Both arrows flip the value the same way: "60" becomes "30", and any other text
            // becomes "60".
            mFPSValueCaption.text = mFPSValueCaption.text.Equals("60") ? "30" : "60";
            // Parses the caption just set, so the config only ever gets 30 or 60 from this path.
            mConfig.mFPSRate = System.Convert.ToInt32(mFPSValueCaption.text);
            mConfig.saveGameSettingsConfig1();
		}
        else if (sender == mPreviousArrowButton1 || sender == mNextArrowButton1) {
            // Starts from the config value, not the caption. Previous from 0 wraps to 3, and next
            // from 3 wraps to 0.
            int graphicsLevel = mConfig.mGraphicSetting;
            if (sender == mPreviousArrowButton1) {
                graphicsLevel--;
                if (graphicsLevel < 0) graphicsLevel = 3;
            } else {
                graphicsLevel++;
                if (graphicsLevel > 3) graphicsLevel = 0;
            }
            mGraphicValueCaption.text = (graphicsLevel == 0) ? "Low" : (graphicsLevel == 1) ? "Medium" : (graphicsLevel == 2) ? "Good" : "Nice!";
            mConfig.mGraphicSetting = graphicsLevel;
            // The graphics level, FPS rate and toggles each go through a different save method on
            // mConfig.
            mConfig.saveGameSettingsConfig2();
        }
	}

    /// <summary>
    /// Reads the toggle's own selected property rather than the selected argument. It updates the
    /// matching caption pair, copies the state into mConfig, and saves.
    /// </summary>
    public void UIToggleButtonChanged(UIToggleButton sender, bool selected) {
        if (sender == mAutoSigninToggleButton) {
            updateToggleButtonText(mLabelOn, mLabelOff, mAutoSigninToggleButton.selected);
            mConfig.mAutoSignin = mAutoSigninToggleButton.selected;
			mConfig.saveGameSettingsConfig();
        }
        else if (sender == mInvertedYToggleButton) {
            updateToggleButtonText(mLabelOn1, mLabelOff1, mInvertedYToggleButton.selected);
            mConfig.mInverseY = mInvertedYToggleButton.selected;
			mConfig.saveGameSettingsConfig();
        }
    }
	
	/// <summary>
	/// The text defaults to the success message. Codes 4, 2 and 6 replace it with the
	/// already-referred, user-not-found and general error texts. The color is green only for code 1
	/// and red for any other code.
	/// </summary>
	private void onReferralCompleted(int aStatus) {
		string referralStatus = LanguageManager.GetText("labelReferralSuccess");
		
		if (aStatus == 4) {
			referralStatus = LanguageManager.GetText("errorReferralAlready");
		}
		else if (aStatus == 2) {
			referralStatus = LanguageManager.GetText("errorReferralUserDontExist");
		}
		else if (aStatus == 6) {
			referralStatus = LanguageManager.GetText("errorReferralGeneral");
		}
		// Shows the status line even when isReferralDisabled had hidden the referral section
		// during layout.
		mReferralStatusButton.hidden = false;
		mReferralStatusCaption.hidden = false;
		mReferralStatusCaption.text = referralStatus;
		mReferralStatusCaption.color = (aStatus == 1) ? UnityEngine.Color.green : UnityEngine.Color.red;
		// On success, the send button is hidden and taken out of the actionable list, and focus is
		// reset. mReferralDone is saved, so isReferralDisabled returns true the next time this
		// form is built.
		if (aStatus == 1) {
            fillActionableButtons(mBackButton, mAutoSigninToggleButton, mPreviousArrowButton, mNextArrowButton, mPreviousArrowButton1, mNextArrowButton1, mInvertedYToggleButton);
			setDefaultButton(mBackButton);
			setFocus();
			mSendButton.hidden = true;
			mSendCaption.hidden = true;
			mConfig.mReferralDone = true;
			mConfig.saveGameSettingsConfig();
		}
	}
    
    /// <summary>
    /// Forwards base-class toggle notifications to the same handler used for onToggle, skipping a
    /// null sender.
    /// </summary>
    public override void toggle(UIToggleButton sender, bool selected) {
        if (sender != null)
            UIToggleButtonChanged(sender, selected);
    }
}
