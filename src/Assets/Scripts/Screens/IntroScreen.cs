/*
 * Shows the splash logos while the game scene loads. The component and its canvas outlive the
 * scene change. Once the platform splash screen is gone, Update starts Load a single time. Load
 * waits for the asynchronous scene load, then LoadAnimation shows the game logo, plays its sound
 * and fades everything out after 3 s. When the fade ends, the images and this component are
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class IntroScreen : MonoBehaviour 
{
	public GameObject canvas;
	public GameObject _camera;

	public Image logoGameImg;
	
	public Image logoMMImg;
	public Image bgImg;

	public Color mmBg;
	public Color gameBg;

	public AudioSource logoSfx;

	Sequence introSequence;
	
	Color active = new Color(1f, 1f, 1f, 1f);
	Color inactive = new Color(1f, 1f, 1f, 0f);

	/// <summary>
	/// This flag ensures the scene load coroutine starts only once.
	/// </summary>
	bool checkSplashScreen = false;

	[Range(0f, 5f)]
	public float fadeInTime;
	[Range(0f, 5f)]
	public float stayTime;
	[Range(0f, 5f)]
	public float fadeOutTime;
	public string level;

	bool isLoading;
	bool doneLoading;
	bool allowLoading;

	string gameScene = "GameSceneDralavex";

	void Awake()
	{
		DontDestroyOnLoad(this);
		DontDestroyOnLoad(canvas);
		
		//Anims
		bgImg.color = mmBg;
		logoMMImg.color = active;
		logoGameImg.color = inactive;
	}


	IEnumerator Load()
    {
		// The Application loads the Scene in the background as the current Scene runs.
	   	AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(gameScene);

       	//Wait until the last operation completes
       	yield return async;
		LoadAnimation();
    }

	void Update()
	{
		if(!Application.isShowingSplashScreen && !checkSplashScreen)
		{
			StartCoroutine(Load());
			checkSplashScreen = true;
		}
	}


	void LoadAnimation()
	{
		logoMMImg.color = inactive;
		logoGameImg.color = active;
		bgImg.color = gameBg;

		logoSfx.Play();

		introSequence = DOTween.Sequence();

		// Both fades start 3 s in and last 1 s, so the sequence ends at 4 s.
		introSequence.Insert(3f, logoGameImg.DOFade(0, 1f));
		introSequence.Insert(3f, bgImg.DOFade(0, 1f));

		
		// The sequence has no loops, so this step callback runs once at its end.
		introSequence.OnStepComplete(() =>
		{
			Destroy(logoGameImg);
			Destroy(logoMMImg);
			Destroy(bgImg);
			Destroy(this);
		});
	}
	
}
