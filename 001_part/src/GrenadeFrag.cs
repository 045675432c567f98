/*
 * Drives a fragmentation grenade from trigger to removal: Start creates child copies of the
 * explosion particles, light and audio at the grenade's position, and processGrenade then runs a
 * timed sequence that plays them, hides the grenade mesh and fades the light. One frame after the
 * blast, a sphere query finds characters within Radius, checks line of sight back to the grenade
 * and routes falloff-scaled damage through events or matchmaking, depending on game mode and
 * ownership. The object and its children are destroyed about nine seconds after processGrenade is
 * called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

// This script will add explosive force AND damage caused by grenade to all agents around
public class GrenadeFrag : MonoBehaviour, IGrenadeWorker {
	
	public ParticleSystem GrenadeVideoParticles;
	public ParticleSystem GrenadeSmokeParticles;
	public ParticleSystem GrenadeSparkParticles;
	public Light GrenadeExplodeLight;
	public AudioSource GrenadeExplodeAudio;
	
	private ParticleSystem mVideoParticules;
	private ParticleSystem mSmokeParticules;
	private ParticleSystem mSparkParticules;
	private Light mLightParticules;
	private AudioSource mAudioParticules;
	
	/// <summary>
	/// Name of the thrower; in a multiplayer game only the client whose PlayerName equals it
	/// applies damage, and an empty value makes every client skip damage.
	/// </summary>
	public string PlayerOwner;
	public float Radius = 15.0f;
	public float Force = 1000.0f;
	public float UpForce = 10.0f;
	public float Damage = 10.0f;
	public float CameraShake = 1.0f;
	
	/// <summary>
	/// Subscribers receive the collider that was hit, Force adjusted for time scale, Radius, the
	/// blast centre and the integer damage.
	/// </summary>
	public delegate void OnDamageGrenadeEvent(Collider hit, float force, float radius, Vector3 pos, int damage);
	public static event OnDamageGrenadeEvent On_Damage_Grenade;
	
	void Start () {
		
		mVideoParticules = (ParticleSystem)Instantiate(GrenadeVideoParticles,transform.position,transform.rotation);
		mVideoParticules.transform.parent = transform;
		mVideoParticules.transform.localPosition = Vector3.zero;
		
		mSmokeParticules = (ParticleSystem)Instantiate(GrenadeSmokeParticles,transform.position,transform.rotation); 
		mSmokeParticules.transform.parent = transform;
		mSmokeParticules.transform.localPosition = Vector3.zero;
		
		mSparkParticules = (ParticleSystem)Instantiate(GrenadeSparkParticles,transform.position,transform.rotation);  
		mSparkParticules.transform.parent = transform;
		mSparkParticules.transform.localPosition = Vector3.zero;
		
		mLightParticules = (Light)Instantiate(GrenadeExplodeLight,transform.position,transform.rotation);  
		mLightParticules.transform.parent = transform;
		mLightParticules.transform.localPosition = Vector3.zero;
		
		mAudioParticules = (AudioSource)Instantiate(GrenadeExplodeAudio,transform.position,transform.rotation);  
		mAudioParticules.transform.parent = transform;
		mAudioParticules.transform.localPosition = Vector3.zero;
	}

	public void processGrenade() {
		StartCoroutine(internProcessGrenade());
	}

	IEnumerator internProcessGrenade() {

		// Fuse delay; the child effects created in Start are only used after it.
		yield return new WaitForSeconds(4.0f);
		
		mVideoParticules.Play();
		mSmokeParticules.Play();
		mSparkParticules.Play();
		
		if (GameManager.Manager.mConfig.mSFXSoundEnabled){
			mAudioParticules.Play();
		}
		
		// Only the mesh is hidden; the object stays alive so its child particles, light and audio
		// keep running until Destroy.
		gameObject.GetComponent<Renderer>().enabled = false;
		
		StartCoroutine(generateDamage());
		
		// Fades the light linearly from 5 to 0 over timerMax seconds of frame time, e.g. intensity
		// 2.5 after 0.5 s; the last frame can carry the timer slightly past 1.
		float holderTimer= 0f;
		float timerMax = 1f;
		while (holderTimer < timerMax)
		{
			holderTimer += Time.deltaTime;
			mLightParticules.intensity = Mathf.Lerp(5.0f, 0.0f, holderTimer / timerMax);
			yield return null;
		}
		
		yield return new WaitForSeconds(4.0f);
		Destroy (gameObject);
	}

	/// <summary>
	/// Casts from the target back to the grenade and reports a hit only when the first collider met
	/// belongs to an object whose root has the spawned frag grenade's name, so a wall or body in
	/// between blocks the damage.
	/// </summary>
	private bool isFragReallyHittingObject(Vector3 aTarget) {
		
		RaycastHit hit;
		if (Physics.Linecast(aTarget, transform.position, out hit, -1811939349) &&
			hit.collider.transform.root.name.Equals("Grenade_Frag_HD(Clone)")){
			return true;
		}
		return false;
	}

	IEnumerator generateDamage() {
		
		yield return null;
		Dictionary<string, GameObject> aliveObjectDamaged = new Dictionary<string, GameObject>();
		Transform myTransform = transform;            
		// The candidate colliders are filtered below to those whose root carries a
		// CharacterController and is not named wolf.
		Collider[] colliders = Physics.OverlapSphere(myTransform.position, Radius, -738197525);
		foreach (Collider hit in colliders) {
			if (hit != GetComponent<Collider>()) {
				CharacterController player = hit.transform.root.GetComponent<CharacterController>();
				if (player != null && !hit.transform.root.transform.name.Equals("wolf") && !hit.transform.root.transform.name.Equals("wolf(Clone)")) {
					// 1 at the centre and 0 at Radius.
					// With Radius 15, a collider 6 m away gives 0.6, so hitDamage is 120.
					float falloff = 1 - (Vector3.Distance(myTransform.position, hit.transform.position) / Radius);
					if (isFragReallyHittingObject(hit.transform.position)) {
						string soldierName = hit.transform.root.transform.name;
						AnimalAI animalAI = player.gameObject.GetComponent<AnimalAI>();
						SoldierSmartAI aiScript = player.gameObject.GetComponent<SoldierSmartAI>();
						ThirdPersonSimpleAnimation soldierScript = player.gameObject.GetComponent<ThirdPersonSimpleAnimation>();
						
						// Picks an identity in the order AnimalAI name, AI soldier name, player
						// name, then root object name, so several colliders of one character share
						// a key.
						if (animalAI != null && !string.IsNullOrEmpty(animalAI.AIname)) {
							soldierName = animalAI.AIname;
						} else if (aiScript != null && !string.IsNullOrEmpty(aiScript.CPUName)) {
							soldierName = aiScript.CPUName;
						} else if (soldierScript != null && !string.IsNullOrEmpty(soldierScript.playerName)) {
							soldierName = soldierScript.playerName;
						}
						
						// A character already damaged through an earlier collider in this blast is
						// skipped, so each one takes damage once.
						if (aliveObjectDamaged.ContainsKey(soldierName)) {
							continue;
						}

						GameManager.debugLog("generateDamage(): hit collider --> " + soldierName + ", collider name --> " + hit.name);
						
						// The cast truncates toward zero, so a falloff of 0.999 yields 199, not
						// 200.
						int hitDamage = (int)(200f * falloff);
						// In multiplayer only the owner's client reports damage: the local player
						// (root AdvancedPlayer) through matchmaking as an explosion, other
						// characters through On_Damage_Grenade.
						if (GameManager.Manager.IsMPGameRunning()){
							if (!string.IsNullOrEmpty(PlayerOwner) && PlayerOwner.Equals(GameManager.Manager.PlayerName)) {
								if (hit.transform.root.transform.name.Equals("AdvancedPlayer")) {
									GameManager.Manager.matchmaking.onEnemyDamaged(GameManager.Manager.PlayerName, hitDamage, false, false, GameManager.MULTIPLAYER_WEAPONS.EXPLOSION, myTransform.position, hit.transform.position);
								} else if (On_Damage_Grenade != null) {
									// Force is divided by timeScale, so at timeScale 0.5 a Force
									// of 1000 is passed on as 2000.
									On_Damage_Grenade(hit, Force/Time.timeScale, Radius, myTransform.position, hitDamage);
								}
							} else {
								GameManager.debugLog("generateDamage(): IGNORING grenade damaging, not the grenade owner! --> " + PlayerOwner);
							}
						} else if (hit.transform.root.transform.name.Equals("AdvancedPlayer")) {
							if (GameManager.On_MP_Player_Damaged != null) {
								GameManager.On_MP_Player_Damaged(hitDamage, myTransform.position);
							}
						} else if (On_Damage_Grenade != null) {
							On_Damage_Grenade(hit, Force/Time.timeScale, Radius, myTransform.position, hitDamage);
						}
						
						aliveObjectDamaged.Add(soldierName, hit.transform.root.gameObject);
					} else {
						if (hit.transform.root.transform.name.Equals("AdvancedPlayer")) {
							if (GameManager.On_Player_Shockwave != null) {
								GameManager.On_Player_Shockwave(falloff, myTransform.position);
							}
						}
					}
				}
			}
		}
	}
}
