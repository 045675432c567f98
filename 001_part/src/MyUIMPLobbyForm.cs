/*
 * Builds and runs the multiplayer lobby screen: player stats, online-player counts, a 3D soldier
 * preview and buttons that lead to other screens. createLayout makes every button and caption,
 * adds them to one absolute-layout panel, then positions several of them relative to that panel.
 * refreshLayout runs after it, because it uses widgets that only createLayout assigns. It sets up
 * the soldier camera, fills the stats and starts the timed updateGeneric refresh of server name,
 * counts and ping. showDialog and closeDialog lay an error or regions dialog over the dimmed,
 * disabled widgets. preDestroy stops the refresh, and destroy releases every widget and the
 * tutorial toolkit.
 */
using UnityEngine;
using System;

/// <summary>
/// Every widget it creates is a field, so updateWidgetsAlpha, setWidgetsAlpha and destroy each have
/// to list the widgets one by one.
/// </summary>
public class MyUIMPLobbyForm : MyUIForm
{
	/// <summary>
	/// Z depth passed to every UIButton.create call on this screen.
	/// </summary>
	private const int MAIN_Z = 10;

	private UIButton mCustomizeFaceButton = null;
	private UIButton mPlayButton = null;
	private UIButton mCustomizeButton = null;
	private UIButton mRemoveAdsButton = null;
    /// <summary>
    /// Created hidden in createLayout, and hidden and disabled again on each refreshLayout.
    /// </summary>
    private UIButton mPrivateButton = null;

	private UIButton mScoreButton = null;
	private UIButton mRankButton = null;
	private UIButton mNameButton = null;
	private UIButton mCountryButton = null;
	private UIButton mCountryHidden = null;
	private UIButton mPingButton = null;
	private UIButton mServerButton = null;
	private UIButton mRegionsButton = null;
 	private UIButton mDailyMatchButton = null;
	private UIButton mFriendsButton = null;
	private UIButton mRankingButton = null;
	private UIButton mWeaponButton = null;

	private UIButton mGamePlayedButton = null;
	private UIButton mKillsButton = null;
	private UIButton mDeathsButton = null;
	private UIButton mRatioButton = null;
	private UIButton mHeadshotButton = null;

	private UITextInstance mCustomizeFaceCaption = null;
	private UITextInstance mPlayCaption = null;
	private UITextInstance mCustomizeCaption = null;
	private UITextInstance mRemoveAdsCaption = null;
    private UITextInstance mPrivateCaption = null;

	private UITextInstance mScoreCaption = null;
	private UITextInstance mRankCaption = null;
	private UITextInstance mNameCaption = null;
	private UITextInstance mPingCaption = null;
	private UITextInstance mServerCaption = null;
	private UITextInstance mDailyMatchCaption = null;

	private UITextInstance mGamePlayedCaption = null;
	private UITextInstance mKillsCaption = null;
	private UITextInstance mDeathsCaption = null;
	private UITextInstance mRatioCaption = null;
	private UITextInstance mHeadshotCaption = null;

	/// <summary>
	/// Layout sizes are scaled by UI.UIScaleFactor and truncated by the int cast. With a factor of
	/// 1.5, ROW_SPACING is 45 and COLUMN_SPACING is 37 (37.5 truncated).
	/// </summary>
	private int ROW_SPACING = (int)(30f * UI.UIScaleFactor);
	private int COLUMN_SPACING = (int)(25f * UI.UIScaleFactor);
	private int FIRST_COLUMN_TOP = (int)(15f * UI.UIScaleFactor);
	private int FIRST_COLUMN_LEFT = (int)(30f * UI.UIScaleFactor);

	private int FIRST_COLUMN_TOP_COLOR_BUTTON = (int)(25f * UI.UIScaleFactor);

	private int SECOND_COLUMN_LEFT = (int)(410f * UI.UIScaleFactor);
	private int THIRD_COLUMN_LEFT = (int)(552f * UI.UIScaleFactor);

    /// <summary>
    /// Initial top of the Play button. createLayout later moves it with positionFromTopLeft.
    /// </summary>
    private int PLAY_BUTTON_TOP = (int)(400f * UI.UIScaleFactor);

	private UIVerticalPanel mVerticalPanel = null;

	/// <summary>
	/// Seconds before the first refresh in refreshLayout. The same value is passed as the rate to
	/// processUpdateGeneric when it is started and stopped.
	/// </summary>
	private const float ONLINE_PLAYERS_UPDATE_RATE = 0.20f;

	/// <summary>
	/// Tap-hint sprite drawn over the face button. It only appears after the error dialog for error
	/// id 17 is closed, and any button press hides it again.
	/// </summary>
	private UISprite mTapAnimation = null;

	/// <summary>
	/// Both objects are looked up by name once, in the constructor. GameObject.Find returns null
	/// when no active object has that name.
	/// </summary>
	private GameObject mSoldier = null;
	private GameObject m3DUICamera = null;

	/// <summary>
	/// Only one of these is set at a time, by showDialog. closeDialog checks the error dialog
	/// first, and updateGeneric treats either being non-null as a dialog being open.
	/// </summary>
	private MyUIRegionsDialog mRegionsDlg = null;
	private MyUIErrorDialog mErrorDlg = null;

	/// <summary>
	/// Loaded in the constructor and unloaded in destroy. It owns the tap-hint sprite.
	/// </summary>
	private UIToolkit mTutorialUiToolkit = null;

	/// <summary>
	/// Spinner characters shown in place of the server name while no server is connected. mNextChar
	/// is the index of the next one to show.
	/// </summary>
	private const string PROGRESS_SEQUENCE = "|/-\\";
	private int mNextChar = 0;

