/*
 * Shows a score dialog of eight player rows filled from matchmaking membership events.
 * createDialog builds the rows and two team headers, whose text reflects the team result when
 * ranks are shown. It then subscribes to GameManager.On_MP_Match_Joined and, while a match runs,
 * asks matchmaking to broadcast its members. Each event adds the player by rank to one of three
 * lists, and the event flagged as last fills the rows from those lists, skipping spectators. Alpha
 * fades and score counting are passed through to each MyUIPlayerItem; destroy unsubscribes and
 * clears the lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyUIInGameScoreDialog : MyUIDialog
{
    /// <summary>
    /// Depth passed to every header button and row created here.
    /// </summary>
    private const int MAIN_Z = 2;

    private UIButton mRedButton;
    private UIButton mGreenButton;

    private UITextInstance mRedCaption;
    private UITextInstance mGreenCaption;

    /// <summary>
    /// Fixed at eight rows; in team games rows 0 to 3 hold red players and rows 4 to 7 green
    /// players.
    /// </summary>
    private MyUIPlayerItem[] mPlayersItem = new MyUIPlayerItem[8];

    /// <summary>
    /// Kept sorted by ascending rank. Non-team games fill mPlayersOrder; team games fill the red
    /// and green lists.
    /// </summary>
    private List<MyUIPlayerInfo> mPlayersOrder = new List<MyUIPlayerInfo>();
    private List<MyUIPlayerInfo> mPlayersOrderGreen = new List<MyUIPlayerInfo>();
    private List<MyUIPlayerInfo> mPlayersOrderRed = new List<MyUIPlayerInfo>();

    public MyUIInGameScoreDialog(MyUIForm aParentForm, MyUIContext aContext) :
        base(aParentForm, aContext)
    {

    }

    public override void createDialog()
    {
        // Stays true only if neither team was reported as winner, which selects the draw labels
        // below.
        bool lCustomGame = true;

        base.createDialog();
        // Created only to measure a row height for the layout maths, and destroyed once the rows
        // are placed.
        UIButton lWinnerButton = UIButton.create(UI.firstToolkit, "text_button_black_long.png", "text_button_black_long.png");
        lWinnerButton.hidden = true;

        string lTextRedTeam = LanguageManager.GetText("labelRedTeam");
        // Result labels apply only in team games with ranks shown and a matchmaking instance
        // present; otherwise both headers keep their plain team names.
        if (mContext.teamGamePlay && mContext.showRank && GameManager.Manager.matchmaking != null && GameManager.Manager.matchmaking.controller.isTeam1Winners())
        {
            lTextRedTeam = LanguageManager.GetText("labelRedTeamWin");
            lCustomGame = false;
        }

        string lTextGreenTeam = LanguageManager.GetText("labelGreenTeam");
        if (mContext.teamGamePlay && mContext.showRank && GameManager.Manager.matchmaking != null && GameManager.Manager.matchmaking.controller.isTeam2Winners())
        {
            lTextGreenTeam = LanguageManager.GetText("labelGreenTeamWin");
            lCustomGame = false;
        }

        // Both teams get draw labels when ranks are shown but neither winner check passed.
        if (mContext.teamGamePlay && mContext.showRank && lCustomGame)
        {
            lTextRedTeam = LanguageManager.GetText("labelRedTeamDraw");
            lTextGreenTeam = LanguageManager.GetText("labelGreenTeamDraw");
        }

        mRedButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
        mRedCaption = MyUIForm.mTextCreator.addTextInstance(lTextRedTeam, 0, 0, 0.85f, 1, Color.red, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mRedCaption.parentUIObject = mRedButton;
        // Each header button is sized to its caption, and the caption is pinned to the button's
        // top-left.
        mRedButton.setSize(mRedCaption.width, mRedCaption.height);
        mRedCaption.positionFromTopLeft(0f, 0f);
        // Headers exist in every mode but are visible only in team games.
        mRedCaption.hidden = !mContext.teamGamePlay;

        mGreenButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
        mGreenCaption = MyUIForm.mTextCreator.addTextInstance(lTextGreenTeam, 0, 0, 0.85f, 1, Color.black, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mGreenCaption.parentUIObject = mGreenButton;
        mGreenButton.setSize(mGreenCaption.width, mGreenCaption.height);
        mGreenCaption.positionFromTopLeft(0f, 0f);
        mGreenCaption.hidden = !mContext.teamGamePlay;

        /// PLAYERS
        float lNameTopSpace = FIRST_COLUMN_TOP - 0.03f; /// ALIGNMENT - First Button Leader Board

        float lTopSpace = 0.02f;
        // Row height as a fraction of the panel height, the unit for vertical spacing.
        float lUIObjectHeightPercentage = lWinnerButton.height / mVerticalPanel.height;

        for (int i = 0; i < mPlayersItem.Length; ++i)
        {
            // Row i sits i+1 steps below lNameTopSpace, one step being a row height plus 0.02.
            // With a row height of 0.08, row 0 is 0.10 down and row 4 is 0.50 down.
            float lTopPerc = lNameTopSpace + (i + 1) * (lUIObjectHeightPercentage + lTopSpace);
            // In this branch i is at least 4, so green rows get the same formula plus one extra
            // row height, which leaves room for the green header; row 4 moves from 0.50 to 0.58 in
            // the example.
            if (mContext.teamGamePlay && i >= 4)
            {
                lTopPerc = lNameTopSpace + (Mathf.Max(i, 4) + 1) * (lUIObjectHeightPercentage + lTopSpace);
                lTopPerc += lUIObjectHeightPercentage;
            }

            mPlayersItem[i] = new MyUIPlayerItem(mParentForm, true, mContext.animEnterPlayer, mContext.showScore, mContext.showRank, mContext.showGameScore, mContext.showInGameInfo, false, false);
            // Positions are converted to panel pixels, and the top is truncated to an integer.
            mPlayersItem[i].create(FIRST_COLUMN_LEFT * mVerticalPanel.width, (int)mVerticalPanel.width, (int)(lTopPerc * mVerticalPanel.height), MAIN_Z);
        }

        // Children are added in one begin/end update with zero spacing, and the rows keep the
        // positions computed above.
        mVerticalPanel.beginUpdates();
        mVerticalPanel.spacing = 0;
        mVerticalPanel.addChild(mRedButton, mGreenButton);

        for (int i = 0; i < mPlayersItem.Length; ++i)
        {
            mVerticalPanel.addChild(mPlayersItem[i].mPlayersButton);
        }
        mVerticalPanel.endUpdates();

        if (mContext.teamGamePlay)
        {
            // Headers are placed after the panel update. The green header sits 4.85 steps below
            // the first column top (0.485 with a 0.08 row height), above the first green row.
            mRedButton.positionFromTopLeft(FIRST_COLUMN_TOP, FIRST_COLUMN_LEFT);
            mGreenButton.positionFromTopLeft(FIRST_COLUMN_TOP + (5 - 0.15f) * (lUIObjectHeightPercentage + lTopSpace), FIRST_COLUMN_LEFT);
        }

        lWinnerButton.destroy();

        // The subscription comes before the broadcast request so that the member events it
        // produces reach onMatchJoined.
        GameManager.On_MP_Match_Joined += onMatchJoined;
        if (mContext.matchRunning && GameManager.Manager.matchmaking != null)
        {
            GameManager.Manager.matchmaking.broadcastMatchMembers(false);
        }
    }

    public override void destroy()
    {
        MyUI.clearPlayerNameInfo();

        base.destroy();

        // Unsubscribing stops later member events from reaching the rows destroyed below; each row
        // is hidden before it is destroyed.
        GameManager.On_MP_Match_Joined -= onMatchJoined;

        mRedButton.destroy();
        mRedButton = null;

        mRedCaption.destroy();
        mRedCaption = null;

        mGreenButton.destroy();
        mGreenButton = null;

        mGreenCaption.destroy();
        mGreenCaption = null;

        for (int i = 0; i < mPlayersItem.Length; ++i)
        {
            mPlayersItem[i].hidePlayer(true);
            mPlayersItem[i].destroy();
        }

        // onMatchJoined only ever adds to these lists, so they are emptied here along with the
        // rows.
        mPlayersOrder.Clear();
        mPlayersOrderGreen.Clear();
        mPlayersOrderRed.Clear();
    }

    public override void updateWidgetsAlpha(bool aDecrease)
    {
        base.updateWidgetsAlpha(aDecrease);

        // Each row fades by the same step as the headers.
        for (int i = 0, length = mPlayersItem.Length; i < length; ++i)
        {
            mPlayersItem[i].updateWidgetsAlpha(aDecrease);
        }

        if (aDecrease)
        {
            mRedButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mRedCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mGreenButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mGreenCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
        }
        else
        {
            mRedButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mRedCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
            mGreenButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mGreenCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
        }
    }

    public override void setWidgetsAlpha(float aPercentage)
    {
        base.setWidgetsAlpha(aPercentage);

        for (int i = 0, length = mPlayersItem.Length; i < length; ++i)
        {
            mPlayersItem[i].setWidgetsAlpha(aPercentage);
        }

        mRedButton.setAlpha(aPercentage);
        mRedCaption.setAlpha(aPercentage);
        mGreenButton.setAlpha(aPercentage);
        mGreenCaption.setAlpha(aPercentage);
    }

    public void startAddingScore()
    {
        for (int i = 0, length = mPlayersItem.Length; i < length; ++i)
        {
            mPlayersItem[i].startAddingScore();
        }
    }

    /// <summary>
    /// Every row is advanced on each call, even after one has reported progress. The result stays
    /// true while any row is still counting, so callers can repeat until it returns false.
    /// </summary>
    public bool updateAddingScore()
    {
        bool lUpdate = false;
        for (int i = 0, length = mPlayersItem.Length; i < length; ++i)
        {
            if (mPlayersItem[i].updateAddingScore())
            {
                lUpdate = true;
            }
        }

        return lUpdate;
    }

    /// <summary>
    /// Adds one member to the rank-sorted list for its team, or to the shared list in non-team
    /// games, and writes the lists into the rows when aLastMember is set.
    /// </summary>
    private void onMatchJoined(string aMemberName, MyUIPlayerInfo aPlayerInfo, bool aLastMember)
    {
        try
        {
            bool aPlayerExists = false;
            List<MyUIPlayerInfo> lCurrentPlayerList = mPlayersOrder;

            if (mContext.teamGamePlay)
            {
                if (aPlayerInfo.redTeam)
                {
                    lCurrentPlayerList = mPlayersOrderRed;
                }
                else
                {
                    lCurrentPlayerList = mPlayersOrderGreen;
                }
            }

            // Players are matched by name, so a repeated event for the same name is ignored rather
            // than listed twice.
            for (int i = 0; i < lCurrentPlayerList.Count; i++)
            {
                if (lCurrentPlayerList[i].playerName.Equals(aPlayerInfo.playerName))
                {
                    aPlayerExists = true;
                    break;
                }
            }

            if (!aPlayerExists)
            {
                bool lPlayerAdded = false;
                // The player goes in before the first entry with a strictly higher rank, so equal
                // ranks keep arrival order. Into ranks [1, 3, 3], a rank 2 goes to index 1 and
                // another rank 3 is appended.
                for (int i = 0; i < lCurrentPlayerList.Count; i++)
                {
                    if (aPlayerInfo.rank < lCurrentPlayerList[i].rank)
                    {
                        lCurrentPlayerList.Insert(i, aPlayerInfo);
                        lPlayerAdded = true;
                        break;
                    }
                }
                if (!lPlayerAdded)
                {
                    lCurrentPlayerList.Add(aPlayerInfo);
                }
            }

            if (aLastMember)
            {
                if (mContext.teamGamePlay)
                {
                    // Red players fill rows from 0 and green players from row 4, each skipping
                    // spectators, so a team's visible rows stay contiguous. Rows not reached keep
                    // whatever they showed before.
                    int lCurrentIndex = 0;
                    for (int j = 0; j < mPlayersOrderRed.Count; j++)
                    {
                        if (!GameManager.Manager.matchmaking.controller.isPlayerSpectator(mPlayersOrderRed[j].playerName))
                        {
                            mPlayersItem[lCurrentIndex].showPlayer(mPlayersOrderRed[j].playerName, mPlayersOrderRed[j], false);
                            lCurrentIndex++;
                        }
                    }
                    lCurrentIndex = 4;
                    int lPlayersOrderGreenIndex = 0;
                    // j only counts iterations: lPlayersOrderGreenIndex walks the green list,
                    // while lCurrentIndex advances only for non-spectators.
                    for (int j = 4; j < mPlayersOrderGreen.Count + 4; j++)
                    {
                        if (!GameManager.Manager.matchmaking.controller.isPlayerSpectator(mPlayersOrderGreen[lPlayersOrderGreenIndex].playerName))
                        {
                            mPlayersItem[lCurrentIndex].showPlayer(mPlayersOrderGreen[lPlayersOrderGreenIndex].playerName, mPlayersOrderGreen[lPlayersOrderGreenIndex], false);
                            lCurrentIndex++;
                        }
                        lPlayersOrderGreenIndex++;
                    }
                }
                else
                {
                    int lCurrentIndex = 0;
                    for (int j = 0; j < lCurrentPlayerList.Count; j++)
                    {
                        if (!GameManager.Manager.matchmaking.controller.isPlayerSpectator(lCurrentPlayerList[j].playerName))
                        {
                            mPlayersItem[lCurrentIndex].showPlayer(lCurrentPlayerList[j].playerName, lCurrentPlayerList[j], false);
                            lCurrentIndex++;
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            // Any failure in the handler is logged, unused assets are unloaded, a garbage
            // collection is forced and the exception is reported; the exception is not rethrown.
            GameManager.debugLog("onMatchJoined(): Exception bro --> " + ex);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            GameManager.Manager.reportExceptionDetected("Exception MyInGameScoreDialog::onMatchJoined --> " + ex.ToString());
        }
    }
}
