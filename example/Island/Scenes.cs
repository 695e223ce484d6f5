// Host scene builders: the objects, names, tags, layers and components the game's scripts look up, as the
// engine's scene files would hold them (build indices 0 splash, 1 main menu, 2 rescue end, 3 island).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityStandardAssets.ImageEffects;
using static Build;

/// <summary>
/// The builders are registered under the build indices Engine.Start uses. Each one creates the
/// named hierarchy that the game's scripts look up and that Host addresses by path. Prefabs come
/// from Prefabs.Get, and a missing one is simply left out of every list.
/// </summary>
static class Scenes
{
    // Island: a sphere dome centred below sea level, top 25 m above the sea, 160 m radius at the waterline.
    public const float IslandTop = 25f, IslandRadius = 160f;
    /// <summary>
    /// This is the radius of the sphere through the waterline circle and the top: (160² + 25²) / (2
    /// × 25) = 26225 / 50 = 524.5. With its centre at 25 − 524.5 = −499.5, the sphere peaks at 25
    /// and meets y = 0 at sqrt(524.5² − 499.5²) = sqrt(25 × 1024) = 160.
    /// </summary>
    static readonly float DomeRadius = (IslandRadius * IslandRadius + IslandTop * IslandTop) / (2 * IslandTop);

    // item plans (hand crafted) and building plans shown in the build menu: id, name
    static readonly (int id, string name)[] ItemPlans = { (100, "StoneAxe"), (140, "Rope"), (150, "StoneHammer"), (160, "Spear") };
    /// <summary>
    /// PlanButton stores these ids as both BuildBtn.craftPlanID and PlanTooltip.planID. The name
    /// becomes the button's object name and its label.
    /// </summary>
    static readonly (int id, string name)[] BuildingPlans = { (0, "Shelter"), (10, "Chest"), (20, "Oven"), (30, "RescueSign"), (40, "Fireplace") };

    public static void RegisterAll()
    {
        Engine.RegisterScene(0, Splash);
        Engine.RegisterScene(1, Menu);
        Engine.RegisterScene(2, End);
        Engine.RegisterScene(3, Island);
    }

    static int L(string layer) => LayerMask.NameToLayer(layer);
    static GameObject P(string path) => Prefabs.Get(path);
    /// <summary>
    /// Paths whose lookup gives null are dropped, so a missing prefab shortens a list rather than
    /// adding a null entry.
    /// </summary>
    static List<GameObject> List(params string[] paths) => paths.Select(P).Where(p => p != null).ToList();
    static GameObject[] Arr(params string[] paths) => List(paths).ToArray();
    /// <summary>
    /// This sets the local position and returns the object, so creation and placement can be
    /// chained in one expression.
    /// </summary>
    static GameObject At(GameObject go, float x, float y, float z) { go.transform.localPosition = new Vector3(x, y, z); return go; }
    /// <summary>
    /// Screens made with Off start hidden. Host's click reports "no active element" for them until
    /// a script activates them.
    /// </summary>
    static GameObject Off(GameObject go) { go.SetActive(false); return go; }

    static GameObject Camera(string name, Transform parent)
    {
        // The camera is tagged MainCamera. The player's own camera is created through this helper
        // too.
        var cam = Obj(name, parent, "MainCamera");
        Add<Camera>(cam); Add<AudioListener>(cam);
        return cam;
    }

    static void Splash()
    {
        Camera("Main Camera", null);
        Add<AutoSceneLoader>(Obj("SceneLoader")).menuLoadDelay = 3;
        Label("Title", UI("SplashCanvas", null).transform, "Marooned");
    }

