// Job 31: the video ad after the multiplayer login, when one is due (none yet, or ten minutes since the last):
// AdColony's, else Chartboost's; each view is reported to the game server.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AdsTests
{

	// Main menu → Multiplayer → play as guest: the lobby.
	static void LogInAsGuest()
	{
		TestGame.TapKey("btnMultiplayer", 100);
		TestGame.TapKey("btnPlayAsGuest", 200);
		Assert.Equal(MyUI.SCREEN_MPLOBBY, TestGame.ScreenId);
	}

	static string[] AdReports()
	{
		return GameServer.Server.Load().Reports.Where(r => r.Kind == "ads").Select(r => r.From + " " + r.Text).ToArray();
	}

	[Fact]
	public void AVideoPlaysAfterTheLoginWhenOneIsDue()
	{
		TestGame.StartAtMainMenu();
		LogInAsGuest();
		string vMe = GameManager.Manager.PlayerName;
		Assert.Equal(new[] { vMe + " started on AdColony", vMe + " watched on AdColony" }, AdReports());
		Assert.True(TestGame.Shows(LanguageManager.GetText("labelAdsDisabledByInApp")));
		TestGame.TapKey("btnOk", 100);

		// back to the main menu and in again at once: no ad is due
		TestGame.Tap("back.png", 200);
		LogInAsGuest();
		Assert.Equal(2, AdReports().Length);

		// ten minutes later one is due again; AdColony's zone has played its video this session: Chartboost's
		TestGame.Tap("back.png", 200);
		PlayerPrefs.SetString("LastAdPlayed", DateTime.UtcNow.AddMinutes(-11).Ticks.ToString());
		LogInAsGuest();
		vMe = GameManager.Manager.PlayerName;
		Assert.Equal(new[] { vMe + " started on ChartBoost", vMe + " watched on ChartBoost" }, AdReports().Skip(2));
		Assert.False(TestGame.Shows(LanguageManager.GetText("labelAdsDisabledByInApp")));
	}
}
