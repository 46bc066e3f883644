/*
 * Settings panel with toggle switches for mute, battery saver and, on devices that report touch
 * pressure, a touch pressure option, each stored as a 0/1 integer in PlayerPrefs. EnterScreen
 * reads the stored values, snaps each knob into place without animation, and resizes the panel to
 * fit the optional third row. Each button handler flips its cached bool, writes the preference,
 * applies the side effect (audio volume, GameManager flags, car input refresh) and slides the knob
 * through MoveKnob with a tween. Going back returns to the previous screen, from the button or the
 * Escape key.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class SettingsScreen : GameScreen
{
	public const int settingsWidthDefault = 400;
	public const int settingsHeightDefault = 190;
	/// <summary>
	/// Panel height when the touch pressure row is shown: 190 + 58 = 248.
	/// </summary>
	public const int settingsHeightExtra = 190 + 58;

	float animPos;
	Color animColor;
	public float animDuration;

	bool muteOption;
	bool batterySavOption;
	bool touchPressureOption;

	public GameObject firstKnob;
	public GameObject secondKnob;
	public GameObject thirdKnob;
	public Color onColor;
	public Color offColor;

	bool deviceHas3DTouch;

	public RectTransform settingsRectTransform;
	public GameObject touchPressureText;
	public GameObject touchPressureKnob;

	public override void EnterScreen ()
	{
		screenType = GameScreens.Settings;
		deviceHas3DTouch = Input.touchPressureSupported;

		// PlayerPrefs.GetInt returns 0 for a missing key, so each option starts off until it is
		// first toggled.
		if (PlayerPrefs.GetInt ("MuteOption") != 0) {
			muteOption = true;
			MoveKnob (firstKnob, true, false);
		} else
			MoveKnob (firstKnob, false, false);


		if (PlayerPrefs.GetInt ("BatterySaver") != 0) {
			batterySavOption = true;
			MoveKnob (secondKnob, true, false);
		} else
			MoveKnob (secondKnob, false, false);

		// The pressure row is hidden and the panel shrinks to 190 high on devices without pressure
		// support, so thirdKnob is never positioned there.
		if (deviceHas3DTouch) {

			touchPressureText.SetActive (true);
			touchPressureKnob.SetActive (true);
			if (PlayerPrefs.GetInt ("TouchPressure") != 0) {
				touchPressureOption = true;
				MoveKnob (thirdKnob, true, false);
			} else
				MoveKnob (thirdKnob, false, false);

			settingsRectTransform.sizeDelta = new Vector2 (settingsWidthDefault, settingsHeightExtra);

		} else {

			settingsRectTransform.sizeDelta = new Vector2 (settingsWidthDefault, settingsHeightDefault);
			touchPressureText.SetActive (false);
			touchPressureKnob.SetActive (false);
		}

	}

	public override void LeaveScreen (GameScreens newOne)
	{
		// Called with the same steps whatever screen comes next.
		_Transition ();
		_Exit ();
	}

	public void GoBackButton ()
	{
		ScreenManager.Instance.ChangeScreen (ScreenManager.Instance.previousScreen);
		SfxManager.Instance.PlaySFXAt (SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
	}

	public void MuteButton ()
	{
		if (muteOption) {

			PlayerPrefs.SetInt ("MuteOption", 0);
			muteOption = false;
			AudioListener.volume = 1f;
			MoveKnob (firstKnob, false, true);

		} else {

			PlayerPrefs.SetInt ("MuteOption", 1);
			muteOption = true;
			AudioListener.volume = 0f;
			MoveKnob (firstKnob, true, true);
		}
		// Set after either branch, so the flag always matches the new mute state.
		GameManager.isMuted = muteOption;
	
		SfxManager.Instance.PlaySFXAt (SfxManager.Type.Switch, 0.5f, Vector3.zero, true, true);
	}

	public void BatterySavButton ()
	{

		if (batterySavOption) {

			PlayerPrefs.SetInt ("BatterySaver", 0);
			batterySavOption = false;
			Application.targetFrameRate = 30;
			GameManager.Instance.sunshineScript.enabled = true;
			GameManager.Instance.batterySaver = false;
			MoveKnob (secondKnob, false, true);

			// Reports the new battery saver state as the "enabled" parameter.
			var parameters = new Dictionary<string, object> ();
			parameters.Add ("enabled", false);
			Analytics.CustomEvent ("BatterySaver", parameters);

		} else {

			PlayerPrefs.SetInt ("BatterySaver", 1);
			batterySavOption = true;
			Application.targetFrameRate = 30;
			GameManager.Instance.sunshineScript.enabled = false;
			GameManager.Instance.batterySaver = true;
			MoveKnob (secondKnob, true, true);

			var parameters = new Dictionary<string, object> ();
			parameters.Add ("enabled", true);
			Analytics.CustomEvent ("BatterySaver", parameters);

		}

		SfxManager.Instance.PlaySFXAt (SfxManager.Type.Switch, 0.5f, Vector3.zero, true, true);
	}

	public void TouchPressureButton ()
	{
		if (touchPressureOption) {

			PlayerPrefs.SetInt ("TouchPressure", 0);
			touchPressureOption = false;
			// Called after the new value is written to PlayerPrefs.
			FindObjectOfType<UnityStandardAssets.Vehicles.Car.CarUserControl> ().RefreshSettings ();
			MoveKnob (thirdKnob, false, true);

		} else {

			PlayerPrefs.SetInt ("TouchPressure", 1);
			touchPressureOption = true;
			FindObjectOfType<UnityStandardAssets.Vehicles.Car.CarUserControl> ().RefreshSettings ();
			MoveKnob (thirdKnob, true, true);
		}
	}

	public void RestoreButton ()
	{
		NativeOSManager.Instance.RestoreCompletedTransactions ();
	}

	/// <summary>
	/// On places the knob at x = 30 in onColor, off at x = 0 in offColor; with animate both are
	/// tweened over animDuration, otherwise set at once.
	/// </summary>
	void MoveKnob (GameObject knob, bool activate, bool animate)
	{
		if (activate) {
			animColor = onColor;
			animPos = 30f;
		} else {
			animColor = offColor;
			animPos = 0f;
		}

		if (animate) {

			knob.GetComponent<Image> ().DOColor (animColor, animDuration);
			knob.GetComponent<RectTransform> ().DOAnchorPos (new Vector2 (animPos, 0), animDuration);

		} else {

			knob.GetComponent<Image> ().color = animColor;
			knob.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (animPos, 0);
		}
	}


	void Update ()
	{
		// Escape, which Unity also raises for the Android back button, behaves like the back
		// button.
		if (Input.GetKeyDown (KeyCode.Escape))
			GoBackButton ();
	}
}
