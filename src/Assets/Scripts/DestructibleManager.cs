/*
 * Records scenery the car has broken so a run can undo it. The four lists are parallel, with entry
 * i of each describing the same object, and AddDestructedObj appends to all four together.
 * ResetDestructiblesPos undoes each entry, then empties the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestructibleManager : Singleton<DestructibleManager>
{
    public List<GameObject> destructedObj = new List<GameObject>();
    public List<Vector3> destructedPos = new List<Vector3>();
    public List<Quaternion> destructedRot = new List<Quaternion>();
    public List<bool> destructedPsx = new List<bool>();

    public void AddDestructedObj(GameObject obj, Vector3 pos, Quaternion rot, bool psx)
    {
        // Objects carrying HasBeenTouched are skipped; only physics objects receive it, so they
        // are recorded once with their first pose.
        if (obj.GetComponent<HasBeenTouched>() == null)
        {
            destructedObj.Add(obj);
            destructedPos.Add(pos);
            destructedRot.Add(rot);
            destructedPsx.Add(psx);

            if (obj.CompareTag("Undestructable_psx"))
            {
                obj.AddComponent<HasBeenTouched>();
            }
        }
    }

    public void ResetDestructiblesPos()
    {
        for (int i = 0; i < destructedObj.Count; i++)
        {
            // Physics objects get their saved pose back and turn kinematic; others get
            // DestructibleScript, whose Awake finds the collider off and shows them again.
            if (destructedPsx[i])
            {
                destructedObj[i].transform.position = destructedPos[i];
                destructedObj[i].transform.rotation = destructedRot[i];
                destructedObj[i].GetComponent<Rigidbody>().isKinematic = true;
                Destroy(destructedObj[i].GetComponent<HasBeenTouched>());
            }
            else
            {
                destructedObj[i].AddComponent<DestructibleScript>();
            }
        }
        ClearDestructedObjs();
    }

    public void ClearDestructedObjs()
    {
        destructedObj.Clear();
        destructedPos.Clear();
        destructedRot.Clear();
        destructedPsx.Clear();
    }
}
