using UnityEngine;
using UnityEngine.UI;

/*
 * Displays ability effect activity for the player
 */
public class EffectGUI : MonoBehaviour {
	
	private static EffectGUI reference;
	private GameObject symbolPrefab;
	
	private float nextUpdate;
	
	// Use this for initialization
	void Awake () {
		symbolPrefab = (GameObject)Resources.Load("Prefabs/Misc/EffectSymbol");
	}
	
	public static EffectGUI GetRef() {
		if (reference == null) {
			reference = FindObjectOfType<EffectGUI>();
		}
		return reference;
	}
	
	public void AddEffect(ActorEffect ae) {
		// New symbols appear at the local origin, and UpdateGUI moves them into the row within 0.1
		// seconds.
		GameObject go = Instantiate(symbolPrefab, Vector3.zero, Quaternion.identity);
		EffectSymbol es = go.GetComponent<EffectSymbol>();
		es.SetEffect(ae);
		go.transform.SetParent(transform, false);
		go.transform.localPosition = Vector3.zero;
	}
	
	void UpdateGUI() {
		//layout symbols in a row
		for (int i = 0; i < transform.childCount; i++) {
			// Each child sits 20 units right of the previous one, so the third is at x = 40.
			// Removing a symbol shifts the later ones left.
			int px = i*20;
			Transform t = transform.GetChild(i);
			Vector3 newPos = t.localPosition;
			newPos.x = px;
			t.localPosition = newPos;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		//update gui
		if (Time.time > nextUpdate) {
			// The layout refreshes 10 times per second.
			nextUpdate = Time.time+0.1f;
			UpdateGUI();
		}
		
	}
}
