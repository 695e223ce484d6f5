/*
 * Saves and restores the game's state. SaveInfoControl turns each scene object's Saveable
 * properties, position, rotation and container contents into SaveInfo dictionaries. SaveInfoUtil
 * gathers these into an IslandSave, and SerialisazionUtil writes the whole GameState with
 * BinaryFormatter and reads it back through a binder that admits only listed types.
 * SceneInitializer does the reverse when a level starts: it recreates objects from the saved
 * island or runs the spawners, then places and sets up the player. SceneFader chooses what happens
 * when a fade-out ends, and CutsceneUtil runs timed camera sequences. Collecting objects for a
 * save depends on a per-object stored flag that GetSaveInfo sets and ResetSaveControls clears
 * after each write.
 */
using System.Security.Cryptography;
using UnityEngine.UI;
using System.IO;
using System.Reflection;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;
using Pathfinding;
using System.Linq;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
public class PlayerDecalUtil {
    /// <summary>
    /// Attaches one hair decal and one beard decal to the player's head bone, each picked by the
    /// index in the game state. For example, playerHair 2 loads "Prefabs/Decals/hair2". If no
    /// prefab exists at that path, Resources.Load returns null and Instantiate throws.
    /// </summary>
    public static void SetPlayerDecals(GameObject player)
    {
        Transform headTrans = player.transform.Find("Player/Armature/Main/Spine/Head");
        GameState gameState = GameController.GetRef().GetGameState();

        String hairDecalDir = "Prefabs/Decals/hair" + gameState.playerHair;
        GameObject hairDecalObj = (GameObject)Resources.Load(hairDecalDir);
        GameObject hairInstance = GameObject.Instantiate(hairDecalObj);
        // The decal is parented to the head first and then zeroed in local space, so it sits at
        // the head's origin and follows the head's animation.
        hairInstance.transform.parent = headTrans;
        hairInstance.transform.localPosition = Vector3.zero;
        // LookRotation of -forward turns the decal 180 degrees about the head's up axis, so it
        // faces backwards in the head's local frame.
        hairInstance.transform.localRotation = Quaternion.LookRotation(-Vector3.forward);

        String beardDecalDir = "Prefabs/Decals/beard" + gameState.playerBeard;
        GameObject beardDecalObj = (GameObject)Resources.Load(beardDecalDir);
        GameObject beardInstance = GameObject.Instantiate(beardDecalObj);
        beardInstance.transform.parent = headTrans;
        beardInstance.transform.localPosition = Vector3.zero;
        beardInstance.transform.localRotation = Quaternion.LookRotation(-Vector3.forward);
    }

    public PlayerDecalUtil()
    {
    }
}
/// <summary>
/// Remembers which action to take when a fade-out finishes. Each Fade* method stores a mode plus
/// its parameters and then starts the cover fade, and FadeOutFinished acts on what was stored.
/// </summary>
public class SceneFader : MonoBehaviour {
    static SceneFader reference;
    public const int MODE_FADE_IN = 0;
    public const int MODE_FADE_TRANSITION = 1;
    public const int MODE_FADE_SAVE = 2;
    /// <summary>
    /// Holds one of the three MODE_ constants. MODE_FADE_IN has no branch in FadeOutFinished, so a
    /// fade-out that ends in that mode does nothing.
    /// </summary>
    private int fademode;
    private int warpTime;
    private int loadingScene;
    private string savetxt;
    private int fatigueRestore;
    private int foodDecay;
    private int waterDecay;
    
    /// <summary>
    /// Finds the scene's SceneFader lazily and caches it. The static cache is only refreshed once
    /// the cached object compares equal to null, as it does after its scene has been unloaded.
    /// </summary>
    public static SceneFader GetRef(){
      if (reference == null){
             reference = GameObject.FindObjectOfType<SceneFader>();
      }
      return reference;
    }
    
    public void FadeIn()
    {
        fademode = MODE_FADE_IN;
        CoverFader.GetRef().FadeIn();
    }

    /// <summary>
    /// Prepares a transition to the end scene, with the delay passed on to the cover fade. Scene
    /// loading waits for FadeOutFinished.
    /// </summary>
    public void FadeEnd(int delay)
    {
        fademode = MODE_FADE_TRANSITION;
        loadingScene = GameController.SCENE_INDEX_END;
        CoverFader.GetRef().FadeOut(delay);
    }

    /// <summary>
    /// Death and reset both reload the active scene by its build index. Whatever the save records
    /// for the player decides how the level comes back up.
    /// </summary>
    public void FadeDeath()
    {
        Debug.Log("fade death!");
        fademode = MODE_FADE_TRANSITION;
        loadingScene = SceneManager.GetActiveScene().buildIndex;
        CoverFader.GetRef().FadeOut();
    }

    public void FadeReset()
    {
        fademode = MODE_FADE_TRANSITION;
        loadingScene = SceneManager.GetActiveScene().buildIndex;
        CoverFader.GetRef().FadeOut();
    }

    /// <summary>
    /// Stores the sleep or rest parameters so they can be applied while the screen is dark, then
    /// starts the fade-out.
    /// </summary>
    public void FadeSave(String txt, int fRestore, int eDecay, int wDecay, int time)
    {
        fademode = MODE_FADE_SAVE;
        savetxt = txt;
        fatigueRestore = fRestore;
        foodDecay = eDecay;
        waterDecay = wDecay;
        warpTime = time;
        CoverFader.GetRef().FadeOut();
    }

