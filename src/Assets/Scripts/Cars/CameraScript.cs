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
	private float shakeTimer;
	private float shakeStrength;

	// Follow the player's car
	public void Init()
	{
		target = CarScript.Instance.transform;
		offset = menuOffset;
		ResetCamera();
	}

	// Put the camera at once behind the car
	public void ResetCamera()
	{
		if (target == null || target != CarScript.Instance.transform)
		{
			target = CarScript.Instance.transform;
		}
		offset = menuOffset;
		transform.position = DesiredPosition();
		transform.LookAt(target);
	}

	// From the menu view to the run view
	public void SetCamera()
	{
		DOTween.To(() => offset.y, y => offset.y = y, runOffset.y, offsetChangeTime);
		DOTween.To(() => offset.z, z => offset.z = z, runOffset.z, offsetChangeTime);
	}

	public void CameraShake()
	{
		CameraShake(1f, 0f, 1f, 0f);
	}

	public void CameraShake(float duration, float delay, float strength, float fadeOut)
	{
		Utils.CallDelayCoroutine(() =>
		{
			shakeTimer = duration;
			shakeStrength = strength;
		}, delay);
	}

	public void CameraFlash()
	{
		flashImg.DOKill();
		flashImg.color = Color.white;
		flashImg.DOFade(0f, 1f).SetUpdate(true);
	}

	Vector3 DesiredPosition()
	{
		return target.position + Quaternion.LookRotation(Flat(target.forward), Vector3.up) * offset;
	}

	static Vector3 Flat(Vector3 v)
	{
		v.y = 0;
		return v.sqrMagnitude < 0.0001f ? Vector3.forward : v;
	}

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		transform.position = Vector3.Lerp(transform.position, DesiredPosition(), Time.deltaTime * followSpeed);
		if (shakeTimer > 0)
		{
			shakeTimer -= Time.unscaledDeltaTime;
			transform.position += Random.insideUnitSphere * shakeStrength;
		}
		transform.LookAt(target);
	}
}
