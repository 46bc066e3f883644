/*
 * Drives the results screen shown after a run, on returning from gift screens, and on returning
 * from settings. EnterScreen handles the end of a run: it counts consecutive runs, eases time back
 * to normal speed, logs analytics and captures a screenshot. It also decides whether the free-gift
 * coin queue is refilled. RefreshParameters reads saved cash and picks both button statuses, then
 * UpdateButtonsStatus draws them; that method may change secondButtonStatus and call itself once
 * more to draw the new state. The video-ad callback and OnApplicationPause grant rewards, set the
 * Earned status and refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class ResultScreen : GameScreen {

    [Header("Animation")]
    public RectTransform firstButtonTransform;
    public RectTransform secondButtonTransform;
    public RectTransform chartsButtonTransform;
    public RectTransform playButtonTransform;
    public RectTransform settingsButtonTransform;
    public RectTransform scoreTransform;
    public RectTransform bestScoreTransform;
    public RectTransform cashTransform;
    public RectTransform cashImgTransform;

    [Header("Components")]
    public Text firstButtonTxt;
    public Text secondButtonTxt;
    public Text cashTxt;
    public Text scoreText;
    public Text bestScoreText;
    public Button firstButton;
    public Button secondButton;
    public Button gameCenterButton;
    public CanvasGroup canvas;
    public CanvasGroup elementsCanvas;
    public Image iconWinItem;
    public Image iconEarnCash;
    public Image iconFreeGift;
    public Image iconFacebookShare;
    public Image iconTwitterShare;

    [Header("Properties")]
    float flashAnimSpeed = 0.5f;
    float flashAnimDelay = 0.5f;
    float flashAnimEndAlpha = 0.1f;
    /// <summary>
    /// Opaque white restores full alpha after a fade tween is killed, so the next pulse starts from
    /// a visible state.
    /// </summary>
    Color normalAlphaColor = new Color(1, 1, 1, 1);

    [Header("Parameters")]
    int playerCash;
    /// <summary>
    /// Value read from "ConsecutiveRuns" before this run's increment, so it lags the stored count
    /// by one.
    /// </summary>
    int consecutiveRuns;
    public FirstButtonStatus firstButtonStatus;
    public SecondButtonStatus secondButtonStatus;

    public enum FirstButtonStatus
    {
        WinNewItem,
        CashToGo
    }

    public enum SecondButtonStatus
    {
        EarnCash,
        FreeGift,
        Earned,
        WaitFor,
        SpecialMessage,
        FacebookLike,
        TwitterFollow
    }

    /// <summary>
    /// Runs every time the screen opens. The branches depend on which screen came before, and it
    /// ends by redrawing the buttons from their current statuses.
    /// </summary>
    public override void EnterScreen()
    {
        // set screen enum
        screenType = GameScreens.Result;
        // Stops any running pulse tweens and restores full alpha, so stale fades from the last
        // visit do not leave the text half transparent.
        firstButtonTxt.DOKill(false);
        firstButtonTxt.color = normalAlphaColor;
        secondButtonTxt.DOKill(false);
        secondButtonTxt.color = normalAlphaColor;
        
        // actions only if coming from a match run
        if (Singleton<ScreenManager>.Instance.previousScreen == GameScreens.InGame)
        {
            // The stored count goes up once per finished run. RefreshParameters switches to
            // SpecialMessage when the count reaches 5, and drawing SpecialMessage resets it to 0.
            consecutiveRuns = PlayerPrefs.GetInt("ConsecutiveRuns", 0);
            PlayerPrefs.SetInt("ConsecutiveRuns", consecutiveRuns + 1);

            if (Singleton<EveryplayManager>.Instance.CheckIfSupported())
            {
                Singleton<EveryplayManager>.Instance.StopRecording();
            }

            // Tweens timeScale from 0.33 to 1 over one second while fixedDeltaTime moves from
            // 0.006 to 0.02, so the physics step grows with the game speed. SetUpdate(true) runs
            // these tweens on unscaled time; otherwise the tween that changes timeScale would
            // itself run slowed.
            DOTween.To(x => Time.timeScale = x, 0.33f, 1, 1).SetUpdate(true);
            DOTween.To(x => Time.fixedDeltaTime = x, 0.006f, 0.02f, 1).SetUpdate(true);

            Analytics.CustomEvent("EndGame", new Dictionary<string, object>
            {
              { "score", Singleton<GameManager>.Instance.playerScore},
              { "bestScore", Singleton<GameManager>.Instance.playerBestScore},
              { "cash", PlayerPrefs.GetInt("PlayerCash", 0) }
            });

            Application.CaptureScreenshot("resultscreen.png");
        }

        // play panel sound if coming from gift
        if (Singleton<ScreenManager>.Instance.previousScreen == GameScreens.FreeGift ||
            Singleton<ScreenManager>.Instance.previousScreen == GameScreens.Gift)
        {
            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Page, 0.5f, Vector3.zero, true);
        }

        // once we get to the results, if the free gift time passed 
        // and there are no queued coins, generate one again
        if (IsFreeGiftTimePassed() && Singleton<GiftManager>.Instance.coinsQueue <= 0)
        {
            // Random.Range with int arguments excludes the upper bound, so 20 to 60 coins are
            // queued.
            Singleton<GiftManager>.Instance.coinsQueue += UnityEngine.Random.Range(20, 61);
        }

        // in debug mode, prevent user from watching video
        if (Singleton<GameManager>.Instance.debugAlwaysOffline)
        {
            // WaitFor disables the button and shows a countdown instead of offering a video.
            secondButtonStatus = SecondButtonStatus.WaitFor;
        }

        // After a rewarded video finishes, this preference is 1, so every later visit shows the
        // countdown. Nothing in this class sets it back to 0.
        if (PlayerPrefs.GetInt("WatchedVideo", 0) == 1)
        {
            secondButtonStatus = SecondButtonStatus.WaitFor;
        }

        // refresh values on ui
        UpdateButtonsStatus();

        canvas.alpha = 1f;
    }

    /// <summary>
    /// Every exit runs _Transition. Settings only hides the canvas, and EnterScreen sets its alpha
    /// back to 1 on return. Reload skips _Exit here because PlayButton calls _Exit after its own
    /// fade.
    /// </summary>
    public override void LeaveScreen(GameScreens newOne)
    {
        _Transition(); 

        if(newOne == GameScreens.Settings)
        {
            canvas.alpha = 0f;
        
        }
        else if(newOne != GameScreens.Reload)
        {
            _Exit();
        }
    }

    public void Start()
    {
        // Sets the initial cash text, scores and button statuses once, when the component starts.
        RefreshParameters();
    }

    /// <summary>
    /// When the player is not logged in to game services, a tap starts initialization instead of
    /// opening the charts.
    /// </summary>
    public void ChartsButton()
    {
        if (Singleton<GameManager>.Instance.isLoggedInGameServices)
        {
            Singleton<NativeOSManager>.Instance.OpenGameCenter();
        }
        else
        {
            Singleton<NativeOSManager>.Instance.InitializeGameCenter();
        }

        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }

    public void ShareButton()
    {
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);

        Singleton<ScreenManager>.Instance.OpenModal(ModalScreen.ModalScreens.ModalShare, string.Empty);
    }

    public void MoreGames()
    {
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);

        Application.OpenURL("http://games.example/moregames/?C=APPCODE&os=and");
    }

    public void PlayButton()
    {
        Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Reload);
		// The elements fade out over one second before _Exit runs, so the screen disappears
		// gradually while the reload begins.
		elementsCanvas.DOFade(0f, 1f).OnComplete(delegate() {_Exit();});

        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }

    public void OptionsButton()
    {
        Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Settings);

        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }

    /// <summary>
    /// Only WinNewItem does anything. CashToGo is drawn with the button not interactable, so its
    /// taps fall into the empty default.
    /// </summary>
    public void FirstButtonAction()
    {
        switch (firstButtonStatus)
        {
            case FirstButtonStatus.WinNewItem:
                Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Gift);

                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);

                break;
            default:

                break;
        }
    }

    public void SecondButtonAction()
    {
        switch (secondButtonStatus)
        {
            case SecondButtonStatus.EarnCash:
                // Checks readiness again at tap time. If no ad is ready the tap does nothing, and
                // the button keeps its status until the next redraw.
                if (Advertisement.IsReady("rewardedVideo"))
                {
                    // HandleShowResult receives the outcome; only a finished video pays out.
                    var options = new ShowOptions { resultCallback = HandleShowResult };
                    Advertisement.Show("rewardedVideo", options);
                }

                break;

            case SecondButtonStatus.FreeGift:
                Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.FreeGift);

                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);

                Analytics.CustomEvent("Tap", new Dictionary<string, object>
                {
                    { "CashEvent", "Free Gift" }
                });

                break;

            case SecondButtonStatus.FacebookLike:
                // Opens the page and logs the tap. The cash is granted later, in
                // OnApplicationPause, when the app resumes with this status still set.
                Application.OpenURL("fb://page/100000000000001");

                Analytics.CustomEvent("Tap", new Dictionary<string, object>
                {
                    { "Event", "FacebookLike" }
                });

                break;

            case SecondButtonStatus.TwitterFollow:
                Application.OpenURL("twitter://user?screen_name=examplestudio");

                Analytics.CustomEvent("Tap", new Dictionary<string, object>
                {
                    { "Event", "TwitterFollow" }
                });

                break;
        }
    }

    /// <summary>
    /// Draws both buttons from their statuses. Interactive states get a looping alpha pulse on
    /// their text and icon. Informational states get centered text with tweens killed and full
    /// alpha. The enabled icons on the second button are set explicitly in each drawn case, so only
    /// that case's icon stays visible.
    /// </summary>
    void UpdateButtonsStatus()
    {
        switch(firstButtonStatus)
        {
            case FirstButtonStatus.WinNewItem:
                firstButtonTxt.text = ScriptLocalization.Get("Win a new Item").ToUpper();
                firstButtonTxt.alignment = TextAnchor.MiddleLeft;
                firstButton.interactable = true;
                iconWinItem.enabled = true;
                firstButtonTxt.DOKill(false);
                firstButtonTxt.color = normalAlphaColor;
                firstButtonTxt.DOFade(flashAnimEndAlpha, flashAnimSpeed).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
                iconWinItem.DOKill(false);
                iconWinItem.color = normalAlphaColor;
                iconWinItem.DOFade(flashAnimEndAlpha, flashAnimSpeed).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
                break;
            case FirstButtonStatus.CashToGo:
                // Shows the remaining cost. For example, with coinsForNewItem at 100 and
                // playerCash at 40, the text begins with 60.
                firstButtonTxt.text = (GameParams.coinsForNewItem - playerCash) + " " + ScriptLocalization.Get("Cash to go").ToUpper();
                firstButtonTxt.alignment = TextAnchor.MiddleCenter;
                firstButton.interactable = false;
                iconWinItem.enabled = false;
                firstButtonTxt.DOKill(false);
                firstButtonTxt.color = normalAlphaColor;
                break;
        }

        switch (secondButtonStatus)
        {
            case SecondButtonStatus.EarnCash:
                // With no rewarded video available, the button falls back to WaitFor, redraws, and
                // returns so this case's drawing does not run over the countdown.
                if (!Advertisement.IsReady("rewardedVideo"))
                {
                    secondButtonStatus = SecondButtonStatus.WaitFor;
                    UpdateButtonsStatus();
                    return;
                }

                secondButtonTxt.text = ScriptLocalization.Get("Earn cash").ToUpper();
                secondButtonTxt.alignment = TextAnchor.MiddleLeft;
                secondButton.interactable = true;
                iconEarnCash.enabled = true;
                iconFreeGift.enabled = false;
                iconFacebookShare.enabled = false;
                iconTwitterShare.enabled = false;
                secondButtonTxt.DOKill(false);
                secondButtonTxt.color = normalAlphaColor;
                // SetDelay applies to the first loop only, which leaves this pulse half a second
                // out of phase with the first button's pulse.
                secondButtonTxt.DOFade(flashAnimEndAlpha, flashAnimSpeed).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetDelay(flashAnimDelay);
                iconEarnCash.DOKill(false);
                iconEarnCash.color = normalAlphaColor;
                iconEarnCash.DOFade(flashAnimEndAlpha, flashAnimSpeed).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetDelay(flashAnimDelay);
                break;
            case SecondButtonStatus.FreeGift:
                secondButtonTxt.text = ScriptLocalization.Get("Free Gift").ToUpper();
                secondButtonTxt.alignment = TextAnchor.MiddleLeft;
                secondButton.interactable = true;
                iconEarnCash.enabled = false;
                iconFreeGift.enabled = true;
                iconFacebookShare.enabled = false;
                iconTwitterShare.enabled = false;
                secondButtonTxt.DOKill(false);
                secondButtonTxt.color = normalAlphaColor;
                secondButtonTxt.DOFade(flashAnimEndAlpha, flashAnimSpeed).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetDelay(flashAnimDelay);
                iconFreeGift.DOKill(false);
                iconFreeGift.color = normalAlphaColor;
                iconFreeGift.DOFade(flashAnimEndAlpha, flashAnimSpeed).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetDelay(flashAnimDelay);
                break;
            case SecondButtonStatus.Earned:
                secondButtonTxt.text = Singleton<GameManager>.Instance.lastCashEarned + " " + ScriptLocalization.Get("Cash earned").ToUpper();
                secondButtonTxt.alignment = TextAnchor.MiddleCenter;
                secondButton.interactable = false;
                iconEarnCash.enabled = false;
                iconFreeGift.enabled = false;
                iconFacebookShare.enabled = false;
                iconTwitterShare.enabled = false;
                secondButtonTxt.DOKill(false);
                secondButtonTxt.color = normalAlphaColor;
                break;
            case SecondButtonStatus.WaitFor:
                // Clamps the remaining seconds at zero and formats them as hours:minutes. For
                // example, 5430 seconds gives 1 hour and 90 left over, shown as 01:30. The seconds
                // are dropped, and a negative remainder shows 00:00.
                TimeSpan timeSpan = Singleton<GiftManager>.Instance.GetTimeDifference();
                int timeInSeconds = Mathf.RoundToInt(Mathf.Max(0f, (float)(GameParams.secondsForFreeGift - timeSpan.TotalSeconds)));
                int timeHours = timeInSeconds / 3600;
                int timeMinutes = (timeInSeconds % 3600) / 60;
                secondButtonTxt.text = ScriptLocalization.Get("Free cash in").ToUpper() + " " + timeHours.ToString("00") + ":" + timeMinutes.ToString("00");
                secondButtonTxt.alignment = TextAnchor.MiddleCenter;
                secondButton.interactable = false;
                iconEarnCash.enabled = false;
                iconFreeGift.enabled = false;
                iconFacebookShare.enabled = false;
                iconTwitterShare.enabled = false;
                secondButtonTxt.DOKill(false);
                secondButtonTxt.color = normalAlphaColor;
                break;
            case SecondButtonStatus.SpecialMessage:
                // Resets the run counter so the special message comes up again only after another
                // five runs.
                PlayerPrefs.SetInt("ConsecutiveRuns", 0);

                // higher priority to facebook like message
                if (isFacebookInstalled() && PlayerPrefs.GetInt("LikedFbPage", 0) == 0)
                {
                    secondButtonStatus = SecondButtonStatus.FacebookLike;
                }
                else if (isTwitterInstalled() && PlayerPrefs.GetInt("LikedTwPage", 0) == 0)
                {
                    secondButtonStatus = SecondButtonStatus.TwitterFollow;
                }
                else
                {
                    secondButtonStatus = SecondButtonStatus.EarnCash;
                }

                // Redraws with the replacement status. SpecialMessage never picks itself, so this
                // call recurses at most once more, or twice if EarnCash falls back to WaitFor.
                UpdateButtonsStatus();
                break;
            case SecondButtonStatus.FacebookLike:
                secondButtonTxt.text = ScriptLocalization.Get("Like for cash").ToUpper();
                secondButtonTxt.alignment = TextAnchor.MiddleCenter;
                secondButton.interactable = true;
                iconEarnCash.enabled = false;
                iconFreeGift.enabled = false;
                iconFacebookShare.enabled = true;
                iconTwitterShare.enabled = false;
                secondButtonTxt.DOKill(false);
                secondButtonTxt.color = normalAlphaColor;
                secondButtonTxt.DOFade(flashAnimEndAlpha, flashAnimSpeed).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetDelay(flashAnimDelay);
                iconFacebookShare.DOKill(false);
                iconFacebookShare.color = normalAlphaColor;
                iconFacebookShare.DOFade(flashAnimEndAlpha, flashAnimSpeed).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetDelay(flashAnimDelay);
                break;
            case SecondButtonStatus.TwitterFollow:
                secondButtonTxt.text = ScriptLocalization.Get("Follow for cash").ToUpper();
                secondButtonTxt.alignment = TextAnchor.MiddleCenter;
                secondButton.interactable = true;
                iconEarnCash.enabled = false;
                iconFreeGift.enabled = false;
                iconFacebookShare.enabled = false;
                iconTwitterShare.enabled = true;
                secondButtonTxt.DOKill(false);
                secondButtonTxt.color = normalAlphaColor;
                secondButtonTxt.DOFade(flashAnimEndAlpha, flashAnimSpeed).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetDelay(flashAnimDelay);
                iconTwitterShare.DOKill(false);
                iconTwitterShare.color = normalAlphaColor;
                iconTwitterShare.DOFade(flashAnimEndAlpha, flashAnimSpeed).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetDelay(flashAnimDelay);
                break;
        }
    }

    /// <summary>
    /// Called by the ads SDK with the video's outcome. Skipped or failed views only log.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                PlayerPrefs.SetInt("WatchedVideo", 1);
                Singleton<GameManager>.Instance.playerCash += GameParams.coinsEarnedForVideo;
                Singleton<GameManager>.Instance.lastCashEarned = GameParams.coinsEarnedForVideo;
                // Earned is set before RefreshParameters, and that method can replace it with
                // FreeGift while coins are queued or with SpecialMessage at five or more runs.
                secondButtonStatus = SecondButtonStatus.Earned;
                RefreshParameters();

                Analytics.CustomEvent("Tap", new Dictionary<string, object>
                {
                    { "CashEvent", "Watched Video" }
                });

                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Picks the statuses, then redraws. Later checks win over earlier ones: SpecialMessage at five
    /// or more consecutive runs overrides FreeGift. When neither condition applies,
    /// secondButtonStatus keeps whatever value it already had.
    /// </summary>
    void RefreshParameters()
    {
        playerCash = PlayerPrefs.GetInt("PlayerCash", 0);
        cashTxt.text = playerCash.ToString();

        // first button status
        if (playerCash >= GameParams.coinsForNewItem)
        {
            firstButtonStatus = FirstButtonStatus.WinNewItem;
        }
        else
        {
            firstButtonStatus = FirstButtonStatus.CashToGo;
        }
        
        // second button status
        // if free gift queue is not empty, default to freegift again
        if (Singleton<GiftManager>.Instance.coinsQueue > 0)
        {
            secondButtonStatus = SecondButtonStatus.FreeGift;
        }

        // make sure the special message is set if it's the 5th run
        if (PlayerPrefs.GetInt("ConsecutiveRuns", 0) >= 5) {
            secondButtonStatus = SecondButtonStatus.SpecialMessage;
        }
        
        UpdateValues();
        UpdateButtonsStatus();
    }

    public void UpdateValues()
    {
        scoreText.text = Singleton<GameManager>.Instance.playerScore.ToString();
        bestScoreText.text = "TOP " + Singleton<GameManager>.Instance.playerBestScore.ToString();
    }

    /// <summary>
    /// The check is strictly greater than the limit, so elapsed time equal to secondsForFreeGift
    /// does not yet count as passed.
    /// </summary>
    bool IsFreeGiftTimePassed()
    {
        if (Singleton<GiftManager>.Instance.GetTimeDifference().TotalSeconds > GameParams.secondsForFreeGift)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each element starts offset by a fixed amount and is inserted into one sequence at a
    /// staggered start time between 0 and 0.4 seconds. Every element glides to zero over half a
    /// second with an OutCirc ease, so the last one settles at 0.9 seconds.
    /// </summary>
    void EnterAnimation()
    {                                            
        firstButtonTransform.anchoredPosition = new Vector2(-800f, 0f);
        secondButtonTransform.anchoredPosition = new Vector2(800f, 0f);
        chartsButtonTransform.anchoredPosition = new Vector2(0f, -150f);
        playButtonTransform.anchoredPosition = new Vector2(0f, -150f);
        settingsButtonTransform.anchoredPosition = new Vector2(0f, -150f);
        scoreTransform.anchoredPosition = new Vector2(0f, 150f);
        bestScoreTransform.anchoredPosition = new Vector2(0f, 200f);
        cashTransform.anchoredPosition = new Vector2(200f, 0f);
        cashImgTransform.anchoredPosition = new Vector2(200f, 0f);

        Sequence sequence = DOTween.Sequence();

        sequence.Insert(0f, firstButtonTransform.DOAnchorPos(new Vector2(0f, 0f), 0.5f).SetEase(Ease.OutCirc));
        sequence.Insert(0f, secondButtonTransform.DOAnchorPos(new Vector2(0f, 0f), 0.5f).SetEase(Ease.OutCirc));
        sequence.Insert(0.1f, chartsButtonTransform.DOAnchorPos(new Vector2(0f, 0f), 0.5f).SetEase(Ease.OutCirc));
        sequence.Insert(0.2f, playButtonTransform.DOAnchorPos(new Vector2(0f, 0f), 0.5f).SetEase(Ease.OutCirc));
        sequence.Insert(0.3f, settingsButtonTransform.DOAnchorPos(new Vector2(0f, 0f), 0.5f).SetEase(Ease.OutCirc));
        sequence.Insert(0.2f, bestScoreTransform.DOAnchorPos(new Vector2(0f, 0f), 0.5f).SetEase(Ease.OutCirc));
        sequence.Insert(0.3f, scoreTransform.DOAnchorPos(new Vector2(0f, 0f), 0.5f).SetEase(Ease.OutCirc));
        sequence.Insert(0.3f, cashTransform.DOAnchorPos(new Vector2(0f, 0f), 0.5f).SetEase(Ease.OutCirc));
        sequence.Insert(0.4f, cashImgTransform.DOAnchorPos(new Vector2(0f, 0f), 0.5f).SetEase(Ease.OutCirc));
    }

    bool isTwitterInstalled()
    {
        return IsAppInstalled("com.twitter.android");
    }

    bool isFacebookInstalled()
    {
        return IsAppInstalled("com.facebook.katana");
    }

    /// <summary>
    /// Asks the Android package manager for the package's launch intent. A null intent or a thrown
    /// exception counts as not installed. The using declarations dispose the Java handles when the
    /// method returns. Because it uses AndroidJavaClass, this only works on an Android device.
    /// </summary>
    bool IsAppInstalled(string bundleID)
    {
        using AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        Debug.Log(" ********LaunchOtherApp ");
        AndroidJavaObject launchIntent = null;
        try
        {
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
        }
        catch (Exception ex)
        {
            Debug.Log("exception" + ex.Message);
        }
        // The intent is only used as a presence test, so its Java reference is released right
        // away.
        if (launchIntent != null)
            launchIntent.Dispose();
        if (launchIntent == null)
            return false;
        else
            return true;
    }

    /// <summary>
    /// pauseStatus is false when the app resumes. Any resume while FacebookLike or TwitterFollow is
    /// the current status credits 49 cash and marks that page done in preferences, so the offer is
    /// not picked again. It then shows Earned through RefreshParameters, which can still replace
    /// Earned as described there.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            switch (secondButtonStatus)
            {
                case SecondButtonStatus.FacebookLike:
                    PlayerPrefs.SetInt("LikedFbPage", 1);
                    Singleton<GameManager>.Instance.playerCash += 49;
                    Singleton<GameManager>.Instance.lastCashEarned = 49;
                    secondButtonStatus = SecondButtonStatus.Earned;
                    RefreshParameters();
                    break;
                case SecondButtonStatus.TwitterFollow:
                    PlayerPrefs.SetInt("LikedTwPage", 1);
                    Singleton<GameManager>.Instance.playerCash += 49;
                    Singleton<GameManager>.Instance.lastCashEarned = 49;
                    secondButtonStatus = SecondButtonStatus.Earned;
                    RefreshParameters();
                    break;
            }
        }
    }
}
