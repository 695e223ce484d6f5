// Jobs 1-3, 22-24, 27 (menus, new game, sleep/save/continue, death, rescue and bounds, in-game menu) and the rules under them.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using DT = Actor.DamageType;

/// <summary>
/// Each test makes its own Play, so each starts at the splash screen with a fresh temporary save
/// folder and the same seed. The static helpers look objects up again on every use because scenes
/// reload and the player object is replaced when the sailor dies.
/// </summary>
public class FlowTests
{
    /// <summary>
    /// Path prefixes for the main menu buttons, the sleep prompt and the in-game menu, as they
    /// appear in the printed screen and in click commands. Each ends in a slash so a child name can
    /// be appended.
    /// </summary>
    const string Menu = "MainMenu/MenuButtons/", Sleep = "HUD/HUDCanvas/SleepPrompt/Prompt/", InGame = "HUD/HUDCanvas/MenuGUI/";

    /// <summary>
    /// These tests read build index 0 as the splash, 1 as the main menu and 3 as the island. Index
    /// 2 is the scene the rescue ending passes through before the menu.
    /// </summary>
    static int SceneIndex => SceneManager.GetActiveScene().buildIndex;
    /// <summary>
    /// Found by tag on every access. After a death or a scene load this returns the new player, or
    /// null while there is none.
    /// </summary>
    static GameObject Player => GameObject.FindGameObjectWithTag("Player");
    static PlayerActor Actor => Player.GetComponent<PlayerActor>();
    /// <summary>
    /// Read through GameController each time rather than kept in a field, so it always reflects the
    /// scene loaded now.
    /// </summary>
    static GameState State => GameController.GetRef().GetGameState();
    /// <summary>
    /// The save path the tests expect inside the Play's folder. Job02 writes a broken file to this
    /// same path, and Job22 waits for it to appear after sleeping.
    /// </summary>
    static string SaveFile(Play p) => Path.Combine(p.Dir, "save", "gamestate.save");

    // splash, menu, New game, the intro over
    static string Begin(Play p, string wait = "wait 11") => p.Do("wait 4", "click " + Menu + "NewGameBtn", wait);

    // "count" prints "Name n, Name n"
    static Dictionary<string, int> Counts(string printed) => printed.Split('\n')[1].Trim().Split(", ")
        .Select(s => s.Split(' ')).ToDictionary(a => a[0], a => int.Parse(a[1]));

    /// <summary>
    /// Loads a prefab from Resources and drops it onto the ground under the given point. The ray
    /// starts 50 above and reaches 100 down, hitting only the Ground layer. If nothing is hit,
    /// hit.point keeps its default of Vector3.zero and the object appears at the origin.
    /// </summary>
    static GameObject Place(string path, Vector3 at)
    {
        Physics.Raycast(at + Vector3.up * 50, Vector3.down, out RaycastHit hit, 100, 1 << LayerMask.NameToLayer("Ground"));
        var go = Object.Instantiate((GameObject)Resources.Load(path), hit.point, Quaternion.identity);
        // Job22 expects a Shelter placed this way to show up among the saved island's dynamic
        // objects, so it goes under the same parent as the other dynamic objects.
        go.transform.parent = GameController.GetDynamicObjectParentRef();
        return go;
    }

    /// <summary>
    /// True when any child of PlayerSpawns lies within 1 unit of pos in x and z; height is ignored.
    /// Example: a spawn at (10, 2, 5) and a player at (10.6, 3, 5.5) are about 0.78 apart, so the
    /// player counts as at the spawn.
    /// </summary>
    static bool AtSpawnPoint(Vector3 pos) => GameObject.Find("PlayerSpawns").transform.Cast<Transform>()
        .Any(s => new Vector2(s.position.x - pos.x, s.position.z - pos.z).magnitude < 1f);

