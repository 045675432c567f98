/*
 * Shows the multiplayer leaderboard in a framed panel and switches between a per-player and a
 * per-country ranking. createLayout builds the title, the empty-list message, the toggle buttons,
 * the scroller and a looping loading animation. refreshLayout hooks the leaderboard-loaded event
 * and asks GameManager to refresh, scheduling a one-second retry when that request returns false.
 * showLeaderboard runs from the event, the timer or a toggle change; it tears down earlier rows
 * and rebuilds them from GameManager's leaderboard dictionaries. onScrolling keeps the shared MyUI
 * player-name overlay in step with which rows are visible, and the alpha and destroy overrides
 * cascade to every live row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MyUIMPRankingForm : MyUIForm
{
    /// <summary>
    /// Depth value passed to the title, message and toggle buttons and to each row.
    /// </summary>
    private const int MAIN_Z = 7;

	private UIButton mTitleButton;
	private UIButton mMsgButton;

	private UITextInstance mTitleCaption;
	private UITextInstance mMsgCaption;

	private UIVerticalPanel mVerticalPanel;

	private UISprite mLoadingAnim;

    private UIScrollableVerticalLayout mScroller;

	private UIToggleButton mPlayerButton;
	private UIToggleButton mCountryButton;

	private UITextInstance mLabelPlayer;
	private UITextInstance mLabelCountry;

	/// <summary>
	/// Spacings scale with UI.UIScaleFactor; at a factor of 2, FIRST_COLUMN_LEFT is 60 pixels.
	/// </summary>
	private int ROW_SPACING = (int) (12 * UI.UIScaleFactor);
	private int COLUMN_SPACING = (int) (25 * UI.UIScaleFactor);
    private int FIRST_COLUMN_LEFT = (int)(30 * UI.UIScaleFactor);

	/// <summary>
	/// Selects which dictionary showLeaderboard renders: players when true, countries when false.
	/// UIToggleButtonChanged copies it from mPlayerButton.selected.
	/// </summary>
	private bool mShowingPlayer = true;
	
	/// <summary>
	/// Fixed pool of 30 row slots, filled from index 0 by showLeaderboard; mPlayerItemCount is both
	/// the next free slot and the number of rows shown. Teardown and the alpha loops skip null
	/// slots.
	/// </summary>
	private MyUIPlayerItem[] mPlayersItem = new MyUIPlayerItem[30];
	private int mPlayerItemCount;
    
	public MyUIMPRankingForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext)
	{
	}
    
	public override void refreshLayout()
	{
		base.refreshLayout();

		GameManager.On_MP_Leaderboard_Loaded += showLeaderboard;
		MyUIPlayerItem. HiddenMode = false;
		// Passes mPlayerButton as the chosen member of the radio pair, matching the initial
		// mShowingPlayer of true.
		updateRadioButton(mPlayerButton, mPlayerButton, mCountryButton);

		// When refreshLeaderboards returns false, showLeaderboard is scheduled once after one
		// second instead. It draws only if LeaderboardLoaded is true by then; otherwise the
		// loading animation keeps running.
		if(!GameManager.Manager.refreshLeaderboards())
		{
			vp_Timer.In(1f, showLeaderboard);
		}
	}

	public override void createLayout()
	{
		//Create Back Button
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;

		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);

		UIButton templateButton = UIButton.create(UI.firstToolkit, "text_button_black_long.png", "text_button_black_long_selected.png", 0, 0);
		templateButton.hidden = true;

		// The frame template exists only so its width and height can size the text wrap, title,
		// message and scroller; it is destroyed once the panel is placed.
		UIButton templateFrameButton = UIButton.create(UI.firstToolkit, "frame.png", "frame.png", 0, 0);
		templateFrameButton.hidden = true;

		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		// Wrap width leaves FIRST_COLUMN_LEFT on both sides. For example, an 800-pixel frame at
		// scale factor 2 gives 800 - 120 = 680.
		mTextCreator.lineWrapWidth = templateFrameButton.width - (2*FIRST_COLUMN_LEFT);

		mTitleButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		// The value 30 formatted into the localized title is the same number as the row pool size.
		mTitleCaption = mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelLeaderboard"), 30), 0, 0, 0.85f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mTitleCaption.parentUIObject = mTitleButton;
		mTitleCaption.positionFromCenter(0, 0);
		mTitleButton.setSize(templateFrameButton.width - (FIRST_COLUMN_LEFT * 2), mTitleButton.height);

		mMsgButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		mMsgCaption = mTextCreator.addTextInstance(LanguageManager.GetText("labelNoLeaderboard"), 0, 0, 0.65f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mMsgCaption.parentUIObject = mMsgButton;
		mMsgCaption.positionFromTop(0);
		mMsgButton.setSize(templateFrameButton.width - (FIRST_COLUMN_LEFT * 2), mMsgButton.height);
		// The message stays hidden until showLeaderboard finds the selected list empty.
		mMsgButton.hidden = true;
		mMsgCaption.hidden = true;

		mPlayerButton = UIToggleButton.create(UI.firstToolkit, "text_button.png", "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mPlayerButton.onToggle += new UIToggleButton.UIToggleButtonChanged(this.UIToggleButtonChanged);
		mPlayerButton.setSize(BUTTON_WIDTH_DLG, mPlayerButton.height);
		mPlayerButton.selected = true;

		mLabelPlayer = mTextCreator.addTextInstance(LanguageManager.GetText("btnPlayer"), 0, 0, 0.65f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelPlayer.parentUIObject = mPlayerButton;
		mLabelPlayer.positionCenter();
		mPlayerButton.userData = mLabelPlayer;
		mPlayerButton.userDataExtended = 1;

		mCountryButton = UIToggleButton.create(UI.firstToolkit, "text_button.png", "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mCountryButton.onToggle += new UIToggleButton.UIToggleButtonChanged(this.UIToggleButtonChanged);
		mCountryButton.setSize(BUTTON_WIDTH_DLG, mCountryButton.height);
		mCountryButton.selected = false;

		mLabelCountry = mTextCreator.addTextInstance(LanguageManager.GetText("btnCountry"), 0, 0, 0.65f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelCountry.parentUIObject = mCountryButton;
		mLabelCountry.positionCenter();
		mCountryButton.userData = mLabelCountry;
		mCountryButton.userDataExtended = 1;

		// Both toggles and their labels start hidden. The list can still switch through toggle or
		// UIToggleButtonChanged.
		mPlayerButton.hidden = true;
		mLabelPlayer.hidden = true;
		mCountryButton.hidden = true;
		mLabelCountry.hidden = true;

		mScroller = new UIScrollableVerticalLayout((int) (10 * UI.UIScaleFactor));
		mScroller.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
		// Scroller height is the frame height divided by 1.4, so a 700-pixel frame yields a
		// 500-pixel list. The scroller is not added to mVerticalPanel and is positioned on its
		// own.
		mScroller.setSize(templateFrameButton.width, templateFrameButton.height/1.4f);

		mLoadingAnim = UI.firstToolkit.addSprite("anim1.png", 0, 0, 1);

		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		// Only the animation, title, message and toggles go into the panel, which setFramePosition
		// then places as the frame.
		mVerticalPanel.addChild(new UISprite[]{mLoadingAnim, mTitleButton, mMsgButton, mPlayerButton, mCountryButton});
		mVerticalPanel.endUpdates();

		setFramePosition(mVerticalPanel);

		templateFrameButton.destroy();

		mLoadingAnim.positionCenter();
		// Ten frames run at 0.2 seconds each. showLeaderboard stops the animation once data is
		// loaded, and destroy stops and frees it.
		mLoadingAnim.addSpriteAnimation("anim", 0.2f, new string[]{"anim1.png", "anim2.png", "anim3.png", "anim4.png", "anim5.png", "anim6.png", "anim7.png", "anim8.png", "anim9.png", "anim10.png"});
		mLoadingAnim.playSpriteAnimation("anim",10000);

		mScroller.positionFromCenter(-0.06f, 0);
		// onMove hands onScrolling an item and a hidden flag as rows move, which drives the name
		// overlay.
		mScroller.onMove += onScrolling;

		mTitleButton.positionFromTop(0.02f);
		mMsgButton.positionFromTop(0.25f);
		mPlayerButton.positionFromBottomLeft(MyUIDialog.FIRST_COLUMN_TOP, MyUIDialog.FIRST_COLUMN_LEFT);
		mCountryButton.positionFromBottomRight(MyUIDialog.FIRST_COLUMN_TOP, MyUIDialog.FIRST_COLUMN_LEFT);

		// The scroller stays hidden until showLeaderboard has data, so only the loading animation
		// shows at first.
		mScroller.hidden = true;

		// Only the back button is navigable until rows exist; showLeaderboard resets this list and
		// then adds each row button.
		fillActionableButtons(new UIObject[]
		{
			mBackButton
		});
		setDefaultButton(mBackButton);
	}

	/// <summary>
	/// Does nothing until GameManager reports LeaderboardLoaded, so the event, the one-second timer
	/// and toggle changes can all call it freely. Each call resets navigation to the back button
	/// and clears the pool and scroller. It then fills rows in key enumeration order, so rank
	/// counts up from 1 and the third key becomes rank 3.
	/// </summary>
	private void showLeaderboard()
	{
		if(GameManager.Manager.LeaderboardLoaded)
		{
			mLoadingAnim.stopSpriteAnimation("anim");
			mLoadingAnim.hidden = true;
			mScroller.hidden = false;
			mPlayerItemCount = 0;

			fillActionableButtons(new UIObject[]
			{
				mBackButton
			});

			// Every earlier row is torn down before rebuilding, so switching between players and
			// countries never stacks rows; its name-overlay entry is removed under the plain name
			// it was shown with.
			for (int i = 0; i < mPlayersItem.Length; i++)
			{
				if(mPlayersItem[i] != null)
				{
					string playerNameWClan = (string) mPlayersItem[i].mPlayersName.userDataExtended;

					MyUI.removePlayerNameInfo(playerNameWClan);

					mPlayersItem[i].destroy();
					mPlayersItem[i] = null;
				}
			}

			// The rows were destroyed above; this empties the scroller's child list before new
			// buttons are added.
			mScroller.removeAllChild(false);
			mMsgButton.hidden = true;
			mMsgCaption.hidden = true;

			if (mShowingPlayer && GameManager.Manager.PlayerLeaderboardInfo.Count > 0)
			{
				mScroller.beginUpdates();
				int rank = 1;
				// Keys are copied to a list first, and rows follow that order for their rank.
				List<string> playerNames = new List<string>(GameManager.Manager.PlayerLeaderboardInfo.Keys);
				foreach (string playerName in playerNames)
				{
					MyUIPlayerInfo playerInfo = new MyUIPlayerInfo();
					playerInfo.playerName = playerName;
					playerInfo.rank = rank;
					// Only the score, country and clan keys are read and other keys are ignored.
					// int.Parse throws on a non-numeric score.
					foreach (KeyValuePair<string, string> entry in GameManager.Manager.PlayerLeaderboardInfo[playerName])
					{
						if (entry.Key.Equals("score"))
						{
							playerInfo.scoreMP = int.Parse(entry.Value);
						}
						else if (entry.Key.Equals("country"))
						{
							playerInfo.countryIndex = mConfig.getCountryIndex(entry.Value);
						}
						else if (entry.Key.Equals("clan"))
						{
							playerInfo.clan = entry.Value;
						}
					}

					// Each row takes the next pool slot. Its button joins both the scroller and
					// the navigation list, and the first row becomes the default button.
					mPlayersItem[mPlayerItemCount] = new MyUIPlayerItem(this, true, false, true, true, false, false, false, false);
					mPlayersItem[mPlayerItemCount].create(0f, 0, 0, MAIN_Z);
					mPlayersItem[mPlayerItemCount].showPlayer(playerInfo.playerName, playerInfo, false);
					mScroller.addChild(new UISprite[]{mPlayersItem[mPlayerItemCount].mPlayersButton});
					addActionableButtons(new UIObject[]{mPlayersItem[mPlayerItemCount].mPlayersButton});
					if(mPlayerItemCount == 0)
					{
						setDefaultButton(mPlayersItem[mPlayerItemCount].mPlayersButton);
					}
					mPlayerItemCount++;
					rank++;
				}
				mScroller.endUpdates();
				// Returns the list to the top after each rebuild, then calls setFocus so the
				// default button set above takes effect.
				mScroller.scrollTo(0, true);
				setFocus();
			}
			else if(!mShowingPlayer && GameManager.Manager.CountryLeaderboardInfo.Count > 0)
			{
				mScroller.beginUpdates();
				int rank = 1;
				List<string> countries = new List<string>(GameManager.Manager.CountryLeaderboardInfo.Keys);
				foreach (string country in countries)
				{
					MyUIPlayerInfo playerInfo = new MyUIPlayerInfo();
					// Country rows reuse the player row: the country name fills the name slot, and
					// only countryScore is read as the score.
					playerInfo.countryIndex = mConfig.getCountryIndex(country);
					playerInfo.playerName = country;
					playerInfo.rank = rank;
					foreach (KeyValuePair<string, string> entry in GameManager.Manager.CountryLeaderboardInfo[country])
					{
						if (entry.Key.Equals("countryScore"))
						{
							playerInfo.scoreMP = int.Parse(entry.Value);
						}
					}

					mPlayersItem[mPlayerItemCount] = new MyUIPlayerItem(this, true, false, true, true, false, false, false, false);
					mPlayersItem[mPlayerItemCount].create(0f, 0, 0, MAIN_Z);
					mPlayersItem[mPlayerItemCount].showPlayer(playerInfo.playerName, playerInfo, false);
					mScroller.addChild(new UISprite[]{mPlayersItem[mPlayerItemCount].mPlayersButton});
					addActionableButtons(new UIObject[]{mPlayersItem[mPlayerItemCount].mPlayersButton});
					if(mPlayerItemCount == 0)
					{
						setDefaultButton(mPlayersItem[mPlayerItemCount].mPlayersButton);
					}
					mPlayerItemCount++;
					rank++;
				}
				mScroller.endUpdates();
				mScroller.scrollTo(0, true);
				setFocus();
			}
			else
			{
				// Reached when the selected dictionary is empty, so the no-leaderboard message
				// replaces the list.
				mMsgButton.hidden = false;
				mMsgCaption.hidden = false;
			}
		}
	}

	/// <summary>
	/// The overlay entry is keyed by the name stored in the row's mPlayersName.userDataExtended,
	/// the same key showLeaderboard removes on teardown. Going hidden removes the entry and hides
	/// country, score and rank. Becoming visible re-registers the entry at the name label's
	/// position with y negated, adds the row's clan and turns the overlay on.
	/// </summary>
	private void onScrolling(object aPlayerItem, bool aHidden)
	{
		MyUIPlayerItem item = aPlayerItem as MyUIPlayerItem;
		
		if(item!=null)
		{
			string playerName = (string) item.mPlayersName.userDataExtended;

			if (aHidden)
			{
				MyUI.removePlayerNameInfo(playerName);
				
				item.mPlayersCountry.hidden = true;
				item.mPlayersMPScore.hidden = true;
				item.mPlayersRank.hidden = true;
			}
			else
			{
				MyUI.setPlayerNameInfo(playerName, new Rect(item.mPlayersName.position.x, -item.mPlayersName.position.y, 0, 0), item.getClan());
				MyUI.showPlayerNameInfo(true);
				
				item.mPlayersCountry.hidden = false;
				item.mPlayersMPScore.hidden = false;
				item.mPlayersRank.hidden = false;
			}
		}
	}

	/// <summary>
	/// Forwards the offset to the scroller when it exists, and reports the scroll as handled either
	/// way.
	/// </summary>
	public override bool scroll(int aOffset, bool aAnimated)
	{
		if (mScroller != null)
		{
			mScroller.scrollTo(aOffset, aAnimated);
		}
		
		return true;
	}

	/// <summary>
	/// Routes external toggle requests through the same handler as touches; a null sender is
	/// ignored.
	/// </summary>
	public override void toggle(UIToggleButton sender, bool selected)
	{
		if (sender != null)
		{
			UIToggleButtonChanged(sender, selected);
		}
	}

	public override void preDestroy()
	{
		// clean player name
		base.preDestroy();
		// Clears the shared name overlay so row names are not left drawn after the form leaves.
		MyUI.clearPlayerNameInfo();
	}

	public override void destroy()
	{
		base.destroy();
		// The retry timer and the load event are released first, because showLeaderboard
		// dereferences mLoadingAnim and mScroller, which are nulled below.
		vp_Timer.CancelAll("showLeaderboard");
		GameManager.On_MP_Leaderboard_Loaded -= showLeaderboard;

		mScroller.onMove -= onScrolling;
		mScroller.destroy();
		mScroller = null;

		mVerticalPanel.destroy();
		mVerticalPanel = null;

		mLoadingAnim.stopSpriteAnimation("anim");
		mLoadingAnim.destroyAnimation("anim");
		mLoadingAnim.destroy();
		mLoadingAnim = null;

		mPlayerButton.destroy();
		mPlayerButton = null;
		mCountryButton.destroy();
		mCountryButton = null;

		mLabelPlayer.destroy();
		mLabelPlayer = null;
		mLabelCountry.destroy();
		mLabelCountry = null;

		mTitleButton.destroy();
		mTitleButton = null;
		mTitleCaption.destroy();
		mTitleCaption = null;
		mMsgButton.destroy();
		mMsgButton = null;
		mMsgCaption.destroy();
		mMsgCaption = null;

		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			if(mPlayersItem[i] != null)
			{
				mPlayersItem[i].destroy();
			}
		}
	}
	
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);

		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			if(mPlayersItem[i] != null)
			{
				mPlayersItem[i].updateWidgetsAlpha(aDecrease);
			}
		}

		// The name overlay gets no alpha step here, so it is cleared on fade-out. On fade-in,
		// entries come back only when onScrolling next reports a row visible.
		if (aDecrease)
		{
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			mTitleButton.decreaseAlpha(ALPHA_STEP);
			mTitleCaption.decreaseAlpha(ALPHA_STEP);
			mMsgButton.decreaseAlpha(ALPHA_STEP);
			mMsgCaption.decreaseAlpha(ALPHA_STEP);
			mPlayerButton.decreaseAlpha(ALPHA_STEP);
			mCountryButton.decreaseAlpha(ALPHA_STEP);
			mLabelPlayer.decreaseAlpha(ALPHA_STEP);
			mLabelCountry.decreaseAlpha(ALPHA_STEP);

			MyUI.clearPlayerNameInfo();
		}
		else
		{
			mVerticalPanel.increaseAlpha(ALPHA_STEP);
			mTitleButton.increaseAlpha(ALPHA_STEP);
			mTitleCaption.increaseAlpha(ALPHA_STEP);
			mMsgButton.increaseAlpha(ALPHA_STEP);
			mMsgCaption.increaseAlpha(ALPHA_STEP);
			mPlayerButton.increaseAlpha(ALPHA_STEP);
			mCountryButton.increaseAlpha(ALPHA_STEP);
			mLabelPlayer.increaseAlpha(ALPHA_STEP);
			mLabelCountry.increaseAlpha(ALPHA_STEP);
		}
	}

	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);

		mVerticalPanel.setAlpha(aPercentage);
		mTitleButton.setAlpha(aPercentage);
		mTitleCaption.setAlpha(aPercentage);
		mMsgButton.setAlpha(aPercentage);
		mMsgCaption.setAlpha(aPercentage);
		mPlayerButton.setAlpha(aPercentage);
		mCountryButton.setAlpha(aPercentage);
		mLabelPlayer.setAlpha(aPercentage);
		mLabelCountry.setAlpha(aPercentage);

		for (int i = 0; i < mPlayersItem.Length; i++)
		{
			if(mPlayersItem[i] != null)
			{
				mPlayersItem[i].setWidgetsAlpha(aPercentage);
			}
		}
	}

	private void onButtonUp(UIButton sender)
	{
		// Taps are ignored until the form is ready. Clearing mFormIsReady before navigating keeps
		// a second tap from navigating again.
		if(!mFormIsReady)
		{
			return;
		}
		
		if (sender == mBackButton)
		{
			mFormIsReady = false;
			navigateBack(MyUI.SCREEN_MPLOBBY, null);
		}
	}

	/// <summary>
	/// mShowingPlayer is read after updateRadioButton, so it reflects the selection that call
	/// leaves. The list is then rebuilt from data that is already loaded.
	/// </summary>
	public void UIToggleButtonChanged(UIToggleButton sender, bool selected)
	{
		if (sender == mPlayerButton || sender == mCountryButton)
		{
			updateRadioButton(sender, mPlayerButton, mCountryButton);
			
			mShowingPlayer = mPlayerButton.selected;

			showLeaderboard();
		}
	}
}
