/*
 * Fetches this object's ParticleSystem each time the component is enabled.
 */
using UnityEngine;

public class ParticleUtils : MonoBehaviour {
	
	private ParticleSystem _particleSystem;
	
	void OnEnable () {
		_particleSystem = GetComponent<ParticleSystem>();
	}
}