    /// <summary>
    /// Overload for conditions that do not need to look at the printed text.
    /// </summary>
    static string PlayUntil(Play p, System.Func<bool> done, int seconds) => PlayUntil(p, _ => done(), seconds);
    /// <summary>
    /// Plays in half-second waits until done returns true or seconds * 2 waits have run, and
    /// returns everything printed meanwhile. done is checked before each wait, the first time with
    /// the empty string, so a condition that is already true runs no wait at all. Example: seconds
    /// 15 allows up to 30 waits, 15 s of game time. Running out is not an error here; each caller
    /// asserts afterwards.
    /// </summary>
    static string PlayUntil(Play p, System.Func<string, bool> done, int seconds)
    {
        string o = "";
        for (int i = 0; i < seconds * 2 && !done(o); i++) o += p.Do("wait 0.5");
        return o;
    }

    /// <summary>
    /// The splash must still show at 2.9 s and the menu scene must be loaded 0.2 s later, which
    /// pins the splash delay between those two times.
    /// </summary>
    [Fact]
    public void Job01_SplashLoadsTheMenuAfterItsDelay()
    {
        using var p = new Play();
        Assert.Contains("SplashCanvas/Title: Marooned", p.Do("wait 2.9", "show"));
        Assert.Equal(0, SceneIndex);
        var o = p.Do("wait 0.2", "show");
        Assert.Equal(1, SceneIndex);
        Assert.Contains(Menu + "NewGameBtn/Text: New game", o);
        Assert.DoesNotContain("SplashCanvas", o);
    }

    /// <summary>
    /// Two runs on one save folder. The first run checks the menu with no save and stores settings.
    /// The second checks that the settings were kept and that an unreadable save is refused without
    /// leaving the menu.
    /// </summary>
    [Fact]
    public void Job02_MainMenuButtons()
    {
        string dir;
        using (var p = new Play())
        {
            dir = p.Dir;
            p.Do("wait 3.5", "click " + Menu + "ContinueBtn");   // no save: Continue is disabled, nothing loads
            Assert.False(Play.Find<MainMenu>().transform.Find("MenuButtons/ContinueBtn").GetComponent<Button>().interactable);
            Assert.Equal(1, SceneIndex);
            p.Do("click " + Menu + "SettingsBtn", "slide MainMenu/SettingsScreen/SliderAudio 0.4",
                "slide MainMenu/SettingsScreen/SliderMouse 2", "click MainMenu/SettingsScreen/CloseBtn");
            Assert.Equal(0.4f, AudioListener.volume);
            Assert.DoesNotContain("SettingsScreen", p.Do("show"));
            p.Do("click " + Menu + "QuitBtn");
            Assert.True(Engine.quitRequested);
            // Cleared so the flag set by Quit does not carry into later tests in the same process.
            Engine.quitRequested = false;
        }
        // Written between the runs, while no host is open, so the second Play finds a save file
        // that is not a valid saved game.
        Directory.CreateDirectory(Path.Combine(dir, "save"));
        File.WriteAllText(Path.Combine(dir, "save", "gamestate.save"), "not a saved game");
        using (var p = new Play(dir))   // the next run: the settings kept, a broken save refused
        {
            var o = p.Do("wait 3.5", "click " + Menu + "SettingsBtn", "show", "click MainMenu/SettingsScreen/CloseBtn");
            // A printed slider line reads value / maximum; the values set in the first run come
            // back.
            Assert.Contains("SliderAudio = 0.4 / 1", o);
            Assert.Contains("SliderMouse = 2 / 3", o);
            o = p.Do("click " + Menu + "ContinueBtn", "show");
            Assert.Contains("InvalidSavePrompt/Text: The saved game could not be loaded.", o);
            Assert.Equal(1, SceneIndex);
            p.Do("click MainMenu/InvalidSavePrompt/CloseBtn");
            o = p.Do("show");
            Assert.DoesNotContain("InvalidSavePrompt", o);
            Assert.Contains(Menu + "ContinueBtn", o);
            o = p.Do("click " + Menu + "NewGameBtn", "show", "click MainMenu/NewGamePrompt/NoBtn");   // a save: asked first
            Assert.Contains("NewGamePrompt/Text: Starting a new game deletes your saved island.", o);
            Assert.DoesNotContain("NewGamePrompt", p.Do("show"));
            // No keeps the save on disk.
            Assert.True(File.Exists(SaveFile(p)));
            p.Do("click " + Menu + "NewGameBtn", "click MainMenu/NewGamePrompt/YesBtn");
            // Yes deletes the save and loads the island scene, index 3.
            Assert.False(File.Exists(SaveFile(p)));
            Assert.Equal(3, SceneIndex);
        }
    }

