using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/*
 * Base class for the in-game GUI that represents a container.
 * It must be subclassed to define the visual element of the GUI.
 */
public class ContainerGUI : MonoBehaviour, ContainerListener {

	//the different general types of gui container
	// more can be added if necessary (furnace or some special machine)
	public const int CONTAINER_TYPE_DEFAULT = 0;
	public const int CONTAINER_TYPE_CRAFTSTATION = 1;
	public const int CONTAINER_TYPE_RESUSER = 2;
	public const int CONTAINER_TYPE_ALTAR = 3;
	public const int CONTAINER_TYPE_ITEMGEN = 4;
	
	//the type of container this gui will interact with
	private int type;

	//gui
	private GameObject contentsGO;
	private GameObject craftSliderGO;
	private Slider craftSlider;
	private GameObject fuelSliderGO;
	private Slider fuelSlider;
	private Text containerDesc;
	private GameObject craftButton;
	public Sprite emtpySprite;
	
	//textures
	private GameObject slotPrefab;
	
	//layout
	protected const float contSlotSize = 40;
	protected const float padding = 5;
	
	
	//cont reference
	private Container container;
	private ResourceUser resUser;
	
	//slots
	private List<GameObject> contSlots = new List<GameObject>();
	
	//init state
	private bool initialized;
	
	// Use this for initialization
	void Awake () {
		//get gui components
		Init();
	}
	
	// Use this for initialization
	void Start () {
		// Draws the contents once at start; later redraws come from ContainerEvent.
		UpdateContainerSlots();
	}
	
	/*
	 * Init all core GUI components
	 */
	private void Init() {
		
		// Init is reached from both Awake and Setup. The flag makes the second call a no-op, so
		// child lookups and the hiding of the sliders and button happen only once.
		if (initialized) {
			return;
		}
		
		//load slot prefab
		slotPrefab = (GameObject)Resources.Load("Prefabs/Misc/InvSlot");
		
		//get child gui components
		contentsGO = transform.Find("Contents").gameObject;
		// The craft and fuel sliders start hidden. Only layouts that pass sliderVisible to
		// SetGUIParams show them again.
		craftSliderGO = transform.Find("CraftSlider").gameObject;
		craftSlider = craftSliderGO.GetComponent<Slider>();
		craftSliderGO.SetActive(false);
		
		fuelSliderGO = transform.Find("FuelSlider").gameObject;
		fuelSlider = fuelSliderGO.GetComponent<Slider>();
		fuelSliderGO.SetActive(false);
		
		craftButton = transform.Find("CraftButton").gameObject;
		craftButton.SetActive(false);
		
		//all is ready
		initialized = true;
	}
	
	
	/*
	 * Setup this gui to appear as the given container type.
	 * Listen to updates to the container
	 */
	public void Setup(int type, int rows, int cols, string desc, Container cont) {
		
		// Setup does not depend on Awake having already run. Calling Init here covers that case,
		// and it does nothing if Init has already run.
		Init();
		
		//set the container
		this.container = cont;
		
		//listen for updates
		this.container.RegisterListener(this);
		
		//set the type
		this.type = type;
		
		//container slots are added into the contents game object
		//which is located under the main container gui object.  
		//the slot object instances store the reference and slot number
		//to the registered container, where they are created.
		contSlots = new List<GameObject>();

		// Slot indices follow creation order inside each layout. A type value not listed here
		// creates no slots and leaves contSlots empty.
		switch(type) {
		case CONTAINER_TYPE_DEFAULT:
			CreateContainerLayoutDefault(rows, cols, desc);
			break;
		// The craft station creates its slots in the order output (0), fuel (1), input (2).
		// RegisterResUser relies on the fuel slot being index 1.
		case CONTAINER_TYPE_CRAFTSTATION:
			CreateContainerLayoutCS(desc);
			craftButton.SetActive(true);
			break;
		case CONTAINER_TYPE_RESUSER:
			CreateContainerLayoutResUser(desc);
			craftButton.SetActive(true);
			break;
		case CONTAINER_TYPE_ALTAR:
			CreateContainerLayoutAltar(desc);
			break;
		case CONTAINER_TYPE_ITEMGEN:
			CreateContainerLayoutItemGen(desc);
			break;
		}
	
	}
	
