using UnityEngine;
public class MyUIMPLoginForm : MyUIForm
{
    private const int MAIN_Z = 10;

    /// <summary>
    /// Layout offsets in pixels, scaled by UI.UIScaleFactor once when the form is constructed and
    /// truncated by the int cast; at a scale of 1.5, for example, 25f becomes 37.5 and is stored as
    /// 37. MAIN_Z is used as the depth of every widget and is also added to the sign-in button's
    /// vertical position.
    /// </summary>
    private int ROW_SPACING = (int)(25f * UI.UIScaleFactor);

    private int COLUMN_SPACING = (int)(25f * UI.UIScaleFactor);

    private int FIRST_COLUMN_TOP = (int)(30f * UI.UIScaleFactor);

    private int FIRST_COLUMN_LEFT = (int)(30f * UI.UIScaleFactor);

    private int FIRST_COLUMN_TOP_COLOR_BUTTON = (int)(50f * UI.UIScaleFactor);

    private int SECOND_COLUMN_LEFT = (int)(350f * UI.UIScaleFactor);

    private int THIRD_COLUMN_LEFT = (int)(480f * UI.UIScaleFactor);

    private int PLAY_BUTTON_TOP = (int)(410 * UI.UIScaleFactor);

    private UIButton mSigninButton;

    private UIButton mPwdLabelButton;

    private UIButton mUserLabelButton;

    private UIButton mEmailLabelButton;

    private UIButton mTitleButton;

    private UIButton mErrorButton;

    private UIButton mAutoLoginLabelButton;

    private UITextInstance mSigninCaption;

    private UITextInstance mScoreCaption;

    private UITextInstance mNameCaption;

    private UITextInstance mFigthingCaption;

    private UITextInstance mPwdLabelCaption;

    private UITextInstance mUserLabelCaption;

    private UITextInstance mEmailLabelCaption;

    private UITextInstance mTitleCaption;

    private UITextInstance mErrorCaption;

    private UITextInstance mAutoLoginLabelCaption;

    private UIVerticalPanel mVerticalPanel;

    private UITextInstance mLabelOn;

    private UITextInstance mLabelOff;

    private UIToggleButton mAutoSigninToggleButton;

    private GameObject mSoldier;

    private GameObject m3DUICamera;

    private MyUIProgressDialog mProgressDialog;

