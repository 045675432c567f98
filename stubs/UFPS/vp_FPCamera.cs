// Stand-in for UFPS's vp_FPCamera (as modified by the project): the player's camera ("FPSCamera", a
// child of the player, with a Camera): looking (pitch on the camera, yaw on the player), field of view
// and zoom, the weapon camera, and the Rotation value.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class vp_FPCamera : MonoBehaviour
{
	public delegate void OnZoomStart();
	public static event OnZoomStart On_ZoomStarted;
	public static event OnZoomStart On_ZoomStopped;

	public float RenderingFieldOfView = 75f;
	public float RenderingZoomDamping = 0.5f;
	public float ZoomFieldOfView = 45f;
	public float MouseSensitivity = 1f;
	// Child object with the camera that draws the weapon; found by name when not set.
	public GameObject WeaponCamera;

	vp_FPPlayerEventHandler m_Player;
	Camera m_Camera;
	float m_Pitch;
	float m_Yaw;
	float m_FovBeforeZoom;
	Vector2 m_LookFrom;
	Vector2 m_LookTo;
	float m_LookTime;
	float m_LookDuration;

	void Awake()
	{
		m_Player = transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>();
		m_Camera = GetComponent<Camera>();
		if (WeaponCamera == null)
		{
			Transform lChild = transform.Find("WeaponCamera");
			WeaponCamera = lChild != null ? lChild.gameObject : null;
		}
		m_Yaw = transform.root.eulerAngles.y;
		Zoom();
	}

	void OnEnable()
	{
		m_Player.Register(this);
	}

	void OnDisable()
	{
		m_Player.Unregister(this);
	}

	// Applies RenderingFieldOfView to the camera.
	public void Zoom()
	{
		m_Camera.fieldOfView = RenderingFieldOfView;
	}

	public void setFieldOfView(float aFieldOfView)
	{
		RenderingFieldOfView = aFieldOfView;
		Zoom();
	}

	public float getFieldOfView()
	{
		return m_Camera.fieldOfView;
	}

	public void showWeaponCamera()
	{
		if (WeaponCamera != null)
		{
			WeaponCamera.SetActive(true);
		}
	}

	public void hideWeaponCamera()
	{
		if (WeaponCamera != null)
		{
			WeaponCamera.SetActive(false);
		}
	}

	public void updateMouseSensitivity(float aSensitivity)
	{
		MouseSensitivity = aSensitivity;
	}

	// Sets pitch (x) and yaw (y) in degrees; aStopZoom also ends a zoom.
	public void SetRotation(Vector2 aAngles, bool aStopZoom, bool aUnused)
	{
		if (aStopZoom)
		{
			m_Player.Zoom.Stop();
		}
		m_LookDuration = 0f;
		Apply(aAngles.x, aAngles.y);
	}

	// Turns to face aTarget over aSeconds.
	public void LookAt(Vector3 aTarget, float aSeconds)
	{
		Vector3 lDir = aTarget - transform.position;
		float lFlat = new Vector2(lDir.x, lDir.z).magnitude;
		m_LookFrom = new Vector2(m_Pitch, m_Yaw);
		m_LookTo = new Vector2(-Mathf.Atan2(lDir.y, lFlat) * Mathf.Rad2Deg, Mathf.Atan2(lDir.x, lDir.z) * Mathf.Rad2Deg);
		m_LookTime = 0f;
		m_LookDuration = Mathf.Max(aSeconds, 0.0001f);
	}

	// Looks around by aDelta (x turns right, y looks up), scaled by the sensitivity.
	public void Rotate(Vector2 aDelta)
	{
		if (aDelta != Vector2.zero)
		{
			m_LookDuration = 0f;
			Apply(m_Pitch - aDelta.y * MouseSensitivity, m_Yaw + aDelta.x * MouseSensitivity);
		}
	}

	void Update()
	{
		if (m_LookDuration > 0f)
		{
			m_LookTime += Time.deltaTime;
			float t = Mathf.Clamp01(m_LookTime / m_LookDuration);
			Apply(m_LookFrom.x + Angle(m_LookTo.x - m_LookFrom.x) * t, m_LookFrom.y + Angle(m_LookTo.y - m_LookFrom.y) * t);
			if (t >= 1f)
			{
				m_LookDuration = 0f;
			}
		}
	}

	// The same angle within -180..180 degrees.
	static float Angle(float aDegrees)
	{
		return ((aDegrees % 360f) + 540f) % 360f - 180f;
	}

	void Apply(float aPitch, float aYaw)
	{
		m_Pitch = Mathf.Clamp(Angle(aPitch), -89f, 89f);
		m_Yaw = aYaw;
		transform.localRotation = Quaternion.Euler(m_Pitch, 0f, 0f);
		transform.root.rotation = Quaternion.Euler(0f, m_Yaw, 0f);
	}

	protected virtual bool CanStart_Zoom()
	{
		return m_Player.CurrentWeaponWielded.Get() && !m_Player.Reload.Active;
	}

	protected virtual void OnStart_Zoom()
	{
		m_FovBeforeZoom = RenderingFieldOfView;
		setFieldOfView(ZoomFieldOfView);
		if (On_ZoomStarted != null)
		{
			On_ZoomStarted();
		}
	}

	protected virtual void OnStop_Zoom()
	{
		setFieldOfView(m_FovBeforeZoom);
		if (On_ZoomStopped != null)
		{
			On_ZoomStopped();
		}
	}

	protected virtual Vector2 OnValue_Rotation
	{
		get { return new Vector2(m_Pitch, m_Yaw); }
		set { m_LookDuration = 0f; Apply(value.x, value.y); }
	}
}
