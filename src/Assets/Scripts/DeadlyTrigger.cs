/*
 * While TriggerEnabled is set and a run is in progress, this adds 10000 damage every physics step
 * to each player- or enemy-tagged collider staying inside.
 */
using UnityEngine;

public class DeadlyTrigger : MonoBehaviour
{
	public bool TriggerEnabled;

	protected void OnTriggerStay(Collider collider)
	{
		if (TriggerEnabled && GameManager.gameStatus == GameManager.GameStatus.During)
		{
			if (collider.CompareTag("Player"))
			{
				Singleton<GameManager>.Instance.carDamage += 10000;
			}
			else if (collider.CompareTag("Enemy"))
			{
				collider.GetComponent<EnemyCar>().carDamage += 10000;
			}
		}
	}
}