    /// <summary>
    /// Checks a fresh sailor. The intro text uses the generated name and the island is populated.
    /// The starting stats are checked, along with a spawn point on the ground and starter items
    /// within 40 units. The broken boat must be there, the initial plans unlocked, and the controls
    /// held off while the intro plays.
    /// </summary>
    [Fact]
    public void Job03_NewGameMakesASailorOnAFreshIsland()
    {
        using var p = new Play();
        // wait 0.5 catches the intro text while it still shows; the count output follows the show
        // output in o.
        var o = p.Do("wait 4", "click " + Menu + "NewGameBtn", "wait 0.5", "show", "count");
        var name = State.playerName;
        Assert.Contains("InfoTextDisplay: After a terrible storm, the sailor " + name + " finds himself marooned in the south sea...", o);
        Assert.Contains("InfoPanel/Text: " + name + " / Day 1", o);
        // The substring starts at the echoed count command, so Counts reads the line after it.
        var counts = Counts(o.Substring(o.IndexOf("> count")));
        Assert.True(counts["Palm"] > 50 && counts["BananaPlant"] > 50 && counts["Rock"] > 5, o);
        Assert.Equal(8, counts["Shark"]);
        // Health is compared to one decimal place; food, water and fatigue to whole numbers.
        Assert.Equal(80, Actor.GetHealth(), 1);
        Assert.Equal(50, Actor.GetFood(), 0);
        Assert.Equal(70, Actor.GetWater(), 0);
        Assert.Equal(10, Actor.GetFatigue(), 0);
        var pos = Player.transform.position;
        Assert.True(AtSpawnPoint(pos));
        // A ray from 1 unit above, reaching 5 down, must hit Ground, so the sailor starts on land.
        Assert.True(Physics.Raycast(pos + Vector3.up, Vector3.down, 5, 1 << LayerMask.NameToLayer("Ground")));
        // Names of every item lying within 40 units of the spawn.
        var near = Object.FindObjectsOfType<Item>().Where(i => (i.transform.position - pos).magnitude < 40).Select(i => i.itemName).ToList();
        foreach (var item in new[] { "Stick", "Stone", "Fiber", "Coconut", "BottleEmpty", "Banana" }) Assert.Contains(item, near);
        Assert.Contains("BrokenBoat 1", p.Do("count BrokenBoat"));
        Assert.Equal(new[] { 0, 40, 100, 140, 150 }, State.unlockedPlans.Cast<int>().OrderBy(i => i));
        Assert.False(PlayerControls.GetRef().enabled);   // the intro plays
        p.Do("wait 10");
        Assert.True(PlayerControls.GetRef().enabled);
    }

