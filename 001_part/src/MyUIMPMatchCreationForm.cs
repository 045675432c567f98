/*
 * Drives the multiplayer match screen. It shows up to eight joined members in a two-column grid,
 * along with a title, a player count, a countdown, Vote and Random buttons and spectator tips. The
 * constructor hooks the form to the static GameManager match events, and destroy unhooks them.
 * Each handler changes widget visibility, the shared counters mPlayerCount and mIsSpectator, and
 * the navigation focus. Once voting completes, updateGeneric moves a highlight across the occupied
 * slots with a widening interval until it stops on one member. That member's level and game mode
 * are then written into GameManager. Any failure event routes through showError, which empties the
 * grid and turns the title into the error message.
 */
using System;
using UnityEngine;

public class MyUIMPMatchCreationForm : MyUIForm
{
	private UIButton mTitleButton;

	private UIButton mPlayerCountButton;

	private UIButton mVoteButton;

	private UIButton mRandomButton;

	private UIButton mCounterButton;

	private UIButton mSpectatorButton;

	private UITextInstance mLabelTitle;

	private UITextInstance mLabelPlayerCount;

	private UITextInstance mVoteCaption;

	private UITextInstance mRandomCaption;

	private UITextInstance mCounterCaption;

	private UITextInstance mSpectatorLabel;

	private UIVerticalPanel mVerticalPanel;

	private UISprite mLoadingAnim;

	/// <summary>
	/// The layout offsets are instance fields because they scale by UI.UIScaleFactor at
	/// construction. For example, at scale 1.5 FIRST_COLUMN_LEFT becomes (int)63 and
	/// SECOND_COLUMN_LEFT becomes 750.
	/// </summary>
	private int FIRST_COLUMN_LEFT = (int)(42f * UI.UIScaleFactor);

	private int SECOND_COLUMN_LEFT = (int)(500f * UI.UIScaleFactor);

	private int OK_BUTTON_TOP = (int)(425f * UI.UIScaleFactor);

	private int PLAYER_COUNT_LEFT = (int)(845f * UI.UIScaleFactor);

	private int COUNTER_LEFT = (int)(820f * UI.UIScaleFactor);

	private int FIRST_COLUMN_TOP = (int)(20f * UI.UIScaleFactor);

	private int ROW_SPACING = (int)(12f * UI.UIScaleFactor);

	private int COLUMN_SPACING = (int)(32f * UI.UIScaleFactor);

	/// <summary>
	/// The array has a fixed eight slots, filled in createLayout. An even index goes in the left
	/// column and an odd index in the right. The same figure 8 is the count denominator outside
	/// selection mode.
	/// </summary>
	private MyUIPlayerItem[] mPlayersItem = new MyUIPlayerItem[8];

	private const int MAIN_Z = 7;

	private const float PLAYER_FADE_BG = 0.5f;

	/// <summary>
	/// processUpdateGeneric receives this rate, and updateGeneric advances its local counter by the
	/// same 0.01 per call. updateGeneric also uses the literals 0.02 and 1 as its step and its stop
	/// value.
	/// </summary>
	private const float GAME_SELECTION_UPDATE_RATE = 0.01f;

	private const float GAME_SELECTION_STOPPING_SPEED = 0.02f;

	private const float GAME_SELECTION_STOP_VALUE = 1f;

	/// <summary>
	/// Holds the range passed to onMatchVotingCompleted. Once the interval reaches 0.2, each step
	/// grows by 0.02 times this value, so larger values make the highlight settle sooner.
	/// </summary>
	private float mGameSelectionMultiplier;

	/// <summary>
	/// The wait between two highlight moves. It grows after every move, and selection finishes once
	/// it reaches 1.
	/// </summary>
	private float mGameSelectionCounter;

	/// <summary>
	/// Counts up by 0.01 per updateGeneric call. Reset to 0 each time the highlight moves.
	/// </summary>
	private float mGameSelectionLocalCounter;

	/// <summary>
	/// Index of the slot highlighted during selection. It wraps back to 0 after mPlayerCount - 1.
	/// </summary>
	private int mGameCurrentSelectedIndex;

	/// <summary>
	/// Incremented in onMatchJoined, decremented in onMatchLeft and zeroed in showError. It bounds
	/// the selection cycle, which therefore only visits slots 0 to mPlayerCount - 1.
	/// </summary>
	private int mPlayerCount;

	/// <summary>
	/// Set by onMatchOfficiallyJoined and cleared by onMatchWaitingToStart. onMatchJoined uses it
	/// to choose between the spectator and waiting titles when no matchmaking phase applies.
	/// </summary>
	private bool mIsSpectator;

	/// <summary>
	/// Set once voting completes. From then on, closeDialog disables every slot button so no
	/// further profile can be opened.
	/// </summary>
	private bool mProfileViewForbidden;

	/// <summary>
	/// True only when the form opens with a context whose match is not running. It hides the back
	/// button and makes the count show room size instead of 8.
	/// </summary>
	private bool mSelectionMode;

	/// <summary>
	/// The slot that was highlighted when a profile dialog opened. closeDialog makes it the default
	/// button again.
	/// </summary>
	private MyUIPlayerItem mPlayerSelected;

	private MyUIProfileDialog mProfileDialog;

