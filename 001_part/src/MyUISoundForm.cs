/*
 * Runs the sound options screen, which has two toggles, sound effects and music, each placed
 * beside a text label and carrying an on/off caption pair. Both toggles start from mConfig. Every
 * change, whether it comes through onToggle or the toggle override, reaches UIToggleButtonChanged,
 * which writes the flag to mConfig and saves the settings. A music change also stops the music and
 * plays again the track that matches the loaded scene's name. Back returns to the options screen
 * with a copy of the context.
 */
using UnityEngine;

public class MyUISoundForm : MyUIForm
{
	private UIButton mSoundButton;

	private UIButton mMusicButton;

	private UIButton mHapticButton;

	/// <summary>
	/// Sound effects toggle; its selected state is written to mConfig.mSFXSoundEnabled on every
	/// change.
	/// </summary>
	private UIToggleButton mSFXToogleButton;

	private UIToggleButton mMusicToogleButton;

	private UIToggleButton mHapticToogleButton;

	/// <summary>
	/// On/off caption pair for the SFX toggle; the pair ending in 1 belongs to the music toggle.
	/// </summary>
	private UITextInstance mLabelOn;

	private UITextInstance mLabelOff;

	private UITextInstance mLabelOn1;

	private UITextInstance mLabelOff1;

	private UITextInstance mLabelOn2;

	private UITextInstance mLabelOff2;

	private UITextInstance mLabelSfx;

	private UITextInstance mLabelMusic;

	private UITextInstance mLabelHaptic;

	private UIVerticalPanel mVerticalPanel;

	public MyUISoundForm(short aScreenId, MyUIContext aContext)
		: base(aScreenId, aContext)
	{
	}

	public override void refreshLayout()
	{
		// Reapplies both caption pairs from the toggles' current selected states.
		base.refreshLayout();
		updateToggleButtonText(mLabelOn, mLabelOff, mSFXToogleButton.selected);
		updateToggleButtonText(mLabelOn1, mLabelOff1, mMusicToogleButton.selected);
	}

