/*
 * Drives one row of a player list: a background button that owns child text labels, a country flag
 * and an online icon, filled from a `MyUIPlayerInfo` record. The constructor only stores layout
 * flags, `create` builds every widget hidden, `showPlayer` fills the row and moves the button to
 * its target position, and `hidePlayer` or `destroy` take it down again. A row counts as "busy"
 * while `mPlayersName.userDataExtended` holds a member name, and most public methods do nothing
 * unless it does. The static `HiddenMode` is shared by every instance, so hiding one row with
 * `hidePlayer(false)` changes how all rows behave when they are next shown.
 */
using UnityEngine;
using System;

public class MyUIPlayerItem
{
    /// <summary>
    /// Depth passed to `create`; every child widget is created at `MAIN_Z - 2` relative to the row
    /// button.
    /// </summary>
    private int MAIN_Z;

    /// <summary>
    /// Shared across all rows: set by `hidePlayer(false)`, cleared by `unhidePlayer`, and checked
    /// by `showPlayer` and its enter animation to keep rows hidden.
    /// </summary>
    public static bool HiddenMode;
    
    public UIButton mPlayersButton;
    public UITextInstance mPlayersName;
    public UITextInstance mPlayersGameMode;
    public UITextInstance mPlayersRank;
    public UITextInstance mPlayersScore;
    public UITextInstance mPlayersMPScore; // MP score
    public UITextInstance mPlayersKill;
    public UITextInstance mPlayersDeath;
    public UITextInstance mPlayersKillCounter;
    public UITextInstance mPlayersDeathCounter;
    public UIButton mPlayersCountry;
    public UIButton mPlayersOnline;
    
    /// <summary>
    /// Set by `showPlayer` and read by every `update*` method and getter; `hidePlayer` does not
    /// clear it, so it keeps the last shown player after the slot is freed.
    /// </summary>
    private MyUIPlayerInfo mPlayerInfo;
    /// <summary>
    /// Points still to transfer into `mPlayerInfo.scoreMP`, one point per `updateAddingScore` call,
    /// in either direction.
    /// </summary>
    private int mCurrentAddingScore;
    private bool mLongItem;
    private bool mAnimEnter;
    private bool mShowMPScore;
    private bool mShowRank;
    private bool mShowGameScore;
    private bool mShowInGame;
    private bool mUseLevelLayout;
    private bool mShowOnlineStatus;
    /// <summary>
    /// Remembers whether the spectator layout is applied, so `unhidePlayer` can reapply it.
    /// </summary>
    private bool mShowAsSpectator;
    private MyUIForm mParent;

    /// <summary>
    /// Only stores the layout flags; no widget exists until `create` is called.
    /// </summary>
    public MyUIPlayerItem(MyUIForm aParent, bool aLongItem, bool aAnimEnter, bool aShowMPScore, bool aShowRank, bool aShowGameScore, bool aShowInGame, bool aUseLevelLayout, bool aShowOnlineStatus)
    {
        mParent = aParent;
        mLongItem = aLongItem;
        mAnimEnter = aAnimEnter;
        mShowMPScore = aShowMPScore;
        mShowRank = aShowRank;
        mShowGameScore = aShowGameScore;
        mShowInGame = aShowInGame;
        mUseLevelLayout = aUseLevelLayout;
        mShowOnlineStatus = aShowOnlineStatus;
        mShowAsSpectator = false;
    }

