/*
 * Pause modal: entering saves the time scale and sets it to 0, leaving puts the saved value back,
 * and Resume dismisses the modal and plays a click.
 */
using UnityEngine;

public class ModalPause : ModalScreen
{
	private float runTimeScale = 1f;

	public override void EnterScreen()
	{
		screenType = ModalScreens.ModalPause;
		runTimeScale = Time.timeScale;
		Time.timeScale = 0f;
	}

	public override void LeaveScreen()
	{
		Time.timeScale = runTimeScale;
	}

	public override void SetObjectData(object data)
	{
	}

	public void ResumeButton()
	{
		DismissModal();
		SfxManager.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
	}
}
