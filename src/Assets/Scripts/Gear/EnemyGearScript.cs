/*
 * Drives one enemy-mounted weapon through a three-state cycle run each frame in Update: Search
 * while the player car is out of range, Cooling while the weapon charges, and Firing when it
 * attacks, after which it returns to Cooling. Both the engagement range and the raycast length
 * come from _distance, which is twice the configured distance. The SMG, Shotgun and Flamethrower
 * fire spreads of raycasts that add to the game manager's car damage. The RPG launcher spawns a
 * copy of its particle object as a projectile, and mines drop a copy in place. The fireRateTimer,
 * shotRateTimer and cooldownTimer fields carry across states and are reset at the transitions.
 */
using UnityEngine;

public class EnemyGearScript : MonoBehaviour
{
	public SubCategory subCategory;

	public GearDamageType gearDamageType;
	public GearRate gearRate;

	public int damage;
	public int distance;
	public float cooldown;
	/// <summary>
	/// Set in Start to twice distance and used both as engagement range and as ray length, so a
	/// distance of 20 gives a reach of 40 units.
	/// </summary>
	private float _distance;

	public int fireRadius;
	public int fireBullets;

	public bool penetrate;
	public float persistence;

	public AudioSource sound;

	public GameObject particle;
	public GameObject secondParticle;

	public GameObject target;
	public Transform targetTransform;
	private GameObject[] targets;
	private Transform[] targetsTransform;
	private GameObject car;
	private Transform carSocketPos;
	private Transform _gearSocketPos;
	private Vector3 sideSocketL;
	private Vector3 sideSocketR;
	private float _distanceFromCar;

	public enum SubCategory
	{
		NA,
		SMG,
		RPGLauncher,
		Flamethrower,
		Shotgun,
        Mines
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
	public enum GearRate
	{
		NA,
		Permanent,
		SingleShot,
		Continuous,
		OneSec,
		ThreeSecs,
		FiveSecs
	}
	public enum FireSequence
	{
		Search,
		Firing,
		Cooling
	}
	/// <summary>
	/// Starts at Search, the enum's first value.
	/// </summary>
	private FireSequence fireSequence;

    private float laserFade = 0.4f;
    private float _gearRate;
	private float fireRateTimer;
	private float shotRateTimer;
	private float cooldownTimer;
    private float shotPos;

    Vector3 castFrom;
    Vector3 raycastDir;
    Quaternion spreadAngle;
    RaycastHit[] hits;
    RaycastHit hit;
    Vector3 _dir;
    /// <summary>
    /// Vertical offset of 0.75 added to ray origins and to the RPG projectile's spawn point and aim
    /// height.
    /// </summary>
    Vector3 adjustment = new Vector3(0, .75f, 0);
    /// <summary>
    /// Makes the flamethrower's start sound, particle restart and counter increment happen once per
    /// Firing phase; it is cleared on every Cooling frame.
    /// </summary>
    bool shotOnce;

    private float enemyCarMass;
    private EnemyCar _targetEnemyScript;

    private GameObject obj;

    void Start()
	{
        _distance = distance*2;

		// Converts the rate enum into the length of a Firing phase in seconds. Permanent,
		// Continuous and NA leave _gearRate at 0, so their Firing phase ends after its first
		// frame.
		switch (gearRate)
		{
		case GearRate.SingleShot:
			_gearRate = 0.5f;
			break;

		case GearRate.OneSec:
			_gearRate = 1f;
			break;
						
		case GearRate.ThreeSecs:
			_gearRate = 3f;
			break;
			
		case GearRate.FiveSecs:
			_gearRate = 5f;
			break;
		}

        target = CarScript.Instance.gameObject;

        // These weapons start with their particle object hidden; it is shown during Firing.
        if (subCategory == SubCategory.Flamethrower)
		{
			HideParticle();
        }

        if (subCategory == SubCategory.SMG)
		{
			HideParticle();
		}

		if (subCategory == SubCategory.Shotgun)
		{
			HideParticle();
		}
	}

