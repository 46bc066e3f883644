/*
 * Reports whether the player car is inside this trigger volume, and fires enter or exit events
 * only when that state changes. OnTriggerStay sets a per-step flag, and FixedUpdate publishes it
 * as AreaTriggered, then clears it.
 */
using System;
using UnityEngine;

public class AreaTrigger : MonoBehaviour
{
    public bool AreaTriggered;

    protected bool playerIsInsideTheArea;

    public event Action OnTriggerEnter;
    public event Action OnTriggerExit;

    protected void FixedUpdate()
    {
        if (AreaTriggered != playerIsInsideTheArea)
        {
            AreaTriggered = playerIsInsideTheArea;
            if (AreaTriggered)
            {
                if (OnTriggerEnter != null) OnTriggerEnter();
            }
            else
            {
                if (OnTriggerExit != null) OnTriggerExit();
            }
        }
        // Cleared every step. If no OnTriggerStay reports the car again before the next
        // FixedUpdate, AreaTriggered turns false and OnTriggerExit fires.
        playerIsInsideTheArea = false;
    }

    protected void OnTriggerStay(Collider other)
    {
        if (other.gameObject == CarScript.Instance.gameObject)
        {
            playerIsInsideTheArea = true;
        }
    }
}
