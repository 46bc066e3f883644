/*
 * Runs the player car's frame-by-frame game rules on top of the standard-assets car controller:
 * engine pitch, busted and wasted checks, mission distance and time ticks, map wraparound and
 * speed targets that depend on the ground. Start caches the controller's top speed and torque,
 * picks an engine clip from the saved active-car index, spawns the particle objects and then calls
 * Init, which stops the car and restores its baseline state. CarStart later releases the car with
 * a forward push. Collision and trigger callbacks add damage to GameManager, attach
 * DestructibleScript to scenery they hit, and set bustedTimer, hasHit and the acid-pool flag that
 * Update reads. The speed targets are shared by the ground raycast, which eases the controller
 * toward them, and by ChangeSpeed's nitro tween.
 */
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.Vehicles.Car;

[RequireComponent(typeof(AudioSource))]
public class CarScript : MonoBehaviour
{
    // Declaring Variables
    public GameObject carMesh;

    /// <summary>
    /// Local position and Euler rotation that ResetTransform puts the car back to.
    /// </summary>
    private Vector3 startPosition = new Vector3(44.67f, 0.55f, 68.72f);
    private Vector3 startRotation = Vector3.zero;

    private AudioSource engineSound;

    public int carResistance;
    /// <summary>
    /// Scales collision damage in OnCollisionEnter; Start sets it from GameParams.impactMultiplier.
    /// </summary>
    [HideInInspector]
    public float carImpactMultiplier;
    [HideInInspector]
    public int carBaseDamage;

    [HideInInspector]
    public bool nitroEnabled;
    /// <summary>
    /// The underscore pair holds the controller's top speed and torque as captured in Start and is
    /// not changed afterwards. The plain pair is the current target: IncreaseSpeed raises it to
    /// 1.35 times the speed and 3 times the torque, while DecreaseSpeed and Init put it back to the
    /// captured values.
    /// </summary>
    private float originalSpeed, originalTorque, _originalSpeed, _originalTorque;

    private Transform _transform;
    private Rigidbody _rigidbody;
    private Renderer _renderer;

    [HideInInspector]
    public GameObject whiteSmokeParticle;
    [HideInInspector]
    public GameObject blackSmokeParticle;
    [HideInInspector]
    public GameObject deathSmokeParticle;
    [HideInInspector]
    public GameObject perpetualSandParticle;
    [HideInInspector]
    public GameObject falloutSmokeParticle;

    private Material _carMaterial;

    /// <summary>
    /// Rigidbody speed, refreshed at the start of every Update and used by the pitch, busted,
    /// blocked, distance and crash-sound checks.
    /// </summary>
    [HideInInspector]
    public float actualSpeed;

    [HideInInspector]
    public CarController carController;

    [HideInInspector]
    public CarUserControl carUserControl;

    // ENEMY CAR Variables
    private float enemyCarVelocity;
    private float enemyCarMass;

    //Angle
    private float enemyAngle;

    // Damages
    private float carDamage;

    [HideInInspector]
    public bool isDead;
    /// <summary>
    /// Seconds of slow contact with an enemy while EnemyManager reports a bust; Update calls
    /// TriggerBusted once it exceeds GameParams.timeToBusted, and any speed above 5 resets it.
    /// </summary>
    [HideInInspector]
    public float bustedTimer;
    /// <summary>
    /// Seconds of continuous speed below 5; it drops to zero as soon as speed reaches 5.
    /// </summary>
    [HideInInspector]
    public float carBlockedCounter;

    private float reverseTimer;
    private float reverseContactTimer;
    private Vector3 playerTeleportVector = new Vector3(0, 0, 0);

    private Vector3 explosionAdjustment = new Vector3(0, 1f, 0);

    /// <summary>
    /// Filled in Awake with four child sockets found by name plus the car's own transform at index
    /// 4; index 3 anchors the sand particles created in Start.
    /// </summary>
    [HideInInspector]
    public Transform[] sockets;

