/*
 * A short-lived dropped hazard that damages enemy cars entering its trigger. Depending on its
 * flags, it also steers them off course, spawns smoke or fallout particles, or explodes. Start
 * schedules destruction after persistence seconds.
 */
using System;
using UnityEngine;
using System.Collections;

public class GearDrop : MonoBehaviour
{
	public bool damageOnly;
	public bool showSmoke;
	public int damage;
	public float persistence;
	public bool randomMovement;
	public bool explosion;

	void Start ()
	{
		StartCoroutine (DestroyAfter ());
	}

	void OnTriggerEnter (Collider collider)
	{
		if (collider.gameObject.CompareTag ("Enemy")) {
			collider.gameObject.GetComponent<EnemyCar> ().carDamage += damage;
			if (!damageOnly) {
				if (randomMovement) {
					collider.gameObject.GetComponent<EnemyCar> ().ChangeDir (2.5f, true);
				} else {
					collider.gameObject.GetComponent<EnemyCar> ().ChangeDir (5f, false);
				}
			} else if (showSmoke) {
				ParticleManager.Instance.NewParticle (ParticleManager.Type.DamageFallout,
					collider.transform.position, collider.gameObject, true);
			}
			if (showSmoke) {
				ParticleManager.Instance.NewParticle (ParticleManager.Type.DamageWhiteSmoke,
					collider.transform.position, collider.gameObject, true);
			}
			// An explosive drop knocks the enemy back with a 15000 impulse within radius 10 and
			// destroys itself on its first enemy hit. Non-explosive drops stay until their timer
			// ends and can hit several enemies.
			if (explosion) {
				ParticleManager.Instance.NewParticle (ParticleManager.Type.DamageExplosionAlt,
					transform.position, null, true);
				collider.attachedRigidbody.AddExplosionForce (15000f, transform.position, 10f, 0f, ForceMode.Impulse);
				SfxManager.Instance.PlaySFXAt (SfxManager.Type.Explosion, 0.75f,
					transform.position, false, true);
				Destroy (gameObject);
			}
		}
	}

	IEnumerator DestroyAfter ()
	{
		yield return new WaitForSeconds (persistence);
		Destroy (gameObject);
	}
}
