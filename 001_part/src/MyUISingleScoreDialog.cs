/*
 * Shows the single-player kill count and a localized verdict chosen by count range, as two
 * transparent label buttons stacked in the base dialog's vertical panel. createDialog builds the
 * labels and must run before destroy and the alpha methods, which fade or set both labels and
 * captions after calling the base. Nothing here responds to touch.
 */
using UnityEngine;

public class MyUISingleScoreDialog : MyUIDialog {

	private const int MAIN_Z = 2;

	int FIRST_COLUMN_TOP = (int)(30f * UI.UIScaleFactor);
	/// <summary>
	/// Left margin in pixels, scaled by UI.UIScaleFactor; doubled, it is subtracted from the frame
	/// width to get the label width.
	/// </summary>
	int FIRST_COLUMN_LEFT = (int)(30f * UI.UIScaleFactor);
	
	private UIButton mLabel1Button;
	private UIButton mLabel2Button;
	
	private UITextInstance mLabel1Caption;
	private UITextInstance mLabel2Caption;
	
	public MyUISingleScoreDialog(MyUIForm aParentForm, MyUIContext aContext) : base (aParentForm, aContext)
	{
		
	}
	
	public override void createDialog()
	{
		base.createDialog();
		
		// A hidden frame is created only to read its width and height, and it is destroyed at the
		// end of this method.
		UIButton background = UIButton.create(UI.firstToolkit, "frame.png", "frame.png", 0, 0);
		background.hidden = true;
		
		string message = null;
		
		// Verdict by kill count: below 10 picks the bad text, 10 to 34 the normal text, and 35 or
		// more the good text. For example, 20 kills gives normal and exactly 35 gives good.
		if (GameManager.Manager.SinglePlayerNumberOfKill < 10) {
			// message holds a localization key, not display text; it is resolved when the second
			// caption is built.
			message = @"labelNumberOfKillBad";
		}
		else if (GameManager.Manager.SinglePlayerNumberOfKill < 35) {
			message = @"labelNumberOfKillNormal";
		}
		else {
			message = @"labelNumberOfKillGood";
		}

        // Both labels start at the left margin and half the frame height. Their width becomes the
        // frame width minus both margins, while the height stays the sprite's own.
        mLabel1Button = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, (int)(background.height/2), MAIN_Z);
		mLabel1Button.setSize(background.width - (FIRST_COLUMN_LEFT*2), mLabel1Button.height);
        // The first caption formats the kill count into the localized template, left-aligned and
        // top-aligned within its label.
        mLabel1Caption = MyUIForm.mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelNumberOfKill"), GameManager.Manager.SinglePlayerNumberOfKill), 0, 0, 
		                                                       0.65f, 1, 
		                                                       Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mLabel1Caption.parentUIObject = mLabel1Button;
		mLabel1Caption.positionFromCenter(0, 0);
		

        mLabel2Button = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, (int)(background.height/2), MAIN_Z);
		mLabel2Button.setSize(background.width - (FIRST_COLUMN_LEFT*2), mLabel2Button.height);
        mLabel2Caption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText(message), 0, 0, 
		                                                       0.65f, 1, 
		                                                       Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
        mLabel2Caption.parentUIObject = mLabel2Button;
		mLabel2Caption.positionFromCenter(0, 0);

		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		mVerticalPanel.addChild(mLabel1Button);
		mVerticalPanel.addChild(mLabel2Button);
		mVerticalPanel.endUpdates();
		// After the panel layout, the first label is placed at an offset of -0.2 from centre and
		// the second exactly at centre, so the two lines do not sit on top of each other.
		mLabel1Button.positionFromCenter(-0.2f, 0.0f);
		mLabel2Button.positionFromCenter(0, 0);
		
		background.destroy();
	}
	
	public override void destroy()
	{
		// The base is released first, then each label and caption, and the fields are nulled; this
		// must follow createDialog.
		base.destroy();

		mLabel1Button.destroy();
		mLabel1Button = null;
		
		mLabel1Caption.destroy();
		mLabel1Caption = null;
		
		mLabel2Button.destroy();
		mLabel2Button = null;

		mLabel2Caption.destroy();
		mLabel2Caption = null;
	}
	
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		if (aDecrease) {
			mLabel1Button.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mLabel1Caption.decreaseAlpha(MyUIForm.ALPHA_STEP);
			
			mLabel2Button.decreaseAlpha(MyUIForm.ALPHA_STEP);
			mLabel2Caption.decreaseAlpha(MyUIForm.ALPHA_STEP);
		}
		else {
			mLabel1Button.increaseAlpha(MyUIForm.ALPHA_STEP);
			mLabel1Caption.increaseAlpha(MyUIForm.ALPHA_STEP);
			
			mLabel2Button.increaseAlpha(MyUIForm.ALPHA_STEP);
			mLabel2Caption.increaseAlpha(MyUIForm.ALPHA_STEP);
		}
	}
	
	public override void  setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mLabel1Button.setAlpha(aPercentage);
		mLabel1Caption.setAlpha(aPercentage);
		
		mLabel2Button.setAlpha(aPercentage);
		mLabel2Caption.setAlpha(aPercentage);
	}
}
