using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Keeps a pool of enemies per type id and spawns them on the navmesh ahead of the player's car.
/// </summary>
public class EnemyManager : Singleton<EnemyManager> {

	/// <summary>
	/// The parent transform of all the enemies
	/// </summary>
	public Transform enemyPool;
	private Transform carTransform;

	[SerializeField]
	private int[] possibleSockets = new int[]{0,3,4};

	public int[] enemiesToInstantiate;
	public AreaTrigger[] CityAreaTriggers;
	public Dictionary<int, List<GameObject>> enemyPoolObj = new Dictionary<int, List<GameObject>>();

	/// <summary>
	/// The default distance from the player's car to spawn the enemy.
	/// </summary>
	private float spawnDistance = 85;

	/// <summary>
	/// The list containing the currently active enemies (which must be cleared when a city is reached)
	/// </summary>
	private List<GameObject> enemies = new List<GameObject>();

	/// <summary>
	/// The initial position. All enemies are instantiated in this position (inactive though) and then moved when needed.
	/// </summary>
	private Vector3 initialPos = new Vector3(0, 11f, 0);

	private Vector3 noAngle;
	private Quaternion spreadAngle;
	private Vector3 newVector;
	private Ray spawnRay;
	private Vector3 spawnPoint;
	private Vector3 pointToSpawn;

	private Vector3 adjustment = new Vector3(0, 0.1f, 0);
	private Vector3 adjustedPos;

	private GameObject enemy;
	private GameObject instance;

	private int enemyId;

	public enum Enemy
	{
		DeathBuggy,
		DeathBuggyAlt,
		FireWall,
		BossFoot,
		Gargantua,
		SoundBarrier,
		PeaceBringer,
		Leviathan,
		Helicopter,
        Man
	}

    private GameObject closestEnemy;
    GameObject bestTarget;
    float closestDistanceSqr;
    Vector3 currentPosition;
    float dSqrToTarget;

    private Ray heightDetect;
    private RaycastHit _hit;
    private RaycastHit sphereHit;
    private bool correctPos;

	protected void Awake ()
	{
		// This random socket is replaced by the car root as soon as a spawn or teleport request
		// runs.
		carTransform = CarScript.Instance.sockets[possibleSockets[UnityEngine.Random.Range(0, possibleSockets.Length)]];

		// Create Enemy Pool
		CreateEnemyPool();
	}

	public void CreateEnemyPool()
	{
		// Create all the enemies

		for (int a = 0; a < enemiesToInstantiate.Length; a++)
		{
			// Key a indexes both enemiesToInstantiate and enemyCarMesh. Calling this again without
			// DestroyEnemyPool throws on the duplicate key.
			enemyPoolObj.Add(a, new List<GameObject>());

			for (int i = 0; i < enemiesToInstantiate[a]; i++)
			{
				instance = Instantiate(Singleton<ItemManager>.Instance.enemyCarMesh[a], initialPos, Quaternion.identity) as GameObject;
				instance.transform.parent = enemyPool;
				instance.SetActive(false);

				enemyPoolObj[a].Add(instance);
			}
		}
	}

	public void DestroyEnemyPool()
	{
		// Keys run 0 to Count-1 as CreateEnemyPool adds them, so indexing by count reaches every
		// list.
		for (int a = 0; a < enemyPoolObj.Count; a++)
		{
			for (int i = 0; i < enemyPoolObj[a].Count; i++)
			{
				Destroy(enemyPoolObj[a][i]);
			}
		}
		for (int a = 0; a < enemies.Count; a++)
		{
			Destroy(enemies[a]);
		}
		
		enemies.Clear();
		enemyPoolObj.Clear();
	}
	
	private GameObject GetEnemyFromPool(int id)
	{
		// Get an enemy from the pool
		GameObject newEnemy = enemyPoolObj[id][0];
		// This takes the first pooled instance. An empty list for this id throws, so the pool size
		// caps how many of that type can be out at once.
		enemyPoolObj[id].RemoveAt(0);
		
		return newEnemy;
	}
	
	private void ReturnEnemyToPool(GameObject obj)
	{
		// Disable and send the enemy back to the pool
		obj.SetActive(false);
		// carId picks the list, and InstantiateEnemy sets it, so objects go back to the list they
		// came from.
		enemyPoolObj[obj.GetComponent<EnemyCar>().carId].Add(obj);
	}

