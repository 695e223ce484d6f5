/*
 * Altar container that takes one resource item as fuel, then sleeps and rewards the player in
 * stages. Adding an accepted item starts the ResourceUser, closes the container and schedules the
 * next activation. When the ResourceUser reports its end, the altar spawns FX, applies the current
 * stage's effects and advances the stage. Update reopens the altar once activationTime passes, and
 * the stage also sets how bright its lights are. Stage and remaining sleep time are saved and
 * restored, and time warps shorten the wait.
 */
using UnityEngine;
using System.Collections.Generic;

public class AltarStation : ContainerInteractable, ContainerChecker, TimeWarper, Saveable, ResUserFuelProvider
{	
	
	GameObject activeFX;
	

	/// <summary>
	/// The altar is also this ResourceUser's fuel provider, reading container slot 0 through
	/// HasFuel and UseFuel.
	/// </summary>
	ResourceUser resUser;
	GameObject activateFXPrefab;
	Transform activateFXPos;

	Actor act;
	
	public int sleepTimeBase = 300;
	
	float activationTime;

	int stage = 0;

	[System.Serializable]
	public struct StageEffect
	{
		public GameObject effectObject;
		public float amount;
		public int duration;
	}

	[System.Serializable]
	public struct StageEffectList
	{
		public List<StageEffect> effectsList;
	}

	public List<AltarStation.StageEffectList> stageEffects;

	Light[] rotLights;
	LightGlow[] eyeLights;
	
	void Awake()
	{
		Init();
	}
	
	protected override void Init()
	{
		// resUser is set first because InitContainer registers it with the container GUI.
		resUser = GetComponent<ResourceUser>();
		resUser.AddListener(gameObject);
		resUser.SetFuelProvider(this);

		base.Init();
		activeFX = transform.Find("activeFX").gameObject;
		activateFXPos = transform.Find("activateFXPos");

		SetActiveFX(false);
		SetInteractable(false);
		
		// The altar first becomes usable one second after start.
		activationTime = Time.time + 1;

		// The lights are gathered before setupStageEffects, which loops over them.
		rotLights = activeFX.transform.Find("RotatingLights").GetComponentsInChildren<Light>(true);
		eyeLights = this.GetComponentsInChildren<LightGlow>(true);

		setupStageEffects();

		//fx loaden
		activateFXPrefab = (GameObject)Resources.Load("Prefabs/fx_altarinout");
		if (activateFXPrefab == null)
			Debug.LogWarning("fx für altar fehlt!");

		World.GetRef().RegisterWarper(this);
	}
	
	protected override void InitContainer()
	{
		container.SetChecker(this);
		
		GameObject containerGUIPrefab = (GameObject)Resources.Load("Prefabs/Misc/ContainerGUI");
		GameObject guiObj = GameObject.Find("HUD").transform.Find("HUDCanvas").Find("InventoryGUI").gameObject;
		GameObject containerGUIObj = Object.Instantiate(containerGUIPrefab, Vector3.zero, Quaternion.identity);
		containerGUIObj.transform.SetParent(guiObj.transform, false);
		containerGUIObj.transform.localPosition = new Vector3(260, -100, 0);
		containerGUI = containerGUIObj.GetComponent<ContainerGUI>();
		
		containerGUI.Setup(ContainerGUI.CONTAINER_TYPE_ALTAR, 1, 1, description, container);
		
		containerGUI.RegisterResUser(resUser);
	}

	public void SetStage(int s)
	{
		stage = s;
		setupStageEffects();
	}

	void SetActiveFX(bool a)
	{
		activeFX.SetActive(a);
	}

	public float GetSleepTime()
	{
		return activationTime - Time.time;
	}
	
	void Update ()
	{	
		DoUpdate();
		
		if (!interactable && Time.time > activationTime)
		{
			SetInteractable(true);
			SetActiveFX(true);
		}
	}
	
	void SetNewActivationTime()
	{
		// The int overload of Random.Range excludes the max, so with the default 300 the wait is
		// 300 to 1199 seconds.
		activationTime = Time.time + Random.Range(sleepTimeBase, sleepTimeBase*4);
	}