    public void FadeOutFinished()
    {
        // Shows the loading GUI and saves before starting the async load. The save captures the
        // scene as it stands before it unloads, and EXITING is set for other code that checks it
        // during the switch.
        if (fademode == MODE_FADE_TRANSITION)
        {
            LoadingGUI lGui = LoadingGUI.GetRef();
            lGui.SetActive(true);
            SerialisazionUtil.SaveGame();
            GameController.EXITING = true;
            SceneManager.LoadSceneAsync(loadingScene); 
        }
        else if (fademode == MODE_FADE_SAVE)
        {
            GameObject player = GameController.GetRef().GetPlayerRef();
            PlayerActor pActor = player.GetComponent<PlayerActor>();
            // fatigueRestore is used twice, once as rest and once as health. For example, a value
            // of 30 rests 30 and heals 30, while food and water fall by their own decay values.
            pActor.Rest(fatigueRestore);
            pActor.RemoveEnergy(foodDecay);
            pActor.RemoveWater(waterDecay);
            pActor.AddHealth(fatigueRestore);
            // The stats and the time warp are applied before SaveGame, so the file holds the state
            // after resting. Fading back in and showing the text come last.
            World.GetRef().TimeWarp(warpTime);
        
            SerialisazionUtil.SaveGame();
            FadeIn();
            InfoTextDisplay.GetRef().DisplayText(savetxt);
        
        }
    }
    
}
/// <summary>
/// Builds the level state when a scene starts. InitLevel is the entry point. It caches the spawn
/// holder, restores or spawns world objects, sets up the player and, for some flag combinations,
/// saves right away.
/// </summary>
public class SceneInitializer {
    /// <summary>
    /// Parent transform whose children are the possible player spawn points. Init fills it before
    /// InitPlayer reads it.
    /// </summary>
    static Transform playerSpawns;
    
    private static void Init() {
        CheckScene();
        GameObject spawnHolder = GameObject.Find("PlayerSpawns");
        playerSpawns = spawnHolder.transform;
    }

    /// <summary>
    /// Only logs when a required root object is missing and does not stop. Init then reads the
    /// PlayerSpawns transform directly.
    /// </summary>
    private static void CheckScene() {
        GameObject go = GameObject.Find("World");
        if (go == null) {
            Debug.LogError("scene missing objects!"); 
        }
        go = GameObject.Find("Scene");
        if (go == null) {
            Debug.LogError("scene missing objects!"); 
        }
        go = GameObject.Find("PlayerSpawns");
        if (go == null) {
            Debug.LogError("scene missing objects!"); 
        }
        go = GameObject.Find("DynamicObjects");
        if (go == null) {
            Debug.LogError("scene missing objects!"); 
        }
    }

    public static void InitLevel(GameState gameState) {
        Init();
        int sceneIndex = SceneManager.GetActiveScene().buildIndex;
        Debug.Log("Level init: " + sceneIndex + " new player: "+gameState.newPlayer);

        // Worked out before the flags are cleared at the end of this method. New game plus new
        // player gives false. A new player on an existing game, or any player reset, gives true.
        bool savePlayer = (gameState.newPlayer && !gameState.newGame) || gameState.playerReset;

        //get first part of story played
        if (gameState.newPlayer) {
            InfoTextDisplay.GetRef().DisplayText("After a terrible storm, the sailor "+gameState.playerName+" finds himself marooned in the south sea...");
        }

        //instantiate tutorial prefab if new game.
        if (gameState.newGame) {
            GameObject.Instantiate((GameObject)Resources.Load("Prefabs/Misc/Tutorial"));
        }

        //do some setup with staged spawners
        StagedSpawner[] stagedSpawners = GameObject.FindObjectsOfType<StagedSpawner>();
        for (int i = 0; i < stagedSpawners.Length; i++) {
            stagedSpawners[i].SetupStage();
        }

        IslandSave savedIsland = gameState.island;
        if (savedIsland != null) {
            Debug.Log("Found island save file, initializing scene from save!");
            // DestroyImmediate removes the scene's dynamic objects in this frame, so only the
            // recreated saved copies exist afterwards. Static objects stay and take their saved
            // values by ID.
            RemoveDynamicPrefabs();

            InitLevelFromSave(savedIsland);

        } else {
            Debug.Log("No island save found, starting standard init!");
            // Without an island save, every Spawner in the scene runs its initial spawns.
            Spawner[] spawners = GameObject.FindObjectsOfType<Spawner>();
            for (int i = 0; i < spawners.Length; i++) {
                spawners[i].DoInitialSpawns();
            }
        }

        //warp a bit if not new game.
        if (!gameState.newGame && gameState.newPlayer) {
            World world = GameObject.FindObjectOfType<World>();
            world.TimeWarp(300);
        }


        //init player specific
        InitPlayer(gameState);

        // The flags are cleared before the optional save, so the written GameState no longer marks
        // the player or game as new.
        gameState.newPlayer = false;
        gameState.newGame = false;
        gameState.playerReset = false;
        if (savePlayer) {
            SerialisazionUtil.SaveGame();
        }
    }

