/*
 * Pools particle effect objects per effect type so explosions and damage effects can be reused
 * instead of created each time. NewParticle asks RequestParticle for an object, then places,
 * rotates and sometimes scales it for that type, optionally parents it, and activates it.
 * RequestParticle takes the first live object from that type's list or instantiates the matching
 * prefab, and when autoDestroy is set it starts RecycleParticle, which after five seconds
 * deactivates the object, moves it under particlePool and appends it back to the list. The lists
 * must exist first, so CreateParticlePool runs in Awake. WheelParticles and SmokeParticles always
 * instantiate fresh objects and never touch the pool.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ParticleManager : Singleton<ParticleManager> {
	/// <summary>
	/// Only the fourteen types registered in CreateParticlePool are pooled; the car sand, trail and
	/// smoke types are served by WheelParticles and SmokeParticles instead.
	/// </summary>
	public enum Type {DamageExplosion, DamageExplosionAlt, CarExplosion, CarBigExplosion, EmpExplosion, DamageLaser, DamageSmoke, DamageWhiteSmoke, DamageEmp, DamageFallout, DamageFence, DamageFlamethrower, DamageWater, CarSand, CarPerpetualSand, CarTrails, CarWhiteSmoke, CarBlackSmoke, CarDeathSmoke, CarFalloutSmoke, HomoExplosion};
	/// <summary>
	/// Recycled objects are reparented here, which detaches them from whatever they were attached
	/// to while playing.
	/// </summary>
	public Transform particlePool;
	public int[] particlesToInstantiate;
	public GameObject pDamageExplosion;	
	public GameObject pDamageExplosionAlt;
	public GameObject pCarExplosion;
	public GameObject pCarBigExplosion;
	public GameObject pDamageSmoke;
	public GameObject pDamageWhiteSmoke;
	public GameObject pDamageFallout;
	public GameObject pLaserDamage;
	public GameObject pEmpDamage;
	public GameObject pFlameDamage;
	public GameObject pWaterDamage;
	public GameObject pBushExplosion;
	public GameObject pFenceExplosion;
	public GameObject pEmpExplosion;
	public GameObject pHomoExplosion;
	public GameObject pCarSand;
	public GameObject pCarPerpetualSand;
	public GameObject pCarTrails;
	public GameObject pCarWhiteSmoke;
	public GameObject pCarBlackSmoke;
	public GameObject pCarDeathSmoke;
	public GameObject pCarFalloutSmoke;
	
	/// <summary>
	/// Each list holds idle, inactive objects of one type; RequestParticle takes index 0 and
	/// RecycleParticle appends at the end, so the oldest returned object is reused first.
	/// </summary>
	public Dictionary<Type, List<GameObject>> particlePoolObj = new Dictionary<Type, List<GameObject>>();
	
	/// <summary>
	/// Shared scratch field, overwritten by NewParticle, WheelParticles and SmokeParticles with the
	/// object each one is working on.
	/// </summary>
	private GameObject _particle;
	private GameObject _part;
	private GameObject instance;
	/// <summary>
	/// Scratch state for RequestParticle: requestedParticle is the object being handed out, and
	/// particleExist records whether it came from the pool.
	/// </summary>
	private GameObject requestedParticle;
	private bool particleExist;

	private void Awake () {
		CreateParticlePool();	
	}
	
	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so this must run only once per component.
	/// </summary>
	private void CreateParticlePool () {
		particlePoolObj.Add(Type.DamageExplosion, new List<GameObject> ());
		particlePoolObj.Add(Type.DamageExplosionAlt, new List<GameObject> ());
		particlePoolObj.Add(Type.CarExplosion, new List<GameObject> ());
		particlePoolObj.Add(Type.CarBigExplosion, new List<GameObject> ());
		particlePoolObj.Add(Type.EmpExplosion, new List<GameObject> ());
		particlePoolObj.Add(Type.HomoExplosion, new List<GameObject> ());
		particlePoolObj.Add(Type.DamageFlamethrower, new List<GameObject> ());
		particlePoolObj.Add(Type.DamageLaser, new List<GameObject> ());
		particlePoolObj.Add(Type.DamageFallout, new List<GameObject> ());
		particlePoolObj.Add(Type.DamageEmp, new List<GameObject> ());
		particlePoolObj.Add(Type.DamageSmoke, new List<GameObject> ());
		particlePoolObj.Add(Type.DamageWhiteSmoke, new List<GameObject> ());
		particlePoolObj.Add(Type.DamageFence, new List<GameObject> ());
		particlePoolObj.Add(Type.DamageWater, new List<GameObject> ());
    }

	private void GetParticleFromPool () {
			
	}
	
	/// <summary>
	/// Example: DamageWater at (1,0,2) yields an object at (1,0,2), rotated 270 degrees about x,
	/// scaled to 2, then activated. Only DamageExplosionAlt, CarExplosion and DamageWater set a
	/// scale; the other types keep the scale their object already has.
	/// </summary>
	public void NewParticle (Type particle, Vector3 position, GameObject parent = null, bool autoDestroy = true) {
		
		// The five-second recycle timer starts here, before the object is placed or activated.
		_particle = RequestParticle (particle, autoDestroy);
		
		// Rotation is either identity or 270 degrees about x, chosen per type.
		switch (particle) {
		case Type.DamageExplosion:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.identity;
			break;
		case Type.DamageExplosionAlt:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.Euler (new Vector3 (270,0,0));
			_particle.gameObject.transform.localScale = new Vector3(3,3,3);
			break;
		case Type.CarExplosion:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.Euler (new Vector3 (270,0,0));
			_particle.gameObject.transform.localScale = new Vector3(4,4,4);
			break;
		case Type.CarBigExplosion:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.identity;
			break;
		case Type.EmpExplosion:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.Euler (new Vector3 (270,0,0));
			break;
		case Type.HomoExplosion:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.Euler (new Vector3 (270,0,0));
			break;
		case Type.DamageFlamethrower:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.Euler (new Vector3 (270,0,0));
			break;
		case Type.DamageLaser:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.identity;
			break;
		case Type.DamageFallout:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.identity;
			break;
		case Type.DamageEmp:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.identity;
			break;
		case Type.DamageSmoke:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.Euler (new Vector3 (270,0,0));
			break;
		case Type.DamageWhiteSmoke:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.Euler (new Vector3 (270,0,0));
			break;
		case Type.DamageFence:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.Euler (new Vector3 (270,0,0));
			break;
		case Type.DamageWater:
			_particle.transform.position = position;
			_particle.transform.rotation = Quaternion.Euler (new Vector3 (270,0,0));
			_particle.gameObject.transform.localScale = new Vector3(2,2,2);
			break;
		}
		
		// Unity's bool conversion skips a null or destroyed parent; passing true keeps the world
		// position set above.
		if (parent) {
			_particle.transform.SetParent (parent.transform, true);
		}

		// Activation comes last so the effect first appears at its final position, since pooled
		// objects are stored inactive.
		_particle.SetActive (true);	
	}
	
	/// <summary>
	/// Looks at only the first entry of the type's list; if the list is empty or that entry is
	/// missing, a new instance is made.
	/// </summary>
	public GameObject RequestParticle (Type type, bool autoDestroy) {
		if (particlePoolObj.ContainsKey (type)) {
			if (particlePoolObj[type].Count > 0) {
				// A pooled object can be destroyed while it sits in the list, for example along
				// with a former parent; Unity's bool check then fails, the dead entry is removed
				// and a new instance is made instead of trying the next entry.
				if (particlePoolObj[type][0]) {
					requestedParticle = particlePoolObj[type][0];
					particlePoolObj[type].RemoveAt (0);
					particleExist = true;
				} else {
					particlePoolObj[type].RemoveAt (0);
					particleExist = false;
				}
			} else {
				particleExist = false;
			}
		} else {
			particleExist = false;
		}

		// New instances start at the origin with identity rotation, and the caller positions them.
		if (!particleExist) {
			switch (type) {
			case Type.DamageExplosion:
				requestedParticle = Instantiate (pDamageExplosion, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.DamageExplosionAlt:
				requestedParticle = Instantiate (pDamageExplosionAlt, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.CarExplosion:
				requestedParticle = Instantiate (pCarExplosion, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.CarBigExplosion:
				requestedParticle = Instantiate (pCarBigExplosion, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.EmpExplosion:
				requestedParticle = Instantiate (pEmpExplosion, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.HomoExplosion:
				requestedParticle = Instantiate (pHomoExplosion, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.DamageFlamethrower:
				requestedParticle = Instantiate (pFlameDamage, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.DamageLaser:
				requestedParticle = Instantiate (pLaserDamage, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.DamageFallout:
				requestedParticle = Instantiate (pDamageFallout, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.DamageEmp:
				requestedParticle = Instantiate (pEmpDamage, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.DamageSmoke:
				requestedParticle = Instantiate (pDamageSmoke, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.DamageWhiteSmoke:
				requestedParticle = Instantiate (pDamageWhiteSmoke, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.DamageFence:
				requestedParticle = Instantiate (pFenceExplosion, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			case Type.DamageWater:
				requestedParticle = Instantiate (pWaterDamage, Vector3.zero, Quaternion.identity) as GameObject;
				break;
			}
		}
		
		// Only autoDestroy requests return to the pool; otherwise the caller owns the object from
		// then on.
		if (autoDestroy) {
			StartCoroutine (RecycleParticle (requestedParticle, type, 5.0f));
		}
		
		return requestedParticle;
	}

	/// <summary>
	/// If obj was destroyed during the wait it is simply dropped; otherwise it is deactivated,
	/// moved under particlePool keeping its world position, and added back for reuse.
	/// </summary>
	IEnumerator RecycleParticle (GameObject obj, Type type, float lenght) {
		yield return new WaitForSeconds (lenght);
		
		if (obj) {
			obj.SetActive (false);
			obj.transform.SetParent (particlePool, true);
			particlePoolObj[type].Add (obj);
		}
	}
	
	/// <summary>
	/// Makes a new instance on every call and never recycles it, then returns the ParticleSystem on
	/// its root object.
	/// </summary>
	public ParticleSystem WheelParticles (Type particle, GameObject parent) {
		switch (particle) {
		case Type.CarSand:
			_particle = Instantiate (pCarSand, Vector3.zero, Quaternion.identity) as GameObject;
			break;
		case Type.CarPerpetualSand:
			_particle = Instantiate (pCarPerpetualSand, Vector3.zero, Quaternion.identity) as GameObject;
			break;
		case Type.CarTrails:
			_particle = Instantiate (pCarTrails, Vector3.zero, Quaternion.identity) as GameObject;
			break;
		}
		
		if (parent) {
			// Passing true keeps the world origin position, so the effect does not move to the
			// parent's pivot.
			_particle.transform.SetParent (parent.transform, true);
		}
		
		_particle.SetActive (true);	
		return _particle.GetComponent<ParticleSystem> ();
	}
	
	/// <summary>
	/// Makes a new instance on every call and returns the GameObject itself; CarTrails is created
	/// with identity rotation, the smoke types with 270 degrees about x.
	/// </summary>
	public GameObject SmokeParticles (Type particle, GameObject parent) {
		switch (particle) {
		case Type.CarWhiteSmoke:
			_particle = Instantiate (pCarWhiteSmoke, Vector3.zero, Quaternion.Euler (new Vector3 (270,0,0))) as GameObject;
			break;
		case Type.CarBlackSmoke:
			_particle = Instantiate (pCarBlackSmoke, Vector3.zero, Quaternion.Euler (new Vector3 (270,0,0))) as GameObject;
			break;
		case Type.CarDeathSmoke:
			_particle = Instantiate (pCarDeathSmoke, Vector3.zero, Quaternion.Euler (new Vector3 (270,0,0))) as GameObject;
			break;
		case Type.CarTrails:
			_particle = Instantiate (pCarTrails, Vector3.zero, Quaternion.identity) as GameObject;
			break;
		case Type.CarFalloutSmoke:
			_particle = Instantiate (pCarFalloutSmoke, Vector3.zero, Quaternion.Euler (new Vector3 (270,0,0))) as GameObject;
			break;
		}
		
		if (parent) {
			// Passing false treats the zero position and the creation rotation as local values, so
			// the smoke sits at the parent's pivot and turns with it.
			_particle.transform.SetParent (parent.transform, false);
		}

		_particle.SetActive (true);
		return _particle;
	}
}
