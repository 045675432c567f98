/*
 * Plays one randomly picked clip from the assigned audio sources each time this object collides,
 * if sound effects are enabled.
 */
using UnityEngine;

public class GrenadeCollisionSound : MonoBehaviour {


    public AudioSource[] GrenadeCollisionAudio;

    void OnCollisionEnter(Collision col)
    {
     
        // The array must not be empty.
        int soundIndex = Random.Range(0, GrenadeCollisionAudio.Length);
        if (GameManager.Manager.mConfig.mSFXSoundEnabled)
        {
            GrenadeCollisionAudio[soundIndex].Play();
        }


    }
}
