/*
 * Shows a player's profile in a dialog: name with an optional clan tag, score and rank, kill,
 * death, K/D ratio, headshot and games-played rows, a country flag, a dressed 3D soldier model,
 * and action buttons. The constructor activates the shared UI soldier, finds it and the 3D UI
 * camera, and works out whether the viewed player is a friend or the local player; those flags
 * then decide which buttons createDialog shows. createDialog builds every widget, lays them out,
 * fills the name, score and rank rows and dresses the soldier, so it must run before the alpha
 * methods or destroy touch any field. Pressing a visible button closes the dialog through the
 * parent form with a matching return code, and destroy tears down the widgets and undoes the
 * soldier, camera and name-overlay setup.
 */
using System;
using System.IO;
using UnityEngine;

public class MyUIProfileDialog : MyUIDialog
{
    public UIButton mOkButton;
    public UIButton mNameButton;
    public UIButton mScoreButton;
    public UIButton mRankButton;
    public UIButton mKillsButton;
    public UIButton mDeathsButton;
    public UIButton mRatioButton;
    public UIButton mHeadshotButton;
    public UIButton mGamePlayedButton;
    public UIButton mCountryButton;
    public UIButton mAddFriendButton;
    public UIButton mRemoveFriendButton;
    public UIButton mJoinGameButton;
    public UIButton mReportButton;

    private UITextInstance mOkCaption;
    private UITextInstance mNameCaption;
    private UITextInstance mScoreCaption;
    private UITextInstance mRankCaption;
    private UITextInstance mKillsCaption;
    private UITextInstance mDeathsCaption;
    private UITextInstance mRatioCaption;
    private UITextInstance mHeadshotCaption;
    private UITextInstance mGamePlayedCaption;
    private UITextInstance mAddFriendCaption;
    private UITextInstance mRemoveFriendCaption;
    private UITextInstance mJoinGameCaption;
    private UITextInstance mReportCaption;

    private int COLUMN_SPACING = (int)(25 * UI.UIScaleFactor);

    /// <summary>
    /// Depth passed to every UIButton.create call in this dialog, so all its widgets share one
    /// layer.
    /// </summary>
    private const int MAIN_Z = 2;

    /// <summary>
    /// True when the viewed player's name is a key in the local friends map; together with
    /// mIsMyself it decides which of add, remove and join are shown.
    /// </summary>
    private bool mIsFriend;
    private bool mIsMyself;
    /// <summary>
    /// Set to false in the constructor; while false, the five stat rows are shown and included in
    /// every alpha change, and while true they would be hidden and left out of fading.
    /// </summary>
    private bool mIsFromFriendScreen;
    /// <summary>
    /// Soldier model found by name in the scene; createDialog applies the viewed player's texture
    /// and weapon to it.
    /// </summary>
    private GameObject mSoldier;
    private GameObject m3DUICamera;


    public MyUIProfileDialog(MyUIForm aParentForm, MyUIContext aContext): base(aParentForm, aContext)
    {
        // GameObject.Find only returns active objects, so the shared UI soldier is activated
        // before the lookups below.
        vp_Utility.Activate(MyUI.gUISoldierObj);
        mSoldier = GameObject.Find("UISoldierHD");
        m3DUICamera = GameObject.Find("UI3DCamera");

        // Both flags are computed once here and never refreshed, so the button set reflects the
        // friend list as it was when the dialog was constructed.
        mIsFriend = GameManager.Manager.PlayerFriendsInfo.ContainsKey(mContext.playerName);
        mIsMyself = mContext.playerName.Equals(GameManager.Manager.PlayerName);
        mIsFromFriendScreen = false;
    }

    public override void createDialog()
    {
        base.createDialog();

        // The flag sprite name is the country id at mContext.countryIdx plus ".png", used for both
        // normal and pressed states; an index outside mCountriesId throws here.
        mCountryButton = UIButton.create(mParentForm.mCountryUiToolkit, mParentForm.mConfig.mCountriesId[mContext.countryIdx] + ".png", mParentForm.mConfig.mCountriesId[mContext.countryIdx] + ".png", 0, 0, MAIN_Z);

        mOkButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
        mOkButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mOkButton.onTouchUpInside += onButtonUp;     

        mOkCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnOk"), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);            
        mOkCaption.parentUIObject = mOkButton;
        mOkButton.setSize(BUTTON_WIDTH_DLG, mOkButton.height);
        // Centring happens after setSize widened the button to BUTTON_WIDTH_DLG, so the caption is
        // centred on the final width.
        mOkCaption.positionCenter();
        mOkButton.userDataExtended = 1;


        mNameButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);

