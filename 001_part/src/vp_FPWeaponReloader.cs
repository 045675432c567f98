/*
 * Drives a weapon's reload through the player event handler: CanStart_Reload decides whether a
 * reload may begin and tops up ammo, OnStart_Reload sizes ReloadDuration from the reload clips,
 * and the PlayReloadAnimation coroutine plays the clips and timed sounds. mAmmoToReload is set in
 * CanStart_Reload and then spent by the coroutine, one round per loop pass. When a GrenadeManager
 * sits on the same object, the grenade type picks the clip, and the coroutine ends by throwing the
 * grenade instead of reloading a magazine.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(vp_FPWeapon))]
public class vp_FPWeaponReloader : MonoBehaviour
{

	public float AnimationSpeed = 1.0f;
	/// <summary>
	/// Overwritten in Start and OnStart_Reload with clip length divided by AnimationSpeed; for
	/// example, a 2 s clip at speed 2 gives 1 s.
	/// </summary>
	public float ReloadDuration = 1.0f;

	protected vp_FPWeapon m_Weapon = null;
	protected vp_FPPlayerEventHandler m_Player = null;
	protected AudioSource m_Audio = null;

	public AudioClip PreEjectReload1;
	public AudioClip PreEjectReload2;
	public AudioClip EjectReload;
	public AudioClip InjectReload;
	public AudioClip TapReload;
	public AudioClip LockReload;

	public AnimationClip AnimationIdle;
	public AnimationClip AnimationReload;
	public AnimationClip AnimationReloadPost;
	public AnimationClip AnimationReloadPre;

	public AnimationClip AnimationIdle1;
	public AnimationClip AnimationReload1;

	public AnimationClip AnimationIdle2;
	public AnimationClip AnimationReload2;

	public float AnimationSoundPreEject1Delay = 0f;
	public float AnimationSoundPreEject2Delay = 0f;
	public float AnimationSoundEjectDelay = 0f;
	public float AnimationSoundInjectDelay = 0f;
	public float AnimationSoundTapDelay = 0f;
	public float AnimationSoundLockDelay = 0f;

	private GrenadeManager mGrenadeManager;
	/// <summary>
	/// Rounds added by the last successful CanStart_Reload, taken as the ammo count after AddAmmo
	/// minus the count before it.
	/// </summary>
	private int mAmmoToReload = 0;
	private int mAmmoTotal = 0;

	protected virtual void Awake ()
	{
		m_Audio = GetComponent<AudioSource> ();
		// Searches from the root so the handler is found even when it lives on a parent of the
		// weapon.
		m_Player = (vp_FPPlayerEventHandler)transform.root.GetComponentInChildren (typeof(vp_FPPlayerEventHandler));
	}

	protected virtual void Start ()
	{
		m_Weapon = transform.GetComponent<vp_FPWeapon> ();
		mGrenadeManager = transform.GetComponent<GrenadeManager> ();
		if (AnimationReload != null && m_Weapon != null && m_Weapon.WeaponModel != null) {
			m_Weapon.WeaponModel.GetComponent<Animation> () [AnimationReload.name].speed = AnimationSpeed;
			ReloadDuration = AnimationReload.length / AnimationSpeed;
		}
	}

	protected virtual void OnEnable ()
	{
		if (m_Player != null) {
			// Registering binds the CanStart_, OnStart_, OnMessage_ and OnValue_ members below to
			// the player's events.
			m_Player.Register (this);
		}
	}

	protected virtual void OnDisable ()
	{
		if (m_Player != null) {
			m_Player.Unregister (this);
		}
	}

	/// <summary>
	/// Returns false while a throwable is active, while no weapon is wielded, or when the clip
	/// can't be removed. The knife is exempt from that last check, and the bomb and grenades are
	/// also spared the idle crossfade.
	/// </summary>
	protected virtual bool CanStart_Reload ()
	{
		if (m_Player.Throwable.Active) {
			return false;
		}
		if (!m_Player.CurrentWeaponWielded.Get ()) {
			return false;
		}

		mAmmoToReload = m_Player.CurrentWeaponAmmoCount.Get ();
		GameManager.debugLog ("CanStart_Reload(): mAmmoToReload --> " + mAmmoToReload);

		string currentWeaponName = (m_Player.CurrentWeaponName.Get ());
		if (string.IsNullOrEmpty (currentWeaponName))
			return false;

		// For the knife, the RemoveClip attempt still runs, but its failure is ignored.
		if (! m_Player.RemoveClip.Try () && !currentWeaponName.Equals ("25KnifeKabar")) {
			if (!currentWeaponName.Equals ("30BombPlanting") && !currentWeaponName.Equals ("31Grenades")) {
				m_Weapon.WeaponModel.GetComponent<Animation> ().CrossFade (m_Weapon.AnimationAmbient [0].name);
			}
			return false;
		}

		// Ammo is added only for ordinary firearms, so for the bomb, grenades and knife the
		// difference worked out below comes out as zero.
		if (!currentWeaponName.Equals ("30BombPlanting") && !currentWeaponName.Equals ("31Grenades") && !currentWeaponName.Equals ("25KnifeKabar")) {
			m_Player.AddAmmo.Try (currentWeaponName);
		}

		mAmmoTotal = m_Player.CurrentWeaponAmmoCount.Get ();
		// If the count was 2 before AddAmmo and 8 after, mAmmoToReload becomes 6.
		mAmmoToReload = mAmmoTotal - mAmmoToReload;

		GameManager.debugLog ("CanStart_Reload(): mAmmoTotal --> " + mAmmoTotal);
		return true;
	}

	protected virtual void OnStart_Reload ()
	{
		m_Player.Zoom.Stop (0f);

		// While a respawn is flagged the reload event starts, but no animation plays;
		// OnMessage_ForceIdle clears these flags.
		if (GameManager.Manager.PlayerRespawning || GameManager.Manager.PlayerRespawningForReal) {
			return;
		}
			
		string currentWeaponName = m_Player.CurrentWeaponName.Get ();
		GameManager.debugLog ("OnStart_Reload(): RELOADING!! " + currentWeaponName + " VS " + transform.name);
		// Every weapon's reloader hears the event, so only the one whose object name matches the
		// wielded weapon acts.
		if (AnimationReload != null && currentWeaponName.Equals (transform.name)) {
			if(mGrenadeManager != null)
			{
				// A frag uses the base reload clip, a smoke the "1" clip, and any other type
				// the "2" clip. This mapping must stay in step with the one in
				// PlayReloadAnimation.
				if (GameManager.Manager.GrenadeType == (int)GameManager.BACKPACK_ITEMS.FRAG) {
					m_Weapon.WeaponModel.GetComponent<Animation> () [AnimationReload.name].speed = AnimationSpeed;
					ReloadDuration = AnimationReload.length / AnimationSpeed;
				} else if (GameManager.Manager.GrenadeType == (int)GameManager.BACKPACK_ITEMS.SMOKE) {
					m_Weapon.WeaponModel.GetComponent<Animation> () [AnimationReload1.name].speed = AnimationSpeed;
					ReloadDuration = AnimationReload1.length / AnimationSpeed;
				} else {
					m_Weapon.WeaponModel.GetComponent<Animation> () [AnimationReload2.name].speed = AnimationSpeed;
					ReloadDuration = AnimationReload2.length / AnimationSpeed;
				}
			}else {
				m_Weapon.WeaponModel.GetComponent<Animation> () [AnimationReload.name].speed = AnimationSpeed;
				ReloadDuration = AnimationReload.length / AnimationSpeed;

				// Per-round reload: with a 0.5 s clip, 6 rounds, a 0.3 s pre clip and a 0.4 s post
				// clip, the duration is 0.5×6+0.3+0.4 = 3.7 s. The pre and post lengths are not
				// scaled by AnimationSpeed.
				if (AnimationReloadPre != null && AnimationReloadPost != null) {
					ReloadDuration *= mAmmoToReload;
					ReloadDuration += AnimationReloadPre.length;
					ReloadDuration += AnimationReloadPost.length;
				}
			}


			// Feeds the duration just computed back to the Reload activity through the
			// CurrentWeaponReloadDuration value, which OnValue_CurrentWeaponReloadDuration
			// answers.
			m_Player.Reload.AutoDuration = m_Player.CurrentWeaponReloadDuration.Get ();
			StartCoroutine (PlayReloadAnimation ());
		}
	}

	protected virtual string OnMessage_ForceIdle (string name)
	{
		GameManager.Manager.PlayerRespawning = false;
		GameManager.Manager.PlayerRespawningForReal = false;
		return string.Empty;
	}

	protected virtual float OnValue_CurrentWeaponReloadDuration {
		get {
			return ReloadDuration;
		}
	}

	IEnumerator PlayReloadAnimation ()
	{
		if(mGrenadeManager != null)
		{
			mGrenadeManager.showGrenade(GameManager.Manager.GrenadeType);
		}
		Animation anim = m_Weapon.WeaponModel.GetComponent<Animation> ();
		// Per-round path: it waits for the pre clip to finish, then replays the reload clip once
		// per round, counting mAmmoToReload down to zero. It ends with the post clip, which also
		// re-allows attacking.
		if (AnimationReloadPre != null && AnimationReloadPost != null) {
			PlayPreReloadAnim ();
			while (anim.isPlaying) {
				yield return null;
			}
			while (mAmmoToReload > 0) {
				anim.Play (AnimationReload.name);
				if (InjectReload != null) {
					yield return new WaitForSeconds (AnimationSoundInjectDelay);
					PlayReloadSound (InjectReload);
				}
				while (anim.isPlaying)
					yield return null;
				mAmmoToReload--;
			}
			while (anim.isPlaying) {
				yield return null;
			}
			PlayPostReloadAnim ();
		} else {

			if(mGrenadeManager != null)
			{
				if (GameManager.Manager.GrenadeType == (int)GameManager.BACKPACK_ITEMS.FRAG) {
					anim.Play (AnimationReload.name);
				} else if (GameManager.Manager.GrenadeType == (int)GameManager.BACKPACK_ITEMS.SMOKE) {
					anim.Play  (AnimationReload1.name);
				} else {
					anim.Play (AnimationReload2.name);
				}
			}else {
				anim.Play (AnimationReload.name);
			}
			// The delays are chained rather than measured from the start of the clip: an eject
			// delay of 0.3 and an inject delay of 0.5 play the inject sound 0.8 s in.
			if (PreEjectReload1 != null) {
				yield return new WaitForSeconds (AnimationSoundPreEject1Delay);
				PlayReloadSound (PreEjectReload1);
			}
			if (PreEjectReload2 != null) {
				yield return new WaitForSeconds (AnimationSoundPreEject2Delay);
				PlayReloadSound (PreEjectReload2);
			}
			if (EjectReload != null) {
				yield return new WaitForSeconds (AnimationSoundEjectDelay);
				PlayReloadSound (EjectReload);
			}
			if (InjectReload != null) {
				yield return new WaitForSeconds (AnimationSoundInjectDelay);
				PlayReloadSound (InjectReload);
			}
			if (TapReload != null) {
				yield return new WaitForSeconds (AnimationSoundTapDelay);
				PlayReloadSound (TapReload);
			}
			if (LockReload != null) {
				yield return new WaitForSeconds (AnimationSoundLockDelay);
				PlayReloadSound (LockReload);
			}

			// The grenade is thrown only after every sound delay above has elapsed, so those
			// delays set the release time.
			if(mGrenadeManager != null)
			{
				GameManager.debugLog ("OnStart_Reload(): TROWHING GRENADA!!");
				mGrenadeManager.ThrowGrenade(GameManager.Manager.GrenadeType);
			}
		}

	}

	void PlayReloadSound (AudioClip aSound)
	{
		if (m_Audio == null || aSound == null || !GameManager.Manager.mConfig.mSFXSoundEnabled)
			return;
		
		// Matching pitch to timeScale lowers the sounds in slow motion, along with the slowed
		// animation.
		m_Audio.pitch = Time.timeScale;
		m_Audio.clip = aSound;
		m_Audio.Play ();
	}

	/// <summary>
	/// Attack is allowed again only when a post clip exists.
	/// </summary>
	void PlayPostReloadAnim () 
	{
		if (AnimationReloadPost != null) {
			m_Weapon.WeaponModel.GetComponent<Animation> ().Play (AnimationReloadPost.name);
			m_Player.Attack.Allow ();
		}
	}

	bool PlayPreReloadAnim ()
	{
		// The boolean result tells whether a pre clip was started; the coroutine ignores it.
		if (AnimationReloadPre != null) {
			m_Weapon.WeaponModel.GetComponent<Animation> ().Play (AnimationReloadPre.name);
			return true;
		}
		return false;
	}

}