    private float defaultVolume = 0.5f;

    private bool contactGear;

    /// <summary>
    /// Set in Awake, so if several CarScript objects exist the last one to wake is kept.
    /// </summary>
    public static CarScript Instance { get; private set; }

    private bool insideAcidPool;
    private float acidPoolTimer;

    /// <summary>
    /// Seconds since the last crash sound; OnCollisionEnter plays another only after more than one
    /// second, then zeroes it.
    /// </summary>
    private float soundCounter;
    private float soundVolume;

    /// <summary>
    /// Running totals that Update turns into mission ticks, one per 5 meters and one per second;
    /// the without-hit pair ticks missions only until the first hit.
    /// </summary>
    private float metersCounter;
    private float secondsCounter;
    private float metersWithoutHit;
    private float secondsWithoutHit;

    private bool isOnGround;
    private bool autoReverse;

    /// <summary>
    /// Set by the first damaging collision or explosive; it stops the without-hit mission ticks and
    /// only Init clears it.
    /// </summary>
    private bool hasHit;

    private float engineVolume;
    private float minPitch;
    private float maxPitch;

    private float pitchMultiplier;

    /// <summary>
    /// Holds the result of CheckIfOnGround's downward raycast.
    /// </summary>
    private RaycastHit hit;

    private int carStartThrust = 5;

    private float reverseCollisionTimer;

    private bool cheatPressed;

    public float dist;

    /* Main */

    void Update()
    {
        // Speed is read first so every check in this frame works from the same value.
        actualSpeed = _rigidbody.velocity.magnitude;

        // Sound Counter
        soundCounter += Time.deltaTime;

        // Engine Sound
        if (engineSound)
        {
            // Mathf.Lerp clamps its factor to 0..1, so pitch reaches maxPitch at a speed of
            // _originalSpeed / 2.5 and stays there; with _originalSpeed 100, full pitch comes at
            // 40 and the midpoint at 20.
            engineSound.pitch = Mathf.Lerp(minPitch, maxPitch, actualSpeed / (_originalSpeed / 2.5f));
        }

        // The game rules below run only while a round is in progress; the map wrap, the ground
        // check and the mesh offset after this block run in every state.
        if (GameManager.gameStatus == GameManager.GameStatus.During)
        {
            // Busted
            if (bustedTimer > GameParams.timeToBusted)
            {
                // Nothing in this block lowers bustedTimer, so this call repeats on every frame
                // the timer stays above the limit during play.
                InGameScreen.Instance.TriggerBusted();
            }

            // OverMap Death
            if (!isDead)
            {
                // A height outside -10 to 40 counts as leaving the map; isDead limits this to one
                // call until CarStart clears it.
                if (transform.position.y < -10f || transform.position.y > 40f)
                {
                    InGameScreen.Instance.TriggerWasted();
                    isDead = true;
                }
            }

            // At a speed of exactly 5 bustedTimer is not reset here, while the blocked counter
            // below is, since its else branch covers 5 and above.
            if (actualSpeed > 5f)
            {
                bustedTimer = 0f;
            }

            // Blocked Car
            if (actualSpeed < 5f)
            {
                carBlockedCounter += Time.deltaTime;
            }
            else
            {
                carBlockedCounter = 0;
            }

            // Inside Acid Pool
            if (insideAcidPool)
            {
                AcidPool();
            }

            // MISION AND SPEED MISIONS

            // Meters & Seconds
            metersCounter += actualSpeed * Time.deltaTime;
            // Distance is speed times frame time; at a steady 20 the 5-meter threshold is crossed
            // after 0.25 seconds. Each counter restarts at zero, so every tick needs a fresh full
            // 5 meters or second.
            metersWithoutHit += actualSpeed * Time.deltaTime;
            secondsCounter += Time.deltaTime;
            secondsWithoutHit += Time.deltaTime;

            if (metersCounter > 5f)
            {
				Singleton<MissionManager>.Instance.DecreaseCounter (MissionManager.QuestType.Distance);
                metersCounter = 0;
            }
            if (secondsCounter > 1f)
            {
				Singleton<MissionManager>.Instance.DecreaseCounter (MissionManager.QuestType.Time);
                secondsCounter = 0;
            }
            // After hasHit is set these two counters keep growing but no longer tick missions.
            if (!hasHit && metersWithoutHit > 5f)
            {
				Singleton<MissionManager>.Instance.DecreaseCounter (MissionManager.QuestType.DistanceWithoutHit);
                metersWithoutHit = 0;
            }
            if (!hasHit && secondsWithoutHit > 1f)
            {
				Singleton<MissionManager>.Instance.DecreaseCounter (MissionManager.QuestType.TimeWithoutHit);
                secondsWithoutHit = 0;
            }
        }
        /* END MISSIONS */

        CheckIfOverMap();
        // Runs after the map wrap, so the downward ray starts from the wrapped position.
        CheckIfOnGround();

        if (!Singleton<GameManager>.Instance.batterySaver)
        {
            // Lowers the visible mesh by the controller's suspension distance; with battery saver
            // on, the mesh keeps its last local position.
            _transform.localPosition = new Vector3(0f, -carController.suspensionsDistance, 0f);
        }
    }

