/*
 * Attaches a gear item to the player's car and, each frame while the game is in progress, runs a
 * Search, Cooling and Firing cycle held in fireSequence and driven by fireRateTimer, shotRateTimer
 * and cooldownTimer. Start doubles the range and calls AttachSockets, which parents the gear to a
 * car socket; Contact gear adds its stats to the car there and does nothing per frame. Fire gear
 * picks the enemy closest to the player, then casts spread rays or spawns projectiles and draws
 * beam effects. Drop gear spawns prefabs once per cooldown, and Trigger gear toggles the car's
 * nitro on a timer. The EMP and nuclear blasts run only through TriggerEmp and TriggerNuclear, and
 * ResetEmp re-arms both.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GearScript : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this on every gear, so with several gear objects it refers to whichever woke
    /// last.
    /// </summary>
    public static GearScript Instance { get; private set; }

    /// <summary>
    /// Selects which branch of Update runs; Contact has no branch there and acts only once, when
    /// attached.
    /// </summary>
    public enum Category
    {
        Contact,
        Drop,
        Fire,
        Trigger
    }

    public enum SubCategory
    {
        NA,
        Laser,
        RPGLauncher,
        SniperRifle,
        Flamethrower,
        Oil,
        Fallout,
        Smoke,
        Mines,
        Barrel,
        EMP,
        Nitro,
        SMG,
        Shotgun,
        Nuclear,
        Waterlauncher
    }

    public enum GearDamageType
    {
        NA,
        Contact,
        PerSecond,
        Hit,
        HitArea,
        HitContactArea,
        Electrical
    }

    /// <summary>
    /// AttachSockets turns this into _gearRate, the seconds spent in Firing per cycle; values
    /// without a case leave it at 0.
    /// </summary>
    public enum GearRate
    {
        NA,
        Permanent,
        SingleShot,
        Continuous,
        OneSec,
        ThreeSecs,
        FiveSecs,
        FourSecs,
        EightSecs
    }

    public enum GearSocketPos
    {
        NA,
        Front,
        SideL,
        SideR,
        Rear,
        Center
    }

    public Category category;
    public SubCategory subCategory;
    public GearDamageType gearDamageType;
    public GearRate gearRate;
    public GearSocketPos gearSocketPos;

    public int damage;
    public int protection;

    public int distance;
    public float cooldown;
    /// <summary>
    /// Effective range, set in Start to twice distance; it decides when a target is engaged and how
    /// far rays reach.
    /// </summary>
    float _distance;

    public int fireRadius;
    public int fireBullets;
    public bool penetrate;

    public float persistence;
    public float projectileSpeed;

    public bool smokeDuringCooldown;

    public AudioSource sound;
    public GameObject particle;
    public GameObject secondParticle;

    public GameObject target;
    public Vector3 lastTargetPos;
    public Transform targetTransform;
    GameObject[] targets;
    Transform[] targetsTransform;

    GameObject car;
    Rigidbody carRigidbody;
    Transform carSocketPos;
    Transform _gearSocketPos;
    /// <summary>
    /// Raises the ray origin and the projectile spawn point 0.75 units above the gear.
    /// </summary>
    Vector3 adjustment = new Vector3(0f, 0.75f, 0f);
    Vector3 adjustmentL = new Vector3(-2f, 0f, 0f);
    Vector3 adjustmentR = new Vector3(2f, 0f, 0f);
    /// <summary>
    /// Lifts spawned oil a hundredth of a unit above the gear position.
    /// </summary>
    Vector3 adjustmentOil = new Vector3(0f, 0.01f, 0f);
    Vector3 sideSocketL;
    Vector3 sideSocketR;
    /// <summary>
    /// Distance from the gear itself, not from the car, to the current target.
    /// </summary>
    float _distanceFromCar;

    /// <summary>
    /// Search moves to Cooling when a target is within _distance, Cooling to Firing once cooldown
    /// passes, Firing back to Cooling after _gearRate; leaving range returns to Search.
    /// </summary>
    public FireSequence fireSequence;
    /// <summary>
    /// Seconds of Firing per cycle; at 0 the Firing phase ends on its first frame, because
    /// fireRateTimer is then already above 0.
    /// </summary>
    float _gearRate;
    /// <summary>
    /// Time spent in the current Firing phase; reset to 0 each time Cooling hands over to Firing.
    /// </summary>
    public float fireRateTimer;
    /// <summary>
    /// A volley of rays fires each time this passes 1 second; entering Cooling sets it to 0.99, so
    /// the next Firing phase volleys about 0.01 s in.
    /// </summary>
    public float shotRateTimer;
    /// <summary>
    /// Counts up in both Search and Cooling, so time spent searching also counts toward the
    /// cooldown.
    /// </summary>
    public float cooldownTimer;
    float ricochetTimer;

    private float shotPos;
    private Vector3 castFrom;
    private Vector3 raycastDir;
    private Quaternion spreadAngle;
    private RaycastHit[] hits;
    private RaycastHit hit;
    private Vector3 _dir;

    private bool shotOnce; // Do the shot once (inside a loop).
    bool playSfxOnce;
    bool playLaserSoundOnce;
	bool playNitroSoundOnce;

    /// <summary>
    /// Seconds for the laser beam and sniper trail alpha tweens.
    /// </summary>
    float laserFade = 0.4f;

    float enemyCarMass;
    Vector3 firePosition;
    /// <summary>
    /// End point of the beam and trail lines; Update follows the target with it only while no fade
    /// tween is playing, so a fading line stays on its last hit.
    /// </summary>
    public Vector3 lastFireDestination;
    EnemyCar _targetEnemyScript;

    private bool empTriggered;
    private bool nuclearTriggered;
    private bool flamethrowerActive;
    private bool waterLauncherActive;

    /// <summary>
    /// Latest laser or sniper fade; Update checks whether it is playing before moving
    /// lastFireDestination.
    /// </summary>
    Tween fadeTween;

    public enum FireSequence
    {
        Search,
        Firing,
        Cooling
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Example: distance 10 gives a 20 unit engage and ray range. Hiding the named particles here
    /// makes those effects start invisible until Firing shows them.
    /// </summary>
    void Start()
    {
        _distance = distance * 2;

        AttachSockets();

        if (subCategory == SubCategory.Laser)
        {
            HideSecondParticle();
        }
        if (subCategory == SubCategory.Flamethrower)
        {
            HideParticle();
        }
        if (subCategory == SubCategory.Waterlauncher)
        {
            HideParticle();
        }
        if (subCategory == SubCategory.SniperRifle)
        {
            HideParticle();
        }
        if (subCategory == SubCategory.SMG)
        {
            HideParticle();
        }
    }

    /// <summary>
    /// Needs CarScript.Instance to be set already, since both the car and its Rigidbody come from
    /// it. Sockets are found as car children by name.
    /// </summary>
    void AttachSockets()
    {
        car = CarScript.Instance.gameObject;

        carRigidbody = car.GetComponent<Rigidbody>();

        switch (gearSocketPos)
        {
            case GearSocketPos.Front:
                carSocketPos = car.transform.FindChild("FrontSocket").transform;
                break;
            case GearSocketPos.SideL:
                carSocketPos = car.transform.FindChild("SideSocketL").transform;
                break;
            case GearSocketPos.SideR:
                carSocketPos = car.transform.FindChild("SideSocketR").transform;
                break;
            case GearSocketPos.Rear:
                carSocketPos = car.transform.FindChild("RearSocket").transform;
                break;
            case GearSocketPos.Center:
                carSocketPos = car.transform;
                break;
        }

        switch (category)
        {
            case Category.Contact:
                // Contact gear expects its first child to mark the point that should touch the car
                // socket.
                _gearSocketPos = transform.GetChild(0).transform;
                // Stats are added to the car once, at attach time; only positive values are added.
                if (protection > 0) CarScript.Instance.carResistance += protection;
                if (damage > 0) CarScript.Instance.carBaseDamage += damage;
                AttachContactGear();
                break;
            case Category.Fire:
                AttachFireWeapon();
                // Permanent, Continuous and NA have no case, so _gearRate stays 0 and each Firing
                // phase lasts a single frame.
                switch (gearRate)
                {
                    case GearRate.SingleShot:
                        _gearRate = 0.5f;
                        break;
                    case GearRate.OneSec:
                        _gearRate = 1;
                        break;
                    case GearRate.ThreeSecs:
                        _gearRate = 3;
                        break;
                    case GearRate.FourSecs:
                        _gearRate = 4;
                        break;
                    case GearRate.FiveSecs:
                        _gearRate = 5;
                        break;
                    case GearRate.EightSecs:
                        _gearRate = 8;
                        break;
                }
                if (subCategory == SubCategory.Laser)
                {
                    // The laser's second particle is placed at the rear socket once, at attach
                    // time.
                    secondParticle.transform.position = car.transform.FindChild("RearSocket").transform.position;
                }
                break;
            case Category.Drop:
                AttachFireWeapon();
                break;
            case Category.Trigger:
                AttachFireWeapon();
                break;
        }
    }

    /// <summary>
    /// Parents without keeping world position, then shifts the gear back by its child's offset so
    /// that child sits on the socket: socket at (0,0,2) and child local (0,0,0.5) put the gear at
    /// (0,0,1.5).
    /// </summary>
    void AttachContactGear()
    {
        transform.SetParent(car.transform, false);
        transform.position = carSocketPos.position - _gearSocketPos.localPosition;
    }

    /// <summary>
    /// Fire, Drop and Trigger gear sit with their own origin exactly on the socket.
    /// </summary>
    void AttachFireWeapon()
    {
        transform.SetParent(car.transform, false);
        transform.position = carSocketPos.position;
    }

    /// <summary>
    /// Asks EnemyManager for the enemy closest to the player; with none, the cycle drops to Search.
    /// The EnemyCar is cached for the death check.
    /// </summary>
    void FindClosestTarget()
    {
        target = EnemyManager.Instance.ClosestEnemyFromPlayer();
        if (target)
        {
            _targetEnemyScript = target.GetComponent<EnemyCar>();
        }
        else
        {
            fireSequence = FireSequence.Search;
        }
    }

    /// <summary>
    /// Re-picks a target only when the cached enemy reports itself dead.
    /// </summary>
    void CheckIfTargetIsDead()
    {
        if (_targetEnemyScript != null && _targetEnemyScript.isDead)
        {
            FindClosestTarget();
        }
    }

    /// <summary>
    /// Shows the particle for the rate's wait (no wait for other rates), hides it, waits cooldown,
    /// then starts itself again unless the rate is SingleShot.
    /// </summary>
    IEnumerator FireAnimation()
    {
        particle.SetActive(true);

        switch (gearRate)
        {
            case GearRate.OneSec:
                yield return new WaitForSeconds(1);
                break;
            case GearRate.ThreeSecs:
                yield return new WaitForSeconds(3);
                break;
            case GearRate.FiveSecs:
                yield return new WaitForSeconds(5);
                break;
        }

        particle.SetActive(false);

        yield return new WaitForSeconds(cooldown);

        if (gearRate != GearRate.SingleShot)
        {
            StartCoroutine(FireAnimation());
        }
    }

    /// <summary>
    /// Waits frame by frame until the summed scaled deltaTime reaches duration, so it stretches
    /// with Time.timeScale.
    /// </summary>
    IEnumerator Wait(float duration)
    {
        float timer = 0f;
        while (timer < duration)
        {
            yield return 0;
            timer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Outside the During state both particles are hidden and nothing advances, so every timer
    /// keeps its value until play resumes.
    /// </summary>
    void Update()
    {
        if (GameManager.gameStatus != GameManager.GameStatus.During)
        {
            HideParticle();
            HideSecondParticle();
            return;
        }

        // lastTargetPos follows the target every frame and is what the RPG aims at.
        if (target)
        {
            lastTargetPos = target.transform.position;
            if (fadeTween == null)
            {
                lastFireDestination = target.transform.position;
            }
            else if (!fadeTween.IsPlaying())
            {
                lastFireDestination = target.transform.position;
            }
        }

        if (category == Category.Fire)
        {
            if (target)
            {
                _distanceFromCar = (transform.position - target.transform.position).magnitude;

                if (_distanceFromCar < _distance)
                {
                    // Entering range starts with Cooling, not Firing, so each engagement first
                    // waits out whatever cooldown is left.
                    if (fireSequence == FireSequence.Search)
                    { fireSequence = FireSequence.Cooling; }
                }
                else
                {
                    if (fireSequence == FireSequence.Firing || fireSequence == FireSequence.Cooling)
                    { fireSequence = FireSequence.Search; }
                }
            }
            else
            {
                // Without a target the flamethrower keeps its particle; every other fire gear
                // hides it.
                FindClosestTarget();
                if (subCategory != SubCategory.Flamethrower)
                {
                    HideParticle();
                }
            }

            switch (fireSequence)
            {
                case FireSequence.Search:
                    // Example: with cooldown 3 and 5 seconds spent searching, cooldownTimer is
                    // already past 3, so Cooling hands over to Firing on its first frame.
                    cooldownTimer += Time.deltaTime;

                    switch (subCategory)
                    {
                        case SubCategory.Laser:
                            SetAlpha(particle.GetComponent<LineRenderer>().material, 0f);
                            HideSecondParticle();
                            break;
                        case SubCategory.Flamethrower:
							shotRateTimer = 0f;
							break;
                        case SubCategory.Waterlauncher:
                            shotRateTimer = 0f;
							break;
                        case SubCategory.RPGLauncher:
                            break;
                        case SubCategory.SniperRifle:
                            break;
                        case SubCategory.SMG:
                            HideParticle();
                            break;
                        default:
                            HideParticle();
                            break;
                    }

                    FindClosestTarget();

                    CheckIfTargetIsDead();

                    break;

                case FireSequence.Firing:
                    fireRateTimer += Time.deltaTime;

                    shotRateTimer += Time.deltaTime;
                    CheckIfTargetIsDead();

                    // About one frame in forty plays an SMG sound while firing.
                    if (subCategory == SubCategory.SMG && UnityEngine.Random.Range(0, 40) == 0)
                    {
                        SfxManager.Instance.PlaySFXAt(SfxManager.Type.SMG, 0.1f, transform.position);
                    }

                    // One volley per second of firing. The RPG has no rays; it spawns a projectile
                    // in the switch below.
                    if (shotRateTimer > 1)
                    {
                        if (target && subCategory != SubCategory.RPGLauncher)
                        {
                            switch (subCategory)
                            {
                                case SubCategory.Shotgun:
                                    SfxManager.Instance.PlaySFXAt(SfxManager.Type.Shotgun, 0.1f, transform.position);
                                    break;
                            }

                            for (int i = 0; i < fireBullets; i++)
                            {
                                // Spreads fireBullets rays evenly across fireRadius degrees around
                                // the aim line. Example: fireRadius 30 and fireBullets 3 give -10,
                                // 0 and 10 degrees; one bullet gives 0; zero bullets casts
                                // nothing.
                                shotPos = (-fireRadius / 2f) + ((i + 0.5f) * ((float)fireRadius / fireBullets));
                                castFrom = transform.position + adjustment;
                                // Aims from the gear position, while rays start at castFrom, 0.75
                                // units higher; each spread turns this around the world up axis.
                                raycastDir = target.transform.position - transform.position;
                                spreadAngle = Quaternion.AngleAxis(shotPos, new Vector3(0f, 1f, 0f));
                                _dir = spreadAngle * raycastDir;

                                if (!penetrate)
                                {
                                    // Only the first collider along the ray counts; a non-enemy
                                    // hit still moves lastFireDestination and spawns an effect
                                    // with no object attached.
                                    if (Physics.Raycast(castFrom, _dir, out hit, _distance))
                                    {
                                        GameObject hitObject;

                                        if (hit.collider.gameObject.CompareTag("Enemy"))
                                        {
                                            // Any collider tagged Enemy is expected to carry an
                                            // EnemyCar; damage adds onto its carDamage.
                                            hit.collider.gameObject.GetComponent<EnemyCar>().carDamage += damage;

                                            if (subCategory == SubCategory.SniperRifle)
                                            {
                                                StopEnemyCar(hit.collider.gameObject);
                                            }

                                            hitObject = hit.collider.gameObject;
                                        }
                                        else
                                        {
                                            hitObject = null;
                                        }

                                        lastFireDestination = hit.point;

                                        switch (subCategory)
                                        {
                                            case SubCategory.Flamethrower:
                                                ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageFlamethrower, hit.point, hitObject, true);
                                                break;
                                            case SubCategory.Waterlauncher:
                                                ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageWater, hit.point, hitObject, true);
                                                break;
                                            case SubCategory.Laser:
                                                ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageSmoke, hit.point, hitObject, true);
                                                break;
                                            default:
                                                ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageExplosion, hit.point, hitObject, true);
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // With penetrate, every collider within range along the ray is
                                    // hit: each enemy is damaged and stopped whatever the
                                    // subcategory, and each hit point gets an explosion.
                                    hits = Physics.RaycastAll(castFrom, _dir, _distance);

                                    for (int j = 0; j < hits.Length; j++)
                                    {
                                        Debug.Log(j + " - " + hits[j].collider.gameObject.tag);

                                        if (hits[j].collider.gameObject.CompareTag("Enemy"))
                                        {
                                            hits[j].collider.gameObject.GetComponent<EnemyCar>().carDamage += damage;

                                            StopEnemyCar(hits[j].collider.gameObject);
                                        }

                                        ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageExplosion, hits[j].point);
                                    }
                                }
                            }
                        }
                        // Reset even when there was no target, so the next volley is another full
                        // second away.
                        shotRateTimer = 0f;
                    }

                    // Ends the Firing phase after _gearRate seconds; the 0.99 lets the next phase
                    // volley almost at once.
                    if (fireRateTimer > _gearRate)
                    {
                        cooldownTimer = 0f;
                        shotRateTimer = 0.99f; 
                        fireSequence = FireSequence.Cooling;
                    }

                    // Per-subcategory visuals, run on every Firing frame after the damage step.
                    switch (subCategory)
                    {
                        case SubCategory.Laser:

                            ShowParticle();
                            HideSecondParticle();

                            // shotOnce is cleared only in Cooling, so this block runs once per
                            // Firing phase.
                            if (!shotOnce)
                            {
                                SetAlpha(particle.GetComponent<LineRenderer>().material, 1f);
                                // Alpha is set to 1, then tweened to 0; while it plays,
                                // lastFireDestination stays put, so the beam fades where it
                                // landed.
                                fadeTween = particle.GetComponent<LineRenderer>().material.DOFade(0, laserFade);
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Laser, 0.5f, transform.position);

                                playLaserSoundOnce = false;

                                shotOnce = true;
                            }

                            break;
                        case SubCategory.RPGLauncher:

                            // The spawn point is moved along the car's velocity by a tenth of it:
                            // at 20 units per second forward it starts 2 units ahead.
                            firePosition = transform.position + carRigidbody.velocity / 10;

                            GameObject firedParticle = Instantiate(particle, firePosition + adjustment, Quaternion.identity) as GameObject;
                            // Aims at the target's last position flattened to the spawn height, so
                            // the projectile points level.
                            firedParticle.transform.LookAt(new Vector3(lastTargetPos.x, transform.position.y + adjustment.y, lastTargetPos.z));
                            firedParticle.GetComponent<GearMoveTowardsPlayer>().damage = damage;
                            firedParticle.GetComponent<GearMoveTowardsPlayer>().speed = projectileSpeed;
                            // Setting tag on the component sets it on the projectile's GameObject.
                            firedParticle.GetComponent<GearMoveTowardsPlayer>().tag = "Enemy";
                            firedParticle.SetActive(true);

                            // Speeds above 1.6 play one shot sound, slower projectiles the RPG
                            // sound.
                            if (projectileSpeed > 1.6f)
                            {
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Oneofivemm, 1f, transform.position, false);
                            }
                            else
                            {
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.RPG, 0.3f, transform.position, false);
                            }

                            // One projectile per cycle: the RPG returns to Cooling in the same
                            // frame it fires.
                            cooldownTimer = 0f;
                            shotRateTimer = 0.99f;
                            fireSequence = FireSequence.Cooling;

                            break;
                        case SubCategory.SniperRifle:

                            if (!shotOnce)
                            {
                                HideParticle();
                                ShowParticle();
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Sniper, 0.5f, transform.position);
                                // From() tweens the trail alpha from 1 back to its current value
                                // over laserFade.
                                fadeTween = secondParticle.GetComponent<LineRenderer>().material.DOFade(1f, laserFade).From();
                                // Incremented once per sniper Firing phase, whether or not a ray
                                // hit.
                                UnlockableManager.Instance.sniperDestroy++;
                                shotOnce = true;
                            }

                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }

                            break;
                        case SubCategory.Flamethrower:

                            if (!shotOnce)
                            {
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Flamethrower, 0.5f, transform.position);
								// Switches the particle off and back on at the start of each
								// Firing phase.
								if (particle.activeSelf) 
								{
									HideParticle ();
								}
								ShowParticle();
                                shotOnce = true;
                            }

                            // Turns the gear toward the target on every Firing frame.
                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }

                            break;
                        case SubCategory.Waterlauncher:

                            if (!shotOnce)
                            {
								SfxManager.Instance.PlaySFXAt(SfxManager.Type.Waterlauncher, 0.33f, transform.position);
								if (particle.activeSelf) 
								{
									HideParticle ();
								}
								ShowParticle();
                                shotOnce = true;
                            }

                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }

                            break;
                        default:
                            ShowParticle();
                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }
                            break;
                    }
                    break;

                case FireSequence.Cooling:
                    cooldownTimer += Time.deltaTime;

                    // A target that dies during Cooling is replaced before the next Firing phase.
                    CheckIfTargetIsDead();

                    // Firing starts with fireRateTimer cleared, so it lasts a full _gearRate.
                    if (cooldownTimer > cooldown)
                    {
                        fireRateTimer = 0f;
                        fireSequence = FireSequence.Firing;
                    }

                    // The second particle appears in the last second of the cooldown; with
                    // cooldown under 1 it shows from the first Cooling frame.
                    if (cooldownTimer > (cooldown - 1))
                    {
                        ShowSecondParticle();
                    }

                    switch (subCategory)
                    {
                        case SubCategory.Laser:
                            SetAlpha(particle.GetComponent<LineRenderer>().material, 0f);
                            break;
                        case SubCategory.RPGLauncher:
                            break;
                        case SubCategory.SniperRifle:
                            // The sniper re-picks the closest target on every Cooling frame, not
                            // only when its target dies.
                            FindClosestTarget();
                            break;
                        case SubCategory.Flamethrower:
                            break;
                        case SubCategory.Waterlauncher:
                            break;
                        case SubCategory.SMG:
                            HideParticle();
                            break;
                        default:
                            HideParticle();
                            break;
                    }

                    // Cleared each Cooling frame, so the next Firing phase replays its one-time
                    // effects.
                    shotOnce = false;
                    playSfxOnce = false;

                    break;
            }

            if (target)
            {
                if (subCategory == SubCategory.SniperRifle || subCategory == SubCategory.Laser)
                {
                    switch (subCategory)
                    {
                        case SubCategory.SniperRifle:
                            // The sniper trail runs from the car to the last hit; with penetrate
                            // it runs to full range along the last spread direction.
                            secondParticle.GetComponent<LineRenderer>().SetPosition(0, car.transform.position);

                            if (!penetrate)
                            {
                                secondParticle.GetComponent<LineRenderer>().SetPosition(1, lastFireDestination);
                            }
                            else
                            {
                                secondParticle.GetComponent<LineRenderer>().SetPosition(1, castFrom + _dir.normalized * _distance);
                            }

                            break;
                        // The laser line also starts at the car, not at the gear, and ends at
                        // lastFireDestination.
                        case SubCategory.Laser:
                            particle.GetComponent<LineRenderer>().SetPosition(0, car.transform.position);
                            particle.GetComponent<LineRenderer>().SetPosition(1, lastFireDestination);
                            break;
                    }
                }
            }
        }

        // Same range and target logic as Fire, but Firing spawns one drop and returns to Cooling
        // in that frame, so there is one drop per cooldown.
        if (category == Category.Drop)
        {
            if (target)
            {
                _distanceFromCar = (transform.position - target.transform.position).magnitude;

                if (_distanceFromCar < _distance)
                {
                    if (fireSequence == FireSequence.Search)
                    { fireSequence = FireSequence.Cooling; }
                }
                else
                {
                    if (fireSequence == FireSequence.Firing || fireSequence == FireSequence.Cooling)
                    { fireSequence = FireSequence.Search; }
                }
            }
            else
            {
                FindClosestTarget();
            }
            switch (fireSequence)
            {
                case FireSequence.Search:
                    cooldownTimer += Time.deltaTime;
                    FindClosestTarget();
                    break;
                case FireSequence.Firing:
                    DropGear();
                    cooldownTimer = 0f;
                    fireSequence = FireSequence.Cooling;
                    break;
                case FireSequence.Cooling:
                    cooldownTimer += Time.deltaTime;
                    if (cooldownTimer > cooldown)
                    {
                        fireSequence = FireSequence.Firing;
                    }
                    break;
            }
        }

        // Only Nitro runs here; EMP does nothing per frame and fires through TriggerEmp.
        if (category == Category.Trigger)
        {
            switch (subCategory)
            {
                case SubCategory.EMP:
                    break;
                case SubCategory.Nitro:
                    switch (fireSequence)
                    {
                        case FireSequence.Search:
                            // Nitro needs no target and goes straight to Cooling.
                            fireSequence = FireSequence.Cooling;
                            break;
                        case FireSequence.Firing:
                            ShowParticle();
                            fireRateTimer += Time.deltaTime;
                            if (!playNitroSoundOnce)
                            {
                                // The boost sound plays 0.7 s into firing, once per phase.
                                if (fireRateTimer > 0.7f)
                                {
                                    SfxManager.Instance.PlaySFXAt(SfxManager.Type.Nitro, 0.5f);
                                    playNitroSoundOnce = true;
                                }
                            }
                            // Nitro lasts 3 seconds; the car speed is then recalculated with nitro
                            // disabled.
                            if (fireRateTimer > 3)
                            {
                                CarScript.Instance.nitroEnabled = false;
                                CarScript.Instance.ChangeSpeed();
                                playNitroSoundOnce = false;
                                cooldownTimer = 0f;
                                fireSequence = FireSequence.Cooling;
                            }
                            break;
                        case FireSequence.Cooling:
                            HideParticle();
                            cooldownTimer += Time.deltaTime;
                            // The particle is hidden during cooldown and comes back for its last
                            // second.
                            if (cooldownTimer > cooldown - 1f)
                            {
                                ShowParticle();
                            }
                            // Nitro turns on and the car speed is recalculated when the cooldown
                            // passes.
                            if (cooldownTimer > cooldown)
                            {
                                CarScript.Instance.nitroEnabled = true;
                                CarScript.Instance.ChangeSpeed();
                                fireRateTimer = 0f;
                                fireSequence = FireSequence.Firing;
                            }
                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Spawns the particle prefab as the drop, sets it up for the subcategory and plays its sound.
    /// Barrel spawns two physics objects thrown sideways; the others expect a GearDrop on the
    /// prefab.
    /// </summary>
    private void DropGear()
    {
        GameObject spawn;

        switch (subCategory)
        {
            case SubCategory.Oil:
                // Oil is laid flat, turned 90 degrees about x.
                spawn = Instantiate(particle, transform.position + (adjustmentOil), Quaternion.Euler(new Vector3(90, 270, 0))) as GameObject;
                spawn.GetComponent<GearDrop>().randomMovement = true;
                spawn.GetComponent<GearDrop>().showSmoke = false;

                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Oil, 0.5f);
                break;
            case SubCategory.Fallout:
                spawn = Instantiate(particle, transform.position, Quaternion.identity) as GameObject;
                spawn.GetComponent<GearDrop>().damageOnly = true;
                spawn.GetComponent<GearDrop>().showSmoke = false;

                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Fallout, 0.5f, transform.position, true, false);
                break;
            case SubCategory.Smoke:
                spawn = Instantiate(particle, transform.position, Quaternion.identity) as GameObject;
                spawn.GetComponent<GearDrop>().randomMovement = false;
                spawn.GetComponent<GearDrop>().showSmoke = false;

                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Smoke, 0.25f, transform.position, false);
                break;
            case SubCategory.Mines:
                spawn = Instantiate(particle, transform.position, Quaternion.identity) as GameObject;
                spawn.GetComponent<GearDrop>().damageOnly = true;
                spawn.GetComponent<GearDrop>().explosion = true;

                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Mines, 0.5f, Vector3.zero, true, false);
                break;
            case SubCategory.Barrel:
                sideSocketL = car.transform.FindChild("SideSocketL").transform.position;
                sideSocketR = car.transform.FindChild("SideSocketR").transform.position;
                // Each barrel starts 2 units outward from its side socket, with the offset turned
                // by the gear's rotation, then moves sideways at 10 units per second.
                spawn = Instantiate(particle, sideSocketL + (transform.rotation * adjustmentL), Quaternion.identity) as GameObject;
                GameObject spawn2 = Instantiate(particle, sideSocketR + (transform.rotation * adjustmentR), Quaternion.identity) as GameObject;
                spawn.GetComponent<Rigidbody>().velocity = -transform.right * 10f;
                spawn2.GetComponent<Rigidbody>().velocity = transform.right * 10f;
                spawn.GetComponent<GearDropPhysics>().damage = damage;
                spawn.GetComponent<GearDropPhysics>().persistence = persistence;
                spawn2.GetComponent<GearDropPhysics>().damage = damage;
                spawn2.GetComponent<GearDropPhysics>().persistence = persistence;
                spawn.SetActive(true);
                spawn2.SetActive(true);

                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Nitroglycerin, 0.8f);
                break;
            default:
                spawn = Instantiate(particle, transform.position, Quaternion.identity) as GameObject;
                spawn.GetComponent<GearDrop>().randomMovement = false;
                spawn.GetComponent<GearDrop>().showSmoke = true;
                
                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Spikes, 0.4f, Vector3.zero, true, false);
                break;
        }

        // Shared setup for the single GearDrop spawns; the object is activated only after damage
        // and persistence are set.
        if (subCategory != SubCategory.Barrel)
        {
            spawn.GetComponent<GearDrop>().damage = damage;
            spawn.GetComponent<GearDrop>().persistence = persistence;
            spawn.SetActive(true);
        }
    }

    /// <summary>
    /// For the SMG, its sound's mute follows the particle's visibility.
    /// </summary>
    void ShowParticle()
    {
        if (particle)
        {
            if (!particle.activeSelf)
            {
                particle.SetActive(true);
            }

            if (subCategory == SubCategory.SMG)
            {
                sound.mute = false;
            }
        }
    }

    void HideParticle()
    {
        if (particle)
        {
            if (particle.activeSelf)
            {
                particle.SetActive(false);
            }
            if (subCategory == SubCategory.SMG)
            {
                sound.mute = true;
            }
        }
    }

    void ShowSecondParticle()
    {
        if (secondParticle)
        {
            if (!secondParticle.activeSelf)
            {
                secondParticle.SetActive(true);
            }
        }
    }

    void HideSecondParticle()
    {
        if (secondParticle)
        {
            if (secondParticle.activeSelf)
            {
                secondParticle.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Halts the enemy through EnemyCar.StopFor with an argument of 1.
    /// </summary>
    void StopEnemyCar(GameObject enemy)
    {
        enemy.GetComponent<EnemyCar>().StopFor(1);
    }

    void HitImpactPhysics(Vector3 position)
    {

    }

    /// <summary>
    /// Color is a struct, so the copy is changed and then assigned back to the material.
    /// </summary>
    private void SetAlpha(Material material, float value)
    {
        var color = material.color;
        color.a = value;
        material.color = color;
    }

    /// <summary>
    /// Logs the tag of each collider within 100 units and changes no state.
    /// </summary>
    void GetClosestEnemy()
    {
        Collider[] hits = Physics.OverlapSphere(this.transform.position, 100f);
        for (int i = 0; i < hits.Length; i++)
        {
            Debug.Log(hits[i].tag);
        }
    }

    /// <summary>
    /// Within 10 units, each enemy takes 60 damage, a delayed stop and an outward impulse after its
    /// velocity is zeroed. The direction is not normalized, so the impulse is 300000*dist/(1+dist):
    /// 150000 at 1 unit, 270000 at 9, larger for farther enemies.
    /// </summary>
    void EMP()
    {
		ParticleManager.Instance.NewParticle(ParticleManager.Type.EmpExplosion, this.transform.position);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Emp, 1f, transform.position);

        Collider[] hits = Physics.OverlapSphere(this.transform.position, 10f);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].gameObject.CompareTag("Enemy"))
            {
                float dist = (this.transform.position - hits[i].transform.position).magnitude;
                Vector3 dir = hits[i].transform.position - this.transform.position;
                Vector3 force = dir * (300000 / (1 + dist));

                ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageEmp, hits[i].transform.position);

                hits[i].gameObject.GetComponent<EnemyCar>().carDamage += 60;
                hits[i].gameObject.GetComponent<EnemyCar>().StopForDelayed(3, 0.5f);
                // Enemy colliders are expected to have an attached Rigidbody.
                hits[i].attachedRigidbody.velocity = Vector3.zero;
                hits[i].attachedRigidbody.AddForce(force, ForceMode.Impulse);
            }
        }

        empTriggered = true;
    }

    /// <summary>
    /// Shakes and flashes the camera, slows time to 0.08 with a physics step of 0.0015, then pushes
    /// every enemy within 15 units.
    /// </summary>
    void Nuclear()
    {
        CameraScript.Instance.CameraShake();
        CameraScript.Instance.CameraFlash();

        Time.timeScale = 8.0f / 100f;
        Time.fixedDeltaTime = 0.15f / 100f;

		ParticleManager.Instance.NewParticle(ParticleManager.Type.CarBigExplosion, this.transform.position);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.GargantuaExplosion, 0.2f, transform.position);

        Collider[] hits = Physics.OverlapSphere(this.transform.position, 15f);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].gameObject.CompareTag("Enemy"))
            {
                float dist = (this.transform.position - hits[i].transform.position).magnitude;
                Vector3 dir = hits[i].transform.position - this.transform.position;
                // The direction is normalized, so every enemy in the radius gets the same impulse
                // of 3000000, whatever its distance.
                Vector3 force = dir.normalized * 3000000;

                // Enemies with carId 3 take no damage but are still pushed.
                if (hits[i].gameObject.GetComponent<EnemyCar>().carId != 3)
                {
                    hits[i].gameObject.GetComponent<EnemyCar>().carDamage += 200;
                }

                hits[i].attachedRigidbody.velocity = Vector3.zero;
                hits[i].attachedRigidbody.AddForce(force, ForceMode.Impulse);
            }
        }

        nuclearTriggered = true;
    }

    /// <summary>
    /// Returns true only when this is EMP gear not yet triggered; it then fires the blast and sets
    /// the car's bustedTimer to -5. Later calls return false until ResetEmp.
    /// </summary>
    public bool TriggerEmp()
    {
        if (subCategory == SubCategory.EMP && !empTriggered)
        {
            EMP();

            CarScript.Instance.bustedTimer = -5;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs the nuclear blast at most once until ResetEmp re-arms it.
    /// </summary>
    public void TriggerNuclear()
    {
        if (subCategory == SubCategory.Nuclear && !nuclearTriggered)
        {
            Nuclear();
        }
    }

    /// <summary>
    /// Re-arms both the EMP and the nuclear trigger.
    /// </summary>
    public void ResetEmp()
    {
        empTriggered = false;
        nuclearTriggered = false;
    }

    /// <summary>
    /// Only spawns an explosion effect at the gear when an enemy enters its trigger; no damage is
    /// dealt here.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Enemy"))
        {
			ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageExplosion, transform.position);
        }
    }
}
