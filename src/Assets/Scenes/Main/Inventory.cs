/*
 * Drives the player's inventory UI on top of the Container on this object. Awake finds the HUD
 * panels by path and builds 21 slot widgets: 9 in a column hotbar and 12 in a 4x3 grid on a second
 * panel that starts hidden. Start draws them, and every container change redraws all of them
 * through ContainerEvent. Slot clicks arrive in DoInvAction: the first left click picks a source
 * slot and the second moves one item or the whole stack into the clicked slot. Opening the grid or
 * an external container locks player movement and actions, and they are restored only once both
 * are closed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Inventory : MonoBehaviour, ContainerListener {

	/// <summary>
	/// Cache for GetRef, filled lazily by a scene search.
	/// </summary>
	static Inventory reference;

	PlayerControls pControls;

	GameObject invPanel;
	GameObject marker;
	GameObject invPanel2;

	InvLog invLog;

	public Sprite emtpySprite;
	AudioSource playerAudio;
	public AudioClip invSound1;

	List<GameObject> invSlots = new List<GameObject>();

	GameObject slotPrefab;

	/// <summary>
	/// Must equal the 9 hotbar plus 12 grid slots built in CreateGUILayout, because UpdateInvSlots
	/// indexes invSlots up to this count.
	/// </summary>
	int slotCount = 21;

	const float invSlotSize = 30f;
	const float padding = 5f;

	/// <summary>
	/// Index into invContainer of the hotbar slot set by SelectItem; selection, dropping and
	/// removal act on this index.
	/// </summary>
	int selectedSlot;

	Text itemText;
	Text itemHelpText;

	Container invContainer;
	ContainerInteractable interactContainer;

	ItemCursor itemCursor;

	/// <summary>
	/// Drag state: a null dragSource means no drag is in progress, dragSourceIndex is -1 after
	/// StopDrag, and multiDrag means the whole stack moves.
	/// </summary>
	Container dragSource;
	int dragSourceIndex;
	bool multiDrag;

	// Use this for initialization
	void Awake () {

		pControls = FindObjectOfType<PlayerControls>();

		invContainer = GetComponent<Container>();
		// Registering makes the container call ContainerEvent on changes, which keeps the slot
		// widgets in sync.
		invContainer.RegisterListener(this);
	
		slotPrefab = (GameObject)Resources.Load("Prefabs/Misc/InvSlot");
		// Transform.Find returns null on a missing name, so renaming any HUD object on this path
		// makes Awake throw here.
		invPanel = GameObject.Find("HUD").transform.Find("HUDCanvas").Find("InventoryGUI").Find("InvPanel").gameObject;
		marker = invPanel.transform.Find("SelectionMarker").gameObject;
		itemText = invPanel.transform.Find("ItemText").GetComponent<Text>();
		itemHelpText = invPanel.transform.Find ("ItemHelp").GetComponent<Text>();
		
		invPanel2 = GameObject.Find("HUD").transform.Find("HUDCanvas").Find("InventoryGUI").Find("InvPanel2").gameObject;
		// The grid panel starts hidden; InvVisible reports its active state.
		invPanel2.SetActive(false);

		invLog = invPanel.transform.Find ("InvLog").GetComponent<InvLog>();


		itemCursor = ItemCursor.GetRef();
		itemCursor.transform.SetParent(GameObject.Find("HUD").transform.Find("HUDCanvas"));

		playerAudio = GetComponent<AudioSource>();

		// Runs last because it needs invContainer, both panels and slotPrefab assigned above.
		CreateGUILayout();
	}
	
	public static Inventory GetRef(){
		if(reference == null){
			reference = FindObjectOfType<Inventory>();
		}
		return reference;
	}

	// Start is called before the first frame update
	void Start () {
		// Draws slot contents once, after every object's Awake has run.
		UpdateInvSlots();
	}


	public int GetSelectedSlot(){
		return selectedSlot;
	}
	
	// Update is called once per frame
	void Update () {
	
		float xAxis = Input.GetAxisRaw("Horizontal");
		float zAxis = Input.GetAxisRaw("Vertical");

		// Right mouse button cancels a drag in progress.
		if(Input.GetMouseButtonDown(1) && dragSource != null){
			StopDrag();
		}

		// Any movement input while an external container is open closes it and also hides the
		// grid.
		if(interactContainer != null){
			if(xAxis != 0 || zAxis != 0){
				DeactivateCurrentContainer();
				SetVisible(false);
			}


		}
	}

	public bool GUIVisible(){
		// True only while an external container is open, whatever the panels show.
		return (interactContainer != null);
	}

	public bool InvVisible(){
		return invPanel2.activeSelf;
	}


	/// <summary>
	/// Showing the grid locks the player into cursor mode; hiding it restores control only if no
	/// external container is still open.
	/// </summary>
	public void SetVisible(bool v){
		invPanel2.SetActive(v);
		if(v){
			pControls.SetCursorMode(true);
			pControls.SetActionsEnabled(false);
			pControls.SetMovementEnabled(false);
		}else if(!GUIVisible()){
			//only close if both invContainer and regular container closed!
			StopDrag();
			pControls.SetCursorMode(false);
			pControls.SetActionsEnabled(true);
			pControls.SetMovementEnabled(true);
		}
	}

	public void SetGUIVisible(bool b){
		invPanel.SetActive(b);
		if(!b){
			itemCursor.HideIcons();

		}
	}

	void UpdateItemText(){
		GameObject item = GetSelectedItem();
		if(item != null){
			Item itemComponent = item.GetComponent<Item>();
			itemText.text = itemComponent.itemInvName;

			string helpText = "Drop [Q]\r\n";
			// Only the first matching action is listed, so an item both edible and throwable shows
			// only "Eat".
			if(itemComponent.isEdible){
				helpText += "Eat [RMB]";
			}else if(itemComponent.isUsable){
				helpText += "Use [RMB]";
			}else if(itemComponent.isThrowable){
				helpText += "Throw [RMB]";
			}
			itemHelpText.text = helpText;


		}else{
			itemText.text = string.Empty;
			itemHelpText.text = string.Empty;
		}
	}

	public void StopDrag(){
		itemCursor.HideIcons();
		dragSource = null;
		dragSourceIndex=-1;
	}


	/// <summary>
	/// Ignored while a menu is open or when neither the grid nor an external container is shown. A
	/// right click (clickType 1) on the player's own container drops the item with Left Ctrl held,
	/// else consumes it; any other click either starts a drag or completes one into (sourceCont,
	/// index).
	/// </summary>
	public void DoInvAction(Container sourceCont, int index, int clickType){
		if(GUIControls.GetRef().MenuActive() || (!GUIVisible() && !InvVisible())){
			return;
		}

		GameObject item = sourceCont.GetItemAt(index);
		if(clickType == 1 && sourceCont == invContainer){ //right button

			if(Input.GetKey(KeyCode.LeftControl)){
				DropItem(index);
			}else{
				pControls.ConsumeItem(index);
			}


		}else{

			if(dragSource == null){


				if(item == null){
					//if can't get item, do nothing!
					return;
				}
				bool multi = false;


				// Without Left Shift, a stack of more than one is moved whole; with Shift held,
				// one item moves.
				if(!Input.GetKey(KeyCode.LeftShift) && sourceCont.GetItemsAt(index).Count > 1){
					multi = true;
				}

				dragSource = sourceCont;
				dragSourceIndex=index;
				multiDrag = multi;

				Item itemComponent = item.GetComponent<Item>();
				Sprite itemIconSprite = itemComponent.GetIconSprite();

				ItemCursor itemCursorComp = itemCursor.GetComponent<ItemCursor>();
				itemCursorComp.SetDisplay(itemIconSprite, multiDrag);

				return;
			}


			// One pass for a single move, one per stacked item for a stack move. Example: a stack
			// of 5 gives 5 passes, each taking the item at the source index; if the target refuses
			// an item it stays in the source and the loop keeps trying.
			int loops = 1;

			if(multiDrag){
				loops = dragSource.GetItemsAt(dragSourceIndex).Count;
			}
			if(loops > 0){
				playerAudio.PlayOneShot(invSound1);
			}



			for(;loops>0;loops--){
				GameObject sourceItem = dragSource.GetItemAt(dragSourceIndex);
				if(sourceItem != null){
					bool success = sourceCont.AddItemAt(index, sourceItem);
					if(success){
						dragSource.RemoveItemAt(dragSourceIndex);
						// Reparenting keeps the item's transform under the container that now
						// holds it.
						sourceItem.transform.SetParent(sourceCont.transform);
					}


				}
			}

			// The drag ends even if no item could be moved.
			StopDrag();
		}

		// Refreshes the player's held item after every action not ignored above.
		pControls.ActivateItem();
	}

	public void ActivateContainer(ContainerInteractable c){
		interactContainer = c;
		SetVisible(true);
	}

	public void DeactivateContainer(ContainerInteractable c){
		// Only the currently open container can close itself, so a late call from another one has
		// no effect.
		if(interactContainer == c){
			DeactivateCurrentContainer();
		}
	}

	public void DeactivateCurrentContainer(){
		if(interactContainer == null){
			return;
		}
		itemCursor.HideIcons();
		interactContainer.Deactivate();
		interactContainer = null;
		// If the grid is still open, the player stays locked in cursor mode.
		if(!InvVisible()){
			pControls.SetMovementEnabled(true);
			pControls.SetActionsEnabled(true);
			StopDrag();
			PlayerControls.GetRef().SetCursorMode(false);
		}
	}


	/// <summary>
	/// Hotbar slot i is placed at y = -(30+5)*i - 5, e.g. slot 2 at -75, with indices 0-8. Grid
	/// slots continue at indices 9-20; row 1, column 2 sits at x = 40*2+5 = 85, y = -(40+5) = -45.
	/// </summary>
	void CreateGUILayout(){
		int nextIndex = 0;

		for(int i=0; i<9; i++){
			GameObject icon = Instantiate(slotPrefab);
			RectTransform r = icon.GetComponent<RectTransform>();
			
			icon.transform.SetParent(invPanel.transform, false);
			r.localPosition = new Vector3(padding, -(invSlotSize + padding)*i - padding,0);
			r.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, invSlotSize);
			r.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, invSlotSize);
			
			ContainerSlot slot = icon.GetComponent<ContainerSlot>();
			slot.Setup(invContainer, nextIndex, 0);
			invSlots.Add (icon);
			nextIndex++;
		}


		int numRows = 4;
		int numCols = 3;
		int slotSize = 40;

		float x = 0;
		float y = 0;

		for(int i=0; i< numRows; i++){
			y = -(slotSize * i + padding);
			for(int g = 0; g < numCols;g++){
				x = (slotSize * g + padding);
				GameObject icon = Instantiate(slotPrefab);
				RectTransform r = icon.GetComponent<RectTransform>();
				
				icon.transform.SetParent(invPanel2.transform, false);
				r.localPosition = new Vector3(x, y,0);
				r.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, slotSize);
				r.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, slotSize);
				
				ContainerSlot slot = icon.GetComponent<ContainerSlot>();

				slot.Setup(invContainer, nextIndex, 0);

				invSlots.Add (icon);
				nextIndex++;
			}
		}


	}
	public void UpdateActiveSlot(){
		UpdateSlot(selectedSlot);
		UpdateItemText();
	}

	void UpdateSlot(int i){
		ContainerSlot slot = invSlots[i].GetComponent<ContainerSlot>();
		bool active = false;
		// Only hotbar slots (indices 0-8) are flagged active.
		if(i < 9){
			active = true;
		}
		List<GameObject> items = invContainer.GetItemsAt(i);
		slot.UpdateSlot(items, i, active);
	}

	void UpdateInvSlots(){
		for(int i=0; i<slotCount; i++){

			UpdateSlot(i);
		}

		UpdateItemText();
	}

	public void SelectItem(int num){
		selectedSlot = num;

		
		RectTransform r = marker.GetComponent<RectTransform>();
		Vector3 v = r.localPosition;
		// Marker step of 35 matches the hotbar pitch of slot size 30 plus padding 5.
		v.y = -35*num;
		r.localPosition = v;

		UpdateItemText();
	}

	public void RemoveSelectedItem(){
		RemoveItemAt(selectedSlot);

		pControls.ActivateItem();
	}

	public GameObject RemoveItem(GameObject itemGO){
		return invContainer.RemoveItem(itemGO);

	}

	public void DropSelectedItem(){
		DropItem(selectedSlot);
	}

	public void DropItem(int index){
		if(GUIControls.GetRef().MenuActive()){
			return;
		}

		GameObject item = GetItemAt(index);
		if(item != null){
			// Drop point is 2 units up plus a random offset within a unit sphere, and the item is
			// then placed 2 units further forward.
			Vector3 dropPos = transform.position + transform.up*2 + Random.insideUnitSphere;
			Vector3 throwPos = dropPos + transform.forward * 2;


			// Removed from the container before being repositioned and activated in the world.
			RemoveItemAt(index);
			item.transform.localPosition = Vector3.zero;
			item.transform.position = throwPos;
			item.transform.rotation = Quaternion.LookRotation(transform.forward);
			
			Item itemCMP = item.GetComponent<Item>();
			itemCMP.Activate();
			playerAudio.PlayOneShot(invSound1);
			pControls.ActivateItem();
			playerAudio.PlayOneShot(invSound1);
		}
	}


	public GameObject GetSelectedItem(){
		return invContainer.GetItemAt(selectedSlot);
	}

	public int GetItemCount(string name){
		return invContainer.GetItemCount(name);
    }


    public void RemoveAndDestroyItems(string name, int amount){
        invContainer.RemoveAndDestroyItems(name, amount);
    }

	public GameObject GetItemAt(int index){
		return invContainer.GetItemAt(index);
	}

	public List<GameObject> GetItemsAt(int index){
		return invContainer.GetItemsAt(index);
	}

	public bool AddItem(GameObject newItemGO){

		// Logs the pickup only when the container accepted the item.
		bool itemAdded = invContainer.AddItem(newItemGO);

		if(itemAdded){
			string itemInvName = newItemGO.GetComponent<Item>().itemInvName;
			invLog.LogAdd(itemInvName);
		}

		return itemAdded;
	}

	public bool AddItemAt(int index, GameObject newItemGO){
		bool itemAdded = invContainer.AddItemAt(index, newItemGO);

		if(itemAdded){
			string itemInvName = newItemGO.GetComponent<Item>().itemInvName;
			invLog.LogAdd(itemInvName);
		}

		return itemAdded;

	}

	public bool CanAdd(string name){
		return invContainer.CanAdd(name);
	}

	public GameObject RemoveItemAt(int index){
		return invContainer.RemoveItemAt(index);
	}

	public int GetSlotCount(){
		return slotCount;
	}

	public bool HasTool(){
		//this need updating if add more tools!
		bool hasTool = GetItemCount("StoneAxe") > 0 || GetItemCount ("StoneHammer") > 0
			|| GetItemCount ("CopperHammer") > 0 || GetItemCount ("CopperAxe") > 0 || GetItemCount("IronHammer") >0 
				|| GetItemCount ("IronAxe") > 0;
		return hasTool;
	}

	public int GetItemCountAt(int index){
		return invContainer.GetItemCountAt(index);
	}

	/// <summary>
	/// Ignores type and index and redraws every slot and the item text.
	/// </summary>
	public void ContainerEvent(int type, int index) {
		UpdateInvSlots();
	}
}
