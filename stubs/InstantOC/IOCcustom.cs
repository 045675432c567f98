// Stand-in for InstantOC's per-object component: nothing is culled here, so every object is seen.
using UnityEngine;

public class IOCcustom : MonoBehaviour
{
	public bool isSeen()
	{
		return true;
	}
}