	/// <summary>
	/// Activates the shared UI soldier object (destroy deactivates it) and finds the soldier and 3D
	/// camera. The tutorial toolkit is looked up right after it is loaded, under the same name.
	/// </summary>
	public MyUIMPLobbyForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext)
	{
		vp_Utility.Activate(MyUI.gUISoldierObj, true);
		mSoldier = GameObject.Find("UISoldierHD");
		m3DUICamera = GameObject.Find("UI3DCamera");
		UI.loadUIToolkit("UIToolkit_tutorial");
		mTutorialUiToolkit = GameObject.Find("UIToolkit_tutorial").GetComponent<UIToolkit>();
	}

	public override void refreshLayout()
	{
		base.refreshLayout();
		GameManager.Manager.updateUISoldierWeapon(0, "UISoldierHD", mConfig.getPrimaryWeapon() + 1, mConfig.getPrimaryCamo());
		// A Depth clear flag clears only the depth buffer, so the soldier is drawn over the 2D UI
		// rendered before it. The orthographic size comes from config, and preDestroy resets it to
		// 5.
		m3DUICamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
		m3DUICamera.GetComponent<Camera>().orthographicSize = mConfig.getSoldierCameraSize();
		// onButtonUp disables this camera before navigating away, so it is switched off and back
		// on here so that it renders again each time the lobby is shown.
		m3DUICamera.GetComponent<Camera>().enabled = false;
		m3DUICamera.GetComponent<Camera>().enabled = true;

		// Clears any pending friend room each time the lobby is shown.
		GameManager.Manager.FriendRoomToJoin = null;

		// The private-match button stays hidden and disabled on every refresh, whatever state it
		// was left in.
		mPrivateButton.disabled = true;
		mPrivateButton.hidden = true;
		mPrivateCaption.hidden = true;

		// Needs mScoreCaption, mRankCaption and mNameCaption, so createLayout must already have
		// run.
		updateExternalPlayerInfo();

		///////////////////////////////////////////////////////
		// Checking header warning and show the info
		if(mContext != null && mContext.errorId != -1)
		{
			// Only the error id is copied into a fresh context. Since it is not -1, showDialog
			// opens the error dialog rather than the regions dialog.
			MyUIContext tWarningCtx = new MyUIContext();
			tWarningCtx.errorId = mContext.errorId;
			showDialog(tWarningCtx);
		}
		///////////////////////////////////////////////////////
		
		vp_Timer.In(ONLINE_PLAYERS_UPDATE_RATE, delegate() {
			processUpdateGeneric(true, ONLINE_PLAYERS_UPDATE_RATE);
		});
	}

	/// <summary>
	/// tButtonTop moves down the third column as each stat row is placed. Several widgets are
	/// created at 0,0 or at rough coordinates and then placed relative to the panel after
	/// endUpdates.
	/// </summary>
	public override void createLayout()
	{
		int tButtonTop = this.FIRST_COLUMN_TOP;
		int tButtonLeft = this.THIRD_COLUMN_LEFT;

		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;

		// Widgets are added between beginUpdates and endUpdates so the panel lays them out once,
		// in a single batch.
		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		mVerticalPanel.beginUpdates();

		/////////////////
		// Country

		mCountryButton = UIButton.create(mCountryUiToolkit, mConfig.mCountriesId[mConfig.mSelectedIndexCountry] + ".png", mConfig.mCountriesId[mConfig.mSelectedIndexCountry] + ".png", 0, 0, MAIN_Z);
		

		////////////////
		// ROW 1 - Customize Face

		mCustomizeFaceButton = UIButton.create(UI.firstToolkit, "photo_place_holder_small.png", "photo_place_holder_small_press.png", this.FIRST_COLUMN_LEFT, this.FIRST_COLUMN_TOP_COLOR_BUTTON, MAIN_Z);
		mCustomizeFaceButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mCustomizeFaceButton.onTouchUpInside += onButtonUp;
		mCustomizeFaceButton.userDataExtended = 5;
		

		////////////////
		// ROW 1.5 - Friends

		mFriendsButton = UIButton.create(UI.firstToolkit, "friends.png", "friends_press.png", this.FIRST_COLUMN_LEFT, (int)(this.FIRST_COLUMN_TOP_COLOR_BUTTON + 1.3f * mCustomizeFaceButton.height), MAIN_Z);
		mFriendsButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mFriendsButton.onTouchUpInside += onButtonUp;
		mFriendsButton.userData = 1;
		mFriendsButton.userDataExtended = 5;


		////////////////
		// ROW 1.6 - Ranking

		mRankingButton = UIButton.create(UI.firstToolkit, "leaderboards.png", "leaderboards_press.png", this.FIRST_COLUMN_LEFT, (int)(this.FIRST_COLUMN_TOP_COLOR_BUTTON + 2.6f * mCustomizeFaceButton.height), MAIN_Z);
		mRankingButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mRankingButton.onTouchUpInside += onButtonUp;
		mRankingButton.userData = 2;
		mRankingButton.userDataExtended = 5;
		

		 ////////////////
		// ROW 2 - playerName and stats

		mNameButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", tButtonLeft, tButtonTop, MAIN_Z);
		// The run of spaces reserves caption width, and the invisible button is sized to fit it.
		// updateExternalPlayerInfo reads this caption's position and size to place the name that
		// MyUI draws.
		mNameCaption = mTextCreator.addTextInstance("                                ", 0.0f, 0.0f, 0.85f, 9, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
		mNameCaption.parentUIObject = mNameButton;
		mNameCaption.positionFromTopLeft(0.0f, 0.0f);
		mNameButton.setSize(mNameCaption.width, mNameCaption.height);
		
		// Row steps are fractions of the name button height: 0.8 before score/rank, 0.9 before
		// kills, 0.5 between the stat rows and 1.3 after games played.
		tButtonTop += (int)(mNameButton.height * 0.8f);

		mScoreButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", tButtonLeft, tButtonTop, MAIN_Z);
		// "0000" fixes the caption's initial width. The rank button's x is derived from that
		// width, so rank always starts just past four digits.
		mScoreCaption = mTextCreator.addTextInstance("0000", 0, 0, 0.85f, 9, Color.yellow, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mScoreCaption.hidden = true;
		mScoreCaption.parentUIObject = mScoreButton;
		mScoreCaption.positionFromTopLeft(0.0f, 0.0f);
		mScoreButton.setSize(mScoreCaption.width, mScoreCaption.height);
		mScoreButton.hidden = true;
		
		// The rank button sits 15 scaled units to the right of the score caption and 5 scaled
		// units lower.
		mRankButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", (int)(tButtonLeft + mScoreCaption.width + 15f*UI.UIScaleFactor), (int)(tButtonTop+5f*UI.UIScaleFactor), MAIN_Z);
		mRankCaption = mTextCreator.addTextInstance(String.Format(LanguageManager.GetText("labelMPRank"), "0000000"), 0, 0, 0.65f, 9, Color.yellow, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mRankCaption.hidden = true;
		mRankCaption.parentUIObject = mRankButton;
		mRankCaption.positionFromTopLeft(0.0f, 0.0f);
		mRankButton.setSize(mRankCaption.width, mRankCaption.height);
		
		tButtonTop += (int)(mNameButton.height * 0.9f);

		mKillsButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", tButtonLeft, tButtonTop, MAIN_Z);
		mKillsButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mKillsCaption = mTextCreator.addTextInstance(String.Format(LanguageManager.GetText("labelKills"), GameManager.Manager.PlayerKillsStat), 0.0f, 0.0f, 0.65f, 9, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mKillsCaption.parentUIObject = mKillsButton;
		mKillsCaption.positionFromTopLeft(0.0f, 0.0f);
		mKillsButton.setSize(mKillsCaption.width, mKillsCaption.height);
		
		tButtonTop += (int)(mNameButton.height * 0.5f);

		mDeathsButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", tButtonLeft, tButtonTop, MAIN_Z);
		mDeathsButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mDeathsCaption = mTextCreator.addTextInstance(String.Format(LanguageManager.GetText("labelDeaths"), GameManager.Manager.PlayerDeathsStat), 0.0f, 0.0f, 0.65f, 9, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mDeathsCaption.parentUIObject = mDeathsButton;
		mDeathsCaption.positionFromTopLeft(0.0f, 0.0f);
		mDeathsButton.setSize(mDeathsCaption.width, mDeathsCaption.height);
		
		tButtonTop += (int)(mNameButton.height * 0.5f);

		mRatioButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", tButtonLeft, tButtonTop, MAIN_Z);
		mRatioButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		// The divisor is at least 1, so zero deaths gives no division by zero: 10 kills and 0
		// deaths show 10, and 10 kills and 4 deaths show 2.5.
		mRatioCaption = mTextCreator.addTextInstance(String.Format(LanguageManager.GetText("labelKDRatio"), ((float)GameManager.Manager.PlayerKillsStat / (float)Mathf.Max(1, GameManager.Manager.PlayerDeathsStat))), 0.0f, 0.0f, 0.65f, 9, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mRatioCaption.parentUIObject = mRatioButton;
		mRatioCaption.positionFromTopLeft(0.0f, 0.0f);
		mRatioButton.setSize(mRatioCaption.width, mRatioCaption.height);
		
		tButtonTop += (int)(mNameButton.height * 0.5f);

		mHeadshotButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", tButtonLeft, tButtonTop, MAIN_Z);
		mHeadshotButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mHeadshotCaption = mTextCreator.addTextInstance(String.Format(LanguageManager.GetText("labelHeadshot"), GameManager.Manager.PlayerHeadshotsStat), 0.0f, 0.0f, 0.65f, 9, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mHeadshotCaption.parentUIObject = mHeadshotButton;
		mHeadshotCaption.positionFromTopLeft(0.0f, 0.0f);
		mHeadshotButton.setSize(mHeadshotCaption.width, mHeadshotCaption.height);
		
		tButtonTop += (int)(mNameButton.height * 0.5f);

		mGamePlayedButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", tButtonLeft, tButtonTop, MAIN_Z);
		mGamePlayedButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mGamePlayedCaption = mTextCreator.addTextInstance(String.Format(LanguageManager.GetText("labelGamePlayed"), GameManager.Manager.getGPReyalp()), 0.0f, 0.0f, 0.65f, 9, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mGamePlayedCaption.parentUIObject = mGamePlayedButton;
		mGamePlayedCaption.positionFromTopLeft(0.0f, 0.0f);
		mGamePlayedButton.setSize(mGamePlayedCaption.width, mGamePlayedCaption.height);
		
		tButtonTop += (int)(mNameButton.height * 1.3f);

		////////////////
		// ROW 3 - Servers and Player Online

		mServerButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		// Initial text: server name, players in rooms, and players not in rooms. updateGeneric
		// keeps it current.
		mServerCaption = mTextCreator.addTextInstance(String.Format(LanguageManager.GetText("labelPlayerOnline"), GameManager.Manager.getConnectedServerString(), PhotonNetwork.countOfPlayersInRooms, (PhotonNetwork.countOfPlayers - PhotonNetwork.countOfPlayersInRooms)), 0, 0, 0.45f, 9, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mServerCaption.parentUIObject = mServerButton;
		mServerCaption.positionFromTopLeft(0.0f, 0.0f);
		mServerButton.setSize(mServerCaption.width, mServerCaption.height);

		mPingButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		// Ping caption, placed from the bottom-right after the panel is final.
		mPingCaption = mTextCreator.addTextInstance(String.Format(LanguageManager.GetText("labelServerPing"), GameManager.Manager.getConnectedServerPing()), 0, 0, 0.45f, 9, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mPingCaption.parentUIObject = mPingButton;
		mPingCaption.positionFromTopLeft(0.0f, 0.0f);
		mPingButton.setSize(mPingCaption.width, mPingCaption.height);

		mRegionsButton = UIButton.create(UI.firstToolkit, "server.png", "server_press.png", 0, 0, MAIN_Z);
		mRegionsButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mRegionsButton.onTouchUpInside += onButtonUp;

		// Update the line wrap width to the panel width minus the side margins
		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		mTextCreator.lineWrapWidth = mVerticalPanel.width - 2 * FIRST_COLUMN_LEFT;
		
		////////////////
		// ROW 4 - Weapon customization

		// for create button top
		tButtonTop += (int)mCountryButton.height + ROW_SPACING;

		// This x and y are only the starting point. positionFromBottomLeft moves the weapon button
		// after the panel is finalised.
		mWeaponButton = UIButton.create(UI.firstToolkit, "weapon_button.png", "weapon_button_press.png", (int)(this.FIRST_COLUMN_LEFT + mRankingButton.width + this.COLUMN_SPACING*5.5f), (int)(this.FIRST_COLUMN_TOP_COLOR_BUTTON + 3.9f * mCustomizeFaceButton.height), MAIN_Z);
		mWeaponButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mWeaponButton.onTouchUpInside += onButtonUp;
		mWeaponButton.userDataExtended = 4;


		////////////////
		// ROW 4 - Customize and Private

		mCustomizeButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", tButtonLeft, tButtonTop, MAIN_Z);
		mCustomizeButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mCustomizeButton.onTouchUpInside += onButtonUp;
		// Only the width is forced to BUTTON_WIDTH_DLG. The height stays at the sprite's own.
		mCustomizeButton.setSize(BUTTON_WIDTH_DLG, mCustomizeButton.height);
		mCustomizeCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnCustomize"), 0.0f, 0.0f, 0.65f, 9, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mCustomizeCaption.parentUIObject = mCustomizeButton;
		mCustomizeCaption.positionCenter();
		mCustomizeButton.userDataExtended = 1;

		
		// Private button goes one Customize-button height plus 18 scaled units lower.
		tButtonTop += (int)mCustomizeButton.height + (int)(18f * UI.UIScaleFactor);

		mPrivateButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", tButtonLeft, tButtonTop, MAIN_Z);
		mPrivateButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPrivateButton.onTouchUpInside += onButtonUp;
		mPrivateButton.setSize(BUTTON_WIDTH_DLG, mPrivateButton.height);
		mPrivateCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnPrivateMatch"), 0.0f, 0.0f, 0.45f, 9, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mPrivateCaption.parentUIObject = mPrivateButton;
		mPrivateCaption.positionCenter();
		mPrivateButton.userDataExtended = 1;
		// Created hidden. refreshLayout also disables it.
		mPrivateButton.hidden = true;
		mPrivateCaption.hidden = true;

		// This final tButtonTop only sets the Remove Ads button's starting y, which
		// positionFromBottom then replaces.
		tButtonTop += (int)mCountryButton.height + (int)(5f * UI.UIScaleFactor);

		////////////////
		// ROW 5 - Play

		mPlayButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", tButtonLeft, PLAY_BUTTON_TOP, MAIN_Z);
		mPlayButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPlayButton.onTouchUpInside += onButtonUp;
		mPlayButton.setSize(BUTTON_WIDTH_DLG, mPlayButton.height);
		mPlayCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnPlay"), 0.0f, 0.0f, 0.65f, 9, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mPlayCaption.parentUIObject = mPlayButton;
		mPlayCaption.positionCenter();
		mPlayButton.userDataExtended = 1;
		
		

		////////////////
		// ROW NN - In App

		mRemoveAdsButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", tButtonLeft, tButtonTop, MAIN_Z);
		mRemoveAdsButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mRemoveAdsButton.onTouchUpInside += onButtonUp;
		mRemoveAdsCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnDisableAds"), 0.0f, 0.0f, 0.65f, 9, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mRemoveAdsCaption.parentUIObject = mRemoveAdsButton;
		// The width is the caption width plus 50 unscaled units. It is set before positionCenter
		// so the caption centers in the final width.
		mRemoveAdsButton.setSize(mRemoveAdsCaption.width + 50f, mRemoveAdsButton.height);
		mRemoveAdsCaption.positionCenter();
		mRemoveAdsButton.userDataExtended = 1;

		mVerticalPanel.spacing = 0;
		// spacing 0 with AbsoluteLayout keeps the coordinates given above. setFramePosition places
		// the panel before the relative positioning below, which depends on the panel's final
		// size.
		mVerticalPanel.addChild(mCustomizeFaceButton, mFriendsButton, mRankingButton, mScoreButton, mRankButton, mNameButton, mCountryButton, mServerButton, mPingButton, mRegionsButton, mGamePlayedButton, mKillsButton, mDeathsButton, mRatioButton, mHeadshotButton, mWeaponButton, mCustomizeButton, mPrivateButton, mPlayButton, mRemoveAdsButton);
		mVerticalPanel.endUpdates();
		setFramePosition(mVerticalPanel);

		mServerButton.positionFromBottomRight(0.07f, 0.03f);
		// The regions icon is offset from the right by the server caption's share of the panel
		// width. With a server caption 200 wide and a panel 800 wide, 0.03 + 0.25 = 0.28.
		mRegionsButton.positionFromBottomRight(0.075f, 0.03f + mServerButton.width/mVerticalPanel.width);
		mPingButton.positionFromBottomRight(0.07f, 0.05f + mServerButton.width/mVerticalPanel.width);

		mCustomizeButton.positionFromTopLeft(0.62f, 0.6f);
		mPlayButton.positionFromTopLeft(0.77f, 0.6f);
		// Shrinks the flag to 1/1.3, about 77% of its sprite size, before anchoring it to the
		// bottom-left.
		mCountryButton.setSize(mCountryButton.width/1.3f, mCountryButton.height/1.3f);
		mCountryButton.positionFromBottomLeft(0.04f, 0.03f);
		mScoreCaption.positionFromTopLeft(0.0f, 0.0f);

		mRemoveAdsButton.positionFromBottom(-0.15f);

		mWeaponButton.positionFromBottomLeft(0.055f, 0.17f);

		// Remove Ads is hidden when any purchase other than the face exists, when in-app is
		// unsupported, or when isInAppFakey is true.
		if(GameManager.Manager.isAnyInAppPurchasedBesideFace() || !GameManager.Manager.isInAppSupported() || GameManager.Manager.isInAppFakey())
		{
			mRemoveAdsButton.hidden = true;
			mRemoveAdsCaption.hidden = true;
		}

		mTapAnimation = mTutorialUiToolkit.addSprite("thumb_tap1.png", 0, 0, 8);
		// 15 frames at 0.05 s each make a 0.75 s cycle. The touch frame is listed eight times, so
		// it holds for 0.4 s.
		mTapAnimation.addSpriteAnimation("touch", 0.05f, "thumb_tap1.png", "thumb_tap2.png", "thumb_tap3.png", "thumb_tap4.png", "thumb_tap5.png", "thumb_tap6.png", "thumb_tap7.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png", "thumb_tap8_touch.png");
		// Copies the face button's position so the hint sits on it. It stays hidden until
		// closeDialog shows it.
		mTapAnimation.position = new Vector3(mCustomizeFaceButton.position.x, mCustomizeFaceButton.position.y, mCustomizeFaceButton.position.z);
		mTapAnimation.hidden = true;

		MyUI.clearPlayerNameInfo();
		// Loads the multiplayer config and applies the soldier textures. This comes after all
		// widgets exist.
		loadConfig();

		MyUI.clearPlayerLoginInfo();
		
		// Only these buttons take part in navigation, and Play is the default action.
		fillActionableButtons(new UIObject[] { mBackButton, mCustomizeFaceButton, mFriendsButton, mRankingButton, mWeaponButton, mCustomizeButton, mPlayButton});
		setDefaultButton(mPlayButton);
	}

	/// <summary>
	/// Stops the repeating refresh started by refreshLayout, so updateGeneric no longer touches
	/// widgets that destroy releases next. It also restores the camera size refreshLayout changed.
	/// </summary>
	public override void preDestroy()
	{
		base.preDestroy();

		MyUI.hidePlayerLoginInfo();
		processUpdateGeneric(false, ONLINE_PLAYERS_UPDATE_RATE);

		m3DUICamera.GetComponent<Camera>().orthographicSize = 5f;

	}
	/// <summary>
	/// Releases the panel, the tutorial toolkit with its tap sprite, and each widget and caption,
	/// nulling every reference. It then deactivates the soldier the constructor activated.
	/// </summary>
	public override void destroy()
	{
		base.destroy();

		mVerticalPanel.destroy();
		mVerticalPanel = null;

		UI.unloadUIToolkit("UIToolkit_tutorial");
		mTutorialUiToolkit = null;

		// The animation is stopped and removed before the sprite itself is destroyed.
		mTapAnimation.stopSpriteAnimation("touch");
		mTapAnimation.destroyAnimation("touch");
		mTapAnimation.destroy();
		mTapAnimation = null;
		
		mFriendsButton.destroy();
		mFriendsButton = null;

		mRankingButton.destroy();
		mRankingButton = null;

		mCustomizeFaceButton.destroy();
		mCustomizeFaceButton = null;

		mScoreButton.destroy();				mScoreButton = null;
		mScoreCaption.destroy();			mScoreCaption = null;
		mRankButton.destroy();				mRankButton = null;
		mRankCaption.destroy();				mRankCaption = null;
		mNameButton.destroy();				mNameButton = null;
		mNameCaption.destroy();				mNameCaption = null;
		mCountryButton.destroy();mCountryButton = null;


		mWeaponButton.destroy();				mWeaponButton = null;
		
		////////////////
		// ROW 4 - Games Played

		mGamePlayedButton.destroy();	mGamePlayedButton = null;
		mGamePlayedCaption.destroy();	mGamePlayedCaption = null;

		////////////////
		// ROW 4 - Kills

		mKillsButton.destroy();			mKillsButton = null;
		mKillsCaption.destroy();		mKillsCaption = null;

		////////////////
		// ROW 4 - Deaths

		mDeathsButton.destroy();		mDeathsButton = null;
		mDeathsCaption.destroy();		mDeathsCaption = null;

		////////////////
		// ROW 4 - Ratio

		mRatioButton.destroy();			mRatioButton = null;
		mRatioCaption.destroy();		mRatioCaption = null;

		////////////////
		// ROW 4 - Head Shots

		mHeadshotButton.destroy();			mHeadshotButton = null;
		mHeadshotCaption.destroy();			mHeadshotCaption = null;

		////////////////
		// ROW 6 - Servers and Player Online

		mServerButton.destroy();		mServerButton = null;
		mServerCaption.destroy();		mServerCaption = null;
		mPingButton.destroy();			mPingButton = null;
		mPingCaption.destroy();			mPingCaption = null;
		mRegionsButton.destroy();		mRegionsButton = null;

		mCustomizeButton.destroy();		mCustomizeButton = null;
		mCustomizeCaption.destroy();	mCustomizeCaption = null;
		mPrivateButton.destroy();		mPrivateButton = null;
		mPrivateCaption.destroy();		mPrivateCaption = null;
		mPlayButton.destroy();			mPlayButton = null;
		mPlayCaption.destroy();			mPlayCaption = null;

		mRemoveAdsButton.destroy();		mRemoveAdsButton = null;
		mRemoveAdsCaption.destroy();	mRemoveAdsCaption = null;
		
		vp_Utility.Activate(MyUI.gUISoldierObj, false);

		// Asks Unity to free assets no longer referenced, such as the sprites of the widgets just
		// destroyed.
		Resources.UnloadUnusedAssets();
	}

	// Some widgets are not, MyUIForm can't do this for us
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		// Steps each widget's alpha by ALPHA_STEP for fade-out or fade-in.
		base.updateWidgetsAlpha(aDecrease);
	
		if (aDecrease)
		{
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			
			mFriendsButton.decreaseAlpha(ALPHA_STEP);
			mRankingButton.decreaseAlpha(ALPHA_STEP);
			mCustomizeFaceButton.decreaseAlpha(ALPHA_STEP);
			mScoreButton.decreaseAlpha(ALPHA_STEP);
			mScoreCaption.decreaseAlpha(ALPHA_STEP);
			mRankButton.decreaseAlpha(ALPHA_STEP);
			mRankCaption.decreaseAlpha(ALPHA_STEP);
			mNameButton.decreaseAlpha(ALPHA_STEP);
			mNameCaption.decreaseAlpha(ALPHA_STEP);
			
			mCountryButton.decreaseAlpha(ALPHA_STEP);

			mWeaponButton.decreaseAlpha(ALPHA_STEP);

			mGamePlayedButton.decreaseAlpha(ALPHA_STEP);
			mGamePlayedCaption.decreaseAlpha(ALPHA_STEP);

			mKillsButton.decreaseAlpha(ALPHA_STEP);
			mKillsCaption.decreaseAlpha(ALPHA_STEP);

			mDeathsButton.decreaseAlpha(ALPHA_STEP);
			mDeathsCaption.decreaseAlpha(ALPHA_STEP);

			mRatioButton.decreaseAlpha(ALPHA_STEP);
			mRatioCaption.decreaseAlpha(ALPHA_STEP);

			mHeadshotButton.decreaseAlpha(ALPHA_STEP);
			mHeadshotCaption.decreaseAlpha(ALPHA_STEP);

			mRegionsButton.decreaseAlpha(ALPHA_STEP);
			mServerButton.decreaseAlpha(ALPHA_STEP);
			mServerCaption.decreaseAlpha(ALPHA_STEP);
			mPingButton.decreaseAlpha(ALPHA_STEP);
			mPingCaption.decreaseAlpha(ALPHA_STEP);

			mCustomizeButton.decreaseAlpha(ALPHA_STEP);
			mCustomizeCaption.decreaseAlpha(ALPHA_STEP);

			mRemoveAdsButton.decreaseAlpha(ALPHA_STEP);
			mRemoveAdsCaption.decreaseAlpha(ALPHA_STEP);

			mPlayButton.decreaseAlpha(ALPHA_STEP);
			mPlayCaption.decreaseAlpha(ALPHA_STEP);
		}
		else
		{
			mVerticalPanel.increaseAlpha(ALPHA_STEP);

			mFriendsButton.increaseAlpha(ALPHA_STEP);
			mRankingButton.increaseAlpha(ALPHA_STEP);
			mCustomizeFaceButton.increaseAlpha(ALPHA_STEP);
			mScoreButton.increaseAlpha(ALPHA_STEP);
			mScoreCaption.increaseAlpha(ALPHA_STEP);
			mRankButton.increaseAlpha(ALPHA_STEP);
			mRankCaption.increaseAlpha(ALPHA_STEP);
			mNameButton.increaseAlpha(ALPHA_STEP);
			mNameCaption.increaseAlpha(ALPHA_STEP);

			// The flag is never faded in. It jumps straight to 0.3, so it stays dim whatever the
			// other widgets do.
			mCountryButton.setAlpha(0.3f);

			mWeaponButton.increaseAlpha(ALPHA_STEP);

			mGamePlayedButton.increaseAlpha(ALPHA_STEP);
			mGamePlayedCaption.increaseAlpha(ALPHA_STEP);

			mKillsButton.increaseAlpha(ALPHA_STEP);
			mKillsCaption.increaseAlpha(ALPHA_STEP);

			mDeathsButton.increaseAlpha(ALPHA_STEP);
			mDeathsCaption.increaseAlpha(ALPHA_STEP);

			mRatioButton.increaseAlpha(ALPHA_STEP);
			mRatioCaption.increaseAlpha(ALPHA_STEP);

			mHeadshotButton.increaseAlpha(ALPHA_STEP);
			mHeadshotCaption.increaseAlpha(ALPHA_STEP);

			mRegionsButton.increaseAlpha(ALPHA_STEP);
			mServerButton.increaseAlpha(ALPHA_STEP);
			mServerCaption.increaseAlpha(ALPHA_STEP);
			mPingButton.increaseAlpha(ALPHA_STEP);
			mPingCaption.increaseAlpha(ALPHA_STEP);

			mCustomizeButton.increaseAlpha(ALPHA_STEP);
			mCustomizeCaption.increaseAlpha(ALPHA_STEP);

			mRemoveAdsButton.increaseAlpha(ALPHA_STEP);
			mRemoveAdsCaption.increaseAlpha(ALPHA_STEP);

			mPlayButton.increaseAlpha(ALPHA_STEP);
			mPlayCaption.increaseAlpha(ALPHA_STEP);
		}
	}

	/// <summary>
	/// Sets every widget to the same alpha, for example 0.15 when a dialog opens and 1.0 when it
	/// closes.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		
		mVerticalPanel.setAlpha(aPercentage);
		
		mFriendsButton.setAlpha(aPercentage);
		mRankingButton.setAlpha(aPercentage);
		mCustomizeFaceButton.setAlpha(aPercentage);
		mScoreButton.setAlpha(aPercentage);
		mScoreCaption.setAlpha(aPercentage);
		mRankButton.setAlpha(aPercentage);
		mRankCaption.setAlpha(aPercentage);
		mNameButton.setAlpha(aPercentage);
		mNameCaption.setAlpha(aPercentage);

		mWeaponButton.setAlpha(aPercentage);

		mGamePlayedButton.setAlpha(aPercentage);
		mGamePlayedCaption.setAlpha(aPercentage);

		mKillsButton.setAlpha(aPercentage);
		mKillsCaption.setAlpha(aPercentage);

		mDeathsButton.setAlpha(aPercentage);
		mDeathsCaption.setAlpha(aPercentage);

		mRatioButton.setAlpha(aPercentage);
		mRatioCaption.setAlpha(aPercentage);

		mHeadshotButton.setAlpha(aPercentage);
		mHeadshotCaption.setAlpha(aPercentage);

		mRegionsButton.setAlpha(aPercentage);
		mServerButton.setAlpha(aPercentage);
		mServerCaption.setAlpha(aPercentage);
		mPingButton.setAlpha(aPercentage);
		mPingCaption.setAlpha(aPercentage);

		mCustomizeButton.setAlpha(aPercentage);
		mCustomizeCaption.setAlpha(aPercentage);

		mRemoveAdsButton.setAlpha(aPercentage);
		mRemoveAdsCaption.setAlpha(aPercentage);

		mPlayButton.setAlpha(aPercentage);
		mPlayCaption.setAlpha(aPercentage);

		// The flag is set last and always to 0.3, overriding aPercentage.
		mCountryButton.setAlpha(0.3f);
	}

	/// <summary>
	/// Does nothing until createLayout has made the panel or after destroy has cleared it.
	/// Navigation is pushed and the widgets are dimmed to 0.15 and disabled before the dialog is
	/// built.
	/// </summary>
	public override void showDialog(MyUIContext aCtx)
	{
		if (mVerticalPanel != null)
		{
			pushNavigation();
			setWidgetsAlpha(0.15f);
			udpateWidgetsState(true);

			// Any errorId other than -1 opens the error dialog. Its OK button becomes the only
			// actionable button and both the default and negative choice. A context whose errorId
			// is -1 opens the regions dialog.
			if(aCtx.errorId != -1)
			{
				mErrorDlg = new MyUIErrorDialog(this, aCtx);
				mErrorDlg.createDialog();
				fillActionableButtons(new UIObject[] { mErrorDlg.mOkButton });
				setDefaultButton(mErrorDlg.mOkButton);
				setDefaultNegativeButton(mErrorDlg.mOkButton);
			}
			else
			{
				mRegionsDlg = new MyUIRegionsDialog(this, aCtx);
				mRegionsDlg.createDialog();
			}

			setFocus();
		}
	}

	/// <summary>
	/// The error dialog is checked first, and its branch also pops navigation and refocuses. Both
	/// branches restore full alpha and re-enable the buttons.
	/// </summary>
	public override void closeDialog(int aReturnCode)
	{
		if (mErrorDlg != null)
		{	
			mErrorDlg.destroy();
			mErrorDlg = null;
			setWidgetsAlpha(1.0f);
			udpateWidgetsState(false);
			
			popNavigation();
			setFocus();	
			
			// Checks the form's own context rather than the closed dialog's. For error id 17 it
			// records mAdWarningDone, saves settings and starts the tap hint over the face button.
			if(mContext != null && (mContext.errorId == 17))
			{
				mConfig.mAdWarningDone = true;
				mConfig.saveGameSettingsConfig1();
								
				mTapAnimation.hidden = false;
				mTapAnimation.playSpriteAnimation("touch", 50);
			}	
		}
		else if (mRegionsDlg != null)
		{
			mRegionsDlg.destroy();
			mRegionsDlg = null;
			setWidgetsAlpha(1.0f);
			udpateWidgetsState(false);
		}
	}
	
	/// <summary>
	/// true disables the listed buttons and hides the login/name overlay. false re-enables them and
	/// shows the name. Play may be re-enabled without a server, but the next updateGeneric tick
	/// disables it again.
	/// </summary>
	private void udpateWidgetsState(bool aForceHide)
	{
		mBackButton.disabled = aForceHide;
		mFriendsButton.disabled = aForceHide;
		mRankingButton.disabled = aForceHide;
		mCustomizeFaceButton.disabled = aForceHide;
		mPlayButton.disabled = aForceHide;
		mWeaponButton.disabled = aForceHide;
		mCustomizeButton.disabled = aForceHide;
		mRemoveAdsButton.disabled = aForceHide;
		mRegionsButton.disabled = aForceHide;

		if(aForceHide)
		{
			MyUI.hidePlayerLoginInfo();
		}
		else
		{
			MyUI.showPlayerName();
		}
	}

	/// <summary>
	/// Runs repeatedly while the refresh started in refreshLayout is active. With 120 players, 90
	/// of them in rooms and at least one room, it shows 90 in rooms and 30 in the lobby. With no
	/// rooms it shows 0 and 120.
	/// </summary>
	public override void updateGeneric()
	{
		int tPlayersInRoom = PhotonNetwork.countOfRooms > 0 ? PhotonNetwork.countOfPlayersInRooms : 0;
		int tPlayersInLobby = (PhotonNetwork.countOfPlayers - tPlayersInRoom);
		
		string tServerName = GameManager.Manager.getConnectedServerString();
		// "NONE" is the string getConnectedServerString returns when there is no connection, so
		// the placeholders and a disabled Play are shown.
		if (tServerName.Equals("NONE"))
		{
			// While no server is connected the first slot shows a spinner character instead of the
			// server name. mNextChar walks through PROGRESS_SEQUENCE and wraps at its end.
			mServerCaption.text = String.Format(LanguageManager.GetText("labelPlayerOnline"), PROGRESS_SEQUENCE[mNextChar++], "---", "---");
			mPingCaption.text = String.Format(LanguageManager.GetText("labelServerPing"), "---");
			// Wraps after the fourth character. Successive ticks show |, /, -, \ and then | again.
			if (mNextChar >= PROGRESS_SEQUENCE.Length)
			{
				mNextChar = 0;
			}
			
			// Leaves Play alone while a dialog is open, so the dialog's 0.15 dimming and disabled
			// state are not overwritten.
			if (mRegionsDlg == null && mErrorDlg == null)
			{
				mPlayButton.disabled = true;
				mPlayButton.setAlpha(0.3f);
				mPlayCaption.setAlpha(0.3f);
			}
		}
		else
		{
			mServerCaption.text = String.Format(LanguageManager.GetText("labelPlayerOnline"), tServerName, tPlayersInRoom, tPlayersInLobby);
			mPingCaption.text = String.Format(LanguageManager.GetText("labelServerPing"), GameManager.Manager.getConnectedServerPing());
			
			if (mRegionsDlg == null && mErrorDlg == null)
			{
				mPlayButton.disabled = false;
				mPlayButton.setAlpha(1.0f);
				mPlayCaption.setAlpha(1.0f);	
			}
		}	
	}
	
	/// <summary>
	/// Ignored until mFormIsReady is set. Most branches clear that flag and turn off the 3D camera
	/// before navigating, so further taps are ignored while the screen changes.
	/// </summary>
	private void onButtonUp(UIButton sender)
	{
		if (!mFormIsReady)
		{
			return;
		}

		if(sender != null)
		{
			// Any pressed button dismisses the tap hint.
			mTapAnimation.stopSpriteAnimation ("touch");
			mTapAnimation.hidden = true;
		}
		
		if (sender == mBackButton)
		{
			mFormIsReady = false;
			m3DUICamera.GetComponent<Camera>().enabled = false;

			// Disconnects and shuts down the manager, then saves config before returning to the
			// main screen.
			GameManager.Manager.disconnectFromMPServer();
			GameManager.Manager.Shutdown();

			saveConfig();
			navigateBack(MyUI.SCREEN_MAIN, null);
		}
		else if (sender == mCustomizeFaceButton)
		{
			mFormIsReady = false;
			m3DUICamera.GetComponent<Camera>().enabled = false;

			navigateTo(MyUI.SCREEN_MPCUSTOMIZE_PHOTO, null);
		}
		else if (sender == mPlayButton)
		{
			mFormIsReady = false;
			m3DUICamera.GetComponent<Camera>().enabled = false;

			// Checking if the device is allowed to play the game
			if(GameManager.Manager.IsAllowedDevice())
			{
				navigateTo(MyUI.SCREEN_MPMATCH_CREATE, null);
			}
			else
			{
				GameManager.Manager.disconnectFromMPServer();
				saveConfig();
				MyUIContext tBackCtx = new MyUIContext();
				tBackCtx.errorId = 7;
				navigateBack(MyUI.SCREEN_MAIN, tBackCtx);
			}
		}
		else if (sender == mWeaponButton)
		{
			mFormIsReady = false;
			m3DUICamera.GetComponent<Camera>().enabled = false;

			navigateTo(MyUI.SCREEN_MPWEAPONS, null);
		}
		else if (sender == mFriendsButton)
		{
			mFormIsReady = false;
			m3DUICamera.GetComponent<Camera>().enabled = false;

			navigateTo(MyUI.SCREEN_MPFRIENDS, null);
		}
		else if (sender == mRankingButton)
		{
			mFormIsReady = false;
			m3DUICamera.GetComponent<Camera>().enabled = false;
			 
			navigateTo(MyUI.SCREEN_RANKING, null);
		}
		else if (sender == mCustomizeButton)
		{
			// Without in-app support the form stays ready and shows the dialog for error id 13
			// instead of navigating.
			if(GameManager.Manager.isInAppSupported())
			{
				mFormIsReady = false;
				m3DUICamera.GetComponent<Camera>().enabled = false;

				navigateTo(MyUI.SCREEN_SOLDIER, null);
			}
			else
			{
				MyUIContext tCtx = new MyUIContext();
				tCtx.errorId = 13;
				showDialog(tCtx);
			}
		}
		else if (sender == mRemoveAdsButton)
		{
			mFormIsReady = false;
			// The caption changes to the purchasing text and further taps are blocked while
			// purchaseInApp runs.
			mRemoveAdsCaption.text = LanguageManager.GetText("btnPurchasing");
			GameManager.Manager.purchaseInApp("quavovex.inapp.removeads");
		}
		else if (sender == mRegionsButton)
		{
			// A new context opens the regions dialog through showDialog.
			MyUIContext tCtx = new MyUIContext();
			showDialog(tCtx);
		}
	}

	//Fill the details of Player in the UITextInstance
	private void updateExternalPlayerInfo()
	{
		string name = GameManager.Manager.PlayerName;
		int score = GameManager.Manager.getEroceReyalp();

		GameManager.debugLog("updateExternalPlayerInfo(): playerName = " + name);
		
		// Score and rank appear only when a name exists and the score is non-zero. Otherwise all
		// four name and stat widgets stay hidden.
		if(name != null && score != 0)
		{
			mScoreCaption.text = "" + score;
			mScoreCaption.hidden = false;
			mRankCaption.text = String.Format(LanguageManager.GetText("labelMPRank"), GameManager.Manager.PlayerRank);
			mRankCaption.hidden = false;
			mRankButton.setSize(mRankCaption.width, mRankCaption.height);

			if(!String.IsNullOrEmpty(mConfig.mClan))
			{
				// A non-empty clan is prefixed in brackets: clan AB and name N become "[AB] N".
				name = "[" + mConfig.mClan + "] " + name;
			}
			// The name is drawn by MyUI inside the caption's rectangle, with y negated, and the
			// lobby's own name caption and button are hidden.
			MyUI.setPlayerLoginInfo("u", name, new Rect(mNameCaption.position.x, -(mNameCaption.position.y), mNameCaption.width, mNameCaption.height));
			MyUI.showPlayerName();
			mNameCaption.hidden = true;
			mNameButton.hidden = true;
		}
		else
		{
			mNameButton.hidden = true;
			mNameCaption.hidden = true;
			mScoreCaption.hidden = true;
			mRankCaption.hidden = true;
		}
	}

	/// <summary>
	/// Applies soldier textures from the body colour, head and head colour indices that mConfig
	/// currently holds.
	/// </summary>
	private void setDefault() {
		mConfig.setSoldierTexture(0, mSoldier, "PhotoNetwork", mConfig.mSelectedBodyColorIndex, mConfig.mSelectedHeadIndex, mConfig.mSelectedHeadColorIndex);
	}
	
	/// <summary>
	/// Saves both multiplayer config parts. It is called before leaving through Back or a device
	/// refusal.
	/// </summary>
	private void saveConfig()
	{
		mConfig.saveMultiplayerConfig ();
		mConfig.saveMultiplayerConfig1 ();
	}

	/// <summary>
	/// The second part is loaded only when the first loads successfully. On failure setDefault
	/// applies the textures from whatever indices mConfig already holds.
	/// </summary>
	private void loadConfig()
	{
		if (mConfig.loadMultiplayerConfig())
		{
			mConfig.loadMultiplayerConfig1();
			mConfig.setSoldierTexture(0, mSoldier, "PhotoNetwork", mConfig.mSelectedBodyColorIndex, mConfig.mSelectedHeadIndex, mConfig.mSelectedHeadColorIndex);
		}
		else
		{
			setDefault();
		}
	}
}
