using System.Collections;

/// <summary>
/// Holds one grenade of the chosen type at HoldPosition, throws copies on Fire1 and cycles types on
/// Fire2. Each throw makes fresh clones of the grenade and its effects. The assigned scene objects
/// serve as templates and as the held grenade.
/// </summary>
[System.Serializable]
public class Grenades : UnityEngine.MonoBehaviour
{
  public UnityEngine.GameObject GrenadeExplodeParent; //create explode parent
  public UnityEngine.ParticleSystem GrenadeVideoParticles; // create prefab of particle
  public UnityEngine.ParticleSystem GrenadeSmokeParticles;
  public UnityEngine.ParticleSystem GrenadeSparkParticles;
  public UnityEngine.Light GrenadeExplodeLight;
  public UnityEngine.AudioSource GrenadeExplodeAudio;
  public UnityEngine.AudioSource SmokeGrenadeAudio;
  public UnityEngine.GameObject GrenadeScorchMark; //create scorch mark
  public UnityEngine.GameObject Grenade; //your grenade prefab, must have a rigidbody
  public UnityEngine.GameObject SmokeGrenade; //your smoke grenade prefab
  public UnityEngine.ParticleSystem SmokeGrenadeParticles;
  public UnityEngine.ParticleSystem SmokeGrenadeStickParticles;
  public UnityEngine.GameObject PlasmaParent; //plasma grenade
  public UnityEngine.GameObject PlasmaGrenade;
  public UnityEngine.ParticleSystem PlasmaVideoParticles;
  public UnityEngine.Light PlasmaExplodeLight;
  public UnityEngine.AudioSource PlasmaGrenadeAudio;
  public UnityEngine.ParticleSystem PlasmaGrenadeSparkParticles;
  public UnityEngine.ParticleSystem PlasmaGrenadeSmokeParticles;
  public UnityEngine.GameObject PlasmaGrenadeScorchMark;
  public UnityEngine.GameObject FlashbangGrenade;
  public UnityEngine.AudioSource FlashbangAudio;
  public UnityEngine.AudioSource GrenadeThrowAudio;
  public UnityEngine.Texture2D FlashTexture;
  public UnityEngine.Texture2D cursorTexture; //crosshair

  public UnityEngine.GameObject HoldPosition; //something to parent the grenade to while your holding it
  public float ThrowForce = 15;
  /// <summary>
  /// 1 frag, 2 smoke, 3 plasma, 4 flashbang.
  /// </summary>
  private int GrenadeType = 1;

  /// <summary>
  /// One slot per throw, indexed by the per-type counters, which wrap back to slot 1 after the
  /// last slot. Nothing created here is destroyed by this script; these arrays keep the most
  /// recent clones and effects of each type.
  /// </summary>
  private UnityEngine.GameObject[] GrenadeScorchMarkClone = new UnityEngine.GameObject[100];
  private UnityEngine.GameObject[] GrenadeExplodeParentClone = new UnityEngine.GameObject[100];
  private UnityEngine.GameObject[] GrenadeClone = new UnityEngine.GameObject[100]; //create grenade clone
  private UnityEngine.ParticleSystem[] GrenadeVideoParticlesClone = new UnityEngine.ParticleSystem[100];
  private UnityEngine.ParticleSystem[] GrenadeSmokeParticlesClone = new UnityEngine.ParticleSystem[100];
  private UnityEngine.ParticleSystem[] GrenadeSparkParticlesClone = new UnityEngine.ParticleSystem[100];
  private UnityEngine.Light[] GrenadeExplodeLightClone = new UnityEngine.Light[100];
  private UnityEngine.AudioSource[] GrenadeExplodeAudioClone = new UnityEngine.AudioSource[100];
  private UnityEngine.GameObject[] SmokeGrenadeClone = new UnityEngine.GameObject[100];
  private UnityEngine.ParticleSystem[] SmokeGrenadeParticlesClone = new UnityEngine.ParticleSystem[100];
  private UnityEngine.ParticleSystem[] SmokeGrenadeStickParticlesClone = new UnityEngine.ParticleSystem[100];
  private UnityEngine.AudioSource[] SmokeGrenadeAudioClone = new UnityEngine.AudioSource[100];
  private UnityEngine.GameObject[] PlasmaParentClone = new UnityEngine.GameObject[100];
  private UnityEngine.GameObject[] PlasmaGrenadeClone = new UnityEngine.GameObject[100];
  private UnityEngine.ParticleSystem[] PlasmaVideoParticlesClone = new UnityEngine.ParticleSystem[100];
  private UnityEngine.Light[] PlasmaExplodeLightClone = new UnityEngine.Light[100];
  private UnityEngine.AudioSource[] PlasmaGrenadeAudioClone = new UnityEngine.AudioSource[100];
  private UnityEngine.ParticleSystem[] PlasmaGrenadeSparkParticlesClone = new UnityEngine.ParticleSystem[100];
  private UnityEngine.ParticleSystem[] PlasmaGrenadeSmokeParticlesClone = new UnityEngine.ParticleSystem[100];
  private UnityEngine.GameObject[] PlasmaGrenadeScorchMarkClone = new UnityEngine.GameObject[100];
  private UnityEngine.GameObject[] FlashbangGrenadeClone = new UnityEngine.GameObject[100];
  private UnityEngine.AudioSource[] FlashbangAudioClone = new UnityEngine.AudioSource[100];

