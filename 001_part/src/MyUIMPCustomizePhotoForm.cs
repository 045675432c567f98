/*
 * Lets the player pick a picture from the Android album, fit it into the photo-card frame, then
 * drag, pinch-scale and rotate it, and persist both the full card and a 110x110 crop. The
 * constructor finds the "PhotoCard" scene object and subscribes to the chooser events.
 * createLayout builds the widgets and then loadConfig either restores a saved photo through
 * setPhoto or resets the defaults. A chosen image flows through imageLoaded into
 * processCameraPicture, which resizes it to cover the frame, writes the PNG files and calls
 * saveConfig and setPhoto. While edit mode is on, the EasyTouch handlers write the position and
 * scale into mConfig, and saveConfig later crops the card at those values. The tips overlay and
 * the purchase flag decide which widgets are visible and which buttons take focus.
 */
using System;
using System.IO;
using UnityEngine;
using Prime31;

public class MyUIMPCustomizePhotoForm : MyUIForm
{
	/// <summary>
	/// Depth of every main widget; captions use MAIN_Z - 1, so each label sits one depth step away
	/// from its button.
	/// </summary>
	private const int MAIN_Z = 8;
	private const float ITEM_DESC_LEFT_PERCENT = 0.05f;
	
	/// <summary>
	/// Each layout value is a base pixel amount multiplied by UI.UIScaleFactor when the form is
	/// built; with a factor of 2, for example, SECOND_COLUMN_LEFT becomes 640.
	/// </summary>
	private int ROW_SPACING = ((int) (25 * UI.UIScaleFactor));
	private int COLUMN_SPACING = ((int) (25 * UI.UIScaleFactor));
	private int FIRST_COLUMN_TOP = ((int) (30 * UI.UIScaleFactor));
	private int FIRST_COLUMN_LEFT = ((int) (30 * UI.UIScaleFactor));
	private int SECOND_COLUMN_LEFT = ((int) (320 * UI.UIScaleFactor));
	private int THIRD_COLUMN_LEFT = ((int) (530 * UI.UIScaleFactor));
	public int BUTTON_WIDTH = (int) (180 * UI.UIScaleFactor);
	
	private UIButton mTakePhotoButton;
	private UIButton mPurchaseButton;
	private UIButton mPhotoTipsButton;
	
	private UIButton mSale1Button;
	private UIButton mSale2Button;
	private UIButton mSale3Button;
	
	private UIButton mPhotoButton;
	private UIButton mPhotoRemoveButton;
	private UIButton mPhotoTurnButton;
	private UIButton mPhotoButtonOveray;
	
	private UITextInstance mTakePhotoCaption;
	private UITextInstance mPurchaseCaption;
	private UITextInstance mPhotoTipsCaption;
	
	private UITextInstance mSale1Caption;
	private UITextInstance mSale2Caption;
	private UITextInstance mSale3Caption;
	
	private UITextInstance mPhotoRemoveCaption;
	
	private UIVerticalPanel mVerticalPanel;
	
	/// <summary>
	/// Depth of the tip-overlay widgets; their captions use TIP_Z - 1, as the main widgets do.
	/// </summary>
	private const int TIP_Z = 4;
	
	private int TIP_SECOND_COLUMN_LEFT = ((int) (300 * UI.UIScaleFactor));
	
	private UIButton mTipButton1;
	private UIButton mTipButton2;
	private UIButton mTipButton3;
	private UIButton mOkButton;
	private UIButton mPhotoTip;
	
	private UITextInstance mLabelTip1;
	private UITextInstance mLabelTip2;
	private UITextInstance mLabelTip3;
	private UITextInstance mOkCaption;
	
	private UIVerticalPanel mVerticalPanelTip;
	
	/* Flags */
	
	private bool mLaunchPhotoApp;
	/// <summary>
	/// True only between createTipOverlay and destroyTipOverlay; setNavigationButtons reads it to
	/// give focus to the OK button alone. mLaunchPhotoApp, declared just above, records that the
	/// album should open once the tips are closed.
	/// </summary>
	private bool mDialogShown;
	
	/// <summary>
	/// The scene photo card. Its transform position and localScale are what the player drags and
	/// pinches, and its layer is switched between "UILayer" (shown over the form) and "Default"
	/// (while tips are open, when leaving, or when no photo is set).
	/// </summary>
	private GameObject mPhotoCardObject;
	
	/* Photo Editing */
	
	private bool mEditMode;
	/// <summary>
	/// Set by a two-finger touch and cleared at pinch end. While it is true, one-finger drags do
	/// not move the card. mEditMode, declared just above, gates every touch handler and is on only
	/// while a photo is loaded.
	/// </summary>
	private bool mIsResizing;
	
	/// <summary>
	/// Card centre when both stored offsets are zero. setPhoto computes it, and
	/// mPhotoPosX/mPhotoPosY are kept relative to it.
	/// </summary>
	private Vector3 mPhotoCardInitialPosition;
	
	/// <summary>
	/// Read once in the constructor. It selects between the purchase widgets and the photo widgets
	/// in udpateWidgetsState and setNavigationButtons.
	/// </summary>
	private bool mPhotoFeaturePurchased;
	
	public MyUIMPCustomizePhotoForm(short aScreenId, MyUIContext aContext) :
		base(aScreenId, aContext)
	{
		// GameObject.Find returns null when no active object has this name, and every later use of
		// mPhotoCardObject dereferences it. The scene must therefore contain an active PhotoCard.
		mPhotoCardObject = GameObject.Find("PhotoCard");
		
		mPhotoFeaturePurchased = GameManager.Manager.isInAppPurchased("nbs.inapp.photo_cuztomization");
		
		// Album and photo chooser results both go to imageLoaded; destroy removes both handlers
		// again.
		EtceteraAndroidManager.albumChooserSucceededEvent += imageLoaded;
        EtceteraAndroidManager.photoChooserSucceededEvent += imageLoaded;
	}
	
