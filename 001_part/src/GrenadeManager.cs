/*
 * Prepares and throws a frag, flash or smoke grenade for the player. OnEnable picks the hold
 * offset and delay and finds the three hand-controller objects. showGrenade then activates the
 * matching controller and creates a kinematic grenade instance with its worker. ThrowGrenade later
 * releases that instance with a physics impulse. So showGrenade must run before ThrowGrenade,
 * because it sets mGrenade, mWorker and mOperatorGO. The hold settings come from
 * GameManager.GrenadeType at enable time, not from the type passed to the throw.
 */
using UnityEngine;

using System.Collections;

public class GrenadeManager : MonoBehaviour
{
    public float ThrowForce = 15f;
    public Vector3 HoldPositionFrag = new Vector3(0.106f,1.841f,0.566f);
    public Vector3 HoldPositionFlash = new Vector3(0.106f,1.841f,0.566f);
    public Vector3 HoldPositionSmoke = new Vector3(0.106f,1.841f,0.566f);
    public float HoldWaitTimeFrag = 0.38f;
    public float HoldWaitTimeFlash = 0.38f;
    public float HoldWaitTimeSmoke = 0.38f;


    public GameObject GrenadeFrag;
    public GameObject GrenadeFlash;
    public GameObject GrenadeSmoke;
    private GameObject[] Grenades;


    /// <summary>
    /// mOperatorGO is the player object; showGrenade sets it and the throw coroutine uses it.
    /// </summary>
    private Transform mOperator;
    private Vector3 mHoldPosition;
    private float mHoldWaitTime ;
    /// <summary>
    /// These are the grenade models held on the player. The throw looks each one up and hides it,
    /// and showGrenade shows it again on the next selection.
    /// </summary>
    private GameObject mGrenadeFrag;
    private GameObject mGrenadeFlash;
    private GameObject mGrenadeSmoke;

    private GameObject mGrenadeFragCtrl;
    private GameObject mGrenadeFlashCtrl;
    private GameObject mGrenadeSmokeCtrl;
    private GameObject mOperatorGO;
    private IGrenadeWorker mWorker;
   
    /// <summary>
    /// This is the instance that showGrenade created and internThrowGrenade launches.
    /// </summary>
    private GameObject mGrenade;

    void OnEnable()
    {
        if (GameManager.Manager == null || GameManager.Manager.mAppManager == null || GameManager.Manager.mAppManager.Player == null)
        {
            // An early return leaves the hold settings and controller references as they were. On
            // a first enable, that means a zero offset, no delay and null controllers.
            return;            
        }
        if(GameManager.Manager.GrenadeType == ((int)GameManager.BACKPACK_ITEMS.FRAG))
        {
            mHoldPosition = HoldPositionFrag;
            mHoldWaitTime = HoldWaitTimeFrag;

        }
        else if(GameManager.Manager.GrenadeType == ((int)GameManager.BACKPACK_ITEMS.SMOKE))
        {
            mHoldPosition = HoldPositionSmoke;
            mHoldWaitTime = HoldWaitTimeSmoke;
        }
        else
        {
             // Any type other than frag or smoke uses the flash settings.
             mHoldPosition = HoldPositionFlash;
            mHoldWaitTime = HoldWaitTimeFlash;
        }
        
        // These are child lookups on the player by name. showGrenade toggles them so that only the
        // controller for the chosen type stays active.
        mGrenadeFragCtrl = MyConfig.getChildGameObject(GameManager.Manager.mAppManager.Player, "Grenade_ctrl");
        mGrenadeFlashCtrl = MyConfig.getChildGameObject(GameManager.Manager.mAppManager.Player, "Grenade_ctrl1");
        mGrenadeSmokeCtrl = MyConfig.getChildGameObject(GameManager.Manager.mAppManager.Player, "Grenade_ctrl2");
        GameManager.debugLog("HoldPosition defined to "+mHoldPosition);
    }

    void OnDisable()
    {
        // Turns all three controllers back on, whichever one was last shown.
        vp_Utility.Activate(mGrenadeFragCtrl, true);
        vp_Utility.Activate(mGrenadeFlashCtrl, true);
        vp_Utility.Activate(mGrenadeSmokeCtrl, true);
    }

    /// <summary>
    /// Returns at once. The release happens after mHoldWaitTime inside the coroutine.
    /// </summary>
    public void ThrowGrenade(int aType)
    {
        StartCoroutine(internThrowGrenade(aType));
    }