    /// <summary>
    /// Sleeps in a placed shelter to make a save and reads the save file directly. It then exits to
    /// the menu and continues, comparing the rebuilt island and sailor with what was saved. It ends
    /// by checking that a hurt sailor is refused sleep.
    /// </summary>
    [Fact]
    public void Job22_SleepSavesAndContinueRebuildsTheIsland()
    {
        using var p = new Play();
        Begin(p);
        // A stick and a stone are picked up so the restored inventory can be checked slot by slot.
        p.Do("goto Stick", "key E", "goto Stone", "key E");
        Place("Prefabs/Buildings/Shelter", Player.transform.position * 0.95f);   // a shelter a few steps inland
        // The prompt is opened, set to 8 hours and confirmed. PlayUntil then waits up to 15 s for
        // the save file, and the last show sees the woken state.
        var o = p.Do("goto Shelter(", "key E", "wait 1.2", "slide " + Sleep + "Slider 8", "show", "click " + Sleep + "ConfirmBtn")
            + PlayUntil(p, () => File.Exists(SaveFile(p)), 15) + p.Do("wait 0.5", "show");
        Assert.Contains(Sleep + "Hours: 8 hours", o);
        // 8 hours print as 800 seconds, so an hour of sleep is 100 s of game time here.
        Assert.Contains("Sleeping for 800 seconds", o);
        Assert.Contains("InfoTextDisplay: You take a nap in a Shelter / (Game is being saved)", o);
        Assert.True(File.Exists(SaveFile(p)));
        Assert.True(State.timePlayed >= 800);
        // The arithmetic gives 10 - 32 = -22, which must clamp to 0.
        Assert.Equal(0, Actor.GetFatigue(), 0);   // 10 - 800/25
        float food = Actor.GetFood(), water = Actor.GetWater();
        // From the starting 50 food and 70 water, the sleep must have used more than 10 food and
        // 15 water.
        Assert.True(food < 40 && water < 55, food + " " + water);
        var name = State.playerName;
        // Keyed by the last part of prefabName, so Buildings/Shelter becomes Shelter, matching the
        // names the count command prints.
        var saved = SerialisazionUtil.LoadGame().island.dynamicObjects   // what the save holds, by kind
            .GroupBy(s => ((string)s.props["prefabName"]).Split('/').Last()).ToDictionary(g => g.Key, g => g.Count());

        // Escape opens the in-game menu, Exit returns to the main menu, and Continue loads the
        // save written during sleep.
        o = p.Do("key Escape", "click " + InGame + "MainMenu/ExitBtn", "wait 0.5", "click " + Menu + "ContinueBtn", "wait 0.5", "show");
        Assert.Contains("Found island save file", o);
        Assert.Equal(name, State.playerName);
        Assert.Equal(food, Actor.GetFood(), 1.0);   // as saved (the first update after waking takes the sleep off)
        Assert.Equal(water, Actor.GetWater(), 1.0);
        Assert.Contains("InvSlot(Clone)[0] [Stick]", o);
        Assert.Contains("InvSlot(Clone)[1] [Stone]", o);
        // Counted after Continue and compared kind by kind with the save; shelters and sharks must
        // match exactly.
        var after = Counts(p.Do("count"));
        Assert.Equal(saved["Shelter"], after["Shelter"]);
        Assert.Equal(saved["Shark"], after["Shark"]);
        // Example: with 60 saved palms, anything from 60 to 62 is accepted.
        foreach (var kind in new[] { "Palm", "BananaPlant", "Rock" }) Assert.InRange(after[kind], saved[kind], saved[kind] + 2);   // + spawns come due
        Assert.Contains("BrokenBoat 1", p.Do("count BrokenBoat"));

        Actor.RemoveHealth(5, DT.CUT, null, false);   // hurt: no sleeping for a while
        // After the DT.CUT damage with no cause, trying to sleep must print a refusal and leave
        // the prompt closed.
        Assert.Contains("You cannot sleep right now!", p.Do("goto Shelter(", "key E", "wait 1.2", "show"));
        Assert.False(SleepPrompt.GetRef().IsActive());
    }

