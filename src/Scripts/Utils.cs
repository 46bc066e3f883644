/*
 * Runs delayed callbacks on one hidden Utils object, made on first use and kept across scene
 * loads, and shuffles lists in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Utils : MonoBehaviour
{
	public delegate void Action();

	// lives outside of the scenes, so a delayed call survives its caller
	private static Utils runner;

	public static void CallDelayCoroutine(Action action, float delay, MonoBehaviour caller = null)
	{
		if (runner == null)
		{
			GameObject obj = new GameObject("Utils");
			DontDestroyOnLoad(obj);
			runner = obj.AddComponent<Utils>();
		}
		runner.StartCoroutine(runner.DelayedCall(action, delay));
	}

	IEnumerator DelayedCall(Action action, float delay)
	{
		// WaitForSeconds counts scaled time, so at time scale 0 the call waits.
		yield return new WaitForSeconds(delay);
		action();
	}

	public static void ListShuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			// Random.Range with ints excludes the top value, so j runs from 0 to i inclusive: for
			// i = 3, j is one of 0 to 3.
			int j = Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}
}