	private Transform GetRandomSocket()
	{
		return CarScript.Instance.sockets[possibleSockets[UnityEngine.Random.Range(0, possibleSockets.Length)]];
	}

	public void SpawnEnemy(int id)
	{
		// Ids 0, 6 and 3 spawn 95 units away. Others use spawnDistance, which is 85.
		if (id == 0 || id == 6)
		{
			StartCoroutine(RequestEnemyCarSpawn(id, 95f));

		} else 
		if (id == 3)
		{
			StartCoroutine(RequestEnemyCarSpawn(id, 95f));

		} else
		{
			StartCoroutine(RequestEnemyCarSpawn(id, spawnDistance));
		}
	}

	public void SpawnEnemy(Enemy name)
	{
		// Enum order is not id order. For example, DeathBuggyAlt is 6 and FireWall is 1.
		switch (name)
		{
		case Enemy.DeathBuggy:
			enemyId = 0;
			break;
		case Enemy.FireWall:
			enemyId = 1;
			break;
		case Enemy.BossFoot:
			enemyId = 2;
			break;
		case Enemy.Gargantua:
			enemyId = 3;
			break;
		case Enemy.SoundBarrier:
			enemyId = 4;
			break;
		case Enemy.PeaceBringer:
			enemyId = 5;
			break;
		case Enemy.DeathBuggyAlt:
			enemyId = 6;
			break;
		case Enemy.Leviathan:
			enemyId = 7;
			break;
		case Enemy.Helicopter:
			enemyId = 8;
			break;
		case Enemy.Man:
			enemyId = 9;
			break;
		}

		if (enemyId == 0 || enemyId == 6)
		{
			StartCoroutine(RequestEnemyCarSpawn(enemyId, 95f));
			
		} else 
		if (enemyId == 3)
		{
			StartCoroutine(RequestEnemyCarSpawn(enemyId, 95f));
			
		} else
		{
			StartCoroutine(RequestEnemyCarSpawn(enemyId, spawnDistance));
		}
	}

	public void TeleportCar(Transform car, float carSpawnDistance)
	{
		StartCoroutine(RequestEnemyCarTeleport(car, carSpawnDistance));
	}

	/// <summary>
	/// Check if a point for spawning the enemy exists.
	/// </summary>
	public bool WalkablePointToSpawn(Vector3 center, out Vector3 result)
	{
		int range = 30;

		NavMeshHit hit;
	    // Takes a random point within 30 units and snaps it to the navmesh within 5. result is
	    // filled even when the point is then rejected.
	    Vector3 randomPoint = center + Random.insideUnitSphere * range;
		if (NavMesh.SamplePosition(randomPoint, out hit, 5.0f, NavMesh.AllAreas))
		{
			result = hit.position + adjustment;

			// If the NavMesh is set over a bridge, the Y axis will be greater than 10.7
			
			if (hit.position.y > 10.7f)
			{
				return false;
			}

			// With no enemies the closest distance is infinite, so the point is accepted.
			if (GetClosestEnemyDistance(hit.position, enemies) > 20)
				return true;
			else
				return false;
		}

	
		result = initialPos;
	    return false;
	}

	public void ClearEnemyList()
	{
		Debug.Log ("Nemici distrutti: " + enemies.Count);

		for (int a = 0; a < enemies.Count; a++)
		{
			ReturnEnemyToPool(enemies[a]);
		}

		enemies.Clear();
	}

	/// <summary>
	/// Skips destroyed and dead enemies, and returns null when none qualify.
	/// </summary>
	public GameObject ClosestEnemyFromPlayer()
    {
        bestTarget = null;
        closestDistanceSqr = Mathf.Infinity;
        currentPosition = CarScript.Instance.transform.position;
        for (int a = 0; a < enemies.Count; a++)
        {
            if (enemies[a])
            {
                Vector3 directionToTarget = enemies[a].transform.position - currentPosition;
                dSqrToTarget = directionToTarget.sqrMagnitude;

                if (dSqrToTarget < closestDistanceSqr)
                {
                    if (!enemies[a].GetComponent<EnemyCar>().isDead)
                    {
                        closestDistanceSqr = dSqrToTarget;
                        bestTarget = enemies[a];
                    }
                }
            }
        }

        return bestTarget;
    }