    /// <summary>
    /// Drives the sailor into a shark until he dies. Then checks that his name is recorded, a new
    /// sailor spawns in the island scene, and the main menu lists the dead.
    /// </summary>
    [Fact]
    public void Job23_DeathBringsANewSailor()
    {
        using var p = new Play();
        Begin(p);
        var name = State.playerName;
        var o = p.Do("wait 5");   // the story text has faded; swum out near a shark: follow it until it bites
        // The shark nearest the player by squared distance.
        var shark = Object.FindObjectsOfType<SharkAgent>().MinBy(s => (s.transform.position - Player.transform.position).sqrMagnitude).transform;
        // Puts the sailor at y -1, four units behind that shark, so he is in the water close to
        // it.
        Player.transform.position = new Vector3(shark.position.x, -1, shark.position.z) - shark.forward * 4;
        // Up to 4 rounds, each a goto toward the shark plus up to 6 s of waiting for death. The
        // loop stops as soon as the sailor is dead.
        for (int i = 0; i < 4 && Actor.IsAlive(); i++) o += p.Do("goto Shark(") + PlayUntil(p, () => !Actor.IsAlive(), 6);
        o += p.Do("show");
        Assert.False(Actor.IsAlive(), o);
        Assert.Contains(name, State.deadNames);
        // The dead PlayerActor is kept so the test can wait for Unity to destroy it. A destroyed
        // UnityEngine.Object compares equal to null, and after that the Actor property finds the
        // new sailor.
        var dead = Actor;
        o = PlayUntil(p, () => dead == null, 10) + p.Do("wait 0.5", "show");
        // The printed level init for scene 3 must report a new player.
        Assert.Contains("Level init: 3 new player: True", o);
        Assert.Contains("InfoTextDisplay: After a terrible storm, the sailor " + State.playerName, o);
        Assert.True(Actor.IsAlive());
        Assert.True(AtSpawnPoint(Player.transform.position));
        // Exactly one dead name: the new sailor's name is not added.
        Assert.Equal(new[] { name }, State.deadNames);
        o = p.Do("key Escape", "click " + InGame + "MainMenu/ExitBtn", "wait 0.5", "show");
        Assert.Contains("DeadTextCanvas/DeadTextItem(Clone)/Name: " + name, o);
        o = p.Do("click " + Menu + "NewGameBtn", "click MainMenu/NewGamePrompt/NoBtn", "show");   // the list is back after No
        Assert.Contains("DeadTextCanvas/DeadTextItem(Clone)/Name: " + name, o);
    }

    /// <summary>
    /// Moves the sailor far out to sea and swims him outward to hit the world bound. Phase 1 warns
    /// and brings a storm; phase 2 returns him to a spawn point as the same sailor. A forced rescue
    /// then plays the ending, deletes the save and returns to the main menu.
    /// </summary>
    [Fact]
    public void Job24_WorldBoundsAndRescue()
    {
        using var p = new Play();
        Begin(p);
        var name = State.playerName;
        var t = Player.transform;
        // Horizontal direction from the origin to the sailor, taken as pointing away from the
        // island, just as scaling a position toward zero moves it inland in these tests.
        var outward = new Vector3(t.position.x, 0, t.position.z).normalized;
        t.position = outward * 560 + Vector3.down;   // the sailor has swum out to sea, facing away from the island
        t.rotation = Quaternion.LookRotation(outward);
        var o = p.Do("axis Vertical 1 20", "show");
        Assert.Contains("world bound event phase 1!", o + Player.transform.position);
        // Either of two warning texts is accepted.
        Assert.True(o.Contains("InfoTextDisplay: We won't let you leave so quickly!") || o.Contains("InfoTextDisplay: As long as we are here, you will be too!"), o);
        Assert.Equal(WeatherController.WEATHER_STORM, WeatherController.GetRef().currentWeatherState);
        // More swimming, then up to 10 s until the island scene has a player within 200 units of
        // the origin, back on the island.
        o = p.Do("axis Vertical 1 14") + PlayUntil(p, () => SceneIndex == 3 && Player != null && Player.transform.position.magnitude < 200, 10);
        Assert.Contains("world bound event phase 2!", o);
        Assert.True(AtSpawnPoint(Player.transform.position));
        Assert.Equal(name, State.playerName);
        Assert.False(State.playerReset);   // a later continue leaves the sailor where he was

        GameController.GetRef().debugRescue = true;   // the lucky roll
        // Waits up to 25 s for the printed rescue line.
        o = PlayUntil(p, s => s.Contains("Rescue game end!"), 25) + p.Do("wait 1", "show");
        Assert.Contains("InfoTextDisplay: Finally, a ship has spotted your signals", o);
        Assert.NotNull(GameObject.Find("CutSceneShip(Clone)"));
        // Up to 30 s for scene 2. The save must be gone by then, and the main menu must follow
        // within 20 s more.
        o = PlayUntil(p, () => SceneIndex == 2, 30);
        Assert.False(File.Exists(SaveFile(p)));
        PlayUntil(p, () => SceneIndex == 1, 20);
        Assert.Equal(1, SceneIndex);
    }