	/*
	 * Register the given resource user and configure
	 * the gui appropriately
	 */
	public void RegisterResUser(ResourceUser ru) {
		resUser = ru;
		int index = 0;
		// The resource icon goes on the fuel slot: index 1 for a craft station, index 0 for the
		// single-slot layouts. If Setup has created no slots yet, this index is out of range.
		if (type == CONTAINER_TYPE_CRAFTSTATION) {
			index = 1;
		}
		ContainerSlot cs = contSlots[index].GetComponent<ContainerSlot>();
		cs.SetBackgroundSprite(resUser.resourceItem.GetIconSprite());
	}
	
	public void SetResourceIcon(Sprite s) {
	}
	
	public void StartResUser() {
		resUser.Activate();
	}
	
	/*
	 * Layout Helpers.  Create the layout for each container type
	 */
	private void CreateContainerLayoutDefault(int rows, int cols, string desc) {
		
		float px = 0;
		float py = 0;
		int invCount = 0;
		
		for (int cy = 0; cy < rows; cy++) {
			
			// Rows grow downward, so y is negative. Row 2 gives -(40*2+5) = -85, and column 3
			// gives x = 40*3+5 = 125.
			py = -(contSlotSize*cy + padding);
			
			for (int cx = 0; cx < cols; cx++) {
				
				px = contSlotSize*cx + padding;
				
				//create slot game object
				GameObject newSlot = Instantiate(slotPrefab);
				
				//add the slot into the container
				AddSlot(newSlot, px, py, invCount, ContainerSlot.SLOT_STYLE_DEFAULT);
				
				//next index
				invCount++;
			}
		}

		//calc gui w/h
		float conWidth = (cols * contSlotSize) + (2 * padding);
		// For 2 rows by 3 columns the panel is 3*40+10 = 130 wide and 2*40+10+30 = 120 high.
		float conHeight = (rows * contSlotSize) + (2 * padding) + 30;
		
		//set the size of the gui.  also set the container desc
		SetGUIParams(conWidth, conHeight, desc, false);
		
	}
	
	private void CreateContainerLayoutCS(string desc) {
		
		float px = 0;
		float py = 0;
		int invCount = 0;
		
		//------------result - top right
		px = contSlotSize*2;
		// The output slot is at x = 80, the fuel slot at (50, -45) and the input slot at x = 20.
		// The panel is 3*40+20 = 140 by 160.
		py = -padding;
		
		//create slot game object for the output
		GameObject outSlot = Instantiate(slotPrefab);
		
		//add the slot into the container
		AddSlot(outSlot, px, py, invCount, ContainerSlot.SLOT_STYLE_OUTPUT);
		
		//next index
		invCount++;
		
		//-------------fuel - bottom middle
		px = contSlotSize*1+padding*2;
		py = -(contSlotSize + padding);
		
		//create slot game object for the fuel
		GameObject fuelSlot = Instantiate(slotPrefab);
		
		//add the slot into the container
		AddSlot(fuelSlot, px, py, invCount, ContainerSlot.SLOT_STYLE_FUEL);
		
		//next index
		invCount++;

		//-------------in progress - top left
		px = padding*4;
		py = -padding;
		
		//create slot game object for the input
		GameObject inSlot = Instantiate(slotPrefab);
		
		//add the slot into the container
		AddSlot(inSlot, px, py, invCount, ContainerSlot.SLOT_STYLE_DEFAULT);
		
		//next index
		invCount++;
		
		//calc w/h
		float conWidth = contSlotSize*3+padding*4;
		float conHeight = contSlotSize*4;
		
		//set the size of the gui.  also set the container desc
		SetGUIParams(conWidth, conHeight, desc, true);
		
	}
	
	private void CreateContainerLayoutResUser(string desc) {
		
		float px = 0;
		float py = 0;
		
		//--------- RESOURCE
		px = padding;
		py = -padding;
		
		GameObject resSlot = Instantiate(slotPrefab);
		
		//add the slot into the container
		AddSlot(resSlot, px, py, 0, ContainerSlot.SLOT_STYLE_FUEL);

		
		//calc w/h
		float conWidth = contSlotSize*2+padding*6;
		float conHeight = contSlotSize*3;
		
		//set the size of the gui.  also set the container desc
		SetGUIParams(conWidth, conHeight, desc, true);
		
	}
	
