using UnityEngine;

/// <summary>
/// Window is a UI component that can be peeled out of the screen.
/// Could be a pop up window or a tooltip
/// </summary>
public abstract class ModalScreen : FinderBaseClass
{
    public enum ModalScreens { ModalPause, ModalMessage, ModalShare, ModalBundle }

    public System.Action OnModalDisminss;
    public System.Action OnOk;
    public System.Action OnCancel;

    [HideInInspector]
    public ModalScreens screenType;

    public abstract void EnterScreen();

    public abstract void LeaveScreen();

    //Just to make a nice routine for setting the window
    public abstract void SetObjectData(object data);

    /// <summary>
    /// Dismisses the same way as ModalBundle.DismissButton, passing true to ScreenManager.
    /// </summary>
    public void DismissModal()
    {
        ScreenManager.Instance.DismissModal(true);
    }

    /// <summary>
    /// Moving to the last sibling makes this draw after its siblings, so it appears on top of them.
    /// </summary>
    public void BringToTop()
    {
        RectTransform r = GetComponent<RectTransform>();
        r.SetAsLastSibling();
    }
}
