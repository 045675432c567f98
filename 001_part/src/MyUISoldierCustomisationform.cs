/*
 * Runs the soldier customisation screen, where a 3D preview soldier is drawn by its own camera, a
 * set of head buttons is stepped through with two arrows, and a 3-by-4 grid of colour swatches is
 * shown for the body or for the selected head. createLayout builds every head and swatch button
 * hidden. loadConfig then restores the saved head and colours, or setDefault picks them, and this
 * reveals one head button and its swatch row. Taps go through onButtonUp, which updates the
 * preview via GameManager and tracks the choice in mSelectedHeadIndex, mSelectedAssetIndex and the
 * two colour indices. Leaving with Back saves the choice only when the unlock purchase is owned,
 * and destroy tears the widgets down and deactivates the preview soldier object.
 */
using System;
using UnityEngine;

public class MyUISoldierCustomisationForm : MyUIForm
{
	private UIButton mPurchaseButton;

	private UIButton mNextArrowButton;

	private UIButton mPreviousArrowButton;

	private UIButton mBodyButton;

	private UITextInstance mPurchaseCaption;

	private UIVerticalPanel mVerticalPanel;

	private const int MAIN_Z = 12;

	private const int CAMOS_COUNT = 12;

	/// <summary>
	/// Swatch rows indexed by asset: row 0 holds the body swatches and row i+1 holds those of head
	/// i, each with 12 slots. A slot stays null if UIButton.create returned null for it.
	/// </summary>
	private UIButton[][] mCamosButton;

	/// <summary>
	/// One button per configured head, in SoldierHeadNameRes order; at most the selected one is
	/// made visible.
	/// </summary>
	private UIButton[] mHeadsButton;

	/// <summary>
	/// Row of mCamosButton currently shown: 0 for the body, otherwise the UI head index plus one.
	/// It decides whether a swatch tap recolours the body or the head.
	/// </summary>
	private int mSelectedAssetIndex;

	/// <summary>
	/// Index into SoldierHeadNameRes (UI order), not the head number parsed from the resource name.
	/// </summary>
	private int mSelectedHeadIndex;

	private int mSelectedHeadColorIndex;

	private int mSelectedBodyColorIndex;

	private GameObject mSoldier;

	private GameObject m3DUICamera;

	/// <summary>
	/// Scaled by UI.UIScaleFactor when the form is built, e.g. a factor of 2 gives 60.
	/// </summary>
	public int FIRST_COLUMN_LEFT = (int)(30f * UI.UIScaleFactor);

	public int FIRST_COLUMN_TOP = (int)(30f * UI.UIScaleFactor);

	/// <summary>
	/// Read once in the constructor; it controls both the purchase button's visibility and whether
	/// saveConfig writes anything.
	/// </summary>
	private bool mSoldierUnlockFeaturePurchased;

	public MyUISoldierCustomisationForm(short aScreenId, MyUIContext aContext)
		: base(aScreenId, aContext)
	{
		// One extra row, ahead of the per-head rows, holds the body swatches.
		mCamosButton = new UIButton[mConfig.SoldierHeadNameRes.Length + 1][];
		// GameObject.Find only finds active objects, so activation comes before the two lookups
		// below.
		vp_Utility.Activate(MyUI.gUISoldierObj, true);
		mSoldier = GameObject.Find("UISoldierHD");
		m3DUICamera = GameObject.Find("UI3DCamera");
		mHeadsButton = new UIButton[mConfig.SoldierHeadNameRes.Length];
		UI.loadUIToolkit("UIToolkit_soldier");
		mSoldierUnlockFeaturePurchased = GameManager.Manager.isInAppPurchased("nbs.inapp.soldier_cuztomization");
	}

	public override void refreshLayout()
	{
		// Clears only depth, so the preview is drawn over what earlier cameras rendered. The
		// camera is switched off and on again, and its orthographic size is then taken from the
		// config.
		m3DUICamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
		m3DUICamera.GetComponent<Camera>().enabled = false;
		m3DUICamera.GetComponent<Camera>().enabled = true;
		m3DUICamera.GetComponent<Camera>().orthographicSize = mConfig.getSoldierCameraSize();
	}

