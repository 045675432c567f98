// Stand-in for UFPS's vp_FPInput (as modified by the project), part 2: the HUD's buttons (the static
// events of MyUIGameLayoutForm) become the player's activities, a touch that starts on the joystick's
// side of the screen moves the player and one on the other side looks around. Kept apart from part 1
// because it needs MyUIGameLayoutForm, MyConfig and EasyTouch's Gesture.
using System.Collections.Generic;
using UnityEngine;

public partial class vp_FPInput
{
	// The grenades weapon: pressing the throwable button takes it, releasing throws (its reload).
	public int ThrowableWeaponID = 31;
	// Seconds after the throw before the previous weapon comes back.
	public float ThrowRecoverTime = 1f;

	int m_WeaponBeforeThrow = -1;
	// Touches that started on the joystick's side, with the joystick's centre for each.
	readonly Dictionary<int, Vector2> m_MoveTouches = new Dictionary<int, Vector2>();
	// The look touch that fires, in the Controls' double tap fire mode.
	int m_FireTouch = -1;

	partial void HookHud(bool aOn)
	{
		if (aOn)
		{
			MyUIGameLayoutForm.On_FireDown += onFireDown;
			MyUIGameLayoutForm.On_FireUp += onFireUp;
			MyUIGameLayoutForm.On_AimDown += onAimDown;
			MyUIGameLayoutForm.On_AimUp += onAimUp;
			MyUIGameLayoutForm.On_ReloadDown += onReloadDown;
			MyUIGameLayoutForm.On_JumpDown += onJumpDown;
			MyUIGameLayoutForm.On_CrouchDown += onCrouchDown;
			MyUIGameLayoutForm.On_CrouchUp += onCrouchUp;
			MyUIGameLayoutForm.On_RunDown += onRunDown;
			MyUIGameLayoutForm.On_RunUp += onRunUp;
			MyUIGameLayoutForm.On_ThrowableDown += onThrowableDown;
			MyUIGameLayoutForm.On_ThrowableUp += onThrowableUp;
			MyUIGameLayoutForm.On_SlomoDown += onSlomoDown;
			MyUIGameLayoutForm.On_SlomoUp += onSlomoUp;
		}
		else
		{
			MyUIGameLayoutForm.On_FireDown -= onFireDown;
			MyUIGameLayoutForm.On_FireUp -= onFireUp;
			MyUIGameLayoutForm.On_AimDown -= onAimDown;
			MyUIGameLayoutForm.On_AimUp -= onAimUp;
			MyUIGameLayoutForm.On_ReloadDown -= onReloadDown;
			MyUIGameLayoutForm.On_JumpDown -= onJumpDown;
			MyUIGameLayoutForm.On_CrouchDown -= onCrouchDown;
			MyUIGameLayoutForm.On_CrouchUp -= onCrouchUp;
			MyUIGameLayoutForm.On_RunDown -= onRunDown;
			MyUIGameLayoutForm.On_RunUp -= onRunUp;
			MyUIGameLayoutForm.On_ThrowableDown -= onThrowableDown;
			MyUIGameLayoutForm.On_ThrowableUp -= onThrowableUp;
			MyUIGameLayoutForm.On_SlomoDown -= onSlomoDown;
			MyUIGameLayoutForm.On_SlomoUp -= onSlomoUp;
		}
	}

	void onFireDown(UIButton aSender)
	{
		if (InputAllowed)
		{
			m_Player.Attack.TryStart();
		}
	}

	void onFireUp(UIButton aSender)
	{
		m_Player.Attack.Stop();
	}

	void onAimDown(UIButton aSender)
	{
		if (InputAllowed)
		{
			m_Player.Zoom.TryStart();
		}
	}

	void onAimUp(UIButton aSender)
	{
		m_Player.Zoom.Stop();
	}

	void onReloadDown(UIButton aSender)
	{
		if (InputAllowed)
		{
			m_Player.Reload.TryStart();
		}
	}

	// A jump ends when the player lands, so the button's release does nothing.
	void onJumpDown(UIButton aSender)
	{
		if (InputAllowed)
		{
			m_Player.Jump.TryStart();
		}
	}

	void onCrouchDown(UIButton aSender)
	{
		if (InputAllowed)
		{
			m_Player.Crouch.TryStart();
		}
	}

	void onCrouchUp(UIButton aSender)
	{
		m_Player.Crouch.Stop();
	}

	void onRunDown(UIButton aSender)
	{
		if (InputAllowed)
		{
			m_Player.Run.TryStart();
		}
	}

	void onRunUp(UIButton aSender)
	{
		m_Player.Run.Stop();
	}

