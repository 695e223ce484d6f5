/*
 * A water collector or source the player can drink from or use to fill an empty bottle. Once
 * collecting has started it gains water once a second from rain, when it can see the sky, and from
 * optional auto-fill, and it catches up on skipped time through the TimeWarper callback. Each use
 * costs 40 units, and a child transform's height follows the fill between minPos and maxPos. Only
 * the fill amount is saved.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterInteractable : Interactable, TimeWarper, Saveable
{
	bool hasSkySight;

	public bool fillByRain = true;

	public bool autoFill;
	/// <summary>
	/// Fill units per second, applied on each one-second tick in Update and per skipped second in
	/// TimeWarp.
	/// </summary>
	const float autoFillSpeed = 0.05f;

	public Transform waterLevel;

	public float minPos;
	public float maxPos;

	/// <summary>
	/// Height span used to map fill to the water surface position.
	/// </summary>
	float deltaPos;

	bool collectStarted;

	float fill;


	float nextFillUpdate;

	public AudioClip collectSound;
	public AudioClip fillSound;

	public int maxFill = 100;
	public float waterBonus = 10;
	public float fatigueMalus = 1.0f;
	public string drinkText;

	public bool fillSource;


	GameObject waterBottlePrefab;

	void Awake ()
	{
		Init ();

		Vector3 waterpos = waterLevel.localPosition;
		waterpos.y = minPos;
		waterLevel.localPosition = waterpos;

		deltaPos = maxPos - minPos;
		World.GetRef ().RegisterWarper (this);

		// The water surface stays hidden until StartCollecting.
		waterLevel.gameObject.SetActive (false);

		waterBottlePrefab = Resources.Load ("Prefabs/Items/BottleWater") as GameObject; 

	}

	void Start ()
	{
		// Starts unusable until fill passes 40; sky sight is computed only once, here.
		SetInteractable (false);
		hasSkySight = SurfaceUtil.HasSkySight (transform);
	}

	void Update ()
	{
		if (interactable) {
			UpdateGlow ();
		}

		// Filling is stepped once per second of game time, and only after collecting has started.
		if (collectStarted && Time.time > nextFillUpdate) {
			nextFillUpdate = Time.time + 1.0f;

			// Use is enabled again only above 40, checked before this tick's water is added.
			if (fill > 40) {
				SetInteractable (true);
			}

			if (fillByRain && WeatherController.GetRef ().raining && hasSkySight) {
				float intensity = WeatherController.GetRef ().rainIntensity;
				// At rain intensity 1 this adds 0.5 per tick, so an empty collector passes 40
				// after about 81 ticks.
				float drop = 0.5f * intensity;
				AddWater (drop);
				UpdateWaterLevel ();
			}
			if (autoFill) {
				float drop = autoFillSpeed;
				AddWater (drop);
				UpdateWaterLevel ();
			}
		}
	}

	public bool CollectStarted ()
	{		
		return collectStarted;
	}

	public void StartCollecting ()
	{
		collectStarted = true;
		waterLevel.gameObject.SetActive (true);
	}

	public void Deactivate ()
	{
		interactable = false; 
		waterLevel.gameObject.SetActive (false); 
		enabled = false;
	}

	public void SetFill (float f)
	{
		fill = f;
		UpdateWaterLevel ();
	}

	public float GetFill ()
	{
		return fill;
	}

	private void AddWater (float w)
	{
		fill += w;
		// The clamp caps fill at maxFill and keeps it from going negative here.
		fill = Mathf.Clamp (fill, 0, maxFill);
	}

	void UpdateWaterLevel ()
	{
		if (waterLevel == null) {
			return;
		}
		Vector3 waterpos = waterLevel.localPosition;
		// Example: minPos 0, maxPos 2, maxFill 100 and fill 25 gives y = 0.5.
		waterpos.y = minPos + deltaPos * fill / maxFill;
		waterLevel.localPosition = waterpos;

	}

	#region TimeWarper implementation

	public void TimeWarp (int sec)
	{
		if (!collectStarted) {
			return;
		}
		// Skipped seconds add 0.02 each with sky sight, 30% more if it is raining now, plus
		// auto-fill; e.g. 3600 s with sky sight in rain gives 72 * 1.3 = 93.6 before the clamp.
		float drop = fillByRain && hasSkySight ? sec * 0.02f : 0;
		if (fillByRain && WeatherController.GetRef ().raining) {
			drop*=1.3f;
		}
		if (autoFill) {
			drop += sec * autoFillSpeed;
		}
		AddWater (drop);
		UpdateWaterLevel ();
	}

	#endregion



	#region Interactable implementation

	public override string GetActionDesc ()
	{
		switch (currentAction) {
		case 0:
			return "Drinking water";
				
		case 1:
			return "Filling bottle";
				
		}

		return base.GetActionDesc ();
	}

	/// <summary>
	/// Filling a bottle needs fillSource and a selected item named BottleEmpty; anything else means
	/// drinking.
	/// </summary>
	protected override int GetActionType (GameObject user)
	{
		Inventory inv = user.GetComponent<Inventory> ();
		GameObject selectedGO = inv.GetSelectedItem ();

		if (fillSource && selectedGO != null) {
			Item it = selectedGO.GetComponent<Item> ();
			if (it.itemName.Equals ("BottleEmpty")) {
				return 1;
			}


		}



		return 0;
	}

	public override void DoHighlight (GameObject user)
	{
		base.DoHighlight (user);

		switch (GetActionType (user)) {
		case 0:
			tooltipTextMesh.text = "Drink water";
			break;
		case 1:
			tooltipTextMesh.text = "Fill bottle";
			break;
		}
	}

	public override bool StartAction (GameObject user)
	{
		// The action is fixed at start, so FinishAction applies the choice made when the
		// interaction began.
		currentAction = GetActionType (user);

		return interactable;		
	}

	public override void FinishAction (GameObject user)
	{
		if (!interactable) {
			return;
		}
		if (currentAction == 0) {

			PlayerActor playerActor = user.GetComponent<PlayerActor> ();
			playerActor.AddWater (waterBonus);
			playerActor.AddFatigue (fatigueMalus);
			StatusTextDisplay.GetRef ().DisplayText (drinkText);
			user.GetComponent<AudioSource> ().PlayOneShot (collectSound);
		} else if (currentAction == 1) {
			Inventory inv = user.GetComponent<Inventory> ();
			GameObject waterBottle = Instantiate (waterBottlePrefab, user.transform.position, Quaternion.identity);
			// If the inventory cannot take the full bottle, it is destroyed and the empty one is
			// kept.
			bool success = inv.AddItem (waterBottle);
			if (!success) {
				Destroy (waterBottle);
				InfoTextDisplay.GetRef ().DisplayText ("Inventory is full!");
				return;
			}
			user.GetComponent<AudioSource> ().PlayOneShot (fillSound);
			// The empty bottle is destroyed and its slot cleared only after the full bottle has
			// been added.
			Destroy (inv.GetSelectedItem ());
			inv.RemoveSelectedItem ();
			user.GetComponent<PlayerControls> ().ActivateItem ();

		}

		// Both actions cost 40 units and make the object unusable once fewer than 40 remain, until
		// Update sees more than 40 again.
		fill -= 40;
		if (fill < 40) {
			SetInteractable (false);
		}
		UpdateWaterLevel ();
	}

	#endregion


	#region Saveable implementation

	public System.Collections.Generic.Dictionary<string, object> GetSaveableProps ()
	{
		Dictionary<string, object> prop = new Dictionary<string, object> ();
		prop.Add ("waterfill", GetFill ());
		return prop;
	}

	public void SetSavedProps (System.Collections.Generic.Dictionary<string, object> props)
	{
		// Loading updates the water surface through SetFill but leaves interactability to Update.
		SetFill ((float)props ["waterfill"]);
	}

	#endregion
}
