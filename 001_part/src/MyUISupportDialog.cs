/*
 * A support dialog with Send and Cancel buttons and a block of localized, word-wrapped support
 * text. createDialog builds the widgets inside the base dialog's vertical panel. destroy,
 * updateWidgetsAlpha and setWidgetsAlpha each call the base version first and then apply the same
 * step to all six widgets. onButtonUp closes the dialog through the parent form with a result code
 * chosen by which button was pressed.
 */
using UnityEngine;

public class MyUISupportDialog : MyUIDialog 
{
	public UIButton mSendButton;
	public UIButton mCancelButton;
	public UIButton mMessageButton;
	
	private const int MAIN_Z = 2;

	private UITextInstance mSendCaption;
	private UITextInstance mCancelCaption;
	private UITextInstance mMessageCaption;
	
	/// <summary>
	/// Side margin scaled for the display, e.g. 60 when UI.UIScaleFactor is 2. It is subtracted on
	/// both sides when sizing the text.
	/// </summary>
	private int FIRST_COLUMN_LEFT = (int) (30 * UI.UIScaleFactor);

	public MyUISupportDialog(MyUIForm aParentForm, MyUIContext aContext): base(aParentForm, aContext) 
	{
		
	}
	
	public override void createDialog() 
	{
		base.createDialog();
		
		//********* UI **************
		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;

		// The wrap mode and width are set on the shared MyUIForm.mTextCreator and stay set for any
		// text it creates after this dialog. They must be set before the captions are added so the
		// support text wraps.
		MyUIForm.mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		MyUIForm.mTextCreator.lineWrapWidth = mVerticalPanel.width - 2 * FIRST_COLUMN_LEFT;
		
		//Send btn
		mSendButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mSendButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mSendButton.onTouchUpInside += onButtonUp;
		mSendCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnSend"), 0, 0, 0.65f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mSendCaption.parentUIObject = mSendButton;
		mSendCaption.positionCenter();
		mSendButton.userDataExtended = 1;
		
		//Cancel btn
		mCancelButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mCancelButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mCancelButton.onTouchUpInside += onButtonUp;
		mCancelCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnCancel"), 0, 0, 0.65f, MAIN_Z - 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mCancelCaption.parentUIObject = mCancelButton;
		mCancelCaption.positionCenter();
		mCancelButton.userDataExtended = 1;


		//Message btn
		mMessageButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 0, MAIN_Z);
		// The message button uses a transparent image and has no touch handler, so it serves only
		// as the parent and frame for the support text.
		string supportText = LanguageManager.GetText("labelSupport");
		mMessageCaption = MyUIForm.mTextCreator.addTextInstance(supportText, 0, 0, 0.65f, MAIN_Z - 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mMessageCaption.parentUIObject = mMessageButton;
		// Makes the button as wide as the wrap area and as tall as the wrapped caption, so long
		// support text enlarges the button.
		mMessageButton.setSize(mVerticalPanel.width - FIRST_COLUMN_LEFT*2, mMessageCaption.height);
		mMessageCaption.positionFromCenter(0, 0);


		
		// The buttons are added while the panel's batch update is open; their final positions are
		// set only after endUpdates.
		mVerticalPanel.addChild(mSendButton, mCancelButton, mMessageButton);
		mVerticalPanel.endUpdates();
		
		// Cancel sits in the lower left and Send in the lower right; the text starts near the top
		// left.
		mCancelButton.positionFromBottomLeft(0.1f, 0.05f);
		mSendButton.positionFromBottomRight(0.1f, 0.05f);
		
		mMessageButton.positionFromTopLeft(0.1f, 0.05f);
	} 


	/// <summary>
	/// The base dialog is torn down first, then each button and caption made in createDialog is
	/// destroyed and its field cleared.
	/// </summary>
	public override void destroy() 
	{
		base.destroy();
		
		mSendButton.destroy();
		mSendButton = null;
		mSendCaption.destroy();
		mSendCaption = null;
		
		mCancelButton.destroy();
		mCancelButton = null;
		mCancelCaption.destroy();
		mCancelCaption = null;
		
		mMessageButton.destroy();
		mMessageButton = null;
		mMessageCaption.destroy();
		mMessageCaption = null;

	}
	
	
	
	/// <summary>
	/// Steps every button and caption by the shared MyUIDialog.mAlphaVariationForDialog, keeping
	/// them in step with the base dialog's fade.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease) 
	{
		base.updateWidgetsAlpha(aDecrease);
		
		if (aDecrease)
		{
			mSendButton.decreaseAlpha(MyUIDialog.mAlphaVariationForDialog);
			mSendCaption.decreaseAlpha(MyUIDialog.mAlphaVariationForDialog);

			mCancelButton.decreaseAlpha(MyUIDialog.mAlphaVariationForDialog);
			mCancelCaption.decreaseAlpha(MyUIDialog.mAlphaVariationForDialog);



			mMessageButton.decreaseAlpha(MyUIDialog.mAlphaVariationForDialog);
			mMessageCaption.decreaseAlpha(MyUIDialog.mAlphaVariationForDialog);

		} else {
			mSendButton.increaseAlpha(MyUIDialog.mAlphaVariationForDialog);
			mSendCaption.increaseAlpha(MyUIDialog.mAlphaVariationForDialog);
			
			mCancelButton.increaseAlpha(MyUIDialog.mAlphaVariationForDialog);
			mCancelCaption.increaseAlpha(MyUIDialog.mAlphaVariationForDialog);
			

			mMessageButton.increaseAlpha(MyUIDialog.mAlphaVariationForDialog);
			mMessageCaption.increaseAlpha(MyUIDialog.mAlphaVariationForDialog);

		}
	}
	
	
	
	
	/// <summary>
	/// Sets the same absolute alpha on the base dialog and on all six widgets.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage) 
	{
		base.setWidgetsAlpha(aPercentage);
		
		mSendButton.setAlpha(aPercentage);
		mSendCaption.setAlpha(aPercentage);
		
		mCancelButton.setAlpha(aPercentage);
		mCancelCaption.setAlpha(aPercentage);

		mMessageButton.setAlpha(aPercentage);
		mMessageCaption.setAlpha(aPercentage);
	}


	/// <summary>
	/// Cancel closes with RETURN_OK and Send with RETURN_ACTION_SEND_SUPPORT. Any other sender is
	/// ignored.
	/// </summary>
	void onButtonUp(UIButton sender)
	{
		if(sender == mCancelButton)
		{
			mParentForm.closeDialog(MyUIDialog.RETURN_OK);
		}
		else if(sender == mSendButton)
		{
			mParentForm.closeDialog(MyUIDialog.RETURN_ACTION_SEND_SUPPORT);
		}
	}

}