    static void Menu()
    {
        Camera("Main Camera", null);
        // The MainMenu component sits on the root, and every button below calls one of its
        // methods.
        var root = UI("MainMenu", null);
        var menu = Add<MainMenu>(root);
        var t = root.transform;
        Label("Title", t, "Marooned");
        var buttons = UI("MenuButtons", t).transform;
        // Each button gets a child Text, so it is reachable as MainMenu/MenuButtons/NewGameBtn.
        Button("NewGameBtn", buttons, menu.DoStartGame, "New game");
        Button("ContinueBtn", buttons, menu.DoContinueGame, "Continue");
        Button("SettingsBtn", buttons, menu.DoSettings, "Settings");
        Button("QuitBtn", buttons, menu.DoQuitGame, "Quit");

        var ng = Off(UI("NewGamePrompt", t)).transform;
        Label("Text", ng, "Starting a new game deletes your saved island. Are you sure?");
        Button("YesBtn", ng, menu.DoStartNewGame, "Yes");
        Button("NoBtn", ng, menu.DoCloseNGPrompt, "No");

        Label("Text", Off(UI("LoadingScreen", t)).transform, "Loading...");

        var inv = Off(UI("InvalidSavePrompt", t));
        var prompt = Add<InvalidSavePrompt>(inv);
        // The prompt is handed the buttons container itself, not the MainMenu root.
        prompt.mainMenu = buttons.gameObject;
        Label("Text", inv.transform, "The saved game could not be loaded.");
        Button("CloseBtn", inv.transform, prompt.Close, "Close");

        var set = Off(UI("SettingsScreen", t)).transform;
        Label("LabelAudio", set, "Volume");
        var audio = Slider("SliderAudio", set);
        // The listener discards the new value; SetAudioVolume takes no argument.
        audio.onValueChanged.AddListener(_ => menu.SetAudioVolume());
        Label("LabelMouse", set, "Mouse sensitivity");
        var mouse = Slider("SliderMouse", set);
        // The mouse slider runs from 0.1 to 3. The audio slider keeps the default range.
        mouse.minValue = 0.1f; mouse.maxValue = 3f;
        mouse.onValueChanged.AddListener(_ => menu.SetMouseSens());
        Button("CloseBtn", set, menu.CloseSettings, "Back");

        // This canvas is a root object of its own, separate from the MainMenu hierarchy.
        var dead = UI("DeadTextCanvas", null);
        Label("Title", dead.transform, "Lost sailors");
        Add<DeadTextControl>(dead);
    }

    static void End()
    {
        Add<ResetGame>(Obj("ResetGame"));
        var rig = Obj("CamRig");
        Add<CamRotator>(rig);
        // The camera sits on CamPos, 30 m up and 100 m back from the CamRig origin. CamRotator is
        // on the rig.
        Camera("Main Camera", At(Obj("CamPos", rig.transform), 0, 30, -100).transform);
        Add<AutoSceneLoader>(Obj("SceneLoader")).menuLoadDelay = 15;
        Label("Text", UI("EndCanvas", null).transform, "Rescued! The sailor sails home.");
    }

