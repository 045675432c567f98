using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs 3-6: the main menu, the options, sound and controls forms.
public class MenuTests
{
	// A transition: the old screen fades out, the new one fades in.
	const int TRANSITION = 18;

	static object Field(string aField)
	{
		return TestGame.Form.GetType().GetField(aField, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(TestGame.Form);
	}

	// Taps the widget where a finger reaches it.
	static void TapObject(UIObject aObject, int aFrames = 2)
	{
		Vector2? vPoint = UIToolkit.tapPoint(aObject);
		Assert.True(vPoint.HasValue, "covered");
		TestGame.Run("tap " + vPoint.Value.x + " " + vPoint.Value.y, "frames " + aFrames);
	}

	// The form's widget kept in this field
	static void TapField(string aField, int aFrames = TRANSITION)
	{
		TapObject((UIObject)Field(aField), aFrames);
	}

	static bool Selected(string aToggle)
	{
		return ((UIToggleButton)Field(aToggle)).selected;
	}

	static MyConfig Config
	{
		get { return GameManager.Manager.mConfig; }
	}

	// --- Job 3: main menu

	[Fact]
	public void MainMenuButtonsOpenTheirScreens()
	{
		TestGame.StartAtMainMenu();
		Assert.True(TestGame.ShowsKey("btnMultiplayer"));
		Assert.True(TestGame.ShowsKey("btnMainPractice"));
		(string, short)[] vButtons = { ("mMultiplayerButton", MyUI.SCREEN_GUEST_PLAYER), ("mSingleplayerButton", MyUI.SCREEN_SINGLEPLAYER),
			("mOptionsButton", MyUI.SCREEN_OPTIONS), ("mAboutButton", MyUI.SCREEN_ABOUT) };
		foreach ((string vButton, short vScreen) in vButtons)
		{
			TapField(vButton);
			Assert.Equal(vScreen, TestGame.ScreenId);
			TestGame.Tap("back.png", TRANSITION);
			Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
		}
	}

	// A saved account goes to the sign-in, a guest account as no account; a device that may not play online
	// gets error 7 and stays on the menu.
	[Fact]
	public void MultiplayerGoesToSigninWithAnAccountAndRefusesADeviceNotAllowed()
	{
		TestGame.StartAtMainMenu();
		Config.mUsername = "PlayerGuest12";
		Config.mPassword = "x";
		Config.saveMultiplayerConfig();
		TapField("mMultiplayerButton");
		Assert.Equal(MyUI.SCREEN_GUEST_PLAYER, TestGame.ScreenId);
		TestGame.Tap("back.png", TRANSITION);

		GameManager.Manager.SetDynamicAllowedDevice(false);
		TapField("mMultiplayerButton");
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
		Assert.True(TestGame.ShowsKey("errorNotAllowed"));
		TapObject(((MyUIErrorDialog)Field("mErrorDlg")).mOkButton);

		GameManager.Manager.SetDynamicAllowedDevice(true);
		Config.mUsername = "Sam";
		Config.saveMultiplayerConfig();
		TapField("mMultiplayerButton");
		Assert.Equal(MyUI.SCREEN_MPLOGIN, TestGame.ScreenId);
		Assert.True(TestGame.Form.mContext.hasAccount);
	}

	// A pending rating prompt opens with the menu; "rate" opens the store, and it is not asked again.
	[Fact]
	public void ThePendingRatingPromptOpensOnceAndRateOpensTheStore()
	{
		TestGame.StartAtMainMenu();
		Config.mRatingReady = true;
		Config.saveGameSettingsConfig();
		TestGame.Restart();
		Assert.True(TestGame.ShowsKey("btnRate"));
		TapObject(((MyUIRatingDialog)Field("mRatingDlg")).mRateButton);
		Assert.False(TestGame.ShowsKey("btnRate"));
		Assert.Single(Application.OpenedUrls);

		TestGame.Restart();
		Assert.False(TestGame.ShowsKey("btnRate"));
		Assert.True(Config.mRatingDone);
		Assert.Equal(1, Config.mRatingShownCount);
	}

	// A slow device is told once, the next time the menu opens; the notice is remembered.
	[Fact]
	public void TheLowPowerNoticeShowsOnce()
	{
		TestGame.StartAtMainMenu();
		Assert.False(TestGame.ShowsKey("msgSlowDeviceWarning"));
		GameManager.Manager.SetDynamicPowerfullDevice(false);
		TestGame.Tap("settings.png", TRANSITION);
		TestGame.Tap("back.png", TRANSITION);
		Assert.True(TestGame.ShowsKey("msgSlowDeviceWarning"));
		TapObject(((MyUIErrorDialog)Field("mErrorDlg")).mOkButton);
		Assert.False(TestGame.ShowsKey("msgSlowDeviceWarning"));

		TestGame.Restart();
		GameManager.Manager.SetDynamicPowerfullDevice(false);
		TestGame.Tap("settings.png", TRANSITION);
		TestGame.Tap("back.png", TRANSITION);
		Assert.False(TestGame.ShowsKey("msgSlowDeviceWarning"));
	}

