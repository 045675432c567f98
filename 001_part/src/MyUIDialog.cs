/*
 * Abstract base for dialogs shown over a MyUIForm: it keeps the parent form and context, builds
 * and centres the frame panel in createDialog, and fades or sets alpha on that panel and the
 * optional back button. Subclasses call base.createDialog first so mVerticalPanel exists before
 * they add children, and call base.destroy to release it. Toggle and radio helpers forward to the
 * parent form.
 */
using UnityEngine;
using Uni2D;

// Base class for dialogs and alerts
public abstract class MyUIDialog
{
	protected MyUIContext mContext;
	protected MyUIForm mParentForm;

	public static float FIRST_COLUMN_LEFT = 0.035f;
	public static float FIRST_COLUMN_TOP = 0.05f;
	public static int RETURN_OK = 0;
	// Fading step of the dialogs' alpha
	public static float mAlphaVariationForDialog = MyUI.DIALOG_FADING_FACTOR;
	/// <summary>
	/// Starts as RETURN_OK; the RETURN_ACTION_ constants below are its other values.
	/// </summary>
	public int returnAction = RETURN_OK;

	public static int RETURN_ACTION_ADD_FRIEND = 1;
	public static int RETURN_ACTION_JOIN_GAME = 2;
	public static int RETURN_ACTION_REMOVE_FRIEND = 3;	
	public static int RETURN_ACTION_SHOW_RATING = 4;
	public static int RETURN_ACTION_SEND_SUPPORT = 5;
	public static int RETURN_ACTION_SEND_REPORT = 6;

	
	protected UIVerticalPanel mVerticalPanel;
    protected UIButton mBackButton = null;
	
	protected int BUTTON_WIDTH_DLG = (int) (330  * UI.UIScaleFactor);

    protected int EDGE_STD_OFFSET = (int) (10 * UI.UIScaleFactor);

	/// <summary>
	/// aContext may be omitted and then stays null.
	/// </summary>
	public MyUIDialog(MyUIForm aParentForm, MyUIContext aContext = null)
	{
		mParentForm = aParentForm;
		mContext = aContext;
	}

	public virtual void createDialog()
	{
        mVerticalPanel = UIVerticalPanel.create(UI.firstToolkit, "frame.png", Uni2D.Layout.UIAbstractContainer.UILayoutType.AbsoluteLayout, 5);		

		setFramePosition(mVerticalPanel);
	}
	
	public virtual void destroy()
	{
		// mVerticalPanel is only created in createDialog, so destroy expects that to have run; the
		// back button is optional and checked.
		mVerticalPanel.destroy();
		mVerticalPanel = null;

        if (mBackButton != null)
        {
            mBackButton.destroy();
            mBackButton = null;
        }
	}

	public virtual void updateWidgetsAlpha(bool aDecrease)
	{
		if(aDecrease)
		{
			mVerticalPanel.decreaseAlpha(MyUIForm.ALPHA_STEP);
			if (mBackButton != null)
			{
				mBackButton.decreaseAlpha(MyUIForm.ALPHA_STEP);
			}
		}
		else
		{
			mVerticalPanel.increaseAlpha(MyUIForm.ALPHA_STEP);
			if (mBackButton != null)
			{
				mBackButton.increaseAlpha(MyUIForm.ALPHA_STEP);
			}
		}
	}

    public virtual void setWidgetsAlpha(float aTarget)
    {
        mVerticalPanel.setAlpha(aTarget);
        if (mBackButton != null)
        {
            mBackButton.setAlpha(aTarget);
        }        
    }
	
	public MyUIContext getCtx()
	{
		return mContext;
	}

    /// <summary>
    /// Sets mBackButton, which the alpha and destroy methods touch only when it is non-null.
    /// </summary>
    protected void createBackButton()
    {
        mBackButton = UIButton.create("back.png", "back_press.png", 0, 0);
        mBackButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
        mBackButton.positionFromBottomLeft(0.01f, 0.01f);
    }

	protected void setFramePosition(UIVerticalPanel aPanel)
	{
        aPanel.positionFromCenter(-0.08f, 0);
	}	
	
	protected void updateToggleButtonText(UITextInstance aOn, UITextInstance aOff, bool aSelected)
	{
		this.mParentForm.updateToggleButtonText(aOn, aOff, aSelected);
	}
	
	protected void updateRadioButton(UIToggleButton aMaster, UIToggleButton aFirst, UIToggleButton aSecond)
	{		
		mParentForm.updateRadioButton(aMaster, aFirst, aSecond);
	}
}
