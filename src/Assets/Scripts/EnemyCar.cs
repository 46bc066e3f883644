/*
 * Runs one AI-driven enemy car: it turns damage into smoke effects, death and score, and moves its
 * engine sound, teleports and constraint freezes along with the player and the physics. All damage
 * goes through the carDamage setter, whether it comes from collisions, triggers, acid pools,
 * blasts or being upside down, and that setter fires Explode and OnDeath once the resistance is
 * used up. Awake caches components, Start attaches particles and sound and then calls Init, and
 * Init can be called again later to reset the car. Rigidbody constraints are written by CarStop,
 * CarStart, StopForSeconds, OnCollisionStay and Update, and each write is gated by
 * ModifyConstraint.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class EnemyCar : MonoBehaviour
{
	public GameObject carMesh;

	AudioSource engineSound;

	/// <summary>
	/// Damage the car can take before it dies; Init copies it into carMaxDamage, so a change takes
	/// effect only on the next Init.
	/// </summary>
	public int carResistance;

	public int carStartThrust;

	public bool Invulnerabile;

	/// <summary>
	/// When false, no method in this class touches the rigidbody constraints, so stops, freezes and
	/// releases all do nothing.
	/// </summary>
	public bool ModifyConstraint = true;

	[HideInInspector]
	public GameObject whiteSmokeParticle,
		blackSmokeParticle,
		deathSmokeParticle;

	Transform playerCar;

	float playerDistance;

	Transform _transform;

	Rigidbody _rigidbody;

	Renderer _renderer;

	Material _carMaterial;

	int carMaxDamage;

	float health;

	int _damage;

	float enemyCarMass;

	[HideInInspector]
	public bool isDead, move;

	[HideInInspector]
	public CarAIControl carAIControl;

	[HideInInspector]
	public CarController carController;

	[HideInInspector]
	public float oldAngularDrag;

	[HideInInspector]
	public int carId;

	public GameObject _enemyGear,
		_secondEnemyGear;

	[HideInInspector]
	public float actualSpeed;

	bool isStopped;

	bool insideAcidPool;

	[HideInInspector]
	public float acidPoolTimer;

	public bool hasBeenTeleported;

	public event System.Action OnDeath;

	public event System.Action OnInit;

	/// <summary>
	/// While Invulnerabile is set, every write is dropped, including the reset to zero in Init.
	/// Smoke and death are only evaluated while the game status is During, so damage added at other
	/// times is stored but has no effect until the next write during play.
	/// </summary>
	public int carDamage
	{
		get
		{
			return _damage;
		}
		set
		{
			if (Invulnerabile)
			{
				return;
			}
			_damage = value;
			if (GameManager.gameStatus == GameManager.GameStatus.During)
			{
				// Remaining health as a fraction: with carMaxDamage 200 and damage 120 it is 0.4,
				// which shows white smoke; at damage 160 it is 0.2.
				health = (carMaxDamage - carDamage) / (float)carMaxDamage;
				if (health < 0.5f)
				{
					ShowWhiteSmoke();
				}
				// Below 0.25 the previous branch also ran, so the white smoke is shown and then at
				// once swapped for black smoke.
				if (health < 0.25f)
				{
					HideWhiteSmoke();
					ShowBlackSmoke();
				}
				// The isDead check makes this run once; Explode then sets isDead, so later hits on
				// a dead car add damage without firing OnDeath again.
				if (_damage >= carMaxDamage && !isDead)
				{
					HideBlackSmoke();
					CarStop();
					Explode();
					if (OnDeath != null)
					{
						OnDeath();
					}
				}
			}
		}
	}

	void OnAwake()
	{
		playerCar = CarScript.Instance.transform;
	}

	void Awake()
	{
		this._rigidbody = GetComponent<Rigidbody>();
		this._renderer = this.carMesh.GetComponent<Renderer>();
		// This is the mesh child's transform, not the root; Update moves it to follow the
		// suspension.
		this._transform = this.carMesh.GetComponent<Transform>();
		this.carAIControl = GetComponent<CarAIControl>();
		this.carController = GetComponent<CarController>();
		// Keeps the car's own material so Init can put it back after Explode swapped in the
		// exploded one.
		this._carMaterial = _renderer.material;
	}

	void Start()
	{
		// One sand particle system is created per car and shared by every wheel collider.
		ParticleSystem particle = Singleton<ParticleManager>.Instance.WheelParticles(ParticleManager.Type.CarSand, this.gameObject);
		if (carController.isActiveAndEnabled)
		{
			for (int i = 0; i < carController.m_WheelColliders.Length; i++)
			{
				carController.m_WheelColliders[i].GetComponent<WheelEffects>().skidParticles = particle;
				carController.m_WheelColliders[i].GetComponent<WheelEffects>().SkidTrailPrefab = Singleton<ParticleManager>.Instance.pCarTrails.transform;
			}
			whiteSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarWhiteSmoke, this.gameObject);
			blackSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarBlackSmoke, this.gameObject);
			deathSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarDeathSmoke, this.gameObject);
		}
		engineSound = GetComponent<AudioSource>();
		// Ids not listed here, 3 among them, keep whatever clip the AudioSource already has and
		// leave minPitch and maxPitch at zero.
		switch (carId)
		{
			case 0:
			case 1:
			case 6:
				engineSound.clip = Singleton<GameManager>.Instance.engineSound[3];
				minPitch = 0.2f;
				maxPitch = 0.6f;
				break;
			case 2:
				engineSound.clip = Singleton<GameManager>.Instance.engineSound[14];
				minPitch = 0.2f;
				maxPitch = 0.7f;
				break;
			case 4:
				engineSound.clip = Singleton<GameManager>.Instance.engineSound[5];
				minPitch = 0.4f;
				maxPitch = 0.9f;
				break;
			case 5:
				engineSound.clip = Singleton<GameManager>.Instance.engineSound[10];
				minPitch = 0.3f;
				maxPitch = 0.7f;
				break;
			case 7:
				engineSound.clip = Singleton<GameManager>.Instance.engineSound[19];
				minPitch = 0.3f;
				maxPitch = 0.7f;
				break;
		}
		engineSound.volume = 0.1f;
		engineSound.maxDistance = 500f;
		engineSound.loop = true;
		engineSound.Play();
		// With battery saver on, the mesh is not moved to follow the suspension each frame.
		if (Singleton<GameManager>.Instance.batterySaver)
		{
			moveSuspensions = false;
		}
		else
		{
			moveSuspensions = true;
		}
		Init();
	}

	/// <summary>
	/// Resets the car to full health, hides all smoke, shows the gear again, restores the material,
	/// clears AI confusion and releases constraints. It does not clear hasBeenTeleported.
	/// </summary>
	public void Init()
	{
		isDead = false;
		hasBeenTouchedByPlayer = false;
		isStopped = false;
		// Must come before the damage reset, because the setter divides by carMaxDamage to compute
		// health.
		carMaxDamage = carResistance;
		carDamage = 0;
		health = 1f;
		reverseCarTimer = 0f;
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
		if (_enemyGear)
		{
			_enemyGear.SetActive(true);
		}
		if (_secondEnemyGear)
		{
			_secondEnemyGear.SetActive(true);
		}
		_renderer.material = _carMaterial;
		carAIControl.confused = false;
		carAIControl.randomMovement = false;
		CarStart();
		if (OnInit != null)
		{
			OnInit();
		}
	}

	void Update()
	{
		// Releases any freeze after it has lasted just over one second, whoever set it, so a
		// longer StopForSeconds or a CarStop on a live car is cut short. The timer resets as soon
		// as the constraints are None or the car is dead.
		if (!isDead && ModifyConstraint && _rigidbody.constraints != RigidbodyConstraints.None)
		{
			stopForSecondsTimer += Time.deltaTime;
			if (stopForSecondsTimer > 1f)
			{
				_rigidbody.constraints = RigidbodyConstraints.None;
			}
		}
		else
		{
			stopForSecondsTimer = 0f;
		}
		this.soundCounter += Time.deltaTime;
		// Measured against the player's root transform each frame; beyond 120 units the car asks
		// to be teleported.
		playerDistance = (transform.position - CarScript.Instance.transform.position).magnitude;
		actualSpeed = _rigidbody.velocity.magnitude;
		if (engineSound)
		{
			// Lerp clamps, so from 36 speed units upward the pitch stays at maxPitch; at 18 with
			// 0.2 to 0.6 it is 0.4.
			engineSound.pitch = Mathf.Lerp(minPitch, maxPitch, actualSpeed / 36f);
		}
		if (playerDistance > 120f)
		{
			RequestTeleport();
		}
		// Falling below -10 or rising above 30 also triggers a teleport request.
		if (transform.position.y < -10f || transform.position.y > 30f)
		{
			RequestTeleport();
		}
		if (insideAcidPool)
		{
			AcidPool();
		}
		if (moveSuspensions)
		{
			this._transform.localPosition = new Vector3(0f, -carController.suspensionsDistance, 0f);
		}
		// A negative dot means the car's up axis points more than 90 degrees away from world up,
		// that is, the car is on its roof or side.
		if (Vector3.Dot(transform.up, Vector3.up) < 0f)
		{
			reverseCarTimer += Time.deltaTime;
		}
		else
		{
			reverseCarTimer = 0f;
		}
		if (reverseCarTimer > 1.5f && !isDead)
		{
			// After 1.5 seconds upside down, 999 damage is added every frame until the car is
			// dead, which kills it during play unless it is invulnerable.
			carDamage += 999;
		}
	}

	public void CarStart()
	{
		if (ModifyConstraint)
		{
			_rigidbody.constraints = RigidbodyConstraints.None;
		}
	}

	public void CarStop()
	{
		if (ModifyConstraint)
		{
			// Pins horizontal position and roll but leaves the car free to fall and turn.
			_rigidbody.constraints = (RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationZ);
		}
	}

	public void ShowWhiteSmoke()
	{
		if (whiteSmokeParticle != null && !whiteSmokeParticle.activeSelf)
		{
			whiteSmokeParticle.SetActive(true);
		}
	}

	public void HideWhiteSmoke()
	{
		if (whiteSmokeParticle != null && whiteSmokeParticle.activeSelf)
		{
			whiteSmokeParticle.SetActive(false);
		}
	}

	public void ShowBlackSmoke()
	{
		if (blackSmokeParticle != null && !blackSmokeParticle.activeSelf)
		{
			blackSmokeParticle.SetActive(true);
		}
	}

	public void HideBlackSmoke()
	{
		if (blackSmokeParticle != null && blackSmokeParticle.activeSelf)
		{
			blackSmokeParticle.SetActive(false);
		}
	}

	public void ShowDeathSmoke()
	{
		if (deathSmokeParticle != null && !deathSmokeParticle.activeSelf)
		{
			deathSmokeParticle.SetActive(true);
		}
	}

	/// <summary>
	/// Only the first call spawns effects, scores and updates missions; isDead is set on every
	/// call. Score and quest counter depend on carId, and every kind also decreases the generic
	/// DestroyEnemy counter.
	/// </summary>
	public void Explode()
	{
		if (!isDead)
		{
			// Id 3 uses the area blast below, and id 9 has its own particle and no explosion
			// sound.
			if (carId == 3)
			{
				GargantuaExplosion();
			}
			else if (carId == 9)
			{
				Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.HomoExplosion, transform.position, null, true);
			}
			else
			{
				Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position, gameObject, true);
				Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position, false, true);
			}
			_renderer.material = Singleton<GameManager>.Instance.explodedMaterial;
			ShowDeathSmoke();
			if (_enemyGear)
			{
				_enemyGear.SetActive(false);
			}
			if (_secondEnemyGear)
			{
				_secondEnemyGear.SetActive(false);
			}
			switch (carId)
			{
				case 0:
					Singleton<GameManager>.Instance.playerScore += 55;
					Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.DestroyDeathbuggy);
					break;
				case 1:
					Singleton<GameManager>.Instance.playerScore += 105;
					Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.DestroyFirewall);
					break;
				case 2:
					Singleton<GameManager>.Instance.playerScore += 90;
					Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.DestroyBossfoot);
					break;
				case 3:
					Singleton<GameManager>.Instance.playerScore += 105;
					Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.DestroyGargantua);
					break;
				case 4:
					Singleton<GameManager>.Instance.playerScore += 110;
					Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.DestroySoundbarrier);
					break;
				case 5:
					Singleton<GameManager>.Instance.playerScore += 160;
					Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.DestroyPeacebringer);
					break;
				case 6:
					Singleton<GameManager>.Instance.playerScore += 55;
					Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.DestroyDeath2buggy);
					break;
				case 7:
					Singleton<GameManager>.Instance.playerScore += 320;
					Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.DestroyLeviathan);
					break;
				case 9:
					Singleton<GameManager>.Instance.playerScore += 5;
					break;
			}
			Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.DestroyEnemy);
			Singleton<UnlockableManager>.Instance.EnemyDestructionTrigger(carId);
		}
		isDead = true;
	}

	public void StopFor(float seconds)
	{
		if (!isDead)
		{
			StartCoroutine(StopForSeconds(seconds));
		}
	}

	/// <summary>
	/// isDead is checked when the delay ends, not when this is called.
	/// </summary>
	public void StopForDelayed(float seconds, float delay)
	{
		Utils.CallDelayCoroutine(() =>
		{
			if (!isDead)
			{
				StartCoroutine(StopForSeconds(seconds));
			}
		}, delay);
	}

	/// <summary>
	/// Confuses the AI for the given seconds. With slip set, angular drag is also removed for 2
	/// seconds and randomMovement stays on until a call without slip or Init clears it.
	/// </summary>
	public void ChangeDir(float seconds, bool slip)
	{
		if (!isDead)
		{
			if (slip)
			{
				carAIControl.randomMovement = true;
				StartCoroutine(ReduceAdherence(2f));
			}
			else
			{
				carAIControl.randomMovement = false;
			}
			StartCoroutine(ChangeDirection(seconds));
		}
	}

	/// <summary>
	/// Freezes only X and Z position, so unlike CarStop the car can still roll. Update's one-second
	/// release can end the freeze early.
	/// </summary>
	public IEnumerator StopForSeconds(float seconds)
	{
		isStopped = true;
		if (!isDead && ModifyConstraint)
		{
			_rigidbody.constraints = (RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
		}
		yield return new WaitForSeconds(seconds);
		if (!isDead && ModifyConstraint)
		{
			_rigidbody.constraints = RigidbodyConstraints.None;
		}
		isStopped = false;
	}

	public IEnumerator ChangeDirection(float seconds)
	{
		carAIControl.confused = true;
		yield return new WaitForSeconds(seconds);
		carAIControl.confused = false;
	}

	/// <summary>
	/// The drag saved here is what gets restored, so an overlapping second call would save the
	/// already-zeroed value.
	/// </summary>
	public IEnumerator ReduceAdherence(float seconds)
	{
		oldAngularDrag = _rigidbody.angularDrag;
		_rigidbody.angularDrag = 0f;
		yield return new WaitForSeconds(seconds);
		_rigidbody.angularDrag = oldAngularDrag;
	}

	float soundCounter;

	float soundVolume;

	bool hasBeenTouchedByPlayer;

	private void OnCollisionEnter(Collision collision)
	{
		// Id 3 takes 80 damage from any car contact, whatever the speed, and explodes on any
		// collision once the game has finished.
		if (carId == 3)
		{
			if (collision.collider.CompareTag("Player") || collision.collider.CompareTag("Enemy"))
			{
				carDamage += 80;
			}
			if (GameManager.gameStatus == GameManager.GameStatus.Finish)
			{
				Explode();
			}
		}
		if (GameManager.gameStatus == GameManager.GameStatus.During)
		{
			if (collision.collider.CompareTag("Destructable") || collision.collider.CompareTag("Undestructable_psx"))
			{
				// Adding DestructibleScript to the hit object is what starts its destruction.
				collision.collider.gameObject.AddComponent<DestructibleScript>();
			}
			if (!collision.collider.gameObject.CompareTag("Terrain"))
			{
				if (collision.collider.attachedRigidbody)
				{
					enemyCarMass = collision.collider.attachedRigidbody.mass;
				}
				else
				{
					// Colliders without a rigidbody count as mass 1000, which gives a scale factor
					// of 1.
					enemyCarMass = 1000f;
				}
				if (collision.collider.gameObject.CompareTag("Player"))
				{
					hasBeenTouchedByPlayer = true;
					// Example: relative speed 20, base damage 10 and a 1500 mass player give
					// round(30 × 1.5 × impactMultiplier). A slow player also stops this car.
					carDamage += Mathf.RoundToInt((collision.relativeVelocity.magnitude + CarScript.Instance.carBaseDamage) * (enemyCarMass / 1000f) * GameParams.impactMultiplier);
					if (CarScript.Instance.actualSpeed < 10f)
					{
						CarStop();
					}
				}
				else
				{
					carDamage += Mathf.RoundToInt(collision.relativeVelocity.magnitude * (enemyCarMass / 1000f) * GameParams.impactMultiplier);
				}
				soundVolume = actualSpeed / 50f;
				// Crash sounds are limited to one per second through soundCounter, with a louder
				// clip above 35 relative speed.
				if (soundCounter > 1f)
				{
					if (collision.relativeVelocity.magnitude > 35f)
					{
						Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.BigCrash, 0.25f, transform.position, false, true);
					}
					else
					{
						Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Crash, 0.5f, transform.position, false, true);
					}
					soundCounter = 0f;
				}
			}
		}
	}

	private void OnCollisionStay(Collision collision)
	{
		// While a slow player keeps pushing, this re-freezes the car's horizontal position on
		// every contact step.
		if (!isDead && collision.collider.gameObject.CompareTag("Player") && CarScript.Instance.actualSpeed < 10f && ModifyConstraint)
		{
			_rigidbody.constraints = (RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Destructable") || other.CompareTag("Undestructable_psx"))
		{
			other.gameObject.AddComponent<DestructibleScript>();
		}
		// A barrel adds its damage, throws the car with an impulse of radius 10 and no upward
		// lift, and is set to break.
		if (other.CompareTag("Explosives"))
		{
			carDamage += GameParams.barrelDamage;
			this._rigidbody.AddExplosionForce(7500f, other.transform.position, 10f, 0f, ForceMode.Impulse);
			other.gameObject.AddComponent<DestructibleScript>();
		}
		if (other.CompareTag("AcidPool"))
		{
			Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageWhiteSmoke, transform.position, gameObject, true);
			// Update then applies acid damage until OnTriggerExit clears the flag.
			insideAcidPool = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("AcidPool"))
		{
			insideAcidPool = false;
		}
	}

	/// <summary>
	/// Hits every Player or Enemy collider within 15 units except this object. A car with several
	/// colliders in range is damaged and pushed once for each of them, and other id 3 cars are
	/// pushed but not damaged.
	/// </summary>
	void GargantuaExplosion()
	{
		Collider[] inRadius = Physics.OverlapSphere(transform.position, 15f);
		Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarBigExplosion, transform.position, null, true);
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.GargantuaExplosion, 0.2f, transform.position, true, true);
		for (int y = 0; y < inRadius.Length; y++)
		{
			if (inRadius[y].gameObject.CompareTag("Player") || inRadius[y].gameObject.CompareTag("Enemy"))
			{
				if (inRadius[y].gameObject != this.gameObject)
				{
					float distance = Vector3.Distance(transform.position, inRadius[y].transform.position);
					Vector3 relativePoint = inRadius[y].transform.position - transform.position;
					// relativePoint has length distance, so the impulse is always 50000 in size:
					// at 5 units it is 5 × 10000.
					Vector3 finalForce = relativePoint * (50000f / distance);
					if (inRadius[y].gameObject.GetComponent<EnemyCar>() != null && inRadius[y].gameObject.GetComponent<EnemyCar>().carId != 3)
					{
						inRadius[y].gameObject.GetComponent<EnemyCar>().carDamage += 20;
					}
					if (inRadius[y].gameObject.GetComponent<CarScript>() != null)
					{
						Singleton<GameManager>.Instance.carDamage += 20;
					}
					if (inRadius[y].attachedRigidbody != null)
					{
						inRadius[y].attachedRigidbody.AddForce(finalForce, ForceMode.Impulse);
					}
				}
			}
		}
	}

	/// <summary>
	/// Deals acidPoolDamage once for each full second inside. The timer is not cleared on exit, so
	/// time left over carries into the next pool.
	/// </summary>
	void AcidPool()
	{
		acidPoolTimer += Time.deltaTime;
		if (acidPoolTimer > 1f)
		{
			carDamage += GameParams.acidPoolDamage;
			acidPoolTimer = 0f;
		}
	}

	Vector3 velocity;

	public void CarThrust()
	{
		// Replaces the current velocity entirely instead of adding to it.
		_rigidbody.velocity = transform.forward * carStartThrust;
	}

	/// <summary>
	/// Moves the car once; after that, requests do nothing until hasBeenTeleported is cleared, and
	/// nothing in this class clears it. Id 3 and id 9 pass 75 and the others 95.
	/// </summary>
	public void RequestTeleport()
	{
		if (!hasBeenTeleported)
		{
			switch (carId)
			{
				case 3:
					Singleton<EnemyManager>.Instance.TeleportCar(transform, 75f);
					break;
				case 9:
					// Outside a city, id 9 returns without setting the flag, so it asks again on
					// the next frame.
					if (EnemyManager.PlayerIsInACity())
						Singleton<EnemyManager>.Instance.TeleportCar(transform, 75f);
					else
						return;
					break;
				default:
					Singleton<EnemyManager>.Instance.TeleportCar(transform, 95f);
					break;
			}
			hasBeenTeleported = true;
		}
	}

	float stopForSecondsTimer;

	float minPitch, maxPitch;

	float reverseCarTimer;

	bool moveSuspensions;
}