	/// <summary>
	/// Builds the modal tips panel. showPhotoTipsWindow has already dimmed and hidden the main
	/// widgets before calling it. The method ends by setting mDialogShown and rebuilding
	/// navigation, so that only OK can take focus.
	/// </summary>
	private void createTipOverlay()
	{
		int nextRow = FIRST_COLUMN_TOP;
		
		mVerticalPanelTip = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		
		mVerticalPanelTip.beginUpdates();
		mVerticalPanelTip.spacing = 0;
		
		mPhotoTip = UIButton.create(
			UI.firstToolkit,
			"facing_feature_tip.png", "facing_feature_tip.png",
			FIRST_COLUMN_LEFT, nextRow,
			TIP_Z
		);
		
		// The text creator is shared with the main layout. Its wrap width is narrowed here to the
		// tips column and restored in the OK branch of onButtonUp.
		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		mTextCreator.lineWrapWidth = mVerticalPanel.width - TIP_SECOND_COLUMN_LEFT - COLUMN_SPACING;
		
		mTipButton1 = UIButton.create(
			UI.firstToolkit,
			"text_button_transparent.png", "text_button_transparent.png",
			TIP_SECOND_COLUMN_LEFT, nextRow,
			TIP_Z
		);
		mLabelTip1 = mTextCreator.addTextInstance(
			LanguageManager.GetText("labelTipPhoto1"),
			0f, 0f,
			0.65f, TIP_Z - 1,
			UnityEngine.Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top
		);
		mLabelTip1.parentUIObject = mTipButton1;
		mLabelTip1.positionFromTopLeft(0f, 0f);
		// Each transparent button is sized to its caption, so its area exactly covers the wrapped
		// text.
		mTipButton1.setSize(mLabelTip1.width, mLabelTip1.height);
		
		// The first tip stays hidden. The second is created on the same row, so it is the one
		// shown there.
		mTipButton1.hidden = true;
		mLabelTip1.hidden = true;
		
		mTipButton2 = UIButton.create(
			UI.firstToolkit,
			"text_button_transparent.png", "text_button_transparent.png",
			TIP_SECOND_COLUMN_LEFT, nextRow,
			TIP_Z
		);
		
		mLabelTip2 = mTextCreator.addTextInstance(
			LanguageManager.GetText("labelTipPhoto2"),
			0f, 0f,
			0.65f, TIP_Z - 1,
			UnityEngine.Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top
		);
		mLabelTip2.parentUIObject = mTipButton2;
		mLabelTip2.positionFromTopLeft(0f, 0f);
		mTipButton2.setSize(mLabelTip2.width, mLabelTip2.height);
		
		// Moves down by the second tip's height plus spacing, so the third tip begins below it.
		nextRow += ((int) mTipButton2.height) + ROW_SPACING;
				
		mTipButton3 = UIButton.create(
			UI.firstToolkit,
			"text_button_transparent.png", "text_button_transparent.png",
			TIP_SECOND_COLUMN_LEFT, nextRow,
			TIP_Z
		);
		mLabelTip3 = mTextCreator.addTextInstance(
			LanguageManager.GetText("labelTipPhoto3"),
			0f, 0f,
			0.65f, TIP_Z - 1,
			UnityEngine.Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top
		);
		mLabelTip3.parentUIObject = mTipButton3;
		mLabelTip3.positionFromTopLeft(0f, 0f);
		mTipButton3.setSize(mLabelTip3.width, mLabelTip3.height);

		mOkButton = UIButton.create(
			UI.firstToolkit,
			"text_button.png", "text_button_press.png",
			0, 0,
			TIP_Z
		);
		mOkButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		// OK shares the form's single onButtonUp handler, which dispatches on the sender.
		mOkButton.onTouchUpInside += onButtonUp;
		
		mOkCaption = mTextCreator.addTextInstance(
			LanguageManager.GetText("btnOk"),
			0f, 0f,
			0.65f, TIP_Z - 1,
			UnityEngine.Color.white,
			UITextAlignMode.Center, UITextVerticalAlignMode.Middle
		);
		mOkCaption.parentUIObject = mOkButton;
		
		mOkCaption.positionCenter();
		
		mOkButton.userDataExtended = 1;
		
		mVerticalPanelTip.addChild(
			new UISprite[] {
				mTipButton1,
				mTipButton2,
				mTipButton3,
				mPhotoTip,
				mOkButton
			}
		);
		
		mVerticalPanelTip.endUpdates();
		
		setFramePosition(mVerticalPanelTip);
		
		// OK is placed after the panel has been framed, so its bottom-relative position applies to
		// the panel's final placement.
		mOkButton.positionFromBottom(0.1f);
		
		mDialogShown = true;
		
		setNavigationButtons();
	}
	
	/// <summary>
	/// Destroys the tips panel and each tip widget and nulls the fields, then clears mDialogShown
	/// and restores the main navigation. Every field is dereferenced, so this may be called only
	/// while the overlay exists.
	/// </summary>
	public void destroyTipOverlay()
	{
		mVerticalPanelTip.destroy();
		mVerticalPanelTip = null;
		
		mPhotoTip.destroy();
		mPhotoTip = null;
		
		mOkButton.destroy();
		mOkButton = null;
		
		mOkCaption.destroy();
		mOkCaption = null;
		
		mLabelTip1.destroy();
		mLabelTip1 = null;
		
		mTipButton1.destroy();
		mTipButton1 = null;
		
		mLabelTip2.destroy();
		mLabelTip2 = null;
		
		mTipButton2.destroy();
		mTipButton2 = null;
		
		mLabelTip3.destroy();
		mLabelTip3 = null;
		
		mTipButton3.destroy();
		mTipButton3 = null;
		
		mDialogShown = false;
		
		setNavigationButtons();
	}
	
	/// <summary>
	/// If a photo is loaded (the overlay is visible), this re-applies the overlay dimming and
	/// re-enables edit mode. It then turns on EasyTouch pinch and two-finger gestures and
	/// subscribes the touch handlers; destroy undoes both.
	/// </summary>
	public override void refreshLayout()
	{
		base.refreshLayout();
		
		if (!mPhotoButtonOveray.hidden)
		{
			mPhotoButtonOveray.setAlpha(0.75f);
			
			mEditMode = true;
		}
		
		EasyTouch.SetEnable2FingersGesture(true);
		EasyTouch.SetEnablePinch(true);
		
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
		EasyTouch.On_PinchIn += On_PinchIn;
		EasyTouch.On_PinchOut += On_PinchOut;
		EasyTouch.On_PinchEnd += On_PinchEnd;
		EasyTouch.On_TouchDown2Fingers += On_TouchDown2Fingers;
	}
	
