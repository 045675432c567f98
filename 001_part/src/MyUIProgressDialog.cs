/*
 * Shows a "logging in" text label with an animated loading sprite under it. createDialog reads the
 * frame sprite's size to place and size the label, adds label and animation to the base dialog's
 * vertical panel, starts the animation, and then discards the frame sprite. destroy stops and
 * frees the animation before destroying its sprite, and the two alpha overrides fade only the
 * label and its caption.
 */
using UnityEngine;

public class MyUIProgressDialog : MyUIDialog
{
    private const int MAIN_Z = 2;

    private UIButton mProgressLabelButton;
    private UITextInstance mProgressLabelCaption;

    private UISprite mLoadingAnim;

    private int FIRST_COLUMN_TOP = (int)(30 * UI.UIScaleFactor);
    private int FIRST_COLUMN_LEFT = (int)(30 * UI.UIScaleFactor);

    public MyUIProgressDialog(MyUIForm aParentForm, MyUIContext aContext): base(aParentForm, aContext)
    {
    }

    public override void createDialog()
    {
        base.createDialog();

        // The frame sprite is created hidden only to read its width and height, and is destroyed
        // at the end of createDialog.
        UIButton bgButton = UIButton.create(UI.firstToolkit, "frame.png", "frame.png", 0, 0);
        bgButton.hidden = true;
        
        mProgressLabelButton = UIButton.create(UI.firstToolkit, "text_button_transparent.png", "text_button_transparent.png", FIRST_COLUMN_LEFT, (int) (bgButton.height/2.0f), MAIN_Z);        
        // The label spans the frame width minus a left margin on each side: a 400-pixel frame with
        // a 30-pixel margin gives 340 pixels.
        mProgressLabelButton.setSize(bgButton.width - FIRST_COLUMN_LEFT * 2, mProgressLabelButton.height);
        
        mProgressLabelCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelLoggingIn"), 0, 0, 0.65f, 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);        
        mProgressLabelCaption.parentUIObject = mProgressLabelButton;        
        mProgressLabelCaption.positionFromCenter(0,0);
        
        mLoadingAnim = UI.firstToolkit.addSprite("anim1.png", 0,0,MAIN_Z);        

        mVerticalPanel.beginUpdates();
        mVerticalPanel.spacing = 0;
        mVerticalPanel.addChild(mProgressLabelButton);        
        mVerticalPanel.addChild(mLoadingAnim);
        mVerticalPanel.endUpdates();

        // This repositions the label relative to the centre after the panel update, replacing the
        // position given in UIButton.create.
        mProgressLabelButton.positionFromCenter(-0.2f, 0);              
        
        mLoadingAnim.positionCenter();
        mLoadingAnim.addSpriteAnimation("anim", 0.2f, new string[] {"anim1.png", "anim2.png", "anim3.png", "anim4.png", "anim5.png", "anim6.png", "anim7.png", "anim8.png", "anim9.png", "anim10.png"});
        mLoadingAnim.playSpriteAnimation("anim", 10000);

        bgButton.destroy();
    }
    
    public override void destroy()
    {
        base.destroy();

        mProgressLabelButton.destroy();
        mProgressLabelButton = null;
        mProgressLabelCaption.destroy();
        mProgressLabelCaption = null;
        // The animation is stopped and destroyed before its sprite is destroyed.
        mLoadingAnim.stopSpriteAnimation("anim");
        mLoadingAnim.destroyAnimation("anim");        
        mLoadingAnim.destroy();
        mLoadingAnim = null;        
    }

    public override void updateWidgetsAlpha(bool aDecrease)
    {
        base.updateWidgetsAlpha(aDecrease);
        
        // Only the label and its caption are stepped; the loading sprite's alpha is left
        // unchanged.
        if (aDecrease)
        {
            mProgressLabelButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
            mProgressLabelCaption.decreaseAlpha(MyUIForm.ALPHA_STEP);            
        }
        else
        {
            mProgressLabelButton.increaseAlpha(MyUIForm.ALPHA_STEP);
            mProgressLabelCaption.increaseAlpha(MyUIForm.ALPHA_STEP);
        }       
    }

    public override void setWidgetsAlpha(float aPercentage)
    {
        base.setWidgetsAlpha(aPercentage);
        mProgressLabelButton.setAlpha(aPercentage);
        mProgressLabelCaption.setAlpha(aPercentage);
    }
}
