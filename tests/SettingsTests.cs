// The settings screens: layout editor (5), country (6), language (7), game settings (18), about (24), help (25)
// and the soldier customisation (27), each driven through its own buttons from the main menu.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	// A field of the form on screen (or of another object), as the inspector shows it.
	static T Field<T>(object aObject, string aName)
	{
		for (Type vType = aObject.GetType(); vType != null; vType = vType.BaseType)
		{
			FieldInfo vField = vType.GetField(aName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (vField != null)
				return (T)vField.GetValue(aObject);
		}
		throw new ArgumentException(aName);
	}

	// Taps the form's button (or another one on screen) where a finger reaches it, and lets the fades run.
	static void Press(string aButton, int aFrames = 60)
	{
		Press(Field<UIObject>(TestGame.Form, aButton), aFrames);
	}

	static void Press(UIObject aButton, int aFrames = 60)
	{
		Assert.False(aButton.hidden, aButton + " is hidden");
		Vector2 vPoint = Centre(aButton);
		TestGame.Run("tap " + vPoint.x + " " + vPoint.y, "frames " + aFrames);
	}

	// A text on screen, whichever way it was wrapped.
	static bool ShowsText(string aText)
	{
		return Program.Screen().Exists(l => l.Replace("\\n", " ").Contains(aText));
	}

	static Vector2 Centre(UIObject aObject)
	{
		Vector2? vPoint = UIToolkit.tapPoint(aObject);
		Assert.True(vPoint.HasValue, aObject + " is covered");
		return vPoint.Value;
	}

	// A finger drag from one point to another (top-left origin, as the host's commands).
	static void Drag(Vector2 aFrom, Vector2 aTo)
	{
		TestGame.Run(FormattableString.Invariant($"drag {aFrom.x} {aFrom.y} {aTo.x} {aTo.y}"), "frames 30");
	}

	// Taps the text field (or area) that MyUI draws with OnGUI under the key "u", and types into it.
	static void TypeInGuiField(string aText)
	{
		Rect vField = ((Dictionary<string, Rect>)typeof(MyUI).GetField("mPlayerLogin", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))["u"];
		TestGame.Run(FormattableString.Invariant($"tap {vField.center.x} {vField.center.y}"), "type " + aText, "frames 2");
	}

	static void OpenOptions()
	{
		TestGame.StartAtMainMenu();
		Press("mOptionsButton");
		Assert.Equal(MyUI.SCREEN_OPTIONS, TestGame.ScreenId);
	}

	static MyConfig Config
	{
		get { return GameManager.Manager.mConfig; }
	}

	//--- Language (7)

	// Drags a strip of flags (the form's button array aStrip) by aFlags flags, positive on to the next ones,
	// from the flag that lies nearest the middle of the strip.
	static void DragFlags(int aFlags, string aStrip = "mLanguagesButton")
	{
		UIButton[] vFlags = Field<UIButton[]>(TestGame.Form, aStrip);
		float vStep = vFlags[1].screenRect.x - vFlags[0].screenRect.x;
		UIButton vMiddle = vFlags.Where(f => UIToolkit.tapPoint(f).HasValue).OrderBy(f => Mathf.Abs(f.screenRect.center.x - Screen.width / 2f)).First();
		Vector2 vFrom = Centre(vMiddle);
		Drag(vFrom, vFrom - new Vector2(vStep * aFlags, 0f));
	}

	// Job 8: the language chosen on the scroller is saved on Back, every text follows it, and the next
	// start comes up in it; English again once English is saved.
	[Fact]
	public void TheLanguageChosenOnTheScrollerChangesTheTextsAndStaysAfterARestart()
	{
		OpenOptions();
		Press("mLanguageButton");
		Assert.True(TestGame.Shows("\"English\""));
		DragFlags(1);
		Assert.True(TestGame.Shows("\"Français\""));
		Press("mBackButton");
		Assert.Equal(MyUI.SCREEN_OPTIONS, TestGame.ScreenId);
		Assert.Equal("Langue", LanguageManager.GetText("btnLanguage"));
		Assert.True(TestGame.Shows("\"Langue\""));

		TestGame.Restart();
		Assert.True(TestGame.Shows("\"Entraînement\""));
		Press("mOptionsButton");
		Press("mLanguageButton");
		Assert.True(TestGame.Shows("\"Français\""));
		DragFlags(-1);
		Press("mBackButton");
		Assert.Equal("Language", LanguageManager.GetText("btnLanguage"));
		Assert.True(TestGame.Shows("\"Language\""));
	}

	// With no saved language the screen starts on the device's language, Portuguese (the last flag) included;
	// the strip stops at its ends, and Back saves what it shows.
	[Fact]
	public void TheLanguageScreenStartsOnTheDeviceLanguageAndStopsAtTheLastFlag()
	{
		OpenOptions();
		LanguageManager.CurrentLanguage = LanguageManager.Language.Portuguese;
		Press("mLanguageButton");
		Assert.Equal(MyUI.SCREEN_LANGUAGE, TestGame.ScreenId);
		Assert.True(TestGame.Shows("\"Português\""));
		Assert.Equal(6, Config.mSelectedLangIndexCountry);

		DragFlags(-2);
		Assert.True(TestGame.Shows("\"Deutsch\""));
		DragFlags(5);
		Assert.True(TestGame.Shows("\"Português\""));
		Press("mBackButton");
		Assert.True(TestGame.Shows("\"Idioma\""));
		TestGame.Restart();
		Assert.Equal(LanguageManager.Language.Portuguese, LanguageManager.CurrentLanguage);
	}

	//--- Country (6)

	// Job 8: the country starts on the default one (its flag in the middle), the scroller picks another, and Back saves it for the next start.
	[Fact]
	public void TheCountryChosenOnTheScrollerIsSavedOnBack()
	{
		OpenOptions();
		Press("mCountryButton");
		Assert.Equal(MyUI.SCREEN_COUNTRY, TestGame.ScreenId);
		Assert.True(TestGame.Shows("\"CA\""));
		Assert.Equal("CA", Config.mCountriesId[Config.mSelectedIndexCountry]);
		Assert.Equal("CA", Field<UIButton[]>(TestGame.Form, "mCountriesButton").OrderBy(f => Mathf.Abs(f.screenRect.center.x - Screen.width / 2f)).First().userData);
		DragFlags(2, "mCountriesButton");
		string vChosen = Config.mCountriesId[Config.mSelectedIndexCountry];
		Assert.NotEqual("CA", vChosen);
		Assert.True(TestGame.Shows("\"" + vChosen + "\""));
		Press("mBackButton");

		TestGame.Restart();
		Assert.Equal(vChosen, Config.mCountriesId[Config.mSelectedIndexCountry]);
		Press("mOptionsButton");
		Press("mCountryButton");
		Assert.True(TestGame.Shows("\"" + vChosen + "\""));
	}

	//--- Layout editor (5)

	static void OpenLayoutEditor()
	{
		Press("mOptionsButton");
		Press("mControlsButton");
		Press("mLayoutButton");
		Assert.Equal(MyUI.SCREEN_LAYOUT, TestGame.ScreenId);
	}

	static Vector2 Device(Vector2 aPoint)
	{
		return new Vector2(aPoint.x, Screen.height - aPoint.y);
	}

	// Two fingers: one held in the middle of the widget, the other put down at aOther from it and moved straight
	// away by aSpread pixels (negative: closer), then both lifted.
	static void Pinch(UIObject aWidget, Vector2 aOther, float aSpread)
	{
		Vector2 vHeld = Device(aWidget.screenRect.center);
		Vector2 vOther = vHeld + new Vector2(aOther.x, -aOther.y);
		Vector2 vMove = (vOther - vHeld).normalized * aSpread;
		Engine.TouchDown(0, vHeld);
		Engine.Frame();
		Engine.TouchDown(1, vOther);
		Engine.Frame();
		for (int i = 1; i <= 5; i++)
		{
			Engine.TouchMove(1, vOther + vMove * (i / 5f));
			Engine.Frame();
		}
		Engine.TouchUp(1, vOther + vMove);
		Engine.TouchUp(0, vHeld);
		Engine.Frames(5);
	}

	// Job 7: a widget is selected and dragged, a pinch makes it bigger, the slider sets the HUD's
	// transparency; Done writes the LayoutConfig files, a line each through MyConfig.encrypt, and the next start
	// reads them back.
	[Fact]
	public void TheLayoutEditorMovesResizesAndFadesTheHudAndKeepsItForTheNextStart()
	{
		TestGame.StartAtMainMenu();
		OpenLayoutEditor();
		UIButton vJump = Field<UIButton>(TestGame.Form, "mJumpButton");
		Vector3 vStart = vJump.position;
		float vWidth = vJump.width;
		// the HUD's widgets are disabled in the editor: a touch on one selects it
		Drag(vJump.screenRect.center, vJump.screenRect.center + new Vector2(-200f, -50f));
		Assert.Equal(vStart + new Vector3(-200f, 50f, 0f), vJump.position);
		Assert.True(TestGame.Shows("button_selected.png x=" + (int)vJump.screenRect.x + " y=" + (int)vJump.screenRect.y));
		Pinch(vJump, new Vector2(-300f, 0f), 60f);
		Assert.Equal(vWidth + 60f, vJump.width, 0.01f);

		UISlider vSlider = Field<UISlider>(TestGame.Form, "mAimSlider");
		Drag(Centre(vSlider), new Vector2(vSlider.screenRect.x, Centre(vSlider).y));
		Assert.Equal(0f, Config.mHUDTransparency, 0.05f);
		Assert.Equal(Config.mHUDTransparency, vJump.getAlpha(), 0.01f);
		Press("mSaveButton");
		Assert.Equal(MyUI.SCREEN_CONTROLS, TestGame.ScreenId);

		// every line of the four files is encrypted: none reads as plain text, each decrypts to the numbers kept
		for (int i = 0; i < 4; i++)
		{
			string[] vLines = File.ReadAllLines(Path.Combine(TestGame.DataDir, "LayoutConfig" + (i == 0 ? "" : i.ToString()) + ".txt"));
			Assert.NotEmpty(vLines);
			Assert.All(vLines, l => Assert.DoesNotMatch("^[-0-9. ]+$", l));
			Assert.All(vLines, l => Assert.Matches("^[-0-9. E]+$", Config.decrypt(l)));
		}
		Vector3 vMoved = vJump.position;
		float vTransparency = Config.mHUDTransparency;

		TestGame.Restart();
		OpenLayoutEditor();
		vJump = Field<UIButton>(TestGame.Form, "mJumpButton");
		Assert.True(Vector3.Distance(vMoved, vJump.position) < 0.01f);
		Assert.Equal(vWidth + 60f, vJump.width, 0.01f);
		Assert.Equal(vTransparency, Field<UISlider>(TestGame.Form, "mAimSlider").value, 0.0001f);
	}

	// The editor's rules: the radar keeps its size, the main HUD keeps its shape and is never kept smaller than
	// its default, a tap beside the widgets drops the selection, and Default puts the widgets back.
	[Fact]
	public void TheLayoutEditorKeepsTheRadarSizeAndTheHudShapeAndDefaultPutsAllBack()
	{
		TestGame.StartAtMainMenu();
		OpenLayoutEditor();
		UIButton vJump = Field<UIButton>(TestGame.Form, "mJumpButton");
		UIButton vRadar = Field<UIButton>(TestGame.Form, "mRadarButtonLayout");
		UIButton vHud = Field<UIButton>(TestGame.Form, "mMainHud");
		Vector3 vJumpStart = vJump.position;
		Vector2 vRadarSize = new Vector2(vRadar.width, vRadar.height);
		float vHudW = vHud.width, vHudH = vHud.height;

		Pinch(vRadar, new Vector2(0f, 300f), 80f);
		Assert.Equal(vRadarSize, new Vector2(vRadar.width, vRadar.height));
		Pinch(vHud, new Vector2(-300f, 200f), 80f);
		Assert.True(vHud.width > vHudW);
		Assert.Equal(vHudW / vHudH, vHud.width / vHud.height, 0.001f);

		Drag(vJump.screenRect.center, vJump.screenRect.center + new Vector2(-150f, 0f));
		Assert.True(TestGame.Shows("button_selected.png"));
		TestGame.Run("tap 640 360", "frames 5");
		Assert.False(TestGame.Shows("button_selected.png"));
		Press("mDefaultButton", 5);
		Assert.Equal(vJumpStart, vJump.position);
		Assert.Equal(vHudW, vHud.width);

		Pinch(vHud, new Vector2(-300f, 200f), -80f);
		Assert.True(vHud.width < vHudW);
		Press("mSaveButton");
		string vHudLine = Config.decrypt(File.ReadAllLines(Path.Combine(TestGame.DataDir, "LayoutConfig2.txt"))[0]);
		Assert.EndsWith(" " + vHudW + " " + vHudH, vHudLine);
	}

	//--- Game settings (18)

	static string Caption(string aText)
	{
		return Field<UITextInstance>(TestGame.Form, aText).text;
	}

	// Job 9: auto sign-in, invert Y, the frame rate and the graphics level are saved as they change and read back
	// on the next start; the graphics level wraps round at its ends.
	[Fact]
	public void GameSettingsAreSavedAsTheyChangeAndReadBackOnTheNextStart()
	{
		OpenOptions();
		Press("mGameSettingButton");
		Assert.Equal(MyUI.SCREEN_GAMESETTINGS, TestGame.ScreenId);
		Assert.Equal("30", Caption("mFPSValueCaption"));
		Assert.Equal("Good", Caption("mGraphicValueCaption"));
		Press("mAutoSigninToggleButton", 5);
		Press("mInvertedYToggleButton", 5);
		Press("mNextArrowButton", 5);
		Assert.Equal("60", Caption("mFPSValueCaption"));
		Press("mNextArrowButton1", 5);
		Press("mNextArrowButton1", 5);
		Assert.Equal("Low", Caption("mGraphicValueCaption"));
		Press("mPreviousArrowButton1", 5);
		Assert.Equal("Nice!", Caption("mGraphicValueCaption"));
		Assert.Equal(3, QualitySettings.GetQualityLevel());

		TestGame.Restart();
		Assert.False(Config.mAutoSignin);
		Assert.True(Config.mInverseY);
		Assert.Equal(60, Config.mFPSRate);
		Assert.Equal(3, Config.mGraphicSetting);
		Press("mOptionsButton");
		Press("mGameSettingButton");
		Assert.False(Field<UIToggleButton>(TestGame.Form, "mAutoSigninToggleButton").selected);
		Assert.True(Field<UIToggleButton>(TestGame.Form, "mInvertedYToggleButton").selected);
		Assert.Equal("60", Caption("mFPSValueCaption"));
		Assert.Equal("Nice!", Caption("mGraphicValueCaption"));
	}

	// The game settings of a player signed in as Alice, with Bob also on the game server.
	static void OpenGameSettingsSignedIn()
	{
		OpenOptions();
		foreach (string vName in new[] { "Alice", "Bob" })
			GameServer.Server.CreateAccount(vName, "secret", vName + "@mail.example", "CA", Application.version, (s, p) => { });
		Config.mUsername = "Alice";
		Press("mGameSettingButton");
	}

	static void SendReferral(string aReferrer)
	{
		TypeInGuiField(aReferrer);
		Press("mSendButton", 5);
	}

	// Job 9: the name of the player who referred Alice reaches the game server; the screen thanks her and offers
	// the referral no more, now or after a restart.
	[Fact]
	public void AReferralReachesTheGameServerAndIsOfferedOnce()
	{
		OpenGameSettingsSignedIn();
		SendReferral("Bob");
		Assert.Equal("Bob", GameServer.Server.Load().Accounts.Find(a => a.Player.Name == "Alice").ReferredBy);
		Assert.Equal(LanguageManager.GetText("labelReferralSuccess"), Caption("mReferralStatusCaption"));
		Assert.Equal(Color.green, Field<UITextInstance>(TestGame.Form, "mReferralStatusCaption").color);
		Assert.True(Field<UIButton>(TestGame.Form, "mSendButton").hidden);
		Press("mBackButton");

		TestGame.Restart();
		Config.mUsername = "Alice";
		Press("mOptionsButton");
		Press("mGameSettingButton");
		Assert.True(Field<UIButton>(TestGame.Form, "mSendButton").hidden);
		Assert.DoesNotContain(Engine.GuiLog, d => d.kind == "textfield");
	}

	// A referral the server refuses shows why, in red, and leaves the referral open; a guest is never offered one.
	[Fact]
	public void ARefusedReferralShowsWhyAndStaysOpen()
	{
		OpenGameSettingsSignedIn();
		SendReferral("Nobody");
		Assert.Equal(LanguageManager.GetText("errorReferralUserDontExist"), Caption("mReferralStatusCaption"));
		Assert.Equal(Color.red, Field<UITextInstance>(TestGame.Form, "mReferralStatusCaption").color);
		SendReferral("Alice");
		Assert.Equal(LanguageManager.GetText("errorReferralGeneral"), Caption("mReferralStatusCaption"));
		Assert.False(Field<UIButton>(TestGame.Form, "mSendButton").hidden);
		Assert.Null(GameServer.Server.Load().Accounts.Find(a => a.Player.Name == "Alice").ReferredBy);
		Assert.False(Config.mReferralDone);

		Press("mBackButton");
		Config.mUsername = "PlayerGuest1";
		Press("mGameSettingButton");
		Assert.True(Field<UIButton>(TestGame.Form, "mSendButton").hidden);
	}

	//--- About (24)

	// Job 10: the credits, the links (opened through Application.OpenURL), and Contact: the support dialog sends
	// what the player typed to the game server from the account saved before the start, Cancel sends nothing; restoring purchases is offered on iOS only.
	[Fact]
	public void AboutShowsTheCreditsOpensTheLinksAndSendsTheComments()
	{
		TestGame.StartAtMainMenu();
		Config.mUsername = "Alice";
		Config.saveMultiplayerConfig();
		TestGame.Restart();
		Press("mAboutButton");
		Assert.Equal(MyUI.SCREEN_ABOUT, TestGame.ScreenId);
		Assert.True(ShowsText(LanguageManager.GetText("labelCredits1")));
		Assert.True(ShowsText("Morgan Holt"));
		Assert.True(Field<UIButton>(TestGame.Form, "mRestoreButton").hidden);
		foreach (string vLink in new[] { "mFacebookButton", "mTwitterButton", "mWebsiteButton", "mDiscordButton", "mPrivacyButton" })
			Press(vLink, 5);
		Assert.Equal(new[] { "https://www.facebook.com/examplegame", "https://twitter.com/examplegame", "http://www.game.example/",
			"https://discord.gg/INVITE_CODE", "https://www.game.example/privacy.html" }, Application.OpenedUrls);

		Press("mRateButton");
		Assert.True(ShowsText(LanguageManager.GetText("labelSupport")));
		TypeInGuiField("The grenades bounce too far");
		Press(Field<UIButton>(Field<MyUIDialog>(TestGame.Form, "mSupportDlg"), "mSendButton"));
		GameServer.Report vReport = GameServer.Server.Load().Reports.Single();
		Assert.Equal(("comment", "Alice", "The grenades bounce too far"), (vReport.Kind, vReport.From, vReport.Text));
		Assert.Null(Field<MyUIDialog>(TestGame.Form, "mSupportDlg"));

		Press("mRateButton");
		TypeInGuiField("Never mind");
		Press(Field<UIButton>(Field<MyUIDialog>(TestGame.Form, "mSupportDlg"), "mCancelButton"));
		Assert.Single(GameServer.Server.Load().Reports);
		Press("mBackButton");
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
	}

	// Job 10: on iOS, restoring purchases waits for the store, which finds nothing bought: the main menu says so.
	[Fact]
	public void RestoringPurchasesOnIOSEndsOnTheMainMenuSayingNothingWasRestored()
	{
		TestGame.StartAtMainMenu();
		Engine.Platform = RuntimePlatform.IPhonePlayer;
		Press("mAboutButton");
		Press("mRestoreButton", 1);
		Assert.True(ShowsText(LanguageManager.GetText("btnRestoring")));
		TestGame.Run("frames 60");
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
		Assert.True(ShowsText(LanguageManager.GetText("errorPaymentRestored")));
	}

	//--- Help (25)

	// Job 11: the help pages go through the game modes, one image, title and description each; the arrows stop at
	// both ends.
	[Fact]
	public void HelpPagesGoThroughTheGameModesAndStopAtBothEnds()
	{
		OpenOptions();
		Press("mHelpButton");
		Assert.Equal(MyUI.SCREEN_HELP, TestGame.ScreenId);
		for (int i = 0; i < MyConfig.GameModesTitle.Length; i++)
		{
			if (i > 0)
				Press("mNextArrowButton", 5);
			Assert.True(TestGame.Shows("button " + MyConfig.GameModesImg[i] + ".png"));
			Assert.True(ShowsText(LanguageManager.GetText(MyConfig.GameModesTitle[i])));
			Assert.True(ShowsText(LanguageManager.GetText(MyConfig.GameModesDesc[i])));
			Assert.Equal(i == 0, Field<UIButton>(TestGame.Form, "mPreviousArrowButton").hidden);
			Assert.Equal(i == MyConfig.GameModesTitle.Length - 1, Field<UIButton>(TestGame.Form, "mNextArrowButton").hidden);
		}
		Press("mPreviousArrowButton", 5);
		Assert.True(ShowsText(LanguageManager.GetText(MyConfig.GameModesTitle[MyConfig.GameModesTitle.Length - 2])));
		Assert.False(TestGame.Shows("button " + MyConfig.GameModesImg[MyConfig.GameModesTitle.Length - 1] + ".png"));
		Press("mBackButton");
		Assert.Equal(MyUI.SCREEN_OPTIONS, TestGame.ScreenId);
	}

	//--- Soldier customisation (27)

	const string SOLDIER_UNLOCK = "nbs.inapp.soldier_cuztomization";

	// In the lobby as a guest, then on the soldier screen.
	static void OpenSoldier()
	{
		Press("mMultiplayerButton");
		Press("mGuestButton", 200);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		MyUIDialog vWarning = Field<MyUIDialog>(TestGame.Form, "mErrorDlg");
		if (vWarning != null)
			Press(Field<UIButton>(vWarning, "mOkButton"));
		Press("mCustomizeButton");
		Assert.Equal(MyUI.SCREEN_SOLDIER, TestGame.ScreenId);
	}

	// The texture the preview soldier wears in a material slot (0 head, 4 body, 5 pants).
	static string Worn(int aSlot)
	{
		return GameObject.Find("UISoldierHD").GetComponentInChildren<SkinnedMeshRenderer>(true).materials[aSlot].mainTexture.name;
	}

	static void PressCamo(int aRow, int aCamo)
	{
		Press(Field<UIButton[][]>(TestGame.Form, "mCamosButton")[aRow][aCamo], 5);
	}

	// Job 12: heads and camos are tried on the preview soldier, but with the unlock unpaid Back keeps nothing.
	[Fact]
	public void TheSoldierPreviewsHeadsAndCamosButKeepsNothingUnpaid()
	{
		TestGame.StartAtMainMenu();
		OpenSoldier();
		Assert.True(TestGame.Shows("\"" + string.Format(LanguageManager.GetText("btnUnlockSoldier"), "$0.99") + "\""));
		Press("mNextArrowButton", 5);
		Assert.Equal("head2_1", Worn(0));
		PressCamo(2, 2);
		Assert.Equal("head2_3", Worn(0));
		Press("mBodyButton", 5);
		PressCamo(0, 4);
		Assert.Equal(("body5", "pants5"), (Worn(4), Worn(5)));
		Press("mBackButton");
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		Assert.False(Config.loadSoldierConfig());
		Assert.Equal(1, Config.mSelectedHeadIndex);
	}

	// Job 12: the unlock asked from the soldier screen ends unpaid; as MyUIForm.onPurchaseComplete says, the
	// lobby then shows the payment error.
	[Fact]
	public void TheSoldierUnlockEndsUnpaidAndTheLobbyShowsThePaymentError()
	{
		TestGame.StartAtMainMenu();
		OpenSoldier();
		Press("mPurchaseButton", 1);
		Assert.True(ShowsText(LanguageManager.GetText("btnPurchasing")));
		TestGame.Run("frames 60");
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		Assert.True(ShowsText(LanguageManager.GetText("errorPayment")));
		Assert.False(Billing.InAppStore.IsPurchased(SOLDIER_UNLOCK));
	}

	// Job 12: once the unlock is owned there is nothing to buy, and Back keeps the head and camos chosen.
	[Fact]
	public void AnOwnedUnlockKeepsTheChosenSoldier()
	{
		TestGame.StartAtMainMenu();
		Billing.InAppStore.MarkBought(SOLDIER_UNLOCK);
		OpenSoldier();
		Assert.True(Field<UIButton>(TestGame.Form, "mPurchaseButton").hidden);
		Press("mNextArrowButton", 5);
		Press("mNextArrowButton", 5);
		PressCamo(3, 1);
		Press("mBodyButton", 5);
		PressCamo(0, 6);
		Press("mBackButton");
		Assert.True(Config.loadSoldierConfig());
		Assert.Equal((3, 2, 7), (Config.mSelectedHeadIndex, Config.mSelectedHeadColorIndex, Config.mSelectedBodyColorIndex));

		Press("mCustomizeButton");
		Assert.True(TestGame.Shows("button head3.png"));
		Assert.False(TestGame.Shows("button head1.png"));
	}
}