    /// <summary>
    /// Dynamic objects are rebuilt from their prefabs. Static objects already exist in the scene
    /// and are matched by staticID.
    /// </summary>
    private static void InitLevelFromSave(IslandSave islandSave) {

        List<SaveInfo> dynamicObjects = islandSave.dynamicObjects;
        for (int i = 0; i < dynamicObjects.Count; i++) {
            SaveInfo si = dynamicObjects[i];
            SaveInfoUtil.Create(si);
        }

        List<SaveInfo> staticObjects = islandSave.staticObjects;
        for (int i = 0; i < staticObjects.Count; i++) {
            SaveInfo si = staticObjects[i];
            String staticid = si.GetStaticID();

            // Looks up all controls again for each saved static entry. Every static control whose
            // staticID equals the saved ID receives the same SaveInfo, and a saved ID with no
            // match is ignored.
            SaveInfoControl[] saveInfos = GameObject.FindObjectsOfType<SaveInfoControl>();
            for (int j = 0; j < saveInfos.Length; j++) {
                SaveInfoControl sic = saveInfos[j];
                if (sic.IsStatic() && sic.staticID.Equals(staticid)) {
                    sic.SetSaveInfo(si);
                }
            }
        }
    }

    private static void RemoveDynamicPrefabs() {
        SaveInfoControl[] saveInfos = GameObject.FindObjectsOfType<SaveInfoControl>();
        for (int i = 0; i < saveInfos.Length; i++) {
            if (!saveInfos[i].IsStatic()) {
                GameObject.DestroyImmediate(saveInfos[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Applies the saved player data first, so the spawn placement below can override the restored
    /// position for new or reset players.
    /// </summary>
    private static void InitPlayer(GameState gameState) {
        GameObject player = GameController.GetRef().GetPlayerRef();

        if (gameState.player != null) {
            SaveInfo savedPlayer = gameState.player;
            SaveInfoControl playerSaveControl = player.GetComponent<SaveInfoControl>();
            playerSaveControl.SetSaveInfo(savedPlayer);
        }
        
        // Decals
        PlayerDecalUtil.SetPlayerDecals(player);

        if (gameState.newGame) {
            // Starting build plans are added only on a brand-new game.
            PlayerBuildControls.AddInitialPlans();
        }

        if (gameState.newGame || gameState.newPlayer) {
            PlayerActor pActor = player.GetComponent<PlayerActor>();
            // Starting stats for a new player: health 80, food 50, water 70, fatigue 10.
            pActor.SetHealth(80);
            pActor.SetFood(50);
            pActor.SetWater(70);
            pActor.SetFatigue(10);
            
            // Random.Range with ints excludes the maximum. With 4 spawn children, for example, the
            // index is 0 to 3.
            int spawnIndex = UnityEngine.Random.Range(0, playerSpawns.childCount);
            Transform spawnTrans = playerSpawns.GetChild(spawnIndex);
            Vector3 pos = spawnTrans.position;
            SetPlayerToPos(player, pos);

            //spawn initial items right beside the player on spawn!
            GameObject startSpawner = (GameObject)Resources.Load("Prefabs/World/StartItemSpawner");
            // Spawns the starting items at the chosen spawn point, before the player is placed.
            GameObject spawner = GameObject.Instantiate<GameObject>(startSpawner, pos, Quaternion.identity);
            spawner.GetComponent<Spawner>().DoInitialSpawns();

            CutsceneUtil.GetRef().DoNewPlayerScene();
        } else if (gameState.playerReset) {
            int spawnIndex = UnityEngine.Random.Range(0, playerSpawns.childCount);
            Transform spawnTrans = playerSpawns.GetChild(spawnIndex);
            Vector3 pos = spawnTrans.position;
            SetPlayerToPos(player, pos);
            
        } 
    }

    /// <summary>
    /// Drops the spawn point onto the ground. A ray is cast down from 50 units above the point, 80
    /// units long, against the "Ground" layer only, so terrain from 50 above to 30 below the point
    /// can be found. For example, spawn y=10 casts from y=60 to y=-20, and a hit at y=4 places the
    /// player at y=7. On a miss the player is put at the unmodified point.
    /// </summary>
    private static void SetPlayerToPos(GameObject player, Vector3 spawnPos) {
        Vector3 rayPos = spawnPos + Vector3.up * 50;
        // NameToLayer gives the layer index, and shifting 1 by it turns that index into a bit mask
        // for Raycast.
        LayerMask mask = 1 << LayerMask.NameToLayer("Ground");
        RaycastHit rayResult;
        if (Physics.Raycast(rayPos, -Vector3.up, out rayResult, 80, mask))
        {
            spawnPos = rayResult.point + Vector3.up * 3;
        }
        else
        {
            Debug.LogError("raycast for player spawn failed! spawn pos: " + spawnPos);
        }
        player.transform.position = spawnPos;
    }
}
/// <summary>
/// The root object written to the save file. Everything in it, including nested SaveInfo property
/// values, must be serializable and must pass the load binder's type checks.
/// </summary>
[Serializable]
public class GameState {

    public bool newGame;
    public bool newPlayer;
    public bool playerReset;
    public string playerName;
    public int playerHair;
    public int playerBeard;
    public int daysPassed;
    public int godStage;
    /// <summary>
    /// Each int array in deadDecals is stored as its own element of the list.
    /// </summary>
    public List<String> deadNames = new List<String>(); //which players have been killed.
    public List<int[]> deadDecals = new List<int[]>();
    public ArrayList unlockedPlans = new ArrayList();
    public List<int> collectedMsgIDs = new List<int>();
    public ArrayList usedPlans = new ArrayList();
    
    /// <summary>
    /// The last saved player object data. InitPlayer applies it when it is not null.
    /// </summary>
    public SaveInfo player;
    /// <summary>
    /// Null until the first in-level save creates it. InitLevel uses its presence to choose between
    /// restoring from save and running the spawners.
    /// </summary>
    public IslandSave island;
    public int timePlayed;
}
[Serializable]
public class IslandSave {
    public List<SaveInfo> dynamicObjects;
    public List<SaveInfo> staticObjects;
}
[Serializable]
public class PlayerSave {
    public int[] foundMessages;
    public SaveInfo player;
    public SaveInfo vehicle;
}
[Serializable]
public class ProfileSave {
    public int islandVisits;
}
/// <summary>
/// A flat property bag for one scene object. Keys written by SaveInfoControl include "prefabName",
/// "staticid" (static objects only), "position" as a float[3], "rotation" as a float[4], and, for
/// containers, the parallel "items" and "itempositions" lists.
/// </summary>
[Serializable]
public class SaveInfo {
    public Dictionary<string, object> props;
    public bool stored;

    /// <summary>
    /// prefabName already contains the object's prefabPath. For example, "Items/Crate" becomes
    /// "Prefabs/Items/Crate" for Resources.Load. A missing key throws KeyNotFoundException.
    /// </summary>
    public string GetPrefabDir() {
        string itemName = (string)props["prefabName"];
        string prefabDir = "Prefabs/" + itemName;
        return prefabDir;
    }

    public string GetStaticID() {
        return (string)props["staticid"];
    }

    /// <summary>
    /// Checks for the key first, so bags without "ignore" count as not ignored. A present value
    /// must be a bool or the cast throws.
    /// </summary>
    public bool IsIgnore() {
        if (props.ContainsKey("ignore") && (bool)props["ignore"]) {
            return true;
            
        }
        return false;
    }
}
/// <summary>
/// Bridges a GameObject and its SaveInfo. GetSaveInfo merges the properties of all Saveable
/// components and adds transform and container data. SetSaveInfo applies the transform and
/// container data first and then gives the full bag to every Saveable.
/// </summary>
public class SaveInfoControl : MonoBehaviour {
    /// <summary>
    /// Set once this object has been captured during the current save. It stops objects already
    /// saved inside a container from being saved again, and ResetSaveControls clears it after each
    /// save.
    /// </summary>
    private bool stored;
    public bool isContainer;
    public string staticID;
    public string prefabPath;

    public SaveInfo GetSaveInfo() {

        SaveInfo saveInfo = new SaveInfo();

        Dictionary<string, object> props = new Dictionary<string, object>();
        Saveable[] saveables = GetComponents<Saveable>();
        for (int i = 0; i < saveables.Length; i++) {
            Dictionary<string, object> tmpProps = saveables[i].GetSaveableProps();
            IDictionaryEnumerator en = tmpProps.GetEnumerator();
            while (en.MoveNext()) {
                // Dictionary.Add throws on a duplicate key, so no two Saveable components on the
                // same object may return the same key. The same applies to the keys added in
                // StoreBasicValues.
                props.Add((String)en.Key, en.Value);
            }
        }
        saveInfo.props = props;
        StoreBasicValues(saveInfo);
        stored = true;
        return saveInfo;
    }

    /// <summary>
    /// Basic properties come first, so each Saveable sees the object already moved, reparented and
    /// filled with its container items.
    /// </summary>
    public void SetSaveInfo(SaveInfo si) {
        SetBasicProps(si);
        
        Saveable[] saveables = GetComponents<Saveable>();
        for (int i = 0; i < saveables.Length; i++) {
            saveables[i].SetSavedProps(si.props);
        }
    }

    public void Reset() {
        stored = false;
    }
    public bool IsStored() {
        return stored;
    }

    public bool IsStatic() {
        // An object is static when it has a non-empty staticID. Only static objects survive
        // RemoveDynamicPrefabs and are matched by ID on load.
        return staticID != null && !staticID.Equals(String.Empty);
    }

    /// <summary>
    /// Builds the prefab name from the GameObject name with any instance suffix cut off. For
    /// example, "Crate (1)" becomes "Crate", and with prefabPath "Items" the stored prefabName is
    /// "Items/Crate".
    /// </summary>
    private void StoreBasicValues(SaveInfo si) {
        string goName = gameObject.name;
        int rIndex = goName.IndexOf('(');
        if (rIndex != -1) {
            goName = goName.Substring(0, rIndex);
        }
        goName = goName.Trim();
        string prefabName = this.prefabPath + "/" + goName;
        si.props.Add("prefabName", prefabName);
        if (IsStatic()) {
            si.props.Add("staticid", staticID);
        }

        float[] pos = new float[3] { this.transform.position.x, this.transform.position.y, this.transform.position.z };
        si.props.Add("position", pos);
        // Only logs and draws a debug line for an object far below the world. The value is still
        // stored.
        if (pos[1] < -200) {
            Debug.LogError("storing item at invalid pos: "+ gameObject +" pos: "+ pos + " parent: "+ transform.parent);
            Debug.DrawLine(Vector3.zero, transform.position, Color.red);
        }


        float[] rot = new float[4] { this.transform.rotation.x, this.transform.rotation.y, this.transform.rotation.z, this.transform.rotation.w };
        si.props.Add("rotation", rot);


        // Container items are saved recursively inside this object's bag, and each item's slot
        // index goes into a parallel list. For example, two items in slot 2 and one in slot 5 give
        // itempositions [2, 2, 5]. Items already marked stored are skipped, and an empty container
        // still writes both lists, empty.
        Container container = GetComponentInChildren<Container>(true);
        if (container != null) {
            List<SaveInfo> items = new List<SaveInfo>();
            List<int> itempositions = new List<int>();
            for (int i = 0; i < container.GetSlotCount(); i++) {
                List<GameObject> containedItems = container.GetItemsAt(i);
                if (containedItems == null) {
                    Debug.Log("items null on "+gameObject);
                    continue;
                }
                for (int j = 0; j < containedItems.Count; j++) {
                    GameObject itemObject = containedItems[j];
                    SaveInfoControl itemSaveControl = itemObject.GetComponent<SaveInfoControl>();
                    if (itemSaveControl != null && !itemSaveControl.stored) {
                        SaveInfo itemSaveInfo = itemSaveControl.GetSaveInfo();
                        items.Add(itemSaveInfo);
                        itempositions.Add(i);
                    }
                }
            }
            si.props.Add("items", items);
            si.props.Add("itempositions", itempositions);
        }
        
        si.stored = true;
    }

    /// <summary>
    /// Sets the transform from the saved position and rotation. It then recreates saved container
    /// items and adds them at their saved slot indexes, relying on items and itempositions being
    /// equal-length parallel lists. If this object has a Container, the bag must hold the "items"
    /// key, or the lookup throws.
    /// </summary>
    public virtual void SetBasicProps(SaveInfo si) {
        float[] pos = (float[])si.props["position"];
        Vector3 newPos = new Vector3(pos[0], pos[1], pos[2]);
        if (newPos.y < -200) {
            Debug.Log("restored item at invalid pos: "+ gameObject + " pos: "+ newPos);
            Debug.DrawLine(Vector3.zero, newPos, Color.red);
        }
        float[] rot = (float[])si.props["rotation"];
        Quaternion newRot = new Quaternion(rot[0], rot[1], rot[2], rot[3]);
        this.transform.position = newPos;
        this.transform.rotation = newRot;

        //restore to container
        Container container = GetComponentInChildren<Container>(true);
        if (container != null) {
            List<SaveInfo> items = (List<SaveInfo>)si.props["items"];
            if (items != null) {
                List<int> positions = (List<int>)si.props["itempositions"];
                for (int i = 0; i < items.Count; i++) {
                    SaveInfo it = items[i];
                    int itemPos = positions[i];
                    GameObject item = SaveInfoUtil.Create(it);
                    // An item whose prefab fails to load comes back null and is left out, so its
                    // slot stays empty.
                    if (item != null) container.AddItemAt(itemPos, item,false);
                }
            }            
        }
        if (!this.IsStatic()) {
            // Dynamic objects are put under the shared dynamic-objects parent. This also runs for
            // each item created inside a container, before AddItemAt places it.
            this.transform.parent = GameController.GetDynamicObjectParentRef();
        }
    }
}
public class SaveInfoUtil {
    /// <summary>
    /// Loads the prefab named in the bag, instantiates it and applies the bag. It returns null and
    /// logs when the prefab is missing. The prefab must carry a SaveInfoControl.
    /// </summary>
    public static GameObject Create(SaveInfo si) {
        String prefabDir = si.GetPrefabDir();
        GameObject prefab = (GameObject)Resources.Load(prefabDir);
        if (prefab == null) {
            Debug.LogError("prefab null for dir: "+ prefabDir);
            return null;
        }
        GameObject go = GameObject.Instantiate(prefab);
        SaveInfoControl siControl = go.GetComponent<SaveInfoControl>();
        siControl.SetSaveInfo(si);
        return go;
    }

    public static void ResetSaveControls() {
        // FindObjectsOfTypeAll also returns inactive objects, which FindObjectsOfType skips.
        // Stored flags set on items inactive inside containers are therefore cleared too.
        SaveInfoControl[] sic = Resources.FindObjectsOfTypeAll<SaveInfoControl>();
        for (int i = 0; i < sic.Length; i++) {
            sic[i].Reset();
        }
    }

    /// <summary>
    /// Runs two passes over the active non-static objects. The first captures containers, which
    /// marks their contained items as stored. The second captures the rest and skips anything
    /// already stored, so an item held in a container is saved only inside that container's bag.
    /// Ignored bags are still captured, which marks the object and its contents as stored, but they
    /// are not added.
    /// </summary>
    public static List<SaveInfo> GetDynamicSaveInfos() {
        SaveInfoControl[] saveInfos = GameObject.FindObjectsOfType<SaveInfoControl>();

        List<SaveInfo> saveObjects = new List<SaveInfo>();
        for (int i = 0; i < saveInfos.Length; i++) {
            SaveInfoControl si = saveInfos[i];
            if (!si.IsStatic() && !si.IsStored() && si.isContainer) {
                SaveInfo so = si.GetSaveInfo();
                if (!so.IsIgnore()) {
                    saveObjects.Add(so);
                }
            }
        }
        for (int i = 0; i < saveInfos.Length; i++) {
            SaveInfoControl si = saveInfos[i];
            if (!si.IsStatic() && !si.IsStored()) {
                SaveInfo so = si.GetSaveInfo();
                if (!so.IsIgnore()) {
                    saveObjects.Add(so);
                }
            }
        }
        return saveObjects;
    }
    /// <summary>
    /// Same two passes as GetDynamicSaveInfos, limited to objects with a staticID.
    /// </summary>
    public static List<SaveInfo> GetStaticSaveInfos() {
        SaveInfoControl[] saveInfos = GameObject.FindObjectsOfType<SaveInfoControl>();
         
        List<SaveInfo> saveObjects = new List<SaveInfo>();
        for (int i = 0; i < saveInfos.Length; i++) {
            SaveInfoControl si = saveInfos[i];
            if (si.IsStatic() && !si.IsStored() && si.isContainer) {
                SaveInfo so = si.GetSaveInfo();
                if (!so.IsIgnore()) {
                    saveObjects.Add(so);
                }
            }
        }
        for (int i = 0; i < saveInfos.Length; i++) {
            SaveInfoControl si = saveInfos[i];
            if (si.IsStatic() && !si.IsStored()) {
                SaveInfo so = si.GetSaveInfo();
                if (!so.IsIgnore()) {
                    saveObjects.Add(so);
                }
            }
        }
        return saveObjects;
    }
}
public class SerialisazionUtil {
    /// <summary>
    /// Serialization binder used only when loading. It resolves a type name only if the assembly is
    /// mscorlib, the assembly holding GameState, or Assembly-CSharp-firstpass, the type is not a
    /// delegate serialization holder, and IsAllowedType accepts the resolved type. Otherwise it
    /// throws SerializationException.
    /// </summary>
    private sealed class SaveGameBinder : System.Runtime.Serialization.SerializationBinder {
        public override Type BindToType(string assemblyName, string typeName) {
            string shortName = new AssemblyName(assemblyName).Name;
            if (shortName != "mscorlib" && shortName != typeof(GameState).Assembly.GetName().Name && shortName != "Assembly-CSharp-firstpass") {
                throw new System.Runtime.Serialization.SerializationException("Type not allowed in save file: " + typeName);
            }
            if (typeName.StartsWith("System.DelegateSerializationHolder")) {
                throw new System.Runtime.Serialization.SerializationException("Type not allowed in save file: " + typeName);
            }
            // Type.GetType with an assembly-qualified name returns null when the type cannot be
            // found, and that null is rejected below.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowedType(type)) {
                throw new System.Runtime.Serialization.SerializationException("Type not allowed in save file: " + typeName);
            }
            return type;
        }

        /// <summary>
        /// Checks a type recursively. Arrays are checked by their element type, and delegates are
        /// refused. Every generic argument other than object must pass as well. Types outside the
        /// core library must come from the GameState assembly or firstpass. Core types pass when
        /// they belong to the collections namespaces, or to System as primitives, enums, string,
        /// decimal, DateTime, TimeSpan, Guid or Nullable. For example, List&lt;int&gt; passes
        /// through its int argument and then its namespace, and Dictionary&lt;string, object&gt;
        /// passes because object arguments are skipped.
        /// </summary>
        private static bool IsAllowedType(Type type) {
            if (type.IsArray) {
                return IsAllowedType(type.GetElementType());
            }
            if (typeof(Delegate).IsAssignableFrom(type)) {
                return false;
            }
            if (type.IsGenericType) {
                foreach (Type arg in type.GetGenericArguments()) {
                    if (arg != typeof(object) && !IsAllowedType(arg)) {
                        return false;
                    }
                }
            }
            if (type.Assembly != typeof(object).Assembly) {
                string shortName = type.Assembly.GetName().Name;
                return shortName == typeof(GameState).Assembly.GetName().Name || shortName == "Assembly-CSharp-firstpass";
            }
            if (type.Namespace == "System.Collections" || type.Namespace == "System.Collections.Generic") {
                return true;
            }
            if (type.Namespace == "System") {
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
                    || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>));
            }
            return false;
        }
    }

    public static String GetSaveFolder() {
        return Application.persistentDataPath + "/save";
    }
    public static String GetSaveFilePath() {
        return GetSaveFolder() + "/gamestate.save";
    }
    /// <summary>
    /// Captures the player and island only when the active scene's build index is above the main
    /// menu's. From the menu, the existing GameState is written unchanged. Afterwards, every stored
    /// flag is cleared so the next save collects objects again.
    /// </summary>
    public static void SaveGame() {
        GameObject player = GameController.GetRef().GetPlayerRef();
        GameState gameState = GameController.GetRef().GetGameState();
        int sceneIndex = SceneManager.GetActiveScene().buildIndex;
        if (sceneIndex > GameController.SCENE_INDEX_MAINMENU) {
            PlayerActor pActor = player.GetComponent<PlayerActor>();
            if (pActor.IsAlive()) {
                SaveInfoControl playerSaveControl = player.GetComponent<SaveInfoControl>();
                SaveInfo playerinfo = playerSaveControl.GetSaveInfo();
                gameState.player = playerinfo;
            } else {
                GameController.GetRef().RandomizeNewPlayer();
                
            }

            IslandSave currentIsland;
            if (gameState.island != null) {
                currentIsland = gameState.island;
            } else {
                currentIsland = new IslandSave();
                gameState.island = currentIsland;
            }
            
            List<SaveInfo> dynamics = SaveInfoUtil.GetDynamicSaveInfos();
            List<SaveInfo> statics = SaveInfoUtil.GetStaticSaveInfos();
            // Both lists are collected fresh on each save and replace the island's previous lists.
            currentIsland.dynamicObjects = dynamics;
            currentIsland.staticObjects = statics;

        }

        Debug.Log("Saving game!");
        String saveFile = GetSaveFilePath();
        WriteFile(saveFile, gameState);

        SaveInfoUtil.ResetSaveControls();
    }

    /// <summary>
    /// FileMode.Create overwrites or truncates any existing file. The save folder must already
    /// exist, which CheckSaveFolder ensures.
    /// </summary>
    private static void WriteFile(String saveFile, GameState save) {
        using (FileStream file = File.Open(saveFile, FileMode.Create)) {
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Serialize(file, save);
        }
    }
    
    /// <summary>
    /// Returns null when no save file exists. Otherwise the file is deserialized through
    /// SaveGameBinder, so a type the binder rejects makes this throw. The stream is closed in the
    /// finally block in both cases.
    /// </summary>
    public static GameState LoadGame() {
        String saveFile = GetSaveFilePath();
        Debug.Log("Loading gamestate from path: " + saveFile);
        if (File.Exists(saveFile)) {
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new SaveGameBinder();
            FileStream file = null;
                try {
                    file = File.Open(saveFile, FileMode.Open);
                    return (GameState)formatter.Deserialize(file);
                } catch (Exception e) { throw e; } finally {
                    if (file != null) file.Close();
                }
        }
        return null;
    }

    public static bool SaveGameExists() {
        // Builds the same path as GetSaveFilePath.
        String saveFile = GetSaveFolder() + "/gamestate.save";
        return File.Exists(saveFile);
    }

    /// <summary>
    /// Deletes the whole save folder recursively, so a following SaveGame needs CheckSaveFolder to
    /// recreate it. Errors are only logged.
    /// </summary>
    public static void ResetGame() {
        Debug.Log("Creating new game!");
            try {
            if (Directory.Exists(GetSaveFolder())) {
                Debug.Log("deleting save folder");
                Directory.Delete(GetSaveFolder(), true);
            }
        } catch (Exception e) { Debug.Log(e.Message); }
    }

    public static void CheckSaveFolder() {
        try {
            if (!Directory.Exists(GetSaveFolder())) {
                Debug.Log("re-creating save folder!");
                Directory.CreateDirectory(GetSaveFolder());
            }
        } catch (Exception e) { Debug.Log(e.Message); }
    }

}
/// <summary>
/// Runs one of two timed camera sequences. Each Do* method moves this rig, parents the main camera
/// to its CamPos child, locks player input and makes the player invulnerable, then sets an end
/// time. Update animates the rig until that time and then hands control back.
/// </summary>
public class CutsceneUtil : MonoBehaviour {
    private GameObject shipPrefab;
    private const int MODE_STARTSCENE = 0;
    private const int MODE_ENDSCENE = 1;

    private int mode; 
    private Transform camPos;

    private bool active;
    private float endTime;

    static CutsceneUtil reference;

    public static CutsceneUtil GetRef() {
        if (reference == null) {
            reference = GameObject.FindObjectOfType<CutsceneUtil>();
        }
        return reference;
    }

    void Awake() {
        camPos = transform.Find("CamPos");
        shipPrefab = (GameObject)Resources.Load("Prefabs/Misc/CutSceneShip");
		if (shipPrefab == null) {
			Debug.LogError ("mäp!");
		}
    }

    /// <summary>
    /// Places the rescue ship 600 units along z, turned towards (100, 0, 0). The rig starts at the
    /// ship, turned by -15 degrees about the up axis, with the camera 1000 units behind and 90
    /// above, looking at the ship. Lighting, menus, the inventory, the build controls and the sleep
    /// prompt are switched off, and the scene lasts 20 seconds.
    /// </summary>
    public void DoRescueScene() {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        
        GameObject shipInstance = GameObject.Instantiate(shipPrefab, new Vector3(0,0,600), Quaternion.identity);
        shipInstance.transform.LookAt(new Vector3(100, 0, 0));

        transform.position = shipInstance.transform.position;
        transform.rotation = Quaternion.identity;
        transform.RotateAround(transform.position, Vector3.up, -15);

        camPos.localPosition = new Vector3(0, 90, -1000);
        camPos.LookAt(transform.position);
        GameObject cam = PlayerControls.GetRef().GetMainCam();
        cam.transform.SetParent(camPos);
        cam.transform.localPosition = Vector3.zero;
        cam.transform.localRotation = Quaternion.identity;

        PlayerActor pActor = player.GetComponent<PlayerActor>();
        pActor.SetInvulnerable(true);

        GlobalLight gl = GameObject.FindObjectOfType<GlobalLight>();
        gl.enabled = false;

        GUIControls.GetRef().HideAllMenus();
        GUIControls.GetRef().enabled = false;
        PlayerBuildControls.GetRef().HideGUI();
        Inventory.GetRef().DeactivateCurrentContainer();
        Inventory.GetRef().SetGUIVisible(false);

        SleepPrompt.GetRef().DeactivatePrompt();
        
        PlayerControls.GetRef().SetEnabled(false);
        PlayerBuildControls.GetRef().enabled = false;
        endTime = Time.time + 20;
        active = true;
        mode = MODE_ENDSCENE;
    }

    /// <summary>
    /// Centres the rig on the player and keeps CamPos at its current local offset. The sequence
    /// lasts 10 seconds.
    /// </summary>
    public void DoNewPlayerScene() {
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        transform.position = player.transform.position;

        PlayerControls.GetRef().SetEnabled(false);
        GameObject cam = PlayerControls.GetRef().GetMainCam();
        cam.transform.SetParent(camPos);
        cam.transform.localPosition = Vector3.zero;
        cam.transform.localRotation = Quaternion.identity;

        PlayerActor pActor = player.GetComponent<PlayerActor>();
        pActor.SetInvulnerable(true);

        endTime = Time.time + 10;
        active = true;
        mode = MODE_STARTSCENE;
    }
    
    void Update() {

        if (active) {
            if (mode == MODE_STARTSCENE) {
                // Start scene: the rig turns at 10 degrees per second while CamPos moves outward
                // along its own offset direction at 2 units per second. A zero offset normalizes
                // to zero, so the camera would then stay in place.
                transform.Rotate(Vector3.up, 10 * Time.deltaTime);
                Vector3 camPosDir = camPos.localPosition;
                camPosDir.Normalize();
                Vector3 camPosNew = camPos.localPosition + camPosDir * Time.deltaTime * 2;
                camPos.localPosition = camPosNew;
            } else if (mode == MODE_ENDSCENE) {
                transform.Rotate(Vector3.up, 2 * Time.deltaTime);
                // End scene: the horizontal direction is taken from the camera offset back toward
                // the rig, so the starting offset (0, 90, -1000) gives (0, 0, 1). The camera moves
                // along it at 60 units per second and sinks 2 units per second, while fog density
                // eases toward 0.001.
                Vector3 camEndDir = -camPos.localPosition;
                camEndDir.y = 0;
                camEndDir.Normalize();
                Vector3 camPosEnd = camEndDir * Time.deltaTime * 60 + Vector3.down * Time.deltaTime * 2;

                camPos.localPosition += camPosEnd;

                camPos.LookAt(transform.position);
                RenderSettings.fogDensity = Mathf.Lerp(RenderSettings.fogDensity, 0.001f, Time.deltaTime * 0.5f);
            }

            // When time runs out, only invulnerability, the camera and player input are restored.
            // Everything else the rescue scene switched off stays off.
            if (Time.time > endTime) {
                GameObject player = GameObject.FindGameObjectWithTag("Player");

                PlayerActor pActor = player.GetComponent<PlayerActor>();
                pActor.SetInvulnerable(false);
                PlayerControls.GetRef().ResetCamera();

                PlayerControls.GetRef().SetEnabled(true);
                active = false;

            }
        }
    }
}
/// <summary>
/// Keyboard and mouse fly camera: F3 toggles between the player camera and this camera, and F4
/// switches player movement off and this movement on, or the reverse.
/// </summary>
public class FreeCamController : MonoBehaviour {
        private bool active;
        private PlayerControls pControls;
        private Camera pCam;
        private Camera myCam;
        private float rotationY;
        private float rotateSpeed = 150;

        private void Awake() {
            Destroy(gameObject);
        }
        void Update() {
            if (Input.GetKeyDown(KeyCode.F3)) {
                pCam.enabled = !pCam.enabled;
                myCam.enabled = !myCam.enabled;
            }
            if (Input.GetKeyDown(KeyCode.F4)) {
                if (!active) {
                    pControls.SetMovementEnabled(false);
                    active = true;

                } else {
                    pControls.SetMovementEnabled(true);
                    active = false;

                }
            }
            if (active) {
                // Moves at 10 units per second, or 20 while Left Shift is held, along the object's
                // local axes, since Translate works in self space by default.
                int speed = 10;
                if (Input.GetKey(KeyCode.LeftShift)) {
                    speed = 20;
                }
                float h = Input.GetAxis("Horizontal");
                float v = Input.GetAxis("Vertical");
                
                Vector3 trans = Vector3.right * h * Time.deltaTime * speed;
                Vector3 trans2 = Vector3.forward * v * Time.deltaTime * speed;
                transform.Translate(trans);
                transform.Translate(trans2);

                // Vertical mouse movement builds up pitch, which is clamped to plus or minus 80
                // degrees and applied negated. Horizontal mouse movement yaws the object about its
                // local up axis at 150 degrees per second per unit of input.
                rotationY += Input.GetAxis("Mouse Y") * rotateSpeed * Time.deltaTime;
                rotationY = Mathf.Clamp(rotationY, -80, 80);
                Vector3 camEulers = transform.localEulerAngles;
                camEulers.x = -rotationY;
                transform.localEulerAngles = camEulers;

                float xAxis = Input.GetAxis("Mouse X");
                transform.Rotate(Vector3.up * Time.deltaTime * xAxis * rotateSpeed);
            }
        }
}
