// Stand-in for UFPS's vp_DamageHandler (as modified by the project): health of anything that can be
// shot, death and respawn. The player's own handler (vp_PlayerDamageHandler) derives from it.
using UnityEngine;

public class vp_DamageHandler : MonoBehaviour
{
	public int MaxHealth = 100;
	public GameObject DeathEffect;
	public bool Respawns = true;
	public float MinRespawnTime = 3f;
	public float MaxRespawnTime = 3f;
	public AudioClip RespawnSound;
	public bool mBleedRecoveryRequested;

	protected AudioSource m_Audio;
	int m_Health;

	protected virtual void Awake()
	{
		m_Audio = GetComponent<AudioSource>();
		m_Health = MaxHealth;
	}

	public int getHReyalp()
	{
		return m_Health;
	}

	public void setHReyalp(int aHealth)
	{
		m_Health = aHealth;
	}

	// Takes damage (negative heals, up to MaxHealth); dies when health reaches zero.
	public virtual void Damage(int aDamage, Vector3 aSource)
	{
		if (!enabled || !vp_Utility.IsActive(gameObject) || m_Health <= 0)
		{
			return;
		}
		m_Health = Mathf.Clamp(m_Health - aDamage, 0, Mathf.Max(MaxHealth, m_Health));
		if (m_Health == 0)
		{
			Die();
		}
	}

	public virtual void Die()
	{
		if (DeathEffect != null)
		{
			Instantiate(DeathEffect, transform.position, transform.rotation);
		}
		vp_Utility.Activate(gameObject, false);
		if (Respawns)
		{
			vp_Timer.In(Random.Range(MinRespawnTime, MaxRespawnTime), Respawn);
		}
	}

	protected virtual void Respawn()
	{
		if (this == null)
		{
			return;
		}
		Reactivate();
	}

	protected virtual void Reset()
	{
		m_Health = MaxHealth;
	}

	protected virtual void Reactivate()
	{
		Reset();
		vp_Utility.Activate(gameObject, true);
		if (m_Audio != null && RespawnSound != null)
		{
			m_Audio.PlayOneShot(RespawnSound);
		}
	}
}
