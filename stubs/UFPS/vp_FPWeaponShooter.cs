// Stand-in for UFPS's vp_FPWeaponShooter (as modified by the project): the gun of one of the player's
// weapons. While Attack is active it fires at its rate from the player's camera, one round a shot
// (a weapon without rounds, MaxAmmo 0, fires freely); an empty gun stops attacking and reloads.
// It also tells whether the player aims at something that can be shot.
using UnityEngine;

[RequireComponent(typeof(vp_FPWeapon))]
public class vp_FPWeaponShooter : vp_Shooter
{
	// Force the bullet gives what it hits.
	public float ProjectilePower = 10f;
	// Base spread of a shot, in degrees; the crosshair level (0-9) widens it.
	public float ProjectileSpread = 0.5f;

	vp_FPPlayerEventHandler m_Player;
	vp_FPWeapon m_Weapon;
	vp_FPCamera m_Camera;
	int m_SpreadLevel;

	protected override void Awake()
	{
		base.Awake();
		m_Player = transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>();
		m_Camera = transform.root.GetComponentInChildren<vp_FPCamera>();
		m_Weapon = GetComponent<vp_FPWeapon>();
	}

	void OnEnable()
	{
		m_Player.Register(this);
	}

	void OnDisable()
	{
		m_Player.Unregister(this);
	}

	public void updateProjectileSpread(int aLevel)
	{
		m_SpreadLevel = aLevel;
	}

	// The damage a hit of this weapon is worth (the argument is not used by this stand-in).
	public float getWeaponPowerLevel(bool aUnused)
	{
		return ProjectileDamage;
	}

	protected override void Update()
	{
		if (!m_Player.Attack.Active || m_Player.Reload.Active || m_Player.SetWeapon.Active || Time.time < m_NextShotTime)
		{
			return;
		}
		if (m_Weapon.MaxAmmo > 0)
		{
			if (m_Weapon.AmmoCount <= 0)
			{
				m_Player.Attack.Stop();
				m_Player.Reload.TryStart();
				return;
			}
			m_Weapon.AmmoCount--;
		}
		m_NextShotTime = Time.time + ProjectileFiringRate;
		float lSpread = ProjectileSpread * (1 + m_SpreadLevel);
		Transform lView = m_Camera.transform;
		Vector3 lDirection = lView.rotation * Quaternion.Euler(Random.Range(-lSpread, lSpread), Random.Range(-lSpread, lSpread), 0f) * Vector3.forward;
		Vector3 lEnd = vp_HitscanBullet.Fire(new Ray(lView.position, lDirection), ProjectileRange, ProjectileDamage, transform, true);
		LightFire(lEnd);
		AnnounceShot(lView.position, ProjectileSpread);
	}

	// What the crosshair is on: something that can be shot (an "Enemy" or anything with a damage
	// handler), and whether it is beyond this weapon's range.
	bool AimTarget(out bool aOutOfRange)
	{
		RaycastHit lHit;
		aOutOfRange = false;
		if (!vp_HitscanBullet.Trace(new Ray(m_Camera.transform.position, m_Camera.transform.forward), 1000f, transform, out lHit))
		{
			return false;
		}
		bool lShootable = lHit.collider.transform.root.tag == "Enemy" || lHit.collider.GetComponentInParent(typeof(vp_DamageHandler)) != null;
		aOutOfRange = lShootable && lHit.distance > ProjectileRange;
		return lShootable;
	}

	protected virtual bool OnValue_AimingShootableObject
	{
		get { bool lFar; return AimTarget(out lFar); }
	}

	protected virtual bool OnValue_AimingShootableOutOfRange
	{
		get { bool lFar; AimTarget(out lFar); return lFar; }
	}
}
