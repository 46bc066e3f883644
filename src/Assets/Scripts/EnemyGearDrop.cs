/*
 * Damages the first Player or Enemy that enters its trigger and destroys itself after persistence
 * seconds. In explosion mode it also pushes what it hit and is removed on that first hit.
 */
using System.Collections;
using UnityEngine;

public class EnemyGearDrop : MonoBehaviour
{
	public bool damageOnly,
		showSmoke;

	public int damage;

	public float persistence;

	public bool randomMovement, explosion;

	void Start()
	{
		StartCoroutine(DestroyAfter());
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.CompareTag("Player") || collider.gameObject.CompareTag("Enemy"))
		{
			// The car named FireWall(Clone) is matched by its spawned name and takes no damage or
			// push.
			if (collider.gameObject.name != "FireWall(Clone)")
			{
				if (collider.gameObject.CompareTag("Player"))
				{
					Singleton<GameManager>.Instance.carDamage += damage;
				}
				if (collider.gameObject.CompareTag("Enemy"))
				{
					collider.gameObject.GetComponent<EnemyCar>().carDamage += damage;
				}
				if (showSmoke)
				{
					Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageWhiteSmoke, collider.transform.position, collider.gameObject, true);
				}
				if (explosion)
				{
					Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosionAlt, transform.position, null, true);
					// Throws the car with an impulse of radius 10 and no upward lift, then removes
					// this drop at once.
					collider.attachedRigidbody.AddExplosionForce(15000f, transform.position, 10f, 0f, ForceMode.Impulse);
					Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position, false, true);
					Destroy(gameObject);
				}
			}
		}
	}

	IEnumerator DestroyAfter()
	{
		yield return new WaitForSeconds(persistence);
		Destroy(gameObject);
	}
}
