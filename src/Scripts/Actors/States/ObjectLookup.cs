/*
 * Keeps a list of objects whose colliders are inside this trigger, filtered by the enabled
 * categories. GetObjectsInRadius drops destroyed entries and returns the list itself, which
 * callers share.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectLookup : MonoBehaviour {

    public bool items = true;
    public bool plants = true;
    public bool agents = true;
    public bool player = true;
    public bool actors = true;
    List<GameObject> list = new List<GameObject>();

    #region builder

    /// <summary>
    /// Each enter adds the object at most once, through the first matching category. An object with
    /// several colliders gets one entry per entering collider, and each exit removes one entry.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        GameObject go = other.gameObject;

        //check components
        if(items && go.GetComponent<Item>() != null) {
            list.Add(go);

        } else if(plants && go.GetComponent<Plant>() != null) {
            list.Add(go);

        } else if(agents && go.GetComponent<LifeformAgent2>() != null) {
            list.Add(go);

        } else if(player && go.GetComponent<PlayerActor>() != null) {
            list.Add(go);

        } else if(actors && go.GetComponent<Actor>() != null) {
            list.Add(go);
        }
    }

    void OnTriggerExit(Collider other) {
        list.Remove( other.gameObject );
    }

    #endregion

    //output
    public List<GameObject> GetObjectsInRadius() {

        //remove destroyed objects
        for(int i = list.Count-1; i >= 0 ; i--) {
            GameObject go = list[i];
            // Destroyed Unity objects compare equal to null, so this removes entries destroyed
            // without an exit event.
            if(go == null) {
                list.RemoveAt(i);
            }
        }

        return list;
    }

}