	void onThrowableDown(UIButton aSender)
	{
		if (InputAllowed && m_Player.Throwable.TryStart())
		{
			m_WeaponBeforeThrow = m_Player.CurrentWeaponID.Get();
			m_Player.SetWeapon.Argument = ThrowableWeaponID;
			m_Player.SetWeapon.Start();
		}
	}

	void onThrowableUp(UIButton aSender)
	{
		if (!m_Player.Throwable.Active)
		{
			return;
		}
		m_Player.Throwable.Stop();
		bool lThrown = m_Player.Reload.TryStart();
		// No grenade left after this one (or none for it): the HUD puts its button away.
		vp_FPWeapon lGrenades = GetComponentInChildren<vp_FPWeapon>();
		if (lGrenades != null && m_Player.GetItemCount.Send(lGrenades.ClipType) == "0" && GameManager.On_Grenade_Empty != null)
		{
			GameManager.On_Grenade_Empty();
		}
		if (!lThrown)
		{
			SwitchBackAfterThrow();
		}
	}

	protected virtual void OnStop_Reload()
	{
		if (m_WeaponBeforeThrow >= 0)
		{
			vp_Timer.In(ThrowRecoverTime, SwitchBackAfterThrow);
		}
	}

	void SwitchBackAfterThrow()
	{
		if (m_WeaponBeforeThrow >= 0 && m_Player.CurrentWeaponID.Get() == ThrowableWeaponID)
		{
			m_Player.SetWeapon.Argument = m_WeaponBeforeThrow;
			m_Player.SetWeapon.Start();
		}
		m_WeaponBeforeThrow = -1;
	}

	void onSlomoDown()
	{
		m_Player.SlomoActive.Set(true);
	}

	void onSlomoUp()
	{
		m_Player.SlomoActive.Set(false);
	}

	// Zone "m" is the joystick's (moving) half of the screen, "c" the other (looking) half.
	public bool isGestureInJoystickZone(string aZone, Gesture aGesture)
	{
		bool lMove = IsMoveSide(aGesture.position);
		return aZone == "m" ? lMove : !lMove;
	}

	bool IsMoveSide(Vector2 aPosition)
	{
		bool lJoystickLeft = GameManager.Manager.mConfig.mJoystickPosX < Screen.width / 2f;
		return (aPosition.x < Screen.width / 2f) == lJoystickLeft;
	}

	// A move touch pushes the player by how far it is from the joystick's centre, one joystick radius
	// being full speed. The static joystick stays at its place in the layout and takes only the touches
	// that start on it (none while the tutorial hides it); the floating one comes to where a touch on the
	// joystick's side starts off it; the dynamic one (no place of its own) always starts there. Any other
	// touch looks, turning by how far it moved this frame (a tenth per pixel); with neither fire button,
	// a double tap there fires while held.
	partial void ReadTouches(ref Vector2 aMove, ref Vector2 aLook)
	{
		MyConfig lConfig = GameManager.Manager.mConfig;
		float lRadius = lConfig.mJoystickZoneRadius > 0f ? lConfig.mJoystickZoneRadius : 100f;
		// Until the layout is saved, the joystick is at its default place, 5% in from the bottom left.
		Vector2 lCentre = lConfig.mJoystickZoneRadius > 0f ? new Vector2(lConfig.mJoystickPosX, lConfig.mJoystickPosY)
			: new Vector2(Screen.width * 0.05f + lRadius, Screen.height * 0.05f + lRadius);
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch lTouch = Input.GetTouch(i);
			bool lOnJoystick = (lTouch.position - lCentre).magnitude <= lRadius;
			if (lTouch.phase == TouchPhase.Began && (lConfig.mJoystickVisible ? lOnJoystick && !GameManager.Manager.HideStaticJoystick : IsMoveSide(lTouch.position)))
			{
				m_MoveTouches[lTouch.fingerId] = lOnJoystick && (lConfig.mJoystickVisible || lConfig.mJoystickStatic) ? lCentre : lTouch.position;
			}
			Vector2 lStart;
			if (m_MoveTouches.TryGetValue(lTouch.fingerId, out lStart))
			{
				aMove += (lTouch.position - lStart) / lRadius;
			}
			else
			{
				aLook += lTouch.deltaPosition * 0.1f;
				if (lTouch.phase == TouchPhase.Began && lTouch.tapCount > 1 && !lConfig.mFireWithButton && !lConfig.mFireWith2Buttons && InputAllowed)
				{
					m_FireTouch = lTouch.fingerId;
					m_Player.Attack.TryStart();
				}
			}
			if (lTouch.phase == TouchPhase.Ended || lTouch.phase == TouchPhase.Canceled)
			{
				m_MoveTouches.Remove(lTouch.fingerId);
				if (lTouch.fingerId == m_FireTouch)
				{
					m_FireTouch = -1;
					m_Player.Attack.Stop();
				}
			}
		}
	}
}
