/*
 * Plays a banner for a completed or failed mission: a mask slides in, the text container rises one
 * row twice, and the mask slides out, about three seconds in all. MissionManager reaches it
 * through the static Instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MissionsModal : MonoBehaviour
{
    /// <summary>
    /// Slide distance of the mask, which starts this far left and leaves this far right.
    /// </summary>
    const int maskWidth = 717;
    /// <summary>
    /// Height of one row; the container rises by it at 0.5 s and again at 2 s.
    /// </summary>
    const int missionHeight = 45;

    public static MissionsModal Instance { get; private set; }
    Sequence startSequence;

    public RectTransform maskTransform;
    public RectTransform containerTransform;

    public Text completedMissionText;
    public Text completedMissionPrizeText;

    public GameObject imgCompleted;
    public GameObject imgFailed;

    Ease easeType = Ease.OutCubic;
    const float animDuration = .5f;

    void Awake()
    {
        Instance = this;
    }

    public void MissionModal(string text, int prize, bool lost)
    {
        if (!lost)
        {
            imgCompleted.SetActive(true);
            imgFailed.SetActive(false);
        }
        else
        {
            imgCompleted.SetActive(false);
            imgFailed.SetActive(true);
        }

        // Stops any banner still playing so its tweens do not fight the restarted ones.
        startSequence.Pause();
        startSequence.Kill();

        maskTransform.anchoredPosition = new Vector2(-maskWidth, 0);
        containerTransform.anchoredPosition = new Vector2(0, 0);

        completedMissionText.text = text.ToUpper();
        completedMissionPrizeText.text = prize.ToString();

        StartAnimation();
    }

    public void StartAnimation()
    {
        startSequence = DOTween.Sequence();

        // SetUpdate(true) runs the sequence on unscaled time, so it still plays while
        // Time.timeScale is 0.
        startSequence.Insert(0, maskTransform.DOAnchorPos(new Vector2(0, 0), animDuration).SetEase(easeType)).SetUpdate(true);
        startSequence.Insert(0.5f, containerTransform.DOAnchorPos(new Vector2(0, missionHeight), animDuration).SetEase(easeType)).SetUpdate(true);
        startSequence.Insert(2, containerTransform.DOAnchorPos(new Vector2(0, missionHeight * 2), animDuration).SetEase(easeType)).SetUpdate(true);
        startSequence.Insert(2.5f, maskTransform.DOAnchorPos(new Vector2(maskWidth, 0), animDuration).SetEase(easeType)).SetUpdate(true);
    }
}
