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
}