	private void CreateContainerLayoutAltar(string desc) {
		
		float conSize = 100;
		float conHeight = 120;
		
		//--------- cont
		float padding = 30;
		
		float px = padding;
		float py = -5;
		
		GameObject resSlot = Instantiate(slotPrefab);
		
		//add the slot into the container
		AddSlot(resSlot, px, py, 0, ContainerSlot.SLOT_STYLE_FUEL);

		//set the size of the gui.  also set the container desc
		SetGUIParams(conSize, conHeight, desc, false);
		
	}
	
	/// <summary>
	/// Same geometry as the altar layout, but the slot uses the output style.
	/// </summary>
	private void CreateContainerLayoutItemGen(string desc) {
		
		float conSize = 100;
		float conHeight = 120;
		
		//--------- cont
		float padding = 30;
		
		float px = padding;
		float py = -5;
		
		GameObject resSlot = Instantiate(slotPrefab);
		
		//add the slot into the container
		AddSlot(resSlot, px, py, 0, ContainerSlot.SLOT_STYLE_OUTPUT);

		//set the size of the gui.  also set the container desc
		SetGUIParams(conSize, conHeight, desc, false);
		
	}
	
	private void AddSlot(GameObject newSlot, float x, float y, int index, int slotStyle) {
		
		RectTransform rt = newSlot.GetComponent<RectTransform>();
		// Passing false keeps the prefab's local values, so the position set next is measured in
		// Contents space.
		newSlot.transform.SetParent(contentsGO.transform, false);
		rt.localPosition = new Vector3(x, y, 0);
		rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contSlotSize);
		rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contSlotSize);
		ContainerSlot cs = newSlot.GetComponent<ContainerSlot>();
		// This needs the container field already assigned. Setup assigns it before any layout
		// method runs.
		cs.Setup(container, index, slotStyle);
		// A slot's position in the list equals its container index, and UpdateContainerSlots
		// depends on that.
		contSlots.Add(newSlot);
	}
	
	private void SetGUIParams(float width, float height, string desc, bool sliderVisible) {
		
		//set the overall gui size
		RectTransform rt = gameObject.GetComponent<RectTransform>();
		rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		
		//set the container descr
		containerDesc = transform.Find("ContainerDesc").GetComponent<Text>();
		RectTransform descRT = containerDesc.gameObject.GetComponent<RectTransform>();
		descRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		containerDesc.text = desc;
		
		//set the slider widths
		RectTransform sliderRT = craftSlider.GetComponent<RectTransform>();
		sliderRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		sliderRT = fuelSlider.GetComponent<RectTransform>();
		sliderRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		
		// This only switches the sliders on. Hiding them is left to Init.
		if (sliderVisible) {
			craftSliderGO.SetActive(true);
			fuelSliderGO.SetActive(true);
		}
		
	}



	/*
	 * Container update
	 */
	void UpdateContainerSlots() {
		// The loop counter is used both as the list position and as the container index.
		for(int sn = 0; sn < contSlots.Count; sn++) {

			GameObject slotG = contSlots[sn];
			if (slotG == null) {
				Debug.Log("slot destroyed while update!");
				return;
			}
			UpdateSlot(slotG, sn);
		}
	}
	
	void UpdateContainerSlotsCS() {
		
		for(int sn = 0; sn < contSlots.Count; sn++) {

			GameObject slotG = contSlots[sn];
			if (slotG == null) {
				Debug.Log("slot destroyed while update!");
				return;
			}
			UpdateSlot(slotG, sn);
		}
	}
	
	/*
	 * Core update of container slot visual state and contents
	 */
	void UpdateSlot(GameObject slotG, int index) {
		
		ContainerSlot cs = slotG.GetComponent<ContainerSlot>();
		List<GameObject> slotItems = container.GetItemsAt(index);
		cs.UpdateSlot(slotItems, index, false);
		
	}
	
    /// <summary>
    /// The event type and index are ignored; every slot is redrawn.
    /// </summary>
    public void ContainerEvent(int type, int index) {
		//update all the slots
		UpdateContainerSlots();
	}
	
}