    /* Awake */
    void Awake()
    {
        // Awake fills Instance and sockets before any Start runs, so Start can use sockets[3].
        Instance = this;

        sockets = new Transform[5];

        // The car needs a child named RearSocket, since Start uses sockets[3].gameObject.
        sockets[0] = transform.FindChild("FrontSocket");
        sockets[1] = transform.FindChild("SideSocketL");
        sockets[2] = transform.FindChild("SideSocketR");
        sockets[3] = transform.FindChild("RearSocket");
        sockets[4] = transform;
    }

    /*  Start  */
    void Start()
    {
        // These cached references are used by Update, Init, CarStop and the collision handlers, so
        // Init can only run after this point.
        _rigidbody = GetComponent<Rigidbody>();
        _renderer = carMesh.GetComponent<Renderer>();
        _transform = carMesh.GetComponent<Transform>();

        carUserControl = GetComponent<CarUserControl>();
        carController = GetComponent<CarController>();

        // Saves the car's own material so Init can swap it back after Explode replaces it.
        _carMaterial = _renderer.material;

        // The controller's configured values become the baseline that Init, DecreaseSpeed and the
        // nitro tween return to.
        _originalSpeed = carController.m_Topspeed;
        _originalTorque = carController.m_FullTorqueOverAllWheels;

        originalSpeed = _originalSpeed;
        originalTorque = _originalTorque;

        carImpactMultiplier = GameParams.impactMultiplier;

        pitchMultiplier = originalSpeed;


        // - WHEELS -
        ParticleSystem wheelsParticles = Singleton<ParticleManager>.Instance.WheelParticles(ParticleManager.Type.CarSand, sockets[3].gameObject);

        // All wheel colliders share one sand particle system anchored at the rear socket and the
        // same skid trail prefab; each wheel collider must carry a WheelEffects component.
        for (int i = 0; i < carController.m_WheelColliders.Length; i++)
        {
            carController.m_WheelColliders[i].GetComponent<WheelEffects>().skidParticles = wheelsParticles;
            carController.m_WheelColliders[i].GetComponent<WheelEffects>().SkidTrailPrefab = Singleton<ParticleManager>.Instance.pCarTrails.transform;
        }

        // - Perpet. SAND -
        ParticleSystem ps = Singleton<ParticleManager>.Instance.WheelParticles(ParticleManager.Type.CarPerpetualSand, sockets[3].gameObject);
        ps.transform.position = transform.position;
        perpetualSandParticle = ps.gameObject;

        // - SMOKE -
        // White Smoke
        whiteSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarWhiteSmoke, gameObject);

