/*
 * Single-player menu form that offers hunting, gun range and tutorial modes plus a back button.
 * createLayout gives each mode button a centred localized caption, stacks the buttons in a
 * vertical layout centred on screen, and registers them with the back button as actionable, with
 * hunting as the default. One handler serves all four buttons. It ignores taps until mFormIsReady
 * is set, clears that flag to block further taps, then either goes back to the main screen or
 * loads a level with a fresh context. The alpha methods fade the three mode buttons and their
 * captions along with whatever the base form handles.
 */
using UnityEngine;

public class MyUISinglePlayerForm : MyUIForm
{
	/// <summary>
	/// Shown with the hunting caption, and loads the level "rock".
	/// </summary>
	private UIButton mSurvivalButton;
	private UIButton mTutorialButton;
	private UIButton mGunrangeButton;
	
	private UITextInstance mHuntingCaption;
	private UITextInstance mTutorialCaption;
	private UITextInstance mGunrangeCaption;
	
	/// <summary>
	/// Holds the three mode buttons. In destroy their fields are only nulled, and their teardown
	/// goes through removeAllChild(true) on this layout.
	/// </summary>
	private UIVerticalLayout mVerticalContainer;
	
	public MyUISinglePlayerForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext)
	{
		
	}

	public override void createLayout()
	{
		// This form uses the short UIButton.create overload, unlike the dialogs, which pass a
		// toolkit, coordinates and depth.
		mTutorialButton = UIButton.create("text_button.png", "text_button_press.png");
		mTutorialButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mTutorialButton.onTouchUpInside += onButtonUp;
		
        mTutorialCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnTutorial"), 0, 0, 
		                                                         0.85f, -1, 
		                                                         Color.white, UITextAlignMode.Center);
        mTutorialCaption.parentUIObject = mTutorialButton;
		mTutorialCaption.positionCenter();
		mTutorialButton.userDataExtended = 1;
		
		mSurvivalButton = UIButton.create("text_button.png", "text_button_press.png");
		mSurvivalButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mSurvivalButton.onTouchUpInside += onButtonUp;
		
        mHuntingCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnHunting"), 0, 0, 
		                                                         0.85f, -1, 
		                                                         Color.white, UITextAlignMode.Center);
        mHuntingCaption.parentUIObject = mSurvivalButton;
		mHuntingCaption.positionCenter();
		mSurvivalButton.userDataExtended = 1;
		
		mGunrangeButton = UIButton.create("text_button.png", "text_button_press.png");
		mGunrangeButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mGunrangeButton.onTouchUpInside += onButtonUp;
		
        mGunrangeCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnGunrange"), 0, 0, 
		                                                         0.85f, -1, 
		                                                         Color.white, UITextAlignMode.Center);
        mGunrangeCaption.parentUIObject = mGunrangeButton;
		mGunrangeCaption.positionCenter();
		mGunrangeButton.userDataExtended = 1;
		
		mVerticalContainer = new UIVerticalLayout((int)(50f * UI.UIScaleFactor));
		// The addChild order sets the vertical order (hunting, gun range, tutorial). The container
		// is sized to its content before centring, so centring uses the final size.
		mVerticalContainer.addChild(mSurvivalButton, mGunrangeButton, mTutorialButton);
		mVerticalContainer.matchSizeToContentSize();
		mVerticalContainer.positionCenter();
		
		// createBackButton provides mBackButton, which must exist before the handler is attached
		// and before it is passed to fillActionableButtons.
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;
		
		fillActionableButtons(mBackButton, mSurvivalButton, mGunrangeButton, mTutorialButton);
		setDefaultButton(mSurvivalButton);
	}
	
	public override void destroy()
	{
		// The base runs first, then the layout and the captions are released; the captions are
		// destroyed explicitly because they belong to the shared text creator.
		base.destroy();
		
		mVerticalContainer.removeAllChild(true);
		mVerticalContainer = null;
		
		mTutorialButton = null;
		mTutorialCaption.destroy();
		mTutorialCaption = null;

		mSurvivalButton = null;
		mHuntingCaption.destroy();
		mHuntingCaption = null;
		
		mGunrangeButton = null;
		mGunrangeCaption.destroy();
		mGunrangeCaption = null;
	}
	
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		if (aDecrease) {
			mTutorialButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mTutorialCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
			
			mSurvivalButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mHuntingCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
			
			mGunrangeButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mGunrangeCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
		}
		else {
			mTutorialButton.increaseAlpha(MyUIForm.ALPHA_STEP);
			mTutorialCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
			
			mSurvivalButton.increaseAlpha(MyUIForm.ALPHA_STEP);
			mHuntingCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
			
			mGunrangeButton.increaseAlpha(MyUIForm.ALPHA_STEP);
			mGunrangeCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
		}
	}
	
	public override void  setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mTutorialButton.setAlpha(aPercentage);
		mTutorialCaption.setAlpha(aPercentage);
		
		mSurvivalButton.setAlpha(aPercentage);
		mHuntingCaption.setAlpha(aPercentage);

		mGunrangeButton.setAlpha(aPercentage);
		mGunrangeCaption.setAlpha(aPercentage);
	}
	
	private void onButtonUp(UIButton sender)
	{
		// Drops taps that arrive before the form is ready, or after an earlier tap has already
		// started a transition.
		if (!mFormIsReady) {
			return;
		}
		if (sender == mBackButton) {
			mFormIsReady = false;
			// Clearing the flag before navigating prevents a second tap from starting another
			// transition.
			navigateBack(MyUI.SCREEN_MAIN, null);
		}
		else if (sender == mGunrangeButton) {
			mFormIsReady = false;
			// Gun range and tutorial set manualLaunch on their context, while hunting leaves it at
			// its default.
			MyUIContext context = new MyUIContext();
			context.manualLaunch = true;
			MyUIGameInfo game_info = new MyUIGameInfo();
			game_info.levelName = "gunrange";
			game_info.context = context;
			
			loadGame(game_info);
		}
		else if (sender == mSurvivalButton) {
			mFormIsReady = false;
			MyUIContext context = new MyUIContext();
			MyUIGameInfo game_info = new MyUIGameInfo();
			game_info.levelName = "rock";
			game_info.context = context;
			
			loadGame(game_info);
		}
		else if (sender == mTutorialButton) {
			mFormIsReady = false;
			MyUIContext context = new MyUIContext();
			context.manualLaunch = true;
			MyUIGameInfo game_info = new MyUIGameInfo();
			game_info.levelName = "tutorial";
			game_info.context = context;
			
			loadGame(game_info);
		}
	}
}
