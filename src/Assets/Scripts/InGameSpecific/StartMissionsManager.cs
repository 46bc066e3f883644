/*
 * Fills the start-of-level mission panel with the current quest queue and animates it: the panel
 * slides in, the container scrolls up one row at a time to show each mission, and then the panel
 * slides out and deactivates its GameObject. ShowMissions loads the text before it starts the
 * animation because StartAnimation chooses its timeline from the quest count that LoadMissionsText
 * stores in quests. Instance is set in Awake so that other code can reach the panel without a
 * reference.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using I2.Loc;

[System.Serializable]
public class StartMissionsManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake; if several panels exist, the last one to wake is the one returned.
	/// </summary>
	public static StartMissionsManager Instance { get; private set; }

	/// <summary>
	/// The mask is moved to this x offset when it slides the panel out of view at the end of each
	/// timeline.
	/// </summary>
	private const int 			maskWidth			= 717;
	/// <summary>
	/// Height of one mission row; the container offsets in StartAnimation go up in steps of this
	/// size (45, 90, 135, 180).
	/// </summary>
	private const int 			missionHeight		= 45;
	private const float 		animDuration		= 0.5f;
	private const float 		messageTime			= 2f;

	private List<MissionManager.QuestQueue> quests;

	private Ease easeType 								= Ease.OutCubic;
	/// <summary>
	/// Anchored positions of the mission text for each language; LoadMissionsText uses the RU pair
	/// for code "ru", the CH pair for "zh" and the EU pair for any other code.
	/// </summary>
	private Vector2 missionsTextDefaultPosEU 			= new Vector2(54, -10);
	private Vector2 missionsTextCompletedPosEU 			= new Vector2(54, -10);
	private Vector2 missionsTextDefaultPosCH			= new Vector2(54, -1);
	private Vector2 missionsTextCompletedPosCH 			= new Vector2(54, -1);
	private Vector2 missionsTextDefaultPosRU			= new Vector2(54, -13);
	private Vector2 missionsTextCompletedPosRU 			= new Vector2(54, -13);

	/// <summary>
	/// The UI arrays below run in parallel by quest index, so each needs at least as many entries
	/// as the quest queue has items, or LoadMissionsText throws IndexOutOfRangeException.
	/// </summary>
	public RectTransform 		maskTransform;
	public RectTransform 		containerTransform;
	public Text[] 				missionsText;
	public Text[] 				missionsPrize;
	public RectTransform[] 		missionsTextRect;
	public Image[] 				missionsCompletedImg;
	public Image[] 				missionsIconsImg;
	public CanvasGroup[] 		missionsCanvasGroup;

	void Awake () {
		Instance = this;
	}

	// Show Missions at the start of the level
	public void ShowMissions() {
		LoadMissionsText();
		StartAnimation();
	}

	// Load missions'scripts
	private void LoadMissionsText() {
		// The queue is read again on every call, so the panel shows whatever MissionManager holds
		// at that moment.
		quests = MissionManager.Instance.GetQuestQueue();
		for (int i = 0; i < quests.Count; i++) {
			missionsText[i].text = quests[i].missionText.ToUpper();
			missionsPrize[i].text = quests[i].missionPrize.ToString();
			missionsIconsImg[i].sprite = quests[i].missionIcon;

			switch (LocalizationManager.CurrentLanguageCode) {
			case "ru":
				missionsTextRect[i].anchoredPosition = missionsTextDefaultPosRU;
				break;
			case "zh":
				missionsTextRect[i].anchoredPosition = missionsTextDefaultPosCH;
				break;
			default:
				missionsTextRect[i].anchoredPosition = missionsTextDefaultPosEU;
				break;
			}			
			// Resets opacity and hides the completed image, so a panel shown again does not keep
			// the state of an earlier run.
			missionsCanvasGroup[i].alpha = 1;
			missionsCompletedImg[i].enabled = false;
		}
	}
		
	// Start animation for the panel
	private void StartAnimation() {
		// Timeline for three quests: the mask slides in over 0–0.5 s, row one is shown at 0.5 s,
		// rows two and three at 2.5 s and 4.5 s, and at 6.5 s the container and mask move out
		// together, so the panel deactivates at 7.0 s. Each row therefore stays on screen for
		// about 1.5 s.
		Sequence mySequence = DOTween.Sequence();

		// A count other than 1, 2 or 3 (for example 0) adds no tweens, so the panel stays shown
		// and DeactivateObject is never called.
		switch (quests.Count) {
		case 3:
			mySequence.Insert(0, maskTransform.DOAnchorPos(new Vector2(0, 0), animDuration).SetEase(easeType));
			mySequence.Insert(animDuration, containerTransform.DOAnchorPos(new Vector2(0, 45), 0.5f).SetEase(easeType));

			mySequence.Insert(2.5f, containerTransform.DOAnchorPos(new Vector2(0, 90), 0.5f).SetEase(easeType));
			mySequence.Insert(4.5f, containerTransform.DOAnchorPos(new Vector2(0, 135), 0.5f).SetEase(easeType));

			mySequence.Insert(6.5f, containerTransform.DOAnchorPos(new Vector2(0, 180), 0.5f).SetEase(easeType));

			// The last tween's OnComplete is the only thing that hides the panel after it is
			// shown.
			mySequence.Insert(6.5f, maskTransform.DOAnchorPos(new Vector2(maskWidth, 0), 0.5f).SetEase(easeType).OnComplete(() => {
				DeactivateObject();
			}));
			break;
		case 2:
			mySequence.Insert(0, maskTransform.DOAnchorPos(new Vector2(0, 0), animDuration).SetEase(easeType));
			mySequence.Insert(animDuration, containerTransform.DOAnchorPos(new Vector2(0, 45), 0.5f).SetEase(easeType));

			mySequence.Insert(2.5f, containerTransform.DOAnchorPos(new Vector2(0, 90), 0.5f).SetEase(easeType));

			// With two quests the slide-out moves up to 4.5 s, two seconds after the second row,
			// and the panel is gone at 5.0 s.
			mySequence.Insert(4.5f, maskTransform.DOAnchorPos(new Vector2(maskWidth, 0), 0.5f).SetEase(easeType).OnComplete(() => {
				DeactivateObject();
			}));
			break;
		case 1:
			mySequence.Insert(0, maskTransform.DOAnchorPos(new Vector2(0, 0), animDuration).SetEase(easeType));
			mySequence.Insert(animDuration, containerTransform.DOAnchorPos(new Vector2(0, 45), 0.5f).SetEase(easeType));

			// With one quest there is no further scroll, so the single row stays visible from 1.0
			// s until the slide-out at 4.5 s.
			mySequence.Insert(4.5f, maskTransform.DOAnchorPos(new Vector2(maskWidth, 0), 0.5f).SetEase(easeType).OnComplete(() => {
				DeactivateObject();
			}));
			break;
		}
	}

	// Deactivate object
	public void DeactivateObject() {
		gameObject.SetActive(false);
	}
}