    /// <summary>
    /// The in-game menu pauses the game with time scale 0 and a blur, its help page replaces the
    /// main panel, and Escape closes everything. Escape closes the notes screen and the build menu
    /// without opening the menu. F11 toggles the HUD, F12 writes one screenshot into the save
    /// folder, and Exit returns to the main menu.
    /// </summary>
    [Fact]
    public void Job27_InGameMenu()
    {
        using var p = new Play();
        Begin(p);
        var blur = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
        var o = p.Do("key Escape", "show");
        Assert.Contains(InGame + "MainMenu/ResumeBtn", o);
        Assert.Equal(0, Time.timeScale);
        Assert.True(blur.enabled);
        p.Do("click " + InGame + "MainMenu/HelpBtn");
        o = p.Do("show");
        Assert.Contains(InGame + "HelpMenu/Text: WASD move", o);
        Assert.DoesNotContain(InGame + "MainMenu/", o);
        p.Do("key Escape");
        o = p.Do("show");
        Assert.DoesNotContain(InGame, o);
        Assert.Equal(1, Time.timeScale);
        Assert.False(blur.enabled);
        var at = Player.transform.position;
        Place("Prefabs/Items/BottleMsg", at * 0.97f).GetComponent<Item>().Activate();   // a few steps inland
        o = p.Do("goto BottleMsg", "key E", "key 1", "mouse 1", "wait 1", "show");   // read a message in a bottle: the notes screen
        Assert.True(o.Contains(InGame + "NotesMenu/Note/Text: "), o);
        Assert.Equal(0, Time.timeScale);
        p.Do("key Escape");
        Assert.DoesNotContain(InGame, p.Do("show"));
        p.Do("key C", "key Escape");   // Escape closes the open build menu, no game menu
        o = p.Do("show");
        Assert.False(PlayerBuildControls.GetRef().GUIVisible());
        Assert.DoesNotContain(InGame, o);
        var hud = GUIControls.GetRef().gameObject;   // the HUD set up again, now without the FPS counter that took itself away
        // DestroyImmediate rather than Destroy, so the old component is gone before the new one is
        // added to the same object.
        Object.DestroyImmediate(GUIControls.GetRef());
        hud.AddComponent<GUIControls>();
        o = p.Do("key F11", "show");
        Assert.DoesNotContain("StatusGUI", o);
        Assert.DoesNotContain("Crosshair", o);
        // A second F11 brings the status GUI back.
        Assert.Contains("StatusGUI", p.Do("key F11", "show"));
        p.Do("key F12");
        // Exactly one screenshot file must exist after both F11 presses and the F12.
        Assert.Single(Directory.GetFiles(Path.Combine(p.Dir, "save"), "screenshot_*.png"));
        o = p.Do("key Escape", "click " + InGame + "MainMenu/ExitBtn", "wait 0.5", "show");
        Assert.Equal(1, SceneIndex);
        Assert.Contains(Menu + "NewGameBtn", o);
    }

    // ---- the rules under the jobs ----

    [Fact]
    public void HintsComeAfterTwoMinutes()
    {
        using var p = new Play();
        // Begin waits 100 s after New game, and no hint has shown by then; 20 s later, about 120 s
        // in, one must show.
        Assert.DoesNotContain("HintsGUI: ", Begin(p, "wait 100") + p.Do("show"));
        Assert.Contains("HintsGUI: ", p.Do("wait 20", "show"));
    }

