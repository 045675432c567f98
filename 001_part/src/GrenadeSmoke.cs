/*
 * Runs a smoke grenade: after a 3 s fuse it plays the child smoke effect and the sound if enabled,
 * stops emission after timeToPause seconds, then fades the smoke's tint alpha before destroying
 * the object and its children.
 */
using UnityEngine;
using System.Collections;

public class GrenadeSmoke : MonoBehaviour, IGrenadeWorker {
	
	public ParticleSystem SmokeGrenadeParticles;
	public AudioSource SmokeGrenadeAudio;
	private ParticleSystem mSmokeParticules;
	private AudioSource mAudioParticules;
	public float timeToPause = 12.0f;
	public float fadingRefreshRate = 0.1f;
	
	void Start () {

		mSmokeParticules = (ParticleSystem)Instantiate(SmokeGrenadeParticles,transform.position,transform.rotation);
		mSmokeParticules.transform.parent = transform;
		mSmokeParticules.transform.localPosition = Vector3.zero;
		
		mAudioParticules = (AudioSource)Instantiate(SmokeGrenadeAudio,transform.position,transform.rotation);
		mAudioParticules.transform.parent = transform;
		mAudioParticules.transform.localPosition = Vector3.zero;
	}

	public void processGrenade() {
		StartCoroutine(internProcessGrenade());
	}

	IEnumerator internProcessGrenade() {

		yield return new WaitForSeconds(3.0f);

		mSmokeParticules.Play();
		if (GameManager.Manager.mConfig.mSFXSoundEnabled){
			mAudioParticules.Play();
		}
		
		yield return new WaitForSeconds(timeToPause);

		// Stop only halts emission, so particles already alive keep showing while the fade runs.
		mSmokeParticules.Stop();
		GameObject smokeObj = MyConfig.getChildGameObject(transform.gameObject, "WhiteSmoke_HD(Clone)");
		
		Renderer myRenderer = smokeObj.GetComponent<ParticleSystem>().GetComponent<Renderer>();
		// Alpha is taken as a byte and lowered by one every fadingRefreshRate seconds; starting
		// from 255 at the default 0.1 this takes 255 steps, about 25.5 s.
		Color32 color = (Color32)myRenderer.material.GetColor("_TintColor");
		while (color.a > 0) {
			color.a--;
			myRenderer.material.SetColor ("_TintColor", color);
			yield return new WaitForSeconds(fadingRefreshRate);
		}
		Destroy (gameObject);
	}
}