    /// <summary>
    /// `aTargetXPos` is the x the button ends at. When `mAnimEnter` is set, the button starts at
    /// `aLeft` and `showPlayer` slides it to the target.
    /// </summary>
    public void create(float aTargetXPos, int aLeft, int aTop, int aDeep)
    {
        UIButton temp = UIButton.create(UI.firstToolkit, "frame.png", "frame.png", 0, 0);
        
        temp.hidden = true;
        
        if (mLongItem)
        {
            // Long and short rows use different button sprites, and several child offsets below
            // also switch on `mLongItem`.
            mPlayersButton = UIButton.create(UI.firstToolkit, "text_button_black_long.png", "text_button_black_long_selected.png",(mAnimEnter) ? aLeft : (int)(aTargetXPos), aTop, aDeep);
        }
        else
        {
            mPlayersButton = UIButton.create(UI.firstToolkit, "text_button_black.png", "text_button_black_selected.png",(mAnimEnter) ? aLeft : (int)(aTargetXPos), aTop, aDeep);
        }
        MAIN_Z = aDeep;
        // Stores the final position as a boxed `Vector3`; `showPlayer` casts it back and passes it
        // to `positionTo`.
        mPlayersButton.userData = new Vector3(aTargetXPos, mPlayersButton.position.y, mPlayersButton.position.z);
        mPlayersButton.onTouchUpInside += onButtonUp;
        mPlayersButton.hidden = true;
        // Taps are accepted only on rows that show online status; the enter animation in
        // `showPlayer` may enable the button later.
        mPlayersButton.disabled = !mShowOnlineStatus;

        mPlayersRank = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("label1"), 0, 0, 0.65f, MAIN_Z - 2, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mPlayersRank.parentUIObject = mPlayersButton;
        mPlayersRank.positionFromTopLeft(0.20f, 0.01f);
        mPlayersRank.hidden = true;
        
        mPlayersScore = MyUIForm.mTextCreator.addTextInstance("      0", 0, 0, 0.45f, MAIN_Z - 2, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mPlayersScore.parentUIObject = mPlayersButton;
        mPlayersScore.positionFromTopRight(0.30f, 0.14f);
        mPlayersScore.hidden = true;
        
        
        // The name label's own text is never set to the player's name here: the name is drawn
        // through `MyUI.setPlayerNameInfo` at this label's position, and the label also serves as
        // the busy marker.
        mPlayersName = MyUIForm.mTextCreator.addTextInstance("000000000000000000000000000000", 0, 0, 0.65f, MAIN_Z - 2, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mPlayersName.parentUIObject = mPlayersButton;
        if (mUseLevelLayout)
        {
            mPlayersName.positionFromTopLeft(0.05f, 0.20f);
        }
        else
        {
            mPlayersName.positionFromTopLeft((mLongItem)?0.15f:0.27f, 0.20f);
        }
        mPlayersName.hidden = true;
        // A null `userDataExtended` on the name label means the slot is free (see
        // `isThisSlotBusy`).
        mPlayersName.userDataExtended = null;

        mPlayersGameMode = MyUIForm.mTextCreator.addTextInstance("00000000000000000000000000000000000", 0, 0, 0.65f, MAIN_Z - 2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
        mPlayersGameMode.parentUIObject = mPlayersButton;
        if (mUseLevelLayout)
        {
            mPlayersGameMode.positionFromTopLeft(0.50f, 0.20f);
        }
        mPlayersGameMode.hidden = true;

        // Starts with the configured selected country; `showPlayer` destroys this flag and builds
        // one for the shown player's country.
        mPlayersCountry = createCountryButton(mPlayersButton, mParent.mConfig.mSelectedIndexCountry);

        mPlayersMPScore = MyUIForm.mTextCreator.addTextInstance("      0", 0, 0, 0.65f, MAIN_Z - 2, Color.yellow, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mPlayersMPScore.parentUIObject = mPlayersButton;
        if (mUseLevelLayout)
        {
            mPlayersMPScore.positionFromTopRight(0.05f, 0.01f);
        }
        else
        {
            mPlayersMPScore.positionFromTopRight((mLongItem)?0.2f:0.27f, 0.01f);
        }
        mPlayersMPScore.hidden = true;
        
       
        mPlayersKill = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelKill"), 0, 0, 0.45f, MAIN_Z - 2, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mPlayersKill.parentUIObject = mPlayersButton;
        mPlayersKill.positionFromTopRight(0.30f, 0.48f);
        mPlayersKill.hidden = true;
        
        mPlayersKillCounter = MyUIForm.mTextCreator.addTextInstance("    0", 0, 0, 0.45f, MAIN_Z - 2, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mPlayersKillCounter.parentUIObject = mPlayersButton;
        mPlayersKillCounter.positionFromTopRight(0.30f, 0.43f);
        mPlayersKillCounter.hidden = true;
        
        mPlayersDeath = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelDeath"), 0, 0, 0.45f, MAIN_Z - 2, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mPlayersDeath.parentUIObject = mPlayersButton;
        mPlayersDeath.positionFromTopRight(0.30f, 0.30f);
        mPlayersDeath.hidden = true;
        
        mPlayersDeathCounter = MyUIForm.mTextCreator.addTextInstance("    0", 0, 0, 0.45f, MAIN_Z - 2, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mPlayersDeathCounter.parentUIObject = mPlayersButton;
        mPlayersDeathCounter.positionFromTopRight(0.30f, 0.25f);
        mPlayersDeathCounter.hidden = true;
        
        mPlayersOnline = UIButton.create(UI.firstToolkit,"offline.png","online.png", 0, 0, MAIN_Z - 2);
        mPlayersOnline.parentUIObject = mPlayersButton;
        mPlayersOnline.positionFromLeft(0.02f);
        mPlayersOnline.hidden = true;

        temp.destroy();
        temp = null;
    }

    /// <summary>
    /// Sprite name is the country id plus ".png" from the parent's config, so `aCountryIdx` must be
    /// a valid index into `mCountriesId`. The flag is scaled to 45x30 by `UI.UIScaleFactor`, placed
    /// further right on long rows, and created hidden and disabled.
    /// </summary>
    private UIButton createCountryButton(UIButton aParent, int aCountryIdx)
    {
        UIButton button = UIButton.create (mParent.mCountryUiToolkit, mParent.mConfig.mCountriesId[aCountryIdx] + ".png",mParent.mConfig.mCountriesId[aCountryIdx] + ".png", 0, 0, MAIN_Z - 2);
        button.parentUIObject = aParent;
        button.setSize (45 * UI.UIScaleFactor, 30 * UI.UIScaleFactor);
        button.positionFromLeft((mLongItem)?0.115f:0.03f);
        button.hidden = true;
        button.disabled = true;
        return button;
    }

    /// <summary>
    /// Clears user data before destroying each widget and nulls every field, so no other method of
    /// this row may be called afterwards.
    /// </summary>
    public void destroy ()
    {
        mParent = null;
        mPlayersButton.userData = null;
        mPlayersName.userData = null;
        mPlayersButton.userDataExtended = null;
        mPlayersName.userDataExtended = null;
        
        mPlayersButton.destroy ();
        mPlayersButton = null;
        mPlayersName.destroy ();
        mPlayersName = null;
        mPlayersGameMode.destroy ();
        mPlayersGameMode = null;
        mPlayersMPScore.destroy ();
        mPlayersMPScore = null;
        mPlayersScore.destroy ();
        mPlayersScore = null;
        mPlayersRank.destroy ();
        mPlayersRank = null;
        mPlayersCountry.destroy();
        mPlayersCountry = null;
        mPlayersKill.destroy();
        mPlayersKill = null;
        mPlayersKillCounter.destroy();
        mPlayersKillCounter = null;
        mPlayersDeath.destroy();
        mPlayersDeath = null;
        mPlayersDeathCounter.destroy();
        mPlayersDeathCounter = null;
        mPlayersOnline.destroy();
        mPlayersOnline = null;
    }

    /// <summary>
    /// Steps the alpha of every widget once per call, in or out, and only on a busy row. The
    /// button, name, game mode, MP score, score and rank labels step by 0.15; the flag, kill/death
    /// labels and online icon step by `MyUIForm.ALPHA_STEP`.
    /// </summary>
    public void updateWidgetsAlpha(bool aDecrease)
    {
        if (isThisSlotBusy())
        {
            if (aDecrease) { 
				mPlayersButton.decreaseAlpha (0.15f);
				mPlayersName.decreaseAlpha (0.15f);
                mPlayersGameMode.decreaseAlpha (0.15f);
				mPlayersMPScore.decreaseAlpha (0.15f);
				mPlayersScore.decreaseAlpha (0.15f);
				mPlayersRank.decreaseAlpha (0.15f);
                mPlayersCountry.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mPlayersKill.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mPlayersKillCounter.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mPlayersDeath.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mPlayersDeathCounter.decreaseAlpha(MyUIForm.ALPHA_STEP);
                mPlayersOnline.decreaseAlpha(MyUIForm.ALPHA_STEP);
			}
			else
			{
				mPlayersButton.increaseAlpha (0.15f);
				mPlayersName.increaseAlpha (0.15f);
                mPlayersGameMode.increaseAlpha (0.15f);
				mPlayersMPScore.increaseAlpha (0.15f);
				mPlayersScore.increaseAlpha (0.15f);
				mPlayersRank.increaseAlpha (0.15f);
                mPlayersCountry.increaseAlpha(MyUIForm.ALPHA_STEP);
                mPlayersKill.increaseAlpha(MyUIForm.ALPHA_STEP);
                mPlayersKillCounter.increaseAlpha(MyUIForm.ALPHA_STEP);
                mPlayersDeath.increaseAlpha(MyUIForm.ALPHA_STEP);
                mPlayersDeathCounter.increaseAlpha(MyUIForm.ALPHA_STEP);
                mPlayersOnline.increaseAlpha(MyUIForm.ALPHA_STEP);
			}
		}
	}
	
	/// <summary>
	/// Sets the same alpha on all widgets at once, again only on a busy row.
	/// </summary>
	public void setWidgetsAlpha(float aPercentage)
	{
		if (isThisSlotBusy())
        {
            mPlayersButton.setAlpha (aPercentage);
			mPlayersName.setAlpha (aPercentage);
            mPlayersGameMode.setAlpha (aPercentage);
			mPlayersMPScore.setAlpha (aPercentage);
			mPlayersScore.setAlpha (aPercentage);
			mPlayersRank.setAlpha (aPercentage);
            mPlayersCountry.setAlpha(aPercentage);
            mPlayersKill.setAlpha(aPercentage);
            mPlayersKillCounter.setAlpha(aPercentage);
            mPlayersDeath.setAlpha(aPercentage);
            mPlayersDeathCounter.setAlpha(aPercentage);
            mPlayersOnline.setAlpha(aPercentage);
		}
	}

    /// <summary>
    /// Copies the shown player's profile and stats into a new `MyUIContext` and hands it to the
    /// parent form's `showDialog`.
    /// </summary>
    private void onButtonUp (UIButton sender)
    {
        if (sender == mPlayersButton)
        {
            MyUIContext context = new MyUIContext();
            context.playerName = mPlayerInfo.playerName;
            context.scoreMP = mPlayerInfo.scoreMP;
            context.rankMP = mPlayerInfo.rankMP;
            context.countryIdx = mPlayerInfo.countryIndex;
            context.soldierColorIdx = mPlayerInfo.soldierColorIdx;
            context.soldierWeaponIdx = mPlayerInfo.soldierWeaponIdx;
            context.soldierCamoIdx = mPlayerInfo.soldierCamoIdx;
            context.soldierHeadColorIdx = mPlayerInfo.soldierHeadColorIdx;
            context.soldierHeadIdx = mPlayerInfo.soldierHeadIdx;
            context.roomId = mPlayerInfo.roomId;
            context.statKills = mPlayerInfo.statKills;
            context.statDeaths = mPlayerInfo.statDeaths;
            context.statHS = mPlayerInfo.statHS;
            context.statGP = mPlayerInfo.statGP;
            context.clan = mPlayerInfo.clan;
            mParent.showDialog(context);
        }
    }

    /// <summary>
    /// These getters read `mPlayerInfo` directly, so they need `showPlayer` to have set it first.
    /// </summary>
    public int getGameModeId()
    {
        return mPlayerInfo.gameModeId;
    }
    
    public string getLevelName()
    {
        return mPlayerInfo.levelName;
    }

    public string getPlayerName()
    {
        return mPlayerInfo.playerName;
    }

    /// <summary>
    /// Leaves the label text as is and registers the name with `MyUI` at the name label's current
    /// position, with the y coordinate negated, along with the player's clan.
    /// </summary>
    public void updatePlayerName(string aNewName)
    {
        if(aNewName != null)
        {
            MyUI.setPlayerNameInfo(aNewName, new Rect(mPlayersName.position.x, -mPlayersName.position.y, 0, 0), mPlayerInfo.clan);
        }
    }
    /// <summary>
    /// The game-mode label is shown only in spectator mode and carries the spectator text. Leaving
    /// spectator mode restores the short-row offsets (0.27) for name and MP score whatever
    /// `mLongItem` is.
    /// </summary>
    private void updateAsSpectator(bool aImASpectator)
    {
        mPlayersGameMode.hidden = !aImASpectator;
        mShowAsSpectator = aImASpectator;
        GameManager.debugLog("updateAsSpectator(): aShowAsSpectator --> " + mPlayersName.userDataExtended + " --> " + aImASpectator);
        mPlayersGameMode.text = LanguageManager.GetText("labelSpectator");
        if (aImASpectator)
        {
            mPlayersName.positionFromTopLeft(0.05f, 0.20f);
            mPlayersGameMode.positionFromTopLeft(0.50f, 0.35f);
            mPlayersMPScore.positionFromTopRight(0.05f, 0.01f);
        }
        else
        {
            mPlayersName.positionFromTopLeft(0.27f, 0.20f);
            mPlayersMPScore.positionFromTopRight(0.27f, 0.01f);
        }
    }
    
    /// <summary>
    /// A random match with `aShowInfo` false shows just "?". Otherwise the level name and mode id
    /// are matched by index against the parallel `MyConfig` tables. The matching title keys are
    /// localized and joined as "mode / level". If no entry matches, that key stays empty.
    /// </summary>
    public void updatePlayerGameMode(bool aShowInfo)
    {
        string gameModeTmpStr = string.Empty;
        string gameLevelTmpStr = string.Empty;

        mPlayersGameMode.hidden = false;
        
        if (mPlayerInfo.random && !aShowInfo)
        {
            mPlayersGameMode.text = "?";
            mPlayersGameMode.positionFromTopLeft(0.50f, 0.48f);
        }
        else
        {
            for (int i = 0; i < MyConfig.GameLevels.Length; i++)
            {
                if (mPlayerInfo.levelName.Equals (MyConfig.GameLevels [i]))
                {
                    gameLevelTmpStr = MyConfig.GameStringTitle [i];
                    break;
                }
            }
            
            for (int i = 0; i < MyConfig.GameModes.Length; i++)
            {
                if (mPlayerInfo.gameModeId == MyConfig.GameModes [i])
                {
                    gameModeTmpStr = MyConfig.GameModesTitleShort [i];
                    break;
                }
            }
            
            mPlayersGameMode.text = LanguageManager.GetText(gameModeTmpStr) + " / " + LanguageManager.GetText (gameLevelTmpStr);
            mPlayersGameMode.positionFromTopLeft(0.50f, 0.20f);
        }
    }
    
    public void updatePlayerRank ()
    {
        // For example, rank 3 displays as "3.".
        mPlayersRank.text = mPlayerInfo.rank + ".";
        mPlayersRank.hidden = false;
    }

    /// <summary>
    /// Returns -1 for a free slot; `getClan` returns null in the same case.
    /// </summary>
    public int getRank()
    {
        return mPlayerInfo != null && isThisSlotBusy() ? mPlayerInfo.rank : -1;
    }

    public string getClan()
    {
        return mPlayerInfo != null && isThisSlotBusy() ? mPlayerInfo.clan : null;
    }

    /// <summary>
    /// Skips the update while the label is faded below half alpha, which leaves the old text in
    /// place.
    /// </summary>
    public void updatePlayerScore ()
    {
        if (mPlayersScore.getAlpha () < 0.5f)
        {
            return;
        }
        
        // Pads by digit count for alignment. For example, 7 formats to "007" and shows as "
        // +7", 42 shows as "  +42", and 123 shows as "+123".
        string padded = string.Format ("{0:000}", mPlayerInfo.score);
        // Negative values get two spaces instead of "+" because `ToString` already supplies the
        // minus. For example, -5 formats to "-005", which matches neither prefix, so it shows as "
        // -5".
        string sign = mPlayerInfo.score >= 0?"+":"  ";
        
        if (padded.StartsWith ("00"))
        {
            mPlayersScore.text = "    " + sign + mPlayerInfo.score;
        }
        else if (padded.StartsWith ("0"))
        {
            mPlayersScore.text = "  " + sign + mPlayerInfo.score;
        }
        else
        {
            mPlayersScore.text = sign + mPlayerInfo.score.ToString();
        }
        
        mPlayersScore.hidden = false;
    }

    /// <summary>
    /// Only in ranked play: loads this match's score as the amount `updateAddingScore` will
    /// transfer into the MP score.
    /// </summary>
    public void startAddingScore ()
    {
        if (mPlayerInfo != null && GameManager.Manager.PlayingRanked)
        {
            mCurrentAddingScore = mPlayerInfo.score;
            
            // The counter is already loaded at this point, so a faded label still gets its score
            // added; only the pulse animation is skipped.
            if (mPlayersMPScore.getAlpha () < 0.5f)
            {
                return;
            }
            
            mPlayersMPScore.hidden = false;
            
            // Pulses the MP score label: scale 1 to 1.3 and colour to white over 0.5 s, each
            // reversing back.
            UIAnimation animScaleTarget = mPlayersMPScore.scaleFromTo (0.5f, new Vector3 (1.00f, 1.00f, 1.00f), new Vector3 (1.30f, 1.30f, 1.0f), Easing.Sinusoidal.easeOut);
            animScaleTarget.autoreverse = true;
            
            UIAnimation animColorTarget = mPlayersMPScore.colorTo(0.5f, new Color (1.00f,1.00f,1.00f), Easing.Sinusoidal.easeOut);
            animColorTarget.autoreverse = true;
        }
    }

    /// <summary>
    /// Moves one point from the pending counter into `scoreMP` and refreshes the label. For
    /// example, a pending score of 3 makes three calls return true and the fourth return false, so
    /// callers can repeat until false.
    /// </summary>
    public bool updateAddingScore ()
    {
        if (Math.Abs(mCurrentAddingScore) > 0 && GameManager.Manager.PlayingRanked)
        {
            if(mCurrentAddingScore < 0)
            {
                mPlayerInfo.scoreMP--;
                mCurrentAddingScore++;
            }
            else
            {
                mPlayerInfo.scoreMP++;
                mCurrentAddingScore--;
            }

            updatePlayerMPScore ();
            return true;
        }
        
        return false;
    }

    public void updatePlayerMPScore ()
    {
        // Four-digit alignment: 5 gives "0005" and six spaces, 42 gives "0042" and four spaces,
        // 512 gives "0512" and two spaces, and 1234 gets no padding. Negative values start with
        // "-", so they match no prefix and show plainly.
        string padded = string.Format ("{0:0000}", mPlayerInfo.scoreMP);
        
        if (padded.StartsWith ("000"))
        {
            mPlayersMPScore.text = "      " + mPlayerInfo.scoreMP;
        }
        else if (padded.StartsWith ("00"))
        {
            mPlayersMPScore.text = "    " + mPlayerInfo.scoreMP;
        }
        else if (padded.StartsWith ("0"))
        {
            mPlayersMPScore.text = "  " + mPlayerInfo.scoreMP;
        }
        else
        {
            mPlayersMPScore.text = mPlayerInfo.scoreMP.ToString();
        }

        mPlayersMPScore.hidden = false;
    }

    /// <summary>
    /// Kill and death counters use the same three-digit padding as the game score, without a sign.
    /// For example, 7 shows as "    7" and 42 as "  42".
    /// </summary>
    public void updatePlayerKillDeath()
    {
        string padded = string.Format("{0:000}", mPlayerInfo.kill);

        if (padded.StartsWith("00"))
        {
            mPlayersKillCounter.text = "    " + mPlayerInfo.kill;
        }
        else if (padded.StartsWith("0"))
        {
            mPlayersKillCounter.text = "  " + mPlayerInfo.kill;
        }
        else
        {
            mPlayersKillCounter.text = mPlayerInfo.kill.ToString();
        }

        mPlayersKillCounter.hidden = false;
        mPlayersKill.hidden = false;

        padded = string.Format("{0:000}", mPlayerInfo.death);

        if (padded.StartsWith("00"))
        {
            mPlayersDeathCounter.text = "    " + mPlayerInfo.death;
        }
        else if (padded.StartsWith("0"))
        {
            mPlayersDeathCounter.text = "  " + mPlayerInfo.death;
        }
        else
        {
            mPlayersDeathCounter.text = mPlayerInfo.death.ToString();
        }
        mPlayersDeathCounter.hidden = false;
        mPlayersDeath.hidden = false;
    }
    
    public void updatePlayerOnline()
    {
        // The button's highlighted sprite is `online.png` and its normal one `offline.png`, so
        // highlighting switches the icon.
        mPlayersOnline.highlighted = mPlayerInfo.online;
        mPlayersOnline.hidden = false;
    }
    
    public void highlight(bool aHighlight)
    {
        mPlayersButton.highlighted = aHighlight;
    }

    /// <summary>
    /// Does nothing on a busy row or for an empty name, so a slot must be freed with
    /// `hidePlayer(true)` before it can show another player. Any exception inside is logged and not
    /// rethrown.
    /// </summary>
    public void showPlayer (string aMemberName, MyUIPlayerInfo aPlayerInfo, bool aShowAsSpectator = false)
    {
        if (isThisSlotBusy() || string.IsNullOrEmpty(aMemberName))
        {
            return;
        }
        
        try
        {
            // Target position stored by `create`; `showPlayer` therefore requires `create` to have
            // run.
            Vector3 userData = (Vector3)mPlayersButton.userData;
            mPlayerInfo = aPlayerInfo;

            updatePlayerName(aMemberName);
            
            mPlayersCountry.destroy();
            mPlayersCountry = createCountryButton(mPlayersButton, aPlayerInfo.countryIndex);

            if(mShowInGame || mShowRank)
            { 
                // Highlights the local player's row. On rank-only lists (not in-game), this
                // happens only while no MFi controller is connected.
                if(mShowInGame || !GameManager.Manager.mAppManager.PlayerEventHandler.IsMFiControllerConnected.Get.Invoke())
                    mPlayersButton.highlighted = GameManager.Manager.IsLocalPlayer(aMemberName);
            }
        
            // From here on the slot counts as busy.
            mPlayersName.userDataExtended = aMemberName;
            mPlayersButton.userDataExtended = this;
            mPlayersButton.hidden = false;
            // While rows are in hidden mode, the flag stays hidden.
            if(!HiddenMode)
                mPlayersCountry.hidden = false;
        
            // The game score is shown only together with the MP score.
            if (mShowMPScore)
            {
                updatePlayerMPScore ();
                
                if(mShowGameScore)
                {
                    updatePlayerScore ();
                }
            }

            if (mShowRank)
            {
                updatePlayerRank ();
            }
        
            if (mShowInGame || mShowGameScore)
            {
                updatePlayerKillDeath ();
            }
        
            if (mUseLevelLayout)
            {
                updatePlayerGameMode(false);
            }
            
            if(aShowAsSpectator)
            {
                updateAsSpectator(aShowAsSpectator);
            }
            
            if (mShowOnlineStatus)
            {
                updatePlayerOnline();
            }
 
        
            // Slides to the stored target over one second when entering animated. Otherwise the
            // 0.0001 s duration makes it effectively an immediate jump.
            UIAnimation animTarget = mPlayersButton.positionTo(((mAnimEnter) ? 1.00f : 0.0001f), new Vector3(userData.x,userData.y,userData.z), Easing.Exponential.easeOut);

            // Re-registers the name overlay at the label's new position on every animation step so
            // it follows the sliding button. It reads the name from the busy marker, so a row
            // freed mid-animation stops drawing it.
            animTarget.onMove += o => {
                if(mPlayersName != null)
                {
                    string playerName = (string)mPlayersName.userDataExtended;
        
                    if(!string.IsNullOrEmpty(playerName))
                    {
                        MyUI.setPlayerNameInfo(playerName, new Rect(mPlayersName.position.x, -mPlayersName.position.y, 0, 0), mPlayerInfo.clan);
                        MyUI.showPlayerNameInfo(mLongItem);
                    }
                }

            };
        
            if (mAnimEnter && !mUseLevelLayout)
            {
                // If rows entered hidden mode during the slide, this row is hidden (without
                // clearing) once it arrives; plain list rows become tappable only after arriving.
                animTarget.onComplete += o => { 
            
                    if (HiddenMode)
                    {
                        hidePlayer(false);
                    }
                    if(!mShowInGame && !mShowRank)
                    {
                        mPlayersButton.disabled = false;
                    }
                };
            }
            else if(!mAnimEnter)
            {
                // Without an enter animation, the name overlay is registered at once because the
                // row is already in place.
                MyUI.setPlayerNameInfo(aMemberName, new Rect(mPlayersName.position.x, -mPlayersName.position.y, 0, 0), mPlayerInfo.clan);
                MyUI.showPlayerNameInfo(mLongItem);
            }
        }
        catch (Exception e)
        {
            GameManager.debugLog("Exception showPlayer() --> " + e);
        }
    }
    
    /// <summary>
    /// The only busy test in the class: a name stored on the name label.
    /// </summary>
    public bool isThisSlotBusy()
    {
        return (mPlayersName.userDataExtended != null);
    }

    /// <summary>
    /// Restores only the button, flag, MP score, and, depending on flags, the online icon and
    /// game-mode label; rank, score, name and kill/death labels stay hidden. It also clears the
    /// shared `HiddenMode` for every row.
    /// </summary>
    public void unhidePlayer (bool aForceAsNotSpectator = false)
    {
        if (isThisSlotBusy())
        {
            mPlayersButton.hidden = false;
            mPlayersCountry.hidden = false;
            mPlayersMPScore.hidden = false;
            if (mShowOnlineStatus)
            {
                mPlayersOnline.hidden = false;
            }
            if (mUseLevelLayout)
            {
                mPlayersGameMode.hidden = false;
            }
            if(mShowAsSpectator)
            {
                // Passing `aForceAsNotSpectator` applies the normal layout, which hides the
                // game-mode label and clears `mShowAsSpectator`, so later calls no longer restore
                // spectator mode.
                updateAsSpectator(aForceAsNotSpectator?false:true);
            }
            HiddenMode = false;
        }
    }
    
    /// <summary>
    /// With `aClear` true, frees the slot: removes the name overlay and clears the busy marker, but
    /// keeps `mPlayerInfo`. With false, keeps the player and switches the shared `HiddenMode` on.
    /// Either way, every widget is hidden.
    /// </summary>
    public void hidePlayer (bool aClear=true)
    {
        if (isThisSlotBusy()) 
        {
            if (aClear) 
            { 
                string playerName = (string)mPlayersName.userDataExtended;

                MyUI.removePlayerNameInfo(playerName);
                mPlayersName.text = String.Empty;
                mPlayersName.userData = null;
                mPlayersName.userDataExtended = null;
            }
            else
            {
                HiddenMode = true;
            }
            
            mPlayersButton.hidden = true;
            mPlayersName.hidden = true;
            mPlayersGameMode.hidden = true;
            mPlayersCountry.hidden = true;
            mPlayersMPScore.hidden = true;
            mPlayersRank.hidden = true;
            mPlayersScore.hidden = true;
            mPlayersKill.hidden = true;
            mPlayersKillCounter.hidden = true;
            mPlayersDeath.hidden = true;
            mPlayersDeathCounter.hidden = true;
            mPlayersOnline.hidden = true;
        }
    }
}
