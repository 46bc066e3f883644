/*
 * Share modal: Share plays a click, then shows EveryplayManager's HUD where it reports support, or
 * else closes the modal and opens the Share screen; Dismiss only closes it.
 */
using UnityEngine;

public class ModalShare : ModalScreen
{
	public override void EnterScreen()
	{
		screenType = ModalScreens.ModalShare;
	}

	public override void LeaveScreen()
	{
	}

	public override void SetObjectData(object data)
	{
	}

	public void ShareButton()
	{
		SfxManager.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
		if (EveryplayManager.Instance.CheckIfSupported())
		{
			EveryplayManager.Instance.ShowHUD();
		}
		else
		{
			DismissModal();
			ScreenManager.Instance.ChangeScreen(GameScreens.Share);
		}
	}

	public void DismissButton()
	{
		DismissModal();
	}
}
