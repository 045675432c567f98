using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Job 2: the forms' navigateTo / navigateBack through MyUI's screen table.
public class NavigationTests
{
	// Each screen of the table, the tutorial last (it lives in its own level).
	static readonly short[] SCREENS = { 2, 3, 4, 5, 6, 7, 8, 9, 11, 12, 13, 14, 15, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 1, 16 };

	// The screen each form's back (or the wizard's previous, the layout's done) goes to, as the forms' code says.
	static readonly Dictionary<short, short> BACK = new Dictionary<short, short>
	{
		{ 2, 1 }, { 3, 2 }, { 4, 2 }, { 5, 4 }, { 6, 2 }, { 7, 2 }, { 8, 14 }, { 9, 8 }, { 12, 1 }, { 13, 12 }, { 14, 12 },
		{ 18, 2 }, { 19, 1 }, { 20, 1 }, { 21, 12 }, { 22, 12 }, { 23, 12 }, { 24, 1 }, { 25, 2 }, { 26, 1 }, { 27, 12 }
	};

	// A transition: the old screen fades out, the new one fades in.
	const string TRANSITION = "frames 18";

	static List<string> ReportedExceptions()
	{
		return GameServer.Server.Load().Reports.Where(r => r.Kind == "exception").Select(r => r.Text).ToList();
	}

	// Taps the form's button kept in this field, where a finger reaches it.
	static void TapField(string aField)
	{
		UIObject vButton = (UIObject)TestGame.Form.GetType().GetField(aField, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(TestGame.Form);
		Vector2? vPoint = UIToolkit.tapPoint(vButton);
		Assert.True(vPoint.HasValue, aField + " is covered");
		TestGame.Run("tap " + vPoint.Value.x + " " + vPoint.Value.y, TRANSITION);
	}

	[Fact]
	public void EveryScreenOfTheTableBuildsAndItsBackGoesWhereTheCodeSays()
	{
		TestGame.StartAtMainMenu();
		foreach (short vId in SCREENS)
		{
			// the contexts the callers pass: none from the lobby to match creation, a match's to its score
			MyUIContext vContext = (vId == 14) ? null : new MyUIContext();
			if (vId == 15)
			{
				vContext.multiplayer = true;
				vContext.matchRunning = true;
			}
			if (vId == 16)
				Application.LoadLevel("tutorial");
			TestGame.Form.navigateTo(vId, vContext);
			TestGame.Run(TRANSITION);
			Assert.Equal(vId, TestGame.ScreenId);
			Assert.Empty(ReportedExceptions());
			Assert.False(Application.QuitRequested, "quit after building screen " + vId);

			short vBack;
			if (BACK.TryGetValue(vId, out vBack))
			{
				// the wizard's first step hides its previous button: a controller's cancel presses it
				if (vId == 8)
					TestGame.Run("key MFi B", TRANSITION);
				else
					TapField(vId == 9 ? "mPreviousButton" : vId == 5 ? "mSaveButton" : "mBackButton");
				Assert.True(vBack == TestGame.ScreenId, "back from " + vId + " went to " + TestGame.ScreenId);
			}
		}
		Assert.Empty(ReportedExceptions());
	}

	// The old screen fades out before the new one is built; the context goes with it, and its error id
	// opens the error dialog over the new screen, until OK.
	[Fact]
	public void TheContextsErrorIdOpensTheErrorDialogOnTheNewScreen()
	{
		TestGame.StartAtMainMenu();
		UIObject vSettings = TestGame.FindVisible("settings.png");
		TestGame.Tap("settings.png", 4);
		Assert.True(vSettings.getAlpha() < 1f, "the main menu does not fade out");
		TestGame.Run(TRANSITION);
		Assert.Equal(MyUI.SCREEN_OPTIONS, TestGame.ScreenId);

		MyUIContext vContext = new MyUIContext();
		vContext.errorId = 9;
		TestGame.Form.navigateBack(MyUI.SCREEN_MAIN, vContext);
		TestGame.Run(TRANSITION);
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
		Assert.True(TestGame.Shows(LanguageManager.GetText("errorDisconnected")));
		Assert.Null(UIToolkit.tapPoint(TestGame.FindVisible("settings.png")));

		TestGame.Tap("text_button.png", 2);
		Assert.False(TestGame.Shows(LanguageManager.GetText("errorDisconnected")));
		TestGame.Tap("settings.png", 40);
		Assert.Equal(MyUI.SCREEN_OPTIONS, TestGame.ScreenId);
	}
}