        // Black Smoke
        blackSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarBlackSmoke, gameObject);

        // Death Smoke
        deathSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarDeathSmoke, gameObject);

        // Fallout Smoke
        falloutSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarFalloutSmoke, gameObject);

        // Sounds Init
        engineSound = GetComponent<AudioSource>();

        // The saved active-car index picks the engine clip, volume and pitch range, with several
        // indices sharing one setup; 10 and 11 both use engineSound[2] at volume 0.5 × 1.2 = 0.6
        // and pitch 0.6 to 1.7.
        int index = PlayerPrefs.GetInt("ActiveCar", 0);
        switch(index)
        {
            case 10:
            case 11:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[2];
                engineVolume = defaultVolume * 1.2f;
                minPitch = 0.6f;
                maxPitch = 1.7f;
                break;

            case 12:
            case 13:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[3];
                engineVolume = defaultVolume / 1.5f;
                minPitch = 0.6f;
                maxPitch = 2f;
                break;
            
            case 20:
            case 21:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[4];
                engineVolume = defaultVolume / 1.2f;
                minPitch = 1.15f;
                maxPitch = 2.1f;
                break;
            
            case 26:
            case 27:
            case 32:
            case 33:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[5];
                engineVolume = defaultVolume * 1.1f;
                minPitch = 0.8f;
                maxPitch = 3f;
                break;
            
            case 28:
            case 29:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[6];
                engineVolume = defaultVolume;
                minPitch = 0.5f;
                maxPitch = 1.4f;
                break;
            
            case 18:
            case 19:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[8];
                engineVolume = defaultVolume / 1.5f;
                minPitch = 0.4f;
                maxPitch = 1.5f;
                break;

            case 14:
            case 15:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[10];
                engineVolume = defaultVolume / 1.5f;
                minPitch = 0.7f;
                maxPitch = 1.8f;
                break;
            
            case 6:
            case 7:
            case 42:
            case 43:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[11];
                engineVolume = defaultVolume / 1.5f;
                minPitch = 0.4f;
                maxPitch = 2.5f;
                break;
            
            case 24:
            case 25:
            case 38:
            case 39:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[13];
                engineVolume = defaultVolume / 2f;
                minPitch = 1f;
                maxPitch = 4f;
                break;
            
            case 16:
            case 17:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[14];
                engineVolume = defaultVolume * 3f;
                minPitch = 0.4f;
                maxPitch = 1.1f;
                break;
            
            case 22:
            case 23:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[4];
                engineVolume = defaultVolume * 1.15f;
                minPitch = 0.2f;
                maxPitch = 0.7f;
                break;
            
            case 0:
            case 1:
            case 2:
            case 3:
            case 40:
            case 41:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[16];
                engineVolume = defaultVolume * 1.2f;
                minPitch = 0.2f;
                maxPitch = 0.75f;
                break;
            
            case 4:
            case 5:
            case 36:
            case 37:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[17];
                engineVolume = defaultVolume / 1.6f;
                minPitch = 0.05f;
                maxPitch = 0.5f;
                break;
            
            case 30:
            case 31:
            case 34:
            case 35:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[18];
                engineVolume = defaultVolume / 1.1f;
                minPitch = 0.5f;
                maxPitch = 1.45f;
                break;
            
            // Indices without a case use engineSound[0] at about 0.33 volume (0.5 / 1.5) and pitch
            // 0.5 to 1.5.
            default:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[0];
                engineVolume = defaultVolume / 1.5f;
                minPitch = 0.5f;
                maxPitch = 1.5f;
                break;
        }

        engineSound.loop = true;
        engineSound.volume = engineVolume;
        // A spatialBlend of 0 plays the engine as 2D sound, so its volume does not change with the
        // listener's distance.
        engineSound.spatialBlend = 0f;
        engineSound.Play();

        // Start ends in Init, so the car stays stopped and position-locked until CarStart is
        // called.
        Init();
    }

    /* INIT */
    public void Init()
    {
        // CarStop runs first so the rigidbody is halted and locked before speeds and effects are
        // reset.
        CarStop();

        // Reset Resistance & Speed
        originalSpeed = _originalSpeed;
        originalTorque = _originalTorque;

        carController.m_Topspeed = originalSpeed;
        carController.m_FullTorqueOverAllWheels = originalTorque;

        // All five particle objects are switched off; only the perpetual sand comes back, with
        // CarStart.
        if (whiteSmokeParticle)
        {
            whiteSmokeParticle.SetActive(false);
        }
        if (blackSmokeParticle)
        {
            blackSmokeParticle.SetActive(false);
        }
        if (deathSmokeParticle)
        {
            deathSmokeParticle.SetActive(false);
        }
        if (perpetualSandParticle)
        {
            perpetualSandParticle.SetActive(false);
        }
        if (falloutSmokeParticle)
        {
            falloutSmokeParticle.SetActive(false);
        }

        _renderer.material = _carMaterial;

        // Clears the per-run state so a restarted run begins with no busted or blocked time, no
        // acid exposure or radioactive cue, and no hit blocking the without-hit missions.
        bustedTimer = 0;
        carBlockedCounter = 0;
        Singleton<SfxManager>.Instance.radioactiveArea.volume = 0f;
        InGameScreen.Instance.showRadiactiveIcon = false;

        insideAcidPool = false;
        hasHit = false;
    }

    public void CarStart()
    {
        engineSound.mute = false;
        // isDead is cleared here, not in Init, so the over-map check and Explode's effects work
        // again only after the car is started.
        isDead = false;
        _rigidbody.velocity = Vector3.zero;
        carUserControl.velocity = 1f;

        if (perpetualSandParticle)
        {
            perpetualSandParticle.SetActive(true);
        }

        // Removes the position lock set by CarStop before CarThrust pushes the car forward.
        _rigidbody.constraints = RigidbodyConstraints.None;
        CarThrust();
    }

    public void CarStop()
    {
        engineSound.mute = true;
        _rigidbody.velocity = Vector3.zero;
        carUserControl.velocity = 0f;

        if (perpetualSandParticle)
        {
            perpetualSandParticle.SetActive(false);
        }

        // Freezing X and Z position holds the car in place while vertical movement and rotation
        // stay free.
        _rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
    }

    public void ResetTransform()
    {
        _rigidbody.velocity = Vector3.zero;
        // Local position and rotation, so the start pose is relative to the car's parent if it has
        // one.
        transform.localPosition = startPosition;
        transform.localRotation = Quaternion.Euler(startRotation);
    }

    // White Smoke
    public void ShowWhiteSmoke()
    {
        // The activeSelf check skips SetActive when the state would not change; the other show and
        // hide methods follow the same pattern.
        if (!whiteSmokeParticle.activeSelf)
        {
            whiteSmokeParticle.SetActive(true);
        }
    }
    public void HideWhiteSmoke()
    {
        if (whiteSmokeParticle.activeSelf)
        {
            whiteSmokeParticle.SetActive(false);
        }
    }

    // Black Smoke
    public void ShowBlackSmoke()
    {
        if (!blackSmokeParticle.activeSelf)
        {
            blackSmokeParticle.SetActive(true);
        }
    }
    public void HideBlackSmoke()
    {
        if (blackSmokeParticle.activeSelf)
        {
            blackSmokeParticle.SetActive(false);
        }
    }

    // Death Smoke
    public void ShowDeathSmoke()
    {
        if (!deathSmokeParticle.activeSelf)
        {
            deathSmokeParticle.SetActive(true);
        }
    }

    // Fallout Smoke
    public void ShowFalloutSmoke()
    {
        if (!falloutSmokeParticle.activeSelf)
        {
            falloutSmokeParticle.SetActive(true);
        }
    }
    public void HideFalloutSmoke()
    {
        if (falloutSmokeParticle.activeSelf)
        {
            falloutSmokeParticle.SetActive(false);
        }
    }

    public void Explode()
    {
        // The death smoke, explosion force, particles, sound and material swap happen only on the
        // first call; isDead is set either way.
        if (!isDead)
        {
            ShowDeathSmoke();

            // An impulse of 5000 from the car's own position with radius 5 and no upward modifier.
            _rigidbody.AddExplosionForce(5000f, transform.position, 5f, 0.0f, ForceMode.Impulse);

            Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position + explosionAdjustment, gameObject, true);
            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position, true, true);

            // Init swaps the saved material back.
            _renderer.material = Singleton<GameManager>.Instance.explodedMaterial;
        }
        isDead = true;
    }

    #region set speed & torque methods
    /// <summary>
    /// With nitro the controller jumps to twice the target speed and 16 times the target torque,
    /// then DOTween eases both back to the target over 3 seconds with InSine, which moves slowly at
    /// first so most of the boost lasts early on; a target speed of 100 starts at 200. The target
    /// may already be the 1.35 ground value, and CheckIfOnGround keeps easing the same fields while
    /// the tween runs.
    /// </summary>
    public void ChangeSpeed()
    {
        if (nitroEnabled)
        {
            carController.m_Topspeed = originalSpeed * 2f;
            carController.m_FullTorqueOverAllWheels = originalTorque * 16f;

            DOTween.To(() => carController.m_Topspeed, x => carController.m_Topspeed = x, originalSpeed, 3f).SetEase(Ease.InSine);
            DOTween.To(() => carController.m_FullTorqueOverAllWheels, x => carController.m_FullTorqueOverAllWheels = x, originalTorque, 3f).SetEase(Ease.InSine);
        }
        else
        {
            // Without nitro the controller is set straight to the current targets.
            carController.m_Topspeed = originalSpeed;
            carController.m_FullTorqueOverAllWheels = originalTorque;
        }
    }
    #endregion

    #region OverMap and Teleport methods
    /// <summary>
    /// The map wraps at z 1100 and -1300 and at x 1200 and -1200: crossing one edge moves the car
    /// to the opposite edge, keeping the other coordinates. Enemies are parented first so they
    /// travel with the car and keep their offsets, then released.
    /// </summary>
    private void CheckIfOverMap()
    {
        if (transform.position.z > 1100f)
        {
            ParentEnemyCars();

            transform.position = new Vector3(transform.position.x, transform.position.y, -1300f);

            UnparentEnemyCars();
        }
        if (transform.position.z < -1300f)
        {
            ParentEnemyCars();

            transform.position = new Vector3(transform.position.x, transform.position.y, 1100f);

            UnparentEnemyCars();
        }
        if (transform.position.x > 1200f)
        {
            ParentEnemyCars();

            transform.position = new Vector3(-1200f, transform.position.y, transform.position.z);

            UnparentEnemyCars();
        }
        if (transform.position.x < -1200f)
        {
            ParentEnemyCars();

            transform.position = new Vector3(1200f, transform.position.y, transform.position.z);

            UnparentEnemyCars();
        }
    }

    /// <summary>
    /// Each Enemy-tagged object becomes a child of the car with its world position kept, so
    /// afterwards it moves whenever the car moves.
    /// </summary>
    private void ParentEnemyCars()
    {
        GameObject[] enemycars = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemycars.Length; i++)
        {
            enemycars[i].transform.SetParent(transform);
        }
    }

    /// <summary>
    /// Detaches every Enemy-tagged object to the scene root, whether or not ParentEnemyCars
    /// attached it.
    /// </summary>
    private void UnparentEnemyCars()
    {
        GameObject[] enemycars = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemycars.Length; i++)
        {
            enemycars[i].transform.SetParent(null);
        }
    }
    #endregion

    #region Triggers methods
    /// <summary>
    /// Adding DestructibleScript runs its Awake at once, which does the object's effect and removes
    /// the component. The explosive branch runs in any game state, while the acid-pool branch needs
    /// a round in progress.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Destructable")
            || other.CompareTag("Undestructable_psx")
            || other.CompareTag("Cash"))
        {
            other.gameObject.AddComponent<DestructibleScript>();
        }

        if (other.CompareTag("Explosives"))
        {
            // An explosive adds GameParams.barrelDamage and an impulse of 7500 from the barrel
            // with radius 10, pushing the car away.
            Singleton<GameManager>.Instance.carDamage += GameParams.barrelDamage;
            _rigidbody.AddExplosionForce(7500f, other.transform.position, 10f, 0.0f, ForceMode.Impulse);

            other.gameObject.AddComponent<DestructibleScript>();

            // Only the first hit reports a loss to the time-without-hit mission.
            if (!hasHit)
            {
                Singleton<MissionManager>.Instance.LoseCounter(MissionManager.QuestType.TimeWithoutHit);
            }
            hasHit = true;
        }

        if (other.CompareTag("AcidPool") && GameManager.gameStatus == GameManager.GameStatus.During)
        {
            InGameScreen.Instance.showRadiactiveIcon = true;
            Singleton<SfxManager>.Instance.radioactiveArea.volume = 0.2f;
            ShowFalloutSmoke();

            // While this flag is true Update calls AcidPool; OnTriggerExit clears it.
            insideAcidPool = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        // The exit is handled only during play, so leaving a pool in another state keeps the flag,
        // icon and sound until Init.
        if (other.CompareTag("AcidPool") && GameManager.gameStatus == GameManager.GameStatus.During)
        {
            InGameScreen.Instance.showRadiactiveIcon = false;
            Singleton<SfxManager>.Instance.radioactiveArea.volume = 0f;
            HideFalloutSmoke();

            insideAcidPool = false;
        }
    }

    /// <summary>
    /// Scenery is handled as in the trigger path, but only while a round is in progress.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (GameManager.gameStatus == GameManager.GameStatus.During)
        {
            if (collision.collider.CompareTag("Destructable")
                || collision.collider.CompareTag("Undestructable_psx"))
            {
                collision.collider.gameObject.AddComponent<DestructibleScript>();
            }

            // Terrain contact deals no damage; any other collider does.
            if (!collision.collider.CompareTag("Terrain"))
            {
                // Damage is rounded relative speed × (other mass / 1000) × carImpactMultiplier,
                // with colliders lacking a rigidbody counted as mass 1000; a relative speed of 20
                // against mass 1500 with multiplier 1 adds 30.
                if (collision.collider.attachedRigidbody)
                {
                    enemyCarMass = collision.collider.attachedRigidbody.mass;
                }
                else
                {
                    enemyCarMass = 1000f;
                }
                Singleton<GameManager>.Instance.carDamage += Mathf.RoundToInt(collision.relativeVelocity.magnitude * (enemyCarMass / 1000f) * carImpactMultiplier);

                // Player-tagged colliders skip the crash sound but still deal damage and count as
                // a hit.
                if (!collision.collider.CompareTag("Player"))
                {
                    soundVolume = actualSpeed / 50;
                    // Crash sounds are limited to one per second; a relative speed above 35 picks
                    // the big crash at a lower volume.
                    if (soundCounter > 1.0)
                    {
                        if (collision.relativeVelocity.magnitude > 35f)
                        {
                            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.BigCrash, 0.25f, transform.position, false, true);
                        }
                        else
                        {
                            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Crash, 0.5f, transform.position, false, true);
                        }
                        soundCounter = 0;
                    }
                }

                if (!hasHit)
                {
                    Singleton<MissionManager>.Instance.LoseCounter(MissionManager.QuestType.TimeWithoutHit);
                }

                hasHit = true;
            }
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (GameManager.gameStatus == GameManager.GameStatus.During)
        {
            // Slow contact with an enemy adds busted time through CheckForBusted; contact at speed
            // 5 or more resets it.
            if (collision.collider.CompareTag("Enemy"))
            {
                if (actualSpeed < 5f)
                {
                    CheckForBusted();
                }
                else
                {
                    bustedTimer = 0;
                }
            }

            if (collision.collider.CompareTag("Undestructable")
                || collision.collider.CompareTag("Undestructable_psx"))
            {
                // The dot product is negative when the obstacle's pivot lies ahead of the car
                // along its facing. Then auto-reverse turns on if the car is slow and is left
                // unchanged if it is moving; once the obstacle is behind, auto-reverse turns off.
                if (Vector3.Dot(transform.position - collision.transform.position, transform.forward) < 0)
                {
                    if (actualSpeed < 5f)
                    {
                        carUserControl.autoReverse = true;
                    }
                }
                else
                {
                    carUserControl.autoReverse = false;
                }
            }
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.collider.CompareTag("Undestructable"))
        {
            reverseContactTimer = 0;
        }
    }

    /// <summary>
    /// Called from OnCollisionStay once per touching enemy collider, so several enemy contacts add
    /// time faster; EnemyManager decides whether the bust condition holds, and a false result
    /// resets the timer.
    /// </summary>
    private void CheckForBusted()
    {
        if (Singleton<EnemyManager>.Instance.CheckIfBusted())
        {
            bustedTimer += Time.deltaTime;
        }
        else
        {
            bustedTimer = 0f;
        }
    }

    /// <summary>
    /// Casts straight down with no range limit: a hit on layer 15 or 16 eases toward the boosted
    /// targets, any other hit eases back to the baseline, and no hit leaves the values as they are.
    /// </summary>
    private void CheckIfOnGround()
    {
        if (Physics.Raycast(transform.position, -Vector3.up, out hit))
        {
            if (hit.transform.gameObject.layer == 15 || hit.transform.gameObject.layer == 16)
            {
                IncreaseSpeed();
            }
            else
            {
                DecreaseSpeed();
            }
        }
    }

    /// <summary>
    /// Damage comes in whole-second steps: GameParams.acidPoolDamage once the timer passes 1, then
    /// the timer restarts. The timer is not cleared on exit, so partial time carries into the next
    /// pool.
    /// </summary>
    private void AcidPool()
    {
        acidPoolTimer += Time.deltaTime;
        if (acidPoolTimer > 1f)
        {
            Singleton<GameManager>.Instance.carDamage += GameParams.acidPoolDamage;
            acidPoolTimer = 0;
        }
    }
    #endregion

    #region  SPEEDS
    /// <summary>
    /// Lerp with Time.deltaTime closes a fraction of the gap each frame, at 60 fps about 1.7% for
    /// speed and 3.3% for torque, so the change is gradual. It also raises the target that
    /// ChangeSpeed's nitro multiplies.
    /// </summary>
    private void IncreaseSpeed()
    {
        originalSpeed = _originalSpeed * 1.35f;
        originalTorque = _originalTorque * 3f;
        carController.m_Topspeed = Mathf.Lerp(carController.m_Topspeed, originalSpeed, Time.deltaTime);
        carController.m_FullTorqueOverAllWheels = Mathf.Lerp(carController.m_FullTorqueOverAllWheels, originalTorque, Time.deltaTime * 2f);
    }
    /// <summary>
    /// Eases back toward the speed and torque captured in Start, at the same rates as
    /// IncreaseSpeed.
    /// </summary>
    private void DecreaseSpeed()
    {
        originalSpeed = _originalSpeed;
        originalTorque = _originalTorque;
        carController.m_Topspeed = Mathf.Lerp(carController.m_Topspeed, originalSpeed, Time.deltaTime);
        carController.m_FullTorqueOverAllWheels = Mathf.Lerp(carController.m_FullTorqueOverAllWheels, originalTorque, Time.deltaTime * 2f);
    }
    #endregion

    #region THRUST
    /// <summary>
    /// Replaces the velocity instead of adding force, so the car leaves at 15 along its facing
    /// whatever its previous motion.
    /// </summary>
    public void CarThrust()
    {
        _rigidbody.velocity = transform.forward * 15f;
    }
    #endregion
}