	public override void createLayout()
	{
		// The weapon camera is hidden while this screen is up; destroy later calls
		// SetWeapon.TryStart(0).
		GameManager.Manager.mAppManager.Camera.hideWeaponCamera();
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;
		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		mVerticalPanel.beginUpdates();
		for (int i = 0; i < mConfig.SoldierHeadNameRes.Length; i++)
		{
			mHeadsButton[i] = UIButton.create(mSoldierUiToolkit, mConfig.SoldierHeadNameRes[i] + ".png", mConfig.SoldierHeadNameRes[i] + ".png", 0, 0, MAIN_Z);
			mHeadsButton[i].onTouchUpInside += onButtonUp;
			mHeadsButton[i].userData = mConfig.SoldierHeadNameRes[i];
			mVerticalPanel.addChild(mHeadsButton[i]);
			mHeadsButton[i].positionFromTopLeft(0.05f, 0.12f);
			mHeadsButton[i].hidden = true;
		}
		// The caption defaults to the unlock text formatted with "0$". When the purchase is not
		// owned, it becomes the soldier unlock text with the store price tag.
		string aValue = string.Format(LanguageManager.GetText("btnUnlockWeapons"), "0$");
		if (!GameManager.Manager.isInAppPurchased("nbs.inapp.soldier_cuztomization"))
		{
			aValue = string.Format(LanguageManager.GetText("btnUnlockSoldier"), GameManager.Manager.getInAppPriceTag("nbs.inapp.soldier_cuztomization"));
		}
		mPurchaseButton = UIButton.create(UI.firstToolkit, "text_button.png", "text_button_press.png", 0, 0, MAIN_Z);
		mPurchaseButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPurchaseButton.onTouchUpInside += onButtonUp;
		mPurchaseCaption = mTextCreator.addTextInstance(aValue, 0f, 0f, 0.45f, 11, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mPurchaseCaption.parentUIObject = mPurchaseButton;
		// The button width follows the caption: caption width plus 30 scaled pixels of padding.
		mPurchaseButton.setSize(mPurchaseCaption.width + 30f * UI.UIScaleFactor, mPurchaseButton.height);
		mPurchaseCaption.positionCenter();
		mPurchaseButton.userDataExtended = 1;
		mBodyButton = UIButton.create(mSoldierUiToolkit, "body.png", "body.png", 0, 0, MAIN_Z);
		mBodyButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mBodyButton.onTouchUpInside += onButtonUp;
		mBodyButton.userDataExtended = 1;
		mNextArrowButton = UIButton.create(UI.firstToolkit, "arrow_right.png", "arrow_right_press.png", 0, 0, MAIN_Z);
		mNextArrowButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mNextArrowButton.onTouchUpInside += onButtonUp;
		// Net effect of the two setSize calls is two thirds of the image width and 0.4 of its
		// height, e.g. 90x60 becomes 60x24.
		mNextArrowButton.setSize(mNextArrowButton.width / 3f, mNextArrowButton.height / 3f);
		mNextArrowButton.setSize(mNextArrowButton.width * 2f, mNextArrowButton.height * 1.2f);
		mNextArrowButton.userDataExtended = 1;
		mPreviousArrowButton = UIButton.create(UI.firstToolkit, "arrow_left.png", "arrow_left_press.png", 0, 0, MAIN_Z);
		mPreviousArrowButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
		mPreviousArrowButton.onTouchUpInside += onButtonUp;
		mPreviousArrowButton.setSize(mPreviousArrowButton.width / 3f, mPreviousArrowButton.height / 3f);
		mPreviousArrowButton.setSize(mPreviousArrowButton.width * 2f, mPreviousArrowButton.height * 1.2f);
		mPreviousArrowButton.userDataExtended = 1;
		for (int i = 0; i < mCamosButton.Length; i++)
		{
			// Swatches fill a 3-column by 4-row grid from the top right, with right offsets 0.05,
			// 0.18 and 0.31 and tops 0.05, 0.23, 0.41 and 0.59.
			float right = 0.05f;
			float top = 0.05f;
			mCamosButton[i] = new UIButton[12];
			for (int j = 0; j < 12; j++)
			{
				UIButton camoButton = null;
				// Row 0 uses body1 to body12; row i uses the name of head i-1 with _1 to _12
				// appended.
				string camoName = ((i != 0) ? (mConfig.SoldierHeadNameRes[i - 1] + "_" + (j + 1)) : ("body" + (j + 1)));
				camoButton = UIButton.create(mSoldierUiToolkit, camoName + ".png", camoName + ".png", 0, 0, MAIN_Z);
				if (camoButton != null)
				{
					camoButton.highlightedTouchOffsets = new UIEdgeOffsets(EDGE_STD_OFFSET);
					camoButton.onTouchUpInside += onButtonUp;
					camoButton.userDataExtended = 7;
					// userData holds the colour number 1 to 12 that onButtonUp passes to the
					// preview.
					camoButton.userData = (j + 1).ToString();
					mCamosButton[i][j] = camoButton;
					mVerticalPanel.addChild(camoButton);
					camoButton.positionFromTopRight(top, right);
					camoButton.hidden = true;
					right += 0.13f;
					// After every third swatch, the position wraps to the start of the next row.
					if (j == 2 || j == 5 || j == 8 || j == 11)
					{
						right = 0.05f;
						top += 0.18f;
					}
				}
			}
		}
		mVerticalPanel.addChild(mPurchaseButton);
		mVerticalPanel.addChild(mNextArrowButton);
		mVerticalPanel.addChild(mPreviousArrowButton);
		mVerticalPanel.addChild(mBodyButton);
		mBodyButton.positionFromTopLeft(0.6f, 0.05f);
		mNextArrowButton.positionFromTopLeft(0.12f, 0.2f);
		mPreviousArrowButton.positionFromTopLeft(0.12f, 0.01f);
		mPurchaseButton.positionFromBottom(-0.15f);
		mVerticalPanel.endUpdates();
		setFramePosition(mVerticalPanel);
		// The purchase button and its caption stay hidden when the unlock is already owned.
		mPurchaseButton.hidden = mSoldierUnlockFeaturePurchased;
		mPurchaseCaption.hidden = mSoldierUnlockFeaturePurchased;
		hideFocusButton();
		// This must run after every button exists, because it reveals the selected head button and
		// its swatch row.
		loadConfig();
	}

	/// <summary>
	/// Rebuilds the focusable set from Back plus whichever arrows are visible, then calls setFocus.
	/// </summary>
	private void setNavigationButtons(UIButton aDefault = null)
	{
		fillActionableButtons(mBackButton);
		if (!mPreviousArrowButton.hidden)
		{
			addActionableButtons(mPreviousArrowButton);
		}
		if (!mNextArrowButton.hidden)
		{
			addActionableButtons(mNextArrowButton);
		}
		setFocus();
	}

	public override void preDestroy()
	{
		base.preDestroy();
		// Puts the shared 3D camera back to an orthographic size of 5, since refreshLayout changed
		// it.
		m3DUICamera.GetComponent<Camera>().orthographicSize = 5f;
	}

	public override void destroy()
	{
		base.destroy();
		UI.unloadUIToolkit("UIToolkit_soldier");
		mVerticalPanel.destroy();
		mVerticalPanel = null;
		for (int i = 0; i < mHeadsButton.Length; i++)
		{
			mHeadsButton[i].destroy();
			mHeadsButton[i] = null;
		}
		for (int j = 0; j < mCamosButton.Length; j++)
		{
			for (int k = 0; k < mCamosButton[j].Length; k++)
			{
				if (mCamosButton[j][k] != null)
				{
					mCamosButton[j][k].destroy();
					mCamosButton[j][k] = null;
				}
			}
		}
		mPurchaseButton.destroy();
		mPurchaseButton = null;
		mPurchaseCaption.destroy();
		mPurchaseCaption = null;
		mNextArrowButton.destroy();
		mNextArrowButton = null;
		mPreviousArrowButton.destroy();
		mPreviousArrowButton = null;
		mBodyButton.destroy();
		mBodyButton = null;
		// Deactivates the preview soldier object again and starts SetWeapon with 0.
		vp_Utility.Activate(MyUI.gUISoldierObj, false);
		UI.unloadUIToolkit("UIToolkit_soldier");
		GameManager.Manager.mAppManager.PlayerEventHandler.SetWeapon.TryStart(0);
	}

	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		if (aDecrease)
		{
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			mPurchaseButton.decreaseAlpha(ALPHA_STEP);
			mPurchaseCaption.decreaseAlpha(ALPHA_STEP);
			mNextArrowButton.decreaseAlpha(ALPHA_STEP);
			mPreviousArrowButton.decreaseAlpha(ALPHA_STEP);
			mBodyButton.decreaseAlpha(ALPHA_STEP);
			// Among the head buttons, only the selected one is faded; every swatch button is
			// faded, including those in hidden rows.
			if (mSelectedHeadIndex >= 0 && mSelectedHeadIndex < mHeadsButton.Length)
			{
				mHeadsButton[mSelectedHeadIndex].decreaseAlpha(ALPHA_STEP);
			}
			for (int i = 0; i < mCamosButton.Length; i++)
			{
				for (int j = 0; j < mCamosButton[i].Length; j++)
				{
					if (mCamosButton[i][j] != null)
					{
						mCamosButton[i][j].decreaseAlpha(ALPHA_STEP);
					}
				}
			}
			return;
		}
		mVerticalPanel.increaseAlpha(ALPHA_STEP);
		mPurchaseButton.increaseAlpha(ALPHA_STEP);
		mPurchaseCaption.increaseAlpha(ALPHA_STEP);
		mNextArrowButton.increaseAlpha(ALPHA_STEP);
		mPreviousArrowButton.increaseAlpha(ALPHA_STEP);
		mBodyButton.increaseAlpha(ALPHA_STEP);
		if (mSelectedHeadIndex >= 0 && mSelectedHeadIndex < mHeadsButton.Length)
		{
			mHeadsButton[mSelectedHeadIndex].increaseAlpha(ALPHA_STEP);
		}
		for (int k = 0; k < mCamosButton.Length; k++)
		{
			for (int l = 0; l < mCamosButton[k].Length; l++)
			{
				if (mCamosButton[k][l] != null)
				{
					mCamosButton[k][l].increaseAlpha(ALPHA_STEP);
				}
			}
		}
	}

	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mVerticalPanel.setAlpha(aPercentage);
		mPurchaseButton.setAlpha(aPercentage);
		mPurchaseCaption.setAlpha(aPercentage);
		mNextArrowButton.setAlpha(aPercentage);
		mPreviousArrowButton.setAlpha(aPercentage);
		mBodyButton.setAlpha(aPercentage);
		if (mSelectedHeadIndex >= 0 && mSelectedHeadIndex < mHeadsButton.Length)
		{
			mHeadsButton[mSelectedHeadIndex].setAlpha(aPercentage);
		}
		for (int i = 0; i < mCamosButton.Length; i++)
		{
			for (int j = 0; j < mCamosButton[i].Length; j++)
			{
				if (mCamosButton[i][j] != null)
				{
					mCamosButton[i][j].setAlpha(aPercentage);
				}
			}
		}
	}

	private void onButtonUp(UIButton sender)
	{
		// mFormIsReady gates all input. Back and Purchase clear it, so later taps are ignored
		// until it is set again.
		if (mFormIsReady)
		{
			if (sender == mBackButton)
			{
				mFormIsReady = false;
				m3DUICamera.GetComponent<Camera>().enabled = false;
				saveConfig();
				navigateBack(MyUI.SCREEN_MPLOBBY, null);
			}
			else if (sender == mPurchaseButton)
			{
				mFormIsReady = false;
				// The caption shows the purchasing text while the store request runs.
				mPurchaseCaption.text = LanguageManager.GetText("btnPurchasing");
				GameManager.Manager.purchaseInApp("nbs.inapp.soldier_cuztomization");
			}
			else if (sender == mPreviousArrowButton)
			{
				selectNextItem(false);
			}
			else if (sender == mNextArrowButton)
			{
				selectNextItem();
			}
			else if (sender == mBodyButton)
			{
				udpateCamos(0);
			}
			else if (sender.userData != null && sender.userData.ToString().StartsWith("head"))
			{
				udpateCamos(convertRealHeadIndexToUIHeadIndex(Convert.ToInt32(sender.userData.ToString().Substring(sender.userData.ToString().Length - 1))) + 1);
			}
			else if (mSelectedAssetIndex > 0)
			{
				GameManager.Manager.updateUISoldierHead(0, convertUIHeadIndexToRealHeadIndex(mSelectedHeadIndex), Convert.ToInt32(sender.userData));
				mSelectedHeadColorIndex = Convert.ToInt32(sender.userData);
			}
			else if (mSelectedAssetIndex == 0)
			{
				GameManager.Manager.updateUISoldierBody(4, Convert.ToInt32(sender.userData));
				GameManager.Manager.updateUISoldierPants(5, Convert.ToInt32(sender.userData));
				mSelectedBodyColorIndex = Convert.ToInt32(sender.userData);
			}
		}
	}

	private void selectNextItem(bool aNext = true)
	{
		// Moves the selection one step and stops at either end, hiding the arrow that cannot go
		// further. For example, with 5 heads, moving from 3 to 4 hides Next and shows Previous. If
		// the index did not change, nothing is redrawn.
		int aPreviousIndex = mSelectedHeadIndex;
		if (aNext)
		{
			if (mSelectedHeadIndex + 1 < mConfig.SoldierHeadNameRes.Length)
			{
				mSelectedHeadIndex++;
				if (mSelectedHeadIndex == mConfig.SoldierHeadNameRes.Length - 1)
				{
					mNextArrowButton.hidden = true;
				}
				mPreviousArrowButton.hidden = false;
			}
		}
		else if (mSelectedHeadIndex - 1 >= 0)
		{
			mSelectedHeadIndex--;
			if (mSelectedHeadIndex == 0)
			{
				mPreviousArrowButton.hidden = true;
			}
			mNextArrowButton.hidden = false;
		}
		if (aPreviousIndex != mSelectedHeadIndex)
		{
			updateSelectedItem(aPreviousIndex);
		}
		// Focus goes to the pressed arrow, or to the other arrow when the pressed one has just
		// been hidden.
		UIButton defaultButton = (aNext ? mNextArrowButton : mPreviousArrowButton);
		if (defaultButton.hidden)
		{
			defaultButton = (aNext ? mPreviousArrowButton : mNextArrowButton);
		}
		setNavigationButtons(defaultButton);
	}

	private void updateSelectedItem(int aPreviousIndex)
	{
		// Moves visibility from the head button at aPreviousIndex to the current one, hides an
		// arrow at either end, and switches the swatch row to that head. Any aPreviousIndex other
		// than -1 resets the preview head to colour 1; loadConfig passes -1 so the restored colour
		// is kept.
		GameManager.debugLog("updateSelectedItem(): aPreviousIndex = " + aPreviousIndex + " , " + mSelectedHeadIndex);
		if (aPreviousIndex >= 0 && aPreviousIndex < mHeadsButton.Length)
		{
			mHeadsButton[aPreviousIndex].hidden = true;
		}
		if (mSelectedHeadIndex >= 0 && mSelectedHeadIndex < mHeadsButton.Length)
		{
			mHeadsButton[mSelectedHeadIndex].hidden = false;
			if (mSelectedHeadIndex == 0)
			{
				mPreviousArrowButton.hidden = true;
			}
			else if (mSelectedHeadIndex == mConfig.SoldierHeadNameRes.Length - 1)
			{
				mNextArrowButton.hidden = true;
			}
			mHeadsButton[mSelectedHeadIndex].positionFromTopLeft(0.05f, 0.08f);
			mHeadsButton[mSelectedHeadIndex].setAlpha(0.8f);
			udpateCamos(mSelectedHeadIndex + 1);
			if (aPreviousIndex != -1)
			{
				GameManager.Manager.updateUISoldierHead(0, convertUIHeadIndexToRealHeadIndex(mSelectedHeadIndex), 1);
				mSelectedHeadColorIndex = 1;
			}
		}
	}

	private void udpateCamos(int newAssetIndex)
	{
		// The current row is hidden before the new one is shown, so a call with the current index
		// leaves that row visible. Both indices must be valid rows with all 12 buttons present.
		for (int i = 0; i < 12; i++)
		{
			mCamosButton[mSelectedAssetIndex][i].hidden = true;
			mCamosButton[newAssetIndex][i].hidden = false;
		}
		mSelectedAssetIndex = newAssetIndex;
	}

	private void setDefault()
	{
		// Starts from row 1 and the head stored in the config. Passing the selected index as the
		// previous one hides and then reshows that same button, and the head colour resets to 1.
		mSelectedAssetIndex = 1;
		mSelectedHeadIndex = convertRealHeadIndexToUIHeadIndex(mConfig.mSelectedHeadIndex);
		updateSelectedItem(mSelectedHeadIndex);
		mConfig.mSoldierUnlockFeaturePurchased = false;
	}

	private void saveConfig()
	{
		// Without the unlock purchase nothing is saved, so choices only change the preview. The
		// head is stored as its parsed number, not its UI index.
		if (mSoldierUnlockFeaturePurchased)
		{
			mConfig.mSelectedHeadIndex = convertUIHeadIndexToRealHeadIndex(mSelectedHeadIndex);
			mConfig.mSelectedHeadColorIndex = mSelectedHeadColorIndex;
			mConfig.mSelectedBodyColorIndex = mSelectedBodyColorIndex;
			mConfig.saveSoldierConfig();
		}
	}

	private int convertUIHeadIndexToRealHeadIndex(int aUiIndex)
	{
		// An out-of-range UI index maps to head number 4. Otherwise the text after the first four
		// characters is parsed, e.g. head7 gives 7.
		int result = 4;
		if (aUiIndex >= 0 && aUiIndex < mConfig.SoldierHeadNameRes.Length)
		{
			result = Convert.ToInt32(mConfig.SoldierHeadNameRes[aUiIndex].Substring(4));
		}
		return result;
	}

	private int convertRealHeadIndexToUIHeadIndex(int aRealIndex)
	{
		// Linear search for the name whose parsed number matches; a number that matches no name
		// falls back to UI index 0.
		int result = 0;
		for (int i = 0; i < mConfig.SoldierHeadNameRes.Length; i++)
		{
			if (aRealIndex == Convert.ToInt32(mConfig.SoldierHeadNameRes[i].Substring(4)))
			{
				result = i;
				break;
			}
		}
		return result;
	}

	private void loadConfig()
	{
		// When a saved config loads, its head and colours are restored; otherwise setDefault
		// supplies them.
		if (mConfig.loadSoldierConfig())
		{
			mSelectedHeadIndex = convertRealHeadIndexToUIHeadIndex(mConfig.mSelectedHeadIndex);
			mSelectedHeadColorIndex = mConfig.mSelectedHeadColorIndex;
			mSelectedBodyColorIndex = mConfig.mSelectedBodyColorIndex;
			updateSelectedItem(-1);
		}
		else
		{
			setDefault();
		}
	}
}
