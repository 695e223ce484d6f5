/*
 * Turns the sun and moon to run the day cycle, checks every five seconds whether it is daytime,
 * and coordinates time warps and saving. Registered TimeWarpers are told how many seconds were
 * skipped, after the sun has turned by the same amount. TimeWarpAsync spreads those calls over one
 * frame each. Save and load cover the sun rotation plus the state of the WeatherController on the
 * same object, storing times as delays from now so they hold after the clock restarts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class World : MonoBehaviour, Saveable {

	/// <summary>
	/// Degrees per second of sun rotation, so a full turn takes 360 / 0.15 = 2400 seconds at
	/// TIME_SCALE 1, the same as DAY_LENGTH.
	/// </summary>
	const float ROTATESPEED = 0.15f;

	public const float DAY_LENGTH = 2400;
	public const float HOUR_LENGTH = 100;

	Transform sunParent;
	Transform sun;
	Transform moonParent;
	bool dayLight = false;
	float nextDayLightCheck;

	public int TIME_SCALE = 1;

	static World reference = null;

	List<TimeWarper> warpers = new List<TimeWarper>();

	public static World GetRef() {
		if (reference == null) {
			reference = FindObjectOfType<World>();
		}
		return reference;
	}

    void Awake() {
		sunParent = transform.Find("SunParent");
		sun = sunParent.Find("Sun");
		moonParent = transform.Find("MoonParent");
		nextDayLightCheck = Time.time + 5;
	}

	/// <summary>
	/// Only when a Water child exists: activates it, then hands each mesh collider under the Scene
	/// object to the RainFX particle trigger, one slot per collider index.
	/// </summary>
	void Start() {
		Transform child = transform.Find("Water");
		if (child == null) {
			return;
		}
		child.gameObject.SetActive(true);

		ParticleSystem rainParticles = GameObject.Find("RainFX").GetComponent<ParticleSystem>();
		
		GameObject obj = GameObject.Find("Scene");
		MeshCollider[] cols = obj.GetComponentsInChildren<MeshCollider>();
		for (int i = 0; i < cols.Length; i++) {
			if (rainParticles != null) {
				rainParticles.trigger.SetCollider(i, cols[i]);
			}
		}
	}

	public Transform GetSunParent() {
		return sunParent;
	}

	public bool Daytime() {
		return dayLight;
	}
	
	// Update is called once per frame
	void Update () {
		sunParent.Rotate(ROTATESPEED * TIME_SCALE *Time.deltaTime, 0, 0);
		if (moonParent != null) {
			// The moon copies the sun's rotation every frame rather than turning on its own.
			moonParent.rotation = sunParent.rotation;
		}

		if (Time.time > nextDayLightCheck) {
			nextDayLightCheck = Time.time + 5;
			
			// Daytime means the sun object is more than 30 units above world zero. Because of the
			// five-second check, the flag can lag by up to five seconds.
			if (sun.position.y > 30) {
				dayLight = true;
			}
			else {
				dayLight = false;
			}
		}
	}

	void PrepWarp(int seconds) {
		CleanWarpers();
		// Turns the sun as far as normal play would over the skipped time, for example 15 degrees
		// for a 100-second warp, one HOUR_LENGTH.
		sunParent.Rotate(ROTATESPEED * TIME_SCALE *seconds, 0, 0);
	}

	public void TimeWarp(int seconds) {
		PrepWarp(seconds);
		
		for (int i=0; i<warpers.Count; i++) {
			TimeWarper w = warpers[i];
			// Exceptions from a warper are swallowed so one failing component does not stop the
			// rest.
			try {
				if (w != null) {
					w.TimeWarp(seconds);
				}
			}
			catch(System.Exception) {

			}
		}
	}	

	public IEnumerator TimeWarpAsync(int seconds) {
		PrepWarp(seconds);

		for (int i=0; i<warpers.Count; i++) {
			TimeWarper w = warpers[i];
			try {
				if (w != null) {
					w.TimeWarp(seconds);
				}
			}
			catch(System.Exception) {
				
			}
			// Yields after every warper, so n warpers take n frames to finish.
			yield return null;
		}
	}

	public void RegisterWarper(TimeWarper w) {
		if (!warpers.Contains(w)) {
			warpers.Add(w);
		}
	}

	void CleanWarpers() {
		List<TimeWarper> list = warpers;
		warpers = new List<TimeWarper>();

		for (int i=0; i<list.Count; i++) {
			TimeWarper w = list[i];
			// Casting to UnityEngine.Object uses Unity's null check, which drops warpers whose
			// objects were destroyed. A warper that is not a Unity object also casts to null and
			// is dropped.
			if ((w as Object) != null) {
				warpers.Add(w);
			}
		}
	}

	/// <summary>
	/// Times are stored relative to now; a rain end at 1200 with Time.time at 1000 is saved as 200.
	/// SetProps adds the delay back onto the new clock. Key names, including their spelling, must
	/// match SetSavedProps.
	/// </summary>
	public virtual Dictionary<string, object> GetSaveableProps() {
		Dictionary<string, object> allProps = new Dictionary<string, object>();

		Transform sunP = GetSunParent();
		Quaternion q = sunP.rotation;
		float[] qarray = new float[4];		
		qarray[0] = q.x;
		qarray[1] = q.y;
		qarray[2] = q.z;
		qarray[3] = q.w;
		allProps.Add("sunrotation", qarray);

		WeatherController w = GetComponent<WeatherController>();
		int weather = w.currentWeatherState;
		allProps.Add("weather", weather); 

		float nextChangeDelay = w.nextWeatherChangeTime - Time.time;
		allProps.Add("nextChangeDelay", nextChangeDelay); 

		float windChange = w.windChangeSpeed;
		allProps.Add("windChange", windChange); 

		int windSpeed = w.windSpeed;
		allProps.Add("windSpeed", windSpeed); 

		// Saves the target wind direction, not the current one. After loading, the wind eases
		// toward it again.
		float[] wDirArray = new float[3];
		wDirArray[0] = w.targetWindDir.x;
		wDirArray[1] = w.targetWindDir.y;
		wDirArray[2] = w.targetWindDir.z;
		allProps.Add("windDir", wDirArray); 

		int csDelay = w.cloudSpawnDelay;
		allProps.Add("csDelay", csDelay); 

		bool rain = w.raining;
		allProps.Add("rain", rain);

		float nextRainStartDelay = w.rainStartTime - Time.time;
		allProps.Add("rainStartDelay", nextRainStartDelay); 

		float nextRainEndDelay = w.rainEndTime - Time.time;
		allProps.Add("rainEndDelay", nextRainEndDelay); 

		float rainIntesity = w.rainIntensity;
		allProps.Add("rainIntesity", rainIntesity); 

		int rainRate = w.rainRate;
		allProps.Add("rainRate", rainRate); 

		return allProps;
		
	}

	/// <summary>
	/// Reads every key with a direct cast, so each key must be present and boxed as the same type
	/// it was saved with: float arrays, float delays, int counts and a bool. Unboxing to any other
	/// type throws.
	/// </summary>
	public virtual void SetSavedProps(Dictionary<string, object> props) {
		Transform sunP = GetSunParent();
		float[] qarr = (float[])props["sunrotation"];
		Quaternion q = new Quaternion(qarr[0], qarr[1], qarr[2], qarr[3]);
		sunP.rotation = q;

		WeatherController w = GetComponent<WeatherController>();
		int weather = (int)props["weather"];
		float nextChangeDelay = (float)props["nextChangeDelay"];
		float windChange = (float)props["windChange"];
		int windSpeed = (int)props["windSpeed"];
		float[] wDirArray = (float[])props["windDir"];
		Vector3 wDir = new Vector3(wDirArray[0], wDirArray[1], wDirArray[2]);
		int csDelay = (int)props["csDelay"];
		bool rain = (bool)props["rain"];
		float rainStartDelay = (float)props["rainStartDelay"];
		float rainEndDelay = (float)props["rainEndDelay"];
		float rainIntesity = (float)props["rainIntesity"];
		int rainRate = (int)props["rainRate"];

		w.SetProps(weather, nextChangeDelay, windChange, windSpeed, wDir, csDelay, rain, rainStartDelay, rainEndDelay, rainIntesity, rainRate);
	}


}
