/*
 * A figure tied to an enemy car. It shows or hides its graphics and collider on the car's init and
 * death events, turns to face the player car each frame, and adds 1000 damage to its car when a
 * collider on layer 9, 10 or 13 enters its trigger.
 */
using UnityEngine;

public class Man : MonoBehaviour
{
    public EnemyCar Car;
    public GameObject Graphics;
    public AudioSource Death;
    public Collider PhysicCollider;

    protected void Awake()
    {
        Car.OnInit += CarOnOnInit;
        Car.OnDeath += CarOnOnDeath;
    }

    private void CarOnOnInit()
    {
        Graphics.SetActive(true);
        PhysicCollider.enabled = true;
    }

    private void CarOnOnDeath()
    {
        Graphics.SetActive(false);
        PhysicCollider.enabled = false;
        Death.Play();
    }

    protected void OnTriggerEnter(Collider collider)
    {
        const int damageLayers = (1 << 9) | (1 << 10) | (1 << 13);

		if (((1 << collider.gameObject.layer) & damageLayers) != 0)
        {
            Car.carDamage += 1000;
        }

    }

    protected void Update()
    {
        var carPos = CarScript.Instance.transform.position;
        carPos -= transform.position;
        carPos.y = 0;
        Graphics.transform.rotation = Quaternion.LookRotation(carPos, Vector3.up);
    }
}