    static float GetClosestEnemyDistance (Vector3 currentEnemyPos, List<GameObject> enemies)
	{
		Transform closest = null;
		float distance = Mathf.Infinity;
		Vector3 position = currentEnemyPos;

		foreach (GameObject go in enemies)
		{
            if (go)
            {
                Vector3 diff = go.transform.position - position;
                float curDistance = diff.magnitude;

                if (curDistance < distance)
                {
                    closest = go.transform;
                    distance = curDistance;
                }
            }
		}

		return distance;
	}

	/// <summary>
	/// Gets the closest enemy distance from player.
	/// </summary>
	/// <returns>The closest enemy distance from player.</returns>
	public float GetClosestEnemyDistanceFromPlayer()
	{
		Transform closest = null;
		float distance = Mathf.Infinity;

		foreach (GameObject go in enemies)
		{
			if (go)
			{
				Vector3 diff = go.transform.position - carTransform.position;
				float curDistance = diff.magnitude;

				if (curDistance < distance)
				{
					closest = go.transform;
					distance = curDistance;
				}
			}
		}

		return distance;
	}

	/// <summary>
	/// Return if the player should be attacked (if a living enemy is within a squared distance of 500 from the player)
	/// </summary>
	public bool CheckIfBusted()
    {
        currentPosition = CarScript.Instance.transform.position;
        for (int a = 0; a < enemies.Count; a++)
        {
            if (enemies[a])
            {
                Vector3 directionToTarget = enemies[a].transform.position - currentPosition;
                dSqrToTarget = directionToTarget.sqrMagnitude;

                // A squared distance of 500 is about 22.4 units.
                if (dSqrToTarget < 500 && !enemies[a].GetComponent<EnemyCar>().isDead)
                {
                    return true;
                }
            }
        }

        return false;
	}

	/// <summary>
	/// Retries about every 0.1 seconds with no limit until a point is found. It gives up without
	/// spawning if the game leaves During.
	/// </summary>
	IEnumerator RequestEnemyCarSpawn (int id, float dist)
	{
		Vector3 _spawnPoint = initialPos;
		bool incorrectPos = true;


		while (incorrectPos)
		{
			carTransform = CarScript.Instance.transform;

			// The Gargantua's spawn logic is different from other enemies
			if (id == 3)
			{
				// Ray normalizes its direction, so GetPoint(dist) lies dist units out whatever
				// scale the direction has.
				noAngle = carTransform.forward;

				spawnRay = new Ray(carTransform.position, noAngle * dist);
			}
			else
			{
				noAngle = carTransform.forward;
				
				// Other enemies pick a random heading within 45 degrees either side of the car's
				// forward. The Gargantua always spawns straight ahead.
				spreadAngle = Quaternion.AngleAxis(UnityEngine.Random.Range(-45f, 45f), new Vector3(0, 1, 0));
				newVector = spreadAngle * noAngle;
				spawnRay = new Ray(carTransform.position, newVector * dist);
			}

			// Check if a spawn position is available
            if (id != 3 && id != 7)
            {
                // Ids 3 and 7 also need no layer 9 collider within 20 units of the point.
                if (WalkablePointToSpawn(spawnRay.GetPoint(dist), out _spawnPoint))
                {
                    incorrectPos = false;
                }
            } else
            {
                if (WalkablePointToSpawn(spawnRay.GetPoint(dist), out _spawnPoint))
                {
                    // Check if there's already any enemy present near the spawn position
                    if (Physics.CheckSphere(_spawnPoint, 20, 1<<9))
                    {   
                    } else
                    {
                        incorrectPos = false;
                    }
                }
            }
            
			// If the game ends, the ternary cycle must be immediately be stopped
			if (GameManager.gameStatus != GameManager.GameStatus.During)
			{
				yield break;
			}

			yield return StartCoroutine(Wait(0.1f));
		}
		
		if (GameManager.gameStatus == GameManager.GameStatus.During)
		{
			// Get an enemy from the pool, set it active and spawn it in the correct position
			InstantiateEnemy(id, _spawnPoint);
		}
	}