	// --- Job 4: options

	[Fact]
	public void OptionsButtonsOpenTheirScreens()
	{
		TestGame.StartAtMainMenu();
		TestGame.Tap("settings.png", TRANSITION);
		(string, short)[] vButtons = { ("mSoundsButton", MyUI.SCREEN_SOUND), ("mControlsButton", MyUI.SCREEN_CONTROLS),
			("mGameSettingButton", MyUI.SCREEN_GAMESETTINGS), ("mCountryButton", MyUI.SCREEN_COUNTRY),
			("mLanguageButton", MyUI.SCREEN_LANGUAGE), ("mHelpButton", MyUI.SCREEN_HELP) };
		foreach ((string vButton, short vScreen) in vButtons)
		{
			TapField(vButton);
			Assert.Equal(vScreen, TestGame.ScreenId);
			TestGame.Tap("back.png", TRANSITION);
			Assert.Equal(MyUI.SCREEN_OPTIONS, TestGame.ScreenId);
		}
		TestGame.Tap("back.png", TRANSITION);
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
	}

	// In a practice level the pause opens the match's options: resume, recording, the settings, main menu.
	[Fact]
	public void InAMatchTheOptionsResumeRecordAndQuitToTheMainMenu()
	{
		TestGame.StartAtMainMenu();
		TapField("mSingleplayerButton");
		TapField("mGunrangeButton", 400);
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		TestGame.Tap("pause.png", TRANSITION);
		Assert.Equal(MyUI.SCREEN_OPTIONS, TestGame.ScreenId);
		Assert.True(TestGame.ShowsKey("btnResume") && TestGame.ShowsKey("btnSound") && TestGame.ShowsKey("btnControls") && TestGame.ShowsKey("btnGameSetting") && TestGame.ShowsKey("btnMainMenu"));
		Assert.False(TestGame.ShowsKey("btnCountry") || TestGame.ShowsKey("btnStartSpectate") || TestGame.FindVisible("back.png") != null);

		TapField("mRecordingButton");
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		Assert.True(GameManager.Manager.isCurrentlyRecording());
		TestGame.Tap("pause.png", TRANSITION);
		Assert.True(TestGame.ShowsKey("btnStopRecording"));
		TapField("mSoundsButton");
		TestGame.Tap("back.png", TRANSITION);
		Assert.Equal(MyUI.SCREEN_OPTIONS, TestGame.ScreenId);
		Assert.True(TestGame.ShowsKey("btnResume"));

		TapField("mResumeButton");
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		TestGame.Tap("pause.png", TRANSITION);
		TapField("mMainmenuButton", 400);
		Assert.Equal("mainui", Application.loadedLevelName);
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
	}

	// In a multiplayer match the options also offer spectating; the music setting restarts the level's music;
	// Main menu leaves the match for the lobby.
	[Fact]
	public void InAMultiplayerMatchTheOptionsSpectateAndQuitTheMatch()
	{
		TestGame.PlayMatch(0);
		TestGame.Tap("pause.png", TRANSITION);
		TapField("mSpectateButton");
		Assert.Equal(MyUI.SCREEN_INGAME, TestGame.ScreenId);
		Assert.True(GameManager.Manager.mAppManager.PlayerEventHandler.Fly.Active);
		// spectating, the pause button stays where it was, unseen
		TestGame.Run("tap 64 32", "frames " + TRANSITION);
		Assert.True(TestGame.ShowsKey("btnStopSpectate"));

		TapField("mSoundsButton");
		TapField("mMusicToogleButton", 2);
		TapField("mMusicToogleButton", 2);
		AudioSource vMusic = GameManager.Manager.mAppManager.PlayerMusic;
		Assert.True(vMusic.isPlaying);
		Assert.Same(GameManager.Manager.HeliportBGMusic, vMusic.clip);
		TestGame.Tap("back.png", TRANSITION);

		TapField("mMainmenuButton", 400);
		Assert.False(PhotonNetwork.inRoom);
		Assert.Equal("mainui", Application.loadedLevelName);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
	}

	// --- Job 5: sound

	[Fact]
	public void SoundTogglesAreSavedAndReadBackAndTheMusicFollows()
	{
		TestGame.StartAtMainMenu();
		AudioSource vMusic = GameManager.Manager.mAppManager.PlayerMusic;
		Assert.True(vMusic.isPlaying);
		TestGame.Tap("settings.png", TRANSITION);
		TapField("mSoundsButton");
		TapField("mSFXToogleButton", 2);
		TapField("mMusicToogleButton", 2);
		Assert.False(vMusic.isPlaying);

		TestGame.Restart();
		vMusic = GameManager.Manager.mAppManager.PlayerMusic;
		Assert.False(vMusic.isPlaying);
		TestGame.Tap("settings.png", TRANSITION);
		TapField("mSoundsButton");
		Assert.False(Selected("mSFXToogleButton") || Selected("mMusicToogleButton"));
		Assert.True(TestGame.ShowsKey("labelOff") && !TestGame.ShowsKey("labelOn"));
		Assert.False(Config.mSFXSoundEnabled || Config.mMusicEnabled);

		TapField("mMusicToogleButton", 2);
		Assert.True(vMusic.isPlaying);
		Assert.Same(GameManager.Manager.MainMusic, vMusic.clip);
		Assert.True(TestGame.ShowsKey("labelOn"));
	}