	/// <summary>
	/// Builds every main widget, placing them in absolute coordinates relative to the photo
	/// placeholder. Only after all of them exist does it call loadConfig (which may run setPhoto),
	/// udpateWidgetsState and setNavigationButtons, because each of those touches these widgets.
	/// </summary>
	public override void createLayout ()
	{
		int nextRow = FIRST_COLUMN_TOP;
		int nextColumn = SECOND_COLUMN_LEFT;
		
		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		
		mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
		// The sale texts wrap inside the area right of the second column: panel width minus
		// SECOND_COLUMN_LEFT minus one spacing.
		mTextCreator.lineWrapWidth = mVerticalPanel.width - SECOND_COLUMN_LEFT - COLUMN_SPACING;
		
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;
		
		mPhotoButton = UIButton.create(
			UI.firstToolkit,
			"photo_place_holder.png", "photo_place_holder.png",
			FIRST_COLUMN_LEFT, FIRST_COLUMN_TOP, MAIN_Z
			);
		
		// Sits exactly over the placeholder at depth 5. setPhoto shows it in place of the
		// placeholder once a photo exists.
		mPhotoButtonOveray = UIButton.create(
			UI.firstToolkit,
			"photo_overlay.png", "photo_overlay.png",
			FIRST_COLUMN_LEFT, FIRST_COLUMN_TOP, 5
		);
		
		mPhotoButtonOveray.hidden = true;
		
		mSale1Button = UIButton.create(
			UI.firstToolkit,
			"text_button_transparent.png", "text_button_transparent.png",
			nextColumn, nextRow, MAIN_Z
		);
		mSale1Caption = mTextCreator.addTextInstance(
			LanguageManager.GetText("labelPhotoSale1"),
			0f, 0f,
			0.65f, MAIN_Z - 1,
			UnityEngine.Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top
			);
		mSale1Caption.parentUIObject = mSale1Button;
		mSale1Caption.positionFromTopLeft(0f, 0f);
		mSale1Button.setSize(mSale1Caption.width, mSale1Caption.height);
		
		// Sale 2 goes one row below Sale 1. Sale 3 shares Sale 2's row, because udpateWidgetsState
		// shows exactly one of them depending on the purchase flag.
		nextRow += ((int) mSale1Button.height) + ROW_SPACING;
		
		// The text's first format slot gets an empty string when the feature is owned and the
		// store price tag otherwise.
		string labelPhotoSale2 = string.Format(LanguageManager.GetText("labelPhotoSale2"), string.Empty);
		
		if (!mPhotoFeaturePurchased)
		{
			labelPhotoSale2 = string.Format(LanguageManager.GetText("labelPhotoSale2"), GameManager.Manager.getInAppPriceTag("nbs.inapp.photo_cuztomization"));
		}
		
		mSale2Button = UIButton.create(
			UI.firstToolkit,
			"text_button_transparent.png", "text_button_transparent.png",
			nextColumn, nextRow, MAIN_Z
			);
		mSale2Caption = mTextCreator.addTextInstance(
			labelPhotoSale2,
			0f, 0f,
			0.65f, MAIN_Z - 1,
			UnityEngine.Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top
			);
		mSale2Caption.parentUIObject = mSale2Button;
		mSale2Caption.positionFromTopLeft(0f, 0f);
		mSale2Button.setSize(mSale2Caption.width, mSale2Caption.height);
		
		mSale3Button = UIButton.create(
			UI.firstToolkit,
			"text_button_transparent.png", "text_button_transparent.png",
			nextColumn, nextRow, MAIN_Z
		);
		mSale3Caption = mTextCreator.addTextInstance(
			LanguageManager.GetText("labelPhotoPurchased"),
			0f, 0f,
			0.65f, MAIN_Z - 1,
			UnityEngine.Color.green, UITextAlignMode.Left, UITextVerticalAlignMode.Top
		);
		mSale3Caption.parentUIObject = mSale3Button;
		mSale3Caption.positionFromTopLeft(0f, 0f);
		mSale3Button.setSize(mSale3Caption.width, mSale3Caption.height);
		
		// The lower rows restart under the placeholder: its top plus its height plus spacing.
		nextRow = (int) (FIRST_COLUMN_TOP + mPhotoButton.height + ROW_SPACING);
		
		// Purchase and Take Photo share this spot; only one is visible, according to
		// mPhotoFeaturePurchased.
		mPurchaseButton = UIButton.create(
			UI.firstToolkit,
			"text_button.png", "text_button_press.png",
			THIRD_COLUMN_LEFT, nextRow + (int) (mSale3Button.height / 2f), MAIN_Z
		);
		mPurchaseButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPurchaseButton.onTouchUpInside += onButtonUp;
		
		mPurchaseCaption = mTextCreator.addTextInstance(
			LanguageManager.GetText("btnActivate"),
			0f, 0f,
			0.65f, MAIN_Z - 1,
			UnityEngine.Color.white,
			UITextAlignMode.Center, UITextVerticalAlignMode.Middle
			);
		mPurchaseCaption.parentUIObject = mPurchaseButton;
		
		mPurchaseCaption.positionCenter();
		
		mPurchaseButton.userDataExtended = 1;

		mPhotoRemoveButton = UIButton.create(
			UI.firstToolkit,
			"text_button.png", "text_button_press.png",
			FIRST_COLUMN_LEFT, nextRow, MAIN_Z
		);
		mPhotoRemoveButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPhotoRemoveButton.onTouchUpInside += onButtonUp;
		
		mPhotoRemoveCaption = mTextCreator.addTextInstance(
			LanguageManager.GetText("btnRemove"),
			0f, 0f,
			0.65f, MAIN_Z - 1,
			UnityEngine.Color.white,
			UITextAlignMode.Center, UITextVerticalAlignMode.Middle
		);
		mPhotoRemoveCaption.parentUIObject = mPhotoRemoveButton;
		// The Remove button is stretched to the placeholder's width and sits directly under the
		// photo.
		mPhotoRemoveButton.setSize(mPhotoButton.width, mPhotoRemoveButton.height);
		
		mPhotoRemoveCaption.positionCenter();
		
		mPhotoRemoveButton.userDataExtended = 1;
		
		mPhotoTurnButton = UIButton.create(
			UI.firstToolkit,
			"rotate.png", "rotate_press.png",
			0, 0, MAIN_Z
		);
		
		mPhotoTurnButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPhotoTurnButton.onTouchUpInside += onButtonUp;
		
		mPhotoTurnButton.userDataExtended = 1;
		
		// With the overlay as parent, the following positionFromRight is measured against the
		// overlay rather than the screen.
		mPhotoTurnButton.parentUIObject = mPhotoButtonOveray;

		mPhotoTurnButton.positionFromRight(-0.45f);
		
		mTakePhotoButton = UIButton.create(
			UI.firstToolkit,
			"text_button.png", "text_button_press.png",
			THIRD_COLUMN_LEFT, nextRow + (int) (mSale3Button.height / 2f), MAIN_Z
		);
		mTakePhotoButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mTakePhotoButton.onTouchUpInside += onButtonUp;
		
		mTakePhotoCaption = mTextCreator.addTextInstance(
			LanguageManager.GetText("btnTakePhoto"),
			0f, 0f,
			0.65f, MAIN_Z - 1,
			UnityEngine.Color.white,
			UITextAlignMode.Center, UITextVerticalAlignMode.Middle
		);
		mTakePhotoCaption.parentUIObject = mTakePhotoButton;
		
		mTakePhotoCaption.positionCenter();
		
		mTakePhotoButton.userDataExtended = 1;
		
		// Tips goes one row below Take Photo.
		nextRow += ((int) mTakePhotoButton.height) + ROW_SPACING;
		
		mPhotoTipsButton = UIButton.create(
			UI.firstToolkit,
			"text_button.png", "text_button_press.png",
			THIRD_COLUMN_LEFT, nextRow + (int) (mSale3Button.height / 2f), MAIN_Z
		);
		mPhotoTipsButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPhotoTipsButton.onTouchUpInside += onButtonUp;
		
		mPhotoTipsCaption = mTextCreator.addTextInstance(
			LanguageManager.GetText("btnPhotoTips"),
			0f, 0f,
			0.65f, MAIN_Z - 1,
			UnityEngine.Color.white,
			UITextAlignMode.Center, UITextVerticalAlignMode.Middle
		);
		mPhotoTipsCaption.parentUIObject = mPhotoTipsButton;
		
		mPhotoTipsCaption.positionCenter();
		
		mPhotoTipsButton.userDataExtended = 1;
		
		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		
		mVerticalPanel.addChild(
			new UISprite[] {
				mPhotoButton,
				mPhotoButtonOveray,
				
				mSale1Button,
				mSale2Button,
				mSale3Button,
				
				mPhotoTipsButton,
				mPhotoRemoveButton,
				mPhotoTurnButton,
				mTakePhotoButton,
				mPurchaseButton
			}
		);
		// The panel uses absolute layout, so the coordinates given at creation are kept.
		mVerticalPanel.endUpdates();
		mVerticalPanel.endUpdates();
		
		setFramePosition(mVerticalPanel);
		
		// loadConfig fills mConfig. When a saved photo exists it runs setPhoto, which shows the
		// card and sets edit mode.
		loadConfig();
		
		udpateWidgetsState(false);
		
		setNavigationButtons();
	}
	
