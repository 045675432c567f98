/*
 * Base class for UI screens. It moves a focus highlight between registered widgets in response to
 * GameManager input events, and it passes navigation, level-load and animation requests to
 * listeners through static events. The constructor looks up the scene toolkits and config, builds
 * one hidden highlight sprite and subscribes its handlers to GameManager events; destroy() removes
 * those subscriptions and preDestroy() releases the sprite. Subclasses register focusable widgets
 * in order and pick a default. Next and previous events then walk that list, and setFocus sizes
 * and places the highlight from the int kind stored in each widget's userDataExtended. The radio
 * helpers set the selected and disabled flags of two or three toggles from one of them, then
 * brighten the lit one and dim the rest.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public abstract class MyUIForm
{
    /// <summary>
    /// Static, so every form shares it; each constructor sets it back to no wrapping and width 0,
    /// and any change a form makes reaches all other forms too.
    /// </summary>
    public static UIText mTextCreator = new UIText("at2x", "at.png");

    public MyConfig mConfig;

    // Fading step of the widgets' alpha (MyUI.FADING_STEP_PERCENTAGE)
    public const float ALPHA_STEP = MyUI.FADING_STEP_PERCENTAGE;
    protected const float PERCENTAGE = MyUI.FADING_STEP_PERCENTAGE;

    /// <summary>
    /// Scaled at construction and truncated to int; with UI.UIScaleFactor 1.5 this gives 495.
    /// </summary>
    protected int BUTTON_WIDTH_DLG = (int)(330 * UI.UIScaleFactor);
    protected int BUTTON_WIDTH_SMALL_DLG = (int)(212 * UI.UIScaleFactor);
    protected int BUTTON_WIDTH_EXSMALL_DLG = (int)(180 * UI.UIScaleFactor);
    /// <summary>
    /// Declared float but truncated through int first, so a factor of 1.33 gives 266, not 266.0.
    /// </summary>
    protected float CUSTOMIZED_TEXT_WIDTH = (int)(200 * UI.UIScaleFactor);
    protected int EDGE_STD_OFFSET = (int)(10 * UI.UIScaleFactor);

    protected int mProgressCharIndex = 0;
    public bool mProgressRunning = false;

    public short mScreenId;                // ID for UI representation
    protected UIButton mBackButton;

    public UIToolkit mCountryUiToolkit = null;
    public UIToolkit mGameUiToolkit = null;
    public UIToolkit mSoldierUiToolkit = null;

    public MyUIContext mContext;

    /// <summary>
    /// False at construction and set false again just before the form asks to leave (purchase,
    /// random match); only setFormReady makes it true.
    /// </summary>
    protected bool mFormIsReady;

    /// <summary>
    /// Widget that next and previous search for in mActionableButtons; if it is missing from that
    /// list, neither of them moves.
    /// </summary>
    private UIObject mFocusButton = null;
    /// <summary>
    /// Target of setFocus(), refreshLayout and a controller connecting.
    /// </summary>
    private UIObject mDefaultButton = null;
    /// <summary>
    /// onCancel casts this straight to UIButton, so anything stored here must be one.
    /// </summary>
    private UIObject mDefaultNegativeButton = null;

    /// <summary>
    /// One highlight sprite per form, created hidden and disabled on UI.firstToolkit; setFocus and
    /// refreshFocus resize and move it over the focused widget.
    /// </summary>
    private UIButton mFocusSelectionButton = null;

    /// <summary>
    /// Set by hideFocusButton and cleared by clearFocusButton; while set, setFocus shows the
    /// highlight only on the back button.
    /// </summary>
    private bool mFocusTransparent = false;

    /// <summary>
    /// Order of this list is the navigation order for next and previous.
    /// </summary>
    private List<UIObject> mActionableButtons = new List<UIObject>();
    /// <summary>
    /// When true, selecting a focused UIButton acts as cancel instead of tapping it.
    /// </summary>
    protected bool mScrollerSelectorScreen = false;
    /// <summary>
    /// Single-slot snapshot for pushNavigation/popNavigation; a second push overwrites the first.
    /// </summary>
    private List<UIObject> mActionableButtons2 = new List<UIObject>();
    private UIObject mDefaultButton2 = null;
    private UIObject mDefaultNegativeButton2 = null;
    /// <summary>
    /// GameObject.Find returns null for a missing object and GetComponent then throws, so the four
    /// named objects must exist before any form is built. The static GameManager events keep this
    /// form referenced until destroy() removes the handlers.
    /// </summary>
    public MyUIForm(short aScreenId, MyUIContext aContext = null)
    {
        mScreenId = aScreenId;
        mContext = aContext;
        mFormIsReady = false;
        mCountryUiToolkit = GameObject.Find("UIToolkit_country").GetComponent<UIToolkit>();
        mGameUiToolkit = GameObject.Find("UIToolkit_game").GetComponent<UIToolkit>();
        mSoldierUiToolkit = GameObject.Find("UIToolkit_soldier").GetComponent<UIToolkit>();
        mConfig = GameObject.Find("AppControler").GetComponent<MyConfig>();
        mTextCreator.wrapMode = UITextLineWrapMode.None;
        mTextCreator.lineWrapWidth = 0;
        mFocusSelectionButton = UIButton.create(UI.firstToolkit, "focus_selected.png", "focus_selected.png", 0, 0, 11);
        mFocusSelectionButton.hidden = true;
        mFocusSelectionButton.disabled = true;
        GameManager.On_MP_Match_End += onMatchEnd;
        GameManager.On_MP_Round_End_Starts += onRoundEndStarts;
        GameManager.On_MP_Round_End_Ends += onRoundEndEnds;
        GameManager.On_MP_Match_Left_Indirect += onMatchLeftIndirectly;
        GameManager.On_Next_Actionable_Item += setNextFocus;
        GameManager.On_Previous_Actionable_Item += setPreviousFocus;
        GameManager.On_Actionable_Cancel += onCancel;
        GameManager.On_Actionable_Select += onSelect;
        GameManager.On_MFi_Controller_Config_Changed += onMFiConfigChanged;
        GameManager.On_InApp_Purchase_Completed += onPurchaseComplete;
        GameManager.debugLog("MyUIForm(): mScreenId = " + mScreenId + ", mContext = " + mContext);
    }
    /// <summary>
    /// Marks the form not ready, then sends it back: after a purchase it disconnects and returns to
    /// the main screen with error 14, otherwise it returns to the lobby with error 10. The about
    /// and main screens ignore the event.
    /// </summary>
    void onPurchaseComplete(string aProductId, bool aPurchased)
    {
        if (mScreenId == MyUI.SCREEN_ABOUT || mScreenId == MyUI.SCREEN_MAIN) return;
        GameManager.debugLog("onPurchaseComplete(): " + aProductId + " --> " + aPurchased);

        mFormIsReady = false;
        MyUIContext ctx = new MyUIContext();
        if (aPurchased)
        {
            GameManager.Manager.disconnectFromMPServer();
            ctx.errorId = 14;
            navigateBack(MyUI.SCREEN_MAIN, ctx);
        }
        else
        {
            ctx.errorId = 10;
            navigateBack(MyUI.SCREEN_MPLOBBY, ctx);
        }
    }

    /// <summary>
    /// A connect with a default widget focuses it; a disconnect, or a form with no default, hides
    /// the highlight.
    /// </summary>
    public virtual void onMFiConfigChanged(bool aConnected)
    {
        if (mDefaultButton != null && aConnected)
        {
            setFocus(mDefaultButton);
        }
        else
        {
            mFocusSelectionButton.hidden = true;
        }
    }

    /// <summary>
    /// Copies the items rather than the list, so later fill, add or remove calls leave the snapshot
    /// intact; mFocusButton is not saved.
    /// </summary>
    protected void pushNavigation()
    {
        mActionableButtons2.Clear();
        foreach (var item in mActionableButtons)
        {
            mActionableButtons2.Add(item);
        }
        mDefaultButton2 = mDefaultButton;
        mDefaultNegativeButton2 = mDefaultNegativeButton;
    }

    /// <summary>
    /// mFocusButton keeps its current value; if that widget is not in the restored list, next and
    /// previous do nothing until focus is set again.
    /// </summary>
    protected void popNavigation()
    {
        mActionableButtons.Clear();
        foreach (var item in mActionableButtons2)
        {
            mActionableButtons.Add(item);
        }
        mDefaultButton = mDefaultButton2;
        mDefaultNegativeButton = mDefaultNegativeButton2;
    }

    /// <summary>
    /// Replaces the whole list; with no arguments it stays empty, and next and previous then do
    /// nothing because of their Count check.
    /// </summary>
    protected void fillActionableButtons(params UIObject[] aChildren)
    {
        mActionableButtons.Clear();
        if (aChildren != null && aChildren.Length > 0)
        {
            foreach (UIObject child in aChildren)
            {
                mActionableButtons.Add(child);
            }
        }
    }

    /// <summary>
    /// Appends in call order and allows duplicates; with a duplicate, next moves on from the first
    /// match only.
    /// </summary>
    protected void addActionableButtons(params UIObject[] aChildren)
    {
        if (aChildren != null && aChildren.Length > 0)
        {
            foreach (UIObject child in aChildren)
            {
                mActionableButtons.Add(child);
            }
        }
    }

    /// <summary>
    /// List.Remove drops only the first occurrence of each argument and ignores widgets that are
    /// not listed.
    /// </summary>
    protected void removeActionableButtons(params UIObject[] aChildren)
    {
        if (aChildren != null && aChildren.Length > 0)
        {
            foreach (UIObject child in aChildren)
            {
                mActionableButtons.Remove(child);
            }
        }
    }

    /// <summary>
    /// The default negative button takes priority; the back button is used only when it exists and
    /// is visible; otherwise cancel does nothing.
    /// </summary>
    private void onCancel()
    {
        if (mDefaultNegativeButton != null)
        {
            UIButton lUIButton = (UIButton)mDefaultNegativeButton;
            lUIButton.simulateTap();
        }
        else if (mBackButton != null && !mBackButton.hidden)
        {
            mBackButton.simulateTap();
        }
    }

    /// <summary>
    /// Does nothing without a focused widget. A toggle is flipped only when it is enabled, and
    /// toggle() then always receives true as its second argument, whatever the new state; other
    /// widget types, such as sliders, are ignored.
    /// </summary>
    private void onSelect()
    {
        if (mFocusButton != null)
        {
            UIButton lUIButton = mFocusButton as UIButton;
            UIToggleButton lUIToggleButton = mFocusButton as UIToggleButton;
            if (lUIButton != null)
            {
                if (mScrollerSelectorScreen)
                {
                    onCancel();
                }
                else
                {
                    lUIButton.simulateTap();
                }
            }
            else if (lUIToggleButton != null && !lUIToggleButton.disabled)
            {
                lUIToggleButton.selected = !lUIToggleButton.selected;
                toggle(lUIToggleButton, true);
            }
        }
    }

    protected void setDefaultNegativeButton(UIObject aButton)
    {
        mDefaultNegativeButton = aButton;
    }

    /// <summary>
    /// Sets the focus anchor too but does not move the highlight; the highlight appears only after
    /// setFocus(), refreshLayout or a controller connect.
    /// </summary>
    protected void setDefaultButton(UIObject aButton)
    {
        mDefaultButton = aButton;
        mFocusButton = aButton;
    }

    /// <summary>
    /// Does nothing when no default is set or no controller is connected.
    /// </summary>
    protected void setFocus()
    {
        setFocus(mDefaultButton);
    }

    /// <summary>
    /// Draws the standard padded box around any object whatever its kind, ignores transparent mode
    /// and player items, and only acts while a controller is connected. Example at scale 2 with a
    /// 100x40 object: box 112x52, offsets 6 and 6, placed at x-6, y+6.
    /// </summary>
    protected void refreshFocus(UIObject aSprite)
    {
        if (aSprite != null && mFocusSelectionButton != null)
        {
            if (GameManager.Manager.mAppManager.PlayerEventHandler.IsMFiControllerConnected.Get())
            {
                float lWidth = 6;
                float lHeight = 6;
                float lLeftOffSet = 0;
                float lTopOffSet = 0;
                mFocusSelectionButton.hidden = false;
                lWidth = aSprite.width + 6 * UI.UIScaleFactor;
                lHeight = aSprite.height + 6 * UI.UIScaleFactor;
                lLeftOffSet = (lWidth - aSprite.width) / 2f;
                lTopOffSet = (lHeight - aSprite.height) / 2f;
                mFocusSelectionButton.setSize(lWidth, lHeight);
                mFocusSelectionButton.position = new Vector3(aSprite.position.x - lLeftOffSet, aSprite.position.y + lTopOffSet, aSprite.position.z);
                mFocusButton = aSprite;
            }
        }
    }

    /// <summary>
    /// Needs a non-null widget and a connected controller, else it returns before touching
    /// anything. The previous widget's player item, if any, loses its highlight first.
    /// </summary>
    private void setFocus(UIObject aButton, bool aNext = true)
    {
        float lWidth = 6;
        float lHeight = 6;
        float lLeftOffSet = 0;
        float lTopOffSet = 0;
        if (aButton == null)
        {
            return;
        }
        if (!GameManager.Manager.mAppManager.PlayerEventHandler.IsMFiControllerConnected.Get())
        {
            return;
        }
        if (mFocusButton != null)
        {
            MyUIPlayerItem lPreviousItem = mFocusButton.userDataExtended as MyUIPlayerItem;
            if (lPreviousItem != null)
            {
                lPreviousItem.highlight(false);
            }
        }
        // userDataExtended holds a boxed int for focus kinds; unboxing null or any other type
        // throws and is swallowed, so -1 means "not a focus kind" here.
        int lUserData = -1;
        try
        {
            lUserData = (int)aButton.userDataExtended;
        }
        catch { }

        // The highlight is unhidden before the kind is checked; for a kind adjustSelection does
        // not know, it stays where it was and mFocusButton is not changed.
        if (lUserData != -1)
        {
            mFocusSelectionButton.hidden = false;
            if (mFocusTransparent)
            {
                if (aButton.Equals(mBackButton))
                {
                    showFocusButton();
                }
                else
                {
                    hideFocusButton();
                }
            }
            adjustSelection(aButton, lUserData, aNext, ref lWidth, ref lHeight, out lLeftOffSet, out lTopOffSet);
        }
        else
        {
            // Player items draw their own highlight, so the shared sprite is hidden on this path.
            mFocusSelectionButton.hidden = true;
            MyUIPlayerItem lNewItem = aButton.userDataExtended as MyUIPlayerItem;
            if (lNewItem != null)
            {
                if (lNewItem.mPlayersButton.hidden)
                {
                    // Scrolls by the row pitch (height plus 10 scaled) times the rank, minus one
                    // row when moving back. Example: height 80, scale 1, rank 3 gives scroll(-270)
                    // going forward and scroll(-180) going back.
                    float lOffSet = aNext ? 0f : -1f;
                    scroll((int)((lNewItem.mPlayersButton.height + 10 * UI.UIScaleFactor) * (lNewItem.getRank() + lOffSet)) * -1, true);
                }
                lNewItem.highlight(true);
            }
            // Set for any widget on this path, even one that is not a player item.
            mFocusButton = aButton;
        }
    }

    /// <summary>
    /// The incoming lWidth and lHeight values are overwritten and never read. The standard and
    /// scroll-button kinds pad the widget by 6 scaled units and centre it, shifting left and by the
    /// offset on y. The fixed kinds centre a fixed-size box inside the widget, adding the offset to
    /// x and subtracting it from y. Example for medium at scale 1 on a 150x80 button: box 116x56,
    /// offsets 17 and 12.
    /// </summary>
    private void adjustSelection(UIObject aButton, int lUserData, bool aNext, ref float lWidth, ref float lHeight, out float lLeftOffSet, out float lTopOffSet)
    {
        lLeftOffSet = 0;
        lTopOffSet = 0;
        // At scale 1 a 200x60 button gets a 206x66 box placed at x-3, y+3.
        if (lUserData == MyUI.FOCUS_BUTTON_TYPE_STD)
        {
            lWidth = aButton.width + 6 * UI.UIScaleFactor;
            lHeight = aButton.height + 6 * UI.UIScaleFactor;
            lLeftOffSet = (lWidth - aButton.width) / 2f;
            lTopOffSet = (lHeight - aButton.height) / 2f;
            mFocusSelectionButton.setSize(lWidth, lHeight);
            mFocusSelectionButton.position = new Vector3(aButton.position.x - lLeftOffSet, aButton.position.y + lTopOffSet, aButton.position.z);
            mFocusButton = aButton;
        }
        else if (lUserData == MyUI.FOCUS_BUTTON_TYPE_MEDIUM)
        {
            lWidth = 116 * UI.UIScaleFactor;
            lHeight = 56 * UI.UIScaleFactor;
            lLeftOffSet = (aButton.width - lWidth) / 2f;
            lTopOffSet = (aButton.height - lHeight) / 2f;
            mFocusSelectionButton.setSize(lWidth, lHeight);
            // Only the medium kind nudges the highlight 3 units up, and this offset is not scaled.
            mFocusSelectionButton.position = new Vector3(aButton.position.x + lLeftOffSet, aButton.position.y - lTopOffSet + 3, aButton.position.z);
            mFocusButton = aButton;
        }
        else if (lUserData == MyUI.FOCUS_BUTTON_TYPE_SMALL)
        {
            lWidth = 84 * UI.UIScaleFactor;
            lHeight = 56 * UI.UIScaleFactor;
            lLeftOffSet = (aButton.width - lWidth) / 2f;
            lTopOffSet = (aButton.height - lHeight) / 2f;
            mFocusSelectionButton.setSize(lWidth, lHeight);
            mFocusSelectionButton.position = new Vector3(aButton.position.x + lLeftOffSet, aButton.position.y - lTopOffSet, aButton.position.z);
            mFocusButton = aButton;
        }
        else if (lUserData == MyUI.FOCUS_BUTTON_TYPE_EXYSMALL)
        {
            lWidth = 66 * UI.UIScaleFactor;
            lHeight = 66 * UI.UIScaleFactor;
            lLeftOffSet = (aButton.width - lWidth) / 2f;
            lTopOffSet = (aButton.height - lHeight) / 2f;
            mFocusSelectionButton.setSize(lWidth, lHeight);
            mFocusSelectionButton.position = new Vector3(aButton.position.x + lLeftOffSet, aButton.position.y - lTopOffSet, aButton.position.z);
            mFocusButton = aButton;
        }
        else if (lUserData == MyUI.FOCUS_BUTTON_TYPE_EXSMALL)
        {
            lWidth = 56 * UI.UIScaleFactor;
            lHeight = 56 * UI.UIScaleFactor;
            lLeftOffSet = (aButton.width - lWidth) / 2f;
            lTopOffSet = (aButton.height - lHeight) / 2f;
            mFocusSelectionButton.setSize(lWidth, lHeight);
            mFocusSelectionButton.position = new Vector3(aButton.position.x + lLeftOffSet, aButton.position.y - lTopOffSet, aButton.position.z);
            mFocusButton = aButton;
        }
        else if (lUserData == MyUI.FOCUS_BUTTON_TYPE_EXXSMALL)
        {
            lWidth = 46 * UI.UIScaleFactor;
            lHeight = 48 * UI.UIScaleFactor;
            lLeftOffSet = (aButton.width - lWidth) / 2f;
            lTopOffSet = (aButton.height - lHeight) / 2f;
            mFocusSelectionButton.setSize(lWidth, lHeight);
            mFocusSelectionButton.position = new Vector3(aButton.position.x + lLeftOffSet, aButton.position.y - lTopOffSet, aButton.position.z);
            mFocusButton = aButton;
        }
        else if (lUserData == MyUI.FOCUS_BUTTON_TYPE_SCROLLBUTTON)
        {
            // The scroll button kind moves focus only if scroll() reports that it moved, so the base scroll(),
            // which returns false, never lets focus land here.
            int lOrientation = aNext ? 1 : -1;
            // Passes a one-unit step, +1 going forward and -1 going back; unlike the player-item
            // path, this step does not depend on widget size.
            if (scroll(lOrientation, true))
            {
                lWidth = aButton.width + 6 * UI.UIScaleFactor;
                lHeight = aButton.height + 6 * UI.UIScaleFactor;
                lLeftOffSet = (lWidth - aButton.width) / 2f;
                lTopOffSet = (lHeight - aButton.height) / 2f;
                mFocusSelectionButton.setSize(lWidth, lHeight);
                mFocusSelectionButton.position = new Vector3(aButton.position.x - lLeftOffSet, aButton.position.y + lTopOffSet, aButton.position.z);
                mFocusButton = aButton;
            }
        }
    }

    /// <summary>
    /// A focused slider eats a right move: its value rises by 0.05 and onSliderChanged is told, and
    /// focus stays. Otherwise focus goes to the item after the current one; there is no
    /// wrap-around.
    /// </summary>
    protected void setNextFocus(bool aCauseOfRight)
    {
        if (mActionableButtons.Count > 0 && mFocusButton != null)
        {
            UISlider lSlider = mFocusButton as UISlider;
            if (lSlider != null && aCauseOfRight)
            {
                lSlider.value += 0.05f;
                onSliderChanged(lSlider, lSlider.value);
                return;
            }
            bool lNext = false;
            // lCount is the 1-based position of the item being checked. With 3 items and the third
            // focused, lCount 3 equals Count, so the third is focused again instead of wrapping.
            int lCount = 1;
            foreach (UIObject lButton in mActionableButtons)
            {
                if (lNext)
                {
                    setFocus(lButton);
                    break;
                }
                if (lButton.Equals(mFocusButton))
                {
                    lNext = true;
                    if (lCount == mActionableButtons.Count)
                    {
                        setFocus(lButton);
                        break;
                    }
                }
                lCount++;
            }
        }
    }

    /// <summary>
    /// Mirror of setNextFocus: a slider loses 0.05 on a left move. The first item re-focuses
    /// itself, and aNext false makes player items and scroll buttons step back.
    /// </summary>
    protected void setPreviousFocus(bool aCauseOfLeft)
    {
        if (mActionableButtons.Count > 0 && mFocusButton != null)
        {
            UISlider lSlider = mFocusButton as UISlider;
            if (lSlider != null && aCauseOfLeft)
            {
                lSlider.value -= 0.05f;
                onSliderChanged(lSlider, lSlider.value);
                return;
            }
            UIObject lPreviousButton = null;
            foreach (UIObject lButton in mActionableButtons)
            {
                if (lButton.Equals(mFocusButton))
                {
                    if (lPreviousButton != null)
                    {
                        setFocus(lPreviousButton, false);
                    }
                    else
                    {
                        setFocus(lButton, false);
                    }
                    break;
                }
                lPreviousButton = lButton;
            }
        }
    }

    /// <summary>
    /// Like hideFocusButton, it sets alpha to 0 but leaves transparent mode, so the highlight stays
    /// invisible even on the back button until showFocusButton.
    /// </summary>
    protected void clearFocusButton()
    {
        if (mFocusSelectionButton != null)
        {
            mFocusSelectionButton.setAlpha(0);
            mFocusTransparent = false;
        }
    }

    /// <summary>
    /// Enters transparent mode, in which setFocus shows the highlight only on the back button.
    /// </summary>
    protected void hideFocusButton()
    {
        if (mFocusSelectionButton != null)
        {
            mFocusSelectionButton.setAlpha(0);
            mFocusTransparent = true;
        }
    }

    /// <summary>
    /// Restores alpha without leaving transparent mode, so the next setFocus on any other widget
    /// hides the highlight again.
    /// </summary>
    protected void showFocusButton()
    {
        if (mFocusSelectionButton != null)
        {
            mFocusSelectionButton.setAlpha(1);
        }
    }

    public void setFormReady()
    {
        mFormIsReady = true;
    }

    public bool isFormReady()
    {
        return mFormIsReady;
    }

    public virtual void createLayout()
    {
    }

    /// <summary>
    /// Base never scrolls; an override returns true when it moved, and only the scroll-button focus
    /// kind reads that result.
    /// </summary>
    public virtual bool scroll(int aOffset, bool aAnimated)
    {
        return false;
    }

    /// <summary>
    /// onSelect calls this after flipping a focused toggle.
    /// </summary>
    public virtual void toggle(UIToggleButton sender, bool selected)
    {
    }

    /// <summary>
    /// Base behaviour only refocuses the default while a controller is connected; an override keeps
    /// that only through base.refreshLayout().
    /// </summary>
    public virtual void refreshLayout()
    {
        bool lIsControllerConnect = GameManager.Manager.mAppManager.PlayerEventHandler.IsMFiControllerConnected.Get();
        if (lIsControllerConnect)
        {
            setFocus(mDefaultButton);
        }
    }

    /// <summary>
    /// setNextFocus and setPreviousFocus call this after changing a focused slider by 0.05.
    /// </summary>
    public virtual void onSliderChanged(UISlider sender, float aValue)
    {
    }

    public virtual void updateProgress()
    {
    }

    public virtual void updateCrossAim(int aCrossAimValue)
    {
    }

    public virtual void updateAddingScore()
    {
    }

    public virtual void updateGeneric()
    {
    }

    public virtual void updateKillInfo(int aId, float x, float y, bool aBG)
    {
    }

    public virtual void closeDialog(int aReturnCode)
    {
    }

    public virtual void showDialog(MyUIContext aCtx)
    {
    }

    /*****************************************************************
    ** Multiplayer Match Events                                     **
    *****************************************************************/
    public virtual void onMatchEnd()
    {
        // Forms without a context ignore the event. In multiplayer the start-sequence flag is
        // cleared and matchRunning set before going to the score screen; otherwise it asks to load
        // "mainui" and go on to the main screen.
        if (mContext != null)
        {
            GameManager.debugLog("onMatchEnd(): mContext = " + mContext);
            if (mContext.multiplayer)
            {
                GameManager.Manager.gameMPReadyForStartMatchSequence = false;
                mContext.matchRunning = true;
                navigateTo(MyUI.SCREEN_MPMATCH_SCORE, mContext);
            }
            else
            {
                mContext.screenIdToNavigate = MyUI.SCREEN_MAIN;
                MyUIGameInfo lInfo = new MyUIGameInfo();
                lInfo.levelName = "mainui";
                lInfo.context = mContext;
                loadGame(lInfo);
            }
        }
        else
        {
            GameManager.debugLog("onMatchEnd(): IGNORED, mScreenId = " + mScreenId);
        }
    }

    /// <summary>
    /// Base handlers for round start and round end only log, and both log the same text.
    /// </summary>
    public virtual void onRoundEndStarts()
    {
        if (mContext != null)
        {
            GameManager.debugLog("onRoundEnd(): mContext = " + mContext);
        }
        else
        {
            GameManager.debugLog("onRoundEnd(): IGNORED, mScreenId = " + mScreenId);
        }
    }

    public virtual void onRoundEndEnds()
    {
        if (mContext != null)
        {
            GameManager.debugLog("onRoundEnd(): mContext = " + mContext);
        }
        else
        {
            GameManager.debugLog("onRoundEnd(): IGNORED, mScreenId = " + mScreenId);
        }
    }

    /// <summary>
    /// Does not depend on mContext: a fresh context carries error 9 to the main screen. The server
    /// disconnect and Shutdown run before the load request.
    /// </summary>
    private void onMatchLeftIndirectly()
    {
        GameManager.debugLog("onMatchLeftIndirectly(): mScreenId = " + mScreenId);
        MyUIContext lContext = new MyUIContext();
        lContext.screenIdToNavigate = MyUI.SCREEN_MAIN;
        lContext.errorId = 9;
        MyUIGameInfo lInfo = new MyUIGameInfo();
        lInfo.levelName = "mainui";
        lInfo.context = lContext;
        GameManager.Manager.disconnectFromMPServer();
        GameManager.Manager.Shutdown();
        loadGame(lInfo);
    }

    /// <summary>
    /// Each handler subscribed in the constructor is removed here. The highlight sprite, the
    /// negative default and the saved snapshot are left alone; preDestroy handles the sprite.
    /// </summary>
    public virtual void destroy()
    {
        if (mBackButton != null)
        {
            mBackButton.destroy();
            mBackButton = null;
        }
        mActionableButtons.Clear();
        mFocusButton = null;
        mDefaultButton = null;
        GameManager.On_MP_Match_End -= onMatchEnd;
        GameManager.On_MP_Round_End_Starts -= onRoundEndStarts;
        GameManager.On_MP_Round_End_Ends -= onRoundEndEnds;
        GameManager.On_MP_Match_Left_Indirect -= onMatchLeftIndirectly;
        GameManager.On_Next_Actionable_Item -= setNextFocus;
        GameManager.On_Previous_Actionable_Item -= setPreviousFocus;
        GameManager.On_Actionable_Cancel -= onCancel;
        GameManager.On_Actionable_Select -= onSelect;
        GameManager.On_MFi_Controller_Config_Changed -= onMFiConfigChanged;
        GameManager.On_InApp_Purchase_Completed -= onPurchaseComplete;
    }

    /// <summary>
    /// After this the null-checking helpers (refreshFocus, clear, hide, show) do nothing.
    /// </summary>
    public virtual void preDestroy()
    {
        if (mFocusSelectionButton != null)
        {
            mFocusSelectionButton.destroy();
            mFocusSelectionButton = null;
        }
    }

    /// <summary>
    /// These static events are shared by all forms; forms raise them through the helpers below, and
    /// raising one with no listener does nothing.
    /// </summary>
    public delegate void OnAnthemMusicPrepareEvent(AudioClip aMusic);
    public static event OnAnthemMusicPrepareEvent On_PrepareAnthemMusic;

    /// <summary>
    /// navigateTo and navigateBack share this signature on separate events.
    /// </summary>
    public delegate void OnNavigatesToEvent(short aScreenId, MyUIContext aContext);
    public static event OnNavigatesToEvent On_NavigateTo;

    public static event OnNavigatesToEvent On_NavigateBack;

    public delegate void OnLoadLevelEvent(MyUIGameInfo aInfo);
    public static event OnLoadLevelEvent On_LoadGame;

    public delegate void OnProcessCrossAim(bool aStart);
    public static event OnProcessCrossAim On_ProcessCrossAim;

    public static event OnProcessCrossAim On_ProcessAddingScore;

    public delegate void OnProcessGeneric(bool aStart, float aTimeToWait);
    public static event OnProcessGeneric On_ProcessUpdateGeneric;

    public delegate void OnProcessAlpha(bool aStart, UIObject aUIObject);
    public static event OnProcessAlpha On_ProcessAlpha;

    /// <summary>
    /// One ALPHA_STEP per call, so a fade takes several calls; overrides extend it to their own
    /// widgets.
    /// </summary>
    public virtual void updateWidgetsAlpha(bool aDecrease)
    {
        if (mBackButton != null)
        {
            if (aDecrease)
            {
                mBackButton.decreaseAlpha(ALPHA_STEP);
            }
            else
            {
                mBackButton.increaseAlpha(ALPHA_STEP);
            }
        }
    }

    public virtual void setWidgetsAlpha(float aTarget)
    {
        if (mBackButton != null)
        {
            mBackButton.setAlpha(aTarget);
        }
    }

    /// <summary>
    /// The touch area is enlarged by EDGE_STD_OFFSET on every side; onCancel and transparent mode
    /// only use the back button once this has run.
    /// </summary>
    protected void createBackButton()
    {
        mBackButton = UIButton.create("back.png", "back_press.png", 0, 0);
        mBackButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mBackButton.positionFromBottomLeft(0.01f, 0.01f);
        // The small kind gives the back button the fixed 84x56 focus box in adjustSelection.
        mBackButton.userDataExtended = MyUI.FOCUS_BUTTON_TYPE_SMALL;
        mBackButton.client.name = mBackButton.client.name + "_BACK_";
    }

    /// <summary>
    /// Moves the panel 0.08 off centre on the first axis.
    /// </summary>
    protected void setFramePosition(UIVerticalPanel aPanel)
    {
        aPanel.positionFromCenter(-0.08f, 0);
    }

    /// <summary>
    /// Without a listener the request is silently dropped; the same holds for every raise helper
    /// below.
    /// </summary>
    public void navigateTo(short aScreenId, MyUIContext aContext = null)
    {
        if (On_NavigateTo != null)
        {
            On_NavigateTo(aScreenId, aContext);
        }
    }
    public void prepareAnthemMusic(AudioClip aMusic)
    {
        if (On_PrepareAnthemMusic != null)
        {
            On_PrepareAnthemMusic(aMusic);
        }
    }

    public void navigateBack(short aScreenId, MyUIContext aContext = null)
    {
        if (On_NavigateBack != null)
        {
            On_NavigateBack(aScreenId, aContext);
        }
    }

    // Back to match creation (14), the only screen that opens the wizard's first step
    public void navigateBack()
    {
        navigateBack(MyUI.SCREEN_MPMATCH_CREATE, null);
    }

    protected void loadGame(MyUIGameInfo aInfo)
    {
        if (On_LoadGame != null)
        {
            On_LoadGame(aInfo);
        }
    }

    protected void processCrossAim(bool aStart)
    {
        if (On_ProcessCrossAim != null)
        {
            On_ProcessCrossAim(aStart);
        }
    }

    protected void processUpdateGeneric(bool aStart, float aTimeToWait)
    {
        if (On_ProcessUpdateGeneric != null)
        {
            On_ProcessUpdateGeneric(aStart, aTimeToWait);
        }
    }

    protected void processAlpha(bool aStart, UIObject aUIObject)
    {
        if (On_ProcessAlpha != null)
        {
            On_ProcessAlpha(aStart, aUIObject);
        }
    }

    protected void processAddingScore(bool aStart)
    {
        if (On_ProcessAddingScore != null)
        {
            On_ProcessAddingScore(aStart);
        }
    }

    /// <summary>
    /// Shows exactly one of the two texts, and only the off text is dimmed; the on text keeps its
    /// current alpha.
    /// </summary>
    public void updateToggleButtonText(UITextInstance aOn, UITextInstance aOff, bool aSelected)
    {
        aOn.hidden = !aSelected;
        aOff.hidden = aSelected;
        if (!aOff.hidden)
        {
            aOff.setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
        }
    }

    /// <summary>
    /// The master's state decides the other button, which gets the opposite value. A selected
    /// button is disabled, and onSelect skips disabled toggles. Example: master=first and selected
    /// makes second unselected and enabled, first disabled. Both buttons must hold a UITextInstance
    /// in userData.
    /// </summary>
    public void updateRadioButton(UIToggleButton aMaster, UIToggleButton aFirst, UIToggleButton aSecond)
    {
        if (aMaster == aFirst)
        {
            aSecond.selected = !aMaster.selected;
            aSecond.disabled = aSecond.selected;
        }
        else
        {
            aFirst.selected = !aMaster.selected;
            aFirst.disabled = aFirst.selected;
        }
        aMaster.disabled = aMaster.selected;
        if (aFirst.selected)
        {
            aFirst.setAlpha(1.0f);
            ((UITextInstance)aFirst.userData).setAlpha(1.0f);
            aSecond.setAlpha(MyUI.TOGGLE_BUTTON_OFF_ALPHA);
            ((UITextInstance)aSecond.userData).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
        }
        else
        {
            aFirst.setAlpha(MyUI.TOGGLE_BUTTON_OFF_ALPHA);
            ((UITextInstance)aFirst.userData).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            aSecond.setAlpha(1.0f);
            ((UITextInstance)aSecond.userData).setAlpha(1.0f);
        }
    }

    /// <summary>
    /// With aOnlyRefresh the selected and disabled flags stay as they are and only the alphas are
    /// redrawn. A master that is neither first nor second is treated as the third.
    /// </summary>
    public void update3RadioButton(UIToggleButton aMaster, UIToggleButton aFirst, UIToggleButton aSecond, UIToggleButton aThird, bool aOnlyRefresh = false)
    {
        if (!aOnlyRefresh)
        {
            if (aMaster == aFirst)
            {
                aSecond.selected = !aMaster.selected;
                aSecond.disabled = aSecond.selected;
                aThird.selected = !aMaster.selected;
                aThird.disabled = aThird.selected;
            }
            else if (aMaster == aSecond)
            {
                aFirst.selected = !aMaster.selected;
                aFirst.disabled = aFirst.selected;
                aThird.selected = !aMaster.selected;
                aThird.disabled = aThird.selected;
            }
            else
            {
                aFirst.selected = !aMaster.selected;
                aFirst.disabled = aFirst.selected;
                aSecond.selected = !aMaster.selected;
                aSecond.disabled = aSecond.selected;
            }
            aMaster.disabled = aMaster.selected;
        }
        // First wins over second; when neither of them is selected, the third is drawn lit even if
        // it is not selected. The userData1 texts are optional.
        if (aFirst.selected)
        {
            aFirst.setAlpha(1.0f);
            ((UITextInstance)aFirst.userData).setAlpha(1.0f);
            if (aFirst.userData1 != null)
            {
                ((UITextInstance)aFirst.userData1).setAlpha(1.0f);
            }
            aSecond.setAlpha(MyUI.TOGGLE_BUTTON_OFF_ALPHA);
            ((UITextInstance)aSecond.userData).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            if (aSecond.userData1 != null)
            {
                ((UITextInstance)aSecond.userData1).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            }
            aThird.setAlpha(MyUI.TOGGLE_BUTTON_OFF_ALPHA);
            ((UITextInstance)aThird.userData).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            if (aThird.userData1 != null)
            {
                ((UITextInstance)aThird.userData1).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            }
        }
        else if (aSecond.selected)
        {
            aFirst.setAlpha(MyUI.TOGGLE_BUTTON_OFF_ALPHA);
            ((UITextInstance)aFirst.userData).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            if (aFirst.userData1 != null)
            {
                ((UITextInstance)aFirst.userData1).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            }
            aSecond.setAlpha(1.0f);
            ((UITextInstance)aSecond.userData).setAlpha(1.0f);
            if (aSecond.userData1 != null)
            {
                ((UITextInstance)aSecond.userData1).setAlpha(1.0f);
            }
            aThird.setAlpha(MyUI.TOGGLE_BUTTON_OFF_ALPHA);
            ((UITextInstance)aThird.userData).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            if (aThird.userData1 != null)
            {
                ((UITextInstance)aThird.userData1).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            }
        }
        else
        {
            aFirst.setAlpha(MyUI.TOGGLE_BUTTON_OFF_ALPHA);
            ((UITextInstance)aFirst.userData).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            if (aFirst.userData1 != null)
            {
                ((UITextInstance)aFirst.userData1).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            }
            aSecond.setAlpha(MyUI.TOGGLE_BUTTON_OFF_ALPHA);
            ((UITextInstance)aSecond.userData).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            if (aSecond.userData1 != null)
            {
                ((UITextInstance)aSecond.userData1).setAlpha(MyUI.TOGGLE_BUTTON_TEXT_OFF_ALPHA);
            }
            aThird.setAlpha(1.0f);
            ((UITextInstance)aThird.userData).setAlpha(1.0f);
            if (aThird.userData1 != null)
            {
                ((UITextInstance)aThird.userData1).setAlpha(1.0f);
            }
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so each index falls in [0, Length); an
    /// empty array would make the lookup throw. gameInfo is filled with the same mode and level as
    /// the context it sends.
    /// </summary>
    protected void chooseRandomAndNavigates()
    {
        mFormIsReady = false;
        MyUIContext lContext = new MyUIContext();
        lContext.gameModeId = MyConfig.GameModes[UnityEngine.Random.Range(0, MyConfig.GameModes.Length)];
        lContext.levelName = MyConfig.GameLevels[UnityEngine.Random.Range(0, MyConfig.GameLevels.Length)];
        GameManager.Manager.gameMPSelectingRandom = true;
        GameManager.Manager.gameInfo = new MyUIGameInfo();
        GameManager.Manager.gameInfo.gameModeId = lContext.gameModeId;
        GameManager.Manager.gameInfo.levelName = lContext.levelName;
        navigateTo(MyUI.SCREEN_MPMATCH_CREATE, lContext);
    }
}

/// <summary>
/// Payload of On_LoadGame; the match-end and match-left handlers send levelName "mainui" with a
/// context naming the screen to show next.
/// </summary>
public class MyUIGameInfo
{
    public int gameModeId;
    public string levelName;
    public MyUIContext context;
}
