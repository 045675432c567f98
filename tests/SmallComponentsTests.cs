using UnityEngine;
using Xunit;

public class SmallComponentsTests
{
	// Job 32: an AutoDestroy object is gone after its delay, and not before.
	[Fact]
	public void AutoDestroyRemovesItsObjectAfterTheDelay()
	{
		TestGame.Start("grenades");
		GameObject vShell = new GameObject("Shell");
		vShell.AddComponent<AutoDestroy>().TimeToDestroy = 0.5f;
		TestGame.Run("frames 20");
		Assert.Equal(1, TestGame.Count("Shell"));
		TestGame.Run("frames 10");
		Assert.Equal(0, TestGame.Count("Shell"));
	}
}
