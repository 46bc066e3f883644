/*
 * Shows a short uppercase message above its siblings, fading in over half a second and fading out
 * from the two-second mark.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ModalManager : Singleton<ModalManager>
{
    Sequence animationSequence;

    public CanvasGroup messageAlpha;
    public RectTransform rectTransform;
    public Text messageTxt;

    // Use this for initialization
    void Start()
    {
        messageAlpha.alpha = 0;
    }

    public void ShowMessage(string message)
    {
        // Moved last among its siblings so it draws on top.
        rectTransform.SetAsLastSibling();

        messageAlpha.alpha = 0;

        messageTxt.text = message.ToUpper();

        // Killing the running sequence makes a new message restart the fade instead of overlapping
        // the old one.
        if (animationSequence != null)
        {
            animationSequence.Kill();
        }

        animationSequence = DOTween.Sequence();

        animationSequence.Insert(0, messageAlpha.DOFade(1, 0.5f));
        animationSequence.Insert(2, messageAlpha.DOFade(0, 0.5f));
    }
}