	/// <summary>
	/// Focus rules, in priority order. With the tips open, only OK is actionable, and it is both
	/// the default and the negative button. Without the purchase, the actionable buttons are Back
	/// and Purchase. With the purchase but no photo, they are Back, Take Photo and Tips. With a
	/// photo, Rotate and Remove are added.
	/// </summary>
	private void setNavigationButtons()
	{
		if (mDialogShown)
		{
			fillActionableButtons(new UIObject[] { mOkButton });
			
			setDefaultButton(mOkButton);
			setDefaultNegativeButton(mOkButton);
			
			setFocus();
		}
		else
		{
			if (mPhotoFeaturePurchased)
			{
				if (String.IsNullOrEmpty(mConfig.mPhotoCardPath))
				{
					fillActionableButtons(new UIObject[] { mBackButton, mTakePhotoButton, mPhotoTipsButton });
					
					setDefaultButton(mTakePhotoButton);
					setDefaultNegativeButton(null);
					
					setFocus();
				}
				else
				{
					fillActionableButtons(
						new UIObject[] {
							mBackButton,
							mPhotoTurnButton,
							mPhotoRemoveButton,
							mTakePhotoButton,
							mPhotoTipsButton
						}
					);
					
					setDefaultButton(mTakePhotoButton);
					setDefaultNegativeButton(null);
					
					setFocus();
				}
			}
			else
			{
				fillActionableButtons(new UIObject[] { mBackButton, mPurchaseButton });
				
				setDefaultButton(mPurchaseButton);
				setDefaultNegativeButton(null);
				
				setFocus();
			}
		}
	}
	
	/// <summary>
	/// Tears down in this order: base form, panel, EasyTouch handlers and gestures, the card
	/// (parked and returned to Default), the chooser subscriptions, then each main widget. The
	/// tip-overlay widgets are not touched here.
	/// </summary>
	public override void destroy()
	{
		base.destroy();

		mVerticalPanel.destroy();
		mVerticalPanel = null;
		
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_PinchIn -= On_PinchIn;
		EasyTouch.On_PinchOut -= On_PinchOut;
		EasyTouch.On_PinchEnd -= On_PinchEnd;
		EasyTouch.On_TouchDown2Fingers -= On_TouchDown2Fingers;
		
		EasyTouch.SetEnablePinch(false);
		EasyTouch.SetEnable2FingersGesture(false);
		
		hidePhotoCard();
		
		EtceteraAndroidManager.albumChooserSucceededEvent -= imageLoaded;
        EtceteraAndroidManager.photoChooserSucceededEvent -= imageLoaded;
		
		mPhotoTipsButton.destroy();
		mPhotoTipsButton = null;
		
		mPhotoTipsCaption.destroy();
		mPhotoTipsCaption = null;
		
		mPhotoRemoveButton.destroy();
		mPhotoRemoveButton = null;
		
		mPhotoRemoveCaption.destroy();
		mPhotoRemoveCaption = null;
		
		mPhotoTurnButton.destroy();
		mPhotoTurnButton = null;
		
		mSale1Button.destroy();
		mSale1Button = null;
		
		mSale1Caption.destroy();
		mSale1Caption = null;
		
		mSale2Button.destroy();
		mSale2Button = null;
		
		mSale2Caption.destroy();
		mSale2Caption = null;
		
		mSale3Button.destroy();
		mSale3Button = null;
		
		mSale3Caption.destroy();
		mSale3Caption = null;
		
		mPhotoButton.destroy();
		mPhotoButton = null;
		
		mPhotoButtonOveray.destroy();
		mPhotoButtonOveray = null;
		
		mTakePhotoButton.destroy();
		mTakePhotoButton = null;
		
		mTakePhotoCaption.destroy();
		mTakePhotoCaption = null;
		
		mPurchaseButton.destroy();
		mPurchaseButton = null;
		
		mPurchaseCaption.destroy();
		mPurchaseCaption = null;
	}
	