    static void Island()
    {
        // World: sun, moon, weather (WeatherController sits on World, World.SetSavedProps reads it there), the sea
        var world = Obj("World");
        Add<World>(world);
        var weather = Add<WeatherController>(world);
        // Arr drops missing prefabs, so the cloud list may be empty.
        weather.cloudPrefabs = Arr("Prefabs/World/Cloud");
        weather.thunderSounds = new[] { Clip("thunder1"), Clip("thunder2") };
        Add<SaveInfoControl>(world).staticID = "world";
        var wt = world.transform;
        var sunParent = Obj("SunParent", wt);
        sunParent.transform.localEulerAngles = new Vector3(40, 0, 0);   // morning: the sun 320 m up
        At(Obj("Sun", sunParent.transform), 0, 0, -500);
        // The moon sits at +500 on z, the opposite side from the sun's −500, under a parent of its
        // own.
        At(Obj("Moon", Obj("MoonParent", wt).transform), 0, 0, 500);
        var spawns = Obj("Spawns", Obj("CloudSpawner", wt).transform).transform;
        // There are eight spawn points 100 m apart, from x = −350 (i = 0) to x = 350 (i = 7), all
        // at y = 120 and z = −500.
        for (int i = 0; i < 8; i++) At(Obj("CloudSpawn" + i, spawns), -350 + i * 100, 120, -500);
        var fx = Obj("WeatherFX", wt).transform;
        var rain = Obj("RainFX", Obj("RainParent", fx).transform);
        Add<ParticleSystem>(rain); Add<AudioSource>(rain);
        Add<AudioSource>(Obj("ThunderFX", fx));
        Obj("Clouds", wt);
        var sea = Obj("Water", wt, "Water", L("Water"));
        var seaBox = Add<BoxCollider>(sea);
        // The trigger box spans y −50 to 0, so its top is the sea level at y = 0, and it is 3000 m
        // across.
        seaBox.isTrigger = true; seaBox.center = new Vector3(0, -25, 0); seaBox.size = new Vector3(3000, 50, 3000);
        Add<Water>(sea);

        Add<GameController>(Obj("GameController"));
        Add<SceneFader>(Obj("SceneFader"));
        var cut = Obj("CutsceneUtil");
        // The cutscene camera point is 20 m up and 40 m back from the CutsceneUtil origin.
        At(Obj("CamPos", cut.transform), 0, 20, -40);
        Add<CutsceneUtil>(cut);

        // the island, the sharks' water surface
        var scene = Obj("Scene").transform;
        // The Ground layer and tag put the island in the layers Host's line-of-sight check tests.
        var ground = Obj("Island", scene, "Ground", L("Ground"));
        var dome = Add<SphereCollider>(ground);
        // Placing the centre DomeRadius below the top makes the sphere's highest point exactly
        // IslandTop.
        dome.radius = DomeRadius; dome.center = new Vector3(0, IslandTop - DomeRadius, 0);
        var hill = Add<SphereCollider>(At(Obj("Hill", scene, "Ground", L("Ground")), 56, 0, 139));   // 50 m high on the coast: rare plants grow above 35 m
        // A centre 39 m below the origin and a radius of 89 put the top at 50 m and meet y = 0 at
        // sqrt(89² − 39²) = 80 m.
        hill.radius = 89; hill.center = new Vector3(0, -39, 0);
        Add<IslandSound>(ground); Add<AudioSource>(ground);
        var nav = Add<BoxCollider>(Obj("WaterNav", scene, null, L("WaterNav")));
        // This is a thin trigger slab from y −1.1 to −0.9, just under the sea surface.
        nav.isTrigger = true; nav.center = new Vector3(0, -1, 0); nav.size = new Vector3(3000, 0.2f, 3000);
        var light = Obj("Directional Light", scene);
        Add<Light>(light); Add<GlobalLight>(light);

        // Host's count without a name counts the direct children of this object.
        Obj("DynamicObjects");
        var ps = Obj("PlayerSpawns").transform;
        float r = IslandRadius - 7;   // on the sand, a few metres above the sea
        for (int i = 0; i < 4; i++)
        {
            // The four spawns are a quarter turn apart, offset by 0.4 rad. PlayerSpawn0 lands at
            // about (140.9, 0, 59.6) for r = 153.
            float a = i * Mathf.PI / 2 + 0.4f;
            At(Obj("PlayerSpawn" + i, ps), Mathf.Cos(a) * r, 0, Mathf.Sin(a) * r);
        }

        Player();
        Hud();
        Spawners();

        var bounds = Add<WorldBounds>(Obj("WorldBounds"));
        bounds.voices = new[] { Clip("voice1"), Clip("voice2") };
        var amb = Obj("AmbientSoundController");
        Add<AudioSource>(amb); Add<AmbientSoundController>(amb);
    }

    static void Player()
    {
        // Host's goto finds the player by the Player tag. The Actors layer is in the ray mask,
        // which is why Sees excludes the player's own colliders.
        var p = Obj("Player", null, "Player", L("Actors"));
        // The player starts 2 m above the island's top.
        p.transform.position = new Vector3(0, IslandTop + 2, 0);
        Add<AudioSource>(p);
        var rb = Add<Rigidbody>(p); rb.mass = 70;
        // The capsule runs from the feet at y = 0 to y = 2.
        var cap = Add<CapsuleCollider>(p); cap.center = new Vector3(0, 1, 0); cap.height = 2; cap.radius = 0.4f;
        var actor = Add<PlayerActor>(p);
        actor.maxHealth = 100; actor.actorName = "Player"; actor.actorScreenName = "Player"; actor.faction = Actor.Faction.PLAYER;
        actor.defaultRes = new Actor.Resistance { damageType = Actor.DamageType.GENERIC, hitEffect = P("Prefabs/Effects/BloodHit") };
        Add<PlayerControls>(p);
        Add<Container>(p).count = 21;
        var inv = Add<Inventory>(p);
        inv.emtpySprite = Sprite("empty"); inv.invSound1 = Clip("inventory");
        var build = Add<PlayerBuildControls>(p);
        build.invalidSound = Clip("invalid"); build.buildSound = Clip("build");
        build.craftItemSound = Clip("craft"); build.unlockPlanSound = Clip("unlock");
        var save = Add<SaveInfoControl>(p);
        // SaveInfoControl saves the player under the static id "player", flagged as a container.
        save.staticID = "player"; save.isContainer = true;
        Add<Floater>(p); Add<FallDamage>(p);

        var pt = p.transform;
        // the model: its Animator's clips send the animation events PlayerAnimCallback forwards
        var model = Obj("Player", pt);
        var anim = Add<Animator>(model);
        anim.BindEvent("Attack", "AnimAttackActive", 0.2f);
        anim.BindEvent("Throw", "AnimThrow", 0.3f);
        anim.BindEvent("Eat", "AnimEat", 0.5f);
        anim.BindEvent("Use", "AnimUse", 0.5f);
        Add<PlayerAnimCallback>(model);
        // The Head bone sits at 1.7 m, the same height as CamParent, at the end of the
        // Armature/Main/Spine chain.
        At(Obj("Head", Obj("Spine", Obj("Main", Obj("Armature", model.transform).transform).transform).transform), 0, 1.7f, 0);

        // This places the eye at 1.7 m. Unlike the other scenes' "Main Camera", this camera's name
        // has no space.
        var camParent = At(Obj("CamParent", pt), 0, 1.7f, 0);
        var cam = Camera("MainCamera", camParent.transform);
        // The blur effect is attached but starts disabled.
        Add<BlurOptimized>(cam).enabled = false;
        // The hand sits to the right of, below and ahead of the camera, so it follows the view.
        At(Obj("Hand", camParent.transform), 0.35f, -0.35f, 0.6f);

        var gcheck = Obj("GroundCheck", pt);
        // A small trigger sphere sits just above the feet.
        var gs = Add<SphereCollider>(gcheck); gs.isTrigger = true; gs.radius = 0.3f; gs.center = new Vector3(0, 0.1f, 0);
        Add<GroundCheck>(gcheck);
        At(Obj("EffectPos", pt), 0, 1, 0);
    }