	/// <summary>
	/// Subscribes sixteen handlers to static GameManager events, and destroy removes the same
	/// sixteen. Until destroy runs, those static delegates keep this form reachable and keep
	/// invoking it.
	/// </summary>
	public MyUIMPMatchCreationForm(short aScreenId, MyUIContext aContext)
		: base(aScreenId, aContext)
	{
		GameManager.On_MP_Network_Init_Completed += onNetworkInitCompleted;
		GameManager.On_MP_Match_Joined += onMatchJoined;
		GameManager.On_MP_Match_Left += onMatchLeft;
		GameManager.On_MP_Match_FailedToJoin += onMatchFailedToJoin;
		GameManager.On_MP_Match_FailedToJoin_NoAvailablePlayer += onMatchFailedToJoinNoPlayer;
		GameManager.On_MP_Match_FailedToJoin_Many += onMatchFailedToJoinMany;
		GameManager.On_MP_Match_OfficiallyJoined += onMatchOfficiallyJoined;
		GameManager.On_MP_Match_Begin_Load += onMatchLoadBegin;
		GameManager.On_MP_Match_Waiting_To_Begin += onMatchWaitingToStart;
		GameManager.On_MP_Match_Waiting_Time_Notify += onMatchWaitingTimeNotify;
		GameManager.On_MP_Match_Waiting_Time_Notify_Start += onMatchWaitingTimeNotifyStart;
		GameManager.On_MP_Match_Waiting_Time_Notify_End += onMatchWaitingTimeNotifyEnd;
		GameManager.On_MP_Match_FailedToRematch_NoAvailablePlayer += onRematchNoPlayer;
		GameManager.On_MP_Match_Voting_Completed += onMatchVotingCompleted;
		GameManager.On_MP_Match_Selection_Completed += onMatchSelectionCompleted;
		GameManager.On_MP_Player_Become_HotJoin += onSpectatorBecomeHotJoin;
	}

	/// <summary>
	/// A null context means a fresh match search, so the launch event fires, and only if it has
	/// subscribers. Both flags are set on every refresh.
	/// </summary>
	public override void refreshLayout()
	{
		base.refreshLayout();
		if (mContext == null && GameManager.On_MP_Match_Launch != null)
		{
			GameManager.On_MP_Match_Launch();
		}
		GameManager.Manager.gameMPReadyForStartMatchSequence = true;
		MyUIPlayerItem.HiddenMode = false;
	}