	/// <summary>
	/// Moves the alpha of every main widget, including captions, one ALPHA_STEP down or up; the tip
	/// widgets are not included.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		
		if (aDecrease)
		{
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			
			mPhotoTipsButton.decreaseAlpha(ALPHA_STEP);
			mPhotoTipsCaption.decreaseAlpha(ALPHA_STEP);
			
			mPhotoRemoveButton.decreaseAlpha(ALPHA_STEP);
			mPhotoRemoveCaption.decreaseAlpha(ALPHA_STEP);
			
			mSale1Button.decreaseAlpha(ALPHA_STEP);
			mSale1Caption.decreaseAlpha(ALPHA_STEP);
			
			mSale2Button.decreaseAlpha(ALPHA_STEP);
			mSale2Caption.decreaseAlpha(ALPHA_STEP);
			
			mSale3Button.decreaseAlpha(ALPHA_STEP);
			mSale3Caption.decreaseAlpha(ALPHA_STEP);
			
			mPhotoButton.decreaseAlpha(ALPHA_STEP);
			mPhotoButtonOveray.decreaseAlpha(ALPHA_STEP);
			
			mTakePhotoButton.decreaseAlpha(ALPHA_STEP);
			mTakePhotoCaption.decreaseAlpha(ALPHA_STEP);
			
			mPurchaseButton.decreaseAlpha(ALPHA_STEP);
			mPurchaseCaption.decreaseAlpha(ALPHA_STEP);
			
			mPhotoTurnButton.decreaseAlpha(ALPHA_STEP);
		}
		else
		{
			mVerticalPanel.increaseAlpha(ALPHA_STEP);
			
			mPhotoTipsButton.increaseAlpha(ALPHA_STEP);
			mPhotoTipsCaption.increaseAlpha(ALPHA_STEP);
			
			mPhotoRemoveButton.increaseAlpha(ALPHA_STEP);
			mPhotoRemoveCaption.increaseAlpha(ALPHA_STEP);
			
			mSale1Button.increaseAlpha(ALPHA_STEP);
			mSale1Caption.increaseAlpha(ALPHA_STEP);
			
			mSale2Button.increaseAlpha(ALPHA_STEP);
			mSale2Caption.increaseAlpha(ALPHA_STEP);
			
			mSale3Button.increaseAlpha(ALPHA_STEP);
			mSale3Caption.increaseAlpha(ALPHA_STEP);
			
			mPhotoButton.increaseAlpha(ALPHA_STEP);
			mPhotoButtonOveray.increaseAlpha(ALPHA_STEP);
			
			mTakePhotoButton.increaseAlpha(ALPHA_STEP);
			mTakePhotoCaption.increaseAlpha(ALPHA_STEP);
			
			mPurchaseButton.increaseAlpha(ALPHA_STEP);
			mPurchaseCaption.increaseAlpha(ALPHA_STEP);
			
			mPhotoTurnButton.increaseAlpha(ALPHA_STEP);
		}
	}
	
	/// <summary>
	/// Sets the same alpha on every main widget. The form itself calls it with 0.15 to dim behind
	/// the tips and with 1 to restore.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		
		mVerticalPanel.setAlpha(aPercentage);
		
		mPhotoTipsButton.setAlpha(aPercentage);
		mPhotoTipsCaption.setAlpha(aPercentage);
		
		mPhotoRemoveButton.setAlpha(aPercentage);
		mPhotoRemoveCaption.setAlpha(aPercentage);
		
		mSale1Button.setAlpha(aPercentage);
		mSale1Caption.setAlpha(aPercentage);
		
		mSale2Button.setAlpha(aPercentage);
		mSale2Caption.setAlpha(aPercentage);
		
		mSale3Button.setAlpha(aPercentage);
		mSale3Caption.setAlpha(aPercentage);
		
		mPhotoButton.setAlpha(aPercentage);
		mPhotoButtonOveray.setAlpha(aPercentage);
		
		mTakePhotoButton.setAlpha(aPercentage);
		mTakePhotoCaption.setAlpha(aPercentage);
		
		mPurchaseButton.setAlpha(aPercentage);
		mPurchaseCaption.setAlpha(aPercentage);
		
		mPhotoTurnButton.setAlpha(aPercentage);
	}
	
	/* Events Callback */
	private void On_TouchDown(Gesture gesture)
	{
		// Dragging works only in edit mode, that is, while a photo is loaded.
		if (!mEditMode)
		{
			return;
		}
		
		// Gesture positions are bottom-up screen coordinates, so adding UI.height converts the
		// Back button's y into that space. For example, with UI.height 720 and a button y of -20,
		// the button's top is at 700 and it spans downwards by its height.
		float backButtonFloatY = ((float) UI.height) + mBackButton.position.y;

		bool touchedBackButton =
			/* On X axis */
			gesture.position.x >= mBackButton.position.x && gesture.position.x <= mBackButton.position.x + mBackButton.width &&
			/* On Y axis */
			gesture.position.y <= backButtonFloatY && gesture.position.y >= backButtonFloatY - mBackButton.height
		;

		// A touch on Back, or any touch during a pinch, leaves the card where it is. Otherwise the
		// gesture's delta is added to the card's x and y and z is kept.
		if ((!mIsResizing) && !touchedBackButton)
		{
			/* Move the photo card */
			Vector3 newPosition = new Vector3(
				mPhotoCardObject.transform.position.x + gesture.deltaPosition.x,
				mPhotoCardObject.transform.position.y + gesture.deltaPosition.y,
				mPhotoCardObject.transform.position.z
			);

			mPhotoCardObject.transform.position = newPosition;
			
			// Offsets are stored relative to the initial centre, with Y inverted. Dragging up 10
			// px gives mPhotoPosY = -10, and setPhoto later places the card at initial.y - (-10),
			// which is the same spot.
			mConfig.mPhotoPosX = (int) (newPosition.x - mPhotoCardInitialPosition.x);
			mConfig.mPhotoPosY = (int) (mPhotoCardInitialPosition.y - newPosition.y);

			GameManager.debugLog("On_TouchDown(): (" + mConfig.mPhotoPosX + "), " + mConfig.mPhotoPosY);
		}
	}

	private void On_TouchUp(Gesture gesture)
	{
		if (!mEditMode)
		{
			return;
		}
	}
	
	private void On_TouchDown2Fingers(Gesture gesture)
	{
		if (!mEditMode)
		{
			return;
		}
		
		// Marks a resize in progress so that one-finger movement stops moving the card until
		// On_PinchEnd.
		mIsResizing = true;
	}
	
	private void On_PinchIn(Gesture gesture)
	{
		if (!mEditMode)
		{
			return;
		}
		
		if (mIsResizing)
		{
			// Shrinks both axes by deltaPinch, derives the scale factor from x alone, then
			// rebuilds both axes from the stored card size to keep the aspect ratio, with z reset
			// to 11. For example, a 200x300 card at x = 200 with deltaPinch 20 gives x = 180, a
			// factor of 0.9 and a scale of 180x270.
			mPhotoCardObject.transform.localScale
				= mPhotoCardObject.transform.localScale - new Vector3(gesture.deltaPinch, gesture.deltaPinch, 0);
			
			mConfig.mPhotoScaleFactor = (mPhotoCardObject.transform.localScale.x / mConfig.mPhotoCardWidth);
			
			mPhotoCardObject.transform.localScale = new Vector3(
					mConfig.mPhotoCardWidth * mConfig.mPhotoScaleFactor,
					mConfig.mPhotoCardHeight * mConfig.mPhotoScaleFactor,
					11f
				);			
		}
	}
	
	private void On_PinchOut(Gesture gesture)
	{
		if (!mEditMode)
		{
			return;
		}
		
		if (mIsResizing)
		{
			mPhotoCardObject.transform.localScale
				= mPhotoCardObject.transform.localScale + new Vector3(gesture.deltaPinch, gesture.deltaPinch, 0);
			
			// Same as On_PinchIn but growing. For example, a 200x300 card at x = 200 with
			// deltaPinch 20 gives a factor of 1.1 and a scale of 220x330.
			mConfig.mPhotoScaleFactor = (mPhotoCardObject.transform.localScale.x / mConfig.mPhotoCardWidth);
			
			mPhotoCardObject.transform.localScale = new Vector3(
					mConfig.mPhotoCardWidth * mConfig.mPhotoScaleFactor,
					mConfig.mPhotoCardHeight * mConfig.mPhotoScaleFactor,
					11f
				);
		}
	}
	
	private void On_PinchEnd(Gesture gesture)
	{
		if (!mEditMode)
		{
			return;
		}
		
		// Ends the resize, so one-finger drags move the card again.
		mIsResizing = false;
	}
	
	private void onButtonUp(UIButton sender)
	{
		// Taps are ignored until the form is ready; the Back and Purchase branches clear the flag
		// so that repeated taps do nothing.
		if (!mFormIsReady)
		{
			return;
		}
			
		if (sender == mBackButton)
		{
			mFormIsReady = false;
			
			if (!String.IsNullOrEmpty(mConfig.mPhotoCardPath))
			{
				// Before leaving, the card returns to the Default layer and saveConfig writes the
				// crop and the settings.
				mPhotoCardObject.layer = LayerMask.NameToLayer("Default");
			}
			
			saveConfig();
			
			navigateBack(MyUI.SCREEN_MPLOBBY, null);
		}
		
		else if (sender == mTakePhotoButton)
		{
			// The first Take Photo press shows the tips and remembers to open the album after OK.
			// Later presses open it directly, because showPhotoTipsWindow persists
			// mPhotoTipsShown.
			if (!mConfig.mPhotoTipsShown)
			{
				mLaunchPhotoApp = true;
				
				showPhotoTipsWindow();
			}
			else
			{
				if (GameManager.Manager.IsPowerfullDevice())
				{
					// The chosen picture arrives later through imageLoaded, not as a return value.
					EtceteraAndroid.promptForPictureFromAlbum("photo.jpg");
				}
				else
				{
					EtceteraAndroid.promptForPictureFromAlbum("photo.jpg");
				}
			}
		}
		
		else if (sender == mPurchaseButton)
		{
			mFormIsReady = false;
			
			// The caption shows the purchasing text while the store request runs, and taps stay
			// ignored.
			mPurchaseCaption.text = LanguageManager.GetText("btnPurchasing");
			
			GameManager.Manager.purchaseInApp("nbs.inapp.photo_cuztomization");
		}
		
		else if (sender == mPhotoTipsButton)
		{
			showPhotoTipsWindow();
		}
		
		else if (sender == mOkButton)
		{
			destroyTipOverlay();
			
			// Restores the main wrap width that createTipOverlay narrowed for the tips.
			mTextCreator.lineWrapWidth = mVerticalPanel.width - SECOND_COLUMN_LEFT - COLUMN_SPACING;
			
			udpateWidgetsState(false);
			
			// Undoes the 0.15 dimming. The overlay is then dimmed again to 0.75, because
			// setWidgetsAlpha has just set it to 1.
			setWidgetsAlpha(1f);
			
			mPhotoButtonOveray.setAlpha(0.75f);
			
			if (!String.IsNullOrEmpty(mConfig.mPhotoCardPath))
			{
				// Brings the card back over the form; showPhotoTipsWindow had moved it to Default.
				mPhotoCardObject.layer = LayerMask.NameToLayer("UILayer");
			}
			
			if (mLaunchPhotoApp)
			{
				// Performs the album launch that was deferred by the first Take Photo press.
				mLaunchPhotoApp = false;
				
				if (GameManager.Manager.IsPowerfullDevice())
				{
					EtceteraAndroid.promptForPictureFromAlbum("photo.jpg");
				}
				else
				{
					EtceteraAndroid.promptForPictureFromAlbum("photo.jpg");
				}
			}
		}
		
		else if (sender == mPhotoRemoveButton)
		{
			// Clears the photo: paths emptied, offsets set to zero, factor set to 1, card scale
			// reset to the placeholder size. saveConfig skips the crop because the paths are empty
			// and only persists the settings. setPhoto then takes its no-photo branch, which hides
			// the card.
			mEditMode = false;
			
			mConfig.mPhotoCardPath = string.Empty;
			mConfig.mPhotoNetworkPath = string.Empty;
			mConfig.mPhotoPosX = 0;
			mConfig.mPhotoPosY = 0;
			mConfig.mPhotoScaleFactor = 1f;
			
			mPhotoCardObject.transform.localScale = new Vector3(
					mPhotoButton.width,
					mPhotoButton.height,
					11f
				);
			
			saveConfig();
			
			setPhoto();
			
			udpateWidgetsState(false);
			setNavigationButtons();
			
			setFocus();
		}
		
		else if (sender == mPhotoTurnButton)
		{
			rotatePhoto();
		}
	}

	/// <summary>
	/// Hides the card, dims the form to 0.15, hides the main widgets and disables Back, then builds
	/// the overlay. mPhotoTipsShown is saved immediately, so later Take Photo presses go straight
	/// to the album.
	/// </summary>
	private void showPhotoTipsWindow()
	{
		if (!string.IsNullOrEmpty(mConfig.mPhotoCardPath))
		{
			mPhotoCardObject.layer = LayerMask.NameToLayer("Default");
		}

		setWidgetsAlpha(0.15f);
		udpateWidgetsState(true);

		createTipOverlay();

		mConfig.mPhotoTipsShown = true;
		saveConfig();
	}
	
	/// <summary>
	/// Visibility rules. aForceHide hides everything and disables Back. Otherwise, owning the
	/// feature shows Take Photo, Tips and the purchased label; not owning it shows Purchase and the
	/// price label. Remove and Rotate also need a photo path, and Sale 1 is always shown.
	/// </summary>
	private void udpateWidgetsState(bool aForceHide)
	{
		mTakePhotoButton.hidden = aForceHide || !mPhotoFeaturePurchased;
		mTakePhotoCaption.hidden = aForceHide || !mPhotoFeaturePurchased;
		
		mPhotoTipsButton.hidden = aForceHide || !mPhotoFeaturePurchased;
		mPhotoTipsCaption.hidden = aForceHide || !mPhotoFeaturePurchased;
		
		mPurchaseButton.hidden = aForceHide || mPhotoFeaturePurchased;
		mPurchaseCaption.hidden = aForceHide || mPhotoFeaturePurchased;
		
		mPhotoRemoveButton.hidden = aForceHide || String.IsNullOrEmpty(mConfig.mPhotoCardPath);
		mPhotoRemoveCaption.hidden = aForceHide || String.IsNullOrEmpty(mConfig.mPhotoCardPath);
		
		mPhotoTurnButton.hidden = aForceHide || String.IsNullOrEmpty(mConfig.mPhotoCardPath);
		
		mBackButton.disabled = aForceHide;
		
		mSale1Button.hidden = aForceHide;
		mSale1Caption.hidden = aForceHide;
		
		mSale2Button.hidden = aForceHide || mPhotoFeaturePurchased;
		mSale2Caption.hidden = aForceHide || mPhotoFeaturePurchased;
		
		mSale3Button.hidden = aForceHide || !mPhotoFeaturePurchased;
		mSale3Caption.hidden = aForceHide || !mPhotoFeaturePurchased;
	}
	
	/// <summary>
	/// With a saved path, this swaps the placeholder for the overlay, turns on edit mode, places
	/// the card at the stored offsets and loads the file into a fresh texture. If the file cannot
	/// be read, it calls the Remove branch, which clears the config and calls setPhoto again with
	/// an empty path. Without a path, it hides the card.
	/// </summary>
	private void setPhoto()
	{
		if (!String.IsNullOrEmpty(mConfig.mPhotoCardPath))
		{
			// A missing or non-positive stored size falls back to the placeholder size, so the
			// texture and the scale get usable dimensions.
			if (mConfig.mPhotoCardWidth <= 0 || mConfig.mPhotoCardHeight <= 0)
			{
				mConfig.mPhotoCardWidth = (int) mPhotoButton.width;
				mConfig.mPhotoCardHeight = (int) mPhotoButton.height;
			}

			mPhotoTurnButton.hidden = false;
			
			mPhotoRemoveButton.hidden = false;
			mPhotoRemoveCaption.hidden = false;
			
			mPhotoButton.hidden = true;
			mPhotoButtonOveray.hidden = false;
			
			mPhotoButtonOveray.setAlpha(0.75f);
			
			mEditMode = true;
			
			// Centre = placeholder corner plus half the card, with y moving down, using integer
			// halves (201 becomes 100). For example, a button at (30, 600) with a 200x300 card
			// gives (130, 450).
			mPhotoCardInitialPosition = new Vector3(
				mPhotoButton.position.x + (mConfig.mPhotoCardWidth / 2),
				mPhotoButton.position.y - (mConfig.mPhotoCardHeight / 2),
				15
			);
			
			mPhotoCardObject.transform.position = new Vector3(
				mPhotoCardInitialPosition.x + mConfig.mPhotoPosX,
				mPhotoCardInitialPosition.y - mConfig.mPhotoPosY,
				15
			);
			
			Renderer rend = mPhotoCardObject.GetComponent<Renderer>();
			
			GameManager.debugLog("setPhoto() mConfig.mPhotoScaleFactor --> " + mConfig.mPhotoScaleFactor);
			
			// Only a texture this form created (name prefixed "__dyn__") is destroyed before being
			// replaced, so the card's own starting texture is left alone.
			if (rend.material.mainTexture != null && rend.material.mainTexture.name.StartsWith("__dyn__"))
			{
				mConfig.destroyMainTexture(rend);
			}
			
			byte[] fileData = null;

			try
			{
				fileData = File.ReadAllBytes(mConfig.mPhotoCardPath);
			}
			catch (Exception e)
			{
				GameManager.debugLog("setPhoto(): this customized face doesn't exist on the file system, silent remove" + e);
			}

			if (fileData != null)
			{
				Texture2D texture = new Texture2D(mConfig.mPhotoCardWidth, mConfig.mPhotoCardHeight);
				// LoadImage takes its final size from the file data; the constructor size is only
				// a starting value.
				texture.LoadImage(fileData);
				rend.material.mainTexture = texture;
				
				// The prefix marks the texture as created at run time, which the destroy check
				// above and rotatePhoto look for.
				rend.material.mainTexture.name = "__dyn__" + rend.material.mainTexture.name;
				
				// Any positive saved scale factor is applied here, so the card matches the saved
				// crop.
				if (mConfig.mPhotoScaleFactor > 0f)
				{
					mPhotoCardObject.transform.localScale = new Vector3(
						mConfig.mPhotoCardWidth * mConfig.mPhotoScaleFactor,
						mConfig.mPhotoCardHeight * mConfig.mPhotoScaleFactor,
						11f
					);
				}

				mPhotoCardObject.layer = LayerMask.NameToLayer("UILayer");
			}
			else
			{
				// An unreadable file is handled as if Remove had been pressed.
				onButtonUp(mPhotoRemoveButton);
			}
		}
		else
		{
			mPhotoTurnButton.hidden = true;
			
			mPhotoRemoveCaption.hidden = true;
			mPhotoRemoveButton.hidden = true;
			
			mPhotoButton.hidden = false;
			mPhotoButtonOveray.hidden = true;
			
			hidePhotoCard();
		}
		
		setNavigationButtons();
		setFocus();
	}
	
	/// <summary>
	/// Works only on a texture this form loaded. It rotates the texture 90° clockwise through
	/// mConfig, overwrites PhotoCard.png and refits the result with width and height swapped.
	/// processCameraPicture re-reads mPhotoCardPath, which it sets itself to that same
	/// PhotoCard.png, then resets the offsets and the scale.
	/// </summary>
	private void rotatePhoto()
	{
		Renderer rend = mPhotoCardObject.GetComponent<Renderer>();
		
		GameManager.debugLog("rotatePhoto(): mConfig.mPhotoScaleFactor --> " + mConfig.mPhotoScaleFactor);

		if (rend.material.mainTexture != null && rend.material.mainTexture.name.StartsWith("__dyn__"))
		{			
			rend.material.mainTexture = mConfig.rotate90ClockWise(
				(Texture2D) rend.material.mainTexture,
				mConfig.mPhotoCardWidth,
				mConfig.mPhotoCardHeight
			);
			
			rend.material.mainTexture.name = "__dyn__" + rend.material.mainTexture.name;
			
			byte[] bytes = ((Texture2D) rend.material.mainTexture).EncodeToPNG();
			
			File.WriteAllBytes(Application.persistentDataPath + "/PhotoCard.png", bytes);
			
			processCameraPicture(
				mConfig.mPhotoCardPath,
				new Vector2(mConfig.mPhotoCardHeight, mConfig.mPhotoCardWidth)
			);
		}
	}
	
	private void hidePhotoCard()
	{
		// Parks the card at y = -200 × UIScaleFactor and puts it on the Default layer.
		mPhotoCardObject.transform.position = new Vector3(0f, -200f * UI.UIScaleFactor, 15f);
		mPhotoCardObject.layer = LayerMask.NameToLayer("Default");
	}
	
	/// <summary>
	/// Used when no saved configuration loads. It also clears mPhotoTipsShown, so the first Take
	/// Photo press shows the tips.
	/// </summary>
	private void setDefault()
	{
		mConfig.mPhotoTipsShown = false;
		
		mConfig.mPhotoCardPath = string.Empty;
		mConfig.mPhotoNetworkPath = string.Empty;
		mConfig.mPhotoPosX = 0;
		mConfig.mPhotoPosY = 0;
		mConfig.mPhotoScaleFactor = 1f;
		
		mPhotoCardObject.transform.localScale = new Vector3(
			mPhotoButton.width,
			mPhotoButton.height,
			11f
			);
	}
	
	private void saveConfig()
	{
		// The crop is rebuilt only when both paths are set. If the card file cannot be read, the
		// method returns before savePhotoConfig, so nothing is persisted on that call.
		if (!String.IsNullOrEmpty(mConfig.mPhotoCardPath) && !String.IsNullOrEmpty(mConfig.mPhotoNetworkPath))
		{
			byte[] fileData = null;

			try
			{
				fileData = File.ReadAllBytes(mConfig.mPhotoCardPath);
			}
			catch (Exception e)
			{
				GameManager.debugLog("saveConfig(): this customized face doesn't exist on the file system." + e);
			}
			
			if (fileData == null)
			{
				return;
			}
			
			// The crop window is placeholder-sized; the card may be larger.
			int originalWidth = (int) mPhotoButton.width;
			int originalHeight = (int) mPhotoButton.height;
			
			Texture2D destinationTexture = new Texture2D(originalWidth, originalHeight);
			
			int newWidth = 0;
			int newHeight = 0;
			
			Texture2D loadTexture = new Texture2D(mConfig.mPhotoCardWidth, mConfig.mPhotoCardHeight);
			loadTexture.LoadImage(fileData);
			
			Color[] destColors = loadTexture.GetPixels();
			
			GameManager.debugLog("saveConfig(): Using scaling factor " + mConfig.mPhotoScaleFactor + ", " + mConfig.mPhotoPosX + ", " + mConfig.mPhotoPosY);
			GameManager.debugLog("saveConfig(): Original size " + mConfig.mPhotoCardWidth + ", " + mConfig.mPhotoCardHeight);
			GameManager.debugLog("saveConfig(): Photocard size " + originalWidth + ", " + originalHeight);
			
			// Applies the player's pinch factor; for example, a 200x300 card at factor 1.2 becomes
			// 240x360.
			TextureScale.Bilinear(
				loadTexture,
				(int) (mConfig.mPhotoCardWidth * mConfig.mPhotoScaleFactor),
				(int) (mConfig.mPhotoCardHeight * mConfig.mPhotoScaleFactor)
			);
			
			newWidth = loadTexture.width;
			newHeight = loadTexture.height;
			
			int photoXPos = mConfig.mPhotoPosX;
			int photoYPos = mConfig.mPhotoPosY;
			
			Color[] sourceColors = loadTexture.GetPixels();
			
			GameManager.debugLog("saveConfig(): scaled width / height " + newWidth + ", " + newHeight);
			
			try
			{
				// Linear index of the crop's first pixel in the scaled image. Its row is |(newH -
				// cardH)/2 + posY| and its column is (newW - cardW)/2 - posX. For example, a
				// 200x300 card scaled to 240x360 with zero offsets gives row 30, column 20 and
				// index 240 × 30 + 20 = 7220.
				int startScaledIdx = newWidth * Math.Abs(((newHeight - mConfig.mPhotoCardHeight) / 2) + (photoYPos))
					+ ((newWidth - mConfig.mPhotoCardWidth) / 2 - photoXPos);
				
				// When the card is taller than the placeholder, the row moves by the height
				// difference; for example, a 300 card with a 250 button adds 50.
				if (mConfig.mPhotoCardHeight > mPhotoButton.height)
				{
					int offset = (int) Mathf.Abs(mConfig.mPhotoCardHeight - mPhotoButton.height);
					
					startScaledIdx = newWidth * Math.Abs(((newHeight - mConfig.mPhotoCardHeight) / 2) + (offset + photoYPos))
						+ ((newWidth - mConfig.mPhotoCardWidth) / 2 - photoXPos);
				}

				GameManager.debugLog("saveConfig(): startScaledIdx " + startScaledIdx);
				
				for (int srcY = 0; srcY < originalHeight; srcY++)
				{
					for (int srcX = 0; srcX < originalWidth; srcX++)
					{
						// Copies the window row by row. Any out-of-range index throws into the
						// catch below, which leaves PhotoNetwork.png and mPhotoNetworkPath
						// unchanged.
						destColors[srcY * originalWidth + srcX] = sourceColors[srcY * newWidth + startScaledIdx + srcX];
					}
				}
				
				destinationTexture.SetPixels(0, 0, originalWidth, originalHeight, destColors);
				destinationTexture.Apply();
				
				// The network copy is always shrunk to 110x110.
				TextureScale.Bilinear(destinationTexture, 110, 110);
				
				fileData = destinationTexture.EncodeToPNG();
				File.WriteAllBytes(Application.persistentDataPath + "/PhotoNetwork.png", fileData);
				mConfig.mPhotoNetworkPath = Application.persistentDataPath + "/PhotoNetwork.png";
			}
			catch (Exception)
			{
				GameManager.debugLog("setSoldierFace(): exception to apply the photo asset scaling and/or translation.");
			}
			
			// Both working textures are released whether or not the crop succeeded.
			mConfig.destroy(loadTexture);
			mConfig.destroy(destinationTexture);
		}
		
		// The settings are persisted whether or not the crop ran.
		mConfig.savePhotoConfig();
	}
	
	private void loadConfig()
	{
		if (mConfig.loadPhotoConfig())
		{
			setPhoto();
		}
		else
		{
			setDefault();
		}
	}
	
	/// <summary>
	/// Resizes a picture so that it covers the placeholder, centres it with negative offsets, and
	/// writes the full card PNG and a 110x110 PNG. It then resets the scale factor and calls
	/// saveConfig and setPhoto.
	/// </summary>
	private void processCameraPicture(string aImgPath, Vector2 aSize)
	{
		// aSize comes from EtceteraAndroid or, in rotatePhoto, from the swapped card size. It is
		// floored and used as the aspect ratio.
		float width = Mathf.FloorToInt(aSize.x);
		float height = Mathf.FloorToInt(aSize.y);
		
		Texture2D originalImage = new Texture2D((int) width, (int) height);
		
		byte[] fileData = File.ReadAllBytes(aImgPath);
		originalImage.LoadImage(fileData);
		
		float originalRatio = width / height;
		
		GameManager.debugLog(
			"ProcessCameraPicture: original size --> (" + width + ", " + height + ") --> " + (width / height)
		);
		
		int newWidth;
		int newHeight;
		
		// Portrait images fix the width and grow it until the height covers the frame. Square and
		// landscape images take the else branch, which fixes the height.
		if (height > width)
		{
			GameManager.debugLog(
				"ProcessCameraPicture(P): original size --> (" + width + ", " + height + ") --> " + originalRatio
			);
			
			newWidth = ((int) mPhotoButton.width);
			// For example, a 600x900 image (ratio 0.667) with a 200x250 button gives width 200 and
			// height int(300 + 0.5) = 300, which already covers 250, so the loop does not run.
			newHeight = ((int) (newWidth / originalRatio + 0.5f));
			
			while (newHeight < mPhotoButton.height)
			{
				newWidth++;
				
				newHeight = ((int) (newWidth / originalRatio + 0.5f));
			}
		}
		else
		{
			GameManager.debugLog(
				"ProcessCameraPicture(L): original size --> (" + width + ", " + height + ") --> " + originalRatio
			);
			
			newHeight = ((int) mPhotoButton.height);
			// For example, a 900x600 image (ratio 1.5) with a 200x250 button gives height 250 and
			// width 375, already covering 200.
			newWidth = ((int) (newHeight * originalRatio + 0.5f));
			
			while (newWidth < mPhotoButton.width)
			{
				newHeight++;
				
				newWidth = ((int) (newHeight * originalRatio + 0.5f));
			}
		}
		
		// Offsets are minus half the overflow. For example, a 200x300 card in a 200x250 frame gets
		// posY = -25. setPhoto then places its centre at initial.y + 25, which is the frame's
		// centre.
		mConfig.mPhotoPosX = -(int) ((newWidth - mPhotoButton.width) / 2);
		mConfig.mPhotoPosY = -(int) ((newHeight - mPhotoButton.height) / 2);
		
		GameManager.debugLog("ProcessCameraPicture: scaled size --> (" + newWidth + ", " + newHeight + ") --> " + ((float) newWidth / (float) newHeight));
		
		TextureScale.Bilinear(originalImage, newWidth, newHeight);
		
		fileData = originalImage.EncodeToPNG();
		File.WriteAllBytes(Application.persistentDataPath + "/PhotoCard.png", fileData);
		mConfig.mPhotoCardPath = Application.persistentDataPath + "/PhotoCard.png";
		
		mConfig.mPhotoCardWidth = newWidth;
		mConfig.mPhotoCardHeight = newHeight;
		
		// The full-size card PNG is written before the same texture is shrunk again to 110x110.
		TextureScale.Bilinear(originalImage, 110, 110);
		fileData = originalImage.EncodeToPNG();
		File.WriteAllBytes(Application.persistentDataPath + "/PhotoNetwork.png", fileData);
		mConfig.mPhotoNetworkPath = Application.persistentDataPath + "/PhotoNetwork.png";
		
		mPhotoCardObject.transform.localScale = new Vector3(
			newWidth,
			newHeight,
			11f
		);

		// The card scale now equals the new dimensions, so the pinch factor starts again from 1.
		mConfig.mPhotoScaleFactor = 1f;
		
		mConfig.destroy(originalImage);
		
		// saveConfig sees both paths set and replaces the PhotoNetwork.png written just above with
		// a crop at the new centring offsets.
		saveConfig();
		
		setPhoto();
	}
	
    /// <summary>
    /// Handler for both chooser events. It asks EtceteraAndroid to scale the image at that path by
    /// 0.35, reads the size afterwards, and passes both on to processCameraPicture.
    /// </summary>
    void imageLoaded( string imagePath )
    {
        EtceteraAndroid.scaleImageAtPath(imagePath, 0.35f);
        Vector2 originalSize = EtceteraAndroid.getImageSizeAtPath(imagePath);
		
        this.processCameraPicture(imagePath, originalSize);
    }
}
