/*
 * Destroys its GameObject through vp_Utility once TimeToDestroy seconds pass after Start.
 */
using UnityEngine;
using System.Collections;

public class AutoDestroy : MonoBehaviour
{

        public float TimeToDestroy = 1.0f;
	
	IEnumerator Start ()
	{
		yield return new WaitForSeconds (TimeToDestroy);
		vp_Utility.Destroy (gameObject);
	}
}
