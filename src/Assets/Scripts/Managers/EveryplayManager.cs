/*
 * Singleton wrapper over the Everyplay recording plugin: Awake turns the plugin off on single-core
 * devices, the other methods forward recording, sharing and score metadata calls, and support is
 * always reported as false.
 */
using UnityEngine;

public class EveryplayManager : Singleton<EveryplayManager> {

	void Awake ()
	{
		Everyplay.SetDisableSingleCoreDevices(true);
	}
	
	public void StartRecording ()
	{
		Everyplay.StartRecording();
	}

	public void StopRecording ()
	{
		Everyplay.StopRecording();
	}

	public void ShowHUD ()
	{
		Everyplay.ShowSharingModal();
	}

	public void SetScore (int score)
	{
		Everyplay.SetMetadata("score", score);
	}

	public bool CheckIfSupported ()
	{
		return false;
	}
}