    /// <summary>
    /// This is a Label whose object also carries the display component T.
    /// </summary>
    static Text TextDisplay<T>(string name, Transform parent) where T : Component
    {
        var t = Label(name, parent);
        Add<T>(t.gameObject);
        return t;
    }

    static void Hud()
    {
        // The HUD root is on the UI layer and holds GUIControls, whose methods the menu buttons
        // call.
        var hud = Obj("HUD", null, null, L("UI"));
        var gui = Add<GUIControls>(hud);
        var c = UI("HUDCanvas", hud.transform).transform;

        var invGui = UI("InventoryGUI", c).transform;
        var panel = UI("InvPanel", invGui).transform;
        UI("SelectionMarker", panel).AddComponent<Image>();
        Label("ItemText", panel); Label("ItemHelp", panel);
        Add<InvLog>(UI("InvLog", panel));
        UI("InvPanel2", invGui);

        var status = UI("StatusGUI", c);
        Add<StatusIndicator>(status);
        var s = status.transform;
        Label("LabelHealth", s, "Health"); Label("LabelFood", s, "Food"); Label("LabelWater", s, "Water"); Label("LabelFatigue", s, "Fatigue");
        // The two Max sliders get a max of 100. The other sliders keep the default range.
        Slider("HealthMaxSlider", s).maxValue = 100; Slider("StaminaMaxSlider", s).maxValue = 100;
        Slider("HealthSlider", s); Label("HealthValueLabel", s);
        Slider("StaminaSlider", s); Label("StaminaValueLabel", s);
        // Each value label is a child of its slider, reachable as .../FoodSlider/Value.
        Label("Value", Slider("FoodSlider", s).transform);
        Label("Value", Slider("WaterSlider", s).transform);

        // in-game menu: GUIControls treats every child of MenuGUI as a menu screen
        var menus = UI("MenuGUI", c).transform;
        var main = UI("MainMenu", menus).transform;
        Button("ResumeBtn", main, gui.CloseActiveGUI, "Resume");
        Button("HelpBtn", main, gui.ShowHelpMenu, "Help");
        // The button is created with no listener. ExitGame must exist before its Exit method can
        // be added.
        var exit = Button("ExitBtn", main, null, "Exit to menu");
        exit.onClick.AddListener(Add<ExitGame>(exit.gameObject).Exit);
        var help = UI("HelpMenu", menus).transform;
        // This text is the only help content the scene holds.
        Label("Text", help, "WASD move, Shift run, Space jump, mouse look. E pick up / interact, 1-9 select, Q drop, "
            + "right mouse eat/use/throw, left mouse attack, C crafting, I or X bag, Esc menu, F11 hide HUD, F12 screenshot.");
        Button("BackBtn", help, gui.ShowMenu, "Back");
        var notes = UI("NotesMenu", menus);
        var noteMenu = Add<NoteMenu>(notes);
        noteMenu.pageflipSound = Clip("pageflip");
        var note = UI("Note", notes.transform);
        Add<ScrollRect>(note);
        Label("Text", note.transform);
        Button("CloseBtn", notes.transform, gui.CloseActiveGUI, "Close");

        Label("Crosshair", UI("StaticElements", c).transform, "+");

        // build menu: a tab of item plans and a tab of building plans, a BuildBtn per plan
        var bgo = UI("BuildGUI", c);
        Add<BuildTooltip>(bgo);
        var b = bgo.transform;
        var items = UI("Panel", UI("TabPaneItems", b).transform);
        var buildings = UI("Panel", UI("TabPaneBuildings", b).transform);
        // Neither panel starts hidden. Each tab shows its own panel and hides the other. The two
        // panels are both named "Panel", but their parents differ, so their paths stay distinct.
        Button("ItemsTab", b, () => { items.SetActive(true); buildings.SetActive(false); }, "Items");
        Button("BuildingsTab", b, () => { items.SetActive(false); buildings.SetActive(true); }, "Buildings");
        foreach (var (id, name) in ItemPlans) PlanButton(items.transform, id, name);
        foreach (var (id, name) in BuildingPlans) PlanButton(buildings.transform, id, name);
        Label("Text", UI("TooltipPanel", b).transform);

        var sleep = UI("SleepPrompt", c);
        var sp = Add<SleepPrompt>(sleep);
        // The sleep prompt starts hidden. SleepPrompt owns showing it, and its buttons call
        // SleepPrompt's own methods.
        var prompt = Off(UI("Prompt", sleep.transform)).transform;
        Label("Title", prompt, "How long do you want to sleep?");
        // The initial text matches the slider's minimum of 1.
        Label("Hours", prompt, "1 hours");
        var hours = Slider("Slider", prompt);
        // The hours slider moves in whole steps from 1 to 12, so every change reports an integer
        // number of hours.
        hours.minValue = 1; hours.maxValue = 12; hours.wholeNumbers = true;
        hours.onValueChanged.AddListener(_ => sp.ChangeValue());
        Button("ConfirmBtn", prompt, sp.Confirm, "Sleep");
        Button("CancelBtn", prompt, sp.DeactivatePrompt, "Cancel");

        var info = UI("GameInfoGUI", c);
        Add<GameInfoGUI>(info);
        Label("Text", UI("InfoPanel", info.transform).transform);
        UI("Head", UI("3DPortrait", info.transform).transform);

        TextDisplay<TipsTextDisplay>("TipsTextDisplay", c);
        TextDisplay<StatusTextDisplay>("StatusTextDisplay", c);
        TextDisplay<InfoTextDisplay>("InfoTextDisplay", c);
        TextDisplay<HintsGUI>("HintsGUI", c);

        var target = UI("TargetInfo", c);
        Label("Name", target.transform);
        Slider("HealthSlider", target.transform);
        Add<TargetInfo>(target);

        var hg = UI("HourglassGUI", c);
        Add<HourglassGUI>(hg);
        var glass = UI("Hourglass", hg.transform).transform;
        // Both hourglass images exist but start disabled.
        UI("Top", glass).AddComponent<RawImage>().enabled = false;
        UI("Bottom", glass).AddComponent<RawImage>().enabled = false;

        Add<EffectGUI>(UI("EffectGUI", c));
        var cursor = UI("ItemCursor", c);
        Add<ItemCursor>(cursor);
        UI("IconMulti", cursor.transform).AddComponent<Image>();
        UI("Icon", cursor.transform).AddComponent<Image>();
        Label("Text", cursor.transform);
        var flash = UI("HealthFlash", c);
        flash.AddComponent<RawImage>(); Add<HealthFlash>(flash);
        Add<FPSCounter>(Label("FPSCounter", c).gameObject);
        Add<DebugTracker>(Label("DebugTracker", c).gameObject);

        // full-screen covers: the scene fade, the tunnel vision and the damage flash
        var fader = UI("CoverFader", c);
        UI("Cover", fader.transform).AddComponent<RawImage>();
        Add<CoverFader>(fader);
        var cover = UI("CoverControl", c);
        UI("TunnelVision", cover.transform).AddComponent<RawImage>();
        Add<CoverControl>(cover);
        var cflash = UI("CoverFlashControl", c);
        // Both cover controls have a child named TunnelVision, under different parents.
        UI("TunnelVision", cflash.transform).AddComponent<RawImage>();
        Add<CoverFlashControl>(cflash);

        var loading = UI("LoadingGUI", c);
        Add<LoadingGUI>(loading);
        Label("Text", loading.transform, "Loading...");
    }

