using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/*
 * Controls the scrolling list of dead characters
 */
public class DeadTextControl : MonoBehaviour {
	
	private static DeadTextControl reference;

	private GameObject itemPrefab;
	private const int scrollSpeed = 18;
	
	private List<RectTransform> items = new List<RectTransform>();
	
	public static DeadTextControl GetRef() {
		if (reference == null) {
			reference = FindObjectOfType<DeadTextControl>();
		}
		return reference;
	}
	
	// Use this for initialization
	void Awake () {
		//save ref
		reference = this;
		
		//load prefab
		itemPrefab = (GameObject)Resources.Load("Prefabs/Misc/DeadTextItem");
		
		//load game state for player dead data
		GameState game = null;
		// If loading fails, the error is logged and no items are created.
		try {
			game = SerialisazionUtil.LoadGame();
		} catch (Exception e) {
			Debug.Log(e.Message);
			return;
		}

		if (game != null) {
			//create and position text items
			int py = -450;
			for (int i = 0; i < game.deadNames.Count; i++) {
				
				//make item
				GameObject itemG = Instantiate(itemPrefab);
				RectTransform rt = itemG.GetComponent<RectTransform>();
				// This parenting keeps world values, so local position, rotation and scale are set
				// explicitly afterwards.
				rt.SetParent(transform);
				rt.localPosition = new Vector3(-300, py, 0);
				rt.localRotation = Quaternion.identity;
				rt.localScale = Vector3.one;
				
				//set text
				Text t = itemG.GetComponentInChildren<Text>();
				t.text = game.deadNames[i];
				
				//put item into list
				items.Add(rt);
				
				//set icon
				Transform hitem = rt.Find("item").Find("playerhead"); 
				
				// deadDecals[i] needs at least two entries, hair first and then beard, and must
				// line up with deadNames[i].
				string h = "Prefabs/Decals/hair"+game.deadDecals[i][0];
				Debug.Log("hair path:"+h);
				GameObject hairPrefab = (GameObject)Resources.Load(h);
				GameObject hairG = GameObject.Instantiate(hairPrefab);
				hairG.layer = LayerMask.NameToLayer("UI");
				hairG.transform.parent = hitem;
				hairG.transform.localPosition = Vector3.zero;
				hairG.transform.localScale = Vector3.one;
				hairG.transform.localRotation = Quaternion.identity;
				
				string b = "Prefabs/Decals/beard"+game.deadDecals[i][1];
				GameObject beardPrefab = (GameObject)Resources.Load(b);
				GameObject beardG = GameObject.Instantiate(beardPrefab);
				beardG.layer = LayerMask.NameToLayer("UI");
				beardG.transform.parent = hitem;
				beardG.transform.localPosition = Vector3.zero;
				beardG.transform.localScale = Vector3.one;
				beardG.transform.localRotation = Quaternion.identity;
				
				//set position
				py-=50;
				
			}
		}
		
		
	}
	
	// Update is called once per frame
	void Update () {
		//move items 
		for (int i = 0; i < items.Count; i++) {
			RectTransform rt = items[i];
			Vector3 newPos = rt.localPosition;
			newPos.y+=Time.deltaTime*scrollSpeed;
			// An item that passes 450 jumps back to -450.
			if (newPos.y > 450) {
				Debug.Log("resetting pos");
				newPos.y = -450;
			}
			rt.localPosition = newPos;
		}
		
	}
	
	/*
	 * Tidy up any items after hitting main menu button
	 */
	public void Reset() {
		// Clearing the list afterwards stops Update from touching the destroyed transforms.
		for (int i = 0; i < items.Count; i++) {
			RectTransform rt = items[i];
			Destroy(rt.gameObject);
		}
		items.Clear();
	}
	
}
