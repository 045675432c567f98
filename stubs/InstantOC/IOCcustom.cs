// Stand-in for InstantOC's per-object component: nothing is culled here, so the object is seen unless a test or
// the host says otherwise.
using UnityEngine;

public class IOCcustom : MonoBehaviour
{
	public bool seen = true;

	public bool isSeen()
	{
		return seen;
	}
}
