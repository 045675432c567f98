/*
 * Builds the options menu in one of two modes, chosen once in the constructor from the context.
 * Main-menu mode shows sound, controls, game setting, country, language and help buttons plus a
 * back button. In-game mode shows resume, sound, controls, game setting and main-menu buttons,
 * adding spectate during a multiplayer game and recording when the game manager reports it
 * available. createLayout creates the widgets, stacks them and registers them for button
 * navigation; the alpha methods and destroy walk the same mode-dependent set. Every button reports
 * to onButtonUp, which opens a sub-screen with a copy of the context or returns to the main or
 * in-game screen.
 */
using UnityEngine;

public class MyUIOptionsForm : MyUIForm
{
	/// <summary>
	/// Buttons pair one-to-one with the captions below; which pairs exist depends on mInGameOptions
	/// and, in-game, on multiplayer and recording availability, and the pairs not created stay
	/// null.
	/// </summary>
	private UIButton mSoundsButton;
	private UIButton mControlsButton;
	private UIButton mCountryButton;
	private UIButton mLanguageButton;
    private UIButton mGameSettingButton;
	private UIButton mMainmenuButton;
	private UIButton mResumeButton;
	private UIButton mHelpButton;
    private UIButton mRecordingButton;
    private UIButton mSpectateButton;
	
	private UITextInstance mSoundsCaption;
	private UITextInstance mControlsCaption;
	private UITextInstance mCountryCaption;
	private UITextInstance mLanguageCaption;
    private UITextInstance mGameSettingCaption;
	private UITextInstance mMainmenuCaption;
	private UITextInstance mResumeCaption;
	private UITextInstance mHelpCaption;
    private UITextInstance mRecordingCaption;
    private UITextInstance mSpectateCaption;

	/// <summary>
	/// Holds the buttons in the order passed to addChild in createLayout, which is their
	/// top-to-bottom order on screen.
	/// </summary>
	private UIVerticalLayout 	mVerticalContainer;
	
	/// <summary>
	/// Set once in the constructor and never changed; true selects the in-game button set, false
	/// the main-menu set, and a null context gives false.
	/// </summary>
	private bool mInGameOptions;
	
	public MyUIOptionsForm(short aScreenId, MyUIContext aContext):base(aScreenId, aContext)
	{
		mInGameOptions = aContext!=null && aContext.inGameOptions;
		MyUI.clearPlayerNameInfo();//clear player name info when navigate to this screen
	}
	
