// Stand-in for InstantOC's camera component: occlusion culling and its distance levels; it culls nothing.
using UnityEngine;

public class IOCcam : MonoBehaviour
{
	public void ToggleIOC(bool enable)
	{
	}

	public void CreateClod()
	{
	}
}