    public void showGrenade(int aType)
    {
        // Hides any held models that an earlier throw found. They stay null until a throw has
        // looked them up.
        if (mGrenadeSmoke != null)
        {
            mGrenadeSmoke.GetComponent<Renderer>().enabled = false;
        }
        if (mGrenadeFlash != null)
        {
            mGrenadeFlash.GetComponent<Renderer>().enabled = false;
        }
        if (mGrenadeFlash != null)
        {
            mGrenadeFlash.GetComponent<Renderer>().enabled = false;
        }
        GameManager.debugLog("showGrenade(): type --> "+aType);
        mOperatorGO = GameManager.Manager.mAppManager.Player;
        if (aType == ((int)GameManager.BACKPACK_ITEMS.FRAG))
        {
            vp_Utility.Activate(mGrenadeFragCtrl, true);
            vp_Utility.Activate(mGrenadeFlashCtrl, false);
            vp_Utility.Activate(mGrenadeSmokeCtrl, false);
            if (mGrenadeFrag != null)
            {
                mGrenadeFrag.GetComponent<Renderer>().enabled = true;
            }
            mGrenade = Instantiate(GrenadeFrag) as GameObject;
            // The worker is read as the type-specific component, and only the frag worker is given
            // the owner's name.
            mWorker = mGrenade.GetComponent(typeof(GrenadeFrag)) as IGrenadeWorker;
            GrenadeFrag tmpWorker = (GrenadeFrag)mWorker;
            tmpWorker.PlayerOwner = GameManager.Manager.PlayerName;
        }
        else if (aType == (int)GameManager.BACKPACK_ITEMS.FLASH)
        {
            vp_Utility.Activate(mGrenadeFragCtrl, false);
            vp_Utility.Activate(mGrenadeFlashCtrl, true);
            vp_Utility.Activate(mGrenadeSmokeCtrl, false);
            if (mGrenadeFlash != null)
            {
                mGrenadeFlash.GetComponent<Renderer>().enabled = true;
            }
            mGrenade = Instantiate(GrenadeFlash) as GameObject;
            mWorker = mGrenade.GetComponent(typeof(GrenadeFlash)) as IGrenadeWorker;
        }
        else
        {
            // Any type other than frag or flash is handled as smoke.
            vp_Utility.Activate(mGrenadeFragCtrl, false);
            vp_Utility.Activate(mGrenadeFlashCtrl, false);
            vp_Utility.Activate(mGrenadeSmokeCtrl, true);
            if (mGrenadeSmoke != null)
            {
                mGrenadeSmoke.GetComponent<Renderer>().enabled = true;
            }
            mGrenade = Instantiate(GrenadeSmoke) as GameObject;
            mWorker = mGrenade.GetComponent(typeof(GrenadeSmoke)) as IGrenadeWorker; 
        }
        // Kinematic, so the grenade stays put until the throw turns physics on.
        mGrenade.GetComponent<Rigidbody>().isKinematic = true;

        if (mGrenade != null && GameManager.Manager.IsMPGameRunning())
        {
            // The thrown event and the frag sound happen only while a multiplayer game runs.
            if (GameManager.On_Grenade_Thrown != null)
            {
                GameManager.On_Grenade_Thrown(aType);
            }
            if (aType == ((int)GameManager.BACKPACK_ITEMS.FRAG) && GameManager.Manager.mConfig.mSFXSoundEnabled)
            {
                // Random.Range with ints excludes the upper bound, so soundIndex is always a valid index.
                // FragSound must not be empty.
                int soundIndex = Random.Range(0, GameManager.Manager.FragSound.Length);
                GameManager.Manager.mAppManager.playSound(GameManager.Manager.FragSound[soundIndex], false);
            }
        }
    }
    
    IEnumerator internThrowGrenade(int aType)
    {
        if (GameManager.Manager.IsMPGameRunning())
        {
            // Ammo is used up at the start of the throw, before the delay.
            GameManager.Manager.mAppManager.PlayerEventHandler.DepleteAmmo.Try();
        }
        // With the default setting, the release comes 0.38 seconds later.
        yield return new WaitForSeconds(mHoldWaitTime);
        // Unlike showGrenade, a type that matches none of these hides no held model.
        if (aType == ((int)GameManager.BACKPACK_ITEMS.FRAG))
        {
            mGrenadeFrag = MyConfig.getChildGameObject(mOperatorGO, "Grenade");
            mGrenadeFrag.GetComponent<Renderer>().enabled = false;
        }
        else if (aType == ((int)GameManager.BACKPACK_ITEMS.SMOKE)) 
        {
            mGrenadeSmoke = MyConfig.getChildGameObject(mOperatorGO, "Smoke_Grenade");
            mGrenadeSmoke.GetComponent<Renderer>().enabled = false;
        }
        else if (aType == ((int)GameManager.BACKPACK_ITEMS.FLASH))
        {
            mGrenadeFlash = MyConfig.getChildGameObject(mOperatorGO, "Flashbang_Grenade"); ;
            mGrenadeFlash.GetComponent<Renderer>().enabled = false;
        }
        // After parenting, the local position places the grenade at the hold offset in the
        // player's local space. With the default offset of 0.106, 1.841, 0.566, that is mostly up
        // and forward of the player.
        mGrenade.transform.position = mOperatorGO.transform.position;
        mGrenade.transform.parent = mOperatorGO.transform;
        mGrenade.transform.localPosition = mHoldPosition;        
        // Physics must be on before AddForce, because kinematic bodies ignore forces.
        mGrenade.GetComponent<Rigidbody>().isKinematic = false;

        if (GameManager.Manager.IsMPGameRunning())
        {
            GameManager.Manager.mAppManager.Player.GetComponent<Player>().ActiveGrenade = mGrenade;
        }
        // The impulse is camera forward times ThrowForce. With 15 and a body of mass 1, the launch
        // speed is 15 units per second.
        mGrenade.GetComponent<Rigidbody>().AddForce(GameManager.Manager.mAppManager.Camera.transform.forward * ThrowForce,ForceMode.Impulse);

        // Detached so the grenade flies on its own and does not follow the player.
        mGrenade.transform.parent = null;
        // The worker then runs the type-specific grenade behaviour.
        mWorker.processGrenade();

        yield return null;
    }
}
