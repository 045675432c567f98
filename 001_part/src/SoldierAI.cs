using UnityEngine;

// A CPU enemy (the tutorial's dummies and sniper, the hunting level's soldiers): it takes the bullets' and the
// frags' damage and tells when it dies
public class SoldierAI : vp_DamageHandler
{
	public delegate void OnCPUEnemyDeadEvent(string aCpuName);
	public static event OnCPUEnemyDeadEvent On_CPU_Enemy_Dead;

	// An invincible soldier takes no damage
	public bool mInvicible;

	private bool mSniper;

	// A sniper turns to face the player, and is invincible until mInvicible is cleared
	public bool Sniper
	{
		get { return mSniper; }
		set
		{
			mSniper = value;
			mInvicible = value;
		}
	}

	void OnEnable()
	{
		GrenadeFrag.On_Damage_Grenade += onDamageGrenade;
	}

	void OnDisable()
	{
		GrenadeFrag.On_Damage_Grenade -= onDamageGrenade;
	}

	// A blast that reached this soldier
	private void onDamageGrenade(Collider aHit, float aForce, float aRadius, Vector3 aPosition, int aDamage)
	{
		if (aHit.transform.root == transform)
		{
			Damage(aDamage, aPosition);
		}
	}

	void Update()
	{
		if (mSniper)
		{
			Vector3 vTarget = GameManager.Manager.mAppManager.Player.transform.position;
			transform.LookAt(new Vector3(vTarget.x, transform.position.y, vTarget.z));
		}
	}

	public override void Damage(int aDamage, Vector3 aSource)
	{
		if (mInvicible)
		{
			return;
		}
		base.Damage(aDamage, aSource);
	}

	// Each death counts for the single player score (MyUISingleScoreDialog); loading a level resets it
	public override void Die()
	{
		base.Die();
		GameManager.debugLog("SoldierAI.Die(): " + name);
		GameManager.Manager.SinglePlayerNumberOfKill++;
		if (On_CPU_Enemy_Dead != null)
		{
			On_CPU_Enemy_Dead(name);
		}
	}
}
