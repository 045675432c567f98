// Stand-in for UFPS's vp_FPInput (as modified by the project), part 1: on the player, it turns the
// move and look axes (and, in part 2, the touches and the HUD's buttons) into the player's motion,
// looking and Walk / WalkBack / StrafeLeft / StrafeRight activities, while gameplay input is allowed;
// it also owns the SlomoActive value (slow motion through the time scale, told as it switches).
using UnityEngine;

[RequireComponent(typeof(vp_FPController))]
public partial class vp_FPInput : MonoBehaviour
{
	public float SlomoTimeScale = 0.4f;
	// Degrees turned per unit of look input, at sensitivity 1.
	public float LookDegrees = 5f;

	vp_FPPlayerEventHandler m_Player;
	vp_FPController m_Controller;
	vp_FPCamera m_Camera;
	bool m_Slomo;

	partial void HookHud(bool aOn);
	partial void ReadTouches(ref Vector2 aMove, ref Vector2 aLook);

	void Awake()
	{
		m_Player = GetComponent<vp_FPPlayerEventHandler>();
		m_Controller = GetComponent<vp_FPController>();
		m_Camera = GetComponentInChildren<vp_FPCamera>();
	}

	void OnEnable()
	{
		m_Player.Register(this);
		HookHud(true);
	}

	void OnDisable()
	{
		m_Player.Unregister(this);
		HookHud(false);
	}

	// PauseGame is not part of it: the tutorial leaves it set (its buttons start inactive) while it
	// lets the player move; the pause menu and the layout editor turn AllowGameplayInput off.
	bool InputAllowed
	{
		get { return m_Player.AllowGameplayInput.Get() && !m_Player.Dead.Active; }
	}

	void Update()
	{
		Vector2 lMove = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		Vector2 lLook = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
		ReadTouches(ref lMove, ref lLook);
		if (!InputAllowed)
		{
			lMove = Vector2.zero;
			lLook = Vector2.zero;
		}
		// Automatic run (the Controls' run mode without the button): the move touch pushed forward
		// beyond the joystick's radius.
		if (!GameManager.Manager.mConfig.mRunWithButton)
		{
			Follow(m_Player.Run, lMove.y > 1f);
		}
		if (lMove.magnitude > 1f)
		{
			lMove /= lMove.magnitude;
		}
		m_Controller.MoveInput = lMove;
		// The Controls' aim sensitivity and the Game settings' Invert Y
		m_Camera.updateMouseSensitivity(GameManager.Manager.mConfig.mAimSensitivity);
		if (GameManager.Manager.mConfig.mInverseY)
		{
			lLook.y = -lLook.y;
		}
		m_Camera.Rotate(lLook * LookDegrees);
		Follow(m_Player.Walk, lMove.y > 0.1f);
		Follow(m_Player.WalkBack, lMove.y < -0.1f);
		Follow(m_Player.StrafeLeft, lMove.x < -0.1f);
		Follow(m_Player.StrafeRight, lMove.x > 0.1f);
	}

	static void Follow(vp_Activity aActivity, bool aOn)
	{
		if (aOn && !aActivity.Active)
		{
			aActivity.TryStart();
		}
		else if (!aOn)
		{
			aActivity.Stop();
		}
	}

	protected virtual bool OnValue_SlomoActive
	{
		get { return m_Slomo; }
		set
		{
			bool lChanged = m_Slomo != value;
			m_Slomo = value;
			Time.timeScale = value ? SlomoTimeScale : 1f;
			if (lChanged && GameManager.On_MP_SlomoMode_Changed != null)
			{
				GameManager.On_MP_SlomoMode_Changed(value);
			}
		}
	}
}
