using UnityEngine;

// Frame-rate meter on AppControler: counts the frames since resetFPSRate (MyUI samples it at start-up
// to tell a powerful device from a slow one).
public class FPSHUD : MonoBehaviour
{
	private int mFrames;
	private float mStartTime;

	void Update()
	{
		mFrames++;
	}

	public void resetFPSRate()
	{
		mFrames = 0;
		mStartTime = Time.realtimeSinceStartup;
	}

	// Frames per second since the last reset
	public int getCurrentFPSRate()
	{
		float vElapsed = Time.realtimeSinceStartup - mStartTime;
		return (vElapsed > 0f) ? Mathf.RoundToInt(mFrames / vElapsed) : 0;
	}
}
