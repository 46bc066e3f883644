/*
 * Fades a drum track by how close the nearest enemy is. A coroutine turns the distance into a 0–1
 * target every 0.1 s, Update eases volume toward it, and the volume setter maps that onto
 * minValue..maxValue.
 */
using UnityEngine;
using System.Collections;

public class TribalDrumsManager : Singleton<TribalDrumsManager> {
    public AudioSource drums;
    public float minValue;
    public float maxValue;
    public float minDistance;
    public float maxDistance;

    private float _volume;

    private float rawVolume;
   
    // Use this for initialization
    void Awake () {
	    StartCoroutine( CheckDistance() );
    }

    IEnumerator CheckDistance () {
        while (true) {
            // Swapping InverseLerp's ends gives 1 at minDistance or closer and 0 at maxDistance or
            // beyond. With 10 and 50, a distance of 30 gives 0.5.
            rawVolume = Mathf.InverseLerp(maxDistance, minDistance, EnemyManager.Instance.GetClosestEnemyDistanceFromPlayer());
            yield return new WaitForSeconds(.1f);
        }
    }

    IEnumerator Wait ( float duration  ) 
    {
        float timer = 0;

        while (timer < duration )
        {
            yield return 0;    
            timer += Time.deltaTime;
        }
    }

    // Update is called once per frame
    void Update () {
	    volume = Mathf.Lerp(volume, rawVolume, Time.deltaTime);
    }

    public void Start () {
        drums.time = 0;
        drums.Play();
    }

    public void Stop () {
        drums.Stop();
    }

    public float volume {
        get {
            return _volume;
        }

        set {
            _volume = value;
            drums.volume = Mathf.Lerp(minValue, maxValue, _volume);
        }
    }
}