  /// <summary>
  /// 1 while the one-second respawn delay runs; throws are refused then.
  /// </summary>
  private int respawning = 0;
  private int init = 1;
  private float scorchscale = 1;
  private int grenadecount = 0;
  private int smokegrenadecount = 0;
  private int plasmagrenadecount = 0;
  private int flashbanggrenadecount = 0;
  private UnityEngine.Vector3 holdpositionrotation = new UnityEngine.Vector3(0, 0, 0);

  private float fadeSpeed = 0.2f; // Approxamately fades out in about 5 seconds.
  private int drawDepth = -1000; // Ensures the Image is drawn above all other IMGUI elements.
  private float alpha = 1.0f; // The flash starts fully opaque
  private int fadeDir = -1; // The direction to fade: in = -1 or out = 1.
  private int flashbangflash = 0;
  private int newflash = 0;

  public virtual void Start()
  {
    // A zero hotspot makes the texture's top-left corner the click point. ForceSoftware draws the
    // cursor through Unity instead of the hardware cursor.
    UnityEngine.Cursor.SetCursor(cursorTexture, UnityEngine.Vector2.zero, UnityEngine.CursorMode.ForceSoftware);
  }

  public virtual void Update()
  {
    // FirstGrenade runs from the first Update rather than Start, and clears init so it runs once.
    if (init == 1) FirstGrenade();

    //changing grenade types
    if (UnityEngine.Input.GetButtonDown("Fire2"))
    {
      // The type does not advance during the one-second respawn delay.
      if (respawning != 1)
         GrenadeType++;
      // Wraps from the fourth type back to the first.
      if (GrenadeType == 5)
      {
        GrenadeType = 1;
      }

      //turn off all grenade types
      Grenade.SetActive(false);
      SmokeGrenade.SetActive(false);
      PlasmaGrenade.SetActive(false);
      FlashbangGrenade.SetActive(false);

      //turn on the one that the player chosee
      if (GrenadeType == 1)
      {
        Grenade.SetActive(true);
      }
      if (GrenadeType == 2)
      {
        SmokeGrenade.SetActive(true);
      }
      if (GrenadeType == 3)
      {
        PlasmaGrenade.SetActive(true);
      }
      if (GrenadeType == 4)
      {
        FlashbangGrenade.SetActive(true);
      }

      //smoke grenade
      SmokeGrenade.transform.position = new UnityEngine.Vector3(HoldPosition.transform.position.x, HoldPosition.transform.position.y, HoldPosition.transform.position.z); //move grenade to hold position
      SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().useGravity = false; //disable gravity
      SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
      SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
      SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody

      //regular grenade
      Grenade.transform.position = new UnityEngine.Vector3(HoldPosition.transform.position.x, HoldPosition.transform.position.y, HoldPosition.transform.position.z); //move grenade to hold position
      Grenade.GetComponent<UnityEngine.Rigidbody>().useGravity = false; //disable gravity
      Grenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
      Grenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
      Grenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody

      //plasma grenade
      PlasmaGrenade.transform.position = new UnityEngine.Vector3(HoldPosition.transform.position.x, HoldPosition.transform.position.y, HoldPosition.transform.position.z); //move grenade to hold position
      PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().useGravity = false; //disable gravity
      PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
      PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
      PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody

      //flashbang grenade
      FlashbangGrenade.transform.position = new UnityEngine.Vector3(HoldPosition.transform.position.x, HoldPosition.transform.position.y, HoldPosition.transform.position.z); //move grenade to hold position
      FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().useGravity = false; //disable gravity
      FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
      FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
      FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody
    }

    //throw grenade once (as long as it's not regenerating itself)
    if ((UnityEngine.Input.GetButtonDown("Fire1")) && (respawning != 1))
    {
      if (GrenadeType == 1)
      {
        StartCoroutine(ThrowGrenade());
        GrenadeThrowAudio.Play();
      }
      if (GrenadeType == 2)
      {
        ThrowSmokeGrenade();
        GrenadeThrowAudio.Play();
      }
      if (GrenadeType == 3)
      {
        StartCoroutine(ThrowPlasmaGrenade());
        GrenadeThrowAudio.Play();
      }
      if (GrenadeType == 4)
      {
        StartCoroutine(ThrowFlashbangGrenade());
        GrenadeThrowAudio.Play();
      }
    }
  }

