// Job 15: the dialogs, each opened where the game opens it and closed with its own buttons: error (and the text of
// each error id), progress, rating, single score. The support, regions, profile and in-game score dialogs are tested
// where their screens are: SettingsTests (About), LobbyTests (lobby, match room), HudTests (the match's scoreboard).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameServer;
using UnityEngine;
using Xunit;

public class DialogTests
{
	static string Text(string aKey)
	{
		return LanguageManager.GetText(aKey);
	}

	// The middle of a caption on screen, found by its text.
	static Vector2 TextPoint(string aText)
	{
		string vLine = Program.Screen().Find(l => l.StartsWith("ui text ") && l.Contains("\"" + aText + "\""));
		Assert.True(vLine != null, aText + " is not on screen");
		Match vRect = Regex.Match(vLine, @"x=(-?\d+) y=(-?\d+) w=(\d+) h=(\d+)");
		return new Vector2(int.Parse(vRect.Groups[1].Value) + int.Parse(vRect.Groups[3].Value) / 2f, int.Parse(vRect.Groups[2].Value) + int.Parse(vRect.Groups[4].Value) / 2f);
	}

	// A guest's sign-in: the progress dialog covers the login form (whose back button is off) until the server
	// answers; its refusal ends on the main menu with the error dialog, which OK closes.
	[Fact]
	public void TheProgressDialogCoversTheSignInAndARefusalEndsInTheErrorDialog()
	{
		TestGame.StartAtMainMenu();
		Server.Save(new Store { MinimumVersion = "99.0" });
		TestGame.TapText(Text("btnMultiplayer"));
		TestGame.TapText(Text("btnPlayAsGuest"), 20);
		Assert.True(TestGame.Shows("\"" + Text("labelLoggingIn") + "\""));
		Assert.Null(UIToolkit.tapPoint(TestGame.FindVisible("back.png")));
		TestGame.Run("tap 77 681", "frames 5");
		Assert.Equal(MyUI.SCREEN_MPLOGIN, TestGame.ScreenId);

		TestGame.Run("frames 100");
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
		Assert.False(TestGame.Shows("\"" + Text("labelLoggingIn") + "\""));
		Assert.True(TestGame.Shows("\"" + Text("errorMustUpgrade") + "\""));
		Assert.Null(UIToolkit.tapPoint(TestGame.FindVisible("about.png")));
		TestGame.TapText(Text("btnOk"), 10);
		Assert.False(TestGame.Shows("\"" + Text("errorMustUpgrade") + "\""));
		TestGame.TapText(Text("btnMainPractice"));
		Assert.Equal(MyUI.SCREEN_SINGLEPLAYER, TestGame.ScreenId);
	}

	[Fact]
	public void EachErrorIdShowsItsOwnText()
	{
		Dictionary<int, string> vTexts = new Dictionary<int, string>
		{
			{ 3, Text("errorSigninBadEmail") }, { 4, Text("errorAccountExist") }, { 5, Text("errorMustUpgrade") },
			{ 7, Text("errorNotAllowed") }, { 8, Text("errorSigninGeneral") }, { 9, Text("errorDisconnected") },
			{ 10, Text("errorPayment") }, { 11, Text("msgPaymentRestored") }, { 12, Text("errorPaymentRestored") },
			{ 13, string.Format(Text("errorPaymentNotReady"), "Google Play") }, { 14, Text("errorPaymentSuccess") },
			{ 15, Text("msgSlowDeviceWarning") }, { 17, Text("labelAdsDisabledByInApp") }, { 6, "Unknown Error" }
		};
		TestGame.StartAtMainMenu();
		foreach (KeyValuePair<int, string> vError in vTexts)
		{
			TestGame.Form.showDialog(new MyUIContext { errorId = vError.Key });
			TestGame.Run("frames 2");
			Assert.True(TestGame.Shows("\"" + vError.Value + "\""), "error " + vError.Key);
			TestGame.TapText(Text("btnOk"), 2);
			Assert.False(TestGame.Shows("\"" + vError.Value + "\""), "error " + vError.Key + " still open");
		}
	}

	// The prompt that a sign-in arms (MyUIMPLoginForm) opens with the next main menu and names the store; "not now"
	// closes it, counts the showing and keeps it from opening again, without the store. (Rating is in MenuTests.)
	[Fact]
	public void TheRatingPromptNamesTheStoreAndNotNowOnlyCountsTheShowing()
	{
		TestGame.StartAtMainMenu();
		GameManager.Manager.mConfig.mRatingReady = true;
		GameManager.Manager.mConfig.saveGameSettingsConfig();
		TestGame.Restart();
		Assert.True(TestGame.Shows(Text("labelRate")));
		Assert.True(TestGame.Shows(string.Format(Text("labelRate1"), Text("labelGoogleStore"))));
		TestGame.TapText(Text("btnNotNow"), 10);
		Assert.False(TestGame.Shows("\"" + Text("btnRate") + "\""));
		Assert.Empty(Application.OpenedUrls);
		TestGame.TapText(Text("btnMainPractice"));
		Assert.Equal(MyUI.SCREEN_SINGLEPLAYER, TestGame.ScreenId);

		TestGame.Restart();
		Assert.False(TestGame.Shows("\"" + Text("btnRate") + "\""));
		Assert.Equal(1, GameManager.Manager.mConfig.mRatingShownCount);
		Assert.False(GameManager.Manager.mConfig.mRatingDone);
	}
}
