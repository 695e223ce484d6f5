/*
 * Couples a one-slot container to the sibling ResourceUser: it registers as that user's fuel
 * provider and listener, accepts only items the user counts as its resource, and hands them over
 * one at a time as fuel. It builds its own container GUI under the HUD, shows the remaining
 * resource fraction on a slider while that GUI is visible, and spawns an output object when
 * burning stops with the store empty.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ResourceUserStation : ContainerInteractable, ContainerChecker, ResUserFuelProvider
{
	public GameObject outputObject;
	ResourceUser resUser;
	Slider fuelSlider;

	void  Awake ()
	{
		Init ();
	}

	/// <summary>
	/// InitContainer reads resUser and the FuelSlider lookup reads containerGUI, so resUser is
	/// fetched first and the slider lookup comes last.
	/// </summary>
	protected override void Init ()
	{		
		resUser = GetComponent<ResourceUser> ();
		resUser.AddListener (gameObject);
		resUser.SetFuelProvider (this);
		base.Init ();
		GameObject slidGO = containerGUI.transform.Find ("FuelSlider").gameObject;
		fuelSlider = slidGO.GetComponent<Slider> ();

	}

	protected override void InitContainer ()
	{
		container.SetChecker (this);

		GameObject containerGUIprefab = Resources.Load ("Prefabs/Misc/ContainerGUI") as GameObject;
		GameObject hud = GameObject.Find ("HUD").transform.Find ("HUDCanvas").Find ("InventoryGUI").gameObject;
		GameObject contGUIGO = GameObject.Instantiate (containerGUIprefab, Vector3.zero, Quaternion.identity);
		contGUIGO.transform.SetParent (hud.transform, false);
		// The offset is applied in the parent's space, since parenting used worldPositionStays
		// false.
		contGUIGO.transform.localPosition = new Vector3 (260.0f, -100.0f, 0.0f);
		containerGUI = contGUIGO.GetComponent<ContainerGUI> ();
		containerGUI.Setup (ContainerGUI.CONTAINER_TYPE_RESUSER, 1, 1, description, container);
		containerGUI.RegisterResUser (resUser);
	}

	void Update ()
	{
		DoUpdate ();
		if (containerGUI.gameObject.activeSelf) {
			// Shows the fraction left, e.g. 125 of 250 gives 0.5; the update is skipped while the
			// GUI is hidden.
			fuelSlider.value = resUser.GetResources () / resUser.maxResources;
		}
	}

	#region ResUserFuelProvider implementation

	public bool HasFuel ()
	{		
		// Only slot 0 is consulted, matching the 1 by 1 GUI set up in InitContainer.
		List<GameObject> items = container.GetItemsAt (0);
		return items.Count > 0;
	}

	public void UseFuel ()
	{
		List<GameObject> items = container.GetItemsAt (0);
		if (items.Count > 0) {
			// The removed item is destroyed, so each call consumes one item.
			GameObject removed = container.RemoveItemAt (0);
			Destroy (removed);
		}
	}

	#endregion

	#region ContainerChecker implementation

	public bool CanAdd (GameObject newItemGO, int index)
	{
		Item refItem = newItemGO.GetComponent<Item> ();
		if (resUser.IsResource (refItem)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Arrives through SendMessage from ResourceUser.FireEvent; output spawns only when the store
	/// is below one unit, not when burning is stopped with resources left.
	/// </summary>
	public void ResourceUserEnd ()
	{
		if(outputObject != null && resUser.GetResources()<1.0f)
		{
			Instantiate(outputObject, transform.position, Quaternion.identity);
		}
	}
	#endregion
}
