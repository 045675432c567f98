/*
 * Main menu screen with practice, multiplayer, options and about buttons, plus modal rating and
 * error dialogs. refreshLayout decides which dialog, if any, appears on entry. showDialog dims and
 * disables the menu, pushes navigation and gives button focus to the dialog; closeDialog reverses
 * those steps after saving rating state. An errorId of -1 selects the rating dialog and any other
 * value an error dialog, while onButtonUp sends taps to other screens, guarded by mFormIsReady.
 */
using UnityEngine;

public class MyUIMainForm : MyUIForm
{
    private const int MAIN_Z = 7;

	private UIButton mMultiplayerButton;
	private UIButton mSingleplayerButton;
	private UIButton mOptionsButton;
	private UIButton mAboutButton;

	private UITextInstance mMultiplayerCaption;
	private UITextInstance mSingleplayerCaption;

	private UIVerticalLayout mVerticalContainer;

	//Dialog
	private MyUIRatingDialog mRatingDlg;
	private MyUIErrorDialog mErrorDlg;
    
	public MyUIMainForm(short aScreenId, MyUIContext aContext) : base(aScreenId, aContext)
	{
	}

	/// <summary>
	/// Checks run in priority order and at most one dialog opens: first an error passed in the
	/// context, then a pending rating prompt, then a one-time low-power warning. The warning flag
	/// is saved before the dialog opens, so the warning is not shown on later visits.
	/// </summary>
	public override void refreshLayout()
	{
		base.refreshLayout();
		if(mContext != null && mContext.errorId!=-1)
		{
			//Show error
			MyUIContext errorDialogContext = new MyUIContext();
			errorDialogContext.errorId = mContext.errorId;
			showDialog(errorDialogContext);
		}
		else if(mConfig.mRatingReady)
		{
			showDialog(new MyUIContext());
		}
		else if(GameManager.Manager.IsAllowedDevice() && !GameManager.Manager.IsPowerfullDevice() && !mConfig.mLowPowerDeviceWarningShown)
		{
			mConfig.mLowPowerDeviceWarningShown = true;
			mConfig.saveSoldierConfig();
			MyUIContext errorDialogContext = new MyUIContext();
			errorDialogContext.errorId = 15;
			showDialog(errorDialogContext);
		}
	}

	public override void createLayout()
	{
		mMultiplayerButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mMultiplayerButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mMultiplayerButton.onTouchUpInside += this.onButtonUp;
        
        mMultiplayerCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnMultiplayer") , 0, 0, 0.85f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mMultiplayerCaption.parentUIObject = mMultiplayerButton;
		mMultiplayerCaption.positionCenter();
		mMultiplayerButton.userDataExtended = 1;

		mSingleplayerButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mSingleplayerButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mSingleplayerButton.onTouchUpInside += this.onButtonUp;

		mSingleplayerCaption = mTextCreator.addTextInstance(LanguageManager.GetText("btnMainPractice"), 0, 0, 0.85f, 6, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mSingleplayerCaption.parentUIObject = mSingleplayerButton;
		mSingleplayerCaption.positionCenter();
		mSingleplayerButton.userDataExtended = 1;

		// The layout places 50 units between the two main buttons, shrinks to fit them and is
		// centred.
		mVerticalContainer = new UIVerticalLayout(50);
		mVerticalContainer.addChild(new UISprite[]{mMultiplayerButton, mSingleplayerButton});
		mVerticalContainer.matchSizeToContentSize();
		mVerticalContainer.positionCenter();

		mOptionsButton = UIButton.create(UI.firstToolkit, "settings.png", "settings_press.png", 0, 0, MAIN_Z);
		mOptionsButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mOptionsButton.positionFromTopRight(0, 0);
		mOptionsButton.onTouchUpInside += this.onButtonUp;
		mOptionsButton.userDataExtended = 3;

		mAboutButton = UIButton.create(UI.firstToolkit, "about.png", "about_press.png", 0, 0, MAIN_Z);
		mAboutButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mAboutButton.positionFromTopLeft(0, 0);
		mAboutButton.onTouchUpInside += this.onButtonUp;
		mAboutButton.userDataExtended = 3;

		fillActionableButtons(new UIObject[]
		{
			mAboutButton,
			mMultiplayerButton,
			mSingleplayerButton,
			mOptionsButton
		});
		setDefaultButton(mSingleplayerButton);
	}

	//Called by MyUI when this screen is leaving
	public override void destroy()
	{
		base.destroy();
		// The two main buttons are only released here, after the container's removeAllChild(true).
		// Their captions are destroyed separately.
		mVerticalContainer.removeAllChild(true);
		mVerticalContainer = null;
		
		mSingleplayerButton = null;
		mSingleplayerCaption.destroy();
		mSingleplayerCaption = null;
		mMultiplayerButton = null;
		mMultiplayerCaption.destroy();
		mMultiplayerCaption = null;
		
		mOptionsButton.destroy();
		mOptionsButton = null;
		mAboutButton.destroy();
		mAboutButton = null;

		//Destroy dialog in case they are initialized
		if (mRatingDlg != null)
		{
			mRatingDlg.destroy();
			mRatingDlg = null;
		}
	}
	
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);

