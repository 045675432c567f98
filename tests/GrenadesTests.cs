using UnityEngine;
using Xunit;

public class GrenadesTests
{
	// Job 33: Fire1 throws the held type, a throw in the respawn delay is refused, Fire2 moves to the next type.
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
		Assert.Empty(Engine.Exceptions);
	}
}