	public override void createLayout()
	{
		createBackButton();
		mBackButton.onTouchUpInside += onButtonUp;
		mVerticalPanel = UIVerticalPanel.create("frame.png", UIAbstractContainer.UILayoutType.AbsoluteLayout);
		mVerticalPanel.beginUpdates();
		mVerticalPanel.spacing = 0;
		mSFXToogleButton = UIToggleButton.create("text_button_small_off.png", "text_button_small_on.png", "text_button_small_press.png", 0, 0);
		mSFXToogleButton.onToggle += UIToggleButtonChanged;
		mLabelOn = mTextCreator.addTextInstance(LanguageManager.GetText("labelOn"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelOn.parentUIObject = mSFXToogleButton;
		mLabelOn.positionCenter();
		mLabelOff = mTextCreator.addTextInstance(LanguageManager.GetText("labelOff"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelOff.parentUIObject = mSFXToogleButton;
		mLabelOff.positionCenter();
		// The initial state comes from the saved settings.
		mSFXToogleButton.selected = mConfig.mSFXSoundEnabled;
		mSFXToogleButton.userDataExtended = 3;
		// This transparent button only holds the SFX label and is sized to match it; no touch
		// handler is attached to it.
		mSoundButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", 0, 0);
		mLabelSfx = mTextCreator.addTextInstance(LanguageManager.GetText("labelSfxVolume"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelSfx.parentUIObject = mSoundButton;
		mLabelSfx.positionFromLeft(0f);
		mSoundButton.setSize(mLabelSfx.width, mLabelSfx.height);
		mMusicToogleButton = UIToggleButton.create("text_button_small_off.png", "text_button_small_on.png", "text_button_small_press.png", 0, 0);
		mMusicToogleButton.onToggle += UIToggleButtonChanged;
		mLabelOn1 = mTextCreator.addTextInstance(LanguageManager.GetText("labelOn"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelOn1.parentUIObject = mMusicToogleButton;
		mLabelOn1.positionCenter();
		mLabelOff1 = mTextCreator.addTextInstance(LanguageManager.GetText("labelOff"), 0f, 0f, 0.65f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelOff1.parentUIObject = mMusicToogleButton;
		mLabelOff1.positionCenter();
		mMusicToogleButton.selected = mConfig.mMusicEnabled;
		mMusicToogleButton.userDataExtended = 3;
		// Same pattern as the SFX label button, here holding the music label.
		mMusicButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png", 0, 0);
		mLabelMusic = mTextCreator.addTextInstance(LanguageManager.GetText("labelMusicVolume"), 0f, 0f, 0.85f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelMusic.parentUIObject = mMusicButton;
		mLabelMusic.positionFromLeft(0f);
		mMusicButton.setSize(mLabelMusic.width, mLabelMusic.height);
		mVerticalPanel.addChild(mSFXToogleButton);
		mVerticalPanel.addChild(mMusicToogleButton);
		mVerticalPanel.addChild(mSoundButton);
		mVerticalPanel.addChild(mMusicButton);
		mVerticalPanel.endUpdates();
		setFramePosition(mVerticalPanel);
		// The label buttons are placed at 0.2 and 0.5 from the top, and each toggle sits slightly
		// above its label.
		mSoundButton.positionFromTopLeft(0.2f, 0.05f);
		mMusicButton.positionFromTopLeft(0.5f, 0.05f);
		// Each toggle's left offset is its label's width over the panel width plus 0.07, e.g. a
		// 200-wide label in an 800-wide panel gives 0.32. This reads the panel width, so it comes
		// after the panel is finished.
		mSFXToogleButton.positionFromTopLeft(0.12f, mLabelSfx.width / mVerticalPanel.width + 0.07f);
		mMusicToogleButton.positionFromTopLeft(0.42f, mLabelMusic.width / mVerticalPanel.width + 0.07f);
		// Only Back and the two toggles take focus, with the SFX toggle as the default.
		fillActionableButtons(mBackButton, mSFXToogleButton, mMusicToogleButton);
		setDefaultButton(mSFXToogleButton);
	}

	public override void destroy()
	{
		base.destroy();
		mVerticalPanel.destroy();
		mVerticalPanel = null;
		mSoundButton.destroy();
		mSoundButton = null;
		mMusicButton.destroy();
		mMusicButton = null;
		mLabelSfx.destroy();
		mLabelSfx = null;
		mLabelMusic.destroy();
		mLabelMusic = null;
		mLabelOn.destroy();
		mLabelOn = null;
		mLabelOff.destroy();
		mLabelOff = null;
		mSFXToogleButton.destroy();
		mSFXToogleButton = null;
		mMusicToogleButton.destroy();
		mMusicToogleButton = null;
		mLabelOn1.destroy();
		mLabelOn1 = null;
		mLabelOff1.destroy();
		mLabelOff1 = null;
	}

	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		if (aDecrease)
		{
			mVerticalPanel.decreaseAlpha(ALPHA_STEP);
			mSoundButton.decreaseAlpha(ALPHA_STEP);
			mMusicButton.decreaseAlpha(ALPHA_STEP);
			mLabelSfx.decreaseAlpha(ALPHA_STEP);
			mLabelMusic.decreaseAlpha(ALPHA_STEP);
			mSFXToogleButton.decreaseAlpha(ALPHA_STEP);
			mLabelOn.decreaseAlpha(ALPHA_STEP);
			mLabelOff.decreaseAlpha(ALPHA_STEP);
			mMusicToogleButton.decreaseAlpha(ALPHA_STEP);
			mLabelOn1.decreaseAlpha(ALPHA_STEP);
			mLabelOff1.decreaseAlpha(ALPHA_STEP);
		}
		else
		{
			mVerticalPanel.increaseAlpha(ALPHA_STEP);
			mSoundButton.increaseAlpha(ALPHA_STEP);
			mMusicButton.increaseAlpha(ALPHA_STEP);
			mLabelSfx.increaseAlpha(ALPHA_STEP);
			mLabelMusic.increaseAlpha(ALPHA_STEP);
			mSFXToogleButton.increaseAlpha(ALPHA_STEP);
			mLabelOn.increaseAlpha(ALPHA_STEP);
			mLabelOff.increaseAlpha(ALPHA_STEP);
			mMusicToogleButton.increaseAlpha(ALPHA_STEP);
			mLabelOn1.increaseAlpha(ALPHA_STEP);
			mLabelOff1.increaseAlpha(ALPHA_STEP);
		}
	}

	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mVerticalPanel.setAlpha(aPercentage);
		mSoundButton.setAlpha(aPercentage);
		mMusicButton.setAlpha(aPercentage);
		mLabelSfx.setAlpha(aPercentage);
		mLabelMusic.setAlpha(aPercentage);
		mSFXToogleButton.setAlpha(aPercentage);
		mLabelOn.setAlpha(aPercentage);
		mLabelOff.setAlpha(aPercentage);
		mMusicToogleButton.setAlpha(aPercentage);
		mLabelOn1.setAlpha(aPercentage);
		mLabelOff1.setAlpha(aPercentage);
	}

	private void onButtonUp(UIButton sender)
	{
		if (mFormIsReady && sender == mBackButton)
		{
			mFormIsReady = false;
			// A fresh context copies six fields from the current one, so the options screen
			// receives the same game state.
			MyUIContext myUIContext = new MyUIContext();
			myUIContext.inGameOptions = mContext.inGameOptions;
			myUIContext.matchRunning = mContext.matchRunning;
			myUIContext.sniperViewActive = mContext.sniperViewActive;
			myUIContext.multiplayer = mContext.multiplayer;
			myUIContext.gameModeId = mContext.gameModeId;
			myUIContext.teamGamePlay = mContext.teamGamePlay;
			navigateBack(MyUI.SCREEN_OPTIONS, myUIContext);
		}
	}

	public override void toggle(UIToggleButton sender, bool selected)
	{
		// Forwards non-null senders to the same handler that onToggle uses.
		if (sender != null)
		{
			UIToggleButtonChanged(sender, selected);
		}
	}

	public void UIToggleButtonChanged(UIToggleButton sender, bool selected)
	{
		// The saved flag and the caption text are read from the toggle's selected property, not
		// from the selected parameter.
		if (sender == mSFXToogleButton)
		{
			updateToggleButtonText(mLabelOn, mLabelOff, mSFXToogleButton.selected);
			mConfig.mSFXSoundEnabled = mSFXToogleButton.selected;
			mConfig.saveGameSettingsConfig();
		}
		else
		{
			// Senders other than the two toggles are ignored.
			if (!(sender == mMusicToogleButton))
			{
				return;
			}
			updateToggleButtonText(mLabelOn1, mLabelOff1, mMusicToogleButton.selected);
			mConfig.mMusicEnabled = mMusicToogleButton.selected;
			mConfig.saveGameSettingsConfig();
			// Stops and replays the track for the loaded scene; ww2 and ww2_night share one track.
			// In a scene not listed here, the setting is still saved but the music is not touched.
			if (Application.loadedLevelName.Equals("mainui"))
			{
				GameManager.Manager.mAppManager.stopMusic();
				GameManager.Manager.mAppManager.playMusic(GameManager.Manager.MainMusic, true);
			}
			else if (Application.loadedLevelName.Equals("ww2") || Application.loadedLevelName.Equals("ww2_night"))
			{
				GameManager.Manager.mAppManager.stopMusic();
				GameManager.Manager.mAppManager.playMusic(GameManager.Manager.WarBGMusic, true);
			}
			else if (Application.loadedLevelName.Equals("shipyard"))
			{
				GameManager.Manager.mAppManager.stopMusic();
				GameManager.Manager.mAppManager.playMusic(GameManager.Manager.ShipYardBGMusic, true);
			}
			else if (Application.loadedLevelName.Equals("thecube"))
			{
				GameManager.Manager.mAppManager.stopMusic();
				GameManager.Manager.mAppManager.playMusic(GameManager.Manager.CubeBGMusic, true);
			}
			else if (Application.loadedLevelName.Equals("japanese_village"))
			{
				GameManager.Manager.mAppManager.stopMusic();
				GameManager.Manager.mAppManager.playMusic(GameManager.Manager.JapeneseBGMusic, true);
			}
			else if (Application.loadedLevelName.Equals("construction"))
			{
				GameManager.Manager.mAppManager.stopMusic();
				GameManager.Manager.mAppManager.playMusic(GameManager.Manager.ConstructionBGMusic, true);
			}
			else if (Application.loadedLevelName.Equals("helipad"))
			{
				GameManager.Manager.mAppManager.stopMusic();
				GameManager.Manager.mAppManager.playMusic(GameManager.Manager.HeliportBGMusic, true);
			}
		}
	}
}
