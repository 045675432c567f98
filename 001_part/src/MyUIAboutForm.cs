/*
 * Builds and runs an about screen: credit text, four social link buttons, a contact button that
 * opens a support dialog, an iOS-only restore-purchases button, and privacy and version labels,
 * all placed on one framed vertical panel. createLayout creates every widget and routes each
 * touch-up to onButtonUp, which dispatches on the sender and uses mFormIsReady to ignore input
 * while an action is under way. refreshLayout subscribes onRestoreComplete to the game manager's
 * purchase event and preDestroy removes it, so a finished restore navigates back to the main
 * screen with a result code. showDialog and closeDialog dim and disable the form around the
 * support dialog and push and pop navigation as a pair. Each field-held widget is destroyed and
 * faded one by one, so a new widget has to be added to destroy and both alpha methods.
 */
using UnityEngine;

public class MyUIAboutForm : MyUIForm
{
	private UIButton mFacebookButton;
	private UIButton mTwitterButton;
	private UIButton mWebsiteButton;
	private UIButton mDiscordButton;
	private UIButton mRateButton;
	private UIButton mRestoreButton;
	private UIButton mPrivacyButton;
	private UIButton mVersionButton;
	private UIButton mCreditsButton0;
	private UIButton mCreditsButton1;
	private UIButton mCreditsButton2;
	private UIButton mCreditsButton3;	
	private UITextInstance mCreditsCaption0;
	private UITextInstance mCreditsCaption1;
	private UITextInstance mCreditsCaption2;
	private UITextInstance mCreditsCaption3;
	private UITextInstance mRateCaption;
	private UITextInstance mRestoreCaption;
	private UITextInstance mPrivacyCaption;
	private UITextInstance mVersionCaption;
	private UIVerticalPanel mVerticalPanel;
	
	/// <summary>
	/// Depth passed to most buttons here; each caption gets MAIN_Z - 1, one step off its parent
	/// button. The version pair uses 20 and 19 to keep the same one-step gap.
	/// </summary>
	private const int MAIN_Z = 7;
	
	/// <summary>
	/// Holds the support dialog only while it is open: showDialog creates it, and closeDialog
	/// destroys it and sets it back to null.
	/// </summary>
	private MyUISupportDialog mSupportDlg;
	
