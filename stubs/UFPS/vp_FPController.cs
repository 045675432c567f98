// Stand-in for UFPS's vp_FPController: moves the player (on the AdvancedPlayer object) by its input,
// faster when running, slower when crouching or zooming, with a plain jump; owns the Position value.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(vp_FPPlayerEventHandler))]
public class vp_FPController : MonoBehaviour
{
	public float MoveSpeed = 4f;
	public float RunFactor = 2f;
	public float CrouchFactor = 0.5f;
	public float ZoomFactor = 0.5f;
	public float JumpSpeed = 5f;
	public float Gravity = 15f;
	// Speed factor of each named state (see vp_FPPlayerEventHandler.SetState), e.g. "MegaSpeed".
	public Dictionary<string, float> StateSpeedFactors = new Dictionary<string, float>();
	public bool ZoomingInUse;
	// Set by the input each frame: x strafes right, y walks forward (length up to 1).
	public Vector2 MoveInput;

	vp_FPPlayerEventHandler m_Player;
	readonly HashSet<string> m_States = new HashSet<string>();
	bool m_Airborne;
	float m_VerticalSpeed;
	float m_GroundY;

	void Awake()
	{
		m_Player = GetComponent<vp_FPPlayerEventHandler>();
	}

	void OnEnable()
	{
		m_Player.Register(this);
	}

	// A frozen player ends any jump where he is.
	void OnDisable()
	{
		m_Airborne = false;
		m_Player.Jump.Stop();
		m_Player.Unregister(this);
	}

	public void SetState(string aState, bool aEnabled)
	{
		if (aEnabled)
		{
			m_States.Add(aState);
		}
		else
		{
			m_States.Remove(aState);
		}
	}

	void Update()
	{
		float lSpeed = MoveSpeed;
		if (m_Player.Run.Active)
		{
			lSpeed *= RunFactor;
		}
		if (m_Player.Crouch.Active)
		{
			lSpeed *= CrouchFactor;
		}
		if (ZoomingInUse)
		{
			lSpeed *= ZoomFactor;
		}
		foreach (string s in m_States)
		{
			float lFactor;
			if (StateSpeedFactors.TryGetValue(s, out lFactor))
			{
				lSpeed *= lFactor;
			}
		}
		Vector3 lMove = transform.right * MoveInput.x + transform.forward * MoveInput.y;
		Vector3 lPosition = transform.position + lMove * lSpeed * Time.deltaTime;
		if (m_Airborne)
		{
			m_VerticalSpeed -= Gravity * Time.deltaTime;
			lPosition.y += m_VerticalSpeed * Time.deltaTime;
			if (lPosition.y <= m_GroundY)
			{
				// Landed back at the height the jump started from.
				lPosition.y = m_GroundY;
				m_Airborne = false;
				m_Player.Jump.Stop();
				m_Player.FallImpact.Send((-m_VerticalSpeed / 10f).ToString());
			}
		}
		transform.position = lPosition;
	}

	protected virtual bool CanStart_Jump()
	{
		return !m_Airborne;
	}

	protected virtual void OnStart_Jump()
	{
		m_Airborne = true;
		m_VerticalSpeed = JumpSpeed;
		m_GroundY = transform.position.y;
	}

	protected virtual void OnStart_Zoom()
	{
		ZoomingInUse = true;
	}

	protected virtual void OnStop_Zoom()
	{
		ZoomingInUse = false;
	}

	// Stops all motion.
	protected virtual void OnMessage_Stop()
	{
		MoveInput = Vector2.zero;
		m_VerticalSpeed = 0f;
		if (m_Airborne)
		{
			m_Airborne = false;
			transform.position = new Vector3(transform.position.x, m_GroundY, transform.position.z);
			m_Player.Jump.Stop();
		}
	}

	protected virtual Vector3 OnValue_Position
	{
		get { return transform.position; }
		set { transform.position = value; m_Airborne = false; m_Player.Jump.Stop(); }
	}
}
