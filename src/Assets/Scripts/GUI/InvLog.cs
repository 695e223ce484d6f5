/*
 * Shows a short stack of "Added ..." entries for items put into the inventory, with the newest on
 * top.
 */
using UnityEngine;
using System.Collections.Generic;

public class InvLog : MonoBehaviour
{
    private GameObject invLogPrefab;
    private List<GameObject>list = new List<GameObject>();

	void Awake ()
    {
        invLogPrefab = (GameObject)Resources.Load("Prefabs/Misc/InvLogItem");
	}

	public void LogAdd(string txt)
    {
        GameObject go = GameObject.Instantiate(invLogPrefab, transform.position, Quaternion.identity);
        go.transform.SetParent(transform, false);
        go.transform.localPosition = Vector3.zero;

        InvLogItem item = go.GetComponent<InvLogItem>();
        item.SetText("Added " + txt);
        
        // The newest entry goes first and each older one moves 20 units down, e.g. after three
        // adds they sit at y 0, -20 and -40.
        list.Insert(0, go);

        for(int i=1;i<list.Count;i++)
        {
            GameObject g = list[i];
            // A destroyed entry compares equal to null in Unity and is skipped.
            if(g != null)
            {
                Vector3 pos = g.transform.localPosition;
                pos.y -= 20f;
                g.transform.localPosition = pos;
            }
        }

        // Keeps at most three references; the oldest is dropped from the list only, not destroyed
        // here.
        if(list.Count > 3)
        {
            list.RemoveAt(list.Count-1);
        }
	}

    void Update()
    {
        
    }
}
