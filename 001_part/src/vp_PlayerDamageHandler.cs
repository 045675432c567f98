/*
 * Runs the player's health loop, from damage and slow healing through death, respawn and reset,
 * and drives the running, breathing and bleeding sounds. The component registers with the player
 * event handler and subscribes to GameManager's static match, damage and shockwave events while
 * enabled. A death passes through Die, which freezes the player, clears the weapon, starts the
 * Dead activity and may schedule Respawn through vp_Timer. Respawn calls Reactivate, which stops
 * Dead, and OnStop_Dead then calls Reset to restore health and place the player. The mSoftDeath
 * flag, set at match end and cleared by Reset, keeps any scheduled Respawn from going through in
 * between.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// PlayerDamageHandler is a subclass of vp_DamageHandler that
// regenerates health, plays fall impact sounds, handles death and
// respawn and drives the running / breathing sounds. Drop this on the Player.
[RequireComponent(typeof(vp_FPPlayerEventHandler))]
public class vp_PlayerDamageHandler : vp_DamageHandler
{
    /// <summary>
    /// Resolved once in Awake, and used by nearly every method without a null check, so the
    /// required handler must sit on the same GameObject.
    /// </summary>
    private vp_FPPlayerEventHandler m_Player = null;
    protected float m_RespawnOffset = 0.0f;
    public bool DeathOnFallImpactThreshold = false;
    /// <summary>
    /// Set by onMatchEnd whether or not the player is alive, and cleared only by Reset; while set,
    /// Respawn returns at once and Update keeps restoring the time scale.
    /// </summary>
    private bool mSoftDeath = false;

    public delegate void OnDamageEvent(int damage);
    /// <summary>
    /// Static, so subscribers stay attached across player instances; it is raised with the raw
    /// amount, including the negative amounts that offline healing passes in.
    /// </summary>
    public static event OnDamageEvent On_PlayerDamaged = null;

    public bool AllowFallDamage = true;
    public float FallImpactThreshold = 0.15f; // event value at which fall impact sounds begin
    public Vector2 FallImpactPitch = new Vector2(1.0f, 1.5f);
    public List<AudioClip> FallImpactSounds = new List<AudioClip>();
    protected float m_FallImpactMultiplier = 2.0f;
    /// <summary>
    /// Only the offline healing path uses this; the online path sends its own fixed amount.
    /// </summary>
    private const int RECOVERY_HEALTH_POINT_PER_CHUNK = 5; // Recover X points every chunk of time
    /// <summary>
    /// Only used as the wait between health checks when no healing is needed.
    /// </summary>
    private const int RECOVERY_HEALTH_CHUNK_TIME = 1; // Check every Y second

    /// <summary>
    /// Set by DieSpectate so that the next Die respawns after one second, skipping the usual checks
    /// on respawn permission.
    /// </summary>
    private bool mSpectateStopping = false;

    /// <summary>
    /// Seconds of run effort before the running sound starts; 4.5 times this value, 18 seconds,
    /// counts as a long run.
    /// </summary>
    private const float RUN_SOUND_TRIGGER = 4.0f;
    /// <summary>
    /// Goes up by one per second while running and down by two per second otherwise, floored at
    /// zero, so 20 seconds of running drains in 10.
    /// </summary>
    private float runEffortTime = 0;
    private bool running;
    private bool runningLong;
    /// <summary>
    /// Time left on the current catch-breath clip, set to 0.9 of its length; at under one second
    /// left the plain breathing clip takes over.
    /// </summary>
    private float catchRunDuration = 0;
    /// <summary>
    /// Time left on the current bleeding-recovery clip; while it is above zero the other breathing
    /// sounds stay out.
    /// </summary>
    private float bleedRecoveryDuration = 0;

    protected override void Awake()
    {
        base.Awake();
        m_Player = transform.GetComponent<vp_FPPlayerEventHandler>();

        // The healing loop is started once here and never exits, so it runs for as long as Unity
        // keeps the coroutine alive.
        StartCoroutine(processHealthRecovery());
    }

    /// <summary>
    /// registers this component with the event handler (if any)
    /// </summary>
    protected virtual void OnEnable()
    {
        if (m_Player != null)
            m_Player.Register(this);

        // Static events hold this component through its delegates, which is why each subscription
        // is matched by a removal in OnDisable.
        GameManager.On_MP_Player_Damaged += Damage;
        GameManager.On_MP_Match_End += onMatchEnd;
        GameManager.On_MP_Match_Begin += onMatchBegin;
        GameManager.On_Player_Shockwave += onShockwave;
    }

    /// <summary>
    /// unregisters this component from the event handler (if any)
    /// </summary>
    protected virtual void OnDisable()
    {
        if (m_Player != null)
            m_Player.Unregister(this);

        // Same four handlers as OnEnable, removed so a disabled or destroyed player no longer gets
        // match or damage calls.
        GameManager.On_MP_Player_Damaged -= Damage;
        GameManager.On_MP_Match_End -= onMatchEnd;
        GameManager.On_MP_Match_Begin -= onMatchBegin;
        GameManager.On_Player_Shockwave -= onShockwave;
    }

    private void onMatchEnd()
    {
        // Only a living player has the weapon cleared and input turned off here; a dead player
        // already went through this in Die.
        if (!m_Player.Dead.Active)
        {
            m_Player.SetWeapon.Argument = 0;
            m_Player.SetWeapon.Start();
            m_Player.AllowGameplayInput.Set(false);
        }

        // Blocks any Respawn already queued by Die until the next match begins and Reset runs.
        mSoftDeath = true;
    }

    private void onMatchBegin()
    {
        // Match start goes through Reset directly, which clears mSoftDeath and places the player.
        Reset();
    }

    private void onShockwave(float aPercentForce, Vector3 aSource)
    {
        if (!enabled)
            return;
        if (!vp_Utility.IsActive(gameObject))
            return;

        // The shake scales with the force share, so 0.5 gives 0.075 and a full hit 0.15.
        m_Player.BombShake.Send(0.15f * aPercentForce);
    }

    public override void Damage(int damage, Vector3 aSource)
    {
        if (!enabled)
            return;

        if (!vp_Utility.IsActive(gameObject))
            return;

        // The early returns above drop damage, and also offline healing, while the component is
        // disabled or the object inactive.
        base.Damage(damage, aSource);

        // The internal event fires before the public static one, with the same amount in both.
        if (GameManager.On_Damage_Internal != null)
            GameManager.On_Damage_Internal(damage, aSource);

        if (On_PlayerDamaged != null)
            On_PlayerDamaged(damage);

        // Send a small effect to the player if there is some damage
        if (damage > 0)
            m_Player.BombShake.Send(0.06f);
    }

    public void DieSpectate()
    {
        // The flag is read and cleared inside Die, so it only affects the death that follows.
        mSpectateStopping = true;
        Die();
    }

    /// <summary>
	/// kills this actor by invoking the death event if any
	/// </summary>
    public override void Die()
    {
        // Dead or disabled players are ignored, so a second Die call on an inactive object does
        // nothing.
        if (!enabled || !vp_Utility.IsActive(gameObject))
            return;

        if (DeathEffect != null)
            Instantiate(DeathEffect, transform.position, transform.rotation);

        // The player is frozen before the weapon is cleared and Dead is started; Reactivate and
        // Reset undo the freeze.
        GameManager.Manager.mAppManager.FreezePlayer();

        m_Player.SetWeapon.Argument = 0;
        m_Player.SetWeapon.Start();

        m_Player.Dead.Start();
        m_Player.AllowGameplayInput.Set(false);

        if (GameManager.On_MP_Player_Dead != null)
            GameManager.On_MP_Player_Dead(false);

        // Three outcomes: a forced respawn after one second, a timed respawn in a running match
        // that allows it, or no scheduled respawn at all.
        if (mSpectateStopping)
        {
            mSpectateStopping = false;
            vp_Timer.In(1f, Respawn);
        }
        else if (Respawns &&
            GameManager.Manager.IsMPGameRunning() &&
           (GameManager.Manager.matchmaking.controller.isRespawnAllowed() )
           )
        {
            GameManager.debugLog("PlayerManager::Die(): Player will be Respawn soon!");
            // The float overload of Random.Range is used, so the delay is any value between
            // MinRespawnTime and MaxRespawnTime.
            vp_Timer.In(UnityEngine.Random.Range(MinRespawnTime, MaxRespawnTime), Respawn); // Variable respawn time
        }
    }


    /// <summary>
    /// this is the end of the player's life, it's known as "hard death", as opposed to just "respawn"
    /// </summary>
    protected override void Respawn()
    {
        GameManager.debugLog("PlayerManager::Respawn(): BEGIN mSoftDeath = " + mSoftDeath);
        // The Unity null check covers a timer that fires after this object was destroyed; a soft
        // death left by match end also stops the respawn here.
        if (this == null || mSoftDeath)
            return;
        GameManager.debugLog("PlayerManager::Respawn(): WILL DO");

        m_RespawnOffset = 0f;

        // Reactivate stops Dead, and placing the player is left to Reset through OnStop_Dead.
        Reactivate();

        GameManager.debugLog("PlayerManager::Respawn(): DONE");
    }

    /// <summary>
    /// getting up after just being unconscious without actually going through "hard death"
    /// </summary>
    protected override void Reset()
    {
        // A flying player is left as is, with health, position and the soft-death flag unchanged.
        if (m_Player.Fly.Active)
            return;

        GameManager.debugLog("FPS Reset()");

        // In a running match with no respawns, health is set to a flat 100 instead of MaxHealth.
        setHReyalp(GameManager.Manager.matchmaking != null && GameManager.Manager.IsMPGameRunning() && !GameManager.Manager.matchmaking.controller.isRespawnAllowed() ? 100 : MaxHealth);
        mSoftDeath = false;

        GameManager.Manager.mAppManager.stopSound();

        if (GameManager.Manager.IsMPGameRunning())
        {

            GameObject respawnPos = null;
            GameManager.Manager.PlayerRespawningForReal = true;
            GameManager.Manager.NumberOfKill = 0;

            // Game modes 4 and 5 choose a team spawn point by id; the other modes use a single
            // spawn id or a random point.
            if ( GameManager.Manager.gameInfo.gameModeId != 4 && GameManager.Manager.gameInfo.gameModeId != 5 )
            {
                respawnPos = GameManager.Manager.mConfig.getRespawnPosition(false);
                if (!GameManager.Manager.PlayerRespawnIdDone && GameManager.Manager.PlayerRespawnId >= 0)
                {
                    respawnPos = GameManager.Manager.mConfig.getRespawnPositionFromId( GameManager.Manager.PlayerRespawnId );
                }
                else
                {
                    // The first random point is followed by up to 31 more draws, with retriesLeft
                    // running from 30 to 0; if all of them collide with enemies, the last one
                    // drawn is used.
                    int retriesLeft = 30;
                    while ( GameManager.Manager.isPositionCollidingWithEnemies(respawnPos.transform.position) && retriesLeft >= 0)
                    {
                        respawnPos = GameManager.Manager.mConfig.getRespawnPosition(false);
                        retriesLeft--;
                    }
                }
            }else
            {
                GameManager.debugLog("Reset(): PlayerTeamRespawnId --> " + GameManager.Manager.PlayerTeamRespawnId);
                if (!GameManager.Manager.PlayerRespawnIdDone && !string.IsNullOrEmpty(GameManager.Manager.PlayerTeamRespawnId))
                {
                    respawnPos = GameManager.Manager.mConfig.getTeamRespawnPositionFromId(GameManager.Manager.PlayerTeamRespawnId);
                }
                if (respawnPos == null)
                {
                    respawnPos = GameManager.Manager.mConfig.getRespawnPosition(false);
                }
            }
            // A stored spawn id is used only for the first reset after it is set; later resets
            // fall back to random points.
            GameManager.Manager.PlayerRespawnIdDone = true;

            m_Player.SetWeapon.Stop();
            // The configured primary weapon index is offset by one for SetWeapon; Die and
            // onMatchEnd pass 0 to it.
            m_Player.SetWeapon.TryStart(GameManager.Manager.mConfig.getPrimaryWeapon() + 1);
            GameManager.Manager.mAppManager.UnFreezePlayer();
            m_Player.Run.Stop();
            m_Player.Zoom.Stop();
            m_Player.Jump.Stop();
            m_Player.Crouch.Stop();
            m_Player.AllowGameplayInput.Set(true);
            // Position and rotation come from the chosen spawn object, which must be non-null
            // here, because no path above checks the random result.
            m_Player.Position.Set(respawnPos.transform.position);
            // Only pitch and yaw are taken from the spawn's Euler angles; roll is dropped.
            m_Player.Rotation.Set(new Vector2(respawnPos.transform.rotation.eulerAngles.x, respawnPos.transform.rotation.eulerAngles.y));

            if (GameManager.On_MP_Player_Respawn != null && GameManager.Manager.matchmaking != null)
            {
                GameManager.On_MP_Player_Respawn(respawnPos.transform.position);
            }
        }else
        {
            GameManager.Manager.mAppManager.UnFreezePlayer();
            // Outside a match, the player is only unfrozen and told to stop, without a new
            // position or weapon.
            m_Player.Stop.Send();
        }
    }

    /// <summary>
    /// this is what happens when you can't get up, but you can actually still be respawned!
    /// </summary>
    protected override void Reactivate()
    {
        GameManager.Manager.mAppManager.UnFreezePlayer();
        // Stopping Dead leads to OnStop_Dead, so Reset runs as part of this call.
        m_Player.Dead.Stop();
        m_Player.AllowGameplayInput.Set(true);
        

        // Raised with zero damage so that listeners can refresh after the player comes back.
        if (GameManager.On_Damage_Internal != null)
            GameManager.On_Damage_Internal(0, Vector3.zero);

        if (m_Audio != null && GameManager.Manager.mConfig.mSFXSoundEnabled)
        {
            // Pitch follows the time scale, so the respawn sound slows along with the game.
            m_Audio.pitch = Time.timeScale;
            m_Audio.PlayOneShot(RespawnSound);
        }
    }

    /// <summary>
    /// for custom input scripts registered to send these events, this is
    /// where they're received
    /// 
    /// the player catches a breath because he stopped running
    /// </summary>
    protected virtual void OnStart_Run()
    {
        // These flags are all that the run handlers change; Update turns them into effort time and
        // sounds.
        running = true;
    }
    protected virtual void OnStop_Run()
    {
        running = false;
    }


    /// <summary>
    /// for custom input scripts registered to send these events, this is
    /// where they're received
    /// 
    /// pause ambient when dead
    /// </summary>
    protected virtual void OnStart_Dead()
    {
        // Only the background ambience stops here; the run and breath sources are left to Update.
        GameManager.Manager.mAppManager.stopBGSound();
    }

    protected virtual void OnStop_Dead()
    {
        // Every end of the Dead activity, whether through Reactivate or anything else that stops
        // it, leads to a full Reset.
        Reset();
    }

    /// <summary>
    /// this is where we can receive "health" events from an
    /// outside script or whatever
    /// TIP: if you need to create general game variables you can
    /// do it here. the event handler is active on all gameobjects,
    /// so it will be easy to access it from all scripts that derive
    /// from vp_Component
    /// </summary>
    protected virtual int OnValue_Health
    {
        // Health goes through getHReyalp and setHReyalp, the same pair that Reset and the healing
        // loop use.
        get { return getHReyalp(); }
        set { setHReyalp(value); }
    }


    /// <summary>
    /// this is where we can receive messages from the character
    /// controller (such as a message that notifies this script
    /// about fall impacts)
    /// </summary>
    protected virtual void OnMessage_FallImpact(string aImpact)
    {
        float impact = 0;
        // On a parse failure impact stays 0, so with a positive threshold the message is ignored.
        float.TryParse(aImpact, out impact);

        // Impacts at or below 0.15 make no sound, and dead players make none either; for example
        // "0.4" plays a clip and "0.1" does not.
        if (m_Player.Dead.Active || impact <= FallImpactThreshold)
            return;

        if (m_Audio != null && GameManager.Manager.mConfig.mSFXSoundEnabled)
        {
            // A random clip from FallImpactSounds is played with its pitch taken from the
            // FallImpactPitch range.
            vp_Utility.PlayRandomSound(m_Audio, (List<AudioClip>)FallImpactSounds, FallImpactPitch);
        }
    }

    private IEnumerator processHealthRecovery()
    {
        while(true)
        {
            int hp = getHReyalp();
            // Healing applies only to a living, wounded player; zero health or full health waits
            // one second and checks again.
            if ( hp > 0 && hp < MaxHealth )
            {
                if ( GameManager.Manager.IsMPGameRunning() )
                {
                    // Online, the heal goes through matchmaking as negative damage for this
                    // player's name, so the match controller applies it.
                    int health = -5; //Recover 5 hp every 2 seconds
                    GameManager.Manager.matchmaking.onEnemyDamaged(
                        GameManager.Manager.PlayerName,
                        health,
                        false,
                        false,
                        m_Player.CurrentWeaponID.Get(),                
                        GameManager.Manager.mAppManager.Player.transform.position,
                        Vector3.zero );
                    yield return new WaitForSeconds(2f);
                }
                else
                {
                    // Offline, the negative chunk goes through Damage, which raises both damage
                    // events with -5 and adds no shake.
                    Damage(-RECOVERY_HEALTH_POINT_PER_CHUNK, Vector3.zero);
                    yield return new WaitForSeconds(4f);
                }                
            }else
            {
                // Unity waits a whole second here, because the int constant becomes a float.
                yield return new WaitForSeconds(RECOVERY_HEALTH_CHUNK_TIME); // Check hp every X second                
            }
        }
    }

    /// <summary>
    /// called every frame by event UPDATE
    /// </summary>
    private void Update()
    {
        // While dead or soft-dead, a slowed time scale is faded back toward 1 in steps of 0.05.
        if (m_Player.Dead.Active || mSoftDeath)
        {
            if (Time.timeScale < 1f)
                vp_TimeUtility.FadeTimeScale(1f, 0.05f);
        }

        /* Sound section */
        //Check if in game
        if (Application.loadedLevel >= (int)GameManager.BuildScenes.FPS_TDM_SMALL)
        {
            //Basic running check
            if (running)
            {
                // Effort only builds up in scene indices from FPS_TDM_SMALL on, since earlier
                // scenes skip this whole section.
                runEffortTime += Time.deltaTime;
            }
            else
            {
                runEffortTime -= Time.deltaTime * 2;
            }
            if (runEffortTime < 0)
            {
                runEffortTime = 0;
            }

            //Breathing Trigger
            if (mBleedRecoveryRequested && bleedRecoveryDuration <= 0)
            {
                // The int overload of Random.Range leaves out the upper bound, so rnd is 0 or 1
                // and picks one of the two bleeding clips.
                int rnd = UnityEngine.Random.Range(0, 2);
                var clip = rnd == 0 ? GameManager.Manager.BleedingRecovery1 : GameManager.Manager.BleedingRecovery2;
                GameManager.Manager.mAppManager.playBGRunSound(clip, MyConfig.Fade.In);
                bleedRecoveryDuration = clip.length;
                StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerRunBG, 0.5f, MyConfig.Fade.In));
                StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerCatchBreathBG, 0.5f, MyConfig.Fade.Out));
                StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerBreathBG, 0.5f, MyConfig.Fade.Out));
            }
            else if (bleedRecoveryDuration > 0)
            {
                // Requests that come in while a bleeding clip plays are cleared, not queued.
                mBleedRecoveryRequested = false;
                bleedRecoveryDuration -= Time.deltaTime;
                if (bleedRecoveryDuration < 1.5f)
                {
                    StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerRunBG, 0.5f, MyConfig.Fade.Out));
                }
            }
            else if (running)
            {
                // For example, 18 seconds of effort marks a long run, and between 4 and 18 seconds
                // gives the same running sound without the long flag.
                if (runEffortTime >= RUN_SOUND_TRIGGER * 4.5f)
                {
                    // Comparing clips keeps the running sound and its fades from starting again on
                    // every frame.
                    if (GameManager.Manager.mAppManager.PlayerRunBG.clip == null || !GameManager.Manager.mAppManager.PlayerRunBG.clip.Equals(GameManager.Manager.RunningSound))
                    {
                        GameManager.Manager.mAppManager.playBGRunSound(GameManager.Manager.RunningSound, MyConfig.Fade.In);
                        StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerRunBG, 2.5f, MyConfig.Fade.In));
                        StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerBreathBG, 1f, MyConfig.Fade.Out));
                        StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerCatchBreathBG, 1f, MyConfig.Fade.Out));
                    }
                    runningLong = true;
                }
                else if (runEffortTime >= RUN_SOUND_TRIGGER)
                {
                    runningLong = false;
                    if (GameManager.Manager.mAppManager.PlayerRunBG.clip == null || !GameManager.Manager.mAppManager.PlayerRunBG.clip.Equals(GameManager.Manager.RunningSound))
                    {
                        GameManager.Manager.mAppManager.playBGRunSound(GameManager.Manager.RunningSound, MyConfig.Fade.In);
                        StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerRunBG, 2.5f, MyConfig.Fade.In));
                        StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerBreathBG, 1f, MyConfig.Fade.Out));
                        StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerCatchBreathBG, 1f, MyConfig.Fade.Out));
                    }

                }
            }
            else if (runningLong)
            {
                if (GameManager.Manager.mAppManager.PlayerCatchBreathBG.clip == null || !GameManager.Manager.mAppManager.PlayerCatchBreathBG.clip.Equals(GameManager.Manager.BreathingRunCatchingSoundLong))
                {
                    GameManager.Manager.mAppManager.playBGCatchBreathSound(GameManager.Manager.BreathingRunCatchingSoundLong, MyConfig.Fade.In);
                    // With a 5 second long catch-breath clip, the countdown starts at 4.5 and goes
                    // to plain breathing after 3.5 seconds.
                    catchRunDuration = GameManager.Manager.BreathingRunCatchingSoundLong.length * 0.9f;
                    StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerCatchBreathBG, 1f, MyConfig.Fade.In));
                    StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerRunBG, 1f, MyConfig.Fade.Out));
                    StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerBreathBG, 1f, MyConfig.Fade.Out));
                }
                else
                {
                    catchRunDuration -= Time.deltaTime;
                    // Below one second left, the long run ends and the breath source is given the
                    // plain breathing clip.
                    if (catchRunDuration < 1)
                    {
                        runningLong = false;
                        if (GameManager.Manager.mAppManager.PlayerBreathBG.clip == null || !GameManager.Manager.mAppManager.PlayerBreathBG.clip.Equals(GameManager.Manager.BreathingSound))
                        {
                            // Only the clip is set here; the fades act on the catch and run
                            // sources.
                            GameManager.Manager.mAppManager.PlayerBreathBG.clip = GameManager.Manager.BreathingSound;
                            StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerCatchBreathBG, 1f, MyConfig.Fade.Out));
                            StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerRunBG, 1f, MyConfig.Fade.Out));
                        }
                    }


                }

            }
            //Catch Run Breath Trigegr
            else if (!(GameManager.Manager.mAppManager.PlayerRunBG.clip == null) && GameManager.Manager.mAppManager.PlayerRunBG.clip.Equals(GameManager.Manager.RunningSound))
            {
                // A short run that is over, with the running clip still on the run source, gets
                // the short catch-breath clip once.
                if (GameManager.Manager.mAppManager.PlayerCatchBreathBG.clip == null || !GameManager.Manager.mAppManager.PlayerCatchBreathBG.clip.Equals(GameManager.Manager.BreathingRunCatchingSoundShort))
                {
                    runningLong = false;
                    GameManager.Manager.mAppManager.playBGCatchBreathSound(GameManager.Manager.BreathingRunCatchingSoundShort, MyConfig.Fade.In);
                    catchRunDuration = GameManager.Manager.BreathingRunCatchingSoundShort.length * 0.9f;
                    StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerCatchBreathBG, 1f, MyConfig.Fade.In));
                    StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerRunBG, 1f, MyConfig.Fade.Out));
                    StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerBreathBG, 1f, MyConfig.Fade.Out));
                }
            }
            else
            {
                // The countdown keeps going below zero here, and the plain breathing clip is set
                // only once, because of the clip check.
                catchRunDuration -= Time.deltaTime;
                if (catchRunDuration < 1)
                {
                    runningLong = false;
                    if (GameManager.Manager.mAppManager.PlayerBreathBG.clip == null || !GameManager.Manager.mAppManager.PlayerBreathBG.clip.Equals(GameManager.Manager.BreathingSound))
                    {
                        GameManager.Manager.mAppManager.PlayerBreathBG.clip = GameManager.Manager.BreathingSound;
                        StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerCatchBreathBG, 1f, MyConfig.Fade.Out));
                        StartCoroutine(GameManager.Manager.mConfig.fadeAudio(GameManager.Manager.mAppManager.PlayerRunBG, 1f, MyConfig.Fade.Out));
                    }
                }
            }
        }
    }
}
