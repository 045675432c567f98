/*
 * Shows the multiplayer friends list: createLayout builds a frame with a loading animation, a
 * title, a hidden "no friends" message and a hidden scroller. refreshLayout subscribes showFriends
 * to the friends-loaded event, and starts a one-second timer as well when refreshFriendsStatus
 * returns false. showFriends fills up to 30 player rows by joining Photon's friend list with the
 * stored friend info. Tapping a row leads to showDialog, which opens a profile dialog and dims the
 * form. closeDialog acts on the dialog's return code (join, remove or report) and restores the
 * form. destroy unsubscribes and cancels the timer before tearing down widgets.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// My UI MP friends form.
/// </summary>
public class MyUIMPFriendsForm : MyUIForm {
	
	/// <summary>
	/// Depth for the title, message and player items; captions use MAIN_Z - 1 so each caption sits
	/// one layer from its button.
	/// </summary>
	private const int MAIN_Z = 7;
	
	private UIButton mTitleButton = null;
	private UIButton mMsgButton = null;
	private UITextInstance mTitleCaption = null;
	private UITextInstance mMsgCaption = null;
	private UIVerticalPanel mVerticalPanel = null;
	private UISprite mLoadingAnim = null;
	private UIScrollableVerticalLayout mScroller = null;
	/// <summary>
	/// Set in showDialog to the row that was highlighted, and made the default button again in
	/// closeDialog.
	/// </summary>
	private MyUIPlayerItem mPlayerSelected = null;
	/// <summary>
	/// Index of the next free slot in mPlayersItem; nothing here resets it, so a second showFriends
	/// run appends after the existing rows.
	/// </summary>
	private int mPlayerItemCount = 0;
	/// <summary>
	/// Non-null only while the profile dialog is open; onScrolling ignores events then, and
	/// closeDialog does nothing when it is null.
	/// </summary>
	private MyUIProfileDialog mProfileDialog = null;
	
	private int ROW_SPACING = (int)(12 * UI.UIScaleFactor);
	private int COLUMN_SPACING = (int)(25 * UI.UIScaleFactor);
	/// <summary>
	/// Horizontal margin applied on both sides of the frame; with a scale factor of 1 and a frame
	/// 600 wide, captions wrap at 600 - 2*30 = 540.
	/// </summary>
	private int FIRST_COLUMN_LEFT = (int)(30 * UI.UIScaleFactor);
	/// <summary>
	/// Fixed capacity of 30 rows; showFriends stops adding once every slot is used.
	/// </summary>
	private MyUIPlayerItem[] mPlayersItem = new MyUIPlayerItem[30];
	
	/// <summary>
	/// Initializes a new instance of the <see cref="MyUIMPFriendsForm"/> class.
	/// </summary>
	/// <param name='aScreenId'>
	/// A screen identifier.
	/// </param>
	/// <param name='aContext'>
	/// A context.
	/// </param>
	public MyUIMPFriendsForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext) {
	}
	
	/// <summary>
	/// Refreshs the layout.
	/// </summary>
	public override void refreshLayout() {
		base.refreshLayout();
		
		// Detached again in destroy, so the handler cannot fire after the form is gone.
		GameManager.On_MP_Friends_Loaded += showFriends; 
		MyUIPlayerItem.HiddenMode = false;
		
		// When the refresh call returns false, showFriends also runs after one second; it checks
		// FriendsLoaded itself, so an early call changes nothing.
		if (!GameManager.Manager.refreshFriendsStatus(false)) {
			vp_Timer.In(1f, showFriends, null);
		}
	}
	
	/// <summary>
	/// Creates the layout.
	/// </summary>
	public override void createLayout() {
		// base / dialog
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;
		
		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		
		// temporal sprites / buttons to get a height/width
		UIButton buttonLong = UIButton.create(UI.firstToolkit, "text_button_black_long.png", "text_button_black_long_selected.png", 0, 0);
		buttonLong.hidden = true;
		// Hidden buttons exist only so their sprite sizes can be read; the frame's width and
		// height size the captions, buttons and scroller.
		UIButton buttonFrame = UIButton.create(UI.firstToolkit, "frame.png", "frame.png", 0, 0);
		buttonFrame.hidden = true;
		
		// text / caption
		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		// Wrap width matches the title and message button widths set below, keeping captions
		// inside the frame margins.
		mTextCreator.lineWrapWidth = buttonFrame.width - (2 * FIRST_COLUMN_LEFT);
		
		mTitleButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		// The title format receives 30, the same number as the row capacity.
		mTitleCaption = mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelFriends"), 30), 0, 0, 0.85f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mTitleCaption.parentUIObject = mTitleButton;
		mTitleCaption.positionFromCenter(0, 0);
		mTitleButton.setSize(buttonFrame.width-(FIRST_COLUMN_LEFT*2), mTitleButton.height);
		
		mMsgButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		mMsgCaption = mTextCreator.addTextInstance(LanguageManager.GetText("labelNoFriends"), 0, 0, 0.65f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mMsgCaption.parentUIObject = mMsgButton;
		mMsgCaption.positionFromTop(0);
		mMsgButton.setSize(buttonFrame.width-(FIRST_COLUMN_LEFT*2), mMsgButton.height);
		mMsgButton.hidden = true;
		mMsgCaption.hidden = true;
		
		mScroller = new UIScrollableVerticalLayout((int)(10*UI.UIScaleFactor));
		mScroller.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
		// Scroller is as wide as the frame and shorter, e.g. a frame 700 high gives 700 / 1.4 =
		// 500.
		mScroller.setSize(buttonFrame.width, buttonFrame.height/1.4f);
		
		
		mLoadingAnim = UI.firstToolkit.addSprite("anim1.png", 0, 0, 1);
		
		
		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		// Only the loading animation, title and message go into the panel; the scroller is placed
		// separately and stays hidden until friends load.
		mVerticalPanel.addChild(mLoadingAnim, mTitleButton, mMsgButton);
		mVerticalPanel.endUpdates();
		
		
		// set overall frame
		setFramePosition(mVerticalPanel);
		// Destroyed only after its size was used and the panel was positioned.
		buttonFrame.destroy();
		buttonFrame = null;
		
		// position compontents inside
		mLoadingAnim.positionCenter();
		mLoadingAnim.addSpriteAnimation("anim", 0.2f,   "anim1.png",  "anim2.png", 
														"anim3.png",  "anim4.png",
														"anim5.png",  "anim6.png",
														"anim7.png",  "anim8.png",
														"anim9.png",  "anim10.png");
		// Runs until showFriends stops and hides it once friends are loaded; destroy stops it too.
		mLoadingAnim.playSpriteAnimation("anim", 10000);
		
		mScroller.positionFromCenter(-0.06f, 0f);
		mScroller.onMove += onScrolling;
		
		mTitleButton.positionFromTop(0.02f);
		mMsgButton.positionFromTop(0.25f);
		mScroller.hidden = true;
		
		// Until rows exist, the back button is the only actionable and default button.
		fillActionableButtons(mBackButton);
		setDefaultButton(mBackButton);
	}
	
	/// <summary>
	/// Shows the list of firends.
	/// </summary>
	private void showFriends() {
		// Does nothing until the friend data is loaded, which makes the timer and the event safe
		// to overlap.
		if (GameManager.Manager.FriendsLoaded) {
			mLoadingAnim.stopSpriteAnimation("anim");
			mLoadingAnim.hidden = true;
			mScroller.hidden = false;
			
			// Rows are built only when the info map has entries and Photon's list exists. If the
			// map has entries but no Photon friend matches one, no rows are added and the message
			// stays hidden.
			if (GameManager.Manager.PlayerFriendsInfo.Count > 0 && PhotonNetwork.Friends != null) {
				mScroller.beginUpdates();
				foreach (FriendInfo friend in PhotonNetwork.Friends) {
					// The item array holds 30 slots, so the rows stop when they are used.
					if (mPlayerItemCount >= mPlayersItem.Length) {
						break;
					}
					MyUIPlayerInfo playerInfo = new MyUIPlayerInfo();
					playerInfo.playerName = friend.Name;
					playerInfo.roomId = friend.Room;
					playerInfo.online = friend.IsOnline;
					// Only friends with stored info get a row. Stats are matched by key name and
					// unknown keys are ignored. A non-numeric value makes int.Parse or long.Parse
					// throw, which ends the loop.
					if (GameManager.Manager.PlayerFriendsInfo.ContainsKey(friend.Name)) {
						foreach (KeyValuePair<string, string> info in GameManager.Manager.PlayerFriendsInfo[friend.Name]) {
							if (info.Key.Equals("score")) {
								playerInfo.scoreMP = int.Parse(info.Value);
							} else if (info.Key.Equals("country")) {
								playerInfo.countryIndex = mConfig.getCountryIndex(info.Value);
							} else if (info.Key.Equals("rank")) {
								playerInfo.rankMP = long.Parse(info.Value);
							} else if (info.Key.Equals("killTotal")) {
								playerInfo.statKills = long.Parse(info.Value);
							} else if (info.Key.Equals("headshotTotal")) {
								playerInfo.statHS = long.Parse(info.Value);
							} else if (info.Key.Equals("deathTotal")) {
								playerInfo.statDeaths = long.Parse(info.Value);
							} else if (info.Key.Equals("gamePlayed")) {
								playerInfo.statGP = long.Parse(info.Value);
							} else if (info.Key.Equals("clan")) {
								playerInfo.clan = info.Value;
							}
						}
						
						// mPlayerItemCount is never reset here, so each matching friend takes the
						// next slot.
						mPlayersItem[mPlayerItemCount] = new MyUIPlayerItem(this, true, false, true, false, false, false, false, true);
						mPlayersItem[mPlayerItemCount].create(0, 0, 0, MAIN_Z);
						mPlayersItem[mPlayerItemCount].showPlayer(playerInfo.playerName, playerInfo, false);
						mScroller.addChild(mPlayersItem[mPlayerItemCount].mPlayersButton);
						addActionableButtons(mPlayersItem[mPlayerItemCount].mPlayersButton);
						
						// The first row replaces the back button as default, so focus lands on the
						// list.
						if (mPlayerItemCount == 0) {
							setDefaultButton(mPlayersItem[mPlayerItemCount].mPlayersButton);
						}
						mPlayerItemCount++;
					}
				}
				
				mScroller.endUpdates();
				// Called after endUpdates so the scroll acts on the finished layout.
				mScroller.scrollTo(-10, true);
				setFocus();
			// show the no friends label
			} else {
				mMsgButton.hidden = false;
				mMsgCaption.hidden = false;
			}
		}
	}
	
	/// <summary>
	/// Scroll the form.
	/// </summary>
	/// <param name="aOffset">A offset.</param>
	/// <param name="aAnimated">If set to <c>true</c> animated.</param>
	public override bool scroll(int aOffset, bool aAnimated) {
		// Returns true even when there is no scroller to move.
		if (mScroller != null) {
			mScroller.scrollTo(aOffset, aAnimated);
		}
		return true;
	}
	
	/// <summary>
	/// Raises the scrolling event.
	/// </summary>
	/// <param name="aPlayerItem">A player item.</param>
	/// <param name="aHidden">If set to <c>true</c> a hidden.</param>
	private void onScrolling(object aPlayerItem, bool aHidden) {
		// While the dialog is open, scroll events are ignored so hidden rows are not shown again.
		if (mProfileDialog != null) {
			return;
		}
		
		MyUIPlayerItem playerItem = aPlayerItem as MyUIPlayerItem;
		if (playerItem != null) {
			// The friend name is read from the name label's userDataExtended; rows for unknown
			// names or empty slots are skipped.
			string friendName = (string)playerItem.mPlayersName.userDataExtended;
			if (!GameManager.Manager.PlayerFriendsInfo.ContainsKey(friendName) || !playerItem.isThisSlotBusy()) {
				return;
			}
			// A row scrolled out of view loses its name overlay and its country, score and online
			// widgets. Otherwise the overlay is placed at the name label, with y negated.
			if (aHidden) {
				MyUI.removePlayerNameInfo(friendName);
				playerItem.mPlayersCountry.hidden = true;
				playerItem.mPlayersMPScore.hidden = true;
				playerItem.mPlayersOnline.hidden = true;
			}  else {
				MyUI.setPlayerNameInfo(friendName, new Rect(playerItem.mPlayersName.position.x, -playerItem.mPlayersName.position.y, 0, 0), playerItem.getClan());
				MyUI.showPlayerNameInfo(true);
				playerItem.mPlayersCountry.hidden = false;
				playerItem.mPlayersMPScore.hidden = false;
				playerItem.mPlayersOnline.hidden = false;
			}
		}
	}

	/// <summary>
	/// Shows the profile dialog.
	/// </summary>
	/// <param name="aCtx">A context.</param>
	public override void showDialog(MyUIContext aCtx) {
		// The dialog is built first, then the form is dimmed to 0.05 and the scroller, back button
		// and every row are hidden or disabled.
		mProfileDialog = new MyUIProfileDialog(this, aCtx);
		mProfileDialog.createDialog();
		mProfileDialog.mCountryButton.setAlpha(0.3f);
		mScroller.hidden = true;
		mBackButton.disabled = true;
		setWidgetsAlpha(0.05f);
		
		MyUI.hidePlayerNameInfo();
		// Remembers which row was highlighted so closeDialog can make it the default again.
		for (int i = 0; i < mPlayersItem.Length; i++) { 
			if (mPlayersItem[i] != null) {
				if (mPlayersItem[i].mPlayersButton.highlighted) {
					mPlayerSelected = mPlayersItem[i];
				}
				mPlayersItem[i].hidePlayer(false);
			}
		}
		
		// navigation
		pushNavigation();
		fillActionableButtons(null);
		if (!mProfileDialog.mAddFriendButton.hidden) {
			addActionableButtons(mProfileDialog.mAddFriendButton);
		}
		if (!mProfileDialog.mRemoveFriendButton.hidden) {
			addActionableButtons(mProfileDialog.mRemoveFriendButton);
		}
		if (!mProfileDialog.mJoinGameButton.hidden) {
			addActionableButtons(mProfileDialog.mJoinGameButton);
		}
		if (!mProfileDialog.mReportButton.hidden) {
			addActionableButtons(mProfileDialog.mReportButton);
		}
		
		addActionableButtons(mProfileDialog.mOkButton);
		setDefaultButton(mProfileDialog.mOkButton);
		setDefaultNegativeButton(mProfileDialog.mOkButton);			
		setFocus();
	}
	
	/// <summary>
	/// Raises the return from dialog event.
	/// </summary>
	/// <param name="aReturnCode">A return code.</param>
	public override void closeDialog(int aReturnCode) {
		
		if (mProfileDialog != null) {
			// assess what to do next
			if (aReturnCode == MyUIDialog.RETURN_ACTION_JOIN_GAME) {
				MyUIContext profileCtx = mProfileDialog.getCtx();
				GameManager.Manager.FriendRoomToJoin = profileCtx.roomId;
				mFormIsReady = false;
				this.navigateTo(MyUINavigation.JOIN_FRIEND_FORM, null);
				return;
			} else if (aReturnCode == MyUIDialog.RETURN_ACTION_REMOVE_FRIEND) {
				MyUIContext profileCtx = mProfileDialog.getCtx();
				// Removes only the first busy slot whose name matches: the friend is removed in
				// GameManager, its button leaves the scroller and the row is hidden.
				for (int i = 0; i < mPlayersItem.Length; i++) { 
					if (mPlayersItem[i] != null && mPlayersItem[i].isThisSlotBusy() && profileCtx.playerName.Equals((string)mPlayersItem[i].mPlayersName.userDataExtended)) {
						GameManager.Manager.removeFriend(profileCtx.playerName);
						mScroller.removeChild(mPlayersItem[i].mPlayersButton, false);
						mPlayersItem[i].hidePlayer(true);
						break;
					}
				}
				
			} else if (aReturnCode == MyUIDialog.RETURN_ACTION_SEND_REPORT) {
				// send report
				MyUIContext profileCtx = mProfileDialog.getCtx();
				GameManager.Manager.sendReportAbuse(profileCtx.playerName);
			}
			
			// navigation
			for (int i = 0; i < mPlayersItem.Length; i++) { 
				if (mPlayersItem[i] != null && mPlayersItem[i].isThisSlotBusy()) { 
					mPlayersItem[i].unhidePlayer(false);
				}
			}
			mProfileDialog.destroy();
			mProfileDialog = null;
			setWidgetsAlpha(1);
			MyUI.showPlayerNameInfo(true);
			mBackButton.disabled = false;
			mScroller.hidden = false;
			mScroller.refresh();
			// Restores the navigation state pushed in showDialog; the remembered row becomes
			// default again if there was one.
			popNavigation();
			if (mPlayerSelected != null) {
				setDefaultButton(mPlayerSelected.mPlayersButton);
			}
			setFocus();
		}
	}

	/// <summary>
	/// Pres the destroy.
	/// </summary>
	public override void preDestroy() {
		// Closes an open dialog and clears the name overlays before the base teardown completes.
		base.preDestroy();
		if (mProfileDialog != null) {
			mProfileDialog.destroy();
			mProfileDialog = null;
		}
		
		MyUI.clearPlayerNameInfo();
	}
	
	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public override void destroy() {
		base.destroy();
		
		// Cancels the pending timer and the event first so showFriends cannot run on widgets
		// destroyed below.
		vp_Timer.CancelAll("showFriends");
		GameManager.On_MP_Friends_Loaded -= showFriends;
		
		mScroller.onMove -= onScrolling;
		mScroller.destroy();
		mScroller = null;
		
		mVerticalPanel.destroy();
		mVerticalPanel = null;
		
		mLoadingAnim.stopSpriteAnimation("anim");
		mLoadingAnim.destroyAnimation("anim");
		mLoadingAnim.destroy();
		mLoadingAnim = null;
		
		mTitleButton.destroy();
		mTitleButton = null;
		mTitleCaption.destroy();
		mTitleCaption = null;
		
		mMsgButton.destroy();
		mMsgButton = null;
		mMsgCaption.destroy();
		mMsgCaption = null;
		
		for (int i = 0; i < mPlayersItem.Length; i++) { 
			if (mPlayersItem[i] != null) {
				mPlayersItem[i].destroy();
			}
		}
		if (mProfileDialog != null) {
			mProfileDialog.destroy();
			mProfileDialog = null;
		}
	}
	
	/// <summary>
	/// Updates the widgets alpha.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease) {
		// Fades each row and the form widgets by one ALPHA_STEP; fading out also clears the name
		// overlays.
		base.updateWidgetsAlpha(aDecrease);
		
		for (int i = 0; i < mPlayersItem.Length; i++) { 
			if (mPlayersItem[i] != null) {
				mPlayersItem[i].updateWidgetsAlpha(aDecrease);
			}
		}
		
		if (aDecrease) {
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			mTitleButton.decreaseAlpha(ALPHA_STEP);
			mTitleCaption.decreaseAlpha(ALPHA_STEP);
			mMsgButton.decreaseAlpha(ALPHA_STEP);
			mMsgCaption.decreaseAlpha(ALPHA_STEP);
			
			MyUI.clearPlayerNameInfo();
		} else {
			mVerticalPanel.increaseAlpha(ALPHA_STEP);
			mTitleButton.increaseAlpha(ALPHA_STEP);
			mTitleCaption.increaseAlpha(ALPHA_STEP);
			mMsgButton.increaseAlpha(ALPHA_STEP);
			mMsgCaption.increaseAlpha(ALPHA_STEP);
		}
	}
	
	/// <summary>
	/// Sets the widgets alpha.
	/// </summary>
	/// <param name="aPercentage">A percentage.</param>
	public override void setWidgetsAlpha(float aPercentage) {
		// Sets an absolute alpha, e.g. 0.05 while the dialog is open and 1 after it closes.
		base.setWidgetsAlpha(aPercentage);
		
		mVerticalPanel.setAlpha(aPercentage);
		mTitleButton.setAlpha(aPercentage);
		mTitleCaption.setAlpha(aPercentage);
		mMsgButton.setAlpha(aPercentage);
		mMsgCaption.setAlpha(aPercentage);
		
		for (int i = 0; i < mPlayersItem.Length; i++) { 
			if (mPlayersItem[i] != null) {
				mPlayersItem[i].setWidgetsAlpha(aPercentage);
			}
		}
	}
	
	/// <summary>
	/// RaisesButton up event.
	/// </summary>
	private void onButtonUp(UIButton sender) {
		// Taps are ignored until the form is ready; clearing the flag before navigating blocks a
		// second tap.
		if (!mFormIsReady) {
			return;
		}
		
		if (sender == mBackButton) {
			mFormIsReady = false;
			navigateBack(MyUINavigation.Play, null);
		}
	}
}
