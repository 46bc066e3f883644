// Plain stand-in for the Everyplay recording service: records nothing and logs each call.
using UnityEngine;

public static class Everyplay
{
	public static void SetDisableSingleCoreDevices(bool disable) { Debug.Log("Everyplay.SetDisableSingleCoreDevices " + disable); }
	public static void StartRecording() { Debug.Log("Everyplay.StartRecording"); }
	public static void StopRecording() { Debug.Log("Everyplay.StopRecording"); }
	public static void ShowSharingModal() { Debug.Log("Everyplay.ShowSharingModal"); }
	public static void SetMetadata(string key, object value) { Debug.Log("Everyplay.SetMetadata " + key + "=" + value); }
}