  /// <summary>
  /// Captures HoldPosition's rotation at this moment and parks all four grenades under it. Only the
  /// frag grenade is shown, to match GrenadeType 1.
  /// </summary>
  public virtual void FirstGrenade()
  {
    //apparently this fixes something weird with hierarchy

    holdpositionrotation = new UnityEngine.Vector3(HoldPosition.transform.eulerAngles.x, HoldPosition.transform.eulerAngles.y, HoldPosition.transform.eulerAngles.z);

    SmokeGrenade.SetActive(false);
    SmokeGrenade.transform.position = new UnityEngine.Vector3(HoldPosition.transform.position.x, HoldPosition.transform.position.y, HoldPosition.transform.position.z); //move grenade to hold position
    SmokeGrenade.transform.eulerAngles = holdpositionrotation;
    SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().useGravity = false; //disable gravity
    SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
    SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody

    Grenade.SetActive(true);
    Grenade.transform.position = new UnityEngine.Vector3(HoldPosition.transform.position.x, HoldPosition.transform.position.y, HoldPosition.transform.position.z); //move grenade to hold position
    Grenade.transform.eulerAngles = holdpositionrotation;
    Grenade.GetComponent<UnityEngine.Rigidbody>().useGravity = false; //disable gravity
    Grenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
    Grenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    Grenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody

    PlasmaGrenade.SetActive(false);
    PlasmaGrenade.transform.position = new UnityEngine.Vector3(HoldPosition.transform.position.x, HoldPosition.transform.position.y, HoldPosition.transform.position.z); //move grenade to hold position
    PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().useGravity = false; //disable gravity
    PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
    PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody

    FlashbangGrenade.SetActive(false);
    FlashbangGrenade.transform.position = new UnityEngine.Vector3(HoldPosition.transform.position.x, HoldPosition.transform.position.y, HoldPosition.transform.position.z); //move grenade to hold position
    FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().useGravity = false; //disable gravity
    FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
    FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody
    FlashbangGrenade.transform.eulerAngles = holdpositionrotation;

    init = 0;
  }

