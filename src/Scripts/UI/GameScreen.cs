using UnityEngine;

/// <summary>
/// Game screens are full screens of the game, like Main menu, super
/// </summary>
public abstract class GameScreen : FinderBaseClass
{
    public const float ANIMATION_TIME = 0.5f;

    public System.Action OnClose;
    public System.Action OnTransition;

    [HideInInspector]
    public GameScreens screenType;

    public abstract void EnterScreen();

    public abstract void LeaveScreen(GameScreens newOne);

    /// <summary>
    /// OnClose runs before Destroy, so handlers can still read this screen's state.
    /// </summary>
    protected void _Exit()
    {
        if (OnClose != null)
        {
            OnClose();
        }
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// This only raises OnTransition and leaves the screen alive.
    /// </summary>
    protected void _Transition()
    {
        if (OnTransition != null)
        {
            OnTransition();
        }
    }

}
