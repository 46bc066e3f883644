/*
 * Spawns a copy of Prefab at this object's position and rotation every DropMinTime to DropMaxTime
 * seconds, starting on the first frame.
 */
using UnityEngine;

public class DropItem : MonoBehaviour {
	public Object Prefab;
	public float DropMinTime = 4;
	public float DropMaxTime = 6;

	private float dropTimer;

	void Update()
	{
		dropTimer -= Time.deltaTime;
		if (dropTimer<=0) 
		{
			dropTimer = Random.Range(DropMinTime, DropMaxTime);
			Drop ();
		}
	}

	void Drop()
	{
		Instantiate(Prefab, transform.position, transform.rotation);
	}
}