        mNameCaption = MyUIForm.mTextCreator.addTextInstance("                                ", 0, 0, 0.85f, 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mNameCaption.parentUIObject = mNameButton;
        mNameCaption.positionFromTopLeft(0, 0);        
        // The name button takes the caption's width at creation; it is never resized, because
        // updateExternalPlayerInfo hides this caption and draws the name through MyUI instead.
        mNameButton.setSize(mNameCaption.width, mNameCaption.height);


        mScoreButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);

        mScoreCaption = MyUIForm.mTextCreator.addTextInstance("0000", 0, 0, 0.85f, 1, Color.yellow, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
        mScoreCaption.parentUIObject = mScoreButton;
        mScoreCaption.positionFromTopLeft(0, 0);
        mScoreButton.setSize(mScoreCaption.width, mScoreCaption.height);


        mRankButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);        
        
        mRankCaption = MyUIForm.mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelMPRank"), "0000000"), 0, 0, 0.65f, 1, Color.yellow, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
        mRankCaption.parentUIObject = mRankButton;
        mRankCaption.positionFromTopLeft(0.1f, 0);
        // The button is sized from this initial rank text; updateExternalPlayerInfo resizes it
        // again once the real rank is formatted in.
        mRankButton.setSize(mRankCaption.width, mRankCaption.height);


        mKillsButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);        

        // Stat captions are formatted once from the context at creation; nothing in this dialog
        // updates them later.
        mKillsCaption = MyUIForm.mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelKills"), mContext.statKills), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
        mKillsCaption.parentUIObject = mKillsButton;     
        mKillsCaption.positionFromTopLeft(0, 0);       
        mKillsButton.setSize(mKillsCaption.width, mKillsCaption.height);
        // Each stat row hides both button and caption together so hidden state and the alpha
        // exclusions below stay in step.
        mKillsButton.hidden = mIsFromFriendScreen;
        mKillsCaption.hidden = mIsFromFriendScreen;

        mDeathsButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);        

        mDeathsCaption = MyUIForm.mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelDeaths"), mContext.statDeaths), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
        mDeathsCaption.parentUIObject = mDeathsButton;
        mDeathsCaption.positionFromTopLeft(0,0);        
        mDeathsButton.setSize(mDeathsCaption.width, mDeathsCaption.height);
        mDeathsButton.hidden = mIsFromFriendScreen;
        mDeathsCaption.hidden = mIsFromFriendScreen;


        mRatioButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);       

        // Deaths are clamped to at least 1 so a player with no deaths shows kills as the ratio: 10
        // kills and 0 deaths gives 10/1 = 10, while 10 kills and 4 deaths gives 2.5.
        mRatioCaption = MyUIForm.mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelKDRatio"), (((float) mContext.statKills)/((float) Mathf.Max(1, mContext.statDeaths)))), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
        mRatioCaption.parentUIObject = mRatioButton;
        mRatioCaption.positionFromTopLeft(0, 0); 
        mRatioButton.setSize(mRatioCaption.width, mRatioCaption.height);
        mRatioButton.hidden = mIsFromFriendScreen;
        mRatioCaption.hidden = mIsFromFriendScreen;

        mHeadshotButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);        

        mHeadshotCaption = MyUIForm.mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelHeadshot"), mContext.statHS), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
        mHeadshotCaption.parentUIObject = mHeadshotButton;
        mHeadshotCaption.positionFromTopLeft(0, 0);        
        mHeadshotButton.setSize(mHeadshotCaption.width, mHeadshotCaption.height);
        mHeadshotButton.hidden = mIsFromFriendScreen;
        mHeadshotCaption.hidden = mIsFromFriendScreen;

        mGamePlayedButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
        

        mGamePlayedCaption = MyUIForm.mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelGamePlayed"), mContext.statGP), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
        mGamePlayedCaption.parentUIObject = mGamePlayedButton;
        mGamePlayedCaption.positionFromTopLeft(0, 0);  
        mGamePlayedButton.setSize(mGamePlayedCaption.width, mGamePlayedCaption.height);
        mGamePlayedButton.hidden = mIsFromFriendScreen;
        mGamePlayedCaption.hidden = mIsFromFriendScreen;

        mAddFriendButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
        mAddFriendButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mAddFriendButton.onTouchUpInside += onButtonUp;        
        mAddFriendButton.setSize(BUTTON_WIDTH_DLG, mAddFriendButton.height);        

        mAddFriendCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnAddFriend"), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mAddFriendCaption.parentUIObject = mAddFriendButton;
        mAddFriendCaption.positionCenter();
        // Add Friend shows only for a non-friend who is not the local player and whose name does
        // not start with "PlayerGuest".
        mAddFriendButton.hidden = mIsFriend || mIsMyself || mContext.playerName.StartsWith("PlayerGuest");
        mAddFriendCaption.hidden = mIsFriend || mIsMyself || mContext.playerName.StartsWith("PlayerGuest");
        mAddFriendButton.userDataExtended = 1;


        mRemoveFriendButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
        mRemoveFriendButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mRemoveFriendButton.onTouchUpInside += onButtonUp;
        mRemoveFriendButton.setSize(BUTTON_WIDTH_DLG, mRemoveFriendButton.height);
        
        mRemoveFriendCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnRemoveFriend"), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mRemoveFriendCaption.parentUIObject = mRemoveFriendButton;
        mRemoveFriendCaption.positionCenter();
        // Remove Friend shows only for a friend who is not the local player, so it is never
        // visible at the same time as Add Friend and the two can share one position.
        mRemoveFriendButton.hidden = !mIsFriend || mIsMyself;
        mRemoveFriendCaption.hidden = !mIsFriend || mIsMyself;
        mRemoveFriendButton.userDataExtended = 1;


        mJoinGameButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
        mJoinGameButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mJoinGameButton.onTouchUpInside += onButtonUp;
        mJoinGameButton.setSize(BUTTON_WIDTH_DLG, mJoinGameButton.height);
        
        mJoinGameCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnJoinGame"), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mJoinGameCaption.parentUIObject = mJoinGameButton;
        mJoinGameCaption.positionCenter();
        // Join Game needs all of: the local player not already in a Photon room, the viewed player
        // a friend and not the local player, a non-empty room id, and a name without the
        // "PlayerGuest" prefix.
        mJoinGameButton.hidden = PhotonNetwork.inRoom || !mIsFriend || mIsMyself || String.IsNullOrEmpty(mContext.roomId) || mContext.playerName.StartsWith("PlayerGuest");
        mJoinGameCaption.hidden = PhotonNetwork.inRoom || !mIsFriend || mIsMyself || String.IsNullOrEmpty(mContext.roomId) || mContext.playerName.StartsWith("PlayerGuest");
        mJoinGameButton.userDataExtended = 1;

        mReportButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
        mReportButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mReportButton.onTouchUpInside += onButtonUp;
        mReportButton.setSize(BUTTON_WIDTH_DLG, mReportButton.height);

        mReportCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnReport"), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mReportCaption.parentUIObject = mReportButton;
        mReportCaption.positionCenter();
        // Report appears only when a PNG named after the player exists in the persistent data
        // folder; for a player named X it checks persistentDataPath/X.png.
        mReportButton.hidden = !File.Exists(Path.Combine(Application.persistentDataPath, mContext.playerName + ".png"));
        mReportCaption.hidden = mReportButton.hidden;
        mReportButton.userDataExtended = 1;

        // Children are added inside beginUpdates/endUpdates so the panel handles them as one
        // batch; the explicit positions below are set only after endUpdates.
        mVerticalPanel.beginUpdates();
        mVerticalPanel.spacing = 0;
        mVerticalPanel.addChild((UISprite)mOkButton);
        mVerticalPanel.addChild((UISprite)mAddFriendButton);
        mVerticalPanel.addChild((UISprite)mRemoveFriendButton);
        mVerticalPanel.addChild((UISprite)mJoinGameButton);        
        mVerticalPanel.addChild((UISprite)mReportButton);        
        mVerticalPanel.addChild((UISprite)mCountryButton);        
        mVerticalPanel.addChild((UISprite)mRankButton);        
        mVerticalPanel.addChild((UISprite)mScoreButton);
        mVerticalPanel.addChild((UISprite)mNameButton);        
        mVerticalPanel.addChild((UISprite)mKillsButton);
        mVerticalPanel.addChild((UISprite)mDeathsButton);
        mVerticalPanel.addChild((UISprite)mRatioButton);
        mVerticalPanel.addChild((UISprite)mHeadshotButton);
        mVerticalPanel.addChild((UISprite)mGamePlayedButton);        
        mVerticalPanel.endUpdates();

        // Offsets are fractions of the panel, top then left; the stat rows step down by 0.05 from
        // 0.17 to 0.37 in a column starting at 0.52.
        mNameButton.positionFromTopLeft(0.025f, 0.52f);
        mScoreButton.positionFromTopLeft(0.11f, 0.52f);
        // Rank sits right after the score text on the same row: with a 100-pixel score caption in
        // a 1000-pixel panel its left offset is 0.52 + 0.1 = 0.62.
        mRankButton.positionFromTopLeft(0.11f, 0.52f + mScoreCaption.width / mVerticalPanel.width);
        mKillsButton.positionFromTopLeft(0.17f, 0.52f);
        mDeathsButton.positionFromTopLeft(0.22f, 0.52f);
        mRatioButton.positionFromTopLeft(0.27f, 0.52f);
        mHeadshotButton.positionFromTopLeft(0.32f, 0.52f);
        mGamePlayedButton.positionFromTopLeft(0.37f, 0.52f);
        
        // Shrinks the flag by a factor of 1.3 in both directions, e.g. 65x65 becomes 50x50.
        mCountryButton.setSize(mCountryButton.width/1.3f, mCountryButton.height/1.3f);
        mCountryButton.positionFromBottomLeft(0.04f, 0.03f);

        // Add and Remove share one slot, relying on their visibility rules never showing both.
        mAddFriendButton.positionFromTopLeft(0.5f, 0.6f);
        mRemoveFriendButton.positionFromTopLeft(0.5f, 0.6f);
        mJoinGameButton.positionFromTopLeft(0.65f, 0.6f);
        mReportButton.positionFromTopLeft(0.5f, 0.06f);

        mOkButton.positionFromBottom(0.05f);
        
        // Must follow the layout above, because it reads the name caption's final position to
        // place the name overlay.
        updateExternalPlayerInfo();

        // For the local player the texture is looked up under the fixed key "PhotoNetwork" rather
        // than under the player's name.
        string soldierName = mIsMyself?"PhotoNetwork":mContext.playerName;
        mParentForm.mConfig.setSoldierTexture(0,mSoldier, soldierName, mContext.soldierColorIdx, mContext.soldierHeadIdx, mContext.soldierHeadColorIdx);
        // The weapon index is passed one higher than the context's soldierWeaponIdx.
        GameManager.Manager.updateUISoldierWeapon(0,"UISoldierHD", mContext.soldierWeaponIdx + 1, mContext.soldierCamoIdx);

        // With Depth clear flags the camera clears only the depth buffer, so the 3D soldier is
        // drawn over what is already on screen; the camera is then disabled and re-enabled.
        m3DUICamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
        m3DUICamera.GetComponent<Camera>().enabled = false; m3DUICamera.GetComponent<Camera>().enabled = true;
    }

    public override void destroy()
    {
        // base.destroy runs first, then every widget is destroyed and its field nulled, so the
        // dialog can't be used again without a new createDialog.
        base.destroy();

        mOkButton.destroy();
        mOkButton = null;
        mOkCaption.destroy();
        mOkCaption = null;
        mScoreButton.destroy();
        mScoreButton = null;
        mScoreCaption.destroy();
        mScoreCaption = null;
        mRankButton.destroy();
        mRankButton = null;
        mRankCaption.destroy();
        mRankCaption = null;
        mNameButton.destroy();
        mNameButton = null;
        mNameCaption.destroy();
        mNameCaption = null;
        mKillsButton.destroy();
        mKillsButton = null;
        mKillsCaption.destroy();
        mKillsCaption = null;
        mDeathsButton.destroy();
        mDeathsButton = null;
        mDeathsCaption.destroy();
        mDeathsCaption = null;
        mRatioButton.destroy();
        mRatioButton = null;
        mRatioCaption.destroy();
        mRatioCaption = null;
        mHeadshotButton.destroy();
        mHeadshotButton = null;
        mHeadshotCaption.destroy();
        mHeadshotCaption = null;
        mGamePlayedButton.destroy();
        mGamePlayedButton = null;
        mGamePlayedCaption.destroy();
        mGamePlayedCaption = null;
        mCountryButton.destroy();
        mCountryButton = null;

        mAddFriendButton.destroy();
        mAddFriendButton = null;
        mAddFriendCaption.destroy();
        mAddFriendCaption = null;

        mJoinGameButton.destroy();
        mJoinGameButton = null;
        mJoinGameCaption.destroy();
        mJoinGameCaption = null;

        mReportButton.destroy();
        mReportButton = null;
        mReportCaption.destroy();
        mReportCaption = null;

        mRemoveFriendButton.destroy();
        mRemoveFriendButton = null;
        mRemoveFriendCaption.destroy();
        mRemoveFriendCaption = null;

        // Removes the name overlay that updateExternalPlayerInfo may have set with
        // MyUI.setPlayerLoginInfo.
        MyUI.clearPlayerLoginInfo();

        // Mirrors createDialog's camera setup and the constructor's activation of the UI soldier.
        m3DUICamera.GetComponent<Camera>().enabled = false;

        vp_Utility.Activate(MyUI.gUISoldierObj, false);
    }

    public override void updateWidgetsAlpha(bool aDecrease)
    {
        base.updateWidgetsAlpha(aDecrease);
        
        // Each call moves every widget one ALPHA_STEP in the chosen direction, so a fade takes
        // repeated calls; the flag stays at a fixed 0.3 alpha in both directions.
        if (aDecrease)
        {
            mOkButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mOkCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mScoreButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mScoreCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mRankButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mRankCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
            // Stat rows are faded only when they are visible, matching the hidden state set in
            // createDialog.
            if (!mIsFromFriendScreen)
            {
                mKillsButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mKillsCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mDeathsButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mDeathsCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mRatioButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mRatioCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mHeadshotButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mHeadshotCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mGamePlayedButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mGamePlayedCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
            }
            mNameButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mNameCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);          
            mCountryButton.setAlpha(0.3f);
            mAddFriendButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mAddFriendCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mJoinGameButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mJoinGameCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mRemoveFriendButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mRemoveFriendCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mReportButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mReportCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
            
        }
        else
        {
            mOkButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mOkCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
            mScoreButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mScoreCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
            mRankButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mRankCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
            if (!mIsFromFriendScreen)
            {
                mKillsButton.increaseAlpha(MyUIForm.ALPHA_STEP);
                mKillsCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
                mDeathsButton.increaseAlpha(MyUIForm.ALPHA_STEP);
                mDeathsCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
                mRatioButton.increaseAlpha(MyUIForm.ALPHA_STEP);
                mRatioCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
                mHeadshotButton.increaseAlpha(MyUIForm.ALPHA_STEP);
                mHeadshotCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
                mGamePlayedButton.increaseAlpha(MyUIForm.ALPHA_STEP);
                mGamePlayedCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
            }
            mNameButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mNameCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
            mCountryButton.setAlpha(0.3f);
            mAddFriendButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mAddFriendCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
            mJoinGameButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mJoinGameCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
            mRemoveFriendButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mRemoveFriendCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
            mReportButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mReportCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
        }
    }
    
    /// <summary>
    /// Sets an absolute alpha on every widget at once, with the same stat-row exclusion and fixed
    /// 0.3 flag alpha as updateWidgetsAlpha.
    /// </summary>
    public override void setWidgetsAlpha(float aPercentage)
    {
        base.setWidgetsAlpha(aPercentage);
        
        mOkButton.setAlpha(aPercentage);
        mOkCaption.setAlpha(aPercentage);
        mScoreButton.setAlpha(aPercentage);
        mScoreCaption.setAlpha(aPercentage);
        mRankButton.setAlpha(aPercentage);
        mRankCaption.setAlpha(aPercentage);
        if (!mIsFromFriendScreen)
        {
            mKillsButton.setAlpha(aPercentage);
            mKillsCaption.setAlpha(aPercentage);
            mDeathsButton.setAlpha(aPercentage);
            mDeathsCaption.setAlpha(aPercentage);
            mRatioButton.setAlpha(aPercentage);
            mRatioCaption.setAlpha(aPercentage);
            mHeadshotButton.setAlpha(aPercentage);
            mHeadshotCaption.setAlpha(aPercentage);
            mGamePlayedButton.setAlpha(aPercentage);
            mGamePlayedCaption.setAlpha(aPercentage);
        }
        mNameButton.setAlpha(aPercentage);
        mNameCaption.setAlpha(aPercentage);
        mCountryButton.setAlpha(0.3f);
        mAddFriendButton.setAlpha(aPercentage);
        mAddFriendCaption.setAlpha(aPercentage);
        mJoinGameButton.setAlpha(aPercentage);
        mJoinGameCaption.setAlpha(aPercentage);
        mRemoveFriendButton.setAlpha(aPercentage);
        mRemoveFriendCaption.setAlpha(aPercentage);
        mReportButton.setAlpha(aPercentage);
        mReportCaption.setAlpha(aPercentage);
    }

    /// <summary>
    /// Fills the score and rank rows and the name overlay from the context, or hides that whole
    /// block when there is no data.
    /// </summary>
    private void updateExternalPlayerInfo()
    {
        string name = mContext.playerName;
        int score = mContext.scoreMP;
        long rank = mContext.rankMP;

        // A score of 0 counts as no data: name, score and rank are all hidden even if a name is
        // present.
        if (name != null && score != 0)
        {
            // Concatenating with String.Empty turns the score into its decimal text, e.g. 1234
            // becomes "1234".
            mScoreCaption.text = String.Empty + score;
            mRankCaption.text = String.Format(LanguageManager.GetText("labelMPRank"), rank);
            // The rank text length changes with the real value, so the button is resized to the
            // new caption width.
            mRankButton.setSize(mRankCaption.width, mRankCaption.height);

            if (!String.IsNullOrEmpty(mContext.clan))
            {
                // A clan tag is prepended in brackets, e.g. clan "ABC" and name "Z" give "[ABC]
                // Z".
                name = "[" + mContext.clan + "] " + name;
            }

            // The overlay rect reuses the caption's position and size, with y negated, and the
            // caption itself is hidden so the name is drawn only once.
            MyUI.setPlayerLoginInfo("u", name, new Rect(mNameCaption.position.x, -mNameCaption.position.y, mNameCaption.width, mNameCaption.height));
            MyUI.showPlayerName();
            mNameCaption.hidden = true;
            mNameButton.hidden = true;            
        }
        else
        {
            // The score and rank buttons stay visible here but use the transparent sprite, so only
            // their captions need hiding.
            mNameButton.hidden = true;
            mNameCaption.hidden = true;
            mScoreCaption.hidden = true;
            mRankCaption.hidden = true;
        }
    }

    /// <summary>
    /// Maps each of the five buttons with a touch handler to a return code and closes the dialog
    /// with it; a sender matching none of them does nothing.
    /// </summary>
    private void onButtonUp(UIButton sender)
    {
        if (sender == mOkButton)
        {
            mParentForm.closeDialog(RETURN_OK);
        }
        else if (sender == mAddFriendButton)
        {
            mParentForm.closeDialog(RETURN_ACTION_ADD_FRIEND);
        }
        else if (sender == mJoinGameButton)
        {
            mParentForm.closeDialog(RETURN_ACTION_JOIN_GAME);
        }
        else if (sender == mRemoveFriendButton)
        {
            mParentForm.closeDialog(RETURN_ACTION_REMOVE_FRIEND);
        }
        else if (sender == mReportButton)
        {
            mParentForm.closeDialog(RETURN_ACTION_SEND_REPORT);
        }
    }

}