	// --- Job 6: controls

	[Fact]
	public void ControlsChoicesAreSavedAndReadBack()
	{
		TestGame.StartAtMainMenu();
		TestGame.Tap("settings.png", TRANSITION);
		TapField("mControlsButton");
		Rect vRect = ((UISlider)Field("mAimSlider")).screenRect;
		TestGame.Run("drag " + (vRect.x + 10) + " " + vRect.center.y + " " + (vRect.x + vRect.width * 0.8f) + " " + vRect.center.y);
		foreach (string vToggle in new[] { "mEnabledLeftHandedButton", "mFireControl2Buttons", "mRunControlButton", "mDynamicButton" })
			TapField(vToggle, 2);

		TestGame.Restart();
		TestGame.Tap("settings.png", TRANSITION);
		TapField("mControlsButton");
		Assert.True(Selected("mEnabledLeftHandedButton") && Selected("mFireControl2Buttons") && Selected("mRunControlButton") && Selected("mDynamicButton"));
		Assert.False(Selected("mEnabledRightHandedButton") || Selected("mFireControlButton") || Selected("mFireDTButton") || Selected("mRunDTButton")
			|| Selected("mStaticButton") || Selected("mStaticFloatingButton"));
		Assert.True(Config.mLeftHanded && Config.mFireWith2Buttons && !Config.mFireWithButton && Config.mRunWithButton);
		Assert.False(Config.mJoystickVisible || Config.mJoystickStatic);
		Assert.InRange(((UISlider)Field("mAimSlider")).value, 0.75f, 0.85f);
		Assert.InRange(Config.mAimSensitivity, 0.75f, 0.85f);
	}

	// A radio group keeps one choice (the chosen one cannot be tapped off); Default puts back and saves the
	// defaults, Invert Y of the Game settings included; Customize layout opens the layout editor.
	[Fact]
	public void ControlsKeepOneChoiceADefaultAndOpenTheLayout()
	{
		TestGame.StartAtMainMenu();
		Config.mInverseY = true;
		Config.saveGameSettingsConfig();
		TestGame.Tap("settings.png", TRANSITION);
		TapField("mControlsButton");
		TapField("mStaticFloatingButton", 2);
		TapField("mFireDTButton", 2);
		Assert.Null(UIToolkit.tapPoint((UIObject)Field("mStaticFloatingButton")));
		Assert.True(Config.mJoystickStatic && !Config.mJoystickVisible);
		Assert.False(Config.mFireWithButton || Config.mFireWith2Buttons);

		TapField("mDefaultButton", 2);
		Assert.True(Selected("mStaticButton") && Selected("mFireControlButton") && Selected("mEnabledRightHandedButton"));
		TestGame.Restart();
		Assert.True(Config.mJoystickVisible && !Config.mJoystickStatic && Config.mFireWithButton && !Config.mInverseY);

		TestGame.Tap("settings.png", TRANSITION);
		TapField("mControlsButton");
		TapField("mLayoutButton");
		Assert.Equal(MyUI.SCREEN_LAYOUT, TestGame.ScreenId);
	}

	// Job 6: in play, with neither fire button a double tap on the look side fires; a look drag turns by the aim
	// sensitivity, the other way up with Invert Y; the static joystick (centre 164, 584 until the layout is saved)
	// pushes from its place and leaves the rest of the screen to looking, the dynamic one starts where the touch does.
	[Fact]
	public void TheControlsAndInvertYActInPlay()
	{
		TestGame.StartAtMainMenu();
		Config.mFireWithButton = false;
		Config.mInverseY = true;
		Config.mAimSensitivity = 0.5f;
		Config.saveControlsConfig();
		TestGame.TapKey("btnMainPractice");
		TestGame.TapKey("btnGunrange", 400);
		Assert.Null(TestGame.FindVisible("bullet.png"));
		TestGame.Run("tap 900 300", "tap 900 300", "frames 20");
		Assert.True(TestGame.Shows("\"  29\""));

		vp_FPPlayerEventHandler vPlayer = GameManager.Manager.mAppManager.PlayerEventHandler;
		TestGame.Run("drag 960 360 960 340");
		Assert.Equal(5f, vPlayer.Rotation.Get().x, 3);
		Vector3 vAt = vPlayer.transform.position;
		TestGame.Run("drag 450 400 450 340");
		Assert.Equal(vAt, vPlayer.transform.position);
		TestGame.Run("drag 224 524 224 524");
		Assert.NotEqual(vAt, vPlayer.transform.position);
		Config.mJoystickVisible = false;
		vAt = vPlayer.transform.position;
		TestGame.Run("drag 224 524 224 524");
		Assert.Equal(vAt, vPlayer.transform.position);
	}
}
