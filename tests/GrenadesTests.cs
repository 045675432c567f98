using UnityEngine;
using Xunit;

public class GrenadesTests
{
	// Job 33: Fire1 throws the held type, a throw in the respawn delay is refused, Fire2 moves to the next type; the
	// frag lands and goes off on the ground, its scorch mark there.
	[Fact]
	public void Fire1ThrowsTheHeldTypeAndFire2CyclesIt()
	{
		TestGame.Start("grenades");
		TestGame.Run("key Fire1");
		Assert.Equal(1, TestGame.Count("Grenade(Clone)"));
		Assert.True(GameObject.Find("Grenade(Clone)").GetComponent<Rigidbody>().velocity.magnitude > 10);
		TestGame.Run("key Fire1");
		Assert.Equal(1, TestGame.Count("Grenade(Clone)"));
		TestGame.Run("frames 60", "key Fire2", "key Fire1");
		Assert.Equal(1, TestGame.Count("SmokeGrenade(Clone)"));
		Assert.Equal(1, TestGame.Count("Grenade(Clone)"));
		TestGame.Run("frames 150");
		Assert.InRange(GameObject.Find("GrenadeScorchMark(Clone)").transform.position.y, -0.2f, 0f);
		Assert.Empty(Engine.Exceptions);
	}

	// Job 33: throws go on past the hundredth of a type.
	[Fact]
	public void TheHundredthThrowStillThrows()
	{
		TestGame.Start("grenades");
		for (int i = 1; i < 100; i++)
			TestGame.Run("key Fire1", "frames 60");
		int vInFlight = TestGame.Count("Grenade(Clone)");
		TestGame.Run("key Fire1");
		Assert.Equal(vInFlight + 1, TestGame.Count("Grenade(Clone)"));
		Assert.Empty(Engine.Exceptions);
	}

	// Job 33: the fourth type, the flashbang, whites the screen out from 0.25 s after its 2 s fuse, fading
	// over the 5 s that the overlay stays.
	[Fact]
	public void AFlashbangWhitesTheScreenOutAndFades()
	{
		TestGame.Start("grenades");
		TestGame.Run("key Fire2", "key Fire2", "key Fire2", "key Fire1");
		Assert.Equal(1, TestGame.Count("FlashbangGrenade(Clone)"));
		TestGame.Run("frames 108");
		Assert.Empty(Engine.GuiLog);
		TestGame.Run("frames 10");
		Assert.StartsWith("texture [0,0 1280x720]", Engine.GuiLog[0].ToString());
		Assert.InRange(Engine.GuiLog[0].color.a, 0.95f, 1f);
		TestGame.Run("frames 200");
		Assert.InRange(Engine.GuiLog[0].color.a, 0.1f, 0.3f);
		TestGame.Run("frames 60");
		Assert.Empty(Engine.GuiLog);
	}
}
