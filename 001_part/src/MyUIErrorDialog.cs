/*
 * Error or notice dialog: createDialog maps mContext.errorId to a localized message, wraps it to
 * the frame's width and lays it out with an OK button in the base panel. Pressing OK asks the
 * parent form to close the dialog with RETURN_OK. destroy and both alpha methods extend the base
 * versions with the OK and message buttons and their captions.
 */
using UnityEngine;
using Uni2D;

public class MyUIErrorDialog : MyUIDialog
{
	public UIButton mOkButton;
	public UIButton mMessageButton;
	private UITextInstance mOkCaption;
	private UITextInstance mMessageCaption;

	/// <summary>
	/// Pixel margin that hides the base class's fractional FIRST_COLUMN_LEFT within this class.
	/// </summary>
	private int FIRST_COLUMN_LEFT = (int) (30.0f * UI.UIScaleFactor);	
	private const int MAIN_Z = 2; // One layer above the others

	public MyUIErrorDialog(MyUIForm aParentForm, MyUIContext aContext) : base(aParentForm, aContext)
	{	
	}
	
	public override void createDialog()
	{		
		base.createDialog();

        // Temporary hidden frame used only to read the frame width for wrapping and sizing; it is
        // destroyed at the end of createDialog.
        UIButton bg = UIButton.create(UI.firstToolkit, "frame.png", "frame.png", 0, 0);
        bg.hidden = true;

        // These wrap settings stay on the shared static text creator after this method; nothing
        // here restores them.
        MyUIForm.mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
        MyUIForm.mTextCreator.lineWrapWidth = bg.width - 2 * FIRST_COLUMN_LEFT;

		mOkButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png",0,0, MAIN_Z);
        mOkButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mOkButton.onTouchUpInside += onButtonUp;

        mOkCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("btnOk"), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mOkCaption.parentUIObject = mOkButton;
		mOkCaption.positionCenter();
        mOkButton.userDataExtended = 1;


        mMessageButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", 0, 
                                         0, MAIN_Z);

        // Unlisted ids fall through to a literal, unlocalized message. The AD_WARNING test sits
        // among numeric ids, so if its enum value equals an id tested earlier, the earlier branch
        // wins.
        string errorText;
        if (mContext.errorId == 8)
        {
            errorText = LanguageManager.GetText("errorSigninGeneral");
        }
        else if (mContext.errorId == 7)
        {
            errorText = LanguageManager.GetText("errorNotAllowed");
        }
        else if (mContext.errorId == 5)
        {
            errorText = LanguageManager.GetText("errorMustUpgrade");
        }
        else if (mContext.errorId == 3)
        {
            errorText = LanguageManager.GetText("errorSigninBadEmail");
        }
        else if (mContext.errorId == 9)
        {
            errorText = LanguageManager.GetText("errorDisconnected");
        }
        else if (mContext.errorId == 10)
        {
            errorText = LanguageManager.GetText("errorPayment");
        }
        else if (mContext.errorId == 11)
        {
            errorText = LanguageManager.GetText("msgPaymentRestored");
        }
        else if (mContext.errorId == 15)
        {
            errorText = LanguageManager.GetText("msgSlowDeviceWarning");
        }
        else if (mContext.errorId == 12)
        {
            errorText = LanguageManager.GetText("errorPaymentRestored");
        }
        else if (mContext.errorId == 14)
        {
            errorText = LanguageManager.GetText("errorPaymentSuccess");
        }
        else if (mContext.errorId == (int)GameManager.eNavigationWarnings.AD_WARNING)
        {
            errorText = LanguageManager.GetText("labelAdsDisabledByInApp");
        }
        else if (mContext.errorId == 13)
        {
            // The localized template takes the store name as its first format argument.
            errorText = string.Format(LanguageManager.GetText("errorPaymentNotReady"), "Google Play");
        }
        else if (mContext.errorId == 4)
        {
            errorText = LanguageManager.GetText("errorAccountExist");
        }
        else
        {
            errorText = "Unknown Error";
        }

        
		mMessageCaption = MyUIForm.mTextCreator.addTextInstance(errorText, 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
		mMessageCaption.parentUIObject = mMessageButton;

		// Width leaves the margin on both sides of the frame; height follows the wrapped text, so
		// a longer message gives a taller button.
		mMessageButton.setSize(bg.width - FIRST_COLUMN_LEFT*2, mMessageCaption.height);

        mMessageCaption.positionFromCenter(0, 0);

		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		mVerticalPanel.addChild(new UISprite[]
		      {mOkButton, mMessageButton});
		
		mVerticalPanel.endUpdates();

        mOkButton.positionFromBottom(0.1f);
        mMessageButton.positionFromTopLeft(0.1f, 0.05f);

        bg.destroy();
	}
	
	public override void destroy ()
	{
		base.destroy();	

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
		
		if(aDecrease)
		{
			mOkButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mOkCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
			
			mMessageButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mMessageCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);
		}
		else
		{
			mOkButton.increaseAlpha(MyUIForm.ALPHA_STEP);
			mOkCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
			
			mMessageButton.increaseAlpha(MyUIForm.ALPHA_STEP);
			mMessageCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
		}
	}

    public override void setWidgetsAlpha(float aPercentage)
    {
        base.setWidgetsAlpha(aPercentage);

        mOkButton.setAlpha(aPercentage);
        mOkCaption.setAlpha(aPercentage);

        mMessageButton.setAlpha(aPercentage);
        mMessageCaption.setAlpha(aPercentage);

    }	

	private void onButtonUp (UIButton sender)
	{
		if (sender == mOkButton)
		{				
			// Only the OK button is wired to this handler, and it always closes with RETURN_OK.
			mParentForm.closeDialog(RETURN_OK);
		}
	}
}
