// Stand-in for UFPS's vp_Pickup (as modified by the project): an item lying in the level. When the
// local player comes within reach, it is given to him (AddItem: a weapon's name gives that weapon),
// announced through On_PickupItem, and the pickup is used up, coming back after RespawnDuration if set.
using UnityEngine;

public class vp_Pickup : MonoBehaviour
{
	public delegate void OnPickupEvent(string aInventoryName);
	public static event OnPickupEvent On_PickupItem;

	public string InventoryName = "";
	public int Amount = 1;
	public float PickupRadius = 1.5f;
	public float RespawnDuration;

	vp_FPPlayerEventHandler m_Player;

	void Update()
	{
		if (m_Player == null)
		{
			m_Player = (vp_FPPlayerEventHandler)FindObjectOfType(typeof(vp_FPPlayerEventHandler));
		}
		if (m_Player == null || m_Player.Dead.Active || Vector3.Distance(m_Player.transform.position, transform.position) > PickupRadius)
		{
			return;
		}
		m_Player.AddItem.Try(InventoryName, Amount);
		if (On_PickupItem != null)
		{
			On_PickupItem(InventoryName);
		}
		doDepleted();
	}

	// Used up: hidden, and back after RespawnDuration (if set).
	public void doDepleted()
	{
		gameObject.SetActive(false);
		if (RespawnDuration > 0f)
		{
			vp_Timer.In(RespawnDuration, Respawn);
		}
	}

	void Respawn()
	{
		if (this != null)
		{
			gameObject.SetActive(true);
		}
	}
}