    static void PlanButton(Transform panel, int id, string name)
    {
        // Each button is named after its plan, e.g. .../BuildGUI/TabPaneItems/Panel/Rope. BuildBtn
        // is added before its DoClick can be wired.
        var btn = Button(name, panel, null);
        var bb = Add<BuildBtn>(btn.gameObject);
        bb.craftPlanID = id;
        btn.onClick.AddListener(bb.DoClick);
        Label("Text", btn.transform, name);
        // There are two labels: the plain name, and a locked variant under Text_disabled.
        Label("Text_disabled", btn.transform, name + " (locked)");
        // PlanTooltip handles pointer enter and exit, so Host's click shows this plan's tooltip
        // before clicking.
        Add<PlanTooltip>(btn.gameObject).planID = id;
    }

    /// <summary>
    /// This sets the base spawn list and check delay on the spawner. The save id is the object's
    /// name, so each spawner name must be unique.
    /// </summary>
    static T Spawner<T>(string name, Transform parent, int delay, params string[] paths) where T : Spawner
    {
        var go = Obj(name, parent);
        var sp = Add<T>(go);
        sp.spawnObjectsBase = List(paths);
        sp.checkDelayBase = delay;
        Add<SaveInfoControl>(go).staticID = name;
        return sp;
    }

    /// <summary>
    /// Stage pairs a minimum stage with the prefabs found for the given paths.
    /// </summary>
    static StagedSpawner.SpawnList Stage(int minStage, params string[] paths) =>
        new StagedSpawner.SpawnList { minStage = minStage, list = List(paths) };

