/*
 * Keeps the player's survival stats on top of Actor: food, water, stamina, fatigue and permanent
 * boosts stored in a hashtable. Update ticks every 0.1 s, scales drains by the time since the last
 * tick, regenerates health when well fed and drains it when starving or thirsty, then clamps
 * health and stamina to their maximum minus fatigue and pushes every value to the HUD sliders and
 * labels. Boosts go through AddBonus into ApplyStats, which rebuilds each maximum from the base of
 * 100. RemoveHealth records a damage cause that Die reports to GameController, and save/load and
 * time warps write the same fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PlayerActor : Actor, TimeWarper {

	PlayerControls pControls;

	GameObject statusGUI;
	StatusIndicator statusIndicator;

	Slider healthSlider;
	Text healthLabel;

	Slider staminaSlider;
	Text staminaLabel;
	
	Slider foodSlider;
	Text foodLabel;

	Slider waterSlider;
	Text waterLabel;

	Image foodImage;
	Image waterImage;

	Slider healthFatigueSlider;
	Slider staminaFatigueSlider;

	public const string BOOST_MAXHEALTH = "BOOST_MAXHEALTH";
	public const string BOOST_MAXSTAMINA = "BOOST_MAXSTAMINA";
	public const string BOOST_MAXFOOD = "BOOST_MAXFOOD";
	public const string BOOST_MAXWATER = "BOOST_MAXWATER";
	public const string BOOST_ATPOWER = "BOOST_ATPOWER";

	/// <summary>
	/// Maps BOOST_* keys to boxed floats; readers cast with (float), so an entry stored as any
	/// other type throws on read.
	/// </summary>
	System.Collections.Hashtable stats = new System.Collections.Hashtable();

	/// <summary>
	/// Food and water drained per second of game time.
	/// </summary>
	float starveSpeed = 0.045f;
	float thirstSpeed = 0.07f;

	/// <summary>
	/// Serves both as the tick interval in seconds and as health regenerated per second.
	/// </summary>
	const float regenSpeed = 0.1f;
	const float starveHPLossSpeed = 0.6f;
	const float staminaRegenSpeed = 2.5f;
	const float staminaLossSpeed = 4f;

	const float fatigueSpeed = 0.007f;

	float nextHitEffect;

	float lastStatsUpdate;
	float nextStatsUpdate;

	float atPower = 100f;
	const float atPowerBase = 100f;

	float maxStamina = 100f;
	float maxFood = 100f;
	float food = 100f;
	float maxWater = 100f;
	float water = 100f;

	float stamina;
	bool foodWarningGiven;
	float fatigue;
	bool waterWarningGiven;
	
	const float minWater = 10f;
	const int waterWarning = 20;

	const float normalFood = 55f;
	const float minFood = 10f;
	const int foodWarning = 20;

	void Awake(){
		statusGUI = GameObject.Find("HUD").transform.Find("HUDCanvas").Find("StatusGUI").gameObject;
	
		pControls = GetComponent<PlayerControls>();
	
		nextHitEffect = Time.time;
	
		statusIndicator = statusGUI.GetComponent<StatusIndicator>();

		
		healthSlider = statusGUI.transform.Find("HealthSlider").gameObject.GetComponent<Slider>();
		healthLabel = statusGUI.transform.Find("HealthValueLabel").GetComponentInChildren<Text>();

		staminaSlider = statusGUI.transform.Find("StaminaSlider").gameObject.GetComponent<Slider>();
		staminaLabel = statusGUI.transform.Find("StaminaValueLabel").GetComponentInChildren<Text>();

		foodSlider = statusGUI.transform.Find("FoodSlider").gameObject.GetComponent<Slider>();
		foodLabel = foodSlider.GetComponentInChildren<Text>();
		foodImage = statusGUI.transform.Find ("FoodSlider").Find("Fill Area").Find("Fill").gameObject.GetComponent<Image>();
		
		healthFatigueSlider = statusGUI.transform.Find("HealthMaxSlider").gameObject.GetComponent<Slider>();
		staminaFatigueSlider = statusGUI.transform.Find("StaminaMaxSlider").gameObject.GetComponent<Slider>();

		waterSlider = statusGUI.transform.Find("WaterSlider").gameObject.GetComponent<Slider>();
		waterLabel = waterSlider.GetComponentInChildren<Text>();

		waterImage = statusGUI.transform.Find ("WaterSlider").Find("Fill Area").Find("Fill").gameObject.GetComponent<Image>();

		lastStatsUpdate = Time.time;
	
		// Uses the default maximum of 100, since ApplyStats runs only in Start.
		stamina = maxStamina;

		// Registration makes the world call TimeWarp when time is skipped.
		World.GetRef().RegisterWarper(this);

		Init();
	}

	void Start(){
		ApplyStats();
	}

	public Hashtable GetStats(){
		return stats;
	}
	public void SetStats(Hashtable ht){
		stats = ht;
		ApplyStats();
	}

	/// <summary>
	/// Each maximum is rebuilt from the base on every call, so repeated calls don't compound; e.g.
	/// a BOOST_MAXHEALTH of 20 gives maxHealth 120.
	/// </summary>
	void ApplyStats(){
		maxHealth = atPowerBase;
		if(stats.ContainsKey(BOOST_MAXHEALTH)){
			float amount = (float)stats[BOOST_MAXHEALTH];
			maxHealth += amount;
		}
		maxStamina = atPowerBase;
		if(stats.ContainsKey(BOOST_MAXSTAMINA)){
			float amount = (float)stats[BOOST_MAXSTAMINA];
			maxStamina += amount;
		}
		maxFood = atPowerBase;
		if(stats.ContainsKey(BOOST_MAXFOOD)){
			float amount = (float)stats[BOOST_MAXFOOD];
			maxFood += amount;
		}
		maxWater = atPowerBase;
		if(stats.ContainsKey(BOOST_MAXWATER)){
			float amount = (float)stats[BOOST_MAXWATER];
			maxWater += amount;
		}

		atPower = atPowerBase;
		if(stats.ContainsKey(BOOST_ATPOWER)){
			float amount = (float)stats[BOOST_ATPOWER];
			if(amount > 0){
				// Simplifies to base plus amount, e.g. 25 gives 125; zero or negative amounts
				// leave the base.
				atPower = atPowerBase + atPowerBase * (amount / atPowerBase);
			}
			Debug.Log ("new atpower:"+atPower);
		}


		// Current values are not clamped here; the next Update tick clamps them to the new maxima.
		healthSlider.maxValue = maxHealth;
		staminaSlider.maxValue = maxStamina;
		foodSlider.maxValue = maxFood;
		waterSlider.maxValue = maxWater;
	}

	public void SetGUIHidden(bool b){
		statusGUI.SetActive(b);
	}

	public void AddBonus(string type, float amount){
		bool stateChanged = false;
		// A new key is stored as given, while an existing one is clamped to 0..100 and counts as
		// changed only if it rose; e.g. 90 plus 20 stores 100 with a message, and further adds at
		// 100 show nothing.
		if(!stats.ContainsKey(type)){
			stats.Add(type, amount);
			stateChanged = true;
		}else{
			float currA = (float)stats[type];
			float newA = Mathf.Clamp(currA+amount, 0f, atPowerBase);
			stats[type] = newA;
			if(newA > currA){
				stateChanged = true;
			}
		}
		//message
		if(!stateChanged){
			return;
		}
		string outText = null;
		switch(type){
		case BOOST_MAXHEALTH:
			outText = "Maximum health increased!";
			break;
		case BOOST_MAXSTAMINA:
			outText = "Maximum stamina increased!";
			break;
		case BOOST_MAXFOOD:
			outText = "Maximum food increased!";
			break;
		case BOOST_MAXWATER:
			outText = "Maximum water increased!";
			break;
		case BOOST_ATPOWER:
			outText = "You feel more powerful!";
			break;

	
		}
		if(outText != null){
			StatusTextDisplay.GetRef().DisplayText(outText);
		}
		ApplyStats();

	}


	/// <summary>
	/// Unclamped here; the next tick clamps stamina to 0..maxStamina minus fatigue.
	/// </summary>
	public void AddStamina(float s){
		stamina += s;
	}

	public void RemoveStamina(float s){
		stamina -= s;
	}


	public float GetStamina(){
		return stamina;
	}

	public float GetWater(){
		return water;
	}
	public void SetWater(float w){
		water = w;
	}

	public void SetFood(float f){
		food = f;
	}
	
	public float GetFood(){
		return food;
	}

	public void SetFatigue(float f){
		fatigue = f;
	}
	public float GetFatigue(){
		return fatigue;
	}

	public void AddWater(float amount){
		if(amount == 0){
			return;
		}
		water += amount;
		water = Mathf.Clamp(water, 0, maxWater);
		statusIndicator.AddWater();
		// Rearms the thirst warning once water rises above its threshold.
		if(water > waterWarning){
			waterWarningGiven = false;
		}

	}

	public void AddFood(float amount){
		if(amount == 0){
			return;
		}
		food += amount;
		food = Mathf.Clamp(food, 0, maxFood);
		
		statusIndicator.AddEnergy();
		
		if(food > foodWarning){
			foodWarningGiven = false;
		}
	}

	public void AddFatigue(float f){
		fatigue += f;
		// The indicator reacts only to increments above 0.2.
		if(f > 0.2f){
			statusIndicator.AddFatigue();
		}
	}

	public float GetATPower(){
		return atPower;
	}

	public void Rest(int r){
		fatigue -= r;
		// Fatigue is held to 0..80 after resting.
		fatigue = Mathf.Clamp(fatigue, 0,80);
	}

	/// <summary>
	/// The type argument is unused; saving stays blocked for 20 s after the latest call, and every
	/// hit renews it through RemoveHealth.
	/// </summary>
	public void SetSaveBlock(int type){
		dangerResetTime = Time.time + 20.0f;
		saveBlock = true;
	}

	public bool GetSaveBlock(){
		return saveBlock;
	}

	float dangerResetTime;

	public const int DAMAGE_CAUSE_STARVATION=0;
	public const int DAMAGE_CAUSE_FIRE = 1;
	public const int DAMAGE_CAUSE_CREATURE = 2;
	public const int DAMAGE_CAUSE_NECROS = 4;
	int lastDamageCause;

	protected bool saveBlock;


	void Update () {

		if(saveBlock && Time.time > dangerResetTime){
			saveBlock = false;
		}

		if(Time.time > nextStatsUpdate){
			

			if(alive){
				// Changes scale with real elapsed time, e.g. a 0.12 s gap lowers food by
				// 0.045*0.12 = 0.0054.
				float timeSinceUpdate = Time.time - lastStatsUpdate;
				lastStatsUpdate = Time.time;

				nextStatsUpdate = Time.time + regenSpeed;

				food -= starveSpeed * timeSinceUpdate;


				water -= thirstSpeed * timeSinceUpdate;

				int energyState = 1;
				// Regeneration needs food above 55 and health more than 0.01 below its
				// fatigue-reduced cap. Energy state is 1 when regenerating, 0 otherwise, and -1
				// overrides both when starving or thirsty.
				if(food > normalFood && maxHealth - fatigue - health  > 0.01f){
					AddHealth(timeSinceUpdate*regenSpeed);
				}else{
					energyState = 0;
				}

				if(food < minFood || water < minWater){
					energyState = -1;
					// Starvation and thirst both count as HUNGER damage and don't interrupt the
					// player's action.
					RemoveHealth(timeSinceUpdate*starveHPLossSpeed, DamageType.HUNGER, null, false);
				}
				statusIndicator.SetEnergyState(energyState);

				// Drain mode 0 regenerates 2.5/s, 1 regenerates half that, 2 drains 4/s, and any
				// other value leaves stamina unchanged.
				switch(pControls.GetStaminaDrain()){
				case 0:
					stamina += timeSinceUpdate*staminaRegenSpeed;
					break;
				case 1:
					stamina += (timeSinceUpdate*staminaRegenSpeed)*0.5f;
					break;
				case 2:
					stamina -= (timeSinceUpdate*staminaLossSpeed);
					break;
				}



				if(food > normalFood){
					foodImage.color = Color.green;
				}else if(food > minFood){
					foodImage.color = Color.yellow;
				}else{
					foodImage.color = Color.red;
				}


		
				if(water > minWater){
					waterImage.color = Color.blue;
				}else{
					waterImage.color = Color.red;
				}

				if(food < foodWarning && !foodWarningGiven){
					foodWarningGiven = true;
					InfoTextDisplay.GetRef().DisplayText("You are very hungry!");
				}

				if(water < waterWarning && !waterWarningGiven){
					waterWarningGiven = true;
					InfoTextDisplay.GetRef().DisplayText("You are very thirsty!");
				}
			
				fatigue += fatigueSpeed * timeSinceUpdate;
				// Capping fatigue at maxHealth - 10 keeps at least 10 health available.
				fatigue = Mathf.Clamp(fatigue, 0, maxHealth-10);
			
			}



			// Runs even when dead. Fatigue lowers both caps, e.g. maxHealth 100 with fatigue 30
			// allows at most 70 health; the fatigue sliders show that lost part.
			health = Mathf.Clamp (health, 0, maxHealth - fatigue);
			stamina = Mathf.Clamp (stamina, 0, maxStamina - fatigue);
			food = Mathf.Clamp (food, 0, maxFood);
			water = Mathf.Clamp (water, 0, maxWater);
			healthSlider.value = health;
			staminaSlider.value = stamina;
			foodSlider.value = food;
			waterSlider.value = water;
			healthFatigueSlider.value = fatigue;
			staminaFatigueSlider.value = fatigue;
			
			// The "##0.0" format always shows one decimal, e.g. 5 becomes "5.0".
			healthLabel.text = health.ToString("##0.0")+"/"+maxHealth.ToString("##0.0");
			staminaLabel.text = stamina.ToString("##0.0")+"/"+maxStamina.ToString("##0.0");
			foodLabel.text = food.ToString("##0.0")+"/"+maxFood.ToString("##0.0");
			waterLabel.text = water.ToString("##0.0")+"/"+maxWater.ToString("##0.0");
		}
	}

	public void RemoveEnergy(int e){
		food -= e;
	}


	public void RemoveWater(int w){
		water -= w;
	}

	/// <summary>
	/// Every hit blocks saving, but the flash effect fires at most once per 0.75 s, with camera
	/// shake only for damage types outside the listed ongoing ones.
	/// </summary>
	public override void RemoveHealth(float i, Actor.DamageType damType, GameObject cause, bool stopAction){
		if(stopAction){
			pControls.StopInteraction();
		}
		SetSaveBlock(0);
		if(Time.time > nextHitEffect){
			nextHitEffect = Time.time + 0.75f;

			bool priority = false;
			switch(damType){
				case Actor.DamageType.FIRE:
				case Actor.DamageType.HUNGER:
				case Actor.DamageType.POISON:
				case Actor.DamageType.BLEEDING:
					priority = true;
					break;
				default:
					pControls.StartCamShake(0.4f);
					break;
			}
			HealthFlash.GetInstance().Flash(priority);
		}
		// Reset on every hit, so it stays -1 unless this hit maps to a cause; a creature cause
		// needs the source to carry an Actor.
		lastDamageCause = -1;
		switch(damType){
		case Actor.DamageType.HUNGER:
			lastDamageCause = DAMAGE_CAUSE_STARVATION;
			break;
			
		case Actor.DamageType.FIRE:
			lastDamageCause = DAMAGE_CAUSE_FIRE;
			break;

		case Actor.DamageType.CURSE:
			lastDamageCause = DAMAGE_CAUSE_NECROS;
			break;
				
		default:
			if(cause != null){
				Actor a = cause.GetComponent<Actor>();
				if(a != null){
					lastDamageCause = DAMAGE_CAUSE_CREATURE;
				}
			}
			break;
				
		}

		base.RemoveHealth(i, damType, cause, stopAction);
	}

	public override void Die(){
		// Guards against running the death sequence twice.
		if(!alive){
			return;
		}
		base.Die();
		pControls.Die();
		GameController.GetRef().PlayerDeath(lastDamageCause);
		Debug.Log ("player death!");
	}

	public override Dictionary<string, object> GetSaveableProps(){
		Dictionary<string, object> props = base.GetSaveableProps();
		// These keys must match the ones SetSavedProps reads back.
		props.Add("food", GetFood());
		props.Add("fatigue", GetFatigue());
		props.Add("water", GetWater());
		Hashtable statsHT = GetStats();
		props.Add ("playerstats", statsHT);
		return props;
	}

	public override void SetSavedProps(Dictionary<string, object> props) {
		base.SetSavedProps(props);
		// The casts expect the values to come back as floats and a Hashtable; any other type
		// throws here.
		SetFood((float)props["food"]);
		SetFatigue((float)props["fatigue"]);
		SetWater((float)props["water"]);

		SetStats((Hashtable)props["playerstats"]);
	
		//hack!
		GetComponent<PlayerControls>().ActivateItem();

	}

	/// <summary>
	/// Skipped while the player is inactive. Food and water drain at a third of the live rate and
	/// fatigue at the full rate, unclamped until the next tick; e.g. 300 s lowers food by 4.5 and
	/// water by 7 and adds 2.1 fatigue.
	/// </summary>
	public void TimeWarp(int seconds){
		if(!gameObject.activeSelf){
			return;
		}
		food -= seconds * starveSpeed/3;
		water -= seconds * thirstSpeed/3;
		
		fatigue += seconds * fatigueSpeed; 
		statusIndicator.AddFatigue();
	}
}
