/*
 * Shows the player's star count on a HUD panel. Awake hides every star object and empties the fill
 * bar. UpdateStars then reveals one star, sizes the panel from GameManager's playerStars, and
 * restarts a blink of the whole group with an alert sound. Other code reaches it through the
 * static Instance set in Awake.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StarSystem : MonoBehaviour {
    public static StarSystem Instance {
        get;
        private set;
    }

    public GameObject[] starObj;
    public RectTransform starPanelTrans;
    public Image barImg;
    private CanvasGroup _canvasGroup;
    private float starFlashTime = .3f;

    public Color activeColor = new Color(1, 1, 1, 1);
    public Color inactiveColor = new Color(1, 1, 1, 0);

    private float panelHeight = 40;
    private float panelSize = 50;

    private float skullAlertVolume = 0.25f;

    void Awake() {
        barImg.fillAmount = 0;
        for (int i = 0; i < starObj.Length; i++) {
            starObj[i].SetActive(false);
        }
        _canvasGroup = GetComponent<CanvasGroup>();
        Instance = this;
    }

    public void UpdateStars(int star) {
        // Update PanelSize here
        ResizePanel();

        // star indexes starObj directly, so it must be from 0 to starObj.Length - 1. Stars that
        // are already shown stay shown.
        starObj[star].SetActive(true);
        if (this.isActiveAndEnabled) {
            // Stopping by name before starting makes a repeated call restart the blink rather than
            // run two blinks over one alpha. Both calls are skipped while the object is inactive,
            // because Unity cannot start coroutines there.
            StopCoroutine("FlashStars");
        }
        if (this.isActiveAndEnabled) {
            StartCoroutine("FlashStars");
        }
    }

    public void ResizePanel() {
        // Each star adds 0.05 on top of a 0.05 base, so 3 stars give 0.2.
        barImg.fillAmount = (Singleton<GameManager>.Instance.playerStars + 1) * 0.05f;
        starPanelTrans.sizeDelta = new Vector2(panelSize * (Singleton<GameManager>.Instance.playerStars / 2 + 1), panelHeight);
    }

    /// <summary>
    /// Three rounds of hiding the group for starFlashTime, then showing it with a SkullAlert sound,
    /// take 1.5 seconds and end fully visible.
    /// </summary>
    IEnumerator FlashStars() {
        _canvasGroup.alpha = 0;
        yield return new WaitForSeconds(starFlashTime);
        _canvasGroup.alpha = 1;
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SkullAlert, skullAlertVolume, Vector3.zero, true, false);
        yield return new WaitForSeconds(starFlashTime);
        _canvasGroup.alpha = 0;
        yield return new WaitForSeconds(starFlashTime);
        _canvasGroup.alpha = 1;
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SkullAlert, skullAlertVolume, Vector3.zero, true, false);
        yield return new WaitForSeconds(starFlashTime);
        _canvasGroup.alpha = 0;
        yield return new WaitForSeconds(starFlashTime);
        _canvasGroup.alpha = 1;
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.SkullAlert, skullAlertVolume, Vector3.zero, true, false);
    }
}
