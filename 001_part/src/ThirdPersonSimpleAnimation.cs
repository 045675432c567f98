/*
 * Drives the animated body of another player's soldier and reacts to damage done to it. Awake
 * finds the child objects and sets clip speeds. Start resets the soldier. OnEnable and OnDisable
 * hook and unhook static hit and multiplayer events. Each hit is matched against this soldier's
 * Player CharacterName, then lowers mHealth and scales down the energy bar through
 * updateEnergyBar. When health reaches zero, TogglePhysics(true) hands the body to rigidbodies and
 * mDead stops animation. A respawn event, or ResurectSoldier, reverses this. Objects without a
 * marineHD_NEW child set dummy, and most methods then return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThirdPersonSimpleAnimation : Photon.MonoBehaviour
{
    public string playerName;
    /// <summary>
    /// Clip that Update cross-fades to on every frame while the soldier is alive and seen. When
    /// null or empty, Update does nothing at all. Awake starts it at Idle_06.
    /// </summary>
    public string animationName;
    /// <summary>
    /// Angle added to the spine bone in LateUpdate: the full value about forward and a third of it
    /// about down. For example, 30 gives 30 and 10 degrees.
    /// </summary>
    public float soldierTopBodyRotation;

    /// <summary>
    /// Set in Awake, before OnEnable reads it, so dummy objects never subscribe to the damage and
    /// multiplayer events.
    /// </summary>
    private bool dummy = false;
    private Transform mTopBody;
    private bool mDead;
    /// <summary>
    /// Starts true so that the first TogglePhysics(false), from ResurectSoldier in Start, gets past
    /// its early return and really switches the body to animated mode.
    /// </summary>
    private bool mPhysicsActivated = true;
    private bool mSpectating;
    /// <summary>
    /// Starts at 100 and is lowered by updateEnergyBar. It can drop below zero before a death
    /// branch sets it back to 0.
    /// </summary>
    private int mHealth = 100;
    /// <summary>
    /// Seconds left before isPlayerRadarHidden can report true. Update counts it down only while
    /// the soldier is alive.
    /// </summary>
    private float mRadarRemainingVisibilityTime = 4.0f;
    /// <summary>
    /// Filled lazily by ensureNetworkPlayerValid and cleared by ResurectSoldier, so it is looked up
    /// again after each respawn.
    /// </summary>
    private Player mNetworkPlayer;

    public AudioClip StreakEntranceKill;
    public AudioClip DoubleKill;
    public AudioClip TrippleKill;
    public AudioClip DieDieDie;
    public AudioClip Magnificent;
    public AudioClip Unstoppable;
    public AudioClip Unbeleivable;
    public AudioClip GotchaSound;

    public AudioClip[] DeadSound;
    public AudioClip[] HurtSound;

    public AudioClip[] DeadHitSound;

    public AudioClip[] HeadExplodeSound;
    public AudioClip HeadShotSound;
    public AudioClip HeadShotSound_Damn;
    public AudioClip HeadShotSound_Nice;

    private Renderer mSoldier3DRenderer;
    private Renderer mEnergyBarRenderer;
    private GameObject mSoldier3DCam;
    private GameObject mEnergyBar;
    /// <summary>
    /// Energy bar scale at full health, taken in Awake. Damage removes a share of its x value, and
    /// ResurectSoldier restores it.
    /// </summary>
    private Vector3 mEnergyFullOriginalScale;

    /// <summary>
    /// Label text built once, with the clan prefix if there is one. ResurectSoldier does not clear
    /// it, so later name or clan changes do not show.
    /// </summary>
    private String mCachedPlayerName = null;

    private const int ASSAULT_RIFLE = 1;
    private const int SNIPER = 2;
    private const int SHOTGUN = 4;
    private const int SLOMO = 256;

    void Awake()
    {
        // The marineHD_NEW child is what every non-dummy path needs. Its absence is the only test
        // for dummy.
        dummy = (MyConfig.getChildGameObject(gameObject, "marineHD_NEW") == null);
        if(!dummy)
        {
            mSoldier3DMesh = GetComponentInChildren<TextMesh>();
            mSoldier3DCam = MyConfig.getChildGameObject(gameObject, "EnemyCam");
            mEnergyBar = MyConfig.getChildGameObject(gameObject, "EnergyBar");
            // Captured before any damage can change the bar, so it stays the full-health
            // reference.
            mEnergyFullOriginalScale = mEnergyBar.transform.localScale;
            mEnergyBarRenderer = mEnergyBar.GetComponent<Renderer>();
            mSoldier3DRenderer = mSoldier3DMesh.GetComponent<Renderer>();
            mMarineHD = MyConfig.getChildGameObject(gameObject, "marineHD_NEW");
            mMarineAnim = mMarineHD.GetComponent<Animation>();
            mOcclusion = GetComponent<IOCcustom>();

            GameManager.debugLog("Awake(): mMarineHD.animation = "+mMarineAnim);

            // Base playback speeds. The mode-specific multipliers below are applied on top of
            // these values, so this block must run first.
            mMarineAnim["hit_02_pistol"].speed = 0.5F;
            mMarineAnim["hit_02_knife"].speed = 0.5F;
            mMarineAnim["walk_back"].speed = 2.0F;
            mMarineAnim["walk_left"].speed = 2.0F;
            mMarineAnim["walk_right"].speed = 2.0F;
            mMarineAnim["squat_left"].speed = 3.0F;
            mMarineAnim["squat_right"].speed = 3.0F;
            mMarineAnim["run_03"].speed = 1.2F;
            mMarineAnim["jump_start"].speed = 1.9F;
            mMarineAnim["run_jump_start"].speed = 1.9F;
            mMarineAnim["working_01"].speed = 0.6F;
            mMarineAnim["knife_attack_01"].speed = 1.5F;
            mMarineAnim["squat_walk_shoot_knife"].speed = 1.5F;

            mMarineAnim["walk_back_pistol"].speed = 2.0F;
            mMarineAnim["walk_left_pistol"].speed = 2.0F;
            mMarineAnim["walk_right_pistol"].speed = 2.0F;
            mMarineAnim["squat_left_pistol"].speed = 3.0F;
            mMarineAnim["squat_right_pistol"].speed = 3.0F;
            mMarineAnim["run_03_pistol"].speed = 1.2F;
            mMarineAnim["run_jump_pistol"].speed = 1.9F;
            mMarineAnim["jump_start_pistol"].speed = 1.9F;

            mMarineAnim["walk_back_knife"].speed = 2.0F;
            mMarineAnim["walk_left_knife"].speed = 2.0F;
            mMarineAnim["walk_right_knife"].speed = 2.0F;
            mMarineAnim["squat_left_knife"].speed = 3.0F;
            mMarineAnim["squat_right_knife"].speed = 3.0F;
            mMarineAnim["run_03_knife"].speed = 1.2F;
            mMarineAnim["run_jump_knife"].speed = 1.9F;
            mMarineAnim["jump_start_knife"].speed = 1.9F;

            // Loop is set for the whole component first. The jump clips are then set to
            // ClampForever after it, so they hold their last frame instead.
            mMarineAnim.wrapMode = WrapMode.Loop;
            mMarineAnim.Stop();
            mMarineAnim.Play("Idle_06");
            animationName = "Idle_06";

            // Only when a multiplayer game is running with gameModeId 3. Multiplying on top of the
            // base speeds gives run_03 1.2 × 1.7 = 2.04 and walk_back 2.0 × 1.2 = 2.4.
            if(GameManager.Manager.gameInfo != null && GameManager.Manager.IsMPGameRunning() &&
               GameManager.Manager.gameInfo.gameModeId == 3)
            {
                mMarineAnim["walk_02"].speed *= 1.2F;
                mMarineAnim["walk_back"].speed *= 1.2F;
                mMarineAnim["walk_left"].speed *= 1.2F;
                mMarineAnim["walk_right"].speed *= 1.2F;
                mMarineAnim["walk_shooting"].speed *= 1.2F;
                mMarineAnim["squat_walk_01"].speed *= 1.2F;
                mMarineAnim["squat_back"].speed *= 1.2F;
                mMarineAnim["squat_left"].speed *= 1.2F;
                mMarineAnim["squat_right"].speed *= 1.2F;
                mMarineAnim["squat_walk_shoot"].speed *= 1.2F;
                mMarineAnim["run_03"].speed *= 1.7F;
                mMarineAnim["run_shooting"].speed *= 1.7F;

                mMarineAnim["walk_02_pistol"].speed *= 1.2F;
                mMarineAnim["walk_back_pistol"].speed *= 1.2F;
                mMarineAnim["walk_left_pistol"].speed *= 1.2F;
                mMarineAnim["walk_right_pistol"].speed *= 1.2F;
                mMarineAnim["squat_walk_01_pistol"].speed *= 1.2F;
                mMarineAnim["squat_back_pistol"].speed *= 1.2F;
                mMarineAnim["squat_left_pistol"].speed *= 1.2F;
                mMarineAnim["squat_right_pistol"].speed *= 1.2F;
                mMarineAnim["squat_walk_shoot_pistol"].speed *= 1.2F;
                mMarineAnim["run_03_pistol"].speed *= 1.7F;
                mMarineAnim["run_shooting_pistol"].speed *= 1.7F;

                mMarineAnim["walk_02_knife"].speed *= 1.2F;
                mMarineAnim["walk_back_knife"].speed *= 1.2F;
                mMarineAnim["walk_left_knife"].speed *= 1.2F;
                mMarineAnim["walk_right_knife"].speed *= 1.2F;
                mMarineAnim["squat_walk_01_knife"].speed *= 1.2F;
                mMarineAnim["squat_back_knife"].speed *= 1.2F;
                mMarineAnim["squat_left_knife"].speed *= 1.2F;
                mMarineAnim["squat_right_knife"].speed *= 1.2F;
                mMarineAnim["squat_walk_shoot_knife"].speed *= 1.2F;
                mMarineAnim["run_03_knife"].speed *= 1.7F;
                mMarineAnim["run_shooting_knife"].speed *= 1.7F;
            }

            // ClampForever keeps the jump clips on their final pose for as long as animationName
            // stays on them, instead of restarting them.
            mMarineAnim["run_jump_knife"].wrapMode = WrapMode.ClampForever;
            mMarineAnim["run_jump_pistol"].wrapMode = WrapMode.ClampForever;
            mMarineAnim["run_jump_start"].wrapMode = WrapMode.ClampForever;
            mMarineAnim["jump_start"].wrapMode = WrapMode.ClampForever;
            mMarineAnim["jump_start_pistol"].wrapMode = WrapMode.ClampForever;
            mMarineAnim["jump_start_knife"].wrapMode = WrapMode.ClampForever;
        }
    }
    
    void Start()
    {
        // Found even on dummy objects. LateUpdate only uses it when dummy is false.
        mTopBody = transform.Find("marineHD_NEW/Root_Bone/Bip01/Bip01 Pelvis/Bip01 Spine");
        if(!dummy)
        {
            // Puts the body in animated mode with full health before the first Update. It also
            // clears mNetworkPlayer.
            ResurectSoldier();
            if(HeadShotExplodeFx != null)
            {
                // Takes the first child whose name starts with "head_", in hierarchy order.
                // Headshot code later hides it. The search runs only when a head explosion effect
                // is assigned.
                Transform[] childTransforms = transform.GetComponentsInChildren<Transform>();
                foreach(Transform child in childTransforms)
                {
                    if(child.name.StartsWith("head_"))
                    {
                        mHeadExplodeSource = child.gameObject;
                        break;
                    }
                }
            }
        }
    }

    private void OnEnable()
    {
        if(!dummy)
        {
            // The events are static, so every enabled soldier gets every hit. Each handler filters
            // by CharacterName. The unsubscribes in OnDisable must match these lines one for one.
            vp_HitscanBullet.On_Damage += On_Damage;
            GrenadeFrag.On_Damage_Grenade += On_DamageGrenade;

            GameManager.On_MP_Enemy_Dead += onEnemyDead;
            GameManager.On_MP_Enemy_Respawn += onEnemyRespawn;
            GameManager.On_MP_Enemy_Damage_Received += onEnemyDamaged;
        }
    }

    private void OnDisable()
    {
        if(!dummy)
        {
            vp_HitscanBullet.On_Damage -= On_Damage;
            GrenadeFrag.On_Damage_Grenade -= On_DamageGrenade;

            GameManager.On_MP_Enemy_Dead -= onEnemyDead;
            GameManager.On_MP_Enemy_Respawn -= onEnemyRespawn;
            GameManager.On_MP_Enemy_Damage_Received -= onEnemyDamaged;
        }
    }

    void Update()
    {
        if(dummy || string.IsNullOrEmpty(animationName))
        {
            return;
        }

        // Runs before the mDead check, so the label and energy bar are hidden while the soldier
        // lies dead.
        udpateSoldier3DName();
        
        if (mDead)
        {
            return;
        }
        
        // Animation runs only while the occlusion component reports the soldier seen. Otherwise
        // the last clip keeps playing without new cross-fades.
        if (mOcclusion.isSeen())
        {
            // The two shooting clips switch at once with a fade time of 0. All other clips blend
            // over 0.15 seconds.
            if(!animationName.Equals("run_shooting") && !animationName.Equals("walk_shooting"))
            {
                mMarineAnim.CrossFade(animationName, 0.15F);
            }
            else
            {
                mMarineAnim.CrossFade(animationName, 0.0F);
            }
        }
        
        // Skipped while dead because of the return above, so the timer freezes until
        // ResurectSoldier.
        mRadarRemainingVisibilityTime -= Time.deltaTime;
    }
    
    public void resetRadarVisibilityTimer(bool aWeaponWithSilencier)
    {
        // A silenced weapon keeps the soldier on radar for 2 seconds after firing instead of 4.
        mRadarRemainingVisibilityTime = aWeaponWithSilencier ? 2.0f : 4.0f;
    }
    
    public bool isPlayerRadarHidden()
    {
        ensureNetworkPlayerValid();

        // Hidden only when the timer has run out and the soldier is not a teammate, so teammates
        // always stay visible.
        return (mRadarRemainingVisibilityTime <= 0.0f) && (!GameManager.Manager.matchmaking.controller.isPlayerPartOfMyTeam(mNetworkPlayer.CharacterName));
    }
    
    /// <summary>
    /// One hit marker: its GUI-space position, with y measured from the top, and the seconds it has
    /// left.
    /// </summary>
    private class HMInfo
    {
        public float remainingTime;
        public Vector2 pos;
    }

    List<HMInfo> mHitmakers = new List<HMInfo>();
    /// <summary>
    /// Expired markers go here and are removed after the loop, because removing from mHitmakers
    /// inside its own foreach would throw.
    /// </summary>
    List<HMInfo> mHitmakersToDelete = new List<HMInfo>();
    
    public Texture2D HitMarker;
    
    void OnGUI()
    {
        if(dummy || mHitmakers.Count <= 0)
        {
            return;
        }

        mHitmakersToDelete.Clear();

        foreach(HMInfo hmInfo in mHitmakers)
        {
            if(hmInfo.remainingTime > 0)
            {
                // Size shrinks as the marker ages. At remainingTime 0.5 it is width × scale × 1.5,
                // and at 0 it is 5. For example, a 32-pixel texture at scale 1 is 48 at spawn and
                // 5 + 43 × 0.5 = 26.5 at 0.25 seconds.
                float size = Mathf.Lerp(5, HitMarker.width * UI.UIScaleFactor * 1.5f, hmInfo.remainingTime / 0.5f);
                GUI.DrawTexture(new Rect(hmInfo.pos.x, hmInfo.pos.y, size, size), HitMarker);
                // Decremented in OnGUI, so the marker ages once per OnGUI call.
                hmInfo.remainingTime -= Time.deltaTime;
            }
            else
            {
                mHitmakersToDelete.Add(hmInfo);
            }
        }
        
        if(mHitmakersToDelete.Count > 0)
        {
            foreach(HMInfo hmInfo in mHitmakersToDelete)
            {
                mHitmakers.Remove(hmInfo);
            }
        }
    }
    
    public bool isSpectating()
    {
        return mSpectating;
    }
    
    public bool isDead()
    {
        return mDead;
    }

    /// <summary>
    /// Shows the name label and energy bar when the soldier is alive, HUD transparency is above
    /// 0.1, and the soldier is either seen or the local player is dead. Both are green for allies
    /// and red for enemies. Otherwise both are hidden.
    /// </summary>
    private void udpateSoldier3DName()
    {
        if((Camera.main != null) && (mSoldier3DMesh != null))
        {
            ensureNetworkPlayerValid();

            if((mNetworkPlayer != null) && !string.IsNullOrEmpty(mNetworkPlayer.CharacterName))
            {
                if(!mDead && (GameManager.Manager.mConfig.mHUDTransparency > 0.1f) && (mOcclusion.isSeen() || GameManager.Manager.mAppManager.PlayerEventHandler.Dead.Active))
                {
                    bool isAlly = GameManager.Manager.matchmaking.controller.isPlayerPartOfMyTeam(mNetworkPlayer.CharacterName);
                    vp_Utility.Activate(mSoldier3DMesh.gameObject, true);
                    if(String.IsNullOrEmpty(mCachedPlayerName))
                    {
                        // For example, clan "AB" and name "X1" give "[AB] X1". An empty clan gives
                        // just "X1".
                        mCachedPlayerName = String.IsNullOrEmpty(mNetworkPlayer.Clan)? mNetworkPlayer.CharacterName : ("[" + mNetworkPlayer.Clan + "] " + mNetworkPlayer.CharacterName); 
                    }
                    mSoldier3DMesh.text = mCachedPlayerName; 
                    mSoldier3DMesh.color = isAlly? Color.green : Color.red;
                    // The renderer's material gets the same color as the TextMesh, so both show
                    // the same color.
                    mSoldier3DRenderer.material.color = mSoldier3DMesh.color;
                    
                    if(!GameManager.Manager.mAppManager.PlayerEventHandler.Dead.Active)
                    {
                        // While the local player is alive, the label copies the main camera's
                        // angles and so faces the same way as the camera.
                        mSoldier3DMesh.transform.eulerAngles = Camera.main.transform.eulerAngles;
                        
                        if(!mDead)
                        {
                            vp_Utility.Activate(mEnergyBar, true);
                            mEnergyBarRenderer.material.color = isAlly? Color.green : Color.red;
                            mEnergyBar.transform.eulerAngles = Camera.main.transform.eulerAngles;
                            // The copied angles point the bar's forward axis away from the camera,
                            // so it is tilted -90 about x. The branch below points forward at the
                            // camera with LookAt, so there it is tilted +90.
                            mEnergyBar.transform.Rotate(-90.0f, 0, 0); 
                        }
                    }
                    else
                    {
                        // While the local player is dead, the label is aimed at the EnemyCam
                        // child. It is then turned 180 degrees about y, because LookAt points its
                        // forward axis toward that camera.
                        mSoldier3DMesh.transform.LookAt(mSoldier3DCam.transform.position);
                        mSoldier3DMesh.transform.Rotate(0, 180, 0);
                        
                        if(!mDead)
                        {
                            vp_Utility.Activate(mEnergyBar, true);
                            mEnergyBarRenderer.material.color = isAlly? Color.green : Color.red;
                            mEnergyBar.transform.LookAt(mSoldier3DCam.transform.position);
                            mEnergyBar.transform.Rotate(90.0f, 0, 0);
                        }
                    }
                }
                else
                {
                    // Covers the dead soldier, low HUD transparency, and an unseen soldier while
                    // the local player is alive.
                    vp_Utility.Activate(mSoldier3DMesh.gameObject, false);
                    vp_Utility.Activate(mEnergyBar, false);
                }
            }
        }
    }

    void LateUpdate()
    {
        if (!dummy)
        {
            if (!mDead)
            {
                // LateUpdate runs after the animation has posed the bones, so this rotation adds
                // to the sampled pose instead of being overwritten. It is skipped while dead, when
                // the rigidbodies control the body.
                mTopBody.Rotate(Vector3.forward, soldierTopBodyRotation);
                mTopBody.Rotate(Vector3.down, soldierTopBodyRotation/3);
            }                
        }
    }

    private GameObject mMarineHD;
    private TextMesh mSoldier3DMesh;
    public GameObject HeadShotExplodeFx;
    public GameObject BloodImpactFx;
    private GameObject mHeadExplodeSource;
    private GameObject mHeadExplode;
    private GameObject mHeadColliderExplode;
    private Animation mMarineAnim;

    private IOCcustom mOcclusion; 
    
    public void ResurectSoldier()
    {
        // Cleared so the next ensureNetworkPlayerValid fetches the Player component again.
        mNetworkPlayer = null;
        if((GameManager.Manager.matchmaking != null) && !GameManager.Manager.matchmaking.controller.isRespawnAllowed())
        {
            // Both branches set the same 100, which matches the maxHealth used by updateEnergyBar.
            mHealth = 100; 
        }
        else
        {
            mHealth = 100; 
        }

        if(mEnergyBar != null)
        {
            mEnergyBar.transform.localScale = mEnergyFullOriginalScale;
        }

        // Shows the head parts again that a headshot explosion hid.
        if(mHeadExplode != null)
        {
            vp_Utility.Activate(mHeadExplode, true);
        }
        if(mHeadColliderExplode != null)
        {
            vp_Utility.Activate(mHeadColliderExplode, true);
        }
        
        // Physics goes off before mDead is cleared, so LateUpdate and Update only act on the body
        // once the Animation is enabled again.
        TogglePhysics(false);
        mDead = false;
    }

    private void onEnemyDead(string aMemberName, Vector3 aHitPoint, Vector3 aForce, bool aSpectating)
    {
        // Event handlers skip inactive objects even though they stay subscribed.
        if(!gameObject.activeSelf)
        {
            return;
        }
        GameManager.debugLog("onEnemyDead(): aMemberName = "+aMemberName);
        ensureNetworkPlayerValid();
        // Only the soldier whose CharacterName matches the dead member reacts. All other instances
        // ignore the event.
        if(aMemberName.Equals(mNetworkPlayer.CharacterName))
        {
            // A soldier already dead, for example killed earlier by a local hit, does not switch
            // to ragdoll or play the death sound again.
            if(!mDead)
            {
                // If this player held the wolf, it is released before the body goes limp.
                if (GameManager.Manager.WolfGrabbed)
                {
                    if (mNetworkPlayer.CharacterName.Equals(GameManager.Manager.PlayerWhoGrabbed))
                    {
                        AnimalAI mAnimalAI = gameObject.GetComponentInChildren<AnimalAI>();
                        if (mAnimalAI != null)
                        {
                            mAnimalAI.releaseTheWolf(false, mNetworkPlayer.CharacterName);
                        }
                    }
                }
                TogglePhysics(true);
                mDead = true;
                mHealth = 0;
            
                // Range(0, Length) excludes the upper bound, so the index is valid whenever
                // DeadSound holds at least one clip.
                int i = UnityEngine.Random.Range(0, DeadSound.Length);
                playOneSoundEffect(DeadSound[i]);
            }
            // Updated even when the soldier was already dead, so a later dead event can change the
            // spectating state.
            mSpectating = aSpectating;
        }
    }
    
    private void onEnemyDamaged(string aMemberName, int aDamage, Vector3 aHitPoint)
    {
        if(!gameObject.activeSelf)
        {
            return;
        }

        if(!mDead)
        {
            ensureNetworkPlayerValid();
            if((mNetworkPlayer != null) && !String.IsNullOrEmpty(aMemberName) && aMemberName.Equals(mNetworkPlayer.CharacterName))
            {
                // The bar changes only for the named member.
                updateEnergyBar(aDamage);
            }
            // Spawned outside the name check, so it runs whenever this soldier is alive, whichever
            // member was hit.
            vp_Utility.Instantiate(BloodImpactFx, aHitPoint, UnityEngine.Quaternion.identity);
        }
    }
    
    private void updateEnergyBar(int damage)
    {
        // Health changes before the bar, and callers decide death by whether mHealth has reached
        // zero.
        mHealth -= damage;
        float maxHealth;
        if((GameManager.Manager.matchmaking != null) && !GameManager.Manager.matchmaking.controller.isRespawnAllowed())
        {
            maxHealth = 100.0f;
        }
        else
        {
            maxHealth = 100.0f;
        }
        // The bar loses damage/100 of its full width. For example, a full x of 2.0 and damage 25
        // give 0.25 × 2.0 = 0.5.
        float fDamage = ((float)damage/maxHealth)*mEnergyFullOriginalScale.x;
        mEnergyBar.transform.localScale += new Vector3(-fDamage, 0, 0);
        // Once the width goes below zero, every axis of the scale is set to zero, so the bar
        // disappears entirely.
        if(mEnergyBar.transform.localScale.x < 0)
        {
            mEnergyBar.transform.localScale = new Vector3(0, 0, 0);
        }
    }

    private void ensureNetworkPlayerValid()
    {
        if(mNetworkPlayer == null)
        {
            // Stays null if no Player component exists. The next call then tries again.
            mNetworkPlayer = GetComponent<Player>();
        }
    }
    
    private void onEnemyRespawn(string aMemberName, Vector3 aPosition)
    {
        if(!gameObject.activeSelf)
        {
            return;
        }
        GameManager.debugLog("onEnemyRespawn(): aMemberName = "+aMemberName);
        ensureNetworkPlayerValid();
        if(aMemberName.Equals(mNetworkPlayer.CharacterName))
        {
            // The soldier is moved to the respawn position before ResurectSoldier takes the body
            // out of ragdoll.
            transform.position = aPosition;
            ResurectSoldier();
        }
    }

    void On_Damage(RaycastHit hit, Ray ray)
    {
        if(!gameObject.activeSelf)
        {
            return;
        }

        ensureNetworkPlayerValid();

        if (HeadShotSound == null)
        {
            // If this soldier has no clip, it borrows the local player's headshot clip.
            HeadShotSound = GameManager.Manager.mAppManager.Player.GetComponent<ThirdPersonSimpleAnimation>().HeadShotSound;
        }

        // Counts as a hit only if the collider's root has a Player with this soldier's name and a
        // parent CharacterController is tagged Enemy. Every subscribed soldier receives every
        // hitscan event, and this test picks one.
        CharacterController hitController = (CharacterController)hit.collider.transform.gameObject.GetComponentInParent(typeof(CharacterController));
        Player hitNetworkPlayer = hit.collider.transform.root.GetComponent<Player>();
        if((hitNetworkPlayer != null) && (mNetworkPlayer != null) && hitNetworkPlayer.CharacterName.Equals(mNetworkPlayer.CharacterName) &&
           (hitController != null) && hitController.gameObject.tag.Equals("Enemy"))
        {
            vp_FPWeaponShooter shooter = GameManager.Manager.mAppManager.PlayerEventHandler.GetComponentInChildren<vp_FPWeaponShooter>();
            DamageZone dmgZone = hit.collider.transform.GetComponent<DamageZone>();
            int damage = 1;

            if(dmgZone != null)
            {
                // The zone's damage times the weapon power level, cut to a whole number. For
                // example, 40 × 1.5 gives 60. With no DamageZone the damage stays 1.
                damage = (int)(dmgZone.Damage * shooter.getWeaponPowerLevel(true));
            }

            if (GameManager.Manager.mConfig.isOneKillWeapon())
            {
                // Overrides the computed value with 100, the full health that ResurectSoldier
                // sets.
                damage = 100;
            }

            if (!mDead)
            {
                updateEnergyBar(damage);
            }
            
            // Computed from the shooter's projectile power divided by 1.3. It is used only to push
            // a ragdoll.
            Vector3 force = ray.direction * (shooter.ProjectilePower / 1.3f);
            
            // A body that is already a ragdoll only gets pushed, plays a dead-hit sound and may
            // lose its head. It takes no damage and gets no hit marker, and nothing is reported to
            // matchmaking.
            if (mDead)
            {
                StartCoroutine(applyForce(hit, force));
                
                int i = UnityEngine.Random.Range(0, DeadHitSound.Length);
                playOneSoundEffect(DeadHitSound[i]);

                // Counts as a headshot when the hit transform's name contains "Head",
                // case-sensitive.
                bool isHeadshot = (hit.transform.name.LastIndexOf("Head") >= 0);
                if (isHeadshot && HeadShotExplodeFx != null && mHeadExplodeSource != null)
                {
                    vp_Utility.Instantiate(HeadShotExplodeFx, hit.point, UnityEngine.Quaternion.identity);
                    mHeadExplode = mHeadExplodeSource.gameObject;
                    mHeadColliderExplode = hit.transform.gameObject;
                    vp_Utility.Activate(mHeadExplode, false);
                    vp_Utility.Activate(mHeadColliderExplode, false);

                    if (mMarineHD != null && HeadExplodeSound != null && GameManager.Manager.mConfig.mSFXSoundEnabled)
                    {
                        i = UnityEngine.Random.Range(0, HeadExplodeSound.Length);
                        mMarineHD.GetComponent<AudioSource>().PlayOneShot(HeadExplodeSound[i]);
                    }
                    
                }
            }
            else
            {
                bool isHeadshot = (hit.transform.name.LastIndexOf("Head") >= 0);

                Vector3 screenPos = GameManager.Manager.mAppManager.PlayerCamera.GetComponent<Camera>().WorldToScreenPoint(hit.point);
                HMInfo hitMarker = new HMInfo();
                hitMarker.remainingTime = 0.5f;
                // WorldToScreenPoint measures y from the bottom and GUI from the top, so y is
                // flipped against UI.height.
                hitMarker.pos = new Vector2(screenPos.x, UI.height - screenPos.y);
                mHitmakers.Add(hitMarker);
                
                GameManager.Manager.mAppManager.playSound(GameManager.Manager.Hitmarker, false);

                // Health reached zero on this hit. The killing path runs only once, because mDead
                // is set here.
                if(mHealth <= 0)
                {
                    if (GameManager.Manager.WolfGrabbed)
                    {
                        if (mNetworkPlayer.CharacterName.Equals(GameManager.Manager.PlayerWhoGrabbed))
                        {
                            AnimalAI mAnimalAI = gameObject.GetComponentInChildren<AnimalAI>();
                            if (mAnimalAI != null)
                            {
                                mAnimalAI.releaseTheWolf(false, mNetworkPlayer.CharacterName);
                            }
                        }
                    }
                    TogglePhysics(true);
                    mDead = true;
                    mHealth = 0;

                    GameManager.Manager.NumberOfKill += 1;

                    int j = UnityEngine.Random.Range(0, DeadSound.Length);
                    playOneSoundEffect(DeadSound[j]);

                    // Kills 2 to 7 play an entrance sound, then a clip picked 0.8 seconds later by
                    // the count at that moment. For example, 4 picks DieDieDie, and 7 falls to
                    // Unstoppable. A further kill within those 0.8 seconds changes the clip.
                    if (GameManager.Manager.NumberOfKill >= 2 && GameManager.Manager.NumberOfKill <= 7)
                    {
                        GameManager.Manager.mAppManager.playSound(StreakEntranceKill, false);
                        vp_Timer.In(0.8f, delegate()
                                    {
                            if (GameManager.Manager.NumberOfKill == 2)
                            {
                                GameManager.Manager.mAppManager.playSound(DoubleKill, false);
                            }
                            else if (GameManager.Manager.NumberOfKill == 3)
                            {
                                GameManager.Manager.mAppManager.playSound(TrippleKill, false);
                            }
                            else if (GameManager.Manager.NumberOfKill == 4)
                            {
                                GameManager.Manager.mAppManager.playSound(DieDieDie, false);
                            }
                            else if (GameManager.Manager.NumberOfKill == 5)
                            {
                                GameManager.Manager.mAppManager.playSound(Magnificent, false);
                            }
                            else if (GameManager.Manager.NumberOfKill == 6)
                            {
                                GameManager.Manager.mAppManager.playSound(Unbeleivable, false);
                            }
                            else
                            {
                                GameManager.Manager.mAppManager.playSound(Unstoppable, false);
                            }
                        });
                    }
                    else if (isHeadshot && HeadShotSound != null && !dummy)
                    {
                        vp_Timer.In(0.5f, delegate()
                        {
                            int max = 4;
                            int rndHeadShot = UnityEngine.Random.Range(0, max);
                            if(0 == rndHeadShot)
                            {
                                GameManager.Manager.mAppManager.playSound(HeadShotSound, false);
                            }else if(1 == rndHeadShot)
                            {
                                GameManager.Manager.mAppManager.playSound(HeadShotSound_Nice, false);
                            }
                            else
                            {
                                GameManager.Manager.mAppManager.playSound(HeadShotSound_Damn, false);
                            }
                        });
                    }
                    else if(!dummy)
                    {
                        // Range(0, 5) gives 0 to 4. Gotcha plays on a roll of 2, a chance of 1 in
                        // 5, or on any roll from 0 to 2 when the weapon name contains "Sniper", a
                        // chance of 3 in 5.
                        int gotchaRoll = UnityEngine.Random.Range(0, 5);
                        string weaponName = GameManager.Manager.mAppManager.PlayerEventHandler.CurrentWeaponName.Get();
                        bool lSniper = (weaponName != null) && weaponName.IndexOf("Sniper") >= 0 && gotchaRoll <= 2;
                        
                        if((2 == gotchaRoll) || lSniper)
                        {
                            vp_Timer.In(0.5f, delegate()
                            {
                                GameManager.Manager.mAppManager.playSound(GotchaSound, false);
                            });
                        }
                    }

                    // The head is hidden by deactivating the stored head child and the collider
                    // that was hit. ResurectSoldier shows them again.
                    if (isHeadshot && HeadShotExplodeFx != null && mHeadExplodeSource != null)
                    {
                        vp_Utility.Instantiate(HeadShotExplodeFx, hit.point, UnityEngine.Quaternion.identity);
                        mHeadExplode = mHeadExplodeSource.gameObject;
                        mHeadColliderExplode = hit.transform.gameObject;
                        vp_Utility.Activate(mHeadExplode, false);
                        vp_Utility.Activate(mHeadColliderExplode, false);

                        if (mMarineHD != null && HeadExplodeSound != null && GameManager.Manager.mConfig.mSFXSoundEnabled)
                        {
                            j = UnityEngine.Random.Range(0, HeadExplodeSound.Length);
                            mMarineHD.GetComponent<AudioSource>().PlayOneShot(HeadExplodeSound[j]);
                        }
                    }
                    // Started after TogglePhysics(true). The coroutine waits a fixed step, so the
                    // force lands on rigidbodies that are no longer kinematic.
                    StartCoroutine(applyForce(hit, force));
                }
                else
                {
                    int j = UnityEngine.Random.Range(0, HurtSound.Length);
                    playOneSoundEffect(HurtSound[j]);
                }
                // Sent for every counted hit on a soldier that was alive. The dead flag passed is
                // the one after this hit, so it tells matchmaking whether this hit killed.
                GameManager.Manager.matchmaking.onEnemyDamaged(mNetworkPlayer.CharacterName, damage, isHeadshot, mDead, GameManager.Manager.mAppManager.PlayerEventHandler.CurrentWeaponID.Get(),
                                                               GameManager.Manager.mAppManager.Player.transform.position, hit.point);
            }
        }
    }

    void On_DamageGrenade(Collider hit, float aForce, float aRadius, Vector3 aSourcePosition, int aDamage)
    {
        if(!gameObject.activeSelf)
        {
            return;
        }
        ensureNetworkPlayerValid();

        // Uses the same identity test as hitscan hits, but the grenade supplies the damage. No hit
        // marker, headshot or gotcha sounds exist in this path.
        CharacterController hitController = (CharacterController)hit.transform.gameObject.GetComponentInParent(typeof(CharacterController));
        Player hitNetworkPlayer = hit.transform.root.GetComponent<Player>();
        if ((hitNetworkPlayer != null) && (mNetworkPlayer != null) && hitNetworkPlayer.CharacterName.Equals(mNetworkPlayer.CharacterName) &&
            (hitController != null) && hitController.gameObject.tag.Equals("Enemy"))
        {   
            if (!mDead)
            {
                updateEnergyBar(aDamage);
            }

            if (mDead)
            {
                // Pushes a ragdoll with an impulse from the blast center, with an upward modifier
                // of 1.
                hit.GetComponent<Rigidbody>().AddExplosionForce(aForce, aSourcePosition, aRadius, 1.0F, ForceMode.Impulse);
            }
            else
            {
                if(mHealth <= 0)
                {
                    if (GameManager.Manager.WolfGrabbed)
                    {
                        if (mNetworkPlayer.CharacterName.Equals(GameManager.Manager.PlayerWhoGrabbed))
                        {
                            AnimalAI mAnimalAI = gameObject.GetComponentInChildren<AnimalAI>();
                            if(mAnimalAI != null)
                            {
                                mAnimalAI.releaseTheWolf(false, mNetworkPlayer.CharacterName);
                            }
                        }
                    }
                    TogglePhysics(true);
                    mDead = true;
                    mHealth = 0;
                    
                    GameManager.Manager.NumberOfKill += 1;
                    int j = UnityEngine.Random.Range(0, DeadSound.Length);
                    playOneSoundEffect(DeadSound[j]);

                    if (GameManager.Manager.NumberOfKill >= 2 && GameManager.Manager.NumberOfKill <= 7)
                    {
                        GameManager.Manager.mAppManager.playSound(StreakEntranceKill, false);

                        vp_Timer.In(0.8f, delegate()
                                    {
                            if (GameManager.Manager.NumberOfKill == 2)
                            {
                                GameManager.Manager.mAppManager.playSound(DoubleKill, false);
                            }
                            else if (GameManager.Manager.NumberOfKill == 3)
                            {
                                GameManager.Manager.mAppManager.playSound(TrippleKill, false);
                            }
                            else if (GameManager.Manager.NumberOfKill == 4)
                            {
                                GameManager.Manager.mAppManager.playSound(DieDieDie, false);
                            }
                            else if (GameManager.Manager.NumberOfKill == 5)
                            {
                                GameManager.Manager.mAppManager.playSound(Magnificent, false);
                            }
                            else if (GameManager.Manager.NumberOfKill == 6)
                            {
                                GameManager.Manager.mAppManager.playSound(Unbeleivable, false);
                            }
                            else
                            {
                                GameManager.Manager.mAppManager.playSound(Unstoppable, false);
                            }
                        });
                    }

                    // Applied straight away, with no wait for a fixed step. This differs from the
                    // hitscan path's applyForce coroutine.
                    hit.GetComponent<Rigidbody>().AddExplosionForce(aForce, aSourcePosition, aRadius, 1.0F, ForceMode.Impulse);
                }
                else
                {
                    int j = UnityEngine.Random.Range(0, HurtSound.Length);
                    playOneSoundEffect(HurtSound[j]);
                }
                // Reported as an explosion with headshot always false. The source and hit
                // positions are those of the grenade and the collider.
                GameManager.Manager.matchmaking.onEnemyDamaged(mNetworkPlayer.CharacterName, aDamage, false, mDead, GameManager.MULTIPLAYER_WEAPONS.EXPLOSION,
                                                               aSourcePosition, hit.transform.position);
            }
        }
    }

    private void playOneSoundEffect(AudioClip aClip)
    {
        // Respects the sound-effects setting. Head explosion sounds check the same flag
        // themselves, because they play on mMarineHD's AudioSource instead of this one.
        if(!GameManager.Manager.mConfig.mSFXSoundEnabled)
        {
            return;
        }
        GetComponent<AudioSource>().PlayOneShot(aClip);
    }

    /* Turns physics and the animation controller on/off */
    private void TogglePhysics(bool aActivate)
    {
        // The early return makes repeated calls harmless. When turning on, colliders become solid,
        // rigidbodies become dynamic, and the CharacterController and Animation switch off.
        // Turning off reverses all of this.
        if(mPhysicsActivated == aActivate)
        {
            return;
        }

        GameObject aWolf = MyConfig.getChildGameObject(gameObject, "wolf");

        var cols = gameObject.GetComponentsInChildren<Collider>();
        foreach(var col in cols)
        {
            // Colliders and rigidbodies under a child named wolf are left alone, so the grabbed
            // animal keeps its own physics state.
            if((aWolf != null) && col.transform.IsChildOf(aWolf.transform))
            {
                continue;
            }
            col.isTrigger = !aActivate;
        }
        
        var rbs = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach(var rb in rbs)
        {
            if((aWolf != null) && rb.transform.IsChildOf(aWolf.transform))
            {
                continue;
            }
            rb.isKinematic = !aActivate;
        }
        
        CharacterController characterController = transform.GetComponent<CharacterController>();
        // Turning off the controller and its collision detection stops it from fighting the
        // ragdoll colliders while dead.
        characterController.enabled = !aActivate;
        characterController.detectCollisions = !aActivate;

        mMarineAnim.enabled = !aActivate;
        mPhysicsActivated = aActivate;
    }
    
    IEnumerator applyForce(RaycastHit hit, Vector3 force)
    {
        // Slomo is read before the wait, so a toggle during that fixed step does not change this
        // push. In slomo the force is multiplied by 8.
        bool slomoActive = GameManager.Manager.mAppManager.PlayerEventHandler.SlomoActive.Get();
        yield return new WaitForFixedUpdate();
        // A failure here is logged and not thrown, for example when the hit carries no rigidbody.
        try
        {
            hit.rigidbody.AddForceAtPosition(slomoActive?(force * 8):force, hit.point);
        }
        catch(Exception ex)
        {
            GameManager.debugLog("applyForce() exception = " + ex);
        }
    }

    /// <summary>
    /// Pushes a child found by its collider name after one fixed step, with no slomo scaling.
    /// Nothing happens if no child has that name.
    /// </summary>
    public IEnumerator applyForce(Vector3 aHitPoint, Vector3 aForce, string aHitCollider)
    {
        yield return new WaitForFixedUpdate();
        GameObject hit = MyConfig.getChildGameObject(gameObject, aHitCollider);
        if(hit != null)
        {
            GameManager.debugLog("applyForce(): applying force!!");
            hit.GetComponent<Rigidbody>().AddForceAtPosition(aForce, aHitPoint);
        }
    }
}