	void Update()
    {
        // Outside active play both effects are hidden and no timer advances.
        if (GameManager.gameStatus != GameManager.GameStatus.During)
        {
            HideParticle();
            HideSecondParticle();
            return;
        }
        if (!target)
            target = CarScript.Instance.gameObject;

        if (target)
            _distanceFromCar = (transform.position - target.transform.position).magnitude;

        // Entering range moves Search to Cooling, and leaving range drops Firing or Cooling back
        // to Search; staying out of range in Search changes nothing.
        if (_distanceFromCar < _distance)
        {
            if (fireSequence == FireSequence.Search)
            {
                fireSequence = FireSequence.Cooling;
            }
        }
        else
        if (fireSequence == FireSequence.Firing || fireSequence == FireSequence.Cooling)
        {
            fireSequence = FireSequence.Search;
        }

        switch (fireSequence)
        {
            case FireSequence.Search:
                // cooldownTimer keeps growing while searching, so a weapon whose target was away
                // longer than cooldown fires almost as soon as the car comes back into range.
                cooldownTimer += Time.deltaTime;
                switch (subCategory)
                {
                    case SubCategory.RPGLauncher:
                        break;
                    case SubCategory.Flamethrower:
                        shotRateTimer = 0;
                        break;
                    case SubCategory.SMG:
                        HideParticle();
                        break;
                    default:
                        HideParticle();
                        break;
                }
                break;

            case FireSequence.Firing:
                // Mines drop a copy and switch to Cooling, but the rest of this branch still runs
                // in the same frame.
                if (subCategory == SubCategory.Mines)
                {
                    DropGear();
                    cooldownTimer = 0;
                    fireSequence = FireSequence.Cooling;
                }
                fireRateTimer += Time.deltaTime;
                shotRateTimer += Time.deltaTime;

                // Cooling primes shotRateTimer to 0.99, so the first volley comes on the first
                // Firing frame whose delta exceeds 0.01 s, and later volleys come one second
                // apart.
                if (shotRateTimer > 1f)
                {
                    if (target && subCategory != SubCategory.RPGLauncher)
                    {
                        //Cast a number of rays, just like a shotgun. "fireRadius" is the angle in degrees from the left to right where the rays will be shot.
                        //"fireBullets" is the number of rays that will be raycasted.

                        switch (subCategory)
                        {
                            case SubCategory.SMG:
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.SMG, .5f, transform.position, true, true);
                                break;
                            case SubCategory.Shotgun:
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Shotgun, .1f, transform.position, true, true);
                                break;
                        }

                        for (int i = 0; i < fireBullets; i++)
                        {
                            // Spreads the rays evenly across fireRadius degrees, each at the
                            // centre of its slice: fireRadius 30 with fireBullets 3 gives
                            // 10-degree slices and angles of -10, 0 and 10.
                            shotPos = (-fireRadius / 2f) + ((i + 0.5f) * ((float)fireRadius / fireBullets));

                            castFrom = transform.position + adjustment;

                            // The direction is taken between the two pivots, not from the lifted
                            // castFrom, so the middle ray runs parallel to that line.
                            raycastDir = target.transform.position - transform.position;

                            // Rotates the aim direction around the world up axis by this ray's
                            // angle.
                            spreadAngle = Quaternion.AngleAxis(shotPos, new Vector3(0, 1, 0));
                            _dir = spreadAngle * raycastDir;

                            if (Physics.Raycast(castFrom, _dir, out hit, _distance))
                            {
                                GameObject ob;

                                // Only colliders tagged Player take damage, once per ray that
                                // hits, so a shotgun with every ray on the car deals fireBullets
                                // times damage; only such a hit passes its object to the particle
                                // call, and other hits pass null.
                                if (hit.collider.gameObject.CompareTag("Player"))
                                {
                                    GameManager.Instance.carDamage += damage;

                                    ob = hit.collider.gameObject;
                                }
                                else
                                {
                                    ob = null;
                                }

                                switch (subCategory)
                                {
                                    case SubCategory.Flamethrower:
                                        ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageFlamethrower, hit.point, ob, true);
                                        break;

                                    default:
                                        ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageExplosion, hit.point, ob, true);
                                        break;
                                }

                            }


                        }


                    }

