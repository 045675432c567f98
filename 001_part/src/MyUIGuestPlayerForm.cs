/*
 * Entry screen for multiplayer login. It offers create account, use existing account, play as
 * guest, and back. All three account choices open the MP login screen with a fresh context. The
 * context sets hasAccount false or true, or sets playAsGuest, to say which choice was made. Back
 * returns to the main screen with no context. The three buttons sit centred in a vertical layout
 * that is also used to tear them down.
 */
using UnityEngine;

public class MyUIGuestPlayerForm : MyUIForm
{
	UIButton mCreateAccount;
	UIButton mGuestButton;
	UIButton mUseAccount;

	UITextInstance mCreateCaption;
	UITextInstance mGuestCaption;
	UITextInstance mUseCaption;

	UIVerticalLayout mVerticalContainer;

	public MyUIGuestPlayerForm (short aScreenId, MyUIContext aContext) : base (aScreenId, aContext)
	{
	}

	// override of base class methods

	public override void createLayout ()
	{
		mGuestButton = UIButton.create ("text_button.png","text_button_press.png");
		mGuestButton.highlightedTouchOffsets = new UIEdgeOffsets (EDGE_STD_OFFSET);
		mGuestButton.onTouchUpInside += onButtonUp;
		mGuestCaption = mTextCreator.addTextInstance (LanguageManager.GetText ("btnPlayAsGuest"),0,0,0.85f);
		mGuestCaption.parentUIObject = mGuestButton;
		mGuestCaption.positionCenter ();
		mGuestButton.userDataExtended = 1;


		mCreateAccount = UIButton.create ("text_button.png","text_button_press.png");
		mCreateAccount.highlightedTouchOffsets = new UIEdgeOffsets (EDGE_STD_OFFSET);
		mCreateAccount.onTouchUpInside += onButtonUp;
		mCreateCaption = mTextCreator.addTextInstance (LanguageManager.GetText ("btnCreateAccount"),0,0,0.85f);
		mCreateCaption.parentUIObject = mCreateAccount;
		mCreateCaption.positionCenter ();
		mCreateAccount.userDataExtended = 1;

		mUseAccount = UIButton.create ("text_button.png","text_button_press.png");
		mUseAccount.highlightedTouchOffsets = new UIEdgeOffsets (EDGE_STD_OFFSET);
		mUseAccount.onTouchUpInside += onButtonUp;
		mUseCaption = mTextCreator.addTextInstance (LanguageManager.GetText ("btnUseAccount"),0,0,0.85f);
		mUseCaption.parentUIObject = mUseAccount;
		mUseCaption.positionCenter ();
		mUseAccount.userDataExtended = 1;

		// Spacing is 50 scaled by UI.UIScaleFactor and truncated by the int cast. A factor of 1.25
		// gives 62.
		mVerticalContainer = new UIVerticalLayout ((int) (50*UI.UIScaleFactor));
		mVerticalContainer.addChild (mCreateAccount,mUseAccount,mGuestButton);
		// Sizing to the content before centring makes the centred group match the three buttons'
		// combined height.
		mVerticalContainer.matchSizeToContentSize ();
		mVerticalContainer.positionCenter ();

		createBackButton ();
		mBackButton.onTouchUpInside += onButtonUp;
		
		// Focus order is back, create, use, then guest, with create account taking default focus.
		fillActionableButtons (mBackButton,mCreateAccount, mUseAccount, mGuestButton);
		// will be called on activate in base class
		setDefaultButton (mCreateAccount);
	}

	public override void destroy ()
	{
		base.destroy ();

		// layout
		mVerticalContainer.removeAllChild (true);
		mVerticalContainer = null;

		mGuestButton = null;
		mGuestCaption.destroy ();
		mGuestCaption = null;
		
		mCreateAccount = null;
		mCreateCaption.destroy ();
		mCreateCaption = null;

		mUseAccount = null;
		mUseCaption.destroy ();
		mUseCaption = null;
	}

	// update widgets alpha helper methods

	public override void updateWidgetsAlpha (bool aDecrease)
	{
		// The base call comes first and covers the widgets the base form owns, such as the back
		// button from createBackButton.
		base.updateWidgetsAlpha (aDecrease);
		if(aDecrease)
		{
			mGuestButton.decreaseAlpha (0.15f);
			mGuestCaption.decreaseAlpha (0.15f);
			mCreateAccount.decreaseAlpha (0.15f);
			mCreateCaption.decreaseAlpha (0.15f);
			mUseAccount.decreaseAlpha (0.15f);
			mUseCaption.decreaseAlpha (0.15f);
		}
		else
		{
			mGuestButton.increaseAlpha (0.15f);
			mGuestCaption.increaseAlpha (0.15f);
			mCreateAccount.increaseAlpha (0.15f);
			mCreateCaption.increaseAlpha (0.15f);
			mUseAccount.increaseAlpha (0.15f);
			mUseCaption.increaseAlpha (0.15f);
		}
	}
	
	public override void setWidgetsAlpha (float aPercentage)
	{
		base.setWidgetsAlpha (aPercentage);
		mGuestButton.setAlpha (aPercentage);
		mGuestCaption.setAlpha (aPercentage);
		mCreateAccount.setAlpha (aPercentage);
		mCreateCaption.setAlpha (aPercentage);
		mUseAccount.setAlpha (aPercentage);
		mUseCaption.setAlpha (aPercentage);
	}

	// events
	void onButtonUp (UIButton sender)
	{
		// isn't allowed to press more buttons
		if (!mFormIsReady) {
			return;
		}
		
		if (sender == mBackButton) {
			mFormIsReady = false;
			navigateBack (MyUI.SCREEN_MAIN, null);
		} else if (sender == mCreateAccount) {
			mFormIsReady = false;

			MyUIContext aContext = new MyUIContext();
			aContext.hasAccount = false;
			navigateTo (MyUI.SCREEN_MPLOGIN, aContext);
		} else if (sender == mUseAccount) {
			mFormIsReady = false;

			MyUIContext aContext = new MyUIContext();
			aContext.hasAccount = true;
			navigateTo (MyUI.SCREEN_MPLOGIN, aContext);
		} else if(sender == mGuestButton) {
			mFormIsReady = false;

			MyUIContext aContext = new MyUIContext();
			aContext.playAsGuest = true;
			navigateTo (MyUI.SCREEN_MPLOGIN, aContext);
		}
	}
}
