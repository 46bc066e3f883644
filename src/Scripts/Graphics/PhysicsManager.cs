/*
 * When the component loads, finds every object tagged Undestructable_psx and clears isKinematic on
 * each one that has a Rigidbody, so physics can move it; a flag limits this to one pass.
 */
using UnityEngine;

public class PhysicsManager : MonoBehaviour {
	
	private GameObject [] physicsObj;
	private bool hasRemovedPhysics;

	// Use this for initialization
	void Awake () {
		RemovePhysics ();
	}
	
	private void RemovePhysics () {
		if (!hasRemovedPhysics) {
			physicsObj = GameObject.FindGameObjectsWithTag ("Undestructable_psx");
			for (int a = 0; a < physicsObj.Length; a++) {
				if (physicsObj[a].GetComponent<Rigidbody>()) {
					physicsObj[a].GetComponent<Rigidbody>().isKinematic = false;
				}
				
			}

			hasRemovedPhysics = true;
		}
	}
}
