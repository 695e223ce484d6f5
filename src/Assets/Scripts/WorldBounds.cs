/*
 * Checks the player's distance from the world origin every five seconds, starting 30 seconds after
 * wake, and reacts when it moves into a different band. Past 550 units it starts a cover effect,
 * shows a random taunt, plays a random voice clip and forces a storm. Past 700 it flags a player
 * reset and fades the scene. Coming back within 550 sets the weather to clear.
 */
using UnityEngine;

public class WorldBounds : MonoBehaviour {

	static readonly string[] texts = { "We won't let you leave so quickly!",
		"As long as we are here, you will be too!"};

	Transform playerTF;

	public bool debugKill;
	float nextCheckTime;

	public AudioClip[] voices;

	const float phase1Distance = 550;
	const float phase2Distance = 700;
	
	int currentPhase;

	void Awake() {
        playerTF = GameController.GetRef().GetPlayerRef().transform;
		nextCheckTime = Time.time + 30;
	}

	/// <summary>
	/// Uses the position's magnitude, so the bands are spheres around the origin that include
	/// height. For example, 600 gives phase 1 and 750 gives phase 2.
	/// </summary>
	int CheckPhase() {
		int returnPhase = 0;

		Vector3 playerPos = playerTF.position;
		float distance = playerPos.magnitude;
		if (distance > phase1Distance) {
            returnPhase = 1;
        }
        if (distance > phase2Distance) {
            returnPhase = 2;
        }

		return returnPhase;
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.time < nextCheckTime) {
			return;
		}
		nextCheckTime = Time.time + 5;
		int phase = CheckPhase();
		// Events run only when the phase changes, so each one fires once per crossing and not on
		// every check.
		if (phase != currentPhase) {
			currentPhase = phase;
			switch(currentPhase) {
				case 0:
				{
					Debug.Log("world bound event phase 0!");
					WeatherController.GetRef().DoWeatherChange(WeatherController.WEATHER_CLEAR);
					break;
				}
				case 1:
				{
					Debug.Log("world bound event phase 1!");
					CoverControl.GetRef().StartCover(2.0f);
					InfoTextDisplay textDisplay = InfoTextDisplay.GetRef();
					
					int chosenText = Random.Range(0, texts.Length);
					textDisplay.DisplayText(texts[chosenText]);
					
					AmbientSoundController ac = AmbientSoundController.GetRef();
					ac.PlayGlobal(voices[Random.Range(0, voices.Length)]);
					
					WeatherController.GetRef().DoWeatherChange(WeatherController.WEATHER_STORM);
					break;
				}
				case 2:
				{
					Debug.Log("world bound event phase 2!");
					
					GameController.GetRef().GetGameState().playerReset = true;

					
					SceneFader.GetRef().FadeReset();
					break;
				}	
			}		
		}
	}


}