	public override void createLayout ()
	{
		// Each button follows the same recipe: normal and pressed sprite names, highlighted touch
		// offsets from EDGE_STD_OFFSET, onButtonUp on release, and a localized caption at scale
		// 0.85 that is parented to the button and centred on it.
		mSoundsButton = UIButton.create("text_button.png", "text_button_press.png", 0, 0);
		mSoundsButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mSoundsButton.onTouchUpInside+=onButtonUp;
		mSoundsCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnSound"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mSoundsCaption.parentUIObject = mSoundsButton;
		mSoundsCaption.positionCenter();
        mSoundsButton.userDataExtended = 1;
		
		mControlsButton = UIButton.create("text_button.png", "text_button_press.png", 0, 0);
		mControlsButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mControlsButton.onTouchUpInside+=onButtonUp;
        mControlsCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnControls"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mControlsCaption.parentUIObject = mControlsButton;
		mControlsCaption.positionCenter();
        mControlsButton.userDataExtended = 1;

        mGameSettingButton = UIButton.create("text_button.png", "text_button_press.png", 0, 0);
        mGameSettingButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mGameSettingButton.onTouchUpInside+=onButtonUp;
        mGameSettingCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnGameSetting"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mGameSettingCaption.parentUIObject = mGameSettingButton;
        mGameSettingCaption.positionCenter();
        mGameSettingButton.userDataExtended = 1;

		// Country, language and help exist only in main-menu mode; in-game mode creates main-menu
		// and resume in their place, so every later method branches on the same flag.
		if(!mInGameOptions)
		{
			mCountryButton = UIButton.create("text_button.png", "text_button_press.png", 0, 0);
			mCountryButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
			mCountryButton.onTouchUpInside+=onButtonUp;
            mCountryCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnCountry"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mCountryCaption.parentUIObject = mCountryButton;
            mCountryCaption.positionCenter();
            mCountryButton.userDataExtended = 1;
			
			mLanguageButton = UIButton.create("text_button.png", "text_button_press.png", 0, 0);
			mLanguageButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
			mLanguageButton.onTouchUpInside+=onButtonUp;
            mLanguageCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnLanguage"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mLanguageCaption.parentUIObject = mLanguageButton;
			mLanguageCaption.positionCenter();
            mLanguageButton.userDataExtended = 1;
			
			mHelpButton = UIButton.create("text_button.png", "text_button_press.png", 0, 0);
			mHelpButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
			mHelpButton.onTouchUpInside+=onButtonUp;
            mHelpCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnHelp"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mHelpCaption.parentUIObject = mHelpButton;
            mHelpCaption.positionCenter();
            mHelpButton.userDataExtended = 1;
		}
		else
		{
			mMainmenuButton = UIButton.create("text_button.png", "text_button_press.png", 0, 0);
			mMainmenuButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
			mMainmenuButton.onTouchUpInside+=onButtonUp;
            mMainmenuCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnMainMenu"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mMainmenuCaption.parentUIObject = mMainmenuButton;
			mMainmenuCaption.positionCenter();
            mMainmenuButton.userDataExtended = 1;
			mMainmenuButton.client.name = string.Concat(mMainmenuButton.client.name, "_BACK_");
			
			mResumeButton = UIButton.create("text_button.png", "text_button_press.png", 0, 0);
			mResumeButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
			mResumeButton.onTouchUpInside+=onButtonUp;
            mResumeCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnResume"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mResumeCaption.parentUIObject = mResumeButton;
			mResumeCaption.positionCenter();
            mResumeButton.userDataExtended = 1;
			mResumeButton.client.name = string.Concat(mResumeButton.client.name, "_BACK_");
			
            // Spectate exists only while a multiplayer game runs; its caption reads Stop while fly
            // mode is active and Start otherwise, judged when the form is built. Outside
            // multiplayer both fields are nulled, and destroy and the alpha methods test the
            // caption for that.
            if (GameManager.Manager.IsMPGameRunning())
            {
                mSpectateButton = UIButton.create("text_button.png", "text_button_press.png", 0, 0);
                mSpectateButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
                mSpectateButton.onTouchUpInside += onButtonUp;
                mSpectateCaption = MyUIForm.mTextCreator.addTextInstance(GameManager.Manager.mAppManager.PlayerEventHandler.Fly.Active ? LanguageManager.GetText("btnStopSpectate") : LanguageManager.GetText("btnStartSpectate"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
                mSpectateCaption.parentUIObject = mSpectateButton;
                mSpectateCaption.positionCenter();
                mSpectateButton.userDataExtended = 1;
                mSpectateButton.client.name = string.Concat(mSpectateButton.client.name, "_BACK_");
            }
            else
            {
                mSpectateCaption = null;
                mSpectateButton = null;
            }

            // The recording caption shows the recording state at build time; it is not updated
            // here after a press because pressing the button always leaves this form.
            if (GameManager.Manager.isRecordingAvailable())
            {
                mRecordingButton = UIButton.create("text_button.png", "text_button_press.png", 0, 0);
                mRecordingButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
                mRecordingButton.onTouchUpInside += onButtonUp;
                mRecordingCaption = MyUIForm.mTextCreator.addTextInstance(GameManager.Manager.isCurrentlyRecording() ? LanguageManager.GetText("btnStopRecording") : LanguageManager.GetText("btnStartRecording"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
                mRecordingCaption.parentUIObject = mRecordingButton;
                mRecordingCaption.positionCenter();
                mRecordingButton.userDataExtended = 1;
                mRecordingButton.client.name = string.Concat(mRecordingButton.client.name, "_BACK_");
            }
		}
		
		// Gap between stacked buttons is 15 units times UIScaleFactor, truncated to int; for
		// example a factor of 1.5 gives 22.
		mVerticalContainer = new UIVerticalLayout((int)(15*UI.UIScaleFactor));
		// Each of the five arrays lists only buttons created above under the same conditions;
		// in-game, resume stays on top and main menu at the bottom, with recording and spectate
		// inserted after resume when present.
		if(!mInGameOptions)
		{
			mVerticalContainer.addChild(new UISprite[]{mSoundsButton, mControlsButton, mGameSettingButton, mCountryButton, mLanguageButton,mHelpButton});
		}
		else
		{
            if (GameManager.Manager.isRecordingAvailable())
            {
                if (GameManager.Manager.IsMPGameRunning())
                {
                    mVerticalContainer.addChild(new UISprite[] { mResumeButton, mRecordingButton, mSpectateButton, mSoundsButton, mControlsButton, mGameSettingButton, mMainmenuButton });
                }
                else
                {
                    mVerticalContainer.addChild(new UISprite[] { mResumeButton, mRecordingButton, mSoundsButton, mControlsButton, mGameSettingButton, mMainmenuButton });
                }                
            }
            else if (GameManager.Manager.IsMPGameRunning())
            {
                mVerticalContainer.addChild(new UISprite[] { mResumeButton, mSpectateButton, mSoundsButton, mControlsButton, mGameSettingButton, mMainmenuButton });
            }
            else
            {
                mVerticalContainer.addChild(new UISprite[] { mResumeButton, mSoundsButton, mControlsButton, mGameSettingButton, mMainmenuButton });
            }
		}
		// Sizing the container to its content first lets positionCenter centre the whole stack on
		// screen.
		mVerticalContainer.matchSizeToContentSize();
		mVerticalContainer.positionCenter();
		
		// Main-menu mode adds a back button, which is routed through onButtonUp like the others,
		// and makes Sounds the default button.
		if(!mInGameOptions)
		{
			createBackButton();
			mBackButton.onTouchUpInside+=onButtonUp;
			fillActionableButtons(new UIObject[]{mBackButton, mSoundsButton, mControlsButton, mGameSettingButton, mCountryButton, mLanguageButton,mHelpButton});
			setDefaultButton(mSoundsButton);
		}
		else
		{
            // The actionable lists mirror the layout arrays above for the same recording and
            // multiplayer cases, so the set of navigable buttons matches what is on screen.
            if (GameManager.Manager.isRecordingAvailable())
            {
                if (GameManager.Manager.IsMPGameRunning())
                {
                    fillActionableButtons(new UIObject[] { mResumeButton, mRecordingButton, mSpectateButton, mSoundsButton, mControlsButton, mGameSettingButton, mMainmenuButton });
                }
                else
                {
                    fillActionableButtons(new UIObject[] { mResumeButton, mRecordingButton, mSoundsButton, mControlsButton, mGameSettingButton, mMainmenuButton });
                }
            }
            else if (GameManager.Manager.IsMPGameRunning())
            {
                fillActionableButtons(new UIObject[] { mResumeButton, mSpectateButton, mSoundsButton, mControlsButton, mGameSettingButton, mMainmenuButton });
            }
            else
            {
                fillActionableButtons(new UIObject[] { mResumeButton, mSoundsButton, mControlsButton, mGameSettingButton, mMainmenuButton });
            }
			// In-game there is no back button; Resume serves as both default and negative button.
			setDefaultButton(mResumeButton);
			setDefaultNegativeButton(mResumeButton);
		}
	}
	
	/// <summary>
	/// Tears down in the same shape createLayout built: base cleanup first, then the layout removes
	/// its children with true passed, then each caption is destroyed; the button fields themselves
	/// are only set to null.
	/// </summary>
	public override void destroy ()
	{
		base.destroy ();
		
		mVerticalContainer.removeAllChild(true);
		mVerticalContainer = null;
		
		mSoundsCaption.destroy();
		mSoundsCaption = null;
		mControlsCaption.destroy();
		mControlsCaption = null;
		mGameSettingCaption.destroy();
		mGameSettingCaption = null;
		
		if(!mInGameOptions)
		{
			mCountryCaption.destroy();
			mCountryCaption=null;
			mLanguageCaption.destroy();
			mLanguageCaption=null;
			mCountryButton = null;
			mLanguageButton = null;
			mHelpCaption.destroy();
			mHelpCaption = null;
			mHelpButton = null;
		}
		else
		{
			mMainmenuCaption.destroy();
			mMainmenuCaption = null;
			mMainmenuButton = null;
			mResumeCaption.destroy();
			mResumeCaption = null;
			mResumeButton = null;
            // Spectate is detected through its caption, which createLayout leaves null outside a
            // multiplayer game.
            if (mSpectateCaption != null)
            {
                mSpectateCaption.destroy();
                mSpectateCaption = null;
                mSpectateButton = null;
            }
            // Recording widgets are released when isRecordingAvailable() reports true, the same
            // test createLayout used to create them.
            if (GameManager.Manager.isRecordingAvailable())
            {
                mRecordingCaption.destroy();
                mRecordingCaption = null;
                mRecordingButton = null;
            }
		}
		
		mSoundsButton = null;
		mControlsButton = null;
		mGameSettingButton = null;
	}
	
	/// <summary>
	/// Moves every existing widget one ALPHA_STEP per call, down when aDecrease is true and up
	/// otherwise, after the base form has stepped its own widgets.
	/// </summary>
	public override void updateWidgetsAlpha (bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		if(aDecrease)
		{
			mSoundsCaption.decreaseAlpha(ALPHA_STEP);
			mControlsCaption.decreaseAlpha(ALPHA_STEP);
			mGameSettingCaption.decreaseAlpha(ALPHA_STEP);
			mSoundsButton.decreaseAlpha(ALPHA_STEP);
			mControlsButton.decreaseAlpha(ALPHA_STEP);
			mGameSettingButton.decreaseAlpha(ALPHA_STEP);
			if(!mInGameOptions)
			{
				mCountryButton.decreaseAlpha(ALPHA_STEP);
				mLanguageButton.decreaseAlpha(ALPHA_STEP);
				mCountryCaption.decreaseAlpha(ALPHA_STEP);
				mLanguageCaption.decreaseAlpha(ALPHA_STEP);
				mHelpButton.decreaseAlpha(ALPHA_STEP);
				mHelpCaption.decreaseAlpha(ALPHA_STEP);
			}
			else
			{
				mMainmenuButton.decreaseAlpha(ALPHA_STEP);
				mMainmenuCaption.decreaseAlpha(ALPHA_STEP);
				mResumeButton.decreaseAlpha(ALPHA_STEP);
				mResumeCaption.decreaseAlpha(ALPHA_STEP);
                if (mSpectateCaption != null)
                {
                    mSpectateButton.decreaseAlpha(ALPHA_STEP);
                    mSpectateCaption.decreaseAlpha(ALPHA_STEP);
                }
                if (GameManager.Manager.isRecordingAvailable())
                {
                    mRecordingButton.decreaseAlpha(ALPHA_STEP);
                    mRecordingCaption.decreaseAlpha(ALPHA_STEP);
                }
			}
		}
		else
		{
			mSoundsCaption.increaseAlpha(ALPHA_STEP);
			mControlsCaption.increaseAlpha(ALPHA_STEP);
			mGameSettingCaption.increaseAlpha(ALPHA_STEP);
			mSoundsButton.increaseAlpha(ALPHA_STEP);
			mControlsButton.increaseAlpha(ALPHA_STEP);
			mGameSettingButton.increaseAlpha(ALPHA_STEP);
			if(!mInGameOptions)
			{
				mCountryButton.increaseAlpha(ALPHA_STEP);
				mLanguageButton.increaseAlpha(ALPHA_STEP);
				mCountryCaption.increaseAlpha(ALPHA_STEP);
				mLanguageCaption.increaseAlpha(ALPHA_STEP);
				mHelpButton.increaseAlpha(ALPHA_STEP);
				mHelpCaption.increaseAlpha(ALPHA_STEP);
			}
			else
			{
				mMainmenuButton.increaseAlpha(ALPHA_STEP);
				mMainmenuCaption.increaseAlpha(ALPHA_STEP);
				mResumeButton.increaseAlpha(ALPHA_STEP);
				mResumeCaption.increaseAlpha(ALPHA_STEP);
                if (mSpectateCaption != null)
                {
                    mSpectateButton.increaseAlpha(ALPHA_STEP);
                    mSpectateCaption.increaseAlpha(ALPHA_STEP);
                }
                if (GameManager.Manager.isRecordingAvailable())
                {
                    mRecordingButton.increaseAlpha(ALPHA_STEP);
                    mRecordingCaption.increaseAlpha(ALPHA_STEP);
                }
			}
		}
	}
	
	/// <summary>
	/// Sets one absolute alpha on the same widget set that updateWidgetsAlpha steps, after the base
	/// form applies it to its own widgets.
	/// </summary>
	public override void setWidgetsAlpha (float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mSoundsCaption.setAlpha(aPercentage);
		mControlsCaption.setAlpha(aPercentage);
		mGameSettingCaption.setAlpha(aPercentage);
		mSoundsButton.setAlpha(aPercentage);
		mControlsButton.setAlpha(aPercentage);
		mGameSettingButton.setAlpha(aPercentage);
		if(!mInGameOptions)
		{
			mCountryCaption.setAlpha(aPercentage);
			mLanguageCaption.setAlpha(aPercentage);
			mCountryButton.setAlpha(aPercentage);
			mLanguageButton.setAlpha(aPercentage);
			mHelpButton.setAlpha(aPercentage);
			mHelpCaption.setAlpha(aPercentage);
		}
		else
		{
			mMainmenuButton.setAlpha(aPercentage);
			mMainmenuCaption.setAlpha(aPercentage);
			mResumeButton.setAlpha(aPercentage);
			mResumeCaption.setAlpha(aPercentage);
            if (mSpectateCaption != null)
            {
                mSpectateButton.setAlpha(aPercentage);
                mSpectateCaption.setAlpha(aPercentage);
            }
            if (GameManager.Manager.isRecordingAvailable())
            {
                mRecordingButton.setAlpha(aPercentage);
                mRecordingCaption.setAlpha(aPercentage);
            }
		}
	}
	
	/// <summary>
	/// Single handler for every button. mFormIsReady gates input and is cleared before any
	/// navigation or level load, so further taps are ignored from then on.
	/// </summary>
	private void onButtonUp(UIButton sender)
	{
		if (!mFormIsReady) return;
		
		// Back, resume, recording and spectate all leave this form: in main-menu mode that only
		// happens through back and leads to the main screen; in-game, recording or spectate are
		// toggled first and then the in-game screen is shown.
		if(sender == mBackButton || sender == mResumeButton || sender == mRecordingButton || sender == mSpectateButton)
		{
			mFormIsReady = false;
			if(!mInGameOptions)
			{
				navigateBack(MyUI.SCREEN_MAIN);
			}
			else
			{
                if (sender == mRecordingButton)
                {
                    // The action follows the live recording state at press time, not the caption
                    // text chosen when the form was built.
                    if (GameManager.Manager.isCurrentlyRecording())
                    {
                        GameManager.Manager.stopRecording();
                        GameManager.debugLog("STOP RECORDING!");
                    }
                    else
                    {
                        GameManager.Manager.startRecording();
                        GameManager.debugLog("START RECORDING!");
                    }
                }
                else if (sender == mSpectateButton)
                {
                    // Spectate toggles fly mode: Stop when it is active, TryStart when it is not.
                    if (GameManager.Manager.mAppManager.PlayerEventHandler.Fly.Active)
                    {
                        GameManager.Manager.mAppManager.PlayerEventHandler.Fly.Stop();
                    }
                    else
                    {
                        GameManager.Manager.mAppManager.PlayerEventHandler.Fly.TryStart();
                    }
                }
				// The in-game screen gets a new context with the match fields copied;
				// inGameOptions is not set here.
				MyUIContext aContext = new MyUIContext();
				aContext.matchRunning = this.mContext.matchRunning;
				aContext.sniperViewActive = this.mContext.sniperViewActive;
				aContext.multiplayer = this.mContext.multiplayer;
				aContext.gameModeId = mContext.gameModeId;
				aContext.teamGamePlay = mContext.teamGamePlay;
				navigateBack(MyUI.SCREEN_INGAME, aContext);
			}
		}
		else if(sender == mSoundsButton)
		{
			mFormIsReady = false;
			// Sub-screens get a copy of the context that includes inGameOptions, so the mode
			// travels with them; controls and game settings below copy the same six fields.
			MyUIContext aContext = new MyUIContext();
			aContext.inGameOptions = this.mContext.inGameOptions;
			aContext.matchRunning = this.mContext.matchRunning;
			aContext.sniperViewActive = this.mContext.sniperViewActive;
			aContext.multiplayer = this.mContext.multiplayer;
			aContext.gameModeId = mContext.gameModeId;
			aContext.teamGamePlay = mContext.teamGamePlay;
			navigateTo(MyUI.SCREEN_SOUND, aContext);
		}
		else if(sender == mControlsButton)
		{
			mFormIsReady = false;
			
			MyUIContext aContext = new MyUIContext();
			aContext.inGameOptions = this.mContext.inGameOptions;
			aContext.matchRunning = this.mContext.matchRunning;
			aContext.sniperViewActive = this.mContext.sniperViewActive;
			aContext.multiplayer = this.mContext.multiplayer;
			aContext.gameModeId = mContext.gameModeId;
			aContext.teamGamePlay = mContext.teamGamePlay;
			navigateTo(MyUI.SCREEN_CONTROLS, aContext);
		}
		else if (sender == mGameSettingButton)
		{
			mFormIsReady = false;
			
			MyUIContext aContext = new MyUIContext();
			aContext.inGameOptions = this.mContext.inGameOptions;
			aContext.matchRunning = this.mContext.matchRunning;
			aContext.sniperViewActive = this.mContext.sniperViewActive;
			aContext.multiplayer = this.mContext.multiplayer;
			aContext.gameModeId = mContext.gameModeId;
			aContext.teamGamePlay = mContext.teamGamePlay;
			navigateTo(MyUI.SCREEN_GAMESETTINGS, aContext);
		}
		else if(sender == mMainmenuButton)
		{
			mFormIsReady = false;
			MyUIContext aContext = new MyUIContext();
			
			// Quitting goes to the multiplayer lobby while a multiplayer game runs and to the main
			// screen otherwise; the target id rides in the context of the "mainui" level load, and
			// the quit event is raised only when it has handlers.
			aContext.screenIdToNavigate = GameManager.Manager.IsMPGameRunning() ? MyUI.SCREEN_MPLOBBY : MyUI.SCREEN_MAIN;
			if(GameManager.On_MP_Match_Quit != null)
				GameManager.On_MP_Match_Quit();
			MyUIGameInfo info = new MyUIGameInfo();
			info.levelName = "mainui";
			info.context = aContext;
			loadGame(info);
		}
		else if(sender==mCountryButton)
		{
			// Country, language and help are opened with no context; these buttons exist only in
			// main-menu mode.
			mFormIsReady = false;
			navigateTo(MyUI.SCREEN_COUNTRY);
		}
		else if(sender==mLanguageButton)
		{
			mFormIsReady = false;
			navigateTo(MyUI.SCREEN_LANGUAGE);
		}
		else if(sender==mHelpButton)
		{
			mFormIsReady = false;
			navigateTo(MyUI.SCREEN_HELP);
		}
	}
	
}
