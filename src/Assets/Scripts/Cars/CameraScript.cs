/*
 * Follows the player's car from behind. ResetCamera snaps the camera to the car in the menu
 * framing, SetCamera tweens the offset to the run framing, and LateUpdate eases toward the car and
 * adds shake each frame. ResetCamera, directly or through Init, must run first, as LateUpdate does
 * nothing while there is no target.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CameraScript : Singleton<CameraScript>
{
	public Camera _camera;
	public Image flashImg;

	public Vector3 menuOffset = new Vector3(0f, 6f, -10f);
	public Vector3 runOffset = new Vector3(0f, 30f, -22f);
	public float followSpeed = 5f;
	public float offsetChangeTime = 1f;

	private Transform target;
	private Vector3 offset;
	private float shakeTime;
	private float shakeTimer;
	private float shakeStartStrength;
	private float shakeEndStrength;

	// Follow the player's car
	public void Init()
	{
		ResetCamera();
	}

	// Put the camera at once behind the player's car, in the menu view
	public void ResetCamera()
	{
		target = CarScript.Instance.transform;
		offset = menuOffset;
		transform.position = DesiredPosition();
		transform.LookAt(target);
	}

	// From the menu view to the run view
	public void SetCamera()
	{
		// Only y and z are tweened, so offset x keeps its menu value.
		DOTween.To(() => offset.y, y => offset.y = y, runOffset.y, offsetChangeTime);
		DOTween.To(() => offset.z, z => offset.z = z, runOffset.z, offsetChangeTime);
	}

	public void CameraShake()
	{
		CameraShake(1f, 0f, 1f, 0f);
	}

	// Shake for duration seconds after delay, from startStrength down to endStrength
	public void CameraShake(float duration, float delay, float startStrength, float endStrength)
	{
		Utils.CallDelayCoroutine(() =>
		{
			shakeTime = duration;
			shakeTimer = duration;
			shakeStartStrength = startStrength;
			shakeEndStrength = endStrength;
		}, delay);
	}

	public void CameraFlash()
	{
		flashImg.DOKill();
		flashImg.color = Color.white;
		// SetUpdate(true) makes the fade run on unscaled time, so it still fades while the game is
		// paused at time scale 0.
		flashImg.DOFade(0f, 1f).SetUpdate(true);
	}

	Vector3 DesiredPosition()
	{
		// The offset turns with the car's flat heading: facing +x, the menu offset (0, 6, -10)
		// puts the camera at target + (-10, 6, 0).
		return target.position + Quaternion.LookRotation(Flat(target.forward), Vector3.up) * offset;
	}

	static Vector3 Flat(Vector3 v)
	{
		v.y = 0;
		// A car pointing straight up or down flattens to nearly zero, so world forward is used
		// instead.
		return v.sqrMagnitude < 0.0001f ? Vector3.forward : v;
	}

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		// The easing factor is deltaTime times followSpeed: at 60 fps and a speed of 5, the camera
		// covers about 8% of the gap each frame.
		transform.position = Vector3.Lerp(transform.position, DesiredPosition(), Time.deltaTime * followSpeed);
		if (shakeTimer > 0)
		{
			shakeTimer -= Time.unscaledDeltaTime;
			// Strength goes from start to end as shakeTimer falls to 0, on unscaled time.
			transform.position += Random.insideUnitSphere * Mathf.Lerp(shakeEndStrength, shakeStartStrength, shakeTimer / shakeTime);
		}
		transform.LookAt(target);
	}
}
