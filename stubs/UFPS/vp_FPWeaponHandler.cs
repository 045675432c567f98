// Stand-in for UFPS's vp_FPWeaponHandler (as modified by the project), with the player's inventory:
// on the player, it wields one of the vp_FPWeapon children by id (SetWeapon; 0 holsters), keeps the
// item counts (clips, grenades, ...) and answers the current weapon's values and the ammo attempts. Each life
// (the end of the Dead activity) and each level start again with the start items and every weapon full.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(vp_FPPlayerEventHandler))]
public class vp_FPWeaponHandler : MonoBehaviour
{
	public delegate void OnWeaponEvent(int aWeaponID);
	public static event OnWeaponEvent On_SetWeapon;

	public float SwitchDuration = 0.2f;

	// The items the player starts with (the inspector's start inventory), by name.
	public Dictionary<string, int> StartItems = new Dictionary<string, int>();

	vp_FPPlayerEventHandler m_Player;
	vp_FPWeapon m_Current;
	readonly Dictionary<string, int> m_Items = new Dictionary<string, int>();

	void Awake()
	{
		m_Player = GetComponent<vp_FPPlayerEventHandler>();
	}

	void OnEnable()
	{
		m_Player.Register(this);
	}

	void OnDisable()
	{
		m_Player.Unregister(this);
	}

	void Start()
	{
		foreach (vp_FPWeapon w in GetComponentsInChildren<vp_FPWeapon>(true))
		{
			w.gameObject.SetActive(w == m_Current);
		}
	}

	protected virtual void OnStop_Dead()
	{
		ResetInventory();
	}

	void OnLevelWasLoaded(int aLevel)
	{
		ResetInventory();
	}

	// The start items again, every weapon full, and the HUD's throwable button back.
	void ResetInventory()
	{
		m_Items.Clear();
		foreach (KeyValuePair<string, int> i in StartItems)
		{
			m_Items[i.Key] = i.Value;
		}
		foreach (vp_FPWeapon w in GetComponentsInChildren<vp_FPWeapon>(true))
		{
			w.AmmoCount = w.MaxAmmo;
		}
		GameManager.Manager.ThrowableAmmoEmpty = false;
	}

	// The id is the number the weapon's name starts with, else its place among the weapons (from 1).
	int WeaponID(vp_FPWeapon aWeapon)
	{
		string lName = aWeapon.name;
		int lDigits = 0;
		while (lDigits < lName.Length && char.IsDigit(lName[lDigits]))
		{
			lDigits++;
		}
		if (lDigits > 0)
		{
			return int.Parse(lName.Substring(0, lDigits));
		}
		return System.Array.IndexOf(GetComponentsInChildren<vp_FPWeapon>(true), aWeapon) + 1;
	}

	vp_FPWeapon FindWeapon(int aID)
	{
		foreach (vp_FPWeapon w in GetComponentsInChildren<vp_FPWeapon>(true))
		{
			if (WeaponID(w) == aID)
			{
				return w;
			}
		}
		return null;
	}

	// By full name, or by the name without its id ("AssaultRifle" for "1AssaultRifle").
	vp_FPWeapon FindWeapon(string aName)
	{
		foreach (vp_FPWeapon w in GetComponentsInChildren<vp_FPWeapon>(true))
		{
			if (w.name == aName || w.name.TrimStart("0123456789".ToCharArray()) == aName)
			{
				return w;
			}
		}
		return null;
	}

	int Count(string aItem)
	{
		int lCount;
		m_Items.TryGetValue(aItem, out lCount);
		return lCount;
	}

	protected virtual bool CanStart_SetWeapon()
	{
		int lID = System.Convert.ToInt32(m_Player.SetWeapon.Argument);
		return lID == 0 || FindWeapon(lID) != null;
	}

	protected virtual void OnStart_SetWeapon()
	{
		int lID = System.Convert.ToInt32(m_Player.SetWeapon.Argument);
		m_Player.SetWeapon.AutoDuration = SwitchDuration;
		m_Player.Attack.Stop();
		m_Player.Zoom.Stop();
		m_Player.Reload.Stop();
		vp_FPWeapon lWeapon = lID == 0 ? null : FindWeapon(lID);
		if (m_Current != null && m_Current != lWeapon)
		{
			m_Current.gameObject.SetActive(false);
		}
		m_Current = lWeapon;
		if (m_Current != null)
		{
			m_Current.gameObject.SetActive(true);
		}
		if (On_SetWeapon != null)
		{
			On_SetWeapon(m_Current != null ? lID : 0);
		}
	}

	// The weapon is in hand: back to idle.
	protected virtual void OnStop_SetWeapon()
	{
		m_Player.ForceIdle.Send(m_Player.CurrentWeaponName.Get());
	}

	protected virtual string OnValue_CurrentWeaponName
	{
		get { return m_Current != null ? m_Current.name : ""; }
	}

	protected virtual int OnValue_CurrentWeaponID
	{
		get { return m_Current != null ? WeaponID(m_Current) : 0; }
	}

	protected virtual int OnValue_CurrentWeaponAmmoCount
	{
		get { return m_Current != null ? m_Current.AmmoCount : 0; }
	}

	protected virtual bool OnValue_CurrentWeaponWielded
	{
		get { return m_Current != null; }
	}

	// Takes a clip of the current weapon's type, unless the weapon is full or no clip is left.
	protected virtual bool OnAttempt_RemoveClip()
	{
		if (m_Current == null || (m_Current.MaxAmmo > 0 && m_Current.AmmoCount >= m_Current.MaxAmmo) || Count(m_Current.ClipType) <= 0)
		{
			return false;
		}
		m_Items[m_Current.ClipType] = Count(m_Current.ClipType) - 1;
		return true;
	}

	// Fills the named weapon.
	protected virtual bool OnAttempt_AddAmmo(string aWeaponName)
	{
		vp_FPWeapon lWeapon = FindWeapon(aWeaponName);
		if (lWeapon == null)
		{
			return false;
		}
		lWeapon.AmmoCount = lWeapon.MaxAmmo;
		return true;
	}

	protected virtual bool OnAttempt_DepleteAmmo()
	{
		if (m_Current == null || m_Current.AmmoCount <= 0)
		{
			return false;
		}
		m_Current.AmmoCount--;
		return true;
	}

	// A weapon's name gives that weapon, filled and wielded; any other name adds to the item's count.
	protected virtual bool OnAttempt_AddItem(string aName, int aAmount)
	{
		vp_FPWeapon lWeapon = FindWeapon(aName);
		if (lWeapon == null)
		{
			m_Items[aName] = Count(aName) + aAmount;
			return true;
		}
		lWeapon.AmmoCount = lWeapon.MaxAmmo;
		m_Player.SetWeapon.Argument = WeaponID(lWeapon);
		m_Player.SetWeapon.Start();
		return true;
	}

	protected virtual string OnMessage_GetItemCount(string aItem)
	{
		return Count(aItem).ToString();
	}
}
