/*
 * Drives one soldier in a networked match, either as this client's own player or as the copy of
 * another player. initRemotePlayer(true) marks the local copy. It subscribes to hit, weapon-change
 * and damage events and picks animation names from the player event handler. Its SyncPlayer
 * coroutine sends pose, camera pitch, animation and a packet counter to each other player at a
 * rate scaled by distance. initRemotePlayer(false) marks a remote copy. Its SyncPlayer pulls newer
 * data from the match controller, and UpdateRemotePlayer and UpdateRemoteGrenadePlayer move the
 * avatar and its grenade toward that data. The Fire and SetWeapon RPCs replay shots and weapon
 * swaps on other clients, and OnDisable undoes what initRemotePlayer set up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour {
	/// <summary>
	/// Angle in degrees used by IsTargetSeen; a remote avatar within this angle of the local
	/// player's forward direction is smoothed rather than snapped.
	/// </summary>
	public float fieldOfViewAngle = 65.0f;
	
	/// <summary>
	/// Current animation name; on the local copy updateAnimation writes it and SyncPlayer sends it
	/// with every packet.
	/// </summary>
	private string AnimationName = "Idle_06";
	private ThirdPersonSimpleAnimation animationController;
	public int SoldierColor = -1;
	/// <summary>
	/// Set by initRemotePlayer; true for the copy driven by this client's input, false for a copy
	/// mirroring another client. Almost every method branches on it.
	/// </summary>
	private bool IsOriginal;
	private vp_Shooter mShooter;
	private vp_FPPlayerEventHandler mPlayerEventHandler;
	private Transform mTopBody;
	/// <summary>
	/// Found by name in initCamera; its x Euler angle is sent as the camera pitch, or 0 is sent
	/// when it is missing.
	/// </summary>
	private GameObject mFPSCameraObj;
	private vp_FPCamera mFPSCamera;
	/// <summary>
	/// Fetched in initRemotePlayer, so On_Hit and On_SetWeapon can only send their RPCs after that
	/// call.
	/// </summary>
	private PhotonView PlayerPhotonView;
	/// <summary>
	/// True from the end of initRemotePlayer until OnDisable; restorePreviousAnimation does nothing
	/// while it is false, so timers that fire after a disable leave the animation alone.
	/// </summary>
	private bool mInitiated;
	/// <summary>
	/// Animation to return to after a timed one (hit, reload, jump, bomb planting) ends; written by
	/// updateAnimation and setJumpAnimation, read by restorePreviousAnimation.
	/// </summary>
	private string mPreviousAnimation;
	/// <summary>
	/// Time.time when death was first noticed, or -1 while alive. Fire uses it to trigger a respawn
	/// 4 seconds after death, and the remote sync path uses it to snap to the first pose received
	/// after death.
	/// </summary>
	private float mDeadInitialTimeStamp = -1;
	
	public string CharacterName;
	public int SoldierWeapon;
	public int SoldierCamo;
	public int SoldierHeadColor;
	public int SoldierHead;
	/// <summary>
	/// Last weapon ID received through SetWeapon; Fire passes whether it equals 9 to
	/// resetRadarVisibilityTimer.
	/// </summary>
	public int mLatestSoldierWeapon;
	public string Clan;
	public float RadarRemainingVisibilityTime;
	/// <summary>
	/// While this refers to a live object, packets carry its pose, and the remote copy moves it
	/// with UpdateRemoteGrenadePlayer.
	/// </summary>
	public GameObject ActiveGrenade;
	
	/// <summary>
	/// Set once the remote copy releases the grenade and starts UpdateRemoteGrenadePlayer.
	/// isGrenadeActive clears it once the grenade is gone, so the next grenade can start again.
	/// </summary>
	private bool mGrenadeMotionStarted;
	/// <summary>
	/// Multiplied by Time.deltaTime to give the Lerp fraction. With 10 and a frame time of 0.02 s,
	/// each step covers 20% of the remaining gap.
	/// </summary>
	public float SmoothingDelay = 10;
	/// <summary>
	/// Last sync data accepted on a remote copy. Its packeId stays 0 until the first packet
	/// arrives, and UpdateRemotePlayer snaps rather than lerps while it is 0.
	/// </summary>
	private PlayerSyncData mLatestState = new PlayerSyncData();
	private float fraction;
	/// <summary>
	/// Counter sent with every packet by the local copy and increased after each send; remote
	/// copies compare it through isPlayerSyncDataDirty.
	/// </summary>
	private short packeId;

	// Use this for initialization
	void Awake () {
		// Cached in Awake so it is set before initRemotePlayer runs and before any RPC handler
		// uses it.
		animationController = GetComponent<ThirdPersonSimpleAnimation>();
	}
	
	void OnEnable() {
	}
	
	/// <summary>
	/// On the local copy this removes the three static subscriptions made in initRemotePlayer and
	/// stops held actions. On a remote copy, clearing mTopBody makes the loops of
	/// UpdateRemotePlayer and UpdateRemoteGrenadePlayer exit on their next check.
	/// </summary>
	void OnDisable() {
		if (IsOriginal) {
			vp_HitscanBullet.On_Hit -= On_Hit;
			vp_FPWeaponHandler.On_SetWeapon -= On_SetWeapon;
			vp_PlayerDamageHandler.On_PlayerDamaged -= onPlayerDamaged;
			// mPlayerEventHandler is assigned only in the local branch of initRemotePlayer, so
			// this check covers a disable that happens before initialisation.
			if (mPlayerEventHandler!=null) {
				mPlayerEventHandler.Unregister (this);
				mPlayerEventHandler.Attack.Stop();
				mPlayerEventHandler.Run.Stop();
				mPlayerEventHandler.Zoom.Stop();
				mPlayerEventHandler.Crouch.Stop();
				mPlayerEventHandler.Jump.Stop();
			}
		} else {
			mTopBody = null;
		}
		mInitiated = false;
	}
	
	/// <summary>
	/// Subscribed only on the local copy. It forwards each hitscan hit point to every other client,
	/// where the copy of this player runs Fire.
	/// </summary>
	void On_Hit(Vector3 aHitPosition) {
		PlayerPhotonView.RPC("Fire", PhotonTargets.Others, aHitPosition);
	}
	
	[PunRPC]
	public void Fire(Vector3 aHitPosition)
	{
		// If this avatar is dead while a multiplayer game runs, the first incoming shot records
		// the time, and a shot arriving 4 or more seconds later asks the match controller to
		// respawn this character at Vector3.zero. For example, with death noticed at 10.0 s, a
		// shot at 12.0 s does nothing and a shot at 14.5 s respawns.
		if (animationController.isDead() && PhotonNetwork.room!=null && GameManager.Manager.IsMPGameRunning()) {
			if (mDeadInitialTimeStamp<0) {
				mDeadInitialTimeStamp = Time.time;
			} else if (Time.time - mDeadInitialTimeStamp >= 4) {
				GameManager.Manager.matchmaking.controller.Respawn(CharacterName, Vector3.zero);
			}
		}
		// mShooter is set only by SetWeapon, so shots that arrive before any weapon RPC skip the
		// fire effect and the radar reset.
		if (!(mShooter == null)) {
			mShooter.LightFire(aHitPosition);
			animationController.resetRadarVisibilityTimer(mLatestSoldierWeapon==9);
		}
	}
	
    [PunRPC]
    public void SetWeapon(int aWeaponID, int aCamoIdx)
    {
		GameManager.debugLog ("Player::SetWeapon(): aWeaponID = " + aWeaponID + ", Camo --> " + aCamoIdx);
		// ID 31 returns before anything is stored, so SoldierWeapon, SoldierCamo and mShooter keep
		// their previous values; updateAnimation plays throw_grenade_01 for the same ID.
		if (aWeaponID==31) {
			return;
		}
		// Runs before SoldierWeapon is overwritten, so the manager receives both the previous and
		// the new weapon ID.
		GameManager.Manager.setEnemyWeaponForPlayer(CharacterName, SoldierWeapon, aWeaponID, aCamoIdx);
		SoldierWeapon = aWeaponID;
		SoldierCamo = aCamoIdx;
        mLatestSoldierWeapon = aWeaponID;
	    // Fetched again after each change so that Fire uses whichever vp_Shooter is now under this
	    // object.
	    mShooter = GetComponentInChildren<vp_Shooter>();
    }
	
	public void On_SetWeapon(int aWeaponID) {
		GameManager.debugLog ("MatchController::On_SetWeapon(): aWeaponID = " + aWeaponID);
		// Camo stays 0 when the ID matches neither configured weapon. For example, primary index 3
		// maps to ID 4 and takes the primary camo, and secondary index 2 maps to ID 22 and takes
		// the secondary camo.
		int camoIdx = 0;
		if (GameManager.Manager.mConfig.getPrimaryWeapon()+1==aWeaponID)
		{
			camoIdx = GameManager.Manager.mConfig.getPrimaryCamo();
		}
		else if (GameManager.Manager.mConfig.getSecondaryWeapon()+19+1==aWeaponID) 
		{
			camoIdx = GameManager.Manager.mConfig.getSecondaryCamo();
		}
		GameManager.debugLog ("MatchController::On_SetWeapon(): Camo found = " + camoIdx);
		// Other clients run SetWeapon with this ID and camo; the local animation is then
		// recomputed for the new weapon type.
		PlayerPhotonView.RPC("SetWeapon", PhotonTargets.Others, aWeaponID, camoIdx);
		updateAnimation(false);
	}
	
	/// <summary>
	/// Started once per copy by initRemotePlayer and loops forever, yielding at least once per
	/// frame. The local copy chooses which other players are due a packet and sends it. A remote
	/// copy pulls newer state from the match controller whenever it is available.
	/// </summary>
	IEnumerator SyncPlayer() {
		// Maps a player name to the time in ms since startup when that player is next due a
		// packet. A new entry stores the rate itself, so the first packet goes out once the time
		// since startup passes that value.
		Dictionary<string, int> playersNextTick = new Dictionary<string, int>();
		// One array per recipient count, so the send call gets an array whose length equals the
		// number of recipients without allocating each tick; players8 collects the selection.
		PhotonPlayer [] players8 = new PhotonPlayer[8];
		PhotonPlayer [] players7 = new PhotonPlayer[7];
		PhotonPlayer [] players6 = new PhotonPlayer[6];
		PhotonPlayer [] players5 = new PhotonPlayer[5];
		PhotonPlayer [] players4 = new PhotonPlayer[4];
		PhotonPlayer [] players3 = new PhotonPlayer[3];
		PhotonPlayer [] players2 = new PhotonPlayer[2];
		PhotonPlayer [] players1 = new PhotonPlayer[1];
		int selectedCount=0;
		float rotCamX = 0;
		while (true) {
			if (IsOriginal) {
				// While the local player is dead or flying, nothing is sent and the due times stay
				// as they are.
				if (mPlayerEventHandler.Dead.Active || mPlayerEventHandler.Fly.Active) {
					yield return 0;
					continue;
				}
				selectedCount = 0;
				bool grenadeActive = false;
				int currentMsSinceStart = (int)(Time.realtimeSinceStartup * 1000);
				for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
					PhotonPlayer player = PhotonNetwork.playerList[i];
					if (player!=null && !player.IsLocal) {
						int syncRate = GameManager.Manager.matchmaking.controller.getPlayerSyncRate(player.name);
						//Do further network optimization only for SF players(not kickovers)
						bool kickedOverEnemy = syncRate > 90;
						GameObject enemy = GameManager.Manager.getEnemyForPlayer(player.name);
						//Do not update far enought players at a time, sync them leater.
						if (enemy!=null) {
							// Worked example: a base rate of 100 (above 90) becomes 150 at 70
							// units and 120 at 40 units; a base rate of 80 becomes 160 at 70 units
							// and 120 at 40 units.
							float dist = Vector3.Distance(GameManager.Manager.mAppManager.Player.transform.position, enemy.transform.position);
							if (dist > 60) {
								syncRate = (int)(syncRate * (kickedOverEnemy ? 1.5f:2f));
							} else if (dist > 30) {
								syncRate = (int)(syncRate * (kickedOverEnemy ? 1.2f:1.5f));
							}
							// A player within 7 units, or one who is dead, gets 90 ms no matter
							// how the rate was scaled above.
							if (dist <= 7 || GameManager.Manager.matchmaking.controller.isPlayerDead(player.name)) {
								syncRate = 90; //mind sync units in ms units for network efficiency.
							}
							// A grenade in flight forces 90 ms for every player and sets
							// grenadeActive, so these packets carry the grenade pose.
							if (isGrenadeActive()) {
								syncRate = 90;
								grenadeActive = true;
							}
						}
						
						// Only the first rate is stored here; later rates take effect through the
						// rescheduling below.
						if (!playersNextTick.ContainsKey(player.name)) {
							playersNextTick.Add(player.name, syncRate);
						}
						
						// A due player is added to players8 and rescheduled; at 5000 ms with a
						// rate of 150, the next packet is due after 5150 ms.
						if (currentMsSinceStart > playersNextTick[player.name]) {
							players8[selectedCount] = player;
							playersNextTick[player.name] = currentMsSinceStart + syncRate;
							selectedCount++;
						}
					}
				}
				
				// A frame passes between selection and sending, so the pose is read a frame later
				// and the grenade is checked again below.
				yield return 0;
				
				if (selectedCount > 0) {
					rotCamX = 0;
					if (mFPSCameraObj != null) {
						rotCamX = mFPSCameraObj.transform.rotation.eulerAngles.x;
					}
					switch (selectedCount) {
					case 1: 
						players1[0] = players8[0];
						// The grenade pose is sent only if a grenade was active during selection
						// and still exists now. If it was destroyed during the yielded frame, a
						// plain sync is sent instead.
						if (!grenadeActive || !isGrenadeActive()) {
							GameManager.Manager.matchmaking.syncPlayer(transform.position, transform.rotation, rotCamX, AnimationName, packeId, players1);
						} else {
							GameManager.Manager.matchmaking.syncPlayerAndGrenade(transform.position, transform.rotation, rotCamX, AnimationName, packeId, ActiveGrenade.transform.position, 
				                             ActiveGrenade.transform.rotation, players1);
						}
						break;
					case 2: 
						// Copies the first selectedCount selections into the array whose length
						// matches the recipient count.
						for (int i = 0; i < selectedCount; i++) {
							players2[i] = players8[i];
						}
						if (!grenadeActive || !isGrenadeActive()) {
							GameManager.Manager.matchmaking.syncPlayer(transform.position, transform.rotation, rotCamX, AnimationName, packeId, players2);
						} else {
							GameManager.Manager.matchmaking.syncPlayerAndGrenade(transform.position, transform.rotation, rotCamX, AnimationName, packeId, ActiveGrenade.transform.position, 
				                             ActiveGrenade.transform.rotation, players2);
						}
						break;
					case 3: 
						for (int i = 0; i < selectedCount; i++) {
							players3[i] = players8[i];
						}
						if (!grenadeActive || !isGrenadeActive()) {
							GameManager.Manager.matchmaking.syncPlayer(transform.position, transform.rotation, rotCamX, AnimationName, packeId, players3);
						} else {
							GameManager.Manager.matchmaking.syncPlayerAndGrenade(transform.position, transform.rotation, rotCamX, AnimationName, packeId, ActiveGrenade.transform.position, 
				                             ActiveGrenade.transform.rotation, players3);
						}
						break;
					case 4: 
						for (int i = 0; i < selectedCount; i++) {
							players4[i] = players8[i];
						}
						if (!grenadeActive || !isGrenadeActive()) {
							GameManager.Manager.matchmaking.syncPlayer(transform.position, transform.rotation, rotCamX, AnimationName, packeId, players4);
						} else {
							GameManager.Manager.matchmaking.syncPlayerAndGrenade(transform.position, transform.rotation, rotCamX, AnimationName, packeId, ActiveGrenade.transform.position, 
				                             ActiveGrenade.transform.rotation, players4);
						}
						break;
					case 5: 
						for (int i = 0; i < selectedCount; i++) {
							players5[i] = players8[i];
						}
						if (!grenadeActive || !isGrenadeActive()) {
							GameManager.Manager.matchmaking.syncPlayer(transform.position, transform.rotation, rotCamX, AnimationName, packeId, players5);
						} else {
							GameManager.Manager.matchmaking.syncPlayerAndGrenade(transform.position, transform.rotation, rotCamX, AnimationName, packeId, ActiveGrenade.transform.position, 
				                             ActiveGrenade.transform.rotation, players5);
						}
						break;
					case 6: 
						for (int i = 0; i < selectedCount; i++) {
							players6[i] = players8[i];
						}
						if (!grenadeActive || !isGrenadeActive()) {
							GameManager.Manager.matchmaking.syncPlayer(transform.position, transform.rotation, rotCamX, AnimationName, packeId, players6);
						} else {
							GameManager.Manager.matchmaking.syncPlayerAndGrenade(transform.position, transform.rotation, rotCamX, AnimationName, packeId, ActiveGrenade.transform.position, 
				                             ActiveGrenade.transform.rotation, players6);
						}
						break;
					case 7: 
						for (int i = 0; i < selectedCount; i++) {
							players7[i] = players8[i];
						}
						if (!grenadeActive || !isGrenadeActive()) {
							GameManager.Manager.matchmaking.syncPlayer(transform.position, transform.rotation, rotCamX, AnimationName, packeId, players7);
						} else {
							GameManager.Manager.matchmaking.syncPlayerAndGrenade(transform.position, transform.rotation, rotCamX, AnimationName, packeId, ActiveGrenade.transform.position, 
				                             ActiveGrenade.transform.rotation, players7);
						}
						break;
					case 8: 
						if (!grenadeActive || !isGrenadeActive()) {
							GameManager.Manager.matchmaking.syncPlayer(transform.position, transform.rotation, rotCamX, AnimationName, packeId, players8);
						} else {
							GameManager.Manager.matchmaking.syncPlayerAndGrenade(transform.position, transform.rotation, rotCamX, AnimationName, packeId, ActiveGrenade.transform.position, 
				                             ActiveGrenade.transform.rotation, players8);
						}
						
						break;
					}
					// Increased only when a packet was actually sent, so receivers see one new ID
					// per send.
					packeId++;
				}
				
				
			} else if (GameManager.Manager.matchmaking.controller.isPlayerSyncDataDirty(CharacterName, mLatestState.packeId)) {
				//update player state sent from the network if available.
				
				if (!animationController.isDead()) {
					// A stored death time means the avatar was seen dead since the last accepted
					// packet.
					bool deadBefore = mDeadInitialTimeStamp > 0;
					PlayerSyncData latestState = GameManager.Manager.matchmaking.controller.getPlayerSyncData(CharacterName);
					rotCamX = latestState.rotCamX;
					// The received pitch is an Euler angle from 0 to 360. Values of 270 or more
					// are mapped to negative, clamped to ±45, then negated for the top body. For
					// example, 350 becomes -10 and is stored as 10, 30 is stored as -30, and 300
					// becomes -60, is clamped to -45 and is stored as 45.
					if (latestState.rotCamX >= 270) {
						rotCamX = latestState.rotCamX - 360;
					}
					if (rotCamX > 45) {
						rotCamX = 45;
					} else if (rotCamX < -45) {
						rotCamX = -45;
					}
					latestState.rotCamX = -rotCamX;
					mLatestState = latestState;
					// On the first packet with a non-zero grenade position, the grenade is placed
					// 1.5 units above the avatar, its physics is enabled and its smoothing
					// coroutine starts. mGrenadeMotionStarted stops this block from repeating.
					if (isGrenadeActive() && !mGrenadeMotionStarted && mLatestState.posG != Vector3.zero) {
						ActiveGrenade.transform.position = new Vector3(gameObject.transform.position.x, 
                				gameObject.transform.position.y + 1.5f, 
                				gameObject.transform.position.z);
						ActiveGrenade.GetComponent<Rigidbody>().isKinematic = false;
						mGrenadeMotionStarted = true;
						StartCoroutine(UpdateRemoteGrenadePlayer());
					}
					
					// After a death, jumps straight to the new pose instead of lerping from where
					// the body fell.
					if (deadBefore) {
						transform.position = mLatestState.pos;
						transform.rotation = mLatestState.rot;
					}
					// Marks the avatar alive, which lets UpdateRemotePlayer move it again.
					mDeadInitialTimeStamp = -1;
					
				} else if (mDeadInitialTimeStamp < 0) {
					// While the avatar is dead, incoming data is not applied; only the first dead
					// frame records the time.
					mDeadInitialTimeStamp = Time.time;
				}
			}
			yield return 0;
		}
    }

    /// <summary>
    /// True while ActiveGrenade is not null. Unity's overloaded comparison also treats a destroyed
    /// object as null. Every false result clears mGrenadeMotionStarted as a side effect.
    /// </summary>
    private bool isGrenadeActive()
    {
        if (ActiveGrenade != null && ActiveGrenade.gameObject != null)
            return true;

		mGrenadeMotionStarted = false;
        return false;
    }

    /// <summary>
    /// Runs on remote copies every 0.028 s while mTopBody is set, and applies mLatestState unless
    /// the avatar is dead or a death time is stored. It lerps when the local player is dead or this
    /// avatar is within the local player's view angle. Otherwise, and before the first packet, it
    /// snaps to the received pose.
    /// </summary>
    IEnumerator UpdateRemotePlayer() {
		while (mTopBody!=null) {
			if (!animationController.isDead() && mDeadInitialTimeStamp<0) {
				if (mLatestState.packeId>0) {
					if (GameManager.Manager.mAppManager.PlayerEventHandler.Dead.Active || IsTargetSeen(transform.position)) { 
						transform.position = Vector3.Lerp(transform.position, mLatestState.pos, Time.deltaTime * SmoothingDelay);
						transform.rotation = Quaternion.Lerp(transform.rotation, mLatestState.rot, Time.deltaTime * SmoothingDelay);
						animationController.soldierTopBodyRotation = Mathf.Lerp(animationController.soldierTopBodyRotation, mLatestState.rotCamX, Time.deltaTime * SmoothingDelay);
						animationController.animationName = mLatestState.animName;
					} else {
						transform.position = mLatestState.pos;
						transform.rotation = mLatestState.rot;
						animationController.soldierTopBodyRotation = mLatestState.rotCamX;
						animationController.animationName = mLatestState.animName;
					}
				} else {
					transform.position = mLatestState.pos;
					transform.rotation = mLatestState.rot;
					animationController.soldierTopBodyRotation = mLatestState.rotCamX;
					animationController.animationName = mLatestState.animName;
				}
			}
			// The Lerp fraction uses Time.deltaTime, the frame time, not this 0.028 s interval.
			yield return new WaitForSeconds(0.028f);
		}
		GameManager.debugLog("UpdateRemotePlayer(): EXITING UPADTE COROUTINE!!");
    }

    /// <summary>
    /// Each frame this lerps the grenade toward the received grenade pose. It stops as soon as the
    /// grenade is gone or the motion flag is cleared, and it waits without moving while no packet
    /// has arrived.
    /// </summary>
    IEnumerator UpdateRemoteGrenadePlayer() {
		while (mTopBody!=null) {
			if (mLatestState.packeId>0) {
				if (isGrenadeActive() && mGrenadeMotionStarted) {
					ActiveGrenade.transform.position = Vector3.Lerp(ActiveGrenade.transform.position, mLatestState.posG, Time.deltaTime * SmoothingDelay);
					ActiveGrenade.transform.rotation = Quaternion.Lerp(ActiveGrenade.transform.rotation, mLatestState.rotG, Time.deltaTime * SmoothingDelay);
				} else {
					GameManager.debugLog("UpdateRemoteGrenadePlayer(): ABORTING UPADTE COROUTINE!!");
					yield break;
				}
			}
			yield return 0;
		}
		GameManager.debugLog("UpdateRemoteGrenadePlayer(): EXITING UPADTE COROUTINE!!");
    }

    bool IsTargetSeen(Vector3 aTarget)
    {
        // Vector3.Angle returns 0 to 180 degrees in 3D, so a target directly behind gives 180.
        // With the default 65, a target 60 degrees off the forward direction counts as seen.
        Vector3 direction = aTarget - GameManager.Manager.mAppManager.Player.transform.position;
        Vector3 ownForwardVector = GameManager.Manager.mAppManager.Player.transform.forward;
        float angle = Vector3.Angle(direction, ownForwardVector);
        return angle <= fieldOfViewAngle;
    }

    public void initRemotePlayer(bool aOriginal)
    {
		// Call this once after spawning. The remote branch reads CharacterName and the appearance
		// fields, so they must be set before the call. Both branches start SyncPlayer.
		this.IsOriginal = aOriginal;
		GameManager.debugLog("initRemotePlayer() " + IsOriginal);
		PlayerPhotonView = GetComponent<PhotonView>();
		// These are PhotonNetwork's global rates and are set again each time any Player is
		// initialised.
		PhotonNetwork.sendRate = 15;
		PhotonNetwork.sendRateOnSerialize = 1;
		packeId = 0;
		if (!IsOriginal) {
			// If this bone path is not found, mTopBody stays null and UpdateRemotePlayer exits at
			// once.
			mTopBody = transform.Find("marineHD_NEW/Root_Bone/Bip01/Bip01 Pelvis/Bip01 Spine");
			GameManager.debugLog("mTopBody = " + mTopBody);
			GameObject playerObject = GameManager.Manager.getEnemyForPlayer(CharacterName);
			if (playerObject!=null) {
				GameManager.Manager.mConfig.setSoldierTexture(-1, playerObject, CharacterName, SoldierColor, SoldierHead, SoldierHeadColor);
			} else {
				GameManager.debugLog("initRemotePlayer(): player object could not be found, abort. = " + CharacterName);
			}
			animationController.playerName = CharacterName;
			StartCoroutine(UpdateRemotePlayer());
		} else {
			vp_HitscanBullet.On_Hit += On_Hit;
			vp_FPWeaponHandler.On_SetWeapon += On_SetWeapon;
			vp_PlayerDamageHandler.On_PlayerDamaged += onPlayerDamaged;
			initCamera();
	
			mPlayerEventHandler = GameManager.Manager.mAppManager.PlayerEventHandler;
			// Registering with the event handler binds the OnStart_ and OnStop_ methods below to
			// its activities.
			mPlayerEventHandler.Register(this);
			// Equips the configured primary weapon, using the same index-plus-one ID that
			// On_SetWeapon matches for its camo.
			mPlayerEventHandler.SetWeapon.TryStart(GameManager.Manager.mConfig.getPrimaryWeapon()+1);
			
			animationController.animationName = "Idle_06";
		}
		mInitiated = true;
		StartCoroutine(SyncPlayer());
	}
	
	private void initCamera() {
		mFPSCameraObj = GameObject.Find("FPSCamera");
		if (mFPSCameraObj!=null) {
			mFPSCamera = mFPSCameraObj.GetComponent<vp_FPCamera>();
			// Resets the camera rotation to zero; without the camera object the pitch sent stays
			// 0.
			mFPSCamera.SetRotation (new Vector2 (0, 0), true, true);
		}
	}
	
	//ANIMATION STUFF:
	void OnStart_Run(){
		// Each OnStart_ and OnStop_ handler recomputes AnimationName from all currently active
		// activities, not just the one that changed, so starting and stopping an activity make the
		// same call.
		updateAnimation();
	}
	void OnStop_Run(){
		updateAnimation();
	}

	void OnStart_Reload(){
		// After 2 s, restorePreviousAnimation reverts the animation only if it is still one of the
		// timed animations.
		vp_Timer.In(2.0f, restorePreviousAnimation);
		updateAnimation();
	}
	void OnStop_Reload(){
		updateAnimation();
	}
	
	void OnStart_Walk(){
		updateAnimation();
	}
	void OnStop_Walk(){
		updateAnimation();
	}
	void OnStart_WalkBack(){
		updateAnimation();
	}
	void OnStop_WalkBack(){
		updateAnimation();
	}
	void OnStart_StrafeLeft(){
		updateAnimation();
	}
	void OnStop_StrafeLeft(){
		updateAnimation();
	}
	void OnStart_StrafeRight(){
		updateAnimation();
	}
	void OnStop_StrafeRight(){
		updateAnimation();
	}
	void OnStart_BombPlanting(){
		vp_Timer.In(2.0f, restorePreviousAnimation);
		updateAnimation();
	}
	void OnStop_BombPlanting(){
		updateAnimation();
	}
	void OnStart_Attack(){
		updateAnimation();
	}
	void OnStop_Attack(){
		updateAnimation();
	}
	

	void OnStart_Jump(){
		// The jump animation is held for 1 s with MegaSpeed and 0.6 s otherwise.
		vp_Timer.In(GameManager.Manager.MegaSpeed ? 1 : 0.6f, restorePreviousAnimation);
		updateAnimation();
	}
	void OnStop_Jump(){
		updateAnimation();
	}
	
	void OnStart_Zoom(){
		updateAnimation();
	}
	void OnStop_Zoom(){
		updateAnimation();
	}
	void OnStart_Crouch(){
		updateAnimation();
	}
	void OnStop_Crouch(){
		updateAnimation();
	}
	
	void onPlayerDamaged(int aDamage) {
		// Only positive damage plays the hit animation, which is held for 0.5 s.
		// updateAnimation(true) chooses it only when no movement, crouch or attack branch matches
		// first.
		if (aDamage > 0) {
			vp_Timer.In(0.5f, restorePreviousAnimation);
			updateAnimation(true);
		}
	}
	
	void restorePreviousAnimation() {
		// Acts only when the current animation is a timed one; others, such as run_03 or
		// throw_grenade_01, stay as they are. If the stored previous animation is itself timed,
		// the idle for the weapon type is used instead. For example, hit_02 over reload_rifle
		// restores Idle_06, or firing_pistol_idle with a pistol.
		if (mInitiated && gameObject.activeSelf && !string.IsNullOrEmpty(mPreviousAnimation)) {
			bool isPistol = false;
			bool isKnife = false;
			vp_Shooter weaponHandler = GameManager.Manager.mAppManager.Player.GetComponentInChildren<vp_Shooter>();
			if (weaponHandler!=null) {
				isPistol = (weaponHandler.transform.name.IndexOf("Pistol") >= 0);
				isKnife = (weaponHandler.transform.name.IndexOf("Knife") >= 0);
			}
			string restoredAnimation = mPreviousAnimation;
			if (AnimationName.Equals("hit_02") 
			    || AnimationName.Equals("hit_02_pistol") 
			    || AnimationName.Equals("hit_02_knife") 
			    || AnimationName.Equals("reload_rifle")
				|| AnimationName.Equals("working_01")
				|| AnimationName.Equals("jump_start")) {
				
				if (mPreviousAnimation.Equals("reload_rifle")
				    || mPreviousAnimation.Equals("hit_02")
				    || mPreviousAnimation.Equals("hit_02_pistol")
				    || mPreviousAnimation.Equals("hit_02_knife")
				    || mPreviousAnimation.Equals("run_jump_start")
				    || mPreviousAnimation.Equals("run_jump_pistol")
				    || mPreviousAnimation.Equals("run_jump_knife")
					|| mPreviousAnimation.Equals("working_01")
					|| mPreviousAnimation.Equals("jump_start")) {
					
					restoredAnimation = isPistol ? "firing_pistol_idle":isKnife ? "knife_attack_idle":"Idle_06";	
				}
				AnimationName = restoredAnimation;
			}
		}
	}
	
	void setJumpAnimation(bool isPistol, bool isKnife, string aAnim) {
		// When a jump replaces a jump, the idle for the weapon type is saved instead of the jump,
		// so restoring never returns to a jump animation.
		if (AnimationName.Equals("run_jump_start")
		    || AnimationName.Equals("run_jump_pistol")
		    || AnimationName.Equals("run_jump_knife")
		    || AnimationName.Equals("jump_start")) {
			
			mPreviousAnimation = isPistol ? "firing_pistol_idle":isKnife ? "knife_attack_idle":"Idle_06";
		} else {
			mPreviousAnimation = AnimationName;
		}
		AnimationName = aAnim;
	}
	
	
	void updateAnimation(bool aDamaging = false) {
		// Runs only on the local copy, and the first matching branch wins. The order is bomb
		// planting, weapon 31, run, walk, walk back, strafe left, strafe right, jump, crouch,
		// attack, damage, reload, then idle. Because the ternaries test the pistol first, a
		// shooter whose name contains both "Pistol" and "Knife" counts as a pistol.
		if (IsOriginal) {
			bool slowFiring = false;
			bool mediumFiring = false;
			bool fastFiring = false;
			bool isPistol = false;
			bool isKnife = false;
			int currentWeaponID = GameManager.Manager.mAppManager.PlayerEventHandler.CurrentWeaponID.Get();
			vp_Shooter weaponHandler = GameManager.Manager.mAppManager.Player.GetComponentInChildren<vp_Shooter>();
			if (weaponHandler!=null) {
				// The firing rate picks the rifle firing animation. For example, rate 0.1 gives
				// fastFiring, which plays "firing_03_standing"; 0.25 gives "firing_02_standing";
				// 0.5 gives "firing_01_standing".
				if (weaponHandler.ProjectileFiringRate < 0.2f) {
					fastFiring = true;
				} else if (weaponHandler.ProjectileFiringRate < 0.3f) {
					mediumFiring = true;
				} else {
					slowFiring = true;
				}
				isPistol = (weaponHandler.transform.name.IndexOf("Pistol") >= 0);
				isKnife = (weaponHandler.transform.name.IndexOf("Knife") >= 0);
			}
			
			if (mPlayerEventHandler.BombPlanting.Active) {
				mPreviousAnimation = isPistol ? "firing_pistol_idle":isKnife ? "knife_attack_idle":"Idle_06";
				AnimationName = "working_01";
			} else if (currentWeaponID==31) {
				mPreviousAnimation = isPistol ? "firing_pistol_idle":isKnife ? "knife_attack_idle":"Idle_06";
				AnimationName = "throw_grenade_01";
			} else if (mPlayerEventHandler.Run.Active) {
				if (mPlayerEventHandler.Attack.Active) {
					AnimationName = isPistol ? "run_shooting_pistol":isKnife ? "run_shooting_knife":"run_shooting";
				} else if (mPlayerEventHandler.Jump.Active) {
					setJumpAnimation(isPistol, isKnife, isPistol ? "run_jump_pistol":isKnife ? "run_jump_knife":"run_jump_start");
				} else {
					AnimationName = isPistol ? "run_03_pistol":isKnife ? "run_03_knife":"run_03";
				}
			} else if (mPlayerEventHandler.Walk.Active) {
				if (mPlayerEventHandler.Jump.Active) {
					setJumpAnimation(isPistol, isKnife, isPistol ? "jump_start_pistol":isKnife ? "jump_start_knife":"jump_start");
				} else if (mPlayerEventHandler.Crouch.Active) {
					if (mPlayerEventHandler.Attack.Active) {
						AnimationName = isPistol ? "squat_walk_shoot_pistol":isKnife ? "squat_walk_shoot_knife":"squat_walk_shoot";
					} else {
						AnimationName = isPistol ? "squat_walk_01_pistol":isKnife ? "squat_walk_01_knife":"squat_walk_01";
					}
				} else if (mPlayerEventHandler.Attack.Active) {
					AnimationName = isPistol ? "firing_pistol_02":isKnife ? "knife_attack_01":slowFiring ? "firing_01_standing":mediumFiring ? "firing_02_standing":"firing_03_standing";
				} else {
					AnimationName = isPistol ? "walk_02_pistol":isKnife ? "walk_02_knife":"walk_02";
				}
			} else if (mPlayerEventHandler.WalkBack.Active) {
				if (mPlayerEventHandler.Jump.Active) {
					setJumpAnimation(isPistol, isKnife, isPistol ? "jump_start_pistol":isKnife ? "jump_start_knife":"jump_start");
				} else if (mPlayerEventHandler.Crouch.Active) {
					if (mPlayerEventHandler.Attack.Active && isKnife) { 
						AnimationName = "fire_02_squat_knife";
					} else {
						AnimationName = isPistol ? "squat_back_pistol":isKnife ? "squat_back_knife":"squat_back";
					} 
				} else if (mPlayerEventHandler.Attack.Active) {
					AnimationName = isPistol ? "firing_pistol_02":isKnife ? "knife_attack_01":slowFiring ? "firing_01_standing":mediumFiring ? "firing_02_standing":"firing_03_standing";
				} else {
					AnimationName = isPistol ? "walk_back_pistol":isKnife ? "walk_back_knife":"walk_back";
				}
			} else if (mPlayerEventHandler.StrafeLeft.Active) {
				if (mPlayerEventHandler.Jump.Active) {
					setJumpAnimation(isPistol, isKnife, isPistol ? "jump_start_pistol":isKnife ? "jump_start_knife":"jump_start");
				} else if (mPlayerEventHandler.Crouch.Active) {
					if (mPlayerEventHandler.Attack.Active && isKnife) {
						AnimationName = "fire_02_squat_knife";
					} else {
						AnimationName = isPistol ? "squat_left_pistol":isKnife ? "squat_left_knife":"squat_left";
					}
				} else if (mPlayerEventHandler.Attack.Active && isKnife) {
					AnimationName = "knife_attack_01";
				} else {
					AnimationName = isPistol ? "walk_left_pistol":isKnife ? "walk_left_knife":"walk_left";
				}
			} else if (mPlayerEventHandler.StrafeRight.Active) {
				if (mPlayerEventHandler.Jump.Active) {
					setJumpAnimation(isPistol, isKnife, isPistol ? "jump_start_pistol":isKnife ? "jump_start_knife":"jump_start");
				} else if (mPlayerEventHandler.Crouch.Active) {
					if (mPlayerEventHandler.Attack.Active && isKnife) {
						AnimationName = "fire_02_squat_knife";
					} else {
						AnimationName = isPistol ? "squat_right_pistol":isKnife ? "squat_right_knife":"squat_right";
					}
				} else if (mPlayerEventHandler.Attack.Active && isKnife) {
					AnimationName = "knife_attack_01";
				} else {
					AnimationName = isPistol ? "walk_right_pistol":isKnife ? "walk_right_knife":"walk_right";
				}
			} else if (mPlayerEventHandler.Jump.Active) {
				setJumpAnimation(isPistol, isKnife, isPistol ? "jump_start_pistol":isKnife ? "jump_start_knife":"jump_start");
			} else if (mPlayerEventHandler.Crouch.Active) {
				if (mPlayerEventHandler.Attack.Active) {
					AnimationName = isPistol ? "firing_02_squat_pistol":isKnife ? "fire_02_squat_knife":slowFiring ? "firing_01_squat":mediumFiring ? "firing_02_squat":"firing_03_squat";
				} else {
					AnimationName = isPistol ? "squat_idle_02_pistol":isKnife ? "squat_idle_02_knife":"squat_idle_02";
				}
			} else if (mPlayerEventHandler.Attack.Active) {
				AnimationName = isPistol ? "firing_pistol_02":isKnife ? "knife_attack_01":slowFiring ? "firing_01_standing":mediumFiring ? "firing_02_standing":"firing_03_standing";
			} else if (aDamaging) {
				if (AnimationName.Equals("hit_02") || AnimationName.Equals("hit_02_pistol") || AnimationName.Equals("hit_02_knife")) {
					mPreviousAnimation = isPistol ? "firing_pistol_idle":isKnife ? "knife_attack_idle":"Idle_06";
				} else {
					mPreviousAnimation = AnimationName;
				}
				AnimationName = isPistol ? "hit_02_pistol":isKnife ? "hit_02_knife":"hit_02";
			} else if (mPlayerEventHandler.Reload.Active) {
				if (AnimationName.Equals("reload_rifle")) {
					mPreviousAnimation = isPistol ? "firing_pistol_idle":"Idle_06";
				} else {
					mPreviousAnimation = AnimationName;
				}
				AnimationName = "reload_rifle";
			} else {
				AnimationName = isPistol ? "firing_pistol_idle":isKnife ? "knife_attack_idle":"Idle_06";
			}
		}
	}
	

	/// <summary>
	/// Holds one received player state. Assigning it to mLatestState copies it by value. A zero
	/// posG means no grenade pose was sent, and after receipt rotCamX holds the clamped, negated
	/// pitch.
	/// </summary>
	public struct PlayerSyncData
	{
		public Vector3 pos;
		public Quaternion rot;
		public string animName;
		public float rotCamX;
		public short packeId;

		//grenade:
		public Vector3 posG;
		public Quaternion rotG;
	}
	
}
