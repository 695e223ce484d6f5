/*
 * Lets the player craft items and place buildings from unlocked plans kept in the game state.
 * ShowGUI opens the crafting panel. CreateItem crafts at once by spending the recipe's resources.
 * CreateBuilding hides the panel and starts a placement mode in which Update raycasts each frame
 * to move a marker, and a left click calls Build. Both paths fill the shared craftingResTypes and
 * craftingResources arrays before FindAndRemoveResources checks and spends them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PlayerBuildControls : MonoBehaviour {
     
	/// <summary>
	/// Filled lazily by GetRef through FindObjectOfType on the first call, then reused.
	/// </summary>
	private static PlayerBuildControls reference;

	private Inventory inv;
	private PlayerControls pControls;
	private GameObject gui;
	private GameObject itemsPanel;
	private GameObject buildingsPanel;
	private Transform camParent;

	/// <summary>
	/// True only while the placement marker exists; Update does nothing unless it is set.
	/// </summary>
	private bool building;

	/// <summary>
	/// These two arrays pair by index and must be filled before FindAndRemoveResources reads them.
	/// </summary>
	private string[] craftingResTypes; //Types of resources of the item that is being crafted.
	private int[] craftingResources; //Required resources to craft/build item
	private GameObject itemPrefab; //Prefab of item that is being crafted.

	/// <summary>
	/// Non-null only between StartBuilding and StopBuilding or ShowGUI; Update uses it without a
	/// null check.
	/// </summary>
	private BuildingMarker marker;
	private Vector3 markerPosition;
	private Vector3 markerNormal;
	private AudioSource playerAudio;

	public AudioClip invalidSound;
	public AudioClip buildSound;
	public AudioClip craftItemSound;
	public AudioClip unlockPlanSound;

	private int layerMask;

	public static PlayerBuildControls GetRef() {
		if (reference == null) {
			reference = GameObject.FindObjectOfType<PlayerBuildControls> ();
		}
		return reference;
	}

	void Awake() {
		//Raycast hits all objects in these layers
		LayerMask defaultLayerMask = 1 << LayerMask.NameToLayer("Default");
		LayerMask waterLayerMask = 1 << LayerMask.NameToLayer ("Water");
		LayerMask groundLayerMask = 1 << LayerMask.NameToLayer ("Ground");
		layerMask = defaultLayerMask | waterLayerMask | groundLayerMask;

		// Passing true lets the search include inactive children, so the tooltip is found even
		// when the HUD part is hidden.
		gui = GameObject.Find ("HUD").GetComponentInChildren<BuildTooltip> (true).gameObject;
		itemsPanel = gui.transform.Find ("TabPaneItems").Find ("Panel").gameObject;
		buildingsPanel = gui.transform.Find ("TabPaneBuildings").Find ("Panel").gameObject;
		camParent = transform.Find ("CamParent");
		playerAudio = gameObject.GetComponent<AudioSource> ();

		inv = GetComponent<Inventory> ();
		pControls = GetComponent<PlayerControls> ();
	}
	
	void Start () {
		gui.SetActive (false);
	}

	/// <summary>
	/// Static, so it can seed the list without an instance; unlike AddPlan it checks for no
	/// existing entries and plays no sound.
	/// </summary>
	public static void AddInitialPlans() {
		ArrayList unlockedPlans = GameController.GetRef()
			.GetGameState().unlockedPlans;
		unlockedPlans.Add(0);
		unlockedPlans.Add(100);
		unlockedPlans.Add(140);
		unlockedPlans.Add(150);
		unlockedPlans.Add(40);
	}

	/// <summary>
	/// Only a plan's first use is recorded and triggers the refresh of available plans; later calls
	/// for the same type do nothing.
	/// </summary>
	public void AddUsedPlan(int type) {
		ArrayList usedPlans = GameController.GetRef().GetGameState().usedPlans;
		if(!usedPlans.Contains(type)) {
			usedPlans.Add (type);
			CraftPlanResource.UpdateAvailablePlans();
		}
	}

	/* Adds the crafting plan of the item type to the player's known plans
	 */
	public bool AddPlan(int type, bool sound) {
		ArrayList unlockedPlans = GameController.GetRef().GetGameState().unlockedPlans;
		// Returns true only when the plan is newly added; the sound flag controls both the audio
		// and the message.
		if(!unlockedPlans.Contains(type)) {
			unlockedPlans.Add (type);
			if(sound) {
				playerAudio.PlayOneShot (unlockPlanSound);
				InfoTextDisplay.GetRef().DisplayText("A new crafting plan was unlocked!");
			}
			return true;
		}
		return false;
	}
	
	/* Unlocks available items in the GUI based on the player's
	 * known crafting plans.
	 */
	private void UpdateGUI() {
		ArrayList unlockedPlans = GameController.GetRef().GetGameState().unlockedPlans;
		// Including inactive buttons updates both tab panels, even the one that is hidden.
		BuildBtn[] panelChildren = gui.GetComponentsInChildren<BuildBtn>(true);
		foreach(BuildBtn g in panelChildren) {
			int plan = g.craftPlanID;
			if(unlockedPlans.Contains(plan)) {
				g.SetState(true);
			} else {
				g.SetState(false);
			}
		}
	}

	public bool GUIVisible() {
		return gui.activeSelf;
	}

	public bool IsBuilding() {
		return building;
	}

	/// <summary>
	/// Opening the panel also cancels any placement in progress by destroying the marker, without
	/// spending resources.
	/// </summary>
	public void ShowGUI() {
		gui.SetActive (true);
		itemsPanel.SetActive (true);
		buildingsPanel.SetActive (false);
		UpdateGUI ();
		PlayerControls.GetRef ().SetCursorMode (true);
		pControls.SetMovementEnabled (false);
		pControls.SetActionsEnabled (false);
		building = false;
		if(marker != null) {
			Destroy(marker.gameObject);
		}
		marker = null;
	}

	/// <summary>
	/// Actions are left as they are; placement keeps them disabled and StopBuilding turns them back
	/// on.
	/// </summary>
	public void HideGUI() {
		gui.SetActive(false);
		PlayerControls.GetRef ().SetCursorMode (false);
		pControls.SetMovementEnabled (true);
	}
	
	public void CreateItem(int type) {
		ArrayList unlockedPlans = GameController.GetRef().GetGameState().unlockedPlans;
		if(unlockedPlans.Contains(type)) {
			StartItemCrafting(type);
		} else {
			playerAudio.PlayOneShot (invalidSound);
		}
	}

	/* Crafts an item if the player has the proper crafting plan and resources
	 * for the item.
	 */
	private void StartItemCrafting(int type) {
		craftingResTypes = CraftPlanResource.GetResTypes (type);
		craftingResources = CraftPlanResource.GetResNums (type);
		// The plan's name is appended to Prefabs/Items/ to find the prefab.
		itemPrefab = 
			(GameObject)Resources.Load ("Prefabs/Items/" + CraftPlanResource.GetName(type));

		if (FindAndRemoveResources ()) {

			GameObject newItem = 
				Instantiate(itemPrefab, transform.position, Quaternion.identity);
			Inventory inv = GetComponent<Inventory>();
			bool result = inv.AddItem(newItem);
			// When the inventory refuses the item, it goes into the world 2 units up and 2 units
			// in front of the player.
			if(!result) {
				Vector3 directlyInFront = transform.position + (Vector3.up) * 2
					+ transform.forward * 2;
				newItem.transform.parent = GameController.GetDynamicObjectParentRef();
				newItem.transform.position = directlyInFront;
			}
			playerAudio.PlayOneShot(craftItemSound);
			AddUsedPlan(type);
		} else {
			playerAudio.PlayOneShot (invalidSound);
			InfoTextDisplay.GetRef ().
				DisplayText("You don't have the resources to craft this item!");
		}
		// Runs whether crafting succeeded or not, so the buttons always reflect the current plans.
		UpdateGUI ();
		pControls.ActivateItem ();
	}
	
	/* Called by the GUI. This function
	 * activates the 3D building planning mode.
	 */
	public void CreateBuilding(int type) {
		bool hasTool = inv.HasTool ();
		ArrayList unlockedPlans = GameController.GetRef().GetGameState().unlockedPlans;
		// Both a tool and the plan are needed, but only a missing tool shows a message; a locked
		// plan only plays the invalid sound.
		if(hasTool && unlockedPlans.Contains(type)) {
			HideGUI ();
			StartBuilding(type);
		} else {
			playerAudio.PlayOneShot (invalidSound);
			if(!hasTool) {
				InfoTextDisplay.GetRef().DisplayText("You need a Tool to build!");
			}
		}
	}

	void Update() { 
		if(building) {
			bool valid = false;
			RaycastHit hitInfo;
			
			// The ray starts 3 units above the player and reaches 10 units. With a level camera,
			// forward (0,0,1) minus half of up gives (0,-0.5,1), about (0,-0.447,0.894) after
			// normalizing, which aims about 27 degrees down.
			Vector3 rayStart = transform.position + transform.up * 3;
			Vector3 rayDirection =
				(camParent.forward - Vector3.up/2).normalized;
			
			bool hit = Physics.Raycast (
				rayStart, rayDirection, out hitInfo, 10, layerMask);
			if(hit) {
				// The marker sits GetOffset above the hit point.
				markerPosition = new Vector3(hitInfo.point.x,
				                             hitInfo.point.y + marker.GetOffset(),
				                             hitInfo.point.z);
				markerNormal = hitInfo.normal;
				marker.transform.position = markerPosition;
				
				//"Look at the player" rotation
				Vector3 fromPlayerToMarker = marker.transform.position - transform.position;
				// The cross product of the surface normal and the player-to-marker line is an axis
				// lying in the surface. Turning the normal 90 degrees about it gives a forward
				// direction in the surface, so the marker stands on the surface and faces along
				// that line.
				Vector3 rotAxis = Vector3.Cross(markerNormal, fromPlayerToMarker);
				Vector3 fwdInSurfPlane =
					Quaternion.AngleAxis(90,rotAxis) * markerNormal;

				Quaternion newRotation = Quaternion.LookRotation(
					fwdInSurfPlane, markerNormal);
				marker.transform.rotation  = newRotation;

				if(marker.IsValidSpot(hitInfo)) {
					marker.SetMarkerColor(true);
					valid = true;
				} else {
					marker.SetMarkerColor(false);
					valid = false;
				}
			} else {
				// On a miss only the stored fields change; the marker keeps its last transform and
				// is shown as invalid.
				markerPosition = camParent.position + rayDirection * 10;
				markerNormal = Vector3.up;
				marker.SetMarkerColor(false);
				valid = false;
			}
			
			// A left click on an invalid spot cancels placement; a right click always cancels it.
			if(Input.GetMouseButtonDown(0)) {
				if(valid) {
					Build();
				} else {
					StopBuilding();
					playerAudio.PlayOneShot(invalidSound);
				}
			}
			
			if(Input.GetMouseButtonDown(1)) {
				StopBuilding();
			}
		}
	}
	
	private void StartBuilding(int type) {
		building = true;
		GameObject marker = null;

		string name = CraftPlanResource.GetName(type);
		GameObject prefab;
		// Types below 1000 load from Buildings and the rest from Vehicles, always the prefab whose
		// name ends in BM.
		if(type < 1000) {
			prefab = 
				(GameObject)Resources.Load ("Prefabs/Buildings/" + name + "BM");
		} else {
			prefab = 
				(GameObject)Resources.Load ("Prefabs/Vehicles/" + name + "BM");
		}

		// This local shadows the field, which is set from it further down.
		marker = Instantiate(prefab, transform.position, transform.rotation);

		string[] resTypes = CraftPlanResource.GetResTypes (type);
		// Placing charges only one unit of the plan's first resource type.
		craftingResTypes = new string[]{ resTypes[0] };
		craftingResources = new int[]{ 1 };

		this.marker = marker.GetComponent<BuildingMarker>();
		pControls.SetActionsEnabled (false);

	}
	
	private void Build() {
		
		// Placement spends the single resource set by StartBuilding.
		bool hasResources = FindAndRemoveResources();
		
		if(hasResources) {
			GameObject newConstruct = 
				Instantiate(marker.GetBuildingPrefab(),
				                                   marker.gameObject.transform.position, 
				                                   marker.gameObject.transform.rotation);
			ConstructionSite newSite = 
				newConstruct.GetComponent<ConstructionSite>();
			int[] toBeInstalled = newSite.GetResources();
			toBeInstalled[0] = 1; //Always require only one resource to build the blueprint.
			//The rest of the resources must be added manually to the construction site.
			newSite.SetResources(toBeInstalled);
			playerAudio.PlayOneShot (buildSound);
		} else {
			playerAudio.PlayOneShot(invalidSound);
		}
		// Runs on success and failure alike, so each valid click ends placement.
		StopBuilding();
	}
	
	private void StopBuilding() {
		pControls.SetActionsEnabled(true);
		building = false;
		// Assumes a marker exists, as it does whenever building is true.
		Destroy(marker.gameObject);
		marker = null;
	}
	
	/* This method checks if the player has enough resources to craft/build
	 * based on the required resources of the item or the given construction plan.
	 * If the player has the resources, the method will remove them
	 * from the inventory.
	 */
	private bool FindAndRemoveResources() {
		bool hasItems = true;
		// The check pass runs before any removal, so nothing is taken when any type is short. For
		// example, needing 3 and 2 while holding 5 and 1 fails on the second type and removes
		// nothing. With empty arrays the method returns true and removes nothing.
		for(int i = 0; i < craftingResources.Length; i++) { //Check if the player has the resources
			string resType = craftingResTypes[i];
			int resNum = craftingResources[i];
			int count = inv.GetItemCount(resType);
			if(count < resNum) {
				hasItems = false;
				break;
			}
		}
		
		if(hasItems) { //Delete the resources from the inventory
			for(int i = 0; i < craftingResources.Length; i++) {
				string resType = craftingResTypes[i];
				int resNum = craftingResources[i];
				inv.RemoveAndDestroyItems(resType, resNum);
			}
		}
		return hasItems;
	}
}
