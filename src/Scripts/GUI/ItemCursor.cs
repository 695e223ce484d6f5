using UnityEngine;
using UnityEngine.UI;

/*
 * Follows the mouse in the inventory: shows the icon of the dragged item
 * (a second icon behind it when a whole stack is dragged) and the name of the hovered item
 */
public class ItemCursor : MonoBehaviour {
	
	private static ItemCursor reference;

	//refs
	private Image icon;
	private Image iconMulti;
	private Text text;
	
	public static ItemCursor GetRef() {
		if (reference == null) {
			reference = FindObjectOfType<ItemCursor>();
		}
		return reference;
	}
	
	void Awake () {
		icon = transform.Find("Icon").GetComponent<Image>();
		iconMulti = transform.Find("IconMulti").GetComponent<Image>();
		text = transform.Find("Text").GetComponent<Text>();
		HideIcons();
		ResetText();
	}
	
	void Update () {
		transform.position = Input.mousePosition;
	}
	
	public void SetDisplay(Sprite s, bool multi) {
		icon.sprite = s;
		icon.enabled = true;
		iconMulti.sprite = s;
		iconMulti.enabled = multi;
	}
	
	public void HideIcons() {
		icon.enabled = false;
		iconMulti.enabled = false;
	}
	
	public void SetText(string s) {
		text.text = s;
	}
	
	public void ResetText() {
		text.text = string.Empty;
	}
}