    static void Spawners()
    {
        var t = Obj("Spawners").transform;
        Spawner<PlantSpawner>("PlantSpawner", t, 300, "Prefabs/Plants/BananaPlant", "Prefabs/Plants/Palm", "Prefabs/Plants/WaterPlant").isStatic = true;
        // These spawners get empty stage lists rather than none.
        Spawner<ResourceSpawner>("ResourceSpawner", t, 200, "Prefabs/World/Rock").stageObjectLists = new List<StagedSpawner.SpawnList>();
        Spawner<RarePlantSpawner>("RarePlantSpawner", t, 400, "Prefabs/Plants/HerbPlant").stageObjectLists = new List<StagedSpawner.SpawnList>();
        // No paths are given, so the base spawn list is empty. Only the flotsam, stranded and land
        // arrays below supply its prefabs.
        var loot = Spawner<RandomLootSpawner>("RandomLootSpawner", t, 150);
        loot.flotsamPrefabs = Arr("Prefabs/World/FlotsamCrate");
        loot.flotsamContentPrefabs = Arr("Prefabs/Items/Rope", "Prefabs/Items/BottleEmpty", "Prefabs/Items/BottleMsg", "Prefabs/Items/Coconut");
        loot.strandedPrefabs = Arr("Prefabs/Items/BottleMsg", "Prefabs/Items/Log", "Prefabs/Items/Crate");
        loot.landPrefabs = Arr("Prefabs/World/LandCrate");
        loot.landContentPrefabs = Arr("Prefabs/Items/Stone", "Prefabs/Items/Fiber", "Prefabs/Items/Herb");
        Spawner<SharkSpawner>("SharkSpawner", t, 600, "Prefabs/World/Shark").isStatic = true;
        var wo = Spawner<WorldObjectSpawner>("WorldObjectSpawner", t, 300, "Prefabs/World/CrabNest", "Prefabs/World/BeeHive", "Prefabs/World/WindPump", "Prefabs/World/Crab", "Prefabs/World/Dodo");
        // The item generator and altar are listed only from stage 1.
        wo.stageObjectLists = new List<StagedSpawner.SpawnList> { Stage(1, "Prefabs/World/ItemGenerator", "Prefabs/World/Altar") };
        Spawner<VolcanoSpawner>("VolcanoSpawner", t, 1500, "Prefabs/World/Volcano");
    }
}

// The build menu's pointer-over hook (the scene's event trigger): shows the plan's tooltip while the mouse is on the button.
class PlanTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// PlanButton sets this to the same id as the button's BuildBtn.craftPlanID.
    /// </summary>
    public int planID;
    /// <summary>
    /// Every button shares the one BuildTooltip that GetRef returns, so entering another button
    /// replaces the tooltip.
    /// </summary>
    public void OnPointerEnter(PointerEventData e) => BuildTooltip.GetRef().ShowTooltip(planID);
    public void OnPointerExit(PointerEventData e) => BuildTooltip.GetRef().HideTooltip();
}
