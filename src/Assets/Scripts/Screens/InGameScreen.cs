/*
 * Runs the in-game HUD screen from the pre-drive menu through the end of a run. EnterScreen
 * applies the saved mute and battery-saver settings and, depending on the previous screen,
 * re-initialises the game and counts a new run. StartGame moves GameManager.gameStatus to During,
 * which Update watches to add score, flash the radioactive icon and accept pause. TriggerBusted
 * and TriggerWasted end the run by saving the score and choosing a localized sprite. They then
 * hand over to WastedAnimation, which slows time and finally changes to the Result screen. Other
 * scripts reach this screen through the static Instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Analytics;
using System.Collections.Generic;
using UnityStandardAssets.Vehicles.Car;

public class InGameScreen : GameScreen
{
	/// <summary>
	/// Assigned in Awake, so it is null until this component has woken, and a second InGameScreen
	/// would replace the reference.
	/// </summary>
	public static InGameScreen Instance { get; private set; }

	public GameObject logo;
	public GameObject startButtons;
	public GameObject startMissions;

	public GameObject driveInfo;

	//Wasted/Busted
	public Sprite bustedSprite;
	public Sprite wastedSprite;
	public Sprite bustedSpriteChinese;
	public Sprite wastedSpriteChinese;
	public GameObject wastedScreen;
	public Image wastedImg;
	public Image wastedBg;

	public Transform wastedTransform;
	public Color wastedStartColor;
	public Color wastedEndColor;

	public Text scoreTxt;
	public Text cashTxt;

	public RectTransform scoreRectTransform;
	public RectTransform cashRectTransform;

	public Image selectItemBtnImg;

	//shinePowerUp
	public bool showRadiactiveIcon = false;
	public Image radiactiveIcon;
	private float radiactiveTimer;
	private float radiactiveFlashTime = 0.2f;

    public SunshineCamera sunshineScript;
	public GameObject inGameLayer;
    public Transform oilDropFinalPos;

	public override void EnterScreen()
	{
		screenType = GameScreens.InGame;

        // The WatchedVideo flag is cleared on every entry to this screen.
        PlayerPrefs.SetInt("WatchedVideo", 0);

        if(PlayerPrefs.GetInt("MuteOption", 0) == 1)
		{
			GameManager.isMuted = true;
			AudioListener.volume = 0;
		}
		else
		{
			GameManager.isMuted = false;
			AudioListener.volume = 1;
		}


        //Battery Saver
        if (PlayerPrefs.GetInt("BatterySaver", 0) == 1)
        {
            Application.targetFrameRate = 30;
            GameManager.Instance.sunshineScript.enabled = false;
            GameManager.Instance.batterySaver = true;
        } else
        {
            Application.targetFrameRate = 30;
            GameManager.Instance.sunshineScript.enabled = true;
            GameManager.Instance.batterySaver = false;
        }


        //main menu car speed fix
           if (Input.touchPressureSupported)
            {
                if (!PlayerPrefs.HasKey("TouchPressure"))
                {
                    PlayerPrefs.SetInt("TouchPressure", 1);
                }
                FindObjectOfType<CarUserControl>().RefreshSettings();
            }
		

		// Arriving from Null, Shop or Reload fully re-initialises the game and sets status Start,
		// which lets Update start the run from a joystick; arriving from Settings only hides the
		// drive info and keeps the current game state.
		if(ScreenManager.Instance.previousScreen == GameScreens.Null || ScreenManager.Instance.previousScreen == GameScreens.Shop || ScreenManager.Instance.previousScreen == GameScreens.Reload)
		{
			driveInfo.SetActive(false);
			GameManager.Instance.Init();

			GameManager.gameStatus = GameManager.GameStatus.Start;
		}
		if(ScreenManager.Instance.previousScreen == GameScreens.Settings)
		{
			driveInfo.SetActive(false);
		}

		//Run sound
		if(ScreenManager.Instance.previousScreen == GameScreens.Null || ScreenManager.Instance.previousScreen == GameScreens.Reload)
		{
			GameManager.runsSinceGameOpened++;
			SfxManager.Instance.PlaySFXAt(SfxManager.Type.EngineStart, .33f, Vector3.zero, true, true);
			BundleManager.Instance.CheckForBundleOpening();

            Utils.CallDelayCoroutine(() =>
            {
                UnlockableManager.Instance.CheckForDoublesUnlock();

            }, .1f);
			
		}

	}

	public override void LeaveScreen(GameScreens newOne)
	{
		_Transition();
		_Exit();
	}

	public void OpenCarsScreen()
	{
		ScreenManager.Instance.ChangeScreen(GameScreens.Shop);
		SfxManager.Instance.PlaySFXAt(SfxManager.Type.Click, .5f, Vector3.zero, true, true);
	}

	public void OpenWeaponsScreen()
	{
		ScreenManager.Instance.ChangeScreen(GameScreens.Shop);
	}

	public void OpenOptionsScreen()
	{
		ScreenManager.Instance.ChangeScreen(GameScreens.Settings);
		SfxManager.Instance.PlaySFXAt(SfxManager.Type.Click, .5f, Vector3.zero, true, true);
	}

	public void OpenResultScreen()
	{
		ScreenManager.Instance.ChangeScreen(GameScreens.Result);
	}

	public void StartGame()
	{
		// Update can call this every frame while Confirm is held, but setting status to During
		// below stops later calls, so the run starts once.
		logo.GetComponent<Image>().DOFade(0, .5f);

		//Everyplay
		if(EveryplayManager.Instance.CheckIfSupported())
			EveryplayManager.Instance.StartRecording();
		
		//Update nitro/smoke selection
		if(PlayerPrefs.GetInt("ActiveGear", 0) == 11)
			UnlockableManager.Instance.nitroSelection ++;
		
		if(PlayerPrefs.GetInt("ActiveGear", 0) == 8)
			UnlockableManager.Instance.smokeSelection ++;

		GameManager.gameStatus = GameManager.GameStatus.During;
		driveInfo.SetActive(true);
		startButtons.SetActive(false);
		startMissions.SetActive(false);
		CarScript.Instance.CarStart();
		CameraScript.Instance.SetCamera();
		MusicManager.Instance.PlayMusic(MusicManager.Track.Ingame);
		TribalDrumsManager.Instance.Start();


        //Analytics
        string eventName = "StartGame";
         
        Dictionary<string, object> stats = new Dictionary<string, object>();
 		// Unity names instantiated objects with a "(Clone)" suffix, so "Truck(Clone)" is reported
 		// as "Truck"; gear is sent as an empty string when no gear is active.
 		stats.Add("car", GameManager.Instance.activeCar.name.Replace("(Clone)", string.Empty).Trim());
 		stats.Add("gear", GameManager.Instance.activeGear ? GameManager.Instance.activeGear.name.Replace("(Clone)", string.Empty).Trim() : string.Empty);

		Analytics.CustomEvent(eventName, stats);

	}

	public void PauseButton()
	{
		ScreenManager.Instance.OpenModal(ModalScreen.ModalScreens.ModalPause, string.Empty);
	}

	public void UpdateValues()
	{
		cashTxt.text = GameManager.Instance.playerCash.ToString();
		scoreTxt.text = GameManager.Instance.playerScore.ToString();
	}

	/// <summary>
	/// With a gear active, a true result from TriggerEmp cancels the bust and the run continues;
	/// without gear the run is always busted.
	/// </summary>
	public void TriggerBusted()
	{
		if(GameManager.Instance.activeGear)
		{
			if(!GearScript.Instance.TriggerEmp())
			{
				Busted();
			}
		}
		else
		{
			Busted();
		}
	}
	/// <summary>
	/// Unlike busting, a wasted run always ends; any active gear only gets its nuclear effect
	/// first.
	/// </summary>
	public void TriggerWasted()
	{
		if(GameManager.Instance.activeGear)
		{
			GearScript.Instance.TriggerNuclear();
		}
		GameManager.gameStatus = GameManager.GameStatus.Finish;
		CarScript.Instance.CarStop();
		CarScript.Instance.Explode();
		GameManager.Instance.SaveScore();
		UnlockableManager.Instance.wastedTimes ++;

		//Language
		switch (I2.Loc.LocalizationManager.CurrentLanguageCode)
		{ 
			case "zh": 
				wastedImg.sprite = wastedSpriteChinese;
				break;
			default:
				wastedImg.sprite = wastedSprite;
				break;
		}

		WastedAnimation();
	}

	public void Busted()
	{
		// The debug flag returns before the status changes, so the run keeps going.
		if(GameManager.Instance.debugNoBusted)
			return;

		GameManager.gameStatus = GameManager.GameStatus.Finish;
		CarScript.Instance.CarStop();
		GameManager.Instance.SaveScore();
		UnlockableManager.Instance.bustedTimes ++;

		//Language
		switch (I2.Loc.LocalizationManager.CurrentLanguageCode)
		{ 
			case "zh": 
				wastedImg.sprite = bustedSpriteChinese;
				break;
			default:
				wastedImg.sprite = bustedSprite;
				break;
		}
		

		WastedAnimation();
	}

	/// <summary>
	/// Shared end-of-run sequence for both wasted and busted, driven by the sprite already placed
	/// in wastedImg.
	/// </summary>
	void WastedAnimation()
	{
		SfxManager.Instance.radioactiveArea.volume = 0;

		wastedScreen.SetActive(true);
		startButtons.SetActive(false);
		driveInfo.SetActive(false);

		if(PlayerPrefs.GetInt("ActiveGear", 0) != 21)
		{
		   
		// SetUpdate(true) runs these tweens on unscaled time, so the slowdown does not slow
		// itself; timeScale goes from 1 to 0.33 over one real second. fixedDeltaTime shrinks with
		// it (0.02 × 0.33 ≈ 0.0066, so 0.006), keeping physics steps fine-grained in slow motion.
		// Both tweens are skipped when the ActiveGear pref is 21.
		DOTween.To(x => Time.timeScale = x, 1f, .33f, 1f).SetUpdate(true);
		DOTween.To(x => Time.fixedDeltaTime = x, .02f, .006f, 1f).SetUpdate(true);
		}
		// These start values are reset on every call, so a second run animates from a hidden image
		// and double scale again.
		wastedImg.color = new Color(1f, 1f, 1f, 0f);
		wastedBg.color = wastedStartColor;
		wastedTransform.transform.localScale = new Vector3(2f, 2f, 1f);

		// Timeline in unscaled seconds: end music at 0.7, background colour at 1 to 1.2, image
		// shown and shrunk from 2× to 1× at 2 to 2.1, and fade out at 3.5 to 4.
		Sequence sequence = DOTween.Sequence();

		sequence.InsertCallback(.7f, () =>
		{
			MusicManager.Instance.PlayMusic(MusicManager.Track.Endgame);
			TribalDrumsManager.Instance.Stop();
		});
		sequence.Insert(1f, wastedBg.DOColor(wastedEndColor, .2f)).SetUpdate(true);

		sequence.InsertCallback(2f, () =>
		{
			wastedImg.color = new Color(1f, 1f, 1f, 1f);
		});

		sequence.Insert(2f, wastedTransform.DOScale(new Vector3(1f, 1f, 1f), .1f)).SetUpdate(true);
		// Insert and SetUpdate return the sequence itself, so OnComplete fires when the whole
		// sequence finishes at 4 s, and only then does the Result screen open.
		sequence.Insert(3.5f, wastedImg.DOFade(0, 0.5f)).SetUpdate(true).OnComplete(() =>
			{
				SfxManager.Instance.PlaySFXAt(SfxManager.Type.Page, .5f, Vector3.zero, true, false);
				ScreenManager.Instance.ChangeScreen(GameScreens.Result);
			});
	}
		

	void Awake()
	{
		Instance = this;
	}


	void Start ()
	{
		// Missions appear 3 s after a fresh launch but immediately after a reload, and only if a
		// StartMissionsManager exists.
		MusicManager.Instance.PlayMusic(MusicManager.Track.Menu);

		//Loop blink
		selectItemBtnImg.DOFade(.1f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

		//Missions
		if(ScreenManager.Instance.previousScreen == GameScreens.Null)
		{
			Utils.CallDelayCoroutine(() =>
			{
				if(StartMissionsManager.Instance)
					StartMissionsManager.Instance.ShowMissions();
			}, 3f);
		}
		if(ScreenManager.Instance.previousScreen == GameScreens.Reload)
		{
			if(StartMissionsManager.Instance)
				StartMissionsManager.Instance.ShowMissions();
		}

       

        // OilDrop gets its UI layer and target position from this screen, so OilDrop.Instance must
        // exist by Start.
        OilDrop.Instance.inGameLayer = inGameLayer;
        OilDrop.Instance.oilDropFinalPos = oilDropFinalPos;
	}

	void Update()
	{
		// Starting by Confirm is only checked while a joystick is reported; touch and mouse start
		// through StartGame from the UI.
		if (GameManager.gameStatus == GameManager.GameStatus.Start && Input.GetJoystickNames().Length > 0)
		{
            if(Input.GetButton("Confirm"))
            {
                StartGame();
            }
			

		}

		if(GameManager.gameStatus == GameManager.GameStatus.During)
		{
			// scoreTimer grows three times as fast as real time, so it passes 1 about every third
			// of a second, giving roughly 3 points a second; any overshoot is discarded on reset.
			scoreTimer += Time.deltaTime * 3f;

			if (CarScript.Instance.carBlockedCounter > 5)
			{
				// Once the car counts more than 5 blocks, 999 damage is added every frame for as
				// long as the counter stays above 5.
				GameManager.Instance.carDamage += 999;
			}

			if(scoreTimer > 1)
			{
				GameManager.Instance.playerScore ++;
				scoreTimer = 0;
			}

			//shinePowerUp
			if(showRadiactiveIcon)
			{
				radiactiveTimer += Time.deltaTime;
				// The icon toggles every 0.2 s, so a full on/off blink takes 0.4 s. Turning the
				// power-up off hides the icon and restarts the timer.
				if(radiactiveTimer > radiactiveFlashTime)
				{
					if(radiactiveIcon.enabled)
					{	radiactiveIcon.enabled = false;	}
					else
					{	radiactiveIcon.enabled = true;	}

					radiactiveTimer = 0;
				}
			}
			else
			{
				radiactiveIcon.enabled = false;
				radiactiveTimer = 0;
			}

			if(Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape is ignored while time is stopped, so it does not reopen the pause modal.
				if (Time.timeScale > 0) 
	            PauseButton();
			}
		}
	}

	Vector3 scoreNormalSize = new Vector3(1f, 1f, 1f);
	Vector3 scoreBigSize = new Vector3(2.4f, 2.4f, 1f);

	float scoreTimer;

	/// <summary>
	/// DOKill stops a pulse that is still running before the scale is reset. From() then animates
	/// from 2.4× back to the current 1× over 0.2 s. Cash reuses the same two sizes.
	/// </summary>
	public void EnlargeScoreAnim()
	{
		scoreRectTransform.localScale = scoreNormalSize;
		scoreRectTransform.DOKill();
		scoreRectTransform.DOScale(scoreBigSize, .2f).From();
	}
	public void EnlargeCashAnim()
	{
		cashRectTransform.localScale = scoreNormalSize;
		cashRectTransform.DOKill();
		cashRectTransform.DOScale(scoreBigSize, .2f).From();
	}
}
