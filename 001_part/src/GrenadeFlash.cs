using UnityEngine;
using System.Collections;

/// <summary>
/// Flashbang: after a 4 s fuse it flashes, and if the local player is close enough and in sight, it
/// draws a full-screen overlay and blocks attacks for 3 s.
/// </summary>
public class GrenadeFlash : MonoBehaviour, IGrenadeWorker {

	public ParticleSystem GrenadeSparkParticles;
	private ParticleSystem mSparkParticules;
	
	public Texture2D FlashTexture;
	public AudioSource GrenadeFlashAudio;
	private AudioSource mAudioFlash;
	private bool newFlash = false;
	private bool flashbangFlash = false;
	float fadeSpeed = 0.02f;
	int drawDepth = -1000;
	float alpha = 1.0f;
	int fadeDir = -1;	
	
	void Start () {
		
		mAudioFlash = (AudioSource)Instantiate(GrenadeFlashAudio,transform.position,transform.rotation);
		mAudioFlash.transform.parent = transform;
		mAudioFlash.transform.localPosition = Vector3.zero;
		
		mSparkParticules = (ParticleSystem)Instantiate(GrenadeSparkParticles,transform.position,transform.rotation);
		mSparkParticules.transform.parent = transform;
		mSparkParticules.transform.localPosition = Vector3.zero;
	}

	public void processGrenade() {
		StartCoroutine(internProcessGrenade());
	}

	IEnumerator internProcessGrenade() {

		yield return new WaitForSeconds(4.0f);
		
		if (GameManager.Manager.mConfig.mSFXSoundEnabled){
			mAudioFlash.Play();
		}		
		mSparkParticules.Play();
		newFlash = true;
		
		yield return new WaitForSeconds(0.2f);
		
		newFlash = false;
		
		Vector3 camPos = new Vector3(GameManager.Manager.mAppManager.Camera.transform.position.x, GameManager.Manager.mAppManager.Camera.transform.position.y, GameManager.Manager.mAppManager.Camera.transform.position.z);
		// The sight line starts 0.75 below the camera, not at the camera itself.
		camPos.y = camPos.y - 0.75f;
		RaycastHit hit;
		// The flash counts only if the first collider on the line belongs to this clone. Anything
		// in between blocks it, and the test depends on the root keeping the name
		// "Grenade_Flashbang_HD(Clone)".
		if (Physics.Linecast(camPos, transform.position, out hit, -1811939349) &&
			 hit.collider.transform.root.name.Equals("Grenade_Flashbang_HD(Clone)")){
			
			float distance = Vector3.Distance(camPos, transform.position);
			Camera aCamera = GameManager.Manager.mAppManager.PlayerCamera.GetComponent<Camera>();
			// Within 5 m the flash blinds whatever the facing. From 5 to 15 m it blinds only if
			// the grenade is in the player camera's view.
			if (distance <= 5.0f) {
				GameManager.debugLog("Flash soo close --> " + distance);
                flashbangFlash = true;
				GameManager.Manager.mAppManager.PlayerEventHandler.Attack.Disallow(3.0f);
			} else if (distance <= 15.0f && MyConfig.isVisibleToCamera(aCamera, transform.position)) {
				GameManager.debugLog("Flash at range and looking at it --> " + distance);
				flashbangFlash = true;
				GameManager.Manager.mAppManager.PlayerEventHandler.Attack.Disallow(3.0f);
			}
		}
		
		// Only the mesh is hidden, because the object must stay alive for OnGUI to keep drawing
		// the overlay.
		gameObject.GetComponent<Renderer>().enabled = false;
		// The overlay lasts 9 s, and the object is removed 3 s after that.
		yield return new WaitForSeconds(9.0f);
		flashbangFlash = false;
		alpha = 1.0f;
		yield return new WaitForSeconds(3.0f);
		
		Destroy (gameObject);
	}

	void OnGUI() {
		
		if (flashbangFlash) {
			// fade the GUI in or out
			alpha += fadeDir*(fadeSpeed*Time.deltaTime);
			
			// force (clamp) the number to between 0 and 1 because GUI.color
			// uses alpha values between 0 and 1
			alpha = Mathf.Clamp01(alpha);
			
			// set the color of our GUI (in this case our texture)
			// all color values remain the same & the 'alpha' is set to
			// the alpha variable
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha); 
			
			// make sure that all subsequently drawn GUI elements are behind this one
			GUI.depth = drawDepth;
			
			// draw our texture (the semi-transparent texture) to cover the entire
			// screen area and thus make it appear to fade in or out
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), FlashTexture);
			
			if (newFlash) {
				alpha = 1.0f;
			}
		}
	}
}
