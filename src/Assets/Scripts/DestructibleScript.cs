/*
 * A one-shot component: code adds it to a tagged object, its Awake does the work at once and then
 * it destroys itself. For Destructable, Explosives and Cash objects the collider state sets the
 * direction. An enabled collider means the object is being broken, so it plays effects, updates
 * missions or cash, records itself with DestructibleManager and hides. A disabled collider means
 * DestructibleManager is restoring it, so it is shown again. Undestructable_psx objects are
 * recorded with their pose and handed to physics.
 */
using UnityEngine;

public class DestructibleScript : MonoBehaviour
{
    public enum Type
    {
        Bush,
        Fence
    }
    public Type type;

    public BoxCollider _collider;
    public Renderer _renderer;

    void Awake()
    {
        // Destructable, Explosives and Cash objects need a BoxCollider and a Renderer, since their
        // branches switch both.
        _collider = gameObject.GetComponent<BoxCollider>();
        _renderer = gameObject.GetComponent<Renderer>();

        if (gameObject.CompareTag("Destructable"))
        {
            if (_collider.enabled)
            {
                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageFence, transform.position, null, true);
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.FenceExplosion, 0.3f, transform.position, false, true);

                Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.DestroyObject);

                // Recorded with psx false, so a reset re-adds this component instead of restoring
                // a pose.
                Singleton<DestructibleManager>.Instance.AddDestructedObj(gameObject, transform.position, transform.rotation, false);

                _collider.enabled = false;
                _renderer.enabled = false;

                Destroy(this);
            }
            else
            {
                _collider.enabled = true;
                _renderer.enabled = true;

                Destroy(this);
            }
        }

        if (gameObject.CompareTag("Explosives"))
        {
            if (_collider.enabled)
            {
                Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosionAlt, transform.position, null, true);
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position, false, true);

                Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.GetBarrelExplosion);

                Singleton<DestructibleManager>.Instance.AddDestructedObj(gameObject, transform.position, transform.rotation, false);

                _collider.enabled = false;
                _renderer.enabled = false;

                Destroy(this);
            }
            else
            {
                _collider.enabled = true;
                _renderer.enabled = true;

                Destroy(this);
            }
        }

        if (gameObject.CompareTag("Cash"))
        {
            if (_collider.enabled)
            {
                // Each pickup adds GameParams.coinsEarnedForBarrel to both the player's cash and
                // the unlockable oil total.
                Singleton<GameManager>.Instance.playerCash += GameParams.coinsEarnedForBarrel;
                Singleton<UnlockableManager>.Instance.oilCollected += GameParams.coinsEarnedForBarrel;
                Singleton<MissionManager>.Instance.DecreaseCounter(MissionManager.QuestType.CollectOil);

                Singleton<DestructibleManager>.Instance.AddDestructedObj(gameObject, transform.position, transform.rotation, false);

                _collider.enabled = false;
                _renderer.enabled = false;

                Destroy(this);
            }
            else
            {
                _collider.enabled = true;
                _renderer.enabled = true;

                Destroy(this);
            }
        }

        if (gameObject.CompareTag("Undestructable_psx"))
        {
            Singleton<DestructibleManager>.Instance.AddDestructedObj(gameObject, transform.position, transform.rotation, true);
            
            // Without kinematic the impact can move the object; ResetDestructiblesPos makes it
            // kinematic again.
            gameObject.GetComponent<Rigidbody>().isKinematic = false;

            Destroy(this);
        }
    }
}
