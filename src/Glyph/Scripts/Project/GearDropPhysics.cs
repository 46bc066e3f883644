/*
 * A dropped hazard that explodes when it hits a car or when its lifetime runs out. Start begins a
 * countdown of persistence seconds. If a qualifying car is hit first, the collision handler adds
 * damage, pushes the car away and destroys the object, which also ends the countdown. DamagePlayer
 * overrides DamageEnemy: while it is set, enemy cars are ignored.
 */
using UnityEngine;
using System.Collections;

public class GearDropPhysics : MonoBehaviour
{
    public int damage;
    public float persistence;

    public bool DamagePlayer;
    public bool DamageEnemy = true;

    void Start()
    {
        StartCoroutine(DestroyAfter());
    }

    void OnCollisionEnter(Collision collision)
    {
        if (DamagePlayer)
        {
            if (collision.collider.gameObject.CompareTag("Player"))
            {
                // Player damage is kept on the GameManager instead of on the object that was hit.
                Singleton<GameManager>.Instance.carDamage += damage;
                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position, null, true);
                // Impulse of 600 from the hazard's position, radius 100, no upward lift.
                collision.collider.attachedRigidbody.AddExplosionForce(600f, transform.position, 100f, 0f, ForceMode.Impulse);
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position, false, true);
                Destroy(gameObject);
            }
        }
        else
        {
            if (DamageEnemy)
            {
                if (collision.collider.gameObject.CompareTag("Enemy"))
                {
                    // Assumes every collider tagged Enemy has an EnemyCar component.
                    collision.collider.gameObject.GetComponent<EnemyCar>().carDamage += damage;
                    Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position, null, true);
                    collision.collider.attachedRigidbody.AddExplosionForce(600f, transform.position, 100f, 0f, ForceMode.Impulse);
                    Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position, false, true);
                    Destroy(gameObject);
                }
            }
        }
    }

    IEnumerator DestroyAfter()
    {
        // When the time runs out, the same explosion effect and sound play, but no car is damaged.
        yield return new WaitForSeconds(persistence);
        Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position, null, true);
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position, false, true);
        Destroy(gameObject);
    }
}