    /// <summary>
    /// The stored multiplayer settings are loaded here, before createLayout and refreshLayout read
    /// mConfig for the credentials, the clan and the auto-sign-in flag.
    /// </summary>
    public MyUIMPLoginForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext)
    {
        loadConfig();
    }

    /// <summary>
    /// Runs after the base refresh. It subscribes to the login-completed event, pushes the
    /// credential fields to the external overlay, and may start a connection with no button press.
    /// The handler is removed again in destroy.
    /// </summary>
    public override void refreshLayout()
    {
        base.refreshLayout();
        GameManager.On_MP_Network_Login_Completed += onNetworkLoginCompleted;

        // Without an account, the stored username and password are blanked so that a new account
        // starts from empty fields. The clan value is not touched here.
        if (!mContext.hasAccount)
        {
            this.mConfig.mUsername = string.Empty;
            this.mConfig.mPassword = string.Empty;
        }

        this.updateExternalPlayerInfo();

        // A guest, or an account holder with auto-sign-in enabled, connects at once. The
        // one-second vp_Timer delay lets the progress dialog appear before sendConnectRequest
        // runs.
        if (mContext.playAsGuest || (mContext.hasAccount && this.mConfig.mAutoSignin))
        {
            this.showProgressDialog();

            vp_Timer.In(1f, this.sendConnectRequest);
        }
    }

    /// <summary>
    /// Builds one vertical frame. Rows are stacked by advancing top by each widget's height: title,
    /// hidden error line, username, password, then email or clan. After those rows come the sign-in
    /// button and the auto-sign-in row.
    /// </summary>
    public override void createLayout()
    {
        var top = this.FIRST_COLUMN_TOP;
        var left = this.FIRST_COLUMN_LEFT;

        this.mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
        // The widgets are created and sized between beginUpdates and endUpdates, so the panel lays
        // them out in one pass once all children have been added.
        this.mVerticalPanel.beginUpdates();
        this.mVerticalPanel.spacing = 0;

        this.createBackButton();
        this.mBackButton.onTouchUpInside += this.onButtonUp;

        this.mTitleButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", left, top, MAIN_Z);
        this.mTitleCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnMultiplayer"), 0f, 0f, 0.85f, 9, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        this.mTitleCaption.parentUIObject = this.mTitleButton;
        this.mTitleCaption.positionFromCenter(0f, 0f);
        // The title and error rows span the frame width minus the left margin on both sides. The
        // label rows use half the frame width minus one margin.
        this.mTitleButton.setSize(this.mVerticalPanel.width - this.FIRST_COLUMN_LEFT * 2, this.mTitleButton.height);
        top += (int)this.mTitleButton.height;

        this.mErrorButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", left, top, MAIN_Z);
        this.mErrorCaption = mTextCreator.addTextInstance(LanguageManager.GetText("errorSignin"), 0f, 0f, 0.65f, 9, Color.red, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        this.mErrorCaption.parentUIObject = this.mErrorButton;
        this.mErrorCaption.positionFromCenter(0f, 0f);
        this.mErrorButton.setSize(this.mVerticalPanel.width - this.FIRST_COLUMN_LEFT * 2, this.mErrorButton.height);
        // The error row starts hidden. onNetworkLoginCompleted shows it after a failed non-guest
        // login, and onButtonUp hides it again before each retry.
        this.mErrorButton.hidden = true;
        this.mErrorCaption.hidden = true;
        top += (int)this.mErrorButton.height;

        this.mUserLabelButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", left, top, MAIN_Z);
        this.mUserLabelCaption = mTextCreator.addTextInstance(LanguageManager.GetText("labelUsername"), 0f, 0f, 0.65f, 9, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        this.mUserLabelCaption.parentUIObject = this.mUserLabelButton;
        this.mUserLabelCaption.positionFromTopRight(0.4f, 0.07f);
        this.mUserLabelButton.setSize(this.mVerticalPanel.width / 2 - this.FIRST_COLUMN_LEFT, this.mUserLabelButton.height);
        top += (int)this.mUserLabelButton.height;

        this.mPwdLabelButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", left, top, MAIN_Z);
        this.mPwdLabelCaption = mTextCreator.addTextInstance(LanguageManager.GetText("labelPassword"), 0f, 0f, 0.65f, 9, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        this.mPwdLabelCaption.parentUIObject = this.mPwdLabelButton;
        this.mPwdLabelCaption.positionFromTopRight(0.3f, 0.07f);
        this.mPwdLabelButton.setSize(this.mVerticalPanel.width / 2 - this.FIRST_COLUMN_LEFT, this.mPwdLabelButton.height);
        top += (int)this.mPwdLabelButton.height;

        this.mEmailLabelButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", left, top, MAIN_Z);

        // The third row's caption depends on the account state. A new account is asked for an
        // email, and an existing account is asked for a clan. updateExternalPlayerInfo registers
        // the matching "e" or "c" field.
        this.mEmailLabelCaption = mTextCreator.addTextInstance(!mContext.hasAccount ? LanguageManager.GetText("labelEmail") : LanguageManager.GetText("labelClan"), 0f, 0f, 0.65f, 9, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        this.mEmailLabelCaption.parentUIObject = this.mEmailLabelButton;
        this.mEmailLabelCaption.positionFromTopRight(0.2f, 0.07f);
        this.mEmailLabelButton.setSize(this.mVerticalPanel.width / 2 - this.FIRST_COLUMN_LEFT, this.mEmailLabelButton.height);

        top += (int)this.mEmailLabelButton.height + ROW_SPACING / 2;

        // The sign-in button sits in the third column, two row spacings plus MAIN_Z below the
        // running top. Its action id is LOGIN. Its caption offers account creation when there is
        // no account and sign-in otherwise.
        this.mSigninButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", this.THIRD_COLUMN_LEFT, top + ROW_SPACING * 2 + MAIN_Z, MAIN_Z);
        this.mSigninButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        this.mSigninButton.setSize(this.BUTTON_WIDTH_DLG, this.mSigninButton.height);
        this.mSigninButton.onTouchUpInside += this.onButtonUp;
        this.mSigninCaption = mTextCreator.addTextInstance(!mContext.hasAccount ? LanguageManager.GetText("btnCreateAccount") : LanguageManager.GetText("btnSignin"), 0f, 0f, 0.65f, 9, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        this.mSigninCaption.parentUIObject = this.mSigninButton;
        this.mSigninCaption.positionCenter();
        this.mSigninButton.userDataExtended = (int)(GameManager.eMainActions.LOGIN);
        top += (int)this.mSigninButton.height;

        this.mAutoLoginLabelButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", this.FIRST_COLUMN_TOP, top, MAIN_Z);
        this.mAutoLoginLabelCaption = mTextCreator.addTextInstance(LanguageManager.GetText("labelAutoSignin"), 0f, 0f, 0.65f, 9, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        this.mAutoLoginLabelCaption.parentUIObject = this.mAutoLoginLabelButton;
        this.mAutoLoginLabelCaption.positionFromTopRight(0.3f, 0f);
        this.mAutoLoginLabelButton.setSize(this.mVerticalPanel.width / 3 - this.FIRST_COLUMN_LEFT, this.mAutoLoginLabelButton.height);
        // The toggle is placed to the right of the auto-sign-in label, at the label width plus 1.2
        // row spacings, and is lifted by 25 scaled pixels. At scale 1 with a 200-pixel label, x is
        // 200 + 30 = 230.
        this.mAutoSigninToggleButton = UIToggleButton.create(UI.firstToolkit, "text_button_small_off.png", "text_button_small_on.png", "text_button_small_press.png", (int)(this.mAutoLoginLabelButton.width + ROW_SPACING * 1.2), top - (int)(1 * 25f * UI.UIScaleFactor), MAIN_Z);
        this.mAutoSigninToggleButton.onToggle += this.UIToggleButtonChanged;
        // The toggle starts from the saved auto-sign-in flag. Both the on and off labels are
        // centred on it.
        this.mAutoSigninToggleButton.selected = this.mConfig.mAutoSignin;
        this.mLabelOn = mTextCreator.addTextInstance(LanguageManager.GetText("labelOn"), 0f, 0f, 0.65f, 9, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        this.mLabelOn.parentUIObject = this.mAutoSigninToggleButton;
        this.mLabelOn.positionCenter();
        this.mLabelOff = mTextCreator.addTextInstance(LanguageManager.GetText("labelOff"), 0f, 0f, 0.65f, 9, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        this.mLabelOff.parentUIObject = this.mAutoSigninToggleButton;
        this.mLabelOff.positionCenter();
        this.mAutoSigninToggleButton.userDataExtended = (int)(GameManager.eMainActions.AUTO_LOGIN);
        // The whole auto-sign-in row is hidden when there is no account, because the flag only
        // takes effect for an existing account in refreshLayout.
        this.mAutoSigninToggleButton.hidden = !mContext.hasAccount;
        this.mLabelOff.hidden = !mContext.hasAccount;
        this.mLabelOn.hidden = !mContext.hasAccount;
        this.mAutoLoginLabelCaption.hidden = !mContext.hasAccount;
        this.mAutoLoginLabelButton.hidden = !mContext.hasAccount;

        // Without an account, updateToggleButtonText is not called here; those widgets stay
        // hidden.
        if (mContext.hasAccount)
        {
            updateToggleButtonText(mLabelOn, mLabelOff, mAutoSigninToggleButton.selected);
        }
        this.mVerticalPanel.addChild(mTitleButton, mErrorButton, mUserLabelButton, mPwdLabelButton, mEmailLabelButton,
            mSigninButton, mAutoSigninToggleButton, mAutoLoginLabelButton);

        this.mVerticalPanel.endUpdates();

        setFramePosition(this.mVerticalPanel);

        // Keyboard and controller focus moves only among these buttons. The hidden toggle is left
        // out when there is no account. Sign-in is the default button in both cases.
        if (mContext.hasAccount)
        {
            fillActionableButtons(mBackButton, mAutoSigninToggleButton, mSigninButton);
        }
        else
        {
            fillActionableButtons(mBackButton, mSigninButton);
        }
        setDefaultButton(mSigninButton);
    }

    /// <summary>
    /// Forwards a toggle event from the base form to the same handler that the toggle's own
    /// onToggle event uses. A null sender is ignored.
    /// </summary>
    public override void toggle(UIToggleButton sender, bool selected)
    {
        if (sender != null)
        {
            UIToggleButtonChanged(sender, selected);
        }
    }

    /// <summary>
    /// Hides the overlay credential fields and disposes of any open progress dialog before the form
    /// is torn down. destroy repeats the dialog check, so disposing twice is avoided by nulling the
    /// field.
    /// </summary>
    public override void preDestroy()
    {
        base.preDestroy();
        MyUI.hidePlayerLoginInfo();

        if (mProgressDialog!=null)
        {
            mProgressDialog.destroy();
            mProgressDialog = null;
        }
    }

    /// <summary>
    /// Unsubscribes from the login-completed event so that a later login result does not reach a
    /// destroyed form. Every widget and caption is then destroyed and its field set to null.
    /// </summary>
    public override void destroy()
    {
        base.destroy();

        this.mVerticalPanel.destroy();
        this.mVerticalPanel = null;

        GameManager.On_MP_Network_Login_Completed -= this.onNetworkLoginCompleted;

        this.mErrorButton.destroy();
        this.mErrorButton = null;
        this.mErrorCaption.destroy();
        this.mErrorCaption = null;

        this.mTitleButton.destroy();
        this.mTitleButton = null;
        this.mTitleCaption.destroy();
        this.mTitleCaption = null;

        this.mPwdLabelButton.destroy();
        this.mPwdLabelButton = null;
        this.mPwdLabelCaption.destroy();
        this.mPwdLabelCaption = null;

        this.mUserLabelButton.destroy();
        this.mUserLabelButton = null;
        this.mUserLabelCaption.destroy();
        this.mUserLabelCaption = null;

        this.mEmailLabelButton.destroy();
        this.mEmailLabelButton = null;
        this.mEmailLabelCaption.destroy();
        this.mEmailLabelCaption = null;

        this.mSigninButton.destroy();
        this.mSigninButton = null;
        this.mSigninCaption.destroy();
        this.mSigninCaption = null;

        this.mAutoSigninToggleButton.destroy();
        this.mAutoSigninToggleButton = null;
        mLabelOn.destroy();
        mLabelOn = null;
        mLabelOff.destroy();
        mLabelOff = null;
        mAutoLoginLabelButton.destroy();
        mAutoLoginLabelButton = null;
        mAutoLoginLabelCaption.destroy();
        mAutoLoginLabelCaption = null;

        if (mProgressDialog != null)
        {
            mProgressDialog.destroy();
            mProgressDialog = null;
        }
        // Unity's Resources.UnloadUnusedAssets frees the textures and other assets that the
        // destroyed widgets no longer reference.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Steps the opacity of every widget and caption by ALPHA_STEP, downward or upward, for a fade.
    /// Any widget added to the form must also be added to this method, to setWidgetsAlpha and to
    /// destroy.
    /// </summary>
    public override void updateWidgetsAlpha(bool aDecrease)
    {
        base.updateWidgetsAlpha(aDecrease);

        if (aDecrease)
        {
            mVerticalPanel.decreaseAlpha(ALPHA_STEP);
            mErrorButton.decreaseAlpha(ALPHA_STEP);
            mErrorCaption.decreaseAlpha(ALPHA_STEP);

            mTitleButton.decreaseAlpha(ALPHA_STEP);
            mTitleCaption.decreaseAlpha(ALPHA_STEP);
            mPwdLabelButton.decreaseAlpha(ALPHA_STEP);
            mPwdLabelCaption.decreaseAlpha(ALPHA_STEP);
            mUserLabelButton.decreaseAlpha(ALPHA_STEP);
            mUserLabelCaption.decreaseAlpha(ALPHA_STEP);
            mEmailLabelButton.decreaseAlpha(ALPHA_STEP);
            mEmailLabelCaption.decreaseAlpha(ALPHA_STEP);
            mSigninButton.decreaseAlpha(ALPHA_STEP);
            mSigninCaption.decreaseAlpha(ALPHA_STEP);
            this.mAutoSigninToggleButton.decreaseAlpha(ALPHA_STEP);
            this.mLabelOn.decreaseAlpha(ALPHA_STEP);
            this.mLabelOff.decreaseAlpha(ALPHA_STEP);
            this.mAutoLoginLabelButton.decreaseAlpha(ALPHA_STEP);
            this.mAutoLoginLabelCaption.decreaseAlpha(ALPHA_STEP);
        }
        else
        {
            mVerticalPanel.increaseAlpha(ALPHA_STEP);
            mErrorButton.increaseAlpha(ALPHA_STEP);
            mErrorCaption.increaseAlpha(ALPHA_STEP);
            mTitleButton.increaseAlpha(ALPHA_STEP);
            mTitleCaption.increaseAlpha(ALPHA_STEP);
            mPwdLabelButton.increaseAlpha(ALPHA_STEP);
            mPwdLabelCaption.increaseAlpha(ALPHA_STEP);
            mUserLabelButton.increaseAlpha(ALPHA_STEP);
            mUserLabelCaption.increaseAlpha(ALPHA_STEP);
            mEmailLabelButton.increaseAlpha(ALPHA_STEP);
            mEmailLabelCaption.increaseAlpha(ALPHA_STEP);
            mSigninButton.increaseAlpha(ALPHA_STEP);
            mSigninCaption.increaseAlpha(ALPHA_STEP);
            this.mAutoSigninToggleButton.increaseAlpha(ALPHA_STEP);
            this.mLabelOn.increaseAlpha(ALPHA_STEP);
            this.mLabelOff.increaseAlpha(ALPHA_STEP);
            this.mAutoLoginLabelButton.increaseAlpha(ALPHA_STEP);
            this.mAutoLoginLabelCaption.increaseAlpha(ALPHA_STEP);
        }
    }

    /// <summary>
    /// Sets every widget to the same absolute opacity. showProgressDialog uses it to dim the form
    /// to 0.15, and hideProgressDialog restores 1.
    /// </summary>
    public override void setWidgetsAlpha(float aPercentage)
    {
        base.setWidgetsAlpha(aPercentage);

        mVerticalPanel.setAlpha(aPercentage);
        mErrorButton.setAlpha(aPercentage);
        mErrorCaption.setAlpha(aPercentage);

        mTitleButton.setAlpha(aPercentage);
        mTitleCaption.setAlpha(aPercentage);
        mPwdLabelButton.setAlpha(aPercentage);
        mPwdLabelCaption.setAlpha(aPercentage);
        mUserLabelButton.setAlpha(aPercentage);
        mUserLabelCaption.setAlpha(aPercentage);
        mEmailLabelButton.setAlpha(aPercentage);
        mEmailLabelCaption.setAlpha(aPercentage);
        mSigninButton.setAlpha(aPercentage);
        mSigninCaption.setAlpha(aPercentage);

        this.mAutoSigninToggleButton.setAlpha(aPercentage);
        this.mLabelOn.setAlpha(aPercentage);
        this.mLabelOff.setAlpha(aPercentage);
        this.mAutoLoginLabelButton.setAlpha(aPercentage);
        this.mAutoLoginLabelCaption.setAlpha(aPercentage);
    }

    /// <summary>
    /// Shared touch-up handler for the back and sign-in buttons. Presses are ignored while
    /// mFormIsReady is false. That flag is cleared here, and in the handlers shown it is set again
    /// only after a failed non-guest login.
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
            // Going back saves the game settings and clears the overlay's login fields before
            // navigating.
            mConfig.saveGameSettingsConfig();
            MyUI.clearPlayerLoginInfo();
            navigateBack((int)GameManager.eMainActions.BACK, null);
        }
        else if (sender == mSigninButton)
        {
            // Clearing the ready flag stops a double press from queuing a second connection during
            // the one-second delay or while the login is in flight.
            mFormIsReady=false;
            mErrorButton.hidden = true;
            mErrorCaption.hidden = true;
            this.showProgressDialog();
            vp_Timer.In(1f, this.sendConnectRequest);
        }

    }

    /// <summary>
    /// Reads whatever the player typed in the overlay fields under the keys "u", "p", "e" and "c".
    /// It asks the game manager to connect with no specific region, flagging a new account when
    /// there is none and passing the guest flag. The result comes back later through
    /// onNetworkLoginCompleted.
    /// </summary>
    private void sendConnectRequest()
    {
        GameManager.Manager.connectToMPServer(CloudRegionCode.none,
                                                MyUI.getPlayerLoginInfo("u"),
                                                MyUI.getPlayerLoginInfo("p"),
                                                MyUI.getPlayerLoginInfo("e"),
                                                MyUI.getPlayerLoginInfo("c"),
                                                !mContext.hasAccount,
                                                mContext.playAsGuest);
    }

    /// <summary>
    /// The dialog gets a fresh context that copies only the account flag. Focus is cleared and the
    /// three controls are disabled, so the dimmed form cannot be used while the dialog is up.
    /// </summary>
    private void showProgressDialog()
    {
        MyUIContext aContext = new MyUIContext();
        aContext.hasAccount = mContext.hasAccount;
        clearFocusButton();
        mProgressDialog = new MyUIProgressDialog(this, aContext);
        mProgressDialog.createDialog();

        mSigninButton.disabled = true;
        mAutoSigninToggleButton.disabled = true;
        mBackButton.disabled = true;
        setWidgetsAlpha(0.15f);
        // The overlay fields are hidden while the dialog is shown. hideProgressDialog shows them
        // again.
        MyUI.hidePlayerLoginInfo();
    }
    /// <summary>
    /// Does nothing when no dialog is open. Otherwise it reverses every step of showProgressDialog
    /// and restores focus.
    /// </summary>
    private void hideProgressDialog()
    {
        if (mProgressDialog != null)
        {
            mProgressDialog.destroy();
            mProgressDialog = null;
            MyUI.showPlayerLoginInfo();
            setWidgetsAlpha(1f);
            mSigninButton.disabled = false;
            mAutoSigninToggleButton.disabled = false;
            mBackButton.disabled = false;
            showFocusButton();
        }
    }

    /// <summary>
    /// Handler for the login-completed event. On success, the login settings are saved and the form
    /// navigates to play. On failure, a non-guest stays on the form with an error message, and a
    /// guest is sent back.
    /// </summary>
    private void onNetworkLoginCompleted(bool aConnected,int aStatusCode)
    {
        if (aConnected)
        {
            saveConfig();

            // A rating prompt is armed only if no rating has been given, it has been shown fewer
            // than three times, and getGPReyalp reaches 15 times the next show count. For example:
            // 15 before the first showing, 30 before the second, 45 before the third, and never
            // after three.
            if (!mConfig.mRatingDone &&
                mConfig.mRatingShownCount < 3 &&
                GameManager.Manager.getGPReyalp() >= 15 * (mConfig.mRatingShownCount + 1))
            {
                mConfig.mRatingReady = true;
                mConfig.saveGameSettingsConfig();
            }

            // When PlayAd is true and the ad warning has not been acknowledged, the play screen
            // receives a context carrying AD_WARNING. Otherwise it gets no context.
            bool lPlayAd = GameManager.Manager.PlayAd();
            if (lPlayAd && !mConfig.mAdWarningDone)
            {
                MyUIContext lContext = new MyUIContext();
                lContext.errorId = (int)GameManager.eNavigationWarnings.AD_WARNING;
                navigateTo((int)GameManager.eMainActions.PLAY, lContext);
            }
            else
            {
                navigateTo((int)GameManager.eMainActions.PLAY, null);
            }
            // The in-app component is initialised only after a successful login, once navigation
            // has been requested.
            GameManager.Manager.initializeInAppComponent();
        }
        else
        {
            if (!mContext.playAsGuest)
            {
                hideProgressDialog();
                mErrorButton.hidden = false;
                mErrorCaption.hidden = false;
                // The general message is the fallback. The chain below replaces it only for status
                // codes 3, 4, 2, 5 and 16, each with its own text key; any other code keeps the
                // general text.
                mErrorCaption.text = LanguageManager.GetText("errorSigninGeneral"); // Default error message

                if (aStatusCode == 3)
                {
                    mErrorCaption.text = LanguageManager.GetText("errorSigninBadEmail");
                }
                else if (aStatusCode == 4)
                {
                    mErrorCaption.text = LanguageManager.GetText("errorAccountExist");
                }
                else if (aStatusCode == 2)
                {
                    mErrorCaption.text = LanguageManager.GetText("errorSignin");
                }
                else if (aStatusCode == 5)
                {
                    mErrorCaption.text = LanguageManager.GetText("errorMustUpgrade");
                }
                else if (aStatusCode == 16)
                {
                    mErrorCaption.text = LanguageManager.GetText("errorBadClan");
                }
                // Re-enables the buttons in onButtonUp so the player can correct the fields and
                // try again.
                mFormIsReady = true;
            }
            else
            {
                // A guest has no fields to correct. The overlay is cleared and the form goes back
                // with the status code as errorId, so the previous screen can report it.
                hideProgressDialog();
                MyUI.clearPlayerLoginInfo();
                MyUIContext aContext = new MyUIContext();
                aContext.errorId = aStatusCode;
                navigateBack((int)GameManager.eMainActions.BACK, aContext);
            }
        }
    }

    /// <summary>
    /// Ignores both parameters and reads the toggle's own selected state. It refreshes the on and
    /// off labels and saves the auto-sign-in flag at once, so a change survives even if no login
    /// follows.
    /// </summary>
    public void UIToggleButtonChanged(UIToggleButton sender, bool selected)
    {

        this.updateToggleButtonText(this.mLabelOn, this.mLabelOff, this.mAutoSigninToggleButton.selected);
        this.mConfig.mAutoSignin = this.mAutoSigninToggleButton.selected;
        this.mConfig.saveGameSettingsConfig();
    }

    /// <summary>
    /// Registers the overlay text fields that the player types into, keyed "u", "p" and "e" or "c".
    /// sendConnectRequest reads them back by the same keys. Each rect starts 20 scaled pixels right
    /// of its caption and uses the caption's y negated, minus 12. It is 25 scaled pixels high. For
    /// example, at scale 1 a caption at (200, -100) gives the rect (220, 88, 150, 25).
    /// </summary>
    private void updateExternalPlayerInfo()
    {
        MyUI.setPlayerLoginInfo("u", mConfig.mUsername, new Rect(mUserLabelCaption.position.x + 20f * UI.UIScaleFactor, -mUserLabelCaption.position.y - 12f * UI.UIScaleFactor, 150f * UI.UIScaleFactor, 25f * UI.UIScaleFactor));
        MyUI.setPlayerLoginInfo("p", mConfig.mPassword, new Rect(mPwdLabelCaption.position.x + 20f * UI.UIScaleFactor, -mPwdLabelCaption.position.y - 12f * UI.UIScaleFactor, 150f * UI.UIScaleFactor, 25f * UI.UIScaleFactor));
        if (!mContext.hasAccount)
        { //email
            // The email field for a new account is 225 scaled pixels wide and always starts empty.
            MyUI.setPlayerLoginInfo("e", string.Empty, new Rect(mEmailLabelCaption.position.x + 20f * UI.UIScaleFactor, -mEmailLabelCaption.position.y - 12f * UI.UIScaleFactor, 225f * UI.UIScaleFactor, 25f * UI.UIScaleFactor));
        }
        else
        { //Clan
            // The clan field for an existing account is 70 scaled pixels wide and is prefilled
            // with the saved clan.
            MyUI.setPlayerLoginInfo("c", mConfig.mClan, new Rect(mEmailLabelCaption.position.x + 20f * UI.UIScaleFactor, -mEmailLabelCaption.position.y - 12f * UI.UIScaleFactor, 70f * UI.UIScaleFactor, 25f * UI.UIScaleFactor));


        }
        MyUI.showPlayerLoginInfo();
    }

    /// <summary>
    /// Blanks the username, password and clan. loadConfig uses it when the main multiplayer
    /// settings cannot be loaded.
    /// </summary>
    private void setDefault()
    {
        mConfig.mUsername = string.Empty;
        mConfig.mPassword = string.Empty;
        mConfig.mClan = string.Empty;
    }

    /// <summary>
    /// Both multiplayer settings sets are written. onNetworkLoginCompleted calls this only after a
    /// successful login.
    /// </summary>
    private void saveConfig()
    {
        mConfig.saveMultiplayerConfig();
        mConfig.saveMultiplayerConfig1();
    }

    /// <summary>
    /// If the first load reports failure, the credentials are reset to empty. The second settings
    /// set is loaded in either case.
    /// </summary>
    private void loadConfig()
    {
        if (!mConfig.loadMultiplayerConfig())
        {
            setDefault();
        }
        mConfig.loadMultiplayerConfig1();
    }

}
