/*
 * Builds a dialog that asks the player to rate the app. It holds a rate button, a not-now button
 * and a wrapped message that names the platform's store, all placed in the base dialog's vertical
 * panel. createDialog must run before destroy, updateWidgetsAlpha or setWidgetsAlpha, because
 * those methods use the buttons and captions it creates. Both alpha methods call the base first,
 * then apply the same step or value to every button and caption so they fade together. Tapping
 * rate or not-now closes the dialog through the parent form with its own return code, while the
 * message button has no touch handler.
 */
using UnityEngine;

public class MyUIRatingDialog : MyUIDialog
{
	private const int MAIN_Z = 2;
	
	/// <summary>
	/// Horizontal margin in pixels, scaled by UI.UIScaleFactor. Doubled, it is subtracted from the
	/// frame width to get both the wrap width and the message width; with a scale factor of 2 the
	/// margin is 60, so 120 pixels are removed.
	/// </summary>
	private int FIRST_COLUMN_LEFT = (int)(30f * UI.UIScaleFactor);
	
	public UIButton mRateButton;
	public UIButton mOkButton;
	public UIButton mMessageButton;
	
	private UITextInstance mRateCaption;
	private UITextInstance mOkCaption;
	private UITextInstance mMessageCaption;
	
	public MyUIRatingDialog(MyUIForm aParentForm, MyUIContext aContext) : base (aParentForm, aContext)
	{
		
	}
	
	public override void createDialog()
	{
		base.createDialog();
		
		// A hidden frame sprite is created only so its width can be read for sizing text, and it
		// is destroyed at the end of this method.
		UIButton background = UIButton.create(UI.firstToolkit, "frame.png", "frame.png", 0, 0);
		background.hidden = true;
		
		// The shared text creator's wrap settings are set before any caption is added, so the
		// message below wraps to the frame width minus both margins.
		MyUIForm.mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		MyUIForm.mTextCreator.lineWrapWidth = background.width - (FIRST_COLUMN_LEFT*2);
		
        mRateButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mRateButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mRateButton.onTouchUpInside += onButtonUp;
		
        // Each caption is parented to its button and centred on it, so it follows the button when
        // the button is repositioned later.
        mRateCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnRate"), 0, 0, 
		                                                     0.65f, (int)UITextAlignMode.Center, 
		                                                     Color.white, UITextAlignMode.Center);
        mRateCaption.parentUIObject = mRateButton;
		mRateCaption.positionCenter();
		mRateButton.userDataExtended = 1;

		mOkButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mOkButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mOkButton.onTouchUpInside += onButtonUp;
		
        mOkCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnNotNow"), 0, 0, 
		                                                         0.65f, (int)UITextAlignMode.Center, 
		                                                         Color.white, UITextAlignMode.Center);
        mOkCaption.parentUIObject = mOkButton;
		mOkCaption.positionCenter();
		mOkButton.userDataExtended = 1;

		mMessageButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);

        // Picks the store label from the runtime platform: iPhone, then Android, otherwise the
        // generic label.
        string storeName = (Application.platform == RuntimePlatform.IPhonePlayer) ?
				LanguageManager.GetText("labelAppleStore") :
				(Application.platform == RuntimePlatform.Android) ? LanguageManager.GetText("labelGoogleStore") : LanguageManager.GetText("labelGenericStore");
				
		// The message is two localized paragraphs, the second formatted with the store name,
		// followed by a fixed sign-off.
		string message = LanguageManager.GetText("labelRate") + "\n\n" + 
						string.Format(LanguageManager.GetText("labelRate1"), storeName) +
						"\n\nCheers,\nDana";
		
        mMessageCaption = MyUIForm.mTextCreator.addTextInstance(message, 0, 0, 
		                                                         0.65f, 1, 
		                                                         Color.white, UITextAlignMode.Left);
        mMessageCaption.parentUIObject = mMessageButton;
		
		// The transparent message button is sized to the wrap width and to the caption's measured
		// height, so the panel reserves room for all the wrapped lines.
		mMessageButton.setSize(background.width - (FIRST_COLUMN_LEFT*2), mMessageCaption.height);
		
		mMessageCaption.positionFromCenter(0.0f, 0.0f);
		
		// Zero spacing, and children are added between beginUpdates and endUpdates so the panel is
		// laid out in one pass.
		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		mVerticalPanel.addChild(mRateButton, mOkButton, mMessageButton);
		mVerticalPanel.endUpdates();
		
		// These calls come after endUpdates, so the explicit placements (not-now bottom-left, rate
		// bottom-right, message top-left) are applied after the panel layout.
		mOkButton.positionFromBottomLeft(0.1f, 0.05f);
		mRateButton.positionFromBottomRight(0.1f, 0.05f);
		mMessageButton.positionFromTopLeft(0.1f, 0.05f);
		
		background.destroy();
	}
	
	/// <summary>
	/// Releases base resources, then every button and caption, and nulls the fields; it must run
	/// once, after createDialog.
	/// </summary>
	public override void destroy()
	{
		base.destroy();
		
		mRateButton.destroy();
		mRateButton = null;
		
		mRateCaption.destroy();
		mRateCaption = null;

		mOkButton.destroy();
		mOkButton = null;
		
		mOkCaption.destroy();
		mOkCaption = null;
		
		mMessageButton.destroy();
		mMessageButton = null;
		
		mMessageCaption.destroy();
		mMessageCaption = null;
	}
	
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		if (aDecrease) {
			mRateButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mRateCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mOkButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mOkCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mMessageButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mMessageCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
		}
		else {
			mRateButton.increaseAlpha(MyUIForm.ALPHA_STEP);
			mRateCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
			mOkButton.increaseAlpha(MyUIForm.ALPHA_STEP);
			mOkCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
			mMessageButton.increaseAlpha(MyUIForm.ALPHA_STEP);
			mMessageCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
		}
	}
	
	public override void  setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mRateButton.setAlpha(aPercentage);
		mRateCaption.setAlpha(aPercentage);
		mOkButton.setAlpha(aPercentage);
		mOkCaption.setAlpha(aPercentage);
		mMessageButton.setAlpha(aPercentage);
		mMessageCaption.setAlpha(aPercentage);
	}

	/// <summary>
	/// Only the not-now and rate buttons map to return codes; any other sender is ignored.
	/// </summary>
	private void onButtonUp(UIButton sender)
	{
		if (sender == mOkButton) {
			mParentForm.closeDialog(RETURN_OK);
		}
		else if (sender == mRateButton) {
			mParentForm.closeDialog(RETURN_ACTION_SHOW_RATING);
		}
	}
}
