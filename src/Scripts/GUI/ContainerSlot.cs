using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

/*
 * Class to represent a gui slot for a container.
 * It interacts with an inventory container to display the
 * contents of its contaienr at its index and configures
 * a Slider to display the health of the top item in the stack
 */
public class ContainerSlot : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
	
	//base slot styles
	public const int SLOT_STYLE_DEFAULT = 0;
	public const int SLOT_STYLE_OUTPUT = 1;
	public const int SLOT_STYLE_FUEL = 2;
	
	//references
	private Container container;
	private Image background;
	public Sprite backgroundSprite;
	private Image icon;
	private GameObject sliderGO;
	private Slider slider;
	private Text slotNum;
	private Text stackTxt;
	
	//stored slot number
	private int containerIndex;
	
	// Use this for initialization
	void Awake () {
		//access components
		slotNum = transform.Find("SlotNum").gameObject.GetComponent<Text>();
		stackTxt = transform.Find("Stack").gameObject.GetComponent<Text>();
		sliderGO = transform.Find("Slider").gameObject;
		slider = sliderGO.GetComponent<Slider>();
		background = GetComponent<Image>();
		// The sprite assigned in the inspector is applied here; SetBackgroundSprite can replace it
		// later.
		background.sprite = backgroundSprite;
		icon = transform.Find("Icon").GetComponent<Image>();
		// The slot number stays blank unless UpdateSlot is called with showSlotNum set.
		slotNum.text = string.Empty;
	}
	
	public void Setup(Container cont, int index, int style) {
		
		container = cont;
		
		containerIndex = index;

		//defaults
		Color bk = Color.white;

		// Output and fuel slots share the grey background. Every other style value, including
		// unknown ones, stays white.
		switch(style) {
			case SLOT_STYLE_OUTPUT:
				bk = Color.gray;
				break;
			case SLOT_STYLE_FUEL:
				bk = Color.gray;
				break;
		}
		
		background.color = bk;
		
	}
	
	public void SetBackgroundSprite(Sprite s) {
		background.sprite = s;
	}
	
	public void UpdateSlot(List<GameObject> slotItems, int index, bool showSlotNum) {
		
		//containers can have stacks of items, and may store them anywhere in the container
		GameObject item = null;
		// The stack size is the number of item objects at this index. An empty list means no item,
		// and the icon is cleared.
		int quantity = slotItems.Count;
		
		//if there are items, use the first element to index poperties of the item
		if (slotItems.Count > 0) {
			item = slotItems[0];
		}
		
		//display the slot number
		if (showSlotNum) {
			// The number is shown 1-based: index 0 displays "1".
			slotNum.text = string.Empty+(index+1);
		}
		
		//if there is an item, display the item sprite on the icon image
		if (item != null) {
			
			//set item icon, convert sprite to UI and attach to image
			Item i = item.GetComponent<Item>();
			Sprite s = i.GetIconSprite();
			icon.sprite = s;
			icon.color = Color.white;
			
			//display quantity if there is more than one (or if the items are stackable)
			if (i.maxStack > 1) {
				stackTxt.text = string.Empty+(quantity);
			} else {
				stackTxt.text = string.Empty;
			}
			
			//display item health
			if (i.isDestructible) {
				sliderGO.SetActive(true);
				slider.value = i.GetHealth();
			} else {
				sliderGO.SetActive(false);
			}
			
		} else {
			icon.sprite = null;
			// An empty slot keeps its icon Image enabled but makes it transparent.
			icon.color = Color.clear;
			stackTxt.text = string.Empty;
			sliderGO.SetActive(false);
		}
		
	}
	
	/*
	 * Input interactions with the contents of this slot
	 */
    public void OnPointerClick(PointerEventData eventData) {
		//get action type: 0 = left click, 1 = right click
		int action = 0;
		// Buttons other than left and right fall through as action 0.
		if (eventData.button == PointerEventData.InputButton.Left) {
			action = 0;
		} else if (eventData.button == PointerEventData.InputButton.Right) {
			action = 1;
		}
		//pass this container and its index
		Inventory.GetRef().DoInvAction(container, containerIndex, action);
	}
	
	public void OnPointerEnter(PointerEventData eventData) {
		
		//display the name of the item in the cursor
		GameObject itemG = container.GetItemAt(containerIndex);
		// Hovering over an empty slot leaves the cursor text unchanged.
		if (itemG != null) {
			Item i = itemG.GetComponent<Item>();
			ItemCursor.GetRef().SetText(i.itemInvName);
		}
	}
	
	public void OnPointerExit(PointerEventData eventData) {
		ItemCursor.GetRef().ResetText();
	}
	
}