                    shotRateTimer = 0;
                }

                // Ends Firing once it has lasted _gearRate seconds; SingleShot's 0.5 s allows a
                // single volley, because the next one needs another full second.
                if (fireRateTimer > _gearRate)
                {
                    cooldownTimer = 0;
                    shotRateTimer = 0;
                    fireSequence = FireSequence.Cooling;
                }

                switch (subCategory)
                {
                    case SubCategory.RPGLauncher:
                        // The RPG skips the raycast volley and fires one projectile per Firing
                        // phase, aimed level at the target's position at the launcher's lifted
                        // height, then goes straight to Cooling whatever its gearRate.
                        GameObject copy = (GameObject)Instantiate(particle, transform.position + adjustment, Quaternion.identity);
                        copy.transform.LookAt(new Vector3(target.transform.position.x, transform.position.y + adjustment.y, target.transform.position.z));
                        copy.GetComponent<GearMoveTowardsPlayer>().damage = damage;
                        // Setting tag through a component sets the tag of its GameObject.
                        copy.GetComponent<GearMoveTowardsPlayer>().tag = "Player";

                        copy.SetActive(true);
                        SfxManager.Instance.PlaySFXAt(SfxManager.Type.RPG, 0.3f, transform.position, false, true);

                        cooldownTimer = 0;
                        shotRateTimer = 0;
                        fireSequence = FireSequence.Cooling;

                        break;

                    case SubCategory.Flamethrower:
                        // PlaySnd
                        if (!shotOnce)
                        {
                            SfxManager.Instance.PlaySFXAt(SfxManager.Type.Flamethrower, .8f, transform.position, false, true);
                            // Turning the flame off and on again restarts it if it was still
                            // showing from an earlier phase.
                            if (particle.activeSelf)
                            {
                                HideParticle();
                            }
                            ShowParticle();
                            UnlockableManager.Instance.flametHit++;
                            shotOnce = true;
                        }

                        // The flamethrower and the default weapons turn the whole object to face
                        // the target on every Firing frame.
                        if (target != null)
                        {
                            // Look towards the player
                            transform.LookAt(target.transform.position);
                        }
                        break;
                    default:
                        ShowParticle();

                        if (transform != null)
                        {
                            // Look towards the player
                            transform.LookAt(target.transform.position);
                        }
                        break;
                }

                break;

            case FireSequence.Cooling:
                cooldownTimer += Time.deltaTime;

                // fireRateTimer is reset here when Firing starts, while cooldownTimer is reset
                // only when Firing ends.
                if (cooldownTimer > cooldown)
                {
                    fireRateTimer = 0;
                    shotRateTimer = 1f-0.01f;
                    fireSequence = FireSequence.Firing;
                }

                // Show visual warning of gear shooting by showing another particle (like for example the rocket in the RPG)
                if (cooldownTimer > cooldown - 1f)
                {
                    ShowSecondParticle();
                }

                switch (subCategory)
                {
                    case SubCategory.RPGLauncher:
                        break;

                    case SubCategory.Flamethrower:
                        break;

                    case SubCategory.SMG:
                        HideParticle();
                        break;

                    default:
                        HideParticle();
                        break;
                }

                shotOnce = false;
                break;

            default:
                break;
        }
	}

	/// <summary>
	/// Shows the main particle and, for the SMG, unmutes its sound so the two stay in step.
	/// </summary>
	private void ShowParticle()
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

	/// <summary>
	/// Counterpart of ShowParticle; the SMG's sound is muted along with the particle.
	/// </summary>
	private void HideParticle()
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

	/// <summary>
	/// Warning effect shown in the last second of Cooling; this script hides it only when play is
	/// not running.
	/// </summary>
	private void ShowSecondParticle()
	{
		if (secondParticle)
		{
			if (!secondParticle.activeSelf)
			{
				secondParticle.SetActive(true);
			}
		}
	}
	
	private void HideSecondParticle()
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
	/// Color is a struct, so the copy is changed and then written back for the new alpha to take
	/// effect.
	/// </summary>
	private void SetAlpha(Material material, float value)
	{
		Color color = material.color;
		color.a = value;
		material.color = color;
	}

	
	/// <summary>
	/// Only Mines do anything: an activated copy of particle named EnemyMine is placed at the
	/// weapon's position with no rotation, and the mine sound plays.
	/// </summary>
	private void DropGear()
	{
		switch (subCategory)
		{
			case SubCategory.Mines:
				if (particle != null)
				{
					obj = Instantiate(particle, transform.position, Quaternion.identity) as GameObject;
					if (obj != null)
					{
						obj.name = "EnemyMine";
						obj.SetActive(true);
						SfxManager.Instance.PlaySFXAt(SfxManager.Type.Mines, 0.25f, Vector3.zero, true, false);
					}

				}
				break;
		}
	}
}