  public virtual IEnumerator ThrowGrenade()
  {
    //do usual regenation
    StartCoroutine(GrenadeRespawnDelay());

    //increase the number of grenades that are in the level
    grenadecount = grenadecount % (GrenadeClone.Length - 1) + 1;

    //create a local var as a reference point for the object
    int grenadecountlocal;
    // Each running coroutine keeps its own slot number, so a later throw that raises grenadecount
    // while this one waits out its fuse writes to a different slot. The count is raised before
    // use, so slot 0 is never filled and slots run from 1 to 99.
    grenadecountlocal = grenadecount;

    //detach all the children so they dont get deleted by accident
    HoldPosition.transform.DetachChildren();

    //create a clone of your object that's dependent on the spawn clone
    this.GrenadeClone[grenadecountlocal] = UnityEngine.Object.Instantiate(Grenade, Grenade.transform.position, Grenade.transform.rotation);
    //parent objects
    this.Grenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position

    // The held grenade stays hidden until GrenadeRespawnDelay shows it again one second later.
    this.Grenade.SetActive(false); //stop regular grenade from enabling
    this.GrenadeClone[grenadecountlocal].SetActive(true); //OK, Now it can enable

    //create clone images of all the effects
    this.GrenadeExplodeParentClone[grenadecountlocal] = UnityEngine.Object.Instantiate(GrenadeExplodeParent, GrenadeExplodeParent.transform.position, GrenadeExplodeParent.transform.rotation);
    this.GrenadeVideoParticlesClone[grenadecountlocal] = UnityEngine.Object.Instantiate(GrenadeVideoParticles, GrenadeVideoParticles.transform.position, GrenadeVideoParticles.transform.rotation); //create video particles
    // grenadecount still equals grenadecountlocal on this line and the next few, because the
    // coroutine has not yielded since the increment. After the fuse wait below, only the local
    // copy names this throw.
    this.GrenadeVideoParticlesClone[grenadecountlocal].transform.parent = this.GrenadeExplodeParentClone[grenadecount].transform; //parent it under the parent
    this.GrenadeSmokeParticlesClone[grenadecountlocal] = UnityEngine.Object.Instantiate(GrenadeSmokeParticles, GrenadeSmokeParticles.transform.position, GrenadeSmokeParticles.transform.rotation);
    this.GrenadeSmokeParticlesClone[grenadecountlocal].transform.parent = this.GrenadeExplodeParentClone[grenadecount].transform; //parent it under the parent
    this.GrenadeSparkParticlesClone[grenadecountlocal] = UnityEngine.Object.Instantiate(GrenadeSparkParticles, GrenadeSparkParticles.transform.position, GrenadeSparkParticles.transform.rotation);
    this.GrenadeSparkParticlesClone[grenadecountlocal].transform.parent = this.GrenadeExplodeParentClone[grenadecount].transform; //parent it under the parent
    this.GrenadeExplodeAudioClone[grenadecountlocal] = UnityEngine.Object.Instantiate(GrenadeExplodeAudio, GrenadeExplodeAudio.transform.position, GrenadeExplodeAudio.transform.rotation);
    this.GrenadeExplodeAudioClone[grenadecountlocal].transform.parent = this.GrenadeExplodeParentClone[grenadecount].transform; //parent it under the parent
    this.GrenadeExplodeLightClone[grenadecountlocal] = UnityEngine.Object.Instantiate(GrenadeExplodeLight, GrenadeExplodeLight.transform.position, GrenadeExplodeLight.transform.rotation);
    this.GrenadeExplodeLightClone[grenadecountlocal].transform.parent = this.GrenadeExplodeParentClone[grenadecount].transform; //parent it under the parent
    //create a scorch mark
    this.GrenadeScorchMark.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 0);
    this.GrenadeScorchMarkClone[grenadecountlocal] = UnityEngine.Object.Instantiate(GrenadeScorchMark, GrenadeScorchMark.transform.position, GrenadeScorchMark.transform.rotation);
    this.GrenadeScorchMarkClone[grenadecountlocal].transform.parent = this.GrenadeExplodeParentClone[grenadecount].transform; //parent it under the parent

    //grenade trajectory
    this.GrenadeClone[grenadecountlocal].GetComponent<UnityEngine.Rigidbody>().useGravity = true; //enable gravity
    this.GrenadeClone[grenadecountlocal].GetComponent<UnityEngine.Rigidbody>().detectCollisions = true; //enable collision
    // ForceMode.Impulse changes velocity by force over mass, so with ThrowForce 15 and a 1 kg
    // rigidbody the grenade leaves at 15 m/s along the main camera's forward. AddForce also wakes
    // the body if it is asleep.
    this.GrenadeClone[grenadecountlocal].GetComponent<UnityEngine.Rigidbody>().AddForce(UnityEngine.Camera.main.transform.forward * ThrowForce, UnityEngine.ForceMode.Impulse); //throw forward

    //wait until exploded
    yield return new UnityEngine.WaitForSeconds(4);

    //move effects to grenade postition
    this.GrenadeExplodeParentClone[grenadecountlocal].transform.position = new UnityEngine.Vector3(GrenadeClone[grenadecountlocal].transform.position.x, GrenadeClone[grenadecountlocal].transform.position.y - 0.1f, GrenadeClone[grenadecountlocal].transform.position.z);
    //enable effects
    this.GrenadeVideoParticlesClone[grenadecountlocal].Play();
    this.GrenadeSmokeParticlesClone[grenadecountlocal].Play();
    this.GrenadeSparkParticlesClone[grenadecountlocal].Play();
    this.GrenadeExplodeAudioClone[grenadecountlocal].Play();

