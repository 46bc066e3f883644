/*
 * A projectile that flies along its own forward axis and damages objects whose tag matches the tag
 * field. On a hit, or on contact with most other colliders, it loses its collider, stops moving
 * and shrinks away before it is destroyed. Update handles both the movement and a shared lifetime
 * timer, which caps the projectile's life at 4 seconds.
 */
using UnityEngine;

public class GearMoveTowardsPlayer : MonoBehaviour
{
    public int damage;
    public string tag;
    public float speed;

    float timer;
    bool stop;

    void Update ()
    {
        // Moves at speed×30 units per second, so a speed of 2 gives 60 units per second.
        if (!stop)
        transform.position += transform.forward * speed * 30f * Time.deltaTime;
        else transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, 0.1f);
        timer += Time.deltaTime;
        if (timer > 4f) Destroy(gameObject);
    }

    void OnTriggerEnter(Collider collider)
    {
        // Compares against this field, not the GameObject's own tag.
        if (collider.gameObject.CompareTag(tag))
        {
            if (tag == "Enemy")
            {
                collider.gameObject.GetComponent<EnemyCar>().carDamage += damage;
            }
            else if (tag == "Player")
            {
                Singleton<GameManager>.Instance.carDamage += damage;
            }

            collider.attachedRigidbody.AddExplosionForce(30000f, transform.position, 100f, 0f, ForceMode.Impulse);
            Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position, null, true);

            // Parenting keeps the shrinking projectile attached to the car it hit.
            gameObject.transform.SetParent(collider.transform);

            BulletTouchedPlayer();
        }
        else
        {
            if (tag == "Enemy")
            {
                // A projectile aimed at enemies passes through the player, and one aimed at the
                // player passes through enemies.
                if (collider.tag != "Player")
                {
                    Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position, null, true);
                    Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.5f, transform.position, false, true);

                    BulletTouchedPlayer();
                }
            }
            else if (tag == "Player")
            {
                if (collider.tag != "Enemy")
                {
                    Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position, null, true);
                    Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.5f, transform.position, false, true);

                    BulletTouchedPlayer();
                }
            }
        }
    }

    void BulletTouchedPlayer()
    {
        // Removing the collider stops any further trigger hits.
        Destroy(GetComponent<BoxCollider>());
        stop = true;
        // With timer at 3.5, the check against 4 seconds leaves about half a second to shrink.
        timer = 3.5f;
    }
}