	/// <summary>
	/// Builds every widget, then chooses one of three start states from mContext. With no context
	/// the spinner plays while joining. With a running match the spinner and title are hidden and
	/// members are broadcast. Otherwise the form enters selection mode.
	/// </summary>
	public override void createLayout()
	{
		int rowTop = FIRST_COLUMN_TOP;
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;
		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		// A hidden frame button serves only to measure the frame width, and it is destroyed once
		// the panel is placed.
		UIButton frameTemplate = UIButton.create(UI.firstToolkit, "frame.png", "frame.png", 0, 0);
		frameTemplate.hidden = true;
		MyUIForm.mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		// Labels wrap at the frame width minus a left margin on both sides. For example, with a
		// 900 wide frame and a margin of 42 they wrap at 816.
		MyUIForm.mTextCreator.lineWrapWidth = frameTemplate.width - 2 * FIRST_COLUMN_LEFT;
		mPlayerCountButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", PLAYER_COUNT_LEFT, OK_BUTTON_TOP, MAIN_Z);
		mLabelPlayerCount = MyUIForm.mTextCreator.addTextInstance(getPlayerCountString(), 0f, 0f, 0.85f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		mLabelPlayerCount.parentUIObject = mPlayerCountButton;
		mLabelPlayerCount.positionFromTop(0f);
		// Sizing the button to its label makes its box follow the text.
		mPlayerCountButton.setSize(mLabelPlayerCount.width, mLabelPlayerCount.height);
		mTitleButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, FIRST_COLUMN_TOP, MAIN_Z);
		mLabelTitle = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelMatchConnecting"), 0f, 0f, 0.85f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		mLabelTitle.parentUIObject = mTitleButton;
		mLabelTitle.positionFromTop(0f);
		mTitleButton.setSize(frameTemplate.width - 2 * FIRST_COLUMN_LEFT, mLabelTitle.height);
		mCounterButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", COUNTER_LEFT, FIRST_COLUMN_TOP, MAIN_Z);
		mCounterCaption = MyUIForm.mTextCreator.addTextInstance("0:000", 0f, 0f, 0.85f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		mCounterCaption.parentUIObject = mCounterButton;
		mCounterCaption.positionFromTop(0f);
		mCounterButton.setSize(mCounterCaption.width, mCounterCaption.height);
		// The title and the countdown share FIRST_COLUMN_TOP, so the first player row starts one
		// counter height plus ROW_SPACING below them.
		rowTop += (int)mCounterButton.height + ROW_SPACING;
		mCounterButton.hidden = true;
		mCounterCaption.hidden = true;
		mSpectatorButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, OK_BUTTON_TOP + 5, MAIN_Z);
		mSpectatorLabel = MyUIForm.mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelSpectatorTips"), 30), 0f, 0f, 0.65f, 6, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
		mSpectatorLabel.parentUIObject = mSpectatorButton;
		mSpectatorLabel.positionFromTopLeft(0f, 0f);
		mSpectatorButton.setSize(mSpectatorLabel.width, mSpectatorLabel.height);
		mSpectatorButton.hidden = true;
		mSpectatorLabel.hidden = true;
		mLoadingAnim = UI.firstToolkit.addSprite("anim1.png", 0, 0, 1);
		// Slots are laid out in pairs. Slot 0 goes left and slot 1 right on the same rowTop, then
		// rowTop advances. Slots 2 and 3 fill the next row, so eight slots take four rows.
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			bool leftColumn = i % 2 == 0;
			float left = (leftColumn ? FIRST_COLUMN_LEFT : SECOND_COLUMN_LEFT);
			// The seventh flag is true under the same condition that later sets selection mode: a
			// context exists and its match is not running.
			mPlayersItem[i] = new MyUIPlayerItem(this, false, true, true, false, false, false, mContext != null && !mContext.matchRunning, false);
			mPlayersItem[i].create(left, (int)frameTemplate.width, rowTop, MAIN_Z);
			if (!leftColumn)
			{
				rowTop += (int)mPlayersItem[i].mPlayersButton.height + ROW_SPACING;
			}
		}
		// Splits the frame width left over after two buttons into three equal gaps. With a width
		// of 900 and CUSTOMIZED_TEXT_WIDTH 200 the gap is 166.67, so Random sits at 166 and Vote
		// at 533.
		float buttonGap = (frameTemplate.width - CUSTOMIZED_TEXT_WIDTH * 2f) / 3f;
		mRandomButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", (int)buttonGap, OK_BUTTON_TOP - (int)(10f * UI.UIScaleFactor), MAIN_Z);
		mRandomButton.onTouchUpInside += onButtonUp;
		mRandomCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnRandom"), 0f, 0f, 0.65f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mRandomCaption.parentUIObject = mRandomButton;
		mRandomCaption.positionCenter();
		mRandomButton.setSize(CUSTOMIZED_TEXT_WIDTH, mRandomButton.height);
		mRandomCaption.hidden = true;
		mRandomButton.hidden = true;
		mRandomButton.userDataExtended = 1;
		mVoteButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", (int)(buttonGap * 2f + CUSTOMIZED_TEXT_WIDTH), OK_BUTTON_TOP - (int)(10f * UI.UIScaleFactor), MAIN_Z);
		mVoteButton.onTouchUpInside += onButtonUp;
		mVoteCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnVote"), 0f, 0f, 0.65f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mVoteCaption.parentUIObject = mVoteButton;
		mVoteCaption.positionCenter();
		mVoteButton.setSize(CUSTOMIZED_TEXT_WIDTH, mVoteButton.height);
		mVoteCaption.hidden = true;
		mVoteButton.hidden = true;
		mVoteButton.userDataExtended = 1;
		// Children are added between beginUpdates and endUpdates, so the panel lays them out once.
		// setFramePosition then needs the finished panel.
		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		mVerticalPanel.addChild(mTitleButton);
		for (int j = 0; j < mPlayersItem.Length; j++)
		{
			mVerticalPanel.addChild(mPlayersItem[j].mPlayersButton);
		}
		mVerticalPanel.addChild(mLoadingAnim);
		mVerticalPanel.addChild(mPlayerCountButton);
		mVerticalPanel.addChild(mVoteButton);
		mVerticalPanel.addChild(mRandomButton);
		mVerticalPanel.addChild(mCounterButton);
		mVerticalPanel.addChild(mSpectatorButton);
		mVerticalPanel.endUpdates();
		setFramePosition(mVerticalPanel);
		frameTemplate.destroy();
		frameTemplate = null;
		// The spinner is centered only after the panel has been positioned.
		mLoadingAnim.positionCenter();
		mLoadingAnim.addSpriteAnimation("anim", 0.2f, "anim1.png", "anim2.png", "anim3.png", "anim4.png", "anim5.png", "anim6.png", "anim7.png", "anim8.png", "anim9.png", "anim10.png");
		if (mContext != null)
		{
			if (mContext.matchRunning)
			{
				mLoadingAnim.hidden = true;
				mLabelTitle.hidden = true;
				mTitleButton.hidden = true;
				if (GameManager.Manager.matchmaking != null)
				{
					GameManager.Manager.matchmaking.broadcastMatchMembers(false);
				}
			}
			else
			{
				// Selection mode starts here, before the room size check, so the count string uses
				// the room size from the start.
				mSelectionMode = true;
				mLoadingAnim.playSpriteAnimation("anim", 10000);
				updateTitle(LanguageManager.GetText("labelMatchVoting"));
				// A fresh game info is seeded from the context's mode and level for the rematch.
				GameManager.Manager.gameInfo = new MyUIGameInfo();
				GameManager.Manager.gameInfo.gameModeId = mContext.gameModeId;
				GameManager.Manager.gameInfo.levelName = mContext.levelName;
				// If this client is alone in the room, the error is shown and selection mode is
				// dropped. The back button then stays visible and actionable below.
				if (PhotonNetwork.playerList.Length <= 1)
				{
					onRematchNoPlayer();
					mSelectionMode = false;
				}
				else
				{
					if (GameManager.On_MP_Match_Player_Ready != null)
					{
						GameManager.On_MP_Match_Player_Ready();
					}
					if (GameManager.Manager.matchmaking != null)
					{
						GameManager.Manager.matchmaking.broadcastMatchMembers(true);
					}
				}
			}
		}
		else
		{
			mLoadingAnim.playSpriteAnimation("anim", 10000);
		}
		// In selection mode the back button is hidden and never registered, so the player cannot
		// leave until the flow ends.
		if (mSelectionMode)
		{
			mBackButton.hidden = true;
			return;
		}
		fillActionableButtons(mBackButton);
		setDefaultButton(mBackButton);
	}

	/// <summary>
	/// Opens a profile dialog over the form. The form dims to 0.15 and every slot is hidden. The
	/// highlighted slot is remembered for closeDialog. Navigation is pushed, and only the dialog's
	/// visible action buttons plus OK stay actionable, with OK as both the default and negative
	/// button.
	/// </summary>
	public override void showDialog(MyUIContext aCtx)
	{
		mProfileDialog = new MyUIProfileDialog(this, aCtx);
		mProfileDialog.createDialog();
		mProfileDialog.mCountryButton.setAlpha(0.3f);
		mBackButton.disabled = true;
		setWidgetsAlpha(0.15f);
		MyUI.hidePlayerNameInfo();
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			if (mPlayersItem[i].mPlayersButton.highlighted)
			{
				mPlayerSelected = mPlayersItem[i];
			}
			mPlayersItem[i].hidePlayer(false);
		}
		pushNavigation();
		fillActionableButtons(null);
		if (!mProfileDialog.mAddFriendButton.hidden)
		{
			addActionableButtons(mProfileDialog.mAddFriendButton);
		}
		if (!mProfileDialog.mRemoveFriendButton.hidden)
		{
			addActionableButtons(mProfileDialog.mRemoveFriendButton);
		}
		if (!mProfileDialog.mJoinGameButton.hidden)
		{
			addActionableButtons(mProfileDialog.mJoinGameButton);
		}
		if (!mProfileDialog.mReportButton.hidden)
		{
			addActionableButtons(mProfileDialog.mReportButton);
		}
		addActionableButtons(mProfileDialog.mOkButton);
		setDefaultButton(mProfileDialog.mOkButton);
		setDefaultNegativeButton(mProfileDialog.mOkButton);
		setFocus();
	}

	/// <summary>
	/// Event handlers also call this with RETURN_OK when no dialog is open. In that case only the
	/// forbidden-profile disabling, popNavigation and focus steps run.
	/// </summary>
	public override void closeDialog(int aReturnCode)
	{
		if (mProfileDialog != null)
		{
			if (aReturnCode == MyUIDialog.RETURN_ACTION_ADD_FRIEND)
			{
				MyUIContext ctx = mProfileDialog.getCtx();
				// The country index from the dialog context is mapped to an id through
				// mConfig.mCountriesId before the friend is added.
				GameManager.Manager.addFriend(ctx.playerName, ctx.scoreMP, ctx.rankMP, mConfig.mCountriesId[ctx.countryIdx], ctx.statKills, ctx.statDeaths, ctx.statHS, ctx.statGP, ctx.clan);
			}
			else if (aReturnCode == MyUIDialog.RETURN_ACTION_REMOVE_FRIEND)
			{
				MyUIContext ctx2 = mProfileDialog.getCtx();
				GameManager.Manager.removeFriend(ctx2.playerName);
			}
			else if (aReturnCode == MyUIDialog.RETURN_ACTION_SEND_REPORT)
			{
				MyUIContext ctx3 = mProfileDialog.getCtx();
				GameManager.Manager.sendReportAbuse(ctx3.playerName);
			}
			// The dialog is destroyed before alpha and players are restored, so its widgets are
			// not restored along with the form.
			mProfileDialog.destroy();
			mProfileDialog = null;
			setWidgetsAlpha(1f);
			MyUI.showPlayerNameInfo(false);
			mBackButton.disabled = false;
			for (int i = 0; i < mPlayersItem.Length; i++)
			{
				mPlayersItem[i].unhidePlayer(false);
			}
		}
		// After voting completes, every slot button is disabled, whether or not a dialog was open.
		if (mProfileViewForbidden)
		{
			for (int j = 0; j < mPlayersItem.Length; j++)
			{
				mPlayersItem[j].mPlayersButton.disabled = true;
			}
		}
		popNavigation();
		if (mPlayerSelected != null)
		{
			setDefaultButton(mPlayerSelected.mPlayersButton);
		}
		setFocus();
	}

	/// <summary>
	/// Outside selection mode the total is 8. For example, 3 members show as "3/8". In selection
	/// mode with four players in the room, the same count shows as "3/4".
	/// </summary>
	private string getPlayerCountString()
	{
		return $"{mPlayerCount}/{(mSelectionMode ? PhotonNetwork.playerList.Length : 8)}";
	}

	/// <summary>
	/// Stops the per-frame selection update and any alpha process before teardown so neither runs
	/// against destroyed widgets.
	/// </summary>
	public override void preDestroy()
	{
		base.preDestroy();
		MyUI.clearPlayerNameInfo();
		processUpdateGeneric(false, GAME_SELECTION_UPDATE_RATE);
		processAlpha(false, null);
		if (mProfileDialog != null)
		{
			mProfileDialog.destroy();
			mProfileDialog = null;
		}
	}

	/// <summary>
	/// The event list mirrors the constructor one for one. The spinner's animation is stopped and
	/// destroyed before the sprite itself.
	/// </summary>
	public override void destroy()
	{
		base.destroy();
		GameManager.On_MP_Network_Init_Completed -= onNetworkInitCompleted;
		GameManager.On_MP_Match_Joined -= onMatchJoined;
		GameManager.On_MP_Match_Left -= onMatchLeft;
		GameManager.On_MP_Match_FailedToJoin -= onMatchFailedToJoin;
		GameManager.On_MP_Match_FailedToJoin_NoAvailablePlayer -= onMatchFailedToJoinNoPlayer;
		GameManager.On_MP_Match_FailedToJoin_Many -= onMatchFailedToJoinMany;
		GameManager.On_MP_Match_OfficiallyJoined -= onMatchOfficiallyJoined;
		GameManager.On_MP_Match_Begin_Load -= onMatchLoadBegin;
		GameManager.On_MP_Match_Waiting_To_Begin -= onMatchWaitingToStart;
		GameManager.On_MP_Match_Waiting_Time_Notify -= onMatchWaitingTimeNotify;
		GameManager.On_MP_Match_Waiting_Time_Notify_Start -= onMatchWaitingTimeNotifyStart;
		GameManager.On_MP_Match_Waiting_Time_Notify_End -= onMatchWaitingTimeNotifyEnd;
		GameManager.On_MP_Match_FailedToRematch_NoAvailablePlayer -= onRematchNoPlayer;
		GameManager.On_MP_Match_Voting_Completed -= onMatchVotingCompleted;
		GameManager.On_MP_Match_Selection_Completed -= onMatchSelectionCompleted;
		GameManager.On_MP_Player_Become_HotJoin -= onSpectatorBecomeHotJoin;
		mVerticalPanel.destroy();
		mVerticalPanel = null;
		// Stopping the animation comes before destroyAnimation removes it.
		mLoadingAnim.stopSpriteAnimation("anim");
		mLoadingAnim.destroyAnimation("anim");
		mLoadingAnim.destroy();
		mLoadingAnim = null;
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			mPlayersItem[i].destroy();
		}
		mLabelTitle.destroy();
		mLabelTitle = null;
		mTitleButton.destroy();
		mTitleButton = null;
		mCounterCaption.destroy();
		mCounterCaption = null;
		mCounterButton.destroy();
		mCounterButton = null;
		mSpectatorLabel.destroy();
		mSpectatorLabel = null;
		mSpectatorButton.destroy();
		mSpectatorButton = null;
		mLabelPlayerCount.destroy();
		mLabelPlayerCount = null;
		mPlayerCountButton.destroy();
		mPlayerCountButton = null;
		mVoteButton.destroy();
		mVoteButton = null;
		mVoteCaption.destroy();
		mVoteCaption = null;
		mRandomButton.destroy();
		mRandomButton = null;
		mRandomCaption.destroy();
		mRandomCaption = null;
		if (mProfileDialog != null)
		{
			mProfileDialog.destroy();
			mProfileDialog = null;
		}
		MyUI.clearPlayerNameInfo();
	}

	/// <summary>
	/// Steps every owned widget by ALPHA_STEP in one direction per call. Each slot item steps its
	/// own widgets.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			mPlayersItem[i].updateWidgetsAlpha(aDecrease);
		}
		if (aDecrease)
		{
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			mLabelTitle.decreaseAlpha(ALPHA_STEP);
			mTitleButton.decreaseAlpha(ALPHA_STEP);
			mLabelPlayerCount.decreaseAlpha(ALPHA_STEP);
			mPlayerCountButton.decreaseAlpha(ALPHA_STEP);
			mLoadingAnim.decreaseAlpha(ALPHA_STEP);
			mVoteButton.decreaseAlpha(ALPHA_STEP);
			mVoteCaption.decreaseAlpha(ALPHA_STEP);
			mRandomButton.decreaseAlpha(ALPHA_STEP);
			mRandomCaption.decreaseAlpha(ALPHA_STEP);
			mCounterCaption.decreaseAlpha(ALPHA_STEP);
			mCounterButton.decreaseAlpha(ALPHA_STEP);
			mSpectatorLabel.decreaseAlpha(ALPHA_STEP);
			mSpectatorButton.decreaseAlpha(ALPHA_STEP);
		}
		else
		{
			mVerticalPanel.increaseAlpha(ALPHA_STEP);
			mLabelTitle.increaseAlpha(ALPHA_STEP);
			mTitleButton.increaseAlpha(ALPHA_STEP);
			mLabelPlayerCount.increaseAlpha(ALPHA_STEP);
			mPlayerCountButton.increaseAlpha(ALPHA_STEP);
			mLoadingAnim.increaseAlpha(ALPHA_STEP);
			mVoteButton.increaseAlpha(ALPHA_STEP);
			mVoteCaption.increaseAlpha(ALPHA_STEP);
			mRandomButton.increaseAlpha(ALPHA_STEP);
			mRandomCaption.increaseAlpha(ALPHA_STEP);
			mCounterCaption.increaseAlpha(ALPHA_STEP);
			mCounterButton.increaseAlpha(ALPHA_STEP);
			mSpectatorLabel.increaseAlpha(ALPHA_STEP);
			mSpectatorButton.increaseAlpha(ALPHA_STEP);
		}
	}

	/// <summary>
	/// Sets the same absolute alpha on every widget and slot, for example 0.15 while a profile
	/// dialog is open and 1 after it closes.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mVerticalPanel.setAlpha(aPercentage);
		mLabelTitle.setAlpha(aPercentage);
		mTitleButton.setAlpha(aPercentage);
		mLabelPlayerCount.setAlpha(aPercentage);
		mPlayerCountButton.setAlpha(aPercentage);
		mLoadingAnim.setAlpha(aPercentage);
		mVoteButton.setAlpha(aPercentage);
		mVoteCaption.setAlpha(aPercentage);
		mRandomButton.setAlpha(aPercentage);
		mRandomCaption.setAlpha(aPercentage);
		mCounterCaption.setAlpha(aPercentage);
		mCounterButton.setAlpha(aPercentage);
		mSpectatorLabel.setAlpha(aPercentage);
		mSpectatorButton.setAlpha(aPercentage);
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			mPlayersItem[i].setWidgetsAlpha(aPercentage);
		}
	}

	/// <summary>
	/// Taps are ignored until mFormIsReady is set. Back and Vote clear it before navigating, so a
	/// second tap during the transition does nothing.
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
			saveConfig();
			// The quit event fires only if something subscribed, and the spinner stops before the
			// form returns to the lobby screen.
			if (GameManager.On_MP_Match_Quit != null)
			{
				GameManager.On_MP_Match_Quit();
			}
			mLoadingAnim.stopSpriteAnimation("anim");
			navigateBack(MyUI.SCREEN_MPLOBBY, null);
		}
		else if (sender == mVoteButton)
		{
			mFormIsReady = false;
			// The game toolkit is loaded and the selecting flag set before the wizard screen
			// opens.
			UI.loadUIToolkit("UIToolkit_game");
			GameManager.Manager.gameMPSelectingMatch = true;
			navigateTo(MyUI.SCREEN_GAMEWIZARD_P1, null);
		}
		else if (sender == mRandomButton)
		{
			chooseRandomAndNavigates();
		}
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
			mCounterButton.setSize(mCounterCaption.width, mCounterCaption.height);
		}
	}

	private void onMatchWaitingTimeNotifyStart()
	{
		// Over nine seconds the countdown caption fades linearly to red.
		mCounterCaption.colorTo(9f, new Color(0.9f, 0.1f, 0.1f), Easing.Linear.easeInOut);
	}

	/// <summary>
	/// When the countdown runs out, the same path runs as a Random tap.
	/// </summary>
	private void onMatchWaitingTimeNotifyEnd()
	{
		chooseRandomAndNavigates();
	}

	/// <summary>
	/// Ends selection from a remote result. Both flags are set, so updateGeneric returns at once.
	/// Per-frame updates are stopped. Among occupied slots, only the one whose name matches is
	/// highlighted, given its game mode and faded in by processAlpha. Empty slots are left
	/// untouched.
	/// </summary>
	private void onMatchSelectionCompleted(string aPlayerNameToSelect)
	{
		GameManager.debugLog("onMatchSelectionCompleted(): player selected : " + aPlayerNameToSelect);
		updateTitle(LanguageManager.GetText("labelMatchPreparing"));
		GameManager.Manager.gameMPSelectionAckReceived = true;
		GameManager.Manager.gameMPSelectionDone = true;
		processUpdateGeneric(false, GAME_SELECTION_UPDATE_RATE);
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			if (mPlayersItem[i].isThisSlotBusy())
			{
				string playerName = mPlayersItem[i].getPlayerName();
				if (playerName.Equals(aPlayerNameToSelect))
				{
					mPlayersItem[i].mPlayersButton.highlighted = true;
					mPlayersItem[i].updatePlayerGameMode(true);
					processAlpha(true, mPlayersItem[i].mPlayersButton);
				}
				else
				{
					mPlayersItem[i].mPlayersButton.highlighted = false;
				}
			}
		}
	}

	/// <summary>
	/// Starts local selection. Any profile dialog is closed, and because mProfileViewForbidden is
	/// now set, the slots are disabled. Per-frame updates begin, the counters are zeroed and slot 0
	/// is highlighted first.
	/// </summary>
	private void onMatchVotingCompleted(float aRandomRange)
	{
		GameManager.debugLog("onMatchVotingCompleted");
		updateTitle(LanguageManager.GetText("labelMatchSelectingGame"));
		mCounterButton.hidden = true;
		mCounterCaption.hidden = true;
		mProfileViewForbidden = true;
		closeDialog(MyUIDialog.RETURN_OK);
		processUpdateGeneric(true, GAME_SELECTION_UPDATE_RATE);
		mGameSelectionMultiplier = aRandomRange;
		mGameSelectionCounter = 0f;
		mGameSelectionLocalCounter = 0f;
		mGameCurrentSelectedIndex = 0;
		mPlayersItem[mGameCurrentSelectedIndex].mPlayersButton.highlighted = true;
		GameManager.Manager.gameMPSelectionAckReceived = true;
		GameManager.debugLog("onMatchVotingCompleted(): mGameSelectionMultiplier = " + mGameSelectionMultiplier);
	}

	/// <summary>
	/// Each call adds 0.01 to the local counter. When it reaches the current interval, the
	/// highlight moves one slot, wrapping at mPlayerCount. The interval then grows by 0.02 while
	/// below 0.2, and by 0.02 times the multiplier after that. With a multiplier of 2, it takes
	/// about 10 moves to reach 0.2, then 20 more of 0.04 each to reach 1.
	/// </summary>
	public override void updateGeneric()
	{
		if (GameManager.Manager.gameMPSelectionDone)
		{
			return;
		}
		// With the counter starting at 0, the first call moves the highlight at once, from slot 0
		// to slot 1.
		if (mGameSelectionLocalCounter >= mGameSelectionCounter)
		{
			mPlayersItem[mGameCurrentSelectedIndex].mPlayersButton.highlighted = false;
			if (mGameCurrentSelectedIndex >= mPlayerCount - 1)
			{
				mGameCurrentSelectedIndex = 0;
			}
			else
			{
				mGameCurrentSelectedIndex++;
			}
			mPlayersItem[mGameCurrentSelectedIndex].mPlayersButton.highlighted = true;
			if (mGameSelectionCounter >= 0.2f)
			{
				mGameSelectionCounter += 0.02f * mGameSelectionMultiplier;
			}
			else
			{
				mGameSelectionCounter += 0.02f;
			}
			mGameSelectionLocalCounter = 0f;
			// Once the interval reaches 1, the slot under the highlight wins. Its level and mode
			// are read from the matchmaking controller, and the done flag stops later calls.
			if (mGameSelectionCounter >= 1f)
			{
				GameManager.debugLog("updateGeneric(): COMPLETE!");
				processUpdateGeneric(false, GAME_SELECTION_UPDATE_RATE);
				string playerName = mPlayersItem[mGameCurrentSelectedIndex].getPlayerName();
				GameManager.Manager.gameInfo = new MyUIGameInfo();
				GameManager.Manager.gameInfo.levelName = GameManager.Manager.matchmaking.controller.getMemberLevel(playerName);
				GameManager.Manager.gameInfo.gameModeId = GameManager.Manager.matchmaking.controller.getMemberGamemodeId(playerName);
				GameManager.debugLog("updateGeneric(): " + playerName + " has been selected --> " + GameManager.Manager.gameInfo.levelName + " - " + GameManager.Manager.gameInfo.gameModeId);
				GameManager.Manager.gameMPSelectedPlayername = playerName;
				GameManager.Manager.gameMPSelectionDone = true;
			}
		}
		// This runs after the reset as well. An interval of 0.3 therefore waits about 30 calls
		// before the next move.
		mGameSelectionLocalCounter += 0.01f;
	}

	/// <summary>
	/// Switches to the voting state. Vote and Random appear, and the title and spectator tips are
	/// hidden. Occupied slots are shown without highlight. Back, Random and Vote become actionable,
	/// with Vote as the default.
	/// </summary>
	private void onMatchWaitingToStart()
	{
		GameManager.debugLog("onMatchWaitingToStart");
		closeDialog(MyUIDialog.RETURN_OK);
		mVoteButton.hidden = false;
		mVoteCaption.hidden = false;
		mRandomButton.hidden = false;
		mRandomCaption.hidden = false;
		mLabelTitle.hidden = true;
		mIsSpectator = false;
		mSpectatorButton.hidden = true;
		mSpectatorLabel.hidden = true;
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			if (mPlayersItem[i].isThisSlotBusy())
			{
				mPlayersItem[i].unhidePlayer(true);
				if (mPlayersItem[i].isThisSlotBusy())
				{
					mPlayersItem[i].mPlayersButton.highlighted = false;
				}
			}
		}
		fillActionableButtons(mBackButton, mRandomButton, mVoteButton);
		setDefaultButton(mVoteButton);
		setFocus();
	}

	private void onSpectatorBecomeHotJoin(string aMembername)
	{
		// The array is created with the form, so this check only guards a call on a half-built
		// form.
		if (mPlayersItem == null)
		{
			return;
		}
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			// Only the first slot whose name matches is unhidden.
			if (mPlayersItem[i].getPlayerName().Equals(aMembername))
			{
				mPlayersItem[i].unhidePlayer(true);
				break;
			}
		}
	}

	private void onMatchLoadBegin(MyUIGameInfo aInfo)
	{
		// Any profile dialog is closed before the game loads.
		closeDialog(MyUIDialog.RETURN_OK);
		loadGame(aInfo);
	}

	public override void onMatchEnd()
	{
		base.onMatchEnd();
	}

	/// <summary>
	/// Assigns the text only when it differs.
	/// </summary>
	private void updateTitle(string aTitle)
	{
		if (!aTitle.Equals(mLabelTitle.text))
		{
			mLabelTitle.text = aTitle;
		}
	}

	/// <summary>
	/// An error shows only when the network finished initializing without being in a room. A
	/// pending friend room name selects the friend-specific message.
	/// </summary>
	private void onNetworkInitCompleted()
	{
		if (!PhotonNetwork.inRoom)
		{
			if (string.IsNullOrEmpty(GameManager.Manager.FriendRoomToJoin))
			{
				showError(LanguageManager.GetText("errorNetworkInitFailed"));
			}
			else
			{
				showError(LanguageManager.GetText("errorNotAbleToJoinFriend"));
			}
		}
	}

	/// <summary>
	/// Ignores a member already shown in an occupied slot, compared by the name stored in
	/// userDataExtended. The spectator flag is only looked up when the form has no context. The
	/// member fills the first free slot, the count is updated and the slot becomes actionable. When
	/// all eight slots are busy, nothing is shown or counted.
	/// </summary>
	private void onMatchJoined(string aMemberName, MyUIPlayerInfo aPlayerInfo, bool aLastMember)
	{
		bool alreadyShown = false;
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			if (mPlayersItem[i].isThisSlotBusy() && aMemberName.Equals(mPlayersItem[i].mPlayersName.userDataExtended))
			{
				alreadyShown = true;
				break;
			}
		}
		if (alreadyShown)
		{
			return;
		}
		bool aIsSpectator = mContext == null && GameManager.Manager.matchmaking != null && GameManager.Manager.matchmaking.controller.isPlayerSpectator(aMemberName);
		for (int j = 0; j < mPlayersItem.Length; j++)
		{
			if (!mPlayersItem[j].isThisSlotBusy())
			{
				mPlayersItem[j].showPlayer(aMemberName, aPlayerInfo, aIsSpectator);
				mPlayerCount++;
				mLabelPlayerCount.hidden = false;
				mPlayerCountButton.hidden = false;
				mLabelPlayerCount.text = getPlayerCountString();
				GameManager.debugLog("MatchJoined count = " + mLabelPlayerCount.text);
				// The matchmaking phase overrides the spectator/waiting default, checked in order:
				// waiting for players, then voting, then selecting. A spectator whose match still
				// waits for players sees the waiting title.
				string key = (mIsSpectator ? "labelMatchSpectator" : "labelMatchWaiting");
				if (GameManager.Manager.matchmaking.isMatchWaitingForPlayer())
				{
					key = "labelMatchWaiting";
					GameManager.debugLog("labelMatchWaiting");
				}
				else if (GameManager.Manager.matchmaking.isMatchWaitingForPlayerVote())
				{
					key = "labelMatchVoting";
					GameManager.debugLog("labelMatchVoting");
				}
				else if (GameManager.Manager.matchmaking.isSelectingMatch())
				{
					key = "labelMatchSelectingGame";
					GameManager.debugLog("labelMatchSelectingGame");
				}
				updateTitle(LanguageManager.GetText(key));
				addActionableButtons(mPlayersItem[j].mPlayersButton);
				break;
			}
		}
	}

	/// <summary>
	/// The name is compared against every slot, busy or not. The leaving member's slot is
	/// unregistered and hidden and the count decremented. Focus returns to the back button.
	/// </summary>
	private void onMatchLeft(string aMemberName)
	{
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			if (aMemberName.Equals(mPlayersItem[i].mPlayersName.userDataExtended))
			{
				removeActionableButtons(mPlayersItem[i].mPlayersButton);
				setDefaultButton(mBackButton);
				setFocus();
				mPlayersItem[i].hidePlayer(true);
				mPlayerCount--;
				mLabelPlayerCount.text = getPlayerCountString();
				break;
			}
		}
	}

	/// <summary>
	/// A spectator gets the spectator title and tips. A player has the title hidden. In both cases
	/// the spinner stops.
	/// </summary>
	private void onMatchOfficiallyJoined(bool aIsSpectator)
	{
		if (aIsSpectator)
		{
			mIsSpectator = true;
			updateTitle(LanguageManager.GetText("labelMatchSpectator"));
			mSpectatorButton.hidden = false;
			mSpectatorLabel.hidden = false;
		}
		else
		{
			mLabelTitle.hidden = true;
		}
		mLoadingAnim.hidden = true;
		mLoadingAnim.stopSpriteAnimation("anim");
	}

	/// <summary>
	/// These handlers each map one failure to a localized message and pass it to showError.
	/// </summary>
	private void onRematchNoPlayer()
	{
		showError(LanguageManager.GetText("errorRematchNoPlayer"));
	}

	private void onMatchFailedToJoin()
	{
		showError(LanguageManager.GetText("errorNetwork"));
	}

	private void onMatchFailedToJoinNoPlayer()
	{
		showError(LanguageManager.GetText("errorNoPlayer"));
	}

	private void onMatchFailedToJoinSingle()
	{
		showError(LanguageManager.GetText("errorPlayerBusySingular"));
	}

	private void onMatchFailedToJoinMany(int aMatchCount)
	{
		// The number of busy matches is inserted into the localized template.
		showError(string.Format(LanguageManager.GetText("errorPlayerBusyMany"), aMatchCount));
	}

	/// <summary>
	/// Puts the form into its error state. The spinner, count, buttons, countdown and tips are
	/// hidden, and only back stays usable. Occupied slots are emptied, the count is zeroed and any
	/// dialog is closed. The message replaces the title, which fades to a pale red.
	/// </summary>
	private void showError(string aMsg)
	{
		mLoadingAnim.stopSpriteAnimation("anim");
		mLoadingAnim.hidden = true;
		mLabelPlayerCount.hidden = true;
		mVoteButton.hidden = true;
		mVoteCaption.hidden = true;
		mRandomButton.hidden = true;
		mRandomCaption.hidden = true;
		mCounterButton.hidden = true;
		mCounterCaption.hidden = true;
		mSpectatorButton.hidden = true;
		mSpectatorLabel.hidden = true;
		mBackButton.hidden = false;
		setDefaultButton(mBackButton);
		setFocus();
		closeDialog(MyUIDialog.RETURN_OK);
		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			if (mPlayersItem[i].isThisSlotBusy())
			{
				mPlayersItem[i].hidePlayer(true);
			}
		}
		mPlayerCount = 0;
		MyUI.clearPlayerNameInfo();
		updateTitle(aMsg);
		mLabelTitle.hidden = false;
		mLabelTitle.colorTo(1f, new Color(0.98f, 0.847f, 0.847f), Easing.Quartic.easeOut);
		// The title moves to the vertical middle of the panel. For example, a panel 600 high and a
		// title 40 high give a y of -(300 - 20) = -280.
		mTitleButton.positionTo(1f, new Vector3(FIRST_COLUMN_LEFT, -(mVerticalPanel.height / 2f - mTitleButton.height / 2f), mTitleButton.position.z), Easing.Quartic.easeOut);
	}

	/// <summary>
	/// Has no body, so the Back path saves nothing before quitting.
	/// </summary>
	private void saveConfig()
	{
	}

	private void loadConfig()
	{
	}
}
