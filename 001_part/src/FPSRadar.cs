using System.Collections.Generic;
using UnityEngine;

// The in-game radar, added to the player by MyUIGameLayoutForm and drawn where the layout's radar
// button stands: a dot for each soldier near the player, placed relative to the player's position and
// heading (ahead is up), and one for the wolf. A remote soldier shows while he is on radar
// (ThirdPersonSimpleAnimation.isPlayerRadarHidden: a shot keeps him there for a few seconds).
public class FPSRadar : MonoBehaviour
{
	private const float RADAR_SIZE 	= 128f;		// side, before the UI scale
	private const float DOT_SIZE 	= 8f;
	private const float RANGE 		= 50f;		// metres from the centre to the edge
	private const int RADAR_Z 		= 13;

	private UISprite mBackground;
	private List<UISprite> mDots = new List<UISprite>();
	private int mDotsShown;
	private bool mHidden;
	private bool mWolfAlwaysShown;

	void Awake()
	{
		float vSize = RADAR_SIZE * UI.UIScaleFactor;
		mBackground = UI.firstToolkit.addSprite("radar_bg.png", 0, 0, RADAR_Z);
		mBackground.setSize(vSize, vSize);
	}

	public bool hidden
	{
		get { return mHidden; }
		set
		{
			mHidden = value;
			mBackground.hidden = value;
		}
	}

	// Top-left corner, in the toolkit's coordinates (those of the radar layout button)
	public void setPosition(float aX, float aY)
	{
		mBackground.position = new Vector3(aX, aY, RADAR_Z);
	}

	public void updateWidgetsAlpha(bool aDecrease)
	{
		if (aDecrease)
		{
			mBackground.decreaseAlpha(MyUIForm.ALPHA_STEP);
		}
		else
		{
			mBackground.increaseAlpha(MyUIForm.ALPHA_STEP);
		}
	}

	public void setWidgetsAlpha(float aPercentage)
	{
		mBackground.setAlpha(aPercentage);
	}

	// The wolf shows while nobody holds it, or always with aAlwaysShown
	public void refreshWolfState(bool aAlwaysShown)
	{
		mWolfAlwaysShown = aAlwaysShown;
	}

	public void destroy()
	{
		foreach (UISprite vDot in mDots)
		{
			vDot.destroy();
		}
		mDots.Clear();
		mBackground.destroy();
		mBackground = null;
	}

	void LateUpdate()
	{
		if (mBackground == null)
		{
			return;
		}

		mDotsShown = 0;
		if (!mHidden)
		{
			bool vMatch = GameManager.Manager.IsMPGameRunning();
			foreach (ThirdPersonSimpleAnimation vSoldier in FindObjectsOfType<ThirdPersonSimpleAnimation>())
			{
				if (vSoldier.gameObject != gameObject && !vSoldier.isDead() && !vSoldier.isSpectating() && !(vMatch && vSoldier.isPlayerRadarHidden()))
				{
					showDot(vSoldier.transform.position, Color.red);
				}
			}
			foreach (SoldierAI vSoldier in FindObjectsOfType<SoldierAI>())
			{
				showDot(vSoldier.transform.position, Color.red);
			}
			foreach (SoldierSmartAI vSoldier in FindObjectsOfType<SoldierSmartAI>())
			{
				showDot(vSoldier.transform.position, Color.red);
			}
			if (mWolfAlwaysShown || !GameManager.Manager.WolfGrabbed)
			{
				foreach (AnimalAI vWolf in FindObjectsOfType<AnimalAI>())
				{
					showDot(vWolf.transform.position, Color.yellow);
				}
			}
		}

		for (int i = mDotsShown; i < mDots.Count; i++)
		{
			mDots[i].hidden = true;
		}
	}

	// A dot for what stands at aPosition, if it is within range
	private void showDot(Vector3 aPosition, Color aColor)
	{
		Vector3 vOffset = Quaternion.Inverse(transform.rotation) * (aPosition - transform.position);
		Vector2 vFlat = new Vector2(vOffset.x, vOffset.z);
		if (vFlat.magnitude > RANGE)
		{
			return;
		}

		if (mDotsShown == mDots.Count)
		{
			UISprite vNew = UI.firstToolkit.addSprite("radar_dot.png", 0, 0, RADAR_Z - 1);
			vNew.setSize(DOT_SIZE * UI.UIScaleFactor, DOT_SIZE * UI.UIScaleFactor);
			vNew.centerize();
			mDots.Add(vNew);
		}

		// The toolkit's y grows upward, as ahead does on the radar
		float vRadius = mBackground.width / 2f;
		Vector3 vCentre = mBackground.position + new Vector3(vRadius, -vRadius, 0f);
		UISprite vDot = mDots[mDotsShown++];
		vDot.position = new Vector3(vCentre.x + vFlat.x / RANGE * vRadius, vCentre.y + vFlat.y / RANGE * vRadius, RADAR_Z - 1);
		vDot.color = new Color(aColor.r, aColor.g, aColor.b, mBackground.getAlpha());
		vDot.hidden = false;
	}
}
