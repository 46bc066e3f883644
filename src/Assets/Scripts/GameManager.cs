/*
 * Holds the game's central state as a singleton. Cash, score, damage and star level are properties
 * whose setters push each change to the HUD, the car's smoke effects, the star display and saved
 * preferences. Awake can force a UI language, sorts score-triggered enemy spawn events by score,
 * caches spawn point positions from spawnPoints' children, and instantiates the saved car and
 * gear. Init resets per-run values. Raising playerScore walks the sorted spawn events to spawn
 * enemies and may raise playerStars. The static gameStatus decides which setters touch the HUD and
 * the car.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
	public enum GameStatus
	{
		Start,
		During,
		Finish
	}

	public enum Languages
	{
		English,
		Spanish,
		German,
		French,
		Russian,
		Italian,
		Chinese
	}

	#region Debug
	public bool debugNoEnemies;
	public bool debugNoAutoSetup;
	public bool debugNoBusted;
	public bool debugAlwaysOffline;

	public GameObject activeCar;
	public GameObject activeGear;

	public bool forceLanguageEnabled;
	public Languages forceLanguage;
	#endregion

	#region Data
	public int playerBestScore;

	public int carMaxDamage;
	public Material explodedMaterial;


	private int _cash;
	private int _score;
	private int _damage;
	private int _stars;

	#endregion

	#region Spawn system
	[System.Serializable]
	public class ScoreSpawnEvent : IComparer<ScoreSpawnEvent>
	{
		[SerializeField]
		public int TargetScore;

		[SerializeField]
		public EnemyManager.Enemy EnemyToSpawn = EnemyManager.Enemy.BossFoot;

		/// <summary>
		/// Orders by descending TargetScore, so higher scores sort first.
		/// </summary>
		public int Compare(ScoreSpawnEvent x, ScoreSpawnEvent y)
		{
			if (x.TargetScore < y.TargetScore)
			{
				return 1;
			}
			if (x.TargetScore > y.TargetScore)
			{
				return -1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Set in the editor and copied into spawnEvents in ascending TargetScore order by
	/// InitializeSpawnList.
	/// </summary>
	public List<ScoreSpawnEvent> SpawnEvents = new List<ScoreSpawnEvent>(20);

	protected ScoreSpawnEvent[] spawnEvents;
	/// <summary>
	/// Index of the next unfired entry in spawnEvents. ItemsSetup resets it to 0, and UpdateScore
	/// only advances it.
	/// </summary>
	private int spawnEventIndex;
	private int spawnPointNum;
	private List<Vector3> spawnPoint;
	public Transform spawnPoints;
	#endregion

	public Sunshine sunshineScript;
	public static GameStatus gameStatus;
	public int playerCash
	{
		get
		{
			return _cash;
		}
		set
		{
			_cash = value;
			if (gameStatus == GameStatus.During)
			{
				InGameScreen.Instance.UpdateValues();
				InGameScreen.Instance.EnlargeCashAnim();
				SfxManager.Instance.PlaySFXAt(SfxManager.Type.Cash, 0.5f, transform.position, true, true);
			}
			// Saved on every change, whether or not a run is in progress.
			PlayerPrefs.SetInt("PlayerCash", _cash);
		}
	}

	public int playerScore
	{
		get
		{
			return _score;
		}
		set
		{
			// Runs before _score changes, so the spawn check sees both the old and the new value.
			UpdateScore(_score, value);
			_score = value;
			// Adds at most one star per score change, when the new score exceeds the threshold for
			// the current star count. A jump past several thresholds still gains only one star.
			if (playerStars < 15 && _score > GameParams.starGrades[playerStars])
			{
				playerStars++;
			}
			// For example, scores of 100 and 200 play the enlarge animation, but 150 does not.
			if (_score > 0 && _score % 100 == 0)
			{
				InGameScreen.Instance.EnlargeScoreAnim();
			}
			InGameScreen.Instance.UpdateValues();
		}
	}

	public int carDamage
	{
		get
		{
			return _damage;
		}
		set
		{
			_damage = value;
			if (gameStatus == GameStatus.During)
			{
				// Fraction of damage capacity left. With carMaxDamage 1000 and damage 700, health
				// is 0.3, which passes both checks below: white smoke is shown, then hidden, and
				// black smoke is shown.
				health = ((float)carMaxDamage - carDamage) / carMaxDamage;
				if (health < 0.6f)
				{
					CarScript.Instance.ShowWhiteSmoke();
				}
				if (health < 0.4f)
				{
					CarScript.Instance.HideWhiteSmoke();
					CarScript.Instance.ShowBlackSmoke();
				}
				if (_damage >= carMaxDamage)
				{
					CarScript.Instance.HideBlackSmoke();
					CarScript.Instance.ShowDeathSmoke();
					
					InGameScreen.Instance.TriggerWasted();
				}
			}
		}
	}

	private float health;

	private int _starsCounter;

	private int _activeCar;
	private int _activeGear;

	public AudioClip[] engineSound;
	public AudioClip enemyEngineSound;
	public AudioSource musicSource;

	public bool watchedVideo;
	public bool batterySaver;

	public Color[] carsBgColors;
	public Color[] gearsBgColors;

	public int lastCashEarned;
	public bool isLoggedInGameServices;

	public static bool isMuted;
	public static int runsSinceGameOpened;

	public int playerStars
	{
		get
		{
			return _stars;
		}
		set
		{
			_stars = value;
			if (!debugNoEnemies)
			{
				// Only odd star counts from 1 to 15 update the display, mapped to indices 0..7 as
				// (stars−1)/2. Other values, including 0, leave the display unchanged.
				switch (_stars)
				{
				case 1:
					StarSystem.Instance.UpdateStars(0);
					break;
				case 3:
					StarSystem.Instance.UpdateStars(1);
					break;
				case 5:
					StarSystem.Instance.UpdateStars(2);
					break;
				case 7:
					StarSystem.Instance.UpdateStars(3);
					break;
				case 9:
					StarSystem.Instance.UpdateStars(4);
					break;
				case 11:
					StarSystem.Instance.UpdateStars(5);
					break;
				case 13:
					StarSystem.Instance.UpdateStars(6);
					break;
				case 15:
					StarSystem.Instance.UpdateStars(7);
					break;
				}
			}
		}
	}


	public void Awake()
	{
		// Spawn points must be cached before ItemsSetup places the car at one of them.
		SwitchLanguage();
		InitializeSpawnList();
		GetSpawnPoints();
		ItemsSetup();
	}

	/// <summary>
	/// Replaces any existing car and gear instances with the ones saved in preferences (defaults:
	/// car 0, gear 5). Adds the audio listener to the car, then respawns the car and initialises
	/// the camera.
	/// </summary>
	public void ItemsSetup()
	{
		spawnEventIndex = 0;
		_activeCar = PlayerPrefs.GetInt("ActiveCar", 0);
		_activeGear = PlayerPrefs.GetInt("ActiveGear", 5);
		if (activeCar)
		{
			Destroy(activeCar);
		}
		if (activeGear)
		{
			Destroy(activeGear);
		}
		activeCar = Instantiate(ItemManager.Instance.carMesh[_activeCar], Vector3.zero, Quaternion.identity) as GameObject;
		activeGear = Instantiate(ItemManager.Instance.gearMesh[_activeGear], Vector3.zero, Quaternion.identity) as GameObject;
		activeCar.AddComponent(typeof(AudioListener));
		activeGear.SetActive(true);
		SpawnCarInRandomPosition();
		CameraScript.Instance.Init();
	}

	protected void InitializeSpawnList()
	{
		// Ascending order lets UpdateScore stop at the first event not yet reached.
		spawnEvents = SpawnEvents.OrderBy(o => o.TargetScore).ToArray();
	}

	/// <summary>
	/// Needs CarScript's instance, because max damage comes from its resistance. Cash defaults to
	/// 99 when nothing is saved.
	/// </summary>
	public void Init()
	{
		SpawnCarInRandomPosition();
		carMaxDamage = CarScript.Instance.carResistance;

		carDamage = 0;
		health = 1f;
		playerCash = PlayerPrefs.GetInt("PlayerCash", 99);
		playerScore = 0;
		playerStars = 0;
		InGameScreen.Instance.UpdateValues();
	}

	/// <summary>
	/// Fires each consecutive event whose TargetScore lies in [previousScore, newScore) and stops
	/// at the first that does not. With events at 50 and 120, a score change from 40 to 130 spawns
	/// both, while 40 to 60 spawns only the first.
	/// </summary>
	protected void UpdateScore(float previousScore, float newScore)
	{
		while (spawnEventIndex < spawnEvents.Length)
		{
			ScoreSpawnEvent scoreSpawnEvent = spawnEvents[spawnEventIndex];
			if (scoreSpawnEvent.TargetScore >= previousScore && scoreSpawnEvent.TargetScore < newScore)
			{
				Singleton<EnemyManager>.Instance.SpawnEnemy(scoreSpawnEvent.EnemyToSpawn);
				spawnEventIndex++;
			}
			else
			{
				break;
			}
		}
	}

	public void SpawnCarInRandomPosition()
	{
		// The integer overload of Random.Range excludes its upper bound, so index falls in
		// 0..spawnPointNum−1.
		int index = Random.Range(0, spawnPointNum);
		CarScript.Instance.transform.position = spawnPoint[index];
		CameraScript.Instance.ResetCamera();
	}

	private void GetSpawnPoints()
	{
		spawnPoint = new List<Vector3>();
		spawnPointNum = spawnPoints.childCount;
		for (int i = 0; i < spawnPointNum; i++)
		{
			spawnPoint.Add(spawnPoints.GetChild(i).position);
		}
	}

	/// <summary>
	/// Always stores the latest score. The best score is read back from preferences and only
	/// overwritten, and passed to NativeOSManager, when it is beaten.
	/// </summary>
	public void SaveScore()
	{
		PlayerPrefs.SetInt("PlayerScore", playerScore);

		if (Singleton<EveryplayManager>.Instance.CheckIfSupported())
		{
			Singleton<EveryplayManager>.Instance.SetScore(playerScore);
		}

		playerBestScore = PlayerPrefs.GetInt("PlayerBestScore", 0);
		if (playerScore > playerBestScore)
		{
			Singleton<NativeOSManager>.Instance.SaveScore(playerScore);
			PlayerPrefs.SetInt("PlayerBestScore", playerScore);
			playerBestScore = playerScore;
		}
	}

	public void Rumble()
	{
		Handheld.Vibrate();
	}

	public void StartMusic()
	{
		musicSource.time = 0f;
		musicSource.Play();
	}

	public void StopMusic()
	{
		musicSource.Stop();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Opens the pause modal when the app resumes during a run and no modal is already open.
		if (gameStatus == GameStatus.During && !pauseStatus && Singleton<ScreenManager>.Instance.currentModal == null)
		{
			Singleton<ScreenManager>.Instance.OpenModal(ModalScreen.ModalScreens.ModalPause, string.Empty);
		}
	}
	private void SwitchLanguage()
	{
		// Without the override flag, the current localization language is left untouched.
		if (!forceLanguageEnabled)
		{
			return;
		}
		switch (forceLanguage)
		{
		case Languages.English:
			Debug.Log("en");
			LocalizationManager.CurrentLanguageCode = "en";
			break;
		case Languages.Spanish:
			Debug.Log("es");
			LocalizationManager.CurrentLanguageCode = "es";
			break;
		case Languages.German:
			Debug.Log("de");
			LocalizationManager.CurrentLanguageCode = "de";
			break;
		case Languages.French:
			Debug.Log("fr");
			LocalizationManager.CurrentLanguageCode = "fr";
			break;
		case Languages.Russian:
			Debug.Log("ru");
			LocalizationManager.CurrentLanguageCode = "ru";
			break;
		case Languages.Italian:
			Debug.Log("it");
			LocalizationManager.CurrentLanguageCode = "it";
			break;
		case Languages.Chinese:
			Debug.Log("zh");
			LocalizationManager.CurrentLanguageCode = "zh";
			break;
		}
	}
}