	IEnumerator RequestEnemyCarTeleport (Transform car, float dist)
	{
		Vector3 _spawnPoint = initialPos;
		bool incorrectPos = true;
		int id = car.GetComponent<EnemyCar>().carId;

		
		while (incorrectPos)
		{
			carTransform = CarScript.Instance.transform;
			
			// The Gargantua's spawn logic is different from other enemies
			if (id == 3)
			{
				noAngle = carTransform.forward;
				
				spawnRay = new Ray(carTransform.position, noAngle * dist);
			}
			else
			{
				noAngle = carTransform.forward;
				
				spreadAngle = Quaternion.AngleAxis(UnityEngine.Random.Range(-45f, 45f), new Vector3(0, 1, 0));
				newVector = spreadAngle * noAngle;
				spawnRay = new Ray(carTransform.position, newVector * dist);
			}
			
			// Check if a spawn position is available
            if (id != 3 && id != 7)
            {
                if (WalkablePointToSpawn(spawnRay.GetPoint(dist), out _spawnPoint))
                {
                    incorrectPos = false;
                }
            } else
            {
                if (WalkablePointToSpawn(spawnRay.GetPoint(dist), out _spawnPoint))
                {
                    // Check if there's already any enemy present near the spawn position
                    if (Physics.CheckSphere(_spawnPoint, 20, 1 << 9))
                    {
                    }
                    else
                    {
                        incorrectPos = false;
                    }
                }
            }
			// If the game ends, the ternary cycle must be immediately be stopped
			if (GameManager.gameStatus != GameManager.GameStatus.During)
			{
				yield break;
			}
			
			yield return StartCoroutine(Wait(0.1f));
		}
		
		if (GameManager.gameStatus == GameManager.GameStatus.During)
		{
			// Get an enemy from the pool, set it active and spawn it in the correct position
			TeleportEnemy(car, _spawnPoint);
		}
	}

	void InstantiateEnemy (int id, Vector3 _pointToSpawn)
	{
		// The Gargantua gets no CarThrust and is turned 90 degrees after facing the car.
		if (id != 3)
		{
			enemy = GetEnemyFromPool(id);
			enemy.transform.position = _pointToSpawn;
			if (!enemy.activeSelf)
			{
				enemy.SetActive(true);
			}
			enemy.GetComponent<EnemyCar>().Init();
			// carTransform here is the car root set by the request loop.
			enemy.transform.LookAt(carTransform);
			enemy.GetComponent<EnemyCar>().CarThrust();
		}
		else
		{
			enemy = GetEnemyFromPool(id);
			enemy.transform.position = _pointToSpawn;
			if (!enemy.activeSelf)
			{
				enemy.SetActive(true);
			}
			enemy.GetComponent<EnemyCar>().Init();
			enemy.transform.LookAt(carTransform);
			enemy.transform.rotation *= Quaternion.Euler( new Vector3( 0f, 90f, 0f ));
		}

        enemy.GetComponent<CarAIControl>().SetTarget(GetRandomSocket());
        // Setting this is what lets ReturnEnemyToPool find the right list.
        enemy.GetComponent<EnemyCar>().carId = id;
		enemies.Add(enemy);
	}

    void TeleportEnemy (Transform car, Vector3 _pointToSpawn)
    {
        EnemyCar carScript = car.gameObject.GetComponent<EnemyCar>();

        if (carScript.carId != 3) {
            car.position = _pointToSpawn;
            car.LookAt(carTransform);
            carScript.CarThrust();
        }
        else
        {
            car.position = _pointToSpawn;
            car.LookAt(carTransform);
            car.transform.rotation *= Quaternion.Euler(new Vector3(0f, 90f, 0f));
        }

        // Dead cars are re-initialised and live ones restarted. hasBeenTeleported is cleared
        // afterwards either way.
        if (carScript.isDead)
        {
            carScript.Init();
        }
        else
        {
            carScript.CarStart();
        }

        carScript.hasBeenTeleported = false;
    }

	IEnumerator Wait (float duration)
	{
		float timer = 0;

		while (timer < duration)
		{
			yield return null;
			// Time is added after each yielded frame, so the wait lasts at least the given
			// duration.
			timer += Time.deltaTime;
		}
	}

	public static bool PlayerIsInACity()
	{
		// Requires the EnemyManager instance and its city triggers to exist.
		AreaTrigger[] triggers = Singleton<EnemyManager>.Instance.CityAreaTriggers;

		for (int a = 0; a < triggers.Length; a++)
		{
			if (triggers[a].AreaTriggered)
			{
				return true;
			}
		}

		return false;
	}
}
