/*
 * Plays the reload transition and resets the level behind it. EnterScreen starts the intro fade
 * and, 1 s later, the outro, which switches to InGame and calls _Exit when its fades end. When the
 * intro sequence completes, ReloadLevel runs. ReloadLevel raises OnLevelReload and resets
 * missions, enemies, destructibles, the car, the camera, gear and items.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ReloadScreen : GameScreen
{
	public Transform logoTransform;
	public Image logoImg;
	public Image bgImg;
	public Image haloImg;

	public AudioSource reloadSfx;

	Sequence introSequence;
	Sequence outroSequence;

	float fadeOutTime = 1f;

	/// <summary>
	/// This static event is raised at the start of ReloadLevel, before any manager is reset.
	/// </summary>
	public static event System.Action OnLevelReload;
	
	public override void EnterScreen()
	{
		screenType = GameScreens.Reload;

		IntroAnimation();
		Utils.CallDelayCoroutine(() =>
		{
			OutroAnimation();
		}, 1f);

		if(GameManager.isMuted)
		{
			AudioListener.volume = 0;
		}
		else
		{
			AudioListener.volume = 1;
		}

		reloadSfx.Play();
	}

	public override void LeaveScreen(GameScreens newOne)
	{
		_Transition();
	}

	void IntroAnimation()
	{
		logoTransform.localScale = new Vector3(.9f, .9f, 1f);
		logoImg.color = new Color(1f, 1f, 1f, 0f);
		// The grey backdrop starts fully transparent so the fade at 0.5 s can bring it in.
		bgImg.color = new Color32(51,51,51, 0);

		introSequence = DOTween.Sequence();

		// The intro runs on unscaled time, so a slowed timeScale left by the end-of-run animation
		// does not stretch it. Its longest tweens end at 1 s.
		introSequence.Insert(0, logoTransform.DOScale(Vector3.one, 1f)).SetUpdate(true);
		introSequence.Insert(0, logoImg.DOFade(1f, .1f)).SetUpdate(true);
		introSequence.Insert(0, haloImg.DOFade(1f, .1f)).SetUpdate(true);
		introSequence.Insert(.5f, bgImg.DOFade(1f, .5f)).SetUpdate(true);

		introSequence.OnStepComplete(() =>
		{
			ReloadLevel();

		});

	}

	void OutroAnimation()
	{
		ScreenManager.Instance.ChangeScreen(GameScreens.InGame);

		outroSequence = DOTween.Sequence();

		// These fades have no SetUpdate(true), so they follow Time.timeScale.
		outroSequence.Insert(0, logoImg.DOFade(0f, .1f));
		outroSequence.Insert(0, haloImg.DOFade(0f, .1f));
		outroSequence.Insert(0, bgImg.DOFade(0f, .5f));

		outroSequence.OnStepComplete(() =>
		{
			_Exit();
		});
	}

	void ReloadLevel()
	{
		// The null check skips raising the event when nothing has subscribed.
		if(OnLevelReload != null)
			OnLevelReload();

		MissionManager.Instance.Reload();
		// The pool is destroyed before it is recreated, so the new run starts with fresh enemies.
		EnemyManager.Instance.DestroyEnemyPool();
		EnemyManager.Instance.CreateEnemyPool();
		DestructibleManager.Instance.ResetDestructiblesPos();

		CarScript.Instance.ResetTransform();
		CarScript.Instance.Init();
        CameraScript.Instance.ResetCamera();

		if(GearScript.Instance.gameObject)
		{
			GearScript.Instance.ResetEmp();
		}

		GameManager.Instance.ItemsSetup();

		GameManager.Instance.watchedVideo = false;

		//Clear Destructed Enemies
		UnlockableManager.Instance.CheckForDoublesUnlock();
		UnlockableManager.Instance.ResetDestructedEnemies();
		
		// A full collection runs after the pools and objects are rebuilt.
		System.GC.Collect();
	}


}
