// Stand-in for InstantOC's camera component: keeps whether occlusion culling is on and whether its distance
// levels were created; it culls nothing.
using UnityEngine;

public class IOCcam : MonoBehaviour
{
	public bool iocEnabled = true;
	public bool clodCreated;

	public void ToggleIOC(bool enable)
	{
		iocEnabled = enable;
	}

	public void CreateClod()
	{
		clodCreated = true;
	}
}
