using UnityEngine;

// The wolf: grabbed by the local soldier who touches it, carried by a soldier (as its child) in the wolf
// modes, and released when the carrier dies or leaves; the local player's bullets can kill it
public class AnimalAI : vp_DamageHandler
{
	public string AIname;

	void OnEnable()
	{
		GameManager.On_MP_Object_Update_Status += onObjectUpdateStatus;
	}

	void OnDisable()
	{
		GameManager.On_MP_Object_Update_Status -= onObjectUpdateStatus;
	}

	// Records who holds the wolf; a grabbed wolf goes with its carrier, a released one stays where it is
	public void releaseTheWolf(bool aGrabbed, string aPlayerName)
	{
		GameManager.debugLog("AnimalAI.releaseTheWolf(): " + aGrabbed + ", " + aPlayerName);
		GameManager.Manager.WolfGrabbed = aGrabbed;
		GameManager.Manager.PlayerWhoGrabbed = aGrabbed ? aPlayerName : "";
		GameObject vCarrier = !aGrabbed ? null : GameManager.Manager.IsLocalPlayer(aPlayerName) ? GameManager.Manager.mAppManager.Player : GameManager.Manager.getEnemyForPlayer(aPlayerName);
		if (vCarrier != null)
		{
			transform.position = vCarrier.transform.position;
		}
		transform.SetParent(vCarrier != null ? vCarrier.transform : null, true);

		if (GameManager.Manager.IsLocalPlayer(aPlayerName) && GameManager.On_Wolf_Grabbed != null)
		{
			GameManager.On_Wolf_Grabbed(aGrabbed);
		}
	}

	// Touched by the local soldier while nobody holds it
	void OnTriggerEnter(Collider aOther)
	{
		if (!GameManager.Manager.WolfGrabbed && aOther.gameObject == GameManager.Manager.mAppManager.Player)
		{
			releaseTheWolf(true, GameManager.Manager.PlayerName);
		}
	}

	// A rival's grab or release ("yp"), or the wolf killed by a rival ("yp_dead")
	void onObjectUpdateStatus(string aObjectName, string aPlayerName, bool aEnable)
	{
		if (aObjectName.Equals("yp"))
		{
			releaseTheWolf(aEnable, aPlayerName);
		}
		else if (aObjectName.Equals("yp_dead"))
		{
			base.Die();
		}
	}

	// Killed by the local player's bullets: every client learns who killed it
	public override void Die()
	{
		base.Die();
		GameManager.Manager.matchmaking.onWolfKilled();
	}
}
