/*
 * Share screen that only records its type on entry and reloads the game on return.
 */
using UnityEngine;

public class ShareScreen : GameScreen {

	public override void EnterScreen ()
	{
		screenType = GameScreens.Share;
	}

	public override void LeaveScreen (GameScreens newOne)
	{
		_Transition ();
		_Exit ();
	}

	public void ReturnToGame ()
	{
		ScreenManager.Instance.ChangeScreen (GameScreens.Reload);
	}
}
