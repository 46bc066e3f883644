/*
 * Plays one-shot sound effects from pooled AudioSource objects. PlaySFXAt picks a clip and falloff
 * distances for the requested Type. PlayClipAt takes a pooled object for that Type, or creates a
 * new TempAudio one, then sets it up and plays it. Once the clip's length has passed, RecycleSFX
 * deactivates the object and returns it to that Type's list. Pools start empty, so each list grows
 * only through recycling, up to the most copies of that sound ever playing at once. The clip,
 * distance, object and source fields are scratch state that every call overwrites.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SfxManager : Singleton<SfxManager> {
    // SFX sources
    public Transform sfxPool;

    public AudioClip[] crashes;
    public AudioClip[] bigCrashes;
    public AudioClip[] explosions;
    public AudioClip gargantuaExplosion;
    public AudioClip[] fenceExplosion;
    public AudioClip cash;

    public AudioClip[] smg;
    public AudioClip shotgun;
    public AudioClip flamethrower;
    public AudioClip sniper;
    public AudioClip laser;
    public AudioClip RPG;

    public AudioClip smoke;
    public AudioClip nitro;
    public AudioClip emp;
    public AudioClip mines;
    public AudioClip oil;
    public AudioClip spikes;
    public AudioClip nytroglycerin;
    public AudioClip fallout;
    public AudioClip fiftycal;
    public AudioClip waterlauncher;
    public AudioClip oneofivemm;
    public AudioClip gatling;

    public AudioClip engineStart;
    public AudioClip bustedWasted;
    public AudioClip tada;
    public AudioClip button;

    public AudioClip GUIItemSelect;
    public AudioClip GUIPage;
    public AudioClip GUIClick;
    public AudioClip GUISwitch;
    public AudioClip HUDSkullAlert;

    public AudioClip slotStart;
    public AudioClip slotReelStop;
    public AudioClip slotSkullFlame;
    public AudioClip slotPresentZoomIn;
    public AudioClip slotPresentExplosion;

    public AudioSource radioactiveArea;

    /// <summary>
    /// Holds idle AudioSource objects for each sound Type. Only RecycleSFX adds to these lists.
    /// </summary>
    public Dictionary<Type, List<GameObject>> sfxPoolObj = new Dictionary<Type, List<GameObject>>();
    private AudioClip sfx;
    // For distance calculation
    private int minDistance;
    private int maxDistance;
    private GameObject requestedSfx;
    private bool sfxExist = false;
    private GameObject tempGO;
    private AudioSource aSource;

    // Use this for initialization
    void Awake () {
        // Every Type gets its own empty list here and nothing is pre-created, so the first use of
        // each sound builds its object in PlayClipAt.
        sfxPoolObj.Add(Type.Crash, new List<GameObject>());
        sfxPoolObj.Add(Type.BigCrash, new List<GameObject>());
        sfxPoolObj.Add(Type.Explosion, new List<GameObject>());
        sfxPoolObj.Add(Type.GargantuaExplosion, new List<GameObject>());
        sfxPoolObj.Add(Type.FenceExplosion, new List<GameObject>());
        sfxPoolObj.Add(Type.Cash, new List<GameObject>());
        sfxPoolObj.Add(Type.SMG, new List<GameObject>());
        sfxPoolObj.Add(Type.Shotgun, new List<GameObject>());
        sfxPoolObj.Add(Type.Flamethrower, new List<GameObject>());
        sfxPoolObj.Add(Type.Sniper, new List<GameObject>());
        sfxPoolObj.Add(Type.Laser, new List<GameObject>());
        sfxPoolObj.Add(Type.RPG, new List<GameObject>());
        sfxPoolObj.Add(Type.Smoke, new List<GameObject>());
        sfxPoolObj.Add(Type.Nitro, new List<GameObject>());
        sfxPoolObj.Add(Type.Emp, new List<GameObject>());
        sfxPoolObj.Add(Type.Mines, new List<GameObject>());
        sfxPoolObj.Add(Type.Oil, new List<GameObject>());
        sfxPoolObj.Add(Type.Spikes, new List<GameObject>());
        sfxPoolObj.Add(Type.Nitroglycerin, new List<GameObject>());
        sfxPoolObj.Add(Type.Fallout, new List<GameObject>());
        sfxPoolObj.Add(Type.Fiftycal, new List<GameObject>());
        sfxPoolObj.Add(Type.Waterlauncher, new List<GameObject>());
        sfxPoolObj.Add(Type.Oneofivemm, new List<GameObject>());
        sfxPoolObj.Add(Type.Gatling, new List<GameObject>());
        sfxPoolObj.Add(Type.EngineStart, new List<GameObject>());
        sfxPoolObj.Add(Type.BustedWasted, new List<GameObject>());
        sfxPoolObj.Add(Type.Tada, new List<GameObject>());
        sfxPoolObj.Add(Type.Button, new List<GameObject>());
        sfxPoolObj.Add(Type.ItemSelect, new List<GameObject>());
        sfxPoolObj.Add(Type.Page, new List<GameObject>());
        sfxPoolObj.Add(Type.Click, new List<GameObject>());
        sfxPoolObj.Add(Type.Switch, new List<GameObject>());
        sfxPoolObj.Add(Type.SkullAlert, new List<GameObject>());
        sfxPoolObj.Add(Type.SlotStart, new List<GameObject>());
        sfxPoolObj.Add(Type.SlotReelStop, new List<GameObject>());
        sfxPoolObj.Add(Type.SlotSkullFlame, new List<GameObject>());
        sfxPoolObj.Add(Type.SlotPresentZoomIn, new List<GameObject>());
        sfxPoolObj.Add(Type.SlotPresentExplosion, new List<GameObject>());
    }
	
    // Each entity will call this when they play something
	public void PlaySFXAt ( Type type, float vol, Vector3 pos = default(Vector3), bool isEverywhere = true, bool variablePitch = false) {
            // Sort through sound effect items
            switch (type) {
                case Type.Crash:
                    minDistance = 17;
                    maxDistance = 100;
                    // Random.Range with ints excludes the upper bound, so any element of crashes
                    // can be picked. An empty array would throw.
                    sfx = crashes[Random.Range(0, crashes.Length)];
                    break;
                case Type.BigCrash:
                    minDistance = 17;
                    maxDistance = 100;
                    sfx = bigCrashes[Random.Range(0, bigCrashes.Length)];
                    break;
                case Type.Explosion:
                    minDistance = 40;
                    maxDistance = 80;
                    sfx = explosions[Random.Range(0, explosions.Length)];
                    break;
                case Type.GargantuaExplosion:
                    minDistance = 80;
                    maxDistance = 200;
                    sfx = gargantuaExplosion;
                    break;
                case Type.FenceExplosion:
                    minDistance = 20;
                    maxDistance = 80;
                    sfx = fenceExplosion[Random.Range(0, fenceExplosion.Length)];
                    break;
                // Cash and the engine, UI, HUD and slot types below set no distances, so they
                // carry over whatever the previous call stored. With isEverywhere true the source
                // is 2D and distance rolloff does not apply.
                case Type.Cash:
                    sfx = cash;
                    break;
                case Type.SMG:
                    minDistance = 40;
                    maxDistance = 200;
                    sfx = smg[Random.Range(0, smg.Length)];
                    break;
                case Type.Shotgun:
                    minDistance = 40;
                    maxDistance = 200;
                    sfx = shotgun;
                    break;
                case Type.Flamethrower:
                    minDistance = 65;
                    maxDistance = 200;
                    sfx = flamethrower;
                    break;
                case Type.Sniper:
                    minDistance = 40;
                    maxDistance = 200;
                    sfx = sniper;
                    break;
                case Type.Laser:
                    minDistance = 40;
                    maxDistance = 200;
                    sfx = laser;
                    break;
                case Type.RPG:
                    minDistance = 20;
                    maxDistance = 300;
                    sfx = RPG;
                    break;
                case Type.Fiftycal:
                    minDistance = 20;
                    maxDistance = 300;
                    sfx = fiftycal;
                    break;
                case Type.Waterlauncher:
                    minDistance = 20;
                    maxDistance = 300;
                    sfx = waterlauncher;
                    break;
                case Type.Oneofivemm:
                    minDistance = 20;
                    maxDistance = 300;
                    sfx = oneofivemm;
                    break;
                case Type.Gatling:
                    minDistance = 20;
                    maxDistance = 300;
                    sfx = gatling;
                    break;
                case Type.Smoke:
                    minDistance = 40;
                    maxDistance = 300;
                    sfx = smoke;
                    break;
                case Type.Mines:
                    minDistance = 40;
                    maxDistance = 300;
                    sfx = mines;
                    break;
                case Type.Oil:
                    minDistance = 40;
                    maxDistance = 300;
                    sfx = oil;
                    break;
                case Type.Spikes:
                    minDistance = 40;
                    maxDistance = 300;
                    sfx = spikes;
                    break;
                case Type.Nitroglycerin:
                    minDistance = 40;
                    maxDistance = 300;
                    sfx = nytroglycerin;
                    break;
                case Type.Fallout:
                    minDistance = 40;
                    maxDistance = 300;
                    sfx = fallout;
                    break;
                case Type.Nitro:
                    minDistance = 40;
                    maxDistance = 200;
                    sfx = nitro;
                    break;
                case Type.Emp:
                    minDistance = 40;
                    maxDistance = 200;
                    sfx = emp;
                    break;
                case Type.EngineStart:
                    sfx = engineStart;
                    break;
                case Type.BustedWasted:
                    sfx = bustedWasted;
                    break;
                case Type.Tada:
                    sfx = tada;
                    break;
                case Type.Button:
                    sfx = button;
                    break;
                case Type.ItemSelect:
                    sfx = GUIItemSelect;
                    break;
                case Type.Page:
                    sfx = GUIPage;
                    break;
                case Type.Click:
                    sfx = GUIClick;
                    break;
                case Type.Switch:
                    sfx = GUISwitch;
                    break;
                case Type.SkullAlert:
                    sfx = HUDSkullAlert;
                    break;
                case Type.SlotStart:
                    sfx = slotStart;
                    break;
                case Type.SlotReelStop:
                    sfx = slotReelStop;
                    break;
                case Type.SlotSkullFlame:
                    sfx = slotSkullFlame;
                    break;
                case Type.SlotPresentZoomIn:
                    sfx = slotPresentZoomIn;
                    break;
                case Type.SlotPresentExplosion:
                    sfx = slotPresentExplosion;
                    break;
            }
            
            // The source comes back already playing, so the volume and pitch below act on a
            // running clip. A recycled source keeps whatever its last user set, which is why pitch
            // is set to 1 explicitly rather than left alone.
            AudioSource audio = PlayClipAt(sfx, pos, isEverywhere, minDistance, type);
            audio.volume = vol;
        if (variablePitch) {
            // Gives a random pitch within 10% either side of normal, so repeated hits do not sound
            // identical.
            audio.pitch = Random.Range(.9f, 1.1f);
        } else {
            audio.pitch = 1f;
        }
    }

    /// <summary>
    /// minDistance arrives as a parameter, but maxDistance is read from the field that PlaySFXAt
    /// fills. PlayClipAt therefore relies on PlaySFXAt having run its switch first.
    /// </summary>
    AudioSource PlayClipAt (AudioClip clip, Vector3 pos, bool everywhere, int minDistance, Type type) {
        // get sound effect here
        GameObject obj = GetSFXFromPool(type);

        // An empty or missing pool yields a fresh GameObject. RecycleSFX later adds it to the
        // pool, so it is created once and reused afterwards.
        if (obj == null) {
            // If there is no more object in the pool, call an emergency fresh one
            tempGO = new GameObject("TempAudio");
            tempGO.transform.position = pos;

            aSource = tempGO.AddComponent<AudioSource>();

            aSource.clip = clip;
        } else {
            tempGO = obj;

            // RecycleSFX deactivated this object, and it must be active again before its
            // AudioSource can play.
            tempGO.active = true;

            tempGO.transform.position = pos;

            aSource = obj.GetComponent<AudioSource>();

            aSource.clip = clip;
        }

        // A spatialBlend of 0 plays the sound flat at the same level anywhere. A value of 1 makes
        // it fully 3D, so pos and the distances below take effect.
        if (everywhere == true) {
            aSource.spatialBlend = 0;
        } else {
            aSource.spatialBlend = 1;
        }

        // Falloff here
        aSource.rolloffMode = AudioRolloffMode.Custom;
        // minDistance and maxDistance bound the custom falloff curve on the source.
        aSource.minDistance = minDistance;
        aSource.maxDistance = maxDistance;

        // If the players in result screen, mute the audio
        if (ScreenManager.Instance.currentScreen.screenType == GameScreens.Result) {
            aSource.mute = true;
        } else {
            aSource.mute = false;
        }

        aSource.Play();

        // WaitForSeconds counts scaled time, so a change to Time.timeScale shifts when the object
        // returns. clip must not be null, since its length is read here.
        StartCoroutine(RecycleSFX(tempGO, type, clip.length));

        return aSource;
    }

    /// <summary>
    /// Takes from the front of the list while RecycleSFX appends at the back, so the object
    /// recycled longest ago is reused first. It returns null when the list is empty or the type has
    /// no list.
    /// </summary>
    GameObject GetSFXFromPool (Type type) {
        if (sfxPoolObj.ContainsKey(type)) {
            if (sfxPoolObj[type].Count > 0) {
                requestedSfx = sfxPoolObj[type][0];
                sfxPoolObj[type].RemoveAt(0);
                return requestedSfx;
            } else {
                return null;
            }
        } else {
            return null;
        }
    }

    /// <summary>
    /// An object is removed from its list when taken and added back only here, once, so it cannot
    /// be handed to two callers at the same time.
    /// </summary>
    IEnumerator RecycleSFX (GameObject obj, Type type, float lenght) {
        yield return new WaitForSeconds(lenght);
        obj.SetActive(false);
        // Indexing without a key check throws for a Type that Awake gave no list.
        sfxPoolObj[type].Add(obj);
    }

    /// <summary>
    /// Each value has a list created in Awake and a case in PlaySFXAt. A new value needs both, or
    /// PlaySFXAt reuses the previous clip and RecycleSFX throws on the missing key.
    /// </summary>
    public enum Type {
        Crash,
        BigCrash,
        Explosion,
        GargantuaExplosion,
        FenceExplosion,
        Cash,
        SMG,
        Shotgun,
        Flamethrower,
        Sniper,
        Laser,
        RPG,
        Smoke,
        Nitro,
        Emp,
        Mines,
        Oil,
        Spikes,
        Nitroglycerin,
        Fallout,
        Fiftycal,
        Waterlauncher,
        Oneofivemm,
        Gatling,
        EngineStart,
        BustedWasted,
        Tada,
        Button,
        ItemSelect,
        Page,
        Click,
        Switch,
        SkullAlert,
        SlotStart,
        SlotReelStop,
        SlotSkullFlame,
        SlotPresentZoomIn,
        SlotPresentExplosion
    };
}
