/*
 * Holds a ParticleManager type and caches the object's ParticleSystem in Start; Update does
 * nothing.
 */
using UnityEngine;
using DG.Tweening;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
	public ParticleManager.Type type;
    public void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    public void Update()
    {
        
    }

    private ParticleSystem ps;
}
