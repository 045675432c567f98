// Stand-in for UFPS's vp_Utility and vp_TimeUtility: small helpers over GameObjects, sounds and time.
using System.Collections.Generic;
using UnityEngine;

public static class vp_Utility
{
	public static void Activate(GameObject aObject, bool activate = true)
	{
		aObject.SetActive(activate);
	}

	public static bool IsActive(GameObject aObject)
	{
		return aObject.activeInHierarchy;
	}

	public static Object Instantiate(Object aOriginal, Vector3 aPosition, Quaternion aRotation)
	{
		return Object.Instantiate(aOriginal, aPosition, aRotation);
	}

	public static void Destroy(Object aObject)
	{
		Object.Destroy(aObject);
	}

	// Plays one of the clips, picked at random, at a random pitch between aPitch.x and aPitch.y.
	public static void PlayRandomSound(AudioSource aSource, List<AudioClip> aClips, Vector2 aPitch)
	{
		if (aClips.Count == 0)
		{
			return;
		}
		aSource.pitch = Random.Range(aPitch.x, aPitch.y);
		aSource.PlayOneShot(aClips[Random.Range(0, aClips.Count)]);
	}
}

public static class vp_TimeUtility
{
	// Moves the time scale one step (aStep) toward aTarget; called each frame, it fades.
	public static void FadeTimeScale(float aTarget, float aStep)
	{
		Time.timeScale += Mathf.Clamp(aTarget - Time.timeScale, -aStep, aStep);
	}
}
