/*
 * A sleep spot: StartAction refuses while the player's save block is set, FinishAction opens the
 * sleep prompt, and DoSleep, given the chosen hours, works out fatigue restore and food and water
 * decay from the sleep quality and passes them to the scene fader's save fade. It then hides the
 * player and moves the main camera to a fixed view, and Update counts down eight seconds before
 * restoring the camera, player, controls and interactability.
 */
using UnityEngine;

public class SaveInteractable : Interactable
{
	PlayerControls pControls;

	GameObject camParent;
	Transform camPos;

	GameObject player;
	public int sleepQuality; //0 poor, 1 medium, 2 good

	float delay;

	void Awake ()
	{
		Init ();

		camParent = transform.Find ("CamParent").gameObject;
		camPos = camParent.transform.Find ("CamPos");

		// Taken once in Awake, so the GameController must already hold the player reference by
		// then.
		player = GameController.GetRef ().GetPlayerRef ();
		pControls = player.GetComponent<PlayerControls> ();
	}

	void Update ()
	{
		if (interactable) {
			UpdateGlow ();
		}
		// delay is positive only after DoSleep, so the restore block runs once per sleep, on the
		// frame the timer crosses zero.
		if (delay > 0) {
			delay -= Time.deltaTime;
			if (delay <= 0) {
				PlayerControls.GetRef().ResetCamera();
				player.SetActive (true);
				camParent.SetActive (false);
				SetInteractable (true);
				pControls.SetEnabled (true);

			}
		}

	}

	public override bool StartAction (GameObject user)
	{	

		PlayerActor playerActor = player.GetComponent<PlayerActor> ();
		bool block = playerActor.GetSaveBlock ();
		float fatigue = playerActor.GetFatigue ();

		Debug.Log ("fatigue:" + fatigue);

		if (block) {
			InfoTextDisplay.GetRef ().DisplayText ("You cannot sleep right now!");
			return false;
		}
			
		return true;
	}

	public override void FinishAction (GameObject user)
	{
		SleepPrompt.GetRef ().ActivatePrompt (this);

	}

	public void DoSleep (float hours)
	{
		// Truncated to whole units; the divisions below are integer divisions and truncate too.
		int sleeptime = Mathf.FloorToInt (hours * World.HOUR_LENGTH);

		delay = 8.0f;

		string saveableName = GetComponent<Actor> ().actorScreenName;

		InfoTextDisplay.GetRef ().DisplayText ("You take a nap in a " + saveableName + "\r\n(Game is being saved)");

		int fatigueRestore = 0;
		string recText;
		int foodDecay = 0;
		int waterDecay = 0;

		// Example with sleeptime 1200: quality 2 restores 120, 1 restores 48, 0 restores 30, and
		// water and food decay by 24 and 20 in every case.
		switch(sleepQuality)
		{
		case 0:
			recText = "Your nap was hardly recreative";
			fatigueRestore = sleeptime / 40;
			break;

		case 1:
			recText = "Your nap was somewhat recreative";
			fatigueRestore = sleeptime / 25;
			break;

		case 2:
			recText = "You feel well rested";
			fatigueRestore = sleeptime / 10;
			break;

		// Any other quality gives an empty text and no fatigue restore, while food and water still
		// decay.
		default:
			recText = string.Empty;
			break;
		}

		waterDecay = sleeptime / 50;
		foodDecay = sleeptime / 60;

		Debug.Log("Sleeping for " + sleeptime + " seconds, restore: " + fatigueRestore + " food decay:" + foodDecay + " water decay: " + waterDecay);

		SceneFader.GetRef ().FadeSave (recText, fatigueRestore, foodDecay, waterDecay,sleeptime);
		SetInteractable (false);

		PlayerActor playerActor = player.GetComponent<PlayerActor> ();
		playerActor.RemoveEffects ();

		// The camera sits at CamPos with zero local offset while the player is inactive; Update
		// later calls ResetCamera to undo this.
		camParent.SetActive (true);

		GameObject cam = PlayerControls.GetRef ().GetMainCam ();
		cam.transform.SetParent (camPos);
		cam.transform.localPosition = Vector3.zero;
		cam.transform.localRotation = Quaternion.identity;

		player.SetActive (false);

	}



}
