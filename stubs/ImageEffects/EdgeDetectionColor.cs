// Stand-in for the standard assets' EdgeDetectionColor image effect: a component that draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class EdgeDetectionColor : MonoBehaviour
	{
	}
}