	public MyUIAboutForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext)
	{
	}
	
	/// <summary>
	/// Subscribes to the purchase event after the base refresh; preDestroy unsubscribes, so the
	/// event does not reach a torn-down form.
	/// </summary>
	public override void refreshLayout()
	{	
		base.refreshLayout();
		
		GameManager.On_InApp_Purchase_Completed += onRestoreComplete;
	}
	
	public override void createLayout()
	{
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;
		
		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		
		// The text creator's wrap settings are shared and apply when each caption is created, so
		// they are set before the credit captions. The wrap width matches the button width set
		// below, so credit text wraps inside its button: a panel 600 wide at scale factor 1 gives
		// 540 for both.
		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		mTextCreator.lineWrapWidth = mVerticalPanel.width - 60 * UI.UIScaleFactor;
		
		mCreditsButton0 = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		mCreditsCaption0 = mTextCreator.addTextInstance(LanguageManager.GetText("labelCredits0"), 0, 0, 0.85f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mCreditsCaption0.parentUIObject = mCreditsButton0;
		mCreditsCaption0.positionFromCenter(0, 0);
		mCreditsButton0.setSize(mVerticalPanel.width - 60 * UI.UIScaleFactor, mCreditsButton0.height);
		
		mCreditsButton1 = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		mCreditsCaption1 = mTextCreator.addTextInstance(LanguageManager.GetText("labelCredits1"), 0, 0, 0.65f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mCreditsCaption1.parentUIObject = mCreditsButton1;
		mCreditsCaption1.positionFromCenter(0, 0);
		mCreditsButton1.setSize(mVerticalPanel.width - 60 * UI.UIScaleFactor, mCreditsButton1.height);
		
		mCreditsButton2 = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		mCreditsCaption2 = mTextCreator.addTextInstance(LanguageManager.GetText("labelCredits2"), 0, 0, 0.65f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mCreditsCaption2.parentUIObject = mCreditsButton2;
		mCreditsCaption2.positionFromBottom(0);
		mCreditsButton2.setSize(mVerticalPanel.width - 60 * UI.UIScaleFactor, mCreditsButton2.height);
		
		// Hand-broken credit lines, then blank lines and the localized music credit, shown as one
		// caption.
		string design = "Alex Morel, Blake Turner,\nCasey Lund, Dana Fischer,\nEli Varga-Nolan,\nFinn Osei, Gale Porter,\nHarper Quinn, Ira Solano,\nJules Weston, Kit Yardley,\nLane Zimmer, Morgan Holt,\nNightOwl, Quasar\n\n\n" + LanguageManager.GetText("labelMusicBy");
		
		mCreditsButton3 = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		
		mCreditsCaption3 = mTextCreator.addTextInstance(design, 0, 0, 0.45f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mCreditsCaption3.parentUIObject = mCreditsButton3;
		mCreditsCaption3.positionFromTop(0, 0);
		mCreditsButton3.setSize(mVerticalPanel.width - 60 * UI.UIScaleFactor, mCreditsButton3.height);
		
		// Wrapping is switched off while the trimmed credit text is reassigned and switched back
		// on afterwards, so the captions created later still use MinimumLength wrapping.
		mTextCreator.wrapMode = UITextLineWrapMode.None;
		design = design.Trim();
		mCreditsCaption3.text = design;
		
		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;

		//:: Control Buttons
		mFacebookButton = UIButton.create(UI.firstToolkit, "facebook.png", "facebook_press.png", 0, 0, MAIN_Z);
		mFacebookButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mFacebookButton.onTouchUpInside += onButtonUp;
		// The four social buttons share userDataExtended 5 and the contact button gets 1.
		// onButtonUp never reads this value, because it dispatches by comparing sender references.
		mFacebookButton.userDataExtended = 5;
		
		mTwitterButton = UIButton.create(UI.firstToolkit, "twitter.png", "twitter_press.png", 0, 0, MAIN_Z);
		mTwitterButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mTwitterButton.onTouchUpInside += onButtonUp;
		mTwitterButton.userDataExtended = 5;
		
		mWebsiteButton = UIButton.create(UI.firstToolkit, "nbs_social_icon.png", "nbs_social_icon_press.png", 0, 0, MAIN_Z);
		mWebsiteButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mWebsiteButton.onTouchUpInside += onButtonUp;
		mWebsiteButton.userDataExtended = 5;
		
		mDiscordButton = UIButton.create(UI.firstToolkit, "discord.png", "discord.png", 0, 0, MAIN_Z);
		mDiscordButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mDiscordButton.onTouchUpInside += onButtonUp;
		mDiscordButton.userDataExtended = 5;
		
		mRateButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mRateButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mRateButton.onTouchUpInside += onButtonUp;
		// Labelled with the contact text; onButtonUp opens the support dialog from this button.
		mRateCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnContact"), 0, 0, 0.65f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mRateCaption.parentUIObject = mRateButton;
		mRateCaption.positionCenter();
		mRateButton.userDataExtended = 1;
		
		// Restore in-app button
		mRestoreButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mRestoreButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mRestoreButton.onTouchUpInside += onButtonUp;
		// Half the contact button's width and 1.5 times its height, to fit the two-line caption
		// built next: a 200 by 80 contact button gives a 100 by 120 restore button.
		mRestoreButton.setSize(mRateButton.width / 2, mRateButton.height * 1.5f);
		mRestoreCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnRestore") + "\n" + LanguageManager.GetText("btnRestore1"), 0, 0, 0.65f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mRestoreCaption.parentUIObject = mRestoreButton;
		mRestoreCaption.positionCenter();
		
		
		mPrivacyButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		mPrivacyCaption = mTextCreator.addTextInstance(LanguageManager.GetText("labelPrivacy"), 0, 0, 0.45f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mPrivacyCaption.parentUIObject = mPrivacyButton;
		mPrivacyCaption.positionFromCenter(0, 0);
		mPrivacyButton.setSize(mVerticalPanel.width - 60, mPrivacyButton.height);
		mPrivacyButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPrivacyButton.onTouchUpInside += onButtonUp;
		
		mVersionButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, 20);
		mVersionCaption = mTextCreator.addTextInstance("v3.2.0", 0, 0, 0.35f, 19, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mVersionCaption.parentUIObject = mVersionButton;
		mVersionCaption.positionFromCenter(0, 0);
		mVersionButton.setSize(mVerticalPanel.width - 60 * UI.UIScaleFactor, mVersionButton.height);
		mVersionButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mVersionButton.onTouchUpInside += onButtonUp;
		//Positioning::
		mVerticalPanel.addChild(new UISprite[]{mCreditsButton0, mCreditsButton1, mCreditsButton2, mCreditsButton3, 
			mFacebookButton, mTwitterButton, mWebsiteButton, mDiscordButton, mRateButton, mRestoreButton, mPrivacyButton, mVersionButton});
		
		// The widgets are positioned only after the panel's update block is closed and the panel
		// is framed. The four credit buttons then stack downward at fractions 0.035, 0.15, 0.25
		// and 0.37 from the top.
		mVerticalPanel.endUpdates();
		
		setFramePosition(mVerticalPanel);
		
		mCreditsButton0.positionFromTop(0.035f);
		mCreditsButton1.positionFromTop(0.15f);
		mCreditsButton2.positionFromTop(0.25f);
		mCreditsButton3.positionFromTop(0.37f);
		
		mPrivacyButton.positionFromBottom(-0.12f);
		mVersionButton.positionFromBottom(-0.15f);
		
		mFacebookButton.positionFromBottomLeft(0.05f, 0.05f);
		mTwitterButton.positionFromBottomLeft(0.05f, 0.17f);
		mWebsiteButton.positionFromBottomLeft(0.05f, 0.29f);
		mDiscordButton.positionFromBottomLeft(0.23f, 0.39f);
		mRateButton.positionFromBottomRight(0.08f, 0.05f);				
		mRestoreButton.positionFromBottomLeft(0.35f, 0.08f);

		
		// Restoring purchases is only offered on iOS
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			// Hiding leaves both objects in the panel, so the alpha methods and destroy still
			// handle them on every platform.
			mRestoreButton.hidden = true;
			mRestoreCaption.hidden = true;
		}
		
		
		// Only the back, social and contact buttons are in the actionable list, with the contact
		// button as the default.
		fillActionableButtons(new UIObject[] {mBackButton, mFacebookButton, mTwitterButton, mWebsiteButton, mDiscordButton, mRateButton});
		setDefaultButton(mRateButton);
	}
	
	/// <summary>
	/// Unsubscribes before the base teardown, then clears the login-info entry that showDialog may
	/// have left shown.
	/// </summary>
	public override void preDestroy()
	{
		GameManager.On_InApp_Purchase_Completed -= onRestoreComplete;
		
		base.preDestroy();
		
		MyUI.clearPlayerLoginInfo();
	}
	
	/// <summary>
	/// Tears down the base form first, then every widget field. The support dialog gets a null
	/// check because it exists only while open.
	/// </summary>
	public override void destroy()
	{
		base.destroy();
		
		mVerticalPanel.destroy();
		mVerticalPanel = null;
		
		mFacebookButton.destroy();
		mFacebookButton = null;
		
		mTwitterButton.destroy();
		mTwitterButton = null;
		
		mWebsiteButton.destroy();
		mWebsiteButton = null;
		
		mDiscordButton.destroy();
		mDiscordButton = null;		
		
		mRateButton.destroy();
		mRateButton = null;
		
		mRateCaption.destroy();
		mRateCaption = null;
		
		mRestoreButton.destroy(); 
		mRestoreButton = null;
		
		mRestoreCaption.destroy();
		mRestoreCaption = null;
		
		mCreditsButton0.destroy();
		mCreditsButton0 = null;
		
		mCreditsCaption0.destroy();
		mCreditsCaption0 = null;
		
		mPrivacyButton.destroy();
		mPrivacyButton = null;
		
		mPrivacyCaption.destroy();
		mPrivacyCaption = null;
		
		mVersionButton.destroy();
		mVersionButton = null;
		
		mVersionCaption.destroy();
		mVersionCaption = null;
		
		mCreditsButton1.destroy();
		mCreditsButton1 = null;
		
		mCreditsCaption1.destroy();
		mCreditsCaption1 = null;
		
		mCreditsButton2.destroy();
		mCreditsButton2 = null;
		
		mCreditsCaption2.destroy();
		mCreditsCaption2 = null;
		
		mCreditsButton3.destroy();
		mCreditsButton3 = null;
		
		mCreditsCaption3.destroy();
		mCreditsCaption3 = null;	
		
		if (mSupportDlg != null)
		{
			mSupportDlg.destroy();
			mSupportDlg = null;
		}
		
		
	}
	
	/// <summary>
	/// Steps every widget's alpha by PERCENTAGE, down when aDecrease is true and up otherwise.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		
		if (aDecrease)
		{
			mVerticalPanel.decreaseAlpha(PERCENTAGE);
			mFacebookButton.decreaseAlpha(PERCENTAGE);
			mTwitterButton.decreaseAlpha(PERCENTAGE);
			mWebsiteButton.decreaseAlpha(PERCENTAGE);
			mDiscordButton.decreaseAlpha(PERCENTAGE);
			mRateButton.decreaseAlpha(PERCENTAGE);
			mRateCaption.decreaseAlpha(PERCENTAGE);
			mRestoreButton.decreaseAlpha(PERCENTAGE);
			mRestoreCaption.decreaseAlpha(PERCENTAGE);
			mCreditsButton0.decreaseAlpha(PERCENTAGE);
			mCreditsCaption0.decreaseAlpha(PERCENTAGE);
			mCreditsButton1.decreaseAlpha(PERCENTAGE);
			mCreditsCaption1.decreaseAlpha(PERCENTAGE);
			mCreditsButton2.decreaseAlpha(PERCENTAGE);
			mCreditsCaption2.decreaseAlpha(PERCENTAGE);
			mCreditsButton3.decreaseAlpha(PERCENTAGE);
			mCreditsCaption3.decreaseAlpha(PERCENTAGE);
	
			mPrivacyButton.decreaseAlpha(PERCENTAGE);
			mPrivacyCaption.decreaseAlpha(PERCENTAGE);
			mVersionButton.decreaseAlpha(PERCENTAGE);
			mVersionCaption.decreaseAlpha(PERCENTAGE);
		}
		else
		{
			mVerticalPanel.increaseAlpha(PERCENTAGE);
			mFacebookButton.increaseAlpha(PERCENTAGE);
			mTwitterButton.increaseAlpha(PERCENTAGE);
			mWebsiteButton.increaseAlpha(PERCENTAGE);
			mDiscordButton.increaseAlpha(PERCENTAGE);
			mRateButton.increaseAlpha(PERCENTAGE);
			mRateCaption.increaseAlpha(PERCENTAGE);
			mRestoreButton.increaseAlpha(PERCENTAGE);
			mRestoreCaption.increaseAlpha(PERCENTAGE);
			mCreditsButton0.increaseAlpha(PERCENTAGE);
			mCreditsCaption0.increaseAlpha(PERCENTAGE);
			mCreditsButton1.increaseAlpha(PERCENTAGE);
			mCreditsCaption1.increaseAlpha(PERCENTAGE);
			mCreditsButton2.increaseAlpha(PERCENTAGE);
			mCreditsCaption2.increaseAlpha(PERCENTAGE);
			mCreditsButton3.increaseAlpha(PERCENTAGE);
			mCreditsCaption3.increaseAlpha(PERCENTAGE);
	
			mPrivacyButton.increaseAlpha(PERCENTAGE);
			mPrivacyCaption.increaseAlpha(PERCENTAGE);
			mVersionButton.increaseAlpha(PERCENTAGE);
			mVersionCaption.increaseAlpha(PERCENTAGE);
		}
	}
	
	/// <summary>
	/// Sets every widget to the same absolute alpha. showDialog passes PERCENTAGE to dim the form
	/// and closeDialog passes 1.0 to restore it.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);

		mVerticalPanel.setAlpha(aPercentage);
		mFacebookButton.setAlpha(aPercentage);
		mTwitterButton.setAlpha(aPercentage);
		mWebsiteButton.setAlpha(aPercentage);
		mDiscordButton.setAlpha(aPercentage);
		mRateButton.setAlpha(aPercentage);
		mRateCaption.setAlpha(aPercentage);
		mRestoreButton.setAlpha(aPercentage);
		mRestoreCaption.setAlpha(aPercentage);
		mCreditsButton0.setAlpha(aPercentage);
		mCreditsCaption0.setAlpha(aPercentage);
		mCreditsButton1.setAlpha(aPercentage);
		mCreditsCaption1.setAlpha(aPercentage);
		mCreditsButton2.setAlpha(aPercentage);
		mCreditsCaption2.setAlpha(aPercentage);
		mCreditsButton3.setAlpha(aPercentage);
		mCreditsCaption3.setAlpha(aPercentage);
		mPrivacyButton.setAlpha(aPercentage);
		mPrivacyCaption.setAlpha(aPercentage);
		mVersionButton.setAlpha(aPercentage);
		mVersionCaption.setAlpha(aPercentage);
	}
	
	/// <summary>
	/// The product id is ignored. The main screen gets a context with errorId 11 when aPurchased is
	/// true and 12 otherwise.
	/// </summary>
	private void onRestoreComplete(string aProductId, bool aPurchased)
	{
		MyUIContext ctx = new MyUIContext();
		ctx.errorId = aPurchased ? 11 : 12;
		navigateBack(MyUI.SCREEN_MAIN, ctx);
	}
	
	/// <summary>
	/// Touches are dropped until mFormIsReady is true. Link buttons clear it only around OpenURL,
	/// and the contact button clears it only around showDialog. The back and restore branches leave
	/// it false, since the form is about to be left.
	/// </summary>
	private void onButtonUp(UIButton sender)
	{
		if (!mFormIsReady)
		{
			return;	
		}
		
		if (sender == mBackButton)
		{
			mFormIsReady = false;
			
			navigateBack(MyUI.SCREEN_MAIN, null);
		}
		else if (sender == mFacebookButton)
		{
			mFormIsReady = false;
			Application.OpenURL("https://www.facebook.com/examplegame");
			mFormIsReady = true;
		}
		else if (sender == mTwitterButton)
		{
			mFormIsReady = false;
			Application.OpenURL("https://twitter.com/examplegame");
			mFormIsReady = true;
		}
		else if (sender == mWebsiteButton)
		{
			mFormIsReady = false;
			Application.OpenURL("http://www.game.example/");
			mFormIsReady = true;
		}
		else if (sender == mDiscordButton)
		{
			mFormIsReady = false;
			Application.OpenURL("https://discord.gg/INVITE_CODE");
			mFormIsReady = true;
		}	
		
		else if (sender == mRateButton)
		{
			mFormIsReady = false;
			
			showDialog(new MyUIContext());
			
			mFormIsReady = true;
		}
		else if (sender == mRestoreButton)
		{
 			mFormIsReady = false;
			
			// The form stays not-ready after the caption changes; onRestoreComplete's navigation
			// back is the only exit from this state in this class.
			mRestoreCaption.text = LanguageManager.GetText("btnRestoring");
			
			// Ask the game manager to restore in-app purchases
			GameManager.Manager.restoreInAppPurchases();
			
			// When done restoring, onRestoreComplete navigates back
		}
		else if (sender == mPrivacyButton)
		{
			mFormIsReady = false;
			Application.OpenURL("https://www.game.example/privacy.html");
			mFormIsReady = true;
		}
	}
	
	/// <summary>
	/// Sets disabled on the social, contact, restore, back and privacy buttons; the credit and
	/// version buttons keep their state.
	/// </summary>
	private void udpateWidgetsState(bool aForceHide)
	{
		mFacebookButton.disabled = aForceHide;
		mTwitterButton.disabled = aForceHide;
		mWebsiteButton.disabled = aForceHide;
		mDiscordButton.disabled = aForceHide;
		mRateButton.disabled = aForceHide;
		mRestoreButton.disabled = aForceHide;
		mBackButton.disabled = aForceHide;
		mPrivacyButton.disabled = aForceHide;
	}
	
	// Begin override MyUIForm
	public override void showDialog(MyUIContext aCtx)
	{	
		// Does nothing before createLayout has built the panel. pushNavigation here is matched by
		// popNavigation in closeDialog.
		if (mVerticalPanel != null)
		{
			pushNavigation();
			
			setWidgetsAlpha(PERCENTAGE);
			udpateWidgetsState(true);
			
			
			mSupportDlg = new MyUISupportDialog(this, aCtx);
			mSupportDlg.createDialog();				
			
			// The text field's rectangle is derived from the first credit button, with its y sign
			// flipped. At scale 1, with the button at (40, -30), the rectangle is (103, 130, 750,
			// 250). closeDialog reads the entered text back under the key "u".
			MyUI.setPlayerLoginInfo("u", string.Empty, new Rect(mCreditsButton0.position.x + 63 * UI.UIScaleFactor, -mCreditsButton0.position.y + 100 * UI.UIScaleFactor, 750 * UI.UIScaleFactor, 250 * UI.UIScaleFactor));
			MyUI.showPlayerLoginInfo();
			
			// While the dialog is open, only its cancel and send buttons are actionable, with send
			// as the default and cancel as the negative action.
			fillActionableButtons(new UIObject[] {mSupportDlg.mCancelButton, mSupportDlg.mSendButton});
			setDefaultButton(mSupportDlg.mSendButton);
			setDefaultNegativeButton(mSupportDlg.mCancelButton);
	
			setFocus();
		}
	}
	
	/// <summary>
	/// Has no effect unless the support dialog is open.
	/// </summary>
	public override void closeDialog(int aReturnCode)
	{
		if (mSupportDlg != null)
		{
			// If user selected OK, send feedback
			if (aReturnCode == MyUIDialog.RETURN_ACTION_SEND_SUPPORT)
			{
				// Feedback is sent only for the send-support return code, and the entered text is
				// read before clearPlayerLoginInfo erases it. Any other code just closes the
				// dialog.
				GameManager.Manager.sendComments(mConfig.mUsername, MyUI.getPlayerLoginInfo("u"));
			}
			
			MyUI.clearPlayerLoginInfo();
			
			mSupportDlg.destroy();
			mSupportDlg = null;
			
			// Reverses showDialog's dimming and disabling before popping navigation and taking
			// focus back.
			setWidgetsAlpha(1.0f);
			udpateWidgetsState(false);
			
			popNavigation();
			
			setFocus();
		}
	}
	// End override MyUIForm
}