    //if it's not above a certain point then the mark is active
    if (this.GrenadeScorchMarkClone[grenadecountlocal].transform.position.y < 0.1f)
    {
      this.GrenadeScorchMarkClone[grenadecountlocal].SetActive(true);
      // Integer Random.Range excludes its upper bound, so the spin is 1 to 359 degrees.
      this.GrenadeScorchMarkClone[grenadecountlocal].transform.Rotate(0, UnityEngine.Random.Range(1, 360), 0); //random rotation
      scorchscale = UnityEngine.Random.Range(0.1f, 0.3f);
      // Shrinks from the prefab scale rather than setting it. With a prefab scale of 1 and
      // scorchscale 0.25, the mark ends 0.75 on X and Z, with Y untouched. The float Random.Range
      // includes both ends.
      this.GrenadeScorchMarkClone[grenadecountlocal].transform.localScale -= new UnityEngine.Vector3(scorchscale, 0, scorchscale); //random scale
    }

    //remove visible grenade
    this.GrenadeClone[grenadecountlocal].SetActive(false);

    //fade explosion
    float t = 0;
    while (t < 1)
    {
      t += UnityEngine.Time.deltaTime;
      // Lerp clamps its third argument, so intensity falls from 5 to 0 over about one second of
      // scaled time, e.g. 2.5 at t = 0.5. The last frame can push t past 1 and still gives 0.
      this.GrenadeExplodeLightClone[grenadecountlocal].intensity = UnityEngine.Mathf.Lerp(5, 0, t);
      yield return null;
    }
    // Stops new particles only; those already emitted live out their lifetime.
    GrenadeVideoParticlesClone[grenadecountlocal].enableEmission = false;
  }

  /// <summary>
  /// Unlike the other types this finishes in one frame. Smoke, stick particles and audio start at
  /// the throw and follow the clone because they are parented to it. HoldPosition is not detached
  /// here, so the held smoke grenade stays under it.
  /// </summary>
  public virtual void ThrowSmokeGrenade()
  {
    //do usual regenation
    StartCoroutine(GrenadeRespawnDelay());

    //increase the number of smoke grenades that are in the level
    smokegrenadecount = smokegrenadecount % (SmokeGrenadeClone.Length - 1) + 1;

    //create a local var as a reference point for the object
    int smokegrenadecountlocal;
    smokegrenadecountlocal = smokegrenadecount;

    //create a clone of your object that's dependent on the spawn clone
    this.SmokeGrenadeClone[smokegrenadecountlocal] = UnityEngine.Object.Instantiate(SmokeGrenade, SmokeGrenade.transform.position, SmokeGrenade.transform.rotation);

    this.SmokeGrenade.SetActive(false); //stop regular grenade from enabling
    this.SmokeGrenadeClone[smokegrenadecountlocal].SetActive(true); //OK, Now it can enable

    this.SmokeGrenadeParticlesClone[smokegrenadecountlocal] = UnityEngine.Object.Instantiate(SmokeGrenadeParticles, SmokeGrenadeParticles.transform.position, SmokeGrenadeParticles.transform.rotation); //create video particles
    this.SmokeGrenadeParticlesClone[smokegrenadecountlocal].transform.parent = this.SmokeGrenadeClone[smokegrenadecountlocal].transform; //parent it under the parent

    this.SmokeGrenadeStickParticlesClone[smokegrenadecountlocal] = UnityEngine.Object.Instantiate(SmokeGrenadeStickParticles, SmokeGrenadeStickParticles.transform.position, SmokeGrenadeStickParticles.transform.rotation);
    this.SmokeGrenadeStickParticlesClone[smokegrenadecountlocal].transform.parent = this.SmokeGrenadeClone[smokegrenadecountlocal].transform; //parent it under the parent

    this.SmokeGrenadeAudioClone[smokegrenadecountlocal] = UnityEngine.Object.Instantiate(SmokeGrenadeAudio, SmokeGrenadeAudio.transform.position, SmokeGrenadeAudio.transform.rotation);
    this.SmokeGrenadeAudioClone[smokegrenadecountlocal].transform.parent = this.SmokeGrenadeClone[smokegrenadecountlocal].transform; //parent it under the parent

    //grenade trajectory
    this.SmokeGrenadeClone[smokegrenadecountlocal].GetComponent<UnityEngine.Rigidbody>().useGravity = true; //enable gravity
    this.SmokeGrenadeClone[smokegrenadecountlocal].GetComponent<UnityEngine.Rigidbody>().detectCollisions = true; //enable collision
    this.SmokeGrenadeClone[smokegrenadecountlocal].GetComponent<UnityEngine.Rigidbody>().AddForce(UnityEngine.Camera.main.transform.forward * ThrowForce, UnityEngine.ForceMode.Impulse); //throw forward

    this.SmokeGrenadeAudioClone[smokegrenadecountlocal].Play();

    this.SmokeGrenadeParticlesClone[smokegrenadecountlocal].Play();
    this.SmokeGrenadeStickParticlesClone[smokegrenadecountlocal].Play();

    //can't delete it because it's being used for mutiple things
  }

  /// <summary>
  /// Same flow as ThrowGrenade with a longer light fade. Its audio starts at the throw, not at the
  /// explosion.
  /// </summary>
  public virtual IEnumerator ThrowPlasmaGrenade()
  {
    //do usual regenation
    StartCoroutine(GrenadeRespawnDelay());

    //increase the number of grenades that are in the level
    plasmagrenadecount = plasmagrenadecount % (PlasmaGrenadeClone.Length - 1) + 1;

    //create a local var as a reference point for the object
    int plasmagrenadecountlocal;
    plasmagrenadecountlocal = plasmagrenadecount;

    //detach all the children so they dont get deleted by accident
    HoldPosition.transform.DetachChildren();

    //create a clone of your object that's dependent on the spawn clone
    this.PlasmaGrenadeClone[plasmagrenadecountlocal] = UnityEngine.Object.Instantiate(PlasmaGrenade, PlasmaGrenade.transform.position, PlasmaGrenade.transform.rotation);
    this.Grenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.PlasmaGrenade.SetActive(false); //stop regular grenade from enabling
    this.PlasmaGrenadeClone[plasmagrenadecountlocal].SetActive(true); //OK, Now it can enable

    this.PlasmaParentClone[plasmagrenadecountlocal] = UnityEngine.Object.Instantiate(PlasmaParent, PlasmaParent.transform.position, PlasmaParent.transform.rotation);

    this.PlasmaVideoParticlesClone[plasmagrenadecountlocal] = UnityEngine.Object.Instantiate(PlasmaVideoParticles, PlasmaVideoParticles.transform.position, PlasmaVideoParticles.transform.rotation); //create video particles
    this.PlasmaVideoParticlesClone[plasmagrenadecountlocal].transform.parent = this.PlasmaParentClone[plasmagrenadecountlocal].transform; //parent it under the parent

    this.PlasmaGrenadeSparkParticlesClone[plasmagrenadecountlocal] = UnityEngine.Object.Instantiate(PlasmaGrenadeSparkParticles, PlasmaGrenadeSparkParticles.transform.position, PlasmaGrenadeSparkParticles.transform.rotation);
    this.PlasmaGrenadeSparkParticlesClone[plasmagrenadecountlocal].transform.parent = this.PlasmaParentClone[plasmagrenadecountlocal].transform; //parent it under the parent

    this.PlasmaGrenadeSmokeParticlesClone[plasmagrenadecountlocal] = UnityEngine.Object.Instantiate(PlasmaGrenadeSmokeParticles, PlasmaGrenadeSmokeParticles.transform.position, PlasmaGrenadeSmokeParticles.transform.rotation);
    this.PlasmaGrenadeSmokeParticlesClone[plasmagrenadecountlocal].transform.parent = this.PlasmaParentClone[plasmagrenadecountlocal].transform; //parent it under the parent

    this.PlasmaExplodeLightClone[plasmagrenadecountlocal] = UnityEngine.Object.Instantiate(PlasmaExplodeLight, PlasmaExplodeLight.transform.position, PlasmaExplodeLight.transform.rotation);
    this.PlasmaExplodeLightClone[plasmagrenadecountlocal].transform.parent = this.PlasmaParentClone[plasmagrenadecountlocal].transform; //parent it under the parent

    this.PlasmaGrenadeAudioClone[plasmagrenadecountlocal] = UnityEngine.Object.Instantiate(PlasmaGrenadeAudio, PlasmaGrenadeAudio.transform.position, PlasmaGrenadeAudio.transform.rotation);
    this.PlasmaGrenadeAudioClone[plasmagrenadecountlocal].transform.parent = this.PlasmaParentClone[plasmagrenadecountlocal].transform; //parent it under the parent

    this.PlasmaGrenadeScorchMark.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 0);
    this.PlasmaGrenadeScorchMarkClone[plasmagrenadecountlocal] = UnityEngine.Object.Instantiate(PlasmaGrenadeScorchMark, PlasmaGrenadeScorchMark.transform.position, PlasmaGrenadeScorchMark.transform.rotation);
    this.PlasmaGrenadeScorchMarkClone[plasmagrenadecountlocal].transform.parent = this.PlasmaParentClone[plasmagrenadecountlocal].transform; //parent it under the parent

    //grenade trajectory
    this.PlasmaGrenadeClone[plasmagrenadecountlocal].GetComponent<UnityEngine.Rigidbody>().useGravity = true; //enable gravity
    this.PlasmaGrenadeClone[plasmagrenadecountlocal].GetComponent<UnityEngine.Rigidbody>().detectCollisions = true; //enable collision
    this.PlasmaGrenadeClone[plasmagrenadecountlocal].GetComponent<UnityEngine.Rigidbody>().AddForce(UnityEngine.Camera.main.transform.forward * ThrowForce, UnityEngine.ForceMode.Impulse); //throw forward
    this.PlasmaGrenadeAudioClone[plasmagrenadecountlocal].Play();
    //wait until exploded
    yield return new UnityEngine.WaitForSeconds(4);

    //move effects to grenade postition
    this.PlasmaParentClone[plasmagrenadecountlocal].transform.position = new UnityEngine.Vector3(PlasmaGrenadeClone[plasmagrenadecountlocal].transform.position.x, PlasmaGrenadeClone[plasmagrenadecountlocal].transform.position.y - 0.1f, PlasmaGrenadeClone[plasmagrenadecountlocal].transform.position.z);
    //enable effects
    this.PlasmaVideoParticlesClone[plasmagrenadecountlocal].Play();
    this.PlasmaGrenadeSmokeParticlesClone[plasmagrenadecountlocal].Play();
    this.PlasmaGrenadeSparkParticlesClone[plasmagrenadecountlocal].Play();
    //if it's not above a certain point then the mark is active
    if (this.PlasmaGrenadeScorchMarkClone[plasmagrenadecountlocal].transform.position.y < 0.1f)
    {
      this.PlasmaGrenadeScorchMarkClone[plasmagrenadecountlocal].SetActive(true);
      this.PlasmaGrenadeScorchMarkClone[plasmagrenadecountlocal].transform.Rotate(0, UnityEngine.Random.Range(1, 360), 0); //random rotation
      // Range 0.1 to 0.4, so with a prefab scale of 1 a plasma mark ends 0.6 to 0.9 on X and Z.
      scorchscale = UnityEngine.Random.Range(0.1f, 0.4f);
      this.PlasmaGrenadeScorchMarkClone[plasmagrenadecountlocal].transform.localScale -= new UnityEngine.Vector3(scorchscale, 0, scorchscale); //random scale
    }

    //remove visible grenade
    this.PlasmaGrenadeClone[plasmagrenadecountlocal].SetActive(false);

    float t = 0;

    //fade explosion
    while (t < 1.1f)
    {
      t += UnityEngine.Time.deltaTime;
      this.PlasmaExplodeLightClone[plasmagrenadecountlocal].intensity = UnityEngine.Mathf.Lerp(5, 0, t / 1.1f);
      yield return null;
    }
    this.PlasmaVideoParticlesClone[plasmagrenadecountlocal].enableEmission = false;
  }

  /// <summary>
  /// The fuse is two seconds. The white-out happens only if the clone is seen by some camera at the
  /// bang. It starts 0.25 seconds later and lasts five seconds.
  /// </summary>
  public virtual IEnumerator ThrowFlashbangGrenade()
  {
    StartCoroutine(GrenadeRespawnDelay());

    //increase the number of grenades that are in the level
    flashbanggrenadecount = flashbanggrenadecount % (FlashbangGrenadeClone.Length - 1) + 1;

    //create a local var as a reference point for the object
    int flashbanggrenadecountlocal;
    flashbanggrenadecountlocal = flashbanggrenadecount;

    //detach all the children so they dont get deleted by accident
    HoldPosition.transform.DetachChildren();

    //create a clone of your object that's dependent on the spawn clone
    this.FlashbangGrenadeClone[flashbanggrenadecountlocal] = UnityEngine.Object.Instantiate(FlashbangGrenade, FlashbangGrenade.transform.position, FlashbangGrenade.transform.rotation);

    this.FlashbangAudioClone[flashbanggrenadecountlocal] = UnityEngine.Object.Instantiate(FlashbangAudio, FlashbangAudio.transform.position, FlashbangAudio.transform.rotation);
    this.FlashbangAudioClone[flashbanggrenadecountlocal].transform.parent = this.FlashbangGrenadeClone[flashbanggrenadecountlocal].transform; //parent it under the parent

    this.Grenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().transform.parent = HoldPosition.transform; //parent under hold position
    this.FlashbangGrenade.SetActive(false); //stop regular grenade from enabling
    this.FlashbangGrenadeClone[flashbanggrenadecountlocal].SetActive(true); //OK, Now it can enable

    //grenade trajectory
    this.FlashbangGrenadeClone[flashbanggrenadecountlocal].GetComponent<UnityEngine.Rigidbody>().useGravity = true; //enable gravity
    this.FlashbangGrenadeClone[flashbanggrenadecountlocal].GetComponent<UnityEngine.Rigidbody>().detectCollisions = true; //enable collision
    this.FlashbangGrenadeClone[flashbanggrenadecountlocal].GetComponent<UnityEngine.Rigidbody>().AddForce(UnityEngine.Camera.main.transform.forward * ThrowForce, UnityEngine.ForceMode.Impulse); //throw forward
                                                                                                                                                                                                 //wait until exploded
    yield return new UnityEngine.WaitForSeconds(2);

    this.FlashbangAudioClone[flashbanggrenadecountlocal].Play();

    // isVisible is true when any camera renders the object, including the scene view camera in the
    // editor. The clone needs a Renderer.
    if (this.FlashbangGrenadeClone[flashbanggrenadecountlocal].GetComponent<UnityEngine.Renderer>().isVisible)
    {
      // While newflash is 1, OnGUI pins alpha at full strength. That only shows if an earlier
      // flash is still drawing, since flashbangflash is still 0 for this one.
      newflash = 1;
      yield return new UnityEngine.WaitForSeconds(0.25f);
      newflash = 0;
      flashbangflash = 1;
      yield return new UnityEngine.WaitForSeconds(5);
      flashbangflash = 0;
      // OnGUI leaves alpha near 0 after fading, so it is reset for the next flash to start opaque.
      alpha = 1.0f;
    }
  }

  public virtual void OnGUI()
  {
    //flashbang effects
    if (flashbangflash == 1)
    {
      // With fadeDir -1 and fadeSpeed 0.2, alpha drops 0.2 per second of frame time, from 1 to 0
      // over the five seconds the flag stays on. Clamp01 keeps it within 0 to 1.
      alpha += this.fadeDir * this.fadeSpeed * UnityEngine.Time.deltaTime;
      alpha = UnityEngine.Mathf.Clamp01(alpha);
      UnityEngine.Color guiColor = UnityEngine.GUI.color;
      guiColor.a = alpha;
      UnityEngine.GUI.color = guiColor;
      UnityEngine.GUI.depth = this.drawDepth;
      // Covers the whole screen with FlashTexture, tinted by the alpha set on GUI.color above.
      UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), FlashTexture);

      //keep the flash at full strength while a new flashbang is going off
      if (newflash == 1) alpha = 1.0f;
    }
  }

  /// <summary>
  /// Blocks throwing for one second, then shows the selected type's held grenade again. Only one of
  /// these runs at a time, because Fire1 is ignored while respawning is 1. GrenadeType cannot
  /// advance meanwhile, so the type shown is the one just thrown.
  /// </summary>
  public virtual IEnumerator GrenadeRespawnDelay()
  {
    respawning = 1;

    //this seems inefficent... there are 100 slots! it'll never reach that... hopefully
    yield return new UnityEngine.WaitForSeconds(1);

    respawning = 0;
    if (GrenadeType == 1)
    {
      this.Grenade.SetActive(true);

      // Parks the held body again. Gravity stays off from when it was first parked.
      this.Grenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody
      this.Grenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
    }
    if (GrenadeType == 2)
    {
      this.SmokeGrenade.SetActive(true);

      this.SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody
      this.SmokeGrenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
    }
    if (GrenadeType == 3)
    {
      this.PlasmaGrenade.SetActive(true);

      this.PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody
      this.PlasmaGrenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
    }
    if (GrenadeType == 4)
    {
      this.FlashbangGrenade.SetActive(true);

      this.FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().Sleep(); //shut off rigidbody
      this.FlashbangGrenade.GetComponent<UnityEngine.Rigidbody>().detectCollisions = false; //disable collision
    }
  }

  public virtual void Main()
  {
  }
}
