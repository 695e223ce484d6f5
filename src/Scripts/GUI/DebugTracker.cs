using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/*
 * Debug printout of ObjectTracker counts
 */
public class DebugTracker : MonoBehaviour {
	
	//note gui txt
	private Text text;
	private float nextUpdate;
	
	// Use this for initialization
	void Awake () {
		//not used
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		//update rate
		if (Time.time > nextUpdate) {
			
			// The text is rebuilt every half second rather than every frame.
			nextUpdate = Time.time+0.5f;
			
			//build output string
			string s = "Debug Object Tracking:\r\n";
			// Each key produces one line in the form "key - count".
			List<string> keys = ObjectTracker.GetRef().GetKeys();
			for (int k = 0; k < keys.Count; k++) {
				string key = keys[k];
				s+=key+" - "+ObjectTracker.GetRef().GetCount(key)+"\r\n";
			}
			
			//send to gui text
			text.text = s;
			
		}
		
	}
}
