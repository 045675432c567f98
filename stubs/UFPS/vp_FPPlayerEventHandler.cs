// Stand-in for UFPS's vp_FPPlayerEventHandler: the player's activities, values, messages and attempts,
// which the player's components (and the HUD) bind to by method name through Register.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class vp_FPPlayerEventHandler : MonoBehaviour
{
	// Activities
	public vp_Activity Attack;
	public vp_Activity Zoom;
	public vp_Activity Reload;
	public vp_Activity Jump;
	public vp_Activity Crouch;
	public vp_Activity Run;
	public vp_Activity Dead;
	public vp_Activity Fly;
	public vp_Activity Walk;
	public vp_Activity WalkBack;
	public vp_Activity StrafeLeft;
	public vp_Activity StrafeRight;
	public vp_Activity BombPlanting;
	public vp_Activity Throwable;
	public vp_Activity SetWeapon;

	// Values
	public vp_Value<int> Health;
	public vp_Value<bool> SlomoActive;
	public vp_Value<bool> PauseGame;
	public vp_Value<bool> AllowGameplayInput;
	public vp_Value<bool> AllowJoystickInput;
	public vp_Value<bool> IsMFiControllerConnected;
	public vp_Value<bool> AimingShootableObject;
	public vp_Value<bool> AimingShootableOutOfRange;
	public vp_Value<string> CurrentWeaponName;
	public vp_Value<int> CurrentWeaponID;
	public vp_Value<int> CurrentWeaponAmmoCount;
	public vp_Value<float> CurrentWeaponReloadDuration;
	public vp_Value<bool> CurrentWeaponWielded;
	public vp_Value<Vector3> Position;
	public vp_Value<Vector2> Rotation;

	// Messages
	public vp_Message<string, string> GetItemCount;
	public vp_Message<string, string> ForceIdle;
	public vp_Message<float> BombShake;
	// How hard the player landed (the controller's landing speed over 10 m/s), as text.
	public vp_Message<string> FallImpact;
	public vp_Message Stop;

	// Attempts
	public vp_Attempt<string> AddAmmo;
	public vp_Attempt<string, int> AddItem;
	public vp_Attempt RemoveClip;
	public vp_Attempt DepleteAmmo;

	readonly List<vp_Event> m_Events = new List<vp_Event>();

	public vp_FPPlayerEventHandler()
	{
		// Each event field gets an event named after the field.
		foreach (FieldInfo f in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (typeof(vp_Event).IsAssignableFrom(f.FieldType))
			{
				vp_Event e = (vp_Event)System.Activator.CreateInstance(f.FieldType);
				e.Name = f.Name;
				f.SetValue(this, e);
				m_Events.Add(e);
			}
		}
		AllowGameplayInput.Set(true);
		// A reload lasts a second unless a reloader gives its own duration.
		Reload.AutoDuration = 1f;
	}

	// Binds aTarget's OnStart_X, OnStop_X, CanStart_X, OnValue_X, OnMessage_X and OnAttempt_X.
	public void Register(object aTarget)
	{
		foreach (vp_Event e in m_Events)
		{
			e.Bind(aTarget, true);
		}
	}

	public void Unregister(object aTarget)
	{
		foreach (vp_Event e in m_Events)
		{
			e.Bind(aTarget, false);
		}
	}

	// Turns a named state (a speed preset) on or off on the player's controllers; aRecursive reaches
	// the child objects, aIncludeDisabled the inactive ones too.
	public void SetState(string aState, bool aEnabled, bool aRecursive, bool aIncludeDisabled)
	{
		foreach (vp_FPController c in aRecursive ? GetComponentsInChildren<vp_FPController>(aIncludeDisabled) : GetComponents<vp_FPController>())
		{
			c.SetState(aState, aEnabled);
		}
	}

	void Update()
	{
		foreach (vp_Event e in m_Events)
		{
			e.Update();
		}
	}
}