    [Fact]
    public void SaveRoundTripOfContainersAndPlayerStats()
    {
        using var p = new Play();
        Begin(p, "wait 0.2");
        var chest = Place("Prefabs/Buildings/Chest", Player.transform.position + Vector3.forward * 5);
        var box = chest.GetComponent<Container>();
        GameObject New(string item) => Object.Instantiate((GameObject)Resources.Load("Prefabs/Items/" + item));
        // Slot 2 gets a rope and slot 5 two stacked stones, three items in all, which the sum over
        // the slots checks later.
        box.AddItemAt(2, New("Rope"), false);
        box.AddItemAt(5, New("Stone"), false);
        box.AddItemAt(5, New("Stone"), false);
        var fire = Place("Prefabs/Buildings/Fireplace", Player.transform.position + Vector3.right * 5).GetComponent<ResourceUser>();
        fire.GetComponent<Container>().AddItemAt(0, New("Stick"), false);
        // Lit with one stick in slot 0.
        fire.Activate();
        p.Do("wait 0.1");   // lit: the stick is burning
        Actor.SetFood(33); Actor.SetWater(44); Actor.SetFatigue(7); Actor.SetHealth(66);
        // A max-health bonus of 12 must survive the round trip, giving maxHealth 112 afterwards.
        Actor.AddBonus(PlayerActor.BOOST_MAXHEALTH, 12f);
        SerialisazionUtil.SaveGame();

        var saved = SerialisazionUtil.LoadGame();
        // Single throws unless exactly one chest was saved, so the chest placed here must be the
        // only one on the island.
        var chestInfo = saved.island.dynamicObjects.Single(s => (string)s.props["prefabName"] == "Buildings/Chest");
        // Object.Destroy takes effect at the end of the frame, so the old chest still exists while
        // the copy is made.
        Object.Destroy(chest);
        var copy = SaveInfoUtil.Create(chestInfo).GetComponent<Container>();
        Assert.Equal("Rope", copy.GetItemAt(2).GetComponent<Item>().itemName);
        Assert.Equal(2, copy.GetItemCountAt(5));
        // Sums the item counts over every slot: 1 rope + 2 stones = 3, so nothing was added or
        // lost.
        Assert.Equal(3, Enumerable.Range(0, copy.GetSlotCount()).Sum(copy.GetItemCountAt));
        var shut = Place("Prefabs/Buildings/Chest", Player.transform.position - Vector3.forward * 5);
        shut.SetActive(false);   // restored while inactive: the items go in all the same
        shut.GetComponent<SaveInfoControl>().SetSaveInfo(chestInfo);
        Assert.Equal(2, shut.GetComponent<Container>().GetItemCountAt(5));
        var fireInfo = saved.island.dynamicObjects.Single(s => (string)s.props["prefabName"] == "Buildings/Fireplace");
        Assert.True(SaveInfoUtil.Create(fireInfo).GetComponent<ResourceUser>().IsActive());   // still burning

        // Stats are overwritten and the stat table emptied, so the asserts below pass only if
        // SetSaveInfo restores them.
        Actor.SetFood(1); Actor.SetWater(1); Actor.SetFatigue(1); Actor.SetStats(new Hashtable());
        Player.GetComponent<SaveInfoControl>().SetSaveInfo(saved.player);
        Assert.Equal(33, Actor.GetFood());
        Assert.Equal(44, Actor.GetWater());
        Assert.Equal(7, Actor.GetFatigue());
        Assert.Equal(66, Actor.GetHealth());
        Assert.Equal(112, Actor.maxHealth);
    }

    /// <summary>
    /// A serializable type the game knows nothing of, for checking that loading refuses it.
    /// </summary>
    [System.Serializable] class Foreign { public int x; }