		if (aDecrease)
		{
			mSingleplayerButton.decreaseAlpha(ALPHA_STEP);
			mSingleplayerCaption.decreaseAlpha(ALPHA_STEP);

			mMultiplayerButton.decreaseAlpha(ALPHA_STEP);
			mMultiplayerCaption.decreaseAlpha(ALPHA_STEP);

			mOptionsButton.decreaseAlpha(ALPHA_STEP);
			mAboutButton.decreaseAlpha(ALPHA_STEP);
		}
		else
		{
			mSingleplayerButton.increaseAlpha(ALPHA_STEP);
			mSingleplayerCaption.increaseAlpha(ALPHA_STEP);

			mMultiplayerButton.increaseAlpha(ALPHA_STEP);
			mMultiplayerCaption.increaseAlpha(ALPHA_STEP);

			mOptionsButton.increaseAlpha(ALPHA_STEP);
			mAboutButton.increaseAlpha(ALPHA_STEP);
		}

		//Dialogs
		if (mRatingDlg != null)
		{
			mRatingDlg.updateWidgetsAlpha(aDecrease);
		}
 	}
	
	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);

		mSingleplayerButton.setAlpha(aPercentage);
		mSingleplayerCaption.setAlpha(aPercentage);

		mMultiplayerButton.setAlpha(aPercentage);
		mMultiplayerCaption.setAlpha(aPercentage);

		mOptionsButton.setAlpha(aPercentage);
		mAboutButton.setAlpha(aPercentage);
        
        //Dialogs
		if (mRatingDlg != null)
		{
			mRatingDlg.setWidgetsAlpha(aPercentage);
		}
	}
	
	//Create a dialog to show on top of this screen
	//Called by MyUI when requested
	public override void showDialog(MyUIContext aCtx)
    {
        // Requires createLayout to have run and destroy not yet to have nulled the container;
        // otherwise the request is ignored.
        if (mVerticalContainer != null)
        {
            pushNavigation();

            //Darken the background
            setWidgetsAlpha(0.15f);

            //Update hidden options
            udpateWidgetsState(true);

			// errorId -1 opens the rating dialog, with Rate as the default button and OK as the
			// negative one. Any other id opens an error dialog whose single OK button serves as
			// both.
			if(aCtx.errorId == -1)
			{
				mRatingDlg = new MyUIRatingDialog(this, aCtx);
				mRatingDlg.createDialog();
				
				// Rating Dialog
				fillActionableButtons(new UIObject[]{
					mRatingDlg.mOkButton,
					mRatingDlg.mRateButton});
				setDefaultButton(mRatingDlg.mRateButton);
				setDefaultNegativeButton(mRatingDlg.mOkButton);
			}
			else
			{
				mErrorDlg = new MyUIErrorDialog(this, aCtx);
				mErrorDlg.createDialog();
				//Error Dialog
				fillActionableButtons(new UIObject[]{
					mErrorDlg.mOkButton
				});
				setDefaultButton(mErrorDlg.mOkButton);
				setDefaultNegativeButton(mErrorDlg.mOkButton);
			}
			setFocus();
        }
    }

    //Request to close current dialog
    //Called by MyUI when requested
	public override void closeDialog(int aReturnCode)
    {
		// The rating dialog is checked before the error dialog. Closing it clears mRatingReady,
		// counts the showing and saves settings; RETURN_ACTION_SHOW_RATING also marks the rating
		// done and opens the store link. Both branches then restore full alpha, re-enable the
		// buttons and pop the navigation pushed by showDialog.
		if (mRatingDlg != null)
		{
			//Destroy the dialog
			mConfig.mRatingReady = false;
			mConfig.mRatingShownCount++;

			if(aReturnCode == MyUIDialog.RETURN_ACTION_SHOW_RATING)
			{
				mConfig.mRatingDone = true;
				mConfig.saveGameSettingsConfig();
				GameManager.Manager.openOnlineStoreLink();
			}
			else
			{
				mConfig.saveGameSettingsConfig();
			}
			
			mRatingDlg.destroy();
			mRatingDlg = null;
			
			setWidgetsAlpha(1.0f);
			
			udpateWidgetsState(false);
			popNavigation();
			setFocus();
		}
		else if(mErrorDlg != null)
		{
			//Destroy the dialog
			mErrorDlg.destroy();
			mErrorDlg = null;
			
			setWidgetsAlpha(1.0f);
			
			udpateWidgetsState(false);
			popNavigation();
			setFocus();
		}
	}

	/// <summary>
	/// True disables all four menu buttons while a dialog is up; false re-enables them.
	/// </summary>
	private void udpateWidgetsState(bool aForceHide)
	{
		mAboutButton.disabled = aForceHide;
		mOptionsButton.disabled = aForceHide;
		mMultiplayerButton.disabled = aForceHide;
		mSingleplayerButton.disabled = aForceHide;
	}

	#region Button callback methods
	private void onButtonUp(UIButton sender)
	{
		if(!mFormIsReady)
		{
			return;
		}
		
		//Options Button
		if (sender == mOptionsButton)
		{
			mFormIsReady = false;
			navigateTo(MyUI.SCREEN_OPTIONS, new MyUIContext());
		}
		//Singleplayer Button
		else if (sender == mSingleplayerButton)
		{
			mFormIsReady = false;
			navigateTo(MyUI.SCREEN_SINGLEPLAYER, null);
		}
		//Multiplayer Button
		else if (sender == mMultiplayerButton)
		{
			// On a disallowed device an error dialog opens and mFormIsReady stays true, so the
			// menu remains usable once the dialog closes.
			if(GameManager.Manager.IsAllowedDevice())
			{
				mFormIsReady = false;
				bool hasAccount = mConfig.hasMPAccount();
				// Players with a stored account go to login with hasAccount set; others go to the
				// guest player screen.
				if(hasAccount)
				{
					MyUIContext tempCtx = new MyUIContext();
					tempCtx.hasAccount = true;
					navigateTo(MyUI.SCREEN_MPLOGIN, tempCtx);
				}
				else
				{
					MyUIContext tempCtx = new MyUIContext();
					navigateTo(MyUI.SCREEN_GUEST_PLAYER, tempCtx);
				}
			}
			else
			{
				MyUIContext tempCtx = new MyUIContext();
				tempCtx.errorId = 7;
				showDialog(tempCtx);
			}
		}
		//About
		else if (sender == mAboutButton)
		{
			mFormIsReady = false;
			MyUIContext tempCtx = new MyUIContext();
			navigateTo(MyUI.SCREEN_ABOUT, tempCtx);
		}
	}
	#endregion
}
