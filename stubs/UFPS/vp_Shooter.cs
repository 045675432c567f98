// Stand-in for UFPS's vp_Shooter (as modified by the project): a gun. Remote soldiers' guns only show
// their shots (LightFire); a gun set ShootingFromCPU fires by itself along its forward direction.
// The local player's shots are announced through On_FireShot (where from) and On_FireShot2 (spread).
using UnityEngine;

public class vp_Shooter : MonoBehaviour
{
	public delegate void OnShotEvent(Vector3 aPosition);
	public delegate void OnShotSpreadEvent(float aSpread);
	public static event OnShotEvent On_FireShot;
	public static event OnShotSpreadEvent On_FireShot2;

	// Seconds between two shots.
	public float ProjectileFiringRate = 0.3f;
	public float ProjectileRange = 100f;
	public int ProjectileDamage = 10;
	public bool ShootingFromCPU;
	public GameObject MuzzleFlash;
	public AudioClip SoundFire;

	protected float m_NextShotTime;
	protected AudioSource m_Audio;

	protected virtual void Awake()
	{
		m_Audio = GetComponent<AudioSource>();
		if (MuzzleFlash != null)
		{
			MuzzleFlash.SetActive(false);
		}
	}

	protected virtual void Update()
	{
		if (ShootingFromCPU && Time.time >= m_NextShotTime)
		{
			m_NextShotTime = Time.time + ProjectileFiringRate;
			LightFire(vp_HitscanBullet.Fire(new Ray(transform.position, transform.forward), ProjectileRange, ProjectileDamage, transform, false));
		}
	}

	// Shows a shot toward aHitPosition: the muzzle flash for a moment and the fire sound.
	public void LightFire(Vector3 aHitPosition)
	{
		if (MuzzleFlash != null)
		{
			MuzzleFlash.transform.LookAt(aHitPosition);
			MuzzleFlash.SetActive(true);
			vp_Timer.In(0.05f, HideMuzzleFlash);
		}
		if (m_Audio != null && SoundFire != null)
		{
			m_Audio.pitch = Time.timeScale;
			m_Audio.PlayOneShot(SoundFire);
		}
	}

	void HideMuzzleFlash()
	{
		if (this != null)
		{
			MuzzleFlash.SetActive(false);
		}
	}

	protected static void AnnounceShot(Vector3 aPosition, float aSpread)
	{
		if (On_FireShot != null)
		{
			On_FireShot(aPosition);
		}
		if (On_FireShot2 != null)
		{
			On_FireShot2(aSpread);
		}
	}
}
