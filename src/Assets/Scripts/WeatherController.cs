/*
 * Runs a timed weather cycle of clear, rain and storm, driving wind, cloud spawning, rain
 * particles and audio, and lightning from Update. When the change time passes, UpdateWeatherState
 * picks the next state. DoWeatherChange then sets wind speed, cloud delay, the rain window
 * timestamps and a random target wind direction. UpdateRain, UpdateClouds and UpdateLightning act
 * on those timestamps every frame. Awake registers the controller with World so TimeWarp can shift
 * the stored times, and SetProps restores a state that World saved.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeatherController : MonoBehaviour, TimeWarper {
	public const int WEATHER_CLEAR = 0;
	public const int WEATHER_RAIN = 1;
	public const int WEATHER_STORM = 2;

	/// <summary>
	/// Instance cached by GetRef after the first scene search.
	/// </summary>
	static WeatherController reference;

	public int currentWeatherState;
	const int weatherChangeInterval = 700;

	
	GameObject lightningPrefab;

	Transform cloudSpawner;
	Transform[] cloudSpawns;
	public GameObject[] cloudPrefabs;
	Transform cloudParent;
	float nextCloudSpawnTime;
	public int cloudSpawnDelay;
	const int cloudSpawnDelayClear = 30;
	const int cloudSpawnDelayRain = 11;
	const int cloudSpawnDelayStorm = 9;

	
	public Vector3 windDir;
	public Vector3 targetWindDir;
	public int windSpeed;
	const int windSpeedClear = 6;
	const int windSpeedRain = 10;
	const int windSpeedStorm = 10;
	public float nextWeatherChangeTime;
	public float windChangeSpeed;
	public float nextLightningTime;
	const int lightningDelay = 25;

	
	AudioSource rainAudio;
	AudioSource thunderAudio;
	public AudioClip[] thunderSounds;
	private ParticleSystem rainParticles;	
	public bool raining;
	public float rainStartTime;
	public float rainEndTime;
	public float rainIntensity;
	const float rainLerpSpeed = 0.015f;
	public int rainRate;
	const int rainDelay = 160;
	const int rainStopDelay = 600;

	
	const int maxEmissionRain = 3500;
	const int maxEmissionStorm = 5500;

	/// <summary>
	/// Recent cloud spawn indices, trimmed to the last six, so UpdateClouds avoids reusing a recent
	/// spawn point.
	/// </summary>
	List<int> lastSpawnIndices = new List<int>();		



	public static WeatherController GetRef() {
		
		if (reference == null) {
			reference = FindObjectOfType<WeatherController>();
			
		}
		return reference;
	}

	/// <summary>
	/// Restores state saved by World; the saved delays are relative, so each is turned back into an
	/// absolute time from the current Time.time. Only targetWindDir is set, so the wind eases from
	/// its current value toward it. Audio and particles restart only when the saved state was
	/// raining.
	/// </summary>
	public void SetProps(int weather, float nextChangeDelay, float windChange, 
	                     int windSpeed, Vector3 wDir, int csDelay, bool rain,
	                     float rainStartDelay, float rainEndDelay, float rainInt, int rRate)
	{
		currentWeatherState = weather;
		nextWeatherChangeTime = Time.time + nextChangeDelay;
		windChangeSpeed = windChange;
		this.windSpeed = windSpeed;
		targetWindDir = wDir;
		cloudSpawnDelay = csDelay;
		raining = rain;
		rainStartTime = Time.time + rainStartDelay;
		rainEndTime = Time.time + rainEndDelay;
		rainIntensity = rainInt;
		rainRate = rRate;
		if (raining) {
			rainAudio.Play();
			if (rainParticles != null) {
				rainParticles.Play();
			}
		}
	}

	/// <summary>
	/// Looks up children by fixed names, so the CloudSpawner/Spawns, WeatherFX/RainParent,
	/// WeatherFX/ThunderFX and Clouds children are expected to exist.
	/// </summary>
	void Awake() {
		cloudSpawner = transform.Find("CloudSpawner");
		Transform sParent = cloudSpawner.transform.Find("Spawns");
		cloudSpawns = new Transform[sParent.childCount];
		for (int i=0; i<sParent.childCount; i++) {
			cloudSpawns[i] = sParent.GetChild(i);
		}

		
		rainAudio = transform.Find("WeatherFX").Find("RainParent").GetComponentInChildren<AudioSource>();
		rainParticles = transform.Find("WeatherFX").Find("RainParent").GetComponentInChildren<ParticleSystem>();
        thunderAudio = transform.Find("WeatherFX").Find("ThunderFX").GetComponent<AudioSource>();

		
		nextCloudSpawnTime = 0;
		cloudParent = transform.Find("Clouds").transform;

		
		windDir = new Vector3(0.0f, 0.0f, 0.0f);
		targetWindDir = windDir;
		nextWeatherChangeTime = 0;
		nextLightningTime = 0;

		lightningPrefab = (GameObject)Resources.Load("Prefabs/World/Lightning");
		World.GetRef().RegisterWarper(this);
	}

	void Update() {
		UpdateWeatherState();
		UpdateClouds();
		UpdateRain();
		UpdateLightning();

		// Only x and z ease toward the target, each frame by a fraction of
		// windChangeSpeed*deltaTime. For example, 0.25 at 60 frames per second closes about 0.4%
		// of the remaining gap per frame. LookAt treats windDir as a world point.
		if (!windDir.Equals(targetWindDir)) {
			windDir.x = Mathf.Lerp(windDir.x, targetWindDir.x, windChangeSpeed*Time.deltaTime);
			windDir.z = Mathf.Lerp(windDir.z, targetWindDir.z, windChangeSpeed*Time.deltaTime);
			cloudSpawner.LookAt(windDir);
		}
	}

	void UpdateLightning() {
		// Lightning needs storm weather, and the check after it also stops strikes once the rain
		// window has ended.
		if (currentWeatherState < WEATHER_STORM) {
			return;
		}
		if (Time.time < nextLightningTime || Time.time > rainEndTime) {
			return;
		}
		// The int overload of Random.Range excludes the upper bound, so the next strike comes 25
		// to 74 whole seconds later.
		nextLightningTime = Time.time + Random.Range(lightningDelay, lightningDelay*3);
		if (currentWeatherState == WEATHER_STORM) {
			StartRandomLightning();
		}
	}

	void UpdateRain() {
		// Rain starts only when the weather is wet and Time.time lies strictly inside the window
		// set by DoWeatherChange. It starts at zero intensity so it fades in.
		if (!raining && currentWeatherState > WEATHER_CLEAR) {
			if (Time.time > rainStartTime && Time.time < rainEndTime) {
				Debug.Log("starting rain");
				raining = true;
				rainIntensity = 0;
				if (rainParticles != null) {
					rainParticles.Play();
				}
				rainAudio.Play();
			}
		}
		else if (raining) {
			if (Time.time < rainEndTime) {
				// Eases intensity toward 1 during the window and toward 0 after it, at roughly
				// 1.5% of the gap per second. A fade from 1 to below 0.04 therefore takes about
				// 215 seconds.
				rainIntensity = Mathf.Lerp(rainIntensity, 1.0f, Time.deltaTime*rainLerpSpeed);
			}
			else {		
				rainIntensity = Mathf.Lerp(rainIntensity, 0.0f, Time.deltaTime*rainLerpSpeed);
			}

			// Emission follows intensity, for example 0.5 * 3500 gives 1750 particles per second
			// in rain.
			float curRate = rainIntensity*rainRate;
			var emission = rainParticles.emission;
			var rate = emission.rateOverTime;
			rate.constantMax = curRate;
			emission.rateOverTime = rate;
			
			rainAudio.volume = rainIntensity;

			// Rain stops only after the window has closed and the fade has brought intensity below
			// 0.04.
			if (Time.time > rainEndTime && rainIntensity < 0.04f) {
				Debug.Log("stopping rain");
				raining = false;	
				rainIntensity = 0;			
				if (rainParticles != null) {
					rainParticles.Stop();
				}
				rainAudio.Stop();
			}
		}
	}

	public void UpdateWeatherState() {
		if (Time.time < nextWeatherChangeTime) {
			return;		
		}
		
		
		// A wet state always returns to clear at the next change, so rain and storm never follow
		// each other directly.
		if (currentWeatherState == WEATHER_RAIN || currentWeatherState == WEATHER_STORM) {
			DoWeatherChange(WEATHER_CLEAR);
			
		}
		else {
			GameState gameState = GameController.GetRef().GetGameState();
			// The bonus is the god stage, plus 5 while less than 20 minutes have been played.
			int bonusChance = gameState.godStage;
			if (gameState.timePlayed < 20*60) {
				bonusChance += 5;
			}
			Debug.Log("weather bonus: "+bonusChance);
			
			// Leaving clear brings rain half the time, and a storm replaces that rain with chance
			// 0.8 minus a tenth of the bonus. For example, god stage 2 with under 20 minutes
			// played gives bonus 7 and storm chance 0.1. A bonus of 9 or more rules out storms.
			float random = Random.value;
			int wType = WEATHER_CLEAR;
			if (random < 0.5f) {
				wType = WEATHER_RAIN;
				random = Random.value;
				float stormChance = 0.8f;
				stormChance -= (bonusChance*0.1f);

				if (random < stormChance) {
					wType = WEATHER_STORM;
				}
			}
			DoWeatherChange(wType);
		}
	}

	/// <summary>
	/// Clear ends any rain window now. Rain and storm open a window from 160 to 600 seconds ahead,
	/// and a storm holds lightning until 20 seconds after rain may start. Every state then pushes
	/// the next change 700 seconds out and picks a new target wind.
	/// </summary>
	public void DoWeatherChange(int type) {
		currentWeatherState = type;
		switch (currentWeatherState) {
		case WEATHER_CLEAR:
			{
				windSpeed = windSpeedClear;
				cloudSpawnDelay = cloudSpawnDelayClear;
				rainEndTime = Time.time;
				break;
			}
		case WEATHER_RAIN:
			{
				windSpeed = windSpeedRain;
				cloudSpawnDelay = cloudSpawnDelayRain;
				rainStartTime = Time.time + rainDelay;
				rainEndTime = Time.time + rainStopDelay;
				rainRate = maxEmissionRain;
				break;
			}
		case WEATHER_STORM:
			{
				windSpeed = windSpeedStorm;
				cloudSpawnDelay = cloudSpawnDelayStorm;
				rainStartTime = Time.time + rainDelay;
				rainEndTime = Time.time + rainStopDelay;
				rainRate = maxEmissionStorm;
				nextLightningTime = Time.time + rainDelay + 20;
				break;
			}
		}

		Debug.Log("changing weather to state "+currentWeatherState +" windspeed: "+windSpeed +" clouddelay: "+cloudSpawnDelay);
		nextWeatherChangeTime = Time.time + weatherChangeInterval;
		Vector2 random = Random.insideUnitCircle;
		Vector3 rand3 = new Vector3(random.x, 0, random.y);
		// Normalising gives a random horizontal direction whose length equals the new wind speed.
		rand3 = rand3.normalized*windSpeed;
		targetWindDir = rand3;
		// Random.Range(0, 5) yields 0 to 4, so the change speed is one of 0.05, 0.15, 0.25, 0.35
		// or 0.45.
		windChangeSpeed = (Random.Range(0, 5)/10.0f + 0.05f);
	}

	void UpdateClouds() {
		if (Time.time > nextCloudSpawnTime) {
			// Spawn delay runs from cloudSpawnDelay up to twice that minus one, for example 9 to
			// 17 seconds in a storm.
			nextCloudSpawnTime = Time.time + Random.Range(cloudSpawnDelay, cloudSpawnDelay*2);
			
			// Seeding with the oldest remembered index, which is in the list, forces at least one
			// random pick. The loop keeps re-rolling until the index is outside the last six.
			int spawnIndex = 0;
			if (lastSpawnIndices.Count > 0) {
				spawnIndex = lastSpawnIndices[0];
			}
			while(lastSpawnIndices.Contains(spawnIndex)) {
				spawnIndex = Random.Range(0, cloudSpawns.Length);
			}			
			
			int type = Random.Range(0, cloudPrefabs.Length);
			GameObject cloudGO = Instantiate(cloudPrefabs[type], cloudSpawns[spawnIndex].position, cloudSpawns[spawnIndex].rotation);
			cloudGO.transform.parent = cloudParent;
			// Clouds spawned during an active wet window get SetTripleScale called on their Cloud
			// component.
			if (currentWeatherState > WEATHER_CLEAR && Time.time < rainEndTime) {
				Cloud c = cloudGO.GetComponent<Cloud>();
				c.SetTripleScale();
			}

			lastSpawnIndices.Add(spawnIndex);
			if (lastSpawnIndices.Count > 6) {
				lastSpawnIndices.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Moves the stored rain and weather-change times back by the skipped seconds, so those events
	/// fall due as if that time had passed.
	/// </summary>
	public void TimeWarp(int sec) {
		rainStartTime -= sec;
		rainEndTime -= sec;
		nextWeatherChangeTime -= sec;
	}

	void StartRandomLightning() {
		

		float random = Random.value;
		// In about 40% of calls a random rescue sign is struck, and nothing happens if none exist.
		// Otherwise a random actor is struck.
		if (random > 0.6f) {
			RescueSign[] signs = FindObjectsOfType<RescueSign>();
			if (signs.Length > 0) {
				RescueSign sign = signs[Random.Range(0, signs.Length)]; 
				StartLightning(sign.transform);
			}
		}
		else {
			Actor[] actors = FindObjectsOfType<Actor>();
			Actor a = actors[Random.Range(0, actors.Length)];
			StartLightning(a.transform);
		}		
	}

	public void StartLightning(Transform target) {
		Debug.Log("starting Lightning on "+target);
		
		thunderAudio.PlayOneShot(thunderSounds[Random.Range(0, thunderSounds.Length)]);

		// The lightning object is created 150 units above the target and then told to strike it.
		GameObject lg = Instantiate(lightningPrefab, target.position+Vector3.up*150, Quaternion.identity);
		Lightning l = lg.GetComponent<Lightning>();
		l.StrikeTarget(target); 
	}

}
