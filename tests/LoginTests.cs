// Job 17: the guest form (26) and the login form (20), driven through their buttons and the
// login fields that MyUI draws with OnGUI (a tap gives a field the focus, `type` fills it).
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

public class LoginTests
{

	// Taps the login field drawn aIndex-th (0 username, 1 password, 2 e-mail or clan) and types into it.
	internal static void Type(int aIndex, string aText)
	{
		string vLine = Program.Screen().FindAll(l => Regex.IsMatch(l, "^gui (textfield|password) "))[aIndex];
		Match vRect = Regex.Match(vLine, @"\[(-?[\d.]+),(-?[\d.]+) ([\d.]+)x([\d.]+)\]");
		float x = float.Parse(vRect.Groups[1].Value, CultureInfo.InvariantCulture) + float.Parse(vRect.Groups[3].Value, CultureInfo.InvariantCulture) / 2f;
		float y = float.Parse(vRect.Groups[2].Value, CultureInfo.InvariantCulture) + float.Parse(vRect.Groups[4].Value, CultureInfo.InvariantCulture) / 2f;
		TestGame.Run(FormattableString.Invariant($"tap {x} {y}"), "type " + aText);
	}

	// The text of the login field drawn aIndex-th (a password shows its stars).
	static string Field(int aIndex)
	{
		string vLine = Program.Screen().FindAll(l => Regex.IsMatch(l, "^gui (textfield|password) "))[aIndex];
		return Regex.Match(vLine, "\"(.*)\"").Groups[1].Value;
	}

	// From the main menu: Multiplayer, then one of the guest form's three ways.
	static void OpenLogin(string aWay)
	{
		TestGame.TapKey("btnMultiplayer");
		Assert.Equal(MyUI.SCREEN_GUEST_PLAYER, TestGame.ScreenId);
		TestGame.TapKey(aWay);
		Assert.Equal(MyUI.SCREEN_MPLOGIN, TestGame.ScreenId);
	}

	// Creates an account through the form, as a new player does, and dismisses the lobby's ad notice.
	internal static void CreateAccount(string aName, string aPassword)
	{
		OpenLogin("btnCreateAccount");
		Type(0, aName);
		Type(1, aPassword);
		Type(2, aName + "@example.com");
		TestGame.TapKey("btnCreateAccount", 120);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		TestGame.TapKey("btnOk");
	}

	// Another player's account, made on the server as their own client would.
	internal static void OtherAccount(string aName, string aPassword)
	{
		GameServer.Server.CreateAccount(aName, aPassword, aName + "@example.com", "FR", "1.0", (s, p) => { });
	}

	// The name that MyUI draws over the lobby.
	static bool ShowsName(string aName)
	{
		return TestGame.NameLabel(aName) != null;
	}

	// Job 17: an account made through the form signs in by itself on the next start; with automatic
	// sign-in turned off, a wrong password is refused with status 2 and its message, and the right one is accepted.
	[Fact]
	public void AnAccountIsCreatedAWrongPasswordIsRefusedAndTheRightOneAccepted()
	{
		TestGame.StartAtMainMenu();
		CreateAccount("alice", "secret1");
		Assert.True(ShowsName("alice"));

		// the next start: Multiplayer goes to the login form, which signs in without a tap
		TestGame.Restart();
		TestGame.TapKey("btnMultiplayer", 120);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		Assert.True(ShowsName("alice"));

		// automatic sign-in off (Options, Game settings), then the login form waits for the button
		TestGame.Tap("back.png");
		TestGame.Tap("settings.png");
		TestGame.TapKey("btnGameSetting");
		TestGame.Tap("text_button_small_on.png");
		TestGame.Tap("back.png");
		TestGame.Tap("back.png");
		TestGame.TapKey("btnMultiplayer", 120);
		Assert.Equal(MyUI.SCREEN_MPLOGIN, TestGame.ScreenId);
		Assert.Equal("alice", Field(0));

		int vStatus = -1;
		GameManager.On_MP_Network_Login_Completed += (c, s) => vStatus = s;
		Type(1, "wrong");
		TestGame.TapKey("btnSignin", 120);
		Assert.Equal(2, vStatus);
		Assert.Equal(MyUI.SCREEN_MPLOGIN, TestGame.ScreenId);
		Assert.True(TestGame.Shows(LanguageManager.GetText("errorSignin")));

		Type(1, "secret1");
		TestGame.TapKey("btnSignin", 120);
		Assert.Equal(0, vStatus);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
	}

	// Job 17: each refusal of the server shows its own message on the form, which stays for another try; a clan
	// that passes is shown before the name in the lobby.
	[Fact]
	public void EachRefusedCaseShowsItsMessage()
	{
		TestGame.StartAtMainMenu();
		OtherAccount("bob", "pass1");
		OpenLogin("btnCreateAccount");
		Type(0, "bob");
		Type(1, "pass2");
		Type(2, "bob2@example.com");
		TestGame.TapKey("btnCreateAccount", 120);
		Assert.True(TestGame.Shows(LanguageManager.GetText("errorAccountExist")));

		Type(0, "carol");
		Type(2, "carol.example.com");
		TestGame.TapKey("btnCreateAccount", 120);
		Assert.True(TestGame.Shows(LanguageManager.GetText("errorSigninBadEmail")));

		Type(0, "");
		Type(2, "carol@example.com");
		TestGame.TapKey("btnCreateAccount", 120);
		Assert.True(TestGame.Shows(LanguageManager.GetText("errorSigninGeneral")));
		Assert.Equal(MyUI.SCREEN_MPLOGIN, TestGame.ScreenId);

		// "Use account": automatic sign-in (on by default) tries the empty fields at once
		TestGame.Tap("back.png");
		OpenLogin("btnUseAccount");
		TestGame.Run("frames 120");
		Assert.True(TestGame.Shows(LanguageManager.GetText("errorSignin")));
		Type(0, "bob");
		Type(1, "pass1");
		Type(2, "DEV");
		TestGame.TapKey("btnSignin", 120);
		Assert.True(TestGame.Shows(LanguageManager.GetText("errorBadClan")));
		Assert.Equal(MyUI.SCREEN_MPLOGIN, TestGame.ScreenId);

		Type(2, "ABC");
		TestGame.TapKey("btnSignin", 120);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		TestGame.TapKey("btnOk");
		Assert.True(ShowsName("[ABC] bob"));
	}

	// Job 17: a guest plays under a name the server gives; when the server refuses (it wants a newer game), the
	// main menu shows why.
	[Fact]
	public void AGuestPlaysUnderAGivenNameOrIsToldWhyNot()
	{
		TestGame.StartAtMainMenu();
		OpenLogin("btnPlayAsGuest");
		TestGame.Run("frames 120");
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
		TestGame.TapKey("btnOk");
		Assert.True(ShowsName("PlayerGuest1"));

		TestGame.Tap("back.png");
		GameServer.Store vStore = GameServer.Server.Load();
		vStore.MinimumVersion = "2.0";
		GameServer.Server.Save(vStore);
		OpenLogin("btnPlayAsGuest");
		TestGame.Run("frames 120");
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
		Assert.True(TestGame.Shows(LanguageManager.GetText("errorMustUpgrade")));
	}
}