	public void ResourceUserEnd()
	{
		//fx spawnen
		Object.Instantiate(activateFXPrefab, activateFXPos.position, Quaternion.identity);
		SetActiveFX(false);

		//effekt hinzufügen

		//default wenn nicht mehr so viele
		bool newstage = true;
		if (stage >= stageEffects.Count)
			newstage = false;

		Debug.Log("altar stege change, stage:"+stage+" newstage:"+newstage);
		// Once stage passes the last list, the last list is applied again on every later use.
		StageEffectList listObj = newstage ? stageEffects[stage] : stageEffects[stageEffects.Count - 1];


		List<StageEffect> list = listObj.effectsList;
		for (int i = 0; i < list.Count; i++)
		{
			GameObject effectObj = list[i].effectObject;
			
			// Effects that carry an ActorEffect are applied to the player with the listed duration
			// and amount; any other object is spawned at the FX point.
			if (effectObj.GetComponent<ActorEffect>() != null)
			{
				GameObject playerObj = GameController.GetRef().GetPlayerRef();
				PlayerActor playerActor = playerObj.GetComponent<PlayerActor>();
				
				playerActor.ApplyEffect(effectObj, list[i].duration, list[i].amount);
			}
			else
			{
				Object.Instantiate(effectObj, activateFXPos.position, Quaternion.identity);
			}
		}		


		//on change
		if (newstage)
		{
			if (stage == 2) //set god stage (stage3 (stage==2) == god )
			{
				Debug.Log("godstage ++!");
				GameController.GetRef().GetGameState().godStage++;
			}

			stage++;			
		}
		
		setupStageEffects();
	}
	
	public override void ContainerEvent(int type, int index)
	{

		if (type == Container.CE_ADD)
		{
			resUser.Activate();
			// The altar stays closed until Update sees activationTime pass.
			Inventory.GetRef().DeactivateContainer(this);
			SetInteractable(false);
			SetNewActivationTime();
		}
	}
	
	public bool HasFuel()
	{
		List<GameObject> fuelSlotContent = container.GetItemsAt(0);
		return (fuelSlotContent.Count > 0);
	}
	
	public void UseFuel()
	{
		List<GameObject> fuelSlotContent = container.GetItemsAt(0);
		if (fuelSlotContent.Count > 0)
		{
			GameObject fuelItem = container.RemoveItemAt(0);
			Object.Destroy(fuelItem);
		}
	}
	
	
	public bool CanAdd(GameObject newItemGO, int index)
	{
		// Refuses items while the ResourceUser is running; otherwise it accepts only what the
		// ResourceUser counts as a resource.
		if (resUser.IsActive())
			return false;
		
		Item itm = newItemGO.GetComponent<Item>();
		
		if (resUser.IsResource(itm))
		{
			return true;
		}
		
		return false;
	}

	public void TimeWarp(int seconds)
	{
		// Moving activationTime back brings reactivation closer by the warped seconds.
		activationTime -= seconds;
	}


	void setupStageEffects()
	{
		//hdifferent light settings per stage
		float baseLight = 0.3f;
		// Intensity grows by 0.3 per stage: stage 0 gives 0.3, and stage 2 gives 0.9.
		baseLight += 0.3f * stage;

		for (int i = 0; i < rotLights.Length; i++)
		{
			rotLights[i].intensity = baseLight;
		}

		for (int i = 0; i < eyeLights.Length; i++)
		{
			eyeLights[i].SetBaseIntensity(baseLight);
		} 
	}

	
	public Dictionary<string, object> GetSaveableProps()
	{
		
		Dictionary<string, object> props = new Dictionary<string, object>();
		// The remaining time is stored instead of activationTime because Time.time counts from the
		// current run; a negative value just makes the altar active on the first Update after
		// loading.
		float sleeptime = GetSleepTime();
		props.Add("sleeptime", sleeptime);

		props.Add("stage", stage);

		return props;
	}
	
	public void SetSavedProps(Dictionary<string, object> props)
	{
		
		// These casts need the values boxed as float and int, which is how GetSaveableProps stores
		// them.
		float sleeptime = (float)props["sleeptime"];
		activationTime = Time.time + sleeptime;

		stage = (int)props["stage"];
		setupStageEffects();

	}
	
}
