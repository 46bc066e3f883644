/*
 * Animates a burst of pooled oil-drop images that jump to a target point on the in-game layer.
 * Awake fills the pool with 30 inactive copies. OilDropAnimation starts a coroutine that launches
 * a few drops 0.1 s apart; each drop is taken from the pool, or made new if the pool has none,
 * parented to the layer, jumped to oilDropFinalPos while it fades in, and then returned to the
 * pool when its duration ends. Drops spawn only while the game status is During.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class OilDrop : MonoBehaviour {

	public static OilDrop Instance { get; private set; }

	public GameObject 	oilDropImg;
	public GameObject	inGameLayer;
	public Transform	oilDropFinalPos;
	private GameObject 	requestedOil;
	private bool 		oilExist;
	private Color 		defColor = new Color(1f, 1f, 1f, 1f);

	private List<GameObject> oilPool = new List<GameObject>();

	void Awake() {
		Instance = this;
		CreateOilPool();
	}

	// Create pool for oil
	private void CreateOilPool() {
		GameObject obj;
		for (int i = 0; i < 30; i++) {
			obj = Instantiate(oilDropImg, Vector3.zero, Quaternion.identity) as GameObject;
			obj.SetActive(false);
			oilPool.Add(obj);
		}
	}

	// Drop oil animation, spawn oils with delay
	public void OilDropAnimation(float delay){
		StartCoroutine(OilAnimationInstantiate());
	}

	IEnumerator OilAnimationInstantiate() {
		// The int overload of Random.Range excludes its upper bound, so each burst has 5 to 9
		// drops.
		for (int i = 0, drops = Random.Range(5, 10); i < drops; i++){
			StartCoroutine(OilAnimationLoop());
			yield return new WaitForSeconds(0.1f);
		}
	}

	IEnumerator OilAnimationLoop () {

		// Checked for each drop, so once the game leaves During the remaining drops of a burst are
		// not shown.
		if (GameManager.gameStatus != GameManager.GameStatus.During) {
			yield break;
		}

		float waitTime = Random.Range(0.5f, 1f);
		GameObject drop = GetOilFromPool();

		drop.SetActive(true);
		RectTransform rect = drop.GetComponent<RectTransform>();
		Image img = drop.GetComponent<Image>();

		rect.SetParent(inGameLayer.transform, false);
		rect.anchoredPosition = Vector2.zero;
		// Jumps from the layer's anchor to the target's world position with power 1 and one bounce
		// over 0.5–1 s.
		rect.DOJump(oilDropFinalPos.position, 1, 1, waitTime).SetEase(Ease.OutCubic);
		img.color = defColor;
		// Because of From(), the fade runs from alpha 0.5 up to the full color set on the line
		// above.
		img.DOFade(0.5f, waitTime).SetEase(Ease.OutCubic).From();

		yield return new WaitForSeconds(waitTime);
		PutOilInPool(drop);
	}


	// Get oil from pool or create new, if not enough
	private GameObject GetOilFromPool() {
		// When the pool is empty or its first entry has been destroyed, a new instance is made
		// instead; returned drops are added back, so the pool can grow beyond 30.
		if (oilPool.Count > 0) {
			if (oilPool[0]) {
				requestedOil = oilPool[0];
				oilPool.RemoveAt(0);
				oilExist = true;
			} else {
				oilExist = false;
			}
		} else {
			oilExist = false;
		}

		if (!oilExist) {
			requestedOil = Instantiate(oilDropImg, Vector3.zero, Quaternion.identity) as GameObject;
		}

		return requestedOil;
	}

	// Put oil back in pool
	private void PutOilInPool(GameObject obj) {

		if (obj) {
			// Detaches the drop from the layer and hides it before reuse; destroyed objects are
			// not added back.
			obj.transform.SetParent(null, false);
			obj.SetActive(false);
			oilPool.Add(obj);
		}
	}
}
