/*
 * Runs one island play session. On the island scene and any later scene, it loads the saved game
 * state or creates a new one, then advances played time in fixed steps from Update or from time
 * warps. Each step recomputes the day count, tells registered stage listeners when a new day
 * begins, and may roll for a rescue ending using a chance summed from registered rescue signs.
 * Scenes whose build index is below the island index skip all of this, so the game state stays
 * null there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour, TimeWarper {
	public bool debugFireStage;
	public bool debugMoonStage;
	public bool debugJokerStage;
	public bool debugRescue;

	private static GameController reference;

	public const int SCENE_INDEX_MAINMENU = 1;
	public const int SCENE_INDEX_END = 2;
	public const int SCENE_INDEX_ISLAND = 3;
	/// <summary>
	/// Set on quit or on exit to the main menu, and cleared in Awake. While it is true, the
	/// unregister methods return early, so objects destroyed during teardown leave the lists as
	/// they are.
	/// </summary>
	public static bool EXITING;

	private GameObject player;
	private GameState gameState;
	private static Transform objectParentRef;
	private List<StageListener> stageListeners = new List<StageListener>();
	private List<RescueSign> rescueSigns = new List<RescueSign>();

	/// <summary>
	/// Seconds of real time between time steps. It is also the amount added to timePlayed per step,
	/// so saved play time grows in steps of 20.
	/// </summary>
	private const int checkDelay = 20;
	private float nextCheckTime;
	private float rescueChance;

	#region game runtime data

	/// <summary>
	/// Played-time threshold for the next rescue roll. It starts at 0, so the first check after
	/// loading rolls once any time has been played.
	/// </summary>
	private float nextRescueCheck;

	#endregion

	private void OnApplicationQuit() {
		EXITING = true;
	}

	public GameState GetGameState() {
		return gameState;
	}

	public void RandomizeNewPlayer() {
		gameState.newPlayer = true;
		gameState.player = null;
		gameState.playerName = NameLoader.GetRandomName();
		// Integer Random.Range excludes its upper bound, giving hair 1 to 12 and beard 1 to 13.
		gameState.playerHair = Random.Range(1, 13);
		gameState.playerBeard = Random.Range(1, 14);
	}

	public void UpdateStage() {
		for (var i = 0; i < stageListeners.Count; i++)
			stageListeners[i].SetupNewStage();
	}

	public void RegisterStageListener(StageListener l) {
		if (!stageListeners.Contains(l))
			stageListeners.Add(l);
	}

	public void UnregisterStageListener(StageListener l) {
		if (EXITING) return;
		stageListeners.Remove(l);
	}

	public void RegisterRescueSing(RescueSign s) {
		rescueSigns.Add(s);
		UpdateRescueChance();
	}

	public void UnRegisterRescueSing(RescueSign s) {
		if (EXITING) return;
		rescueSigns.Remove(s);
		UpdateRescueChance();
	}

	void Awake() {
		EXITING = false;
		if (SceneManager.GetActiveScene().buildIndex < SCENE_INDEX_ISLAND)
			return;
		SerialisazionUtil.CheckSaveFolder();
		gameState = SerialisazionUtil.LoadGame();
		if (gameState == null) {
			Debug.Log("initializing new gamestate!");
			gameState = new GameState();
			//set first time stuff, randomizations...
			RandomizeNewPlayer();
			gameState.newGame = true;
		}
		// Adding 0 recomputes daysPassed from the loaded time without advancing it, and also
		// resets nextCheckTime relative to the current time.
		nextCheckTime = checkDelay;
		UpdateTimePlayed(0);
		World.GetRef().RegisterWarper(this);
	}

	private void Start() {
		if (SceneManager.GetActiveScene().buildIndex < SCENE_INDEX_ISLAND)
			return;
		player = GameObject.FindGameObjectWithTag("Player");
		ObjectTracker.GetRef().Reset();
		UpdateRescueChance();
		SceneInitializer.InitLevel(gameState);
		SceneFader.GetRef().FadeIn();
	}

	public GameObject GetPlayerRef() {
		if (player == null)
			player = GameObject.FindGameObjectWithTag("Player");
		return player;
	}

	public static GameController GetRef() {
		if (reference == null)
			reference = FindObjectOfType<GameController>();
		return reference;
	}

	public float GetRecueChance() {
		return rescueChance;
	}

	public void ExitGame() {
		EXITING = true;
		LoadingGUI.GetRef().SetActive(true);
		SceneManager.LoadSceneAsync(SCENE_INDEX_MAINMENU);
	}

	public static Transform GetDynamicObjectParentRef() {
		if (objectParentRef == null)
			objectParentRef = GameObject.Find("DynamicObjects").transform;
		return objectParentRef;
	}

	public void PlayerDeath(int damCause) {
		string text = "The sailor " + gameState.playerName;
		string lower = text + " met his end on an unknown island...";

		switch (damCause) {
			case PlayerActor.DAMAGE_CAUSE_STARVATION:
				lower = text + " ran out of provisions...";
				break;
			case PlayerActor.DAMAGE_CAUSE_FIRE:
				lower = text + " played with fire and got burned...";
				break;
			case PlayerActor.DAMAGE_CAUSE_CREATURE:
				lower = text + " was picked apart by the vicious wildlife...";
				break;
			case PlayerActor.DAMAGE_CAUSE_NECROS:
				lower = text + " was drawn into the void by dark forces...";
				break;
		}

		InfoTextDisplay.GetRef().DisplayText(lower);

		gameState.deadNames.Add(gameState.playerName);
		// Hair and beard are stored as a two-element array, kept in the same order as deadNames.
		gameState.deadDecals.Add(new[] {gameState.playerHair, gameState.playerBeard});

		SceneFader.GetRef().FadeDeath();
	}

	void Update() {
		int index = SceneManager.GetActiveScene().buildIndex;
		if (index < SCENE_INDEX_ISLAND)
			return;
		// UpdateTimePlayed resets nextCheckTime to now plus 20, so a long stall still adds only
		// one 20-second step.
		if (Time.time > nextCheckTime) {
			UpdateRescueChance();
			UpdateTimePlayed(checkDelay);
		}


		if (debugFireStage) {
			Instantiate((GameObject) Resources.Load("Prefabs/World/EVTFireStage"));
		}


		if (debugMoonStage) {
			Instantiate((GameObject) Resources.Load("Prefabs/World/EVTStormStage"));
		}

		if (debugJokerStage) {
			Instantiate((GameObject) Resources.Load("Prefabs/World/EVTJokerStage"));
		}

		// Each debug flag spawns its stage only once, then clears.
		debugFireStage = debugMoonStage = debugJokerStage = false;
	}

	private void UpdateTimePlayed(int add) {
		nextCheckTime = Time.time + checkDelay;
		int timePlayed = gameState.timePlayed;
		timePlayed += add;
		gameState.timePlayed = timePlayed;
		// For example, if a day lasted 600 seconds, 1250 played seconds would give day 2.
		int daysPassed = Mathf.FloorToInt(timePlayed / World.DAY_LENGTH);
		int daysPassedOld = gameState.daysPassed;
		gameState.daysPassed = daysPassed;
		// Only a forward change notifies listeners, so reloading on the saved day triggers no
		// stage setup.
		if (daysPassed > daysPassedOld) {
			//we have changed day, check event stage is neccesary
			Debug.Log("game stage change via passing time!");
			for (int i = 0; i < stageListeners.Count; i++)
				stageListeners[i].SetupNewStage();
		}
		CheckRescue();
	}

	private void CheckRescue() {
		if (gameState.timePlayed > nextRescueCheck || debugRescue) {
			// The next roll comes 600 played seconds into the following day; on day 3 the
			// threshold is 4 day lengths plus 600.
			nextRescueCheck = (gameState.daysPassed + 1) * World.DAY_LENGTH + 600;
			Debug.Log("setting next rescue check to: " + nextRescueCheck);
			// Random.value lies in 0 to 1, so rescueChance is read as a percentage. A rescue also
			// needs the minimum day count and an active, living player.
			bool rescue = gameState.daysPassed >= GlobalConstants.MIN_DAYS_RESCUE &&
			              Random.value <= rescueChance / 100 &&
			              GetPlayerRef().activeSelf && GetPlayerRef().GetComponent<PlayerActor>().IsAlive();
			if (rescue || debugRescue) {
				Debug.Log("Rescue game end!");
				InfoTextDisplay.GetRef().DisplayText("Finally, a ship has spotted your signals<BR>and is here to take you back home...");
				CutsceneUtil.GetRef().DoRescueScene();
				SceneFader.GetRef().FadeEnd(12);
				debugRescue = false;
			}
		}
	}

	public void UpdateRescueChance() {
		var typeValues = new[] {0f, 0f, 0f};
		var typeCounts = new[] {0, 0, 0};
		float total = 0;
		for (int i = 0; i < rescueSigns.Count; i++) {
			RescueSign s = rescueSigns[i];
			RescueSign.SignType type = s.GetSignType();
			int index = 0;
			switch (type) {
				case RescueSign.SignType.STANDARD:
					index = 0;
					break;
				case RescueSign.SignType.FLAG:
					index = 1;
					break;
				case RescueSign.SignType.FIRE:
					index = 2;
					break;
			}
			// Each extra sign of the same type counts less: the sign at position n (0-based) is
			// scaled by 1 - 0.075n, floored at 0. The third flag therefore counts 85%, and the
			// fifteenth and later count nothing. Any type not listed falls into index 0.
			typeValues[index] += s.GetRescueValue() * Mathf.Max(0, 1 - typeCounts[index] * 0.075f);
			typeCounts[index]++;
		}
		for (int j = 0; j < typeValues.Length; j++)
			total += typeValues[j];
		rescueChance = total;
	}

	/// <summary>
	/// Warped seconds go through the same step as normal play, so day changes and rescue rolls
	/// still fire.
	/// </summary>
	public void TimeWarp(int seconds) {
		UpdateTimePlayed(seconds);
	}
}
