/*
 * Lists the cloud regions reported by the game manager as buttons in a two-column grid. When one
 * is tapped, it reconnects multiplayer to that region and closes. The constructor fetches names
 * and codes and sizes the widget arrays, and createDialog fills them. destroy and the alpha
 * methods walk the same arrays, so createDialog must run before them.
 */
using UnityEngine;

public class MyUIRegionsDialog : MyUIDialog
{
	private const int MAIN_Z = 2;
	
	/// <summary>
	/// Parallel arrays: index i of the names, codes, buttons and captions all describe the same
	/// region, so the codes must be at least as many as the names.
	/// </summary>
	string[] mRegionsName = null;
	CloudRegionCode[] mRegionsCode = null;
	
	UIButton[] mRegionsButton = null;
	UITextInstance[] mRegionsCaption = null;

	public MyUIRegionsDialog(MyUIForm aParentForm, MyUIContext aContext) : base (aParentForm, aContext)
	{
		mRegionsName = GameManager.Manager.getAllCloudRegionsName();
		mRegionsCode = GameManager.Manager.getAllCloudRegionsValue();
		// Both widget arrays are sized from the name count, so an empty region list yields no
		// buttons and every loop is skipped.
		mRegionsButton = new UIButton[mRegionsName.Length];
		mRegionsCaption = new UITextInstance[mRegionsName.Length];
	}

	public override void createDialog()
	{
		base.createDialog();
		
		mVerticalPanel.beginUpdates();

		// Relative grid origin for the first button, as fractions of the panel.
		float first_column_left = 0.15f;
		float first_column_top = 0.1f;
		
		for (int i = 0; i < mRegionsButton.Length; i++) {
	        mRegionsButton[i] = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
			mRegionsButton[i].highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
			mRegionsButton[i].onTouchUpInside += onButtonUp;
			
	        mRegionsCaption[i] = MyUIForm.mTextCreator.addTextInstance(mRegionsName[i], 0, 0, 
			                                                         0.65f, (int)UITextAlignMode.Center, 
			                                                         Color.white, UITextAlignMode.Center);
	        mRegionsCaption[i].parentUIObject = mRegionsButton[i];
			mRegionsCaption[i].positionCenter();
			// The region code is stored on the button so the shared handler can recover it from
			// the sender.
			mRegionsButton[i].userDataExtended = mRegionsCode[i];
			
			mVerticalPanel.addChild(mRegionsButton[i]);
			
			mRegionsButton[i].positionFromTopLeft(first_column_top, first_column_left);
			
			// Example: index 0 sits at left 0.15, top 0.1, and index 1 at left 0.55 on the same
			// row. After an odd index the left value resets to 0.15 and top grows by 0.18, so
			// index 2 sits at 0.15, 0.28.
			first_column_left += 0.4f;

			if ((i%2) != 0) {
				first_column_left = 0.15f;
				first_column_top += 0.18f;
			}
		}
		
		mVerticalPanel.endUpdates();
	}
	
	public override void destroy()
	{
		base.destroy();
		
		for (int i = 0; i < mRegionsButton.Length; i++) {
			mRegionsButton[i].destroy();
			mRegionsButton[i] = null;
		
			mRegionsCaption[i].destroy();
			mRegionsCaption[i] = null;
		}
	}
	
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		if (aDecrease) {
			for (int i = 0; i < mRegionsButton.Length; i++) {
				mRegionsButton[i].decreaseAlpha(MyUIForm.ALPHA_STEP);
				mRegionsCaption[i].decreaseAlpha(MyUIForm.ALPHA_STEP);
			}
		}
		else {
			for (int i = 0; i < mRegionsButton.Length; i++) {
				mRegionsButton[i].increaseAlpha(MyUIForm.ALPHA_STEP);
				mRegionsCaption[i].increaseAlpha(MyUIForm.ALPHA_STEP);
			}
		}
	}
	
	public override void  setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		
		for (int i = 0; i < mRegionsButton.Length; i++) {
			mRegionsButton[i].setAlpha(aPercentage);
			mRegionsCaption[i].setAlpha(aPercentage);
		}
	}

	/// <summary>
	/// The current multiplayer connection is dropped first, then a connection to the region code
	/// stored on the tapped button is started, and the dialog closes with RETURN_OK.
	/// </summary>
	private void onButtonUp(UIButton sender)
	{
		GameManager.debugLog("Region screen(): connecting to " + sender.userDataExtended);
        GameManager.Manager.disconnectFromMPServer();
		GameManager.Manager.hotConnectToMPServer((CloudRegionCode)(sender.userDataExtended));

		mParentForm.closeDialog(RETURN_OK);
	}
}
