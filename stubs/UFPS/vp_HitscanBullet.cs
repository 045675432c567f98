// Stand-in for UFPS's vp_HitscanBullet (as modified by the project): an instant bullet along a ray.
// It damages the vp_DamageHandler of what it hits; the local player's bullets also raise On_Hit (where
// it landed) and On_Damage (what it hit), which the network and the enemies listen to.
using UnityEngine;

public static class vp_HitscanBullet
{
	public delegate void OnHitEvent(Vector3 aPosition);
	public delegate void OnDamageEvent(RaycastHit aHit, Ray aRay);
	public static event OnHitEvent On_Hit;
	public static event OnDamageEvent On_Damage;

	// Layers a bullet passes through: IgnoreRaycast 2, Water 4, Pickup 26, Trigger 27, Debris 29.
	const int BULLET_LAYERS = ~((1 << 2) | (1 << 4) | (1 << 26) | (1 << 27) | (1 << 29));

	// The nearest thing along the ray that is not part of the shooter (the object under aShooter's root).
	internal static bool Trace(Ray aRay, float aRange, Transform aShooter, out RaycastHit aHit)
	{
		bool lFound = false;
		aHit = new RaycastHit();
		foreach (RaycastHit h in Physics.RaycastAll(aRay, aRange, BULLET_LAYERS))
		{
			if (h.collider.transform.root != aShooter.root && (!lFound || h.distance < aHit.distance))
			{
				aHit = h;
				lFound = true;
			}
		}
		return lFound;
	}

	// Fires one bullet; returns where it landed (the end of its range when it hit nothing).
	public static Vector3 Fire(Ray aRay, float aRange, int aDamage, Transform aShooter, bool aLocalPlayer)
	{
		RaycastHit lHit;
		bool lHitSomething = Trace(aRay, aRange, aShooter, out lHit);
		Vector3 lEnd = lHitSomething ? lHit.point : aRay.GetPoint(aRange);
		if (aLocalPlayer && On_Hit != null)
		{
			On_Hit(lEnd);
		}
		if (!lHitSomething)
		{
			return lEnd;
		}
		if (aLocalPlayer && On_Damage != null)
		{
			On_Damage(lHit, aRay);
		}
		vp_DamageHandler lTarget = (vp_DamageHandler)lHit.collider.GetComponentInParent(typeof(vp_DamageHandler));
		if (lTarget != null)
		{
			lTarget.Damage(aDamage, aRay.origin);
		}
		return lEnd;
	}
}
