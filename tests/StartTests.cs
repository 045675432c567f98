using Xunit;

public class StartTests
{
	// Job 1: splash, expansion file fetched, bootloader, then the tutorial on a first run.
	[Fact]
	public void AFirstStartOpensTheTutorial()
	{
		TestGame.Start();
		TestGame.Run("frames 400");
		Assert.Equal("tutorial", UnityEngine.Application.loadedLevelName);
		Assert.Equal(MyUI.SCREEN_TUTORIAL, TestGame.ScreenId);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(TestGame.DataDir, "main.obb")));
	}

	// Job 1: once the tutorial was shown, the start ends on the main menu.
	[Fact]
	public void AStartWithTheTutorialShownOpensTheMainMenu()
	{
		TestGame.StartAtMainMenu();
		Assert.Equal("mainui", UnityEngine.Application.loadedLevelName);
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
	}

	// Job 1: the logos cross-fade on the splash; a later start finds the expansion file that the first one
	// fetched and keeps it as it is.
	[Fact]
	public void ALaterStartFindsTheExpansionFileInsteadOfFetchingIt()
	{
		TestGame.Start();
		TestGame.Run("frames 50");
		float vClean = TestGame.FindVisible("NBS_logo_clean_splash.png").getAlpha();
		float vLogo = TestGame.FindVisible("NBS_logo_splash.png").getAlpha();
		Assert.True(vClean < 1f && vLogo > 0f, "the logos do not cross-fade");
		Assert.Equal(1f, vClean + vLogo, 2);
		TestGame.Run("frames 350");
		string vPack = System.IO.Path.Combine(TestGame.DataDir, "main.obb");
		System.IO.File.WriteAllText(vPack, "pack");

		TestGame.Restart();
		Assert.Equal(MyUI.SCREEN_TUTORIAL, TestGame.ScreenId);
		Assert.Equal("pack", System.IO.File.ReadAllText(vPack));
	}
}