    [Fact]
    public void SaveBinderRefusesForeignTypes()
    {
        using var p = new Play();
        // File.Create needs the save folder to exist, so CheckSaveFolder is called first.
        SerialisazionUtil.CheckSaveFolder();
        // Writes o with BinaryFormatter over the save file, replacing anything already there.
        void Write(object o) { using var f = File.Create(SaveFile(p)); new BinaryFormatter().Serialize(f, o); }
        // One type from this test, one from the framework, and a GameState. Only the GameState
        // loads; the other two must throw with the refusal message.
        foreach (var foreign in new object[] { new Foreign(), new System.Version(1, 2), new GameState { playerName = "x" } })
        {
            Write(foreign);
            if (foreign is GameState) Assert.Equal("x", SerialisazionUtil.LoadGame().playerName);
            else Assert.Contains("Type not allowed in save file", Assert.ThrowsAny<System.Exception>(() => SerialisazionUtil.LoadGame()).Message);
        }
    }

    /// <summary>
    /// Checks the rescue chance against placed signs: each sign's value, a lower weight for a
    /// second sign of the same type, the bonus for a lit sign, and the total after one sign is
    /// removed.
    /// </summary>
    [Fact]
    public void RescueChanceFromSigns()
    {
        using var p = new Play();
        Begin(p, "wait 0.2");
        var gc = GameController.GetRef();
        // No signs on a fresh island gives a chance of 0.
        Assert.Equal(0, gc.GetRecueChance());
        var at = Player.transform.position;
        var a = Place("Prefabs/Buildings/RescueSign", at * 0.97f);
        // Example: a sign resting at height 10 is worth 2 + 1 = 3.
        float va = 2 + a.transform.position.y * 0.1f;   // base value and the height bonus
        Assert.Equal(va, gc.GetRecueChance(), 3);
        var b = Place("Prefabs/Buildings/RescueSign", at * 0.9f);
        float vb = 2 + b.transform.position.y * 0.1f;
        // Example: two signs worth 3 and 4 give 3 + 4 * 0.925 = 6.7.
        Assert.Equal(va + vb * 0.925f, gc.GetRecueChance(), 3);   // a second sign of a type counts less
        var user = b.GetComponent<ResourceUser>();
        user.SetResources(100);
        user.Activate();   // lit
        // Lighting adds 5 to that sign's value before the 0.925 factor. With vb at 4, that gives 3
        // + 9 * 0.925 = 11.325.
        Assert.Equal(va + (vb + 5) * 0.925f, gc.GetRecueChance(), 3);
        Object.DestroyImmediate(a);
        // DestroyImmediate removes the first sign at once. The lit sign is then the only one of
        // its type and counts in full, for example 4 + 5 = 9.
        Assert.Equal(vb + 5, gc.GetRecueChance(), 3);
    }

    [Fact]
    public void DeathCauseTexts()
    {
        using var p = new Play();
        Begin(p, "wait 0.2");
        var name = State.playerName;
        var shark = Object.FindObjectOfType<SharkAgent>().gameObject;
        var causes = new (DT, GameObject, string)[] {
            (DT.HUNGER, null, " ran out of provisions..."),
            (DT.FIRE, null, " played with fire and got burned..."),
            (DT.GENERIC, shark, " was picked apart by the vicious wildlife..."),
            (DT.CURSE, null, " was drawn into the void by dark forces..."),
            (DT.GENERIC, null, " met his end on an unknown island...") };
        // The private que list of TextDisplay, read by reflection from InfoTextDisplay, so the
        // newest queued line can be checked without waiting for it to be shown.
        var queue = (List<string>)typeof(TextDisplay).GetField("que", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(InfoTextDisplay.GetRef());
        // Invulnerability is turned off before the kills.
        Actor.SetInvulnerable(false);
        foreach (var (type, cause, text) in causes)
        {
            // Revived with 10 health each round, so 20 damage kills the sailor.
            Actor.SetAlive(true); Actor.SetHealth(10);
            Actor.RemoveHealth(20, type, cause, false);
            Assert.False(Actor.IsAlive());
            Assert.Equal("The sailor " + name + text, queue.Last());
        }
        // Five deaths under the same name give five entries: the list keeps duplicates.
        Assert.Equal(5, State.deadNames.Count);
    }
}
