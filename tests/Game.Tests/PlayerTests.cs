// Jobs 4-13 (stats, moving, inventory, eating, crafting, building, containers, stations, fires, hitting)
// played on one island, then the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Every test here shares one island through the Island fixture, so objects and plans from one test
/// remain for the next. The constructor resets the player, the bag, placed objects, buildings and
/// plans before each test.
/// </summary>
public class PlayerTests : IClassFixture<PlayerTests.Island>
{
    // one new game for all the tests here; each starts from a clean player
    public sealed class Island : System.IDisposable
    {
        /// <summary>
        /// Made once for the class: a new Play and a new game played past the intro.
        /// </summary>
        public readonly Play P = new Play();
        public Island() { P.NewGame(); }
        public void Dispose() => P.Dispose();
    }

    /// <summary>
    /// Printed paths of the first and second bag panels, the crafting item tab and container
    /// windows; a slot is addressed by appending an index in brackets.
    /// </summary>
    const string Bag = "HUD/HUDCanvas/InventoryGUI/InvPanel/InvSlot(Clone)";
    const string Bag2 = "HUD/HUDCanvas/InventoryGUI/InvPanel2/InvSlot(Clone)";
    const string Items = "HUD/HUDCanvas/BuildGUI/TabPaneItems/Panel/";
    const string Cont = "HUD/HUDCanvas/InventoryGUI/ContainerGUI(Clone)";
    /// <summary>
    /// Invariant culture, so numbers print and parse with a dot whatever the machine's locale.
    /// </summary>
    static readonly System.Globalization.CultureInfo Ci = System.Globalization.CultureInfo.InvariantCulture;
    readonly Play p;
    static Inventory Inv => Play.Find<Inventory>();
    static PlayerActor Me => Play.Find<PlayerActor>();
    static Container Box => Inv.GetComponent<Container>();

    public PlayerTests(Island island)
    {
        p = island.P;
        // Any open window is closed first so key and click commands start from the plain HUD.
        GUIControls.GetRef().CloseActiveGUI();
        for (int i = 0; i < Box.GetSlotCount(); i++)
            while (Box.GetItemAt(i) != null) Object.DestroyImmediate(Box.RemoveItemAt(i));
        // Destroys what earlier tests placed with Put, plus every building except the broken boat
        // and every construction site. Entries for objects already gone are skipped by the null
        // check.
        foreach (var go in put.Concat(Object.FindObjectsOfType<BuildingActor>().Where(b => !b.name.StartsWith("BrokenBoat")).Select(b => b.gameObject))
            .Concat(Object.FindObjectsOfType<ConstructionSite>().Select(c => c.gameObject)).Where(g => g != null))
            Object.Destroy(go);
        // Destroy is deferred to the end of the frame; the key 1 and wait 1 at the end of the
        // constructor let that frame run.
        put.Clear();
        // start at the spawn farthest from the boat, facing along the shore
        var boat = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name.StartsWith("BrokenBoat"))?.position ?? Vector3.zero;
        // Ordering by negative squared distance puts the spawn farthest from the boat first.
        var spawn = GameObject.Find("PlayerSpawns").transform.Cast<Transform>().OrderBy(t => -(t.position - boat).sqrMagnitude).First().position;
        // Placed 3 units above the spawn, with velocity cleared, so the fall starts from rest.
        Me.transform.position = spawn + Vector3.up * 3;
        // The cross product of the horizontal spawn vector with up is at right angles to the
        // direction from the origin, so the sailor faces along the shore. Example: a spawn at
        // (100, y, 0) gives Cross((100, 0, 0), (0, 1, 0)) = (0, 0, 100), facing +z.
        Me.transform.rotation = Quaternion.LookRotation(Vector3.Cross(new Vector3(spawn.x, 0, spawn.z), Vector3.up));
        Me.GetComponent<Rigidbody>().velocity = Vector3.zero;
        var gs = GameController.GetRef().GetGameState();
        // usedPlans is cleared too, so the prerequisite checks in
        // PlansUnlockOnlyWhenAllPrereqsAreUsed start with no plan used.
        gs.usedPlans.Clear(); gs.unlockedPlans.Clear(); PlayerBuildControls.AddInitialPlans();   // the initial plans only
        // Known starting stats, so the decay and gain checks have fixed values to compare against.
        Me.SetHealth(80); Me.SetFood(60); Me.SetWater(70); Me.SetFatigue(10);
        // Selects slot 1 and lets a second pass so the sailor lands and the deferred destroys take
        // effect.
        p.Do("key 1", "wait 1");
    }

    static GameObject New(string path, Vector3 pos) => (GameObject)Object.Instantiate(Resources.Load(path), pos, Quaternion.identity);
    /// <summary>
    /// Adds n separate instances one at a time, leaving the stacking to AddItem.
    /// </summary>
    static void Give(string item, int n = 1) { for (int i = 0; i < n; i++) Inv.AddItem(New("Prefabs/Items/" + item, Vector3.zero)); }
    /// <summary>
    /// First throws if none exists.
    /// </summary>
    static T Nearest<T>() where T : Component => Object.FindObjectsOfType<T>().OrderBy(t => (t.transform.position - Me.transform.position).sqrMagnitude).First();
    static int Count(string item) => Inv.GetItemCount(item);

    // an object on the ground ahead, on a spot freed of loose items (E picks them)
    static readonly List<GameObject> put = new();
    /// <summary>
    /// Puts a prefab on the ground dist units along dir, or ahead of the sailor by default, using
    /// the same downward Ground ray as the island's own placement helper.
    /// </summary>
    static GameObject Put(string path, float dist = 4, Vector3? dir = null)
    {
        var pl = Me.transform;
        var at = pl.position + (dir ?? pl.forward) * dist + Vector3.up * 50;
        Physics.Raycast(at, Vector3.down, out RaycastHit hit, 100, 1 << LayerMask.NameToLayer("Ground"));
        // Loose items within 3 m of the landing point are removed first, so a later E press picks
        // up the intended object rather than something lying near it. Items inside containers are
        // kept.
        foreach (var i in Object.FindObjectsOfType<Item>().Where(i => !i.GetComponentInParent<Container>() && (i.transform.position - hit.point).magnitude < 3))
            Object.DestroyImmediate(i.gameObject);
        var go = New(path, hit.point);
        go.transform.SetParent(GameController.GetDynamicObjectParentRef());
        // Tracked so the next test's constructor destroys it.
        put.Add(go);
        return go;
    }

    // shows the screen until the text appears
    string Until(string text, float seconds = 10)
    {
        string all = "";
        for (float t = 0; t < seconds && !all.Contains(text); t += 0.5f) all += p.Do("wait 0.5", "show");
        return all;
    }

    /// <summary>
    /// Over 20 s, food must fall by 0.7 to 1.2 and water by 1.2 to 1.7, roughly 0.05 and 0.07 per
    /// second. Low food must first warn and then cost health.
    /// </summary>
    [Fact]
    public void SurvivalStatsFallAndHungerHurts()
    {
        float food = Me.GetFood(), water = Me.GetWater(), fatigue = Me.GetFatigue();
        var shown = p.Do("wait 20", "show");
        Assert.InRange(Me.GetFood(), food - 1.2f, food - 0.7f);
        Assert.InRange(Me.GetWater(), water - 1.7f, water - 1.2f);
        Assert.True(Me.GetFatigue() > fatigue);
        // The status GUI prints food with the format ##0.0, for example 59.0.
        Assert.Contains("StatusGUI/FoodSlider/Value: " + Me.GetFood().ToString("##0.0"), shown);
        Me.SetFood(15);
        float health = Me.GetHealth();
        // Food at 15 must bring the very hungry warning within 10 s; food at 5 must then cost more
        // than 1 health in 3 s.
        Assert.Contains("You are very hungry!", Until("very hungry"));
        Me.SetFood(5);
        p.Do("wait 3");
        Assert.True(Me.GetHealth() < health - 1, "starving hurts");
        // Health is printed with 0.## in the invariant culture, for example 77.5 or 78.
        Assert.Contains("StatusGUI/HealthSlider = " + Me.GetHealth().ToString("0.##", Ci), p.Do("show"));
    }

    [Fact]
    public void MovingWalksRunsJumpsAndFallsHard()
    {
        var pl = Me.transform;
        Vector3 start = pl.position;
        p.Do("hold W 2");
        float walked = (pl.position - start).magnitude;
        // 2 s of walking must cover 7 to 12 units, about 3.5 to 6 per second.
        Assert.InRange(walked, 7, 12);
        p.Do("hold S 2");
        Assert.True((pl.position - start).magnitude < 3, "came back");
        float stamina = Me.GetStamina();
        start = pl.position;
        p.Do("hold LeftShift+W 2");
        // Running over the same 2 s must go 40 percent farther than the walk and use more than 2
        // stamina.
        Assert.True((pl.position - start).magnitude > walked * 1.4f, "running is faster");
        Assert.True(Me.GetStamina() < stamina - 2, "running drains stamina");
        float y = pl.position.y;
        p.Do("key Space", "wait 0.2");
        Assert.True(pl.position.y > y + 0.5f, "jumped");
        p.Do("wait 2");
        // Full health and no fatigue, because fatigue caps health (as StatsClampWithFatigue
        // shows), so the fall alone decides the result.
        Me.SetFatigue(0); Me.SetHealth(100);
        // Worked through: (2 * 20.5 - 20) / 10 * 40 = 84, so 100 health ends near 16, inside 5 to
        // 30.
        pl.position += Vector3.up * 21.5f;   // lands at about 20.5 m/s: (2 v - 20) / 10 * 40 damage
        p.Do("wait 3");
        Assert.InRange(Me.GetHealth(), 5, 30);
    }

    [Fact]
    public void InventoryPicksSelectsDropsDragsAndStacks()
    {
        // Two units ahead; E then picks it into the first bag slot.
        Put("Prefabs/Items/Stone", 2);
        var shown = p.Do("goto Stone", "key E", "show");
        Assert.Contains("InvLogItem(Clone): Added Stone", shown);
        Assert.Contains(Bag + "[0] [Stone]", shown);
        Give("Coconut");
        // The coconut went into slot 1, so key 2 selects it.
        shown = p.Do("key 2", "show");
        Assert.Contains("InvPanel/ItemText: Coconut", shown);
        Assert.Contains("ItemHelp: Drop [Q] / Eat [RMB]", shown);
        p.Do("key Q", "wait 0.5");
        Assert.Equal(0, Count("Coconut"));
        // the bag: drag the stone to the big bag, a stack onto a full stack is refused, shift takes one
        p.Do("key I", "click " + Bag + "[0]");
        Assert.Equal("Stone", Play.Find<ItemCursor>().transform.Find("Text").GetComponent<Text>().text);
        Assert.True(Play.Find<ItemCursor>().transform.Find("Icon").GetComponent<Image>().enabled);
        // Bag2[0] is container slot 9, the first slot of the second panel.
        shown = p.Do("click " + Bag2 + "[0]", "show");
        Assert.Contains(Bag2 + "[0] [Stone]", shown);
        Assert.DoesNotContain(Bag + "[0] [", shown);
        // Slot 9 holds 1 stone, so nine more fill it to the stack limit of 10 and the tenth goes
        // into a free slot.
        Give("Stone", 10);   // 9 fills to 10, one more to a new slot
        Assert.Equal(10, Box.GetItemCountAt(9));
        int other = Enumerable.Range(0, 21).First(i => i != 9 && Box.GetItemCountAt(i) == 1);
        // Indexes below 9 are on the first panel. Dropping a one-stone stack onto the full stack
        // is refused, so both counts stay as they were.
        p.Do("click " + (other < 9 ? Bag + "[" + other : Bag2 + "[" + (other - 9)) + "]", "click " + Bag2 + "[0]");
        Assert.Equal(10, Box.GetItemCountAt(9));
        Assert.Equal(1, Box.GetItemCountAt(other));
        // A shift click takes one stone off the full stack: 10 becomes 9, and bag slot 4 gets 1.
        p.Do("click " + Bag2 + "[0] shift", "click " + Bag + "[4]");
        Assert.Equal(9, Box.GetItemCountAt(9));
        Assert.Equal(1, Box.GetItemCountAt(4));
        // right click eats, ctrl + right click drops
        Give("Banana", 2);
        float food = Me.GetFood();
        int banana = Enumerable.Range(0, 21).First(i => Box.GetItemAt(i)?.name.StartsWith("Banana") == true);
        // Right click eats one banana, and food rises over the next 3 s; ctrl with right click
        // then drops the other.
        p.Do("click " + Bag + "[" + banana + "] right", "wait 3");
        Assert.True(Me.GetFood() > food + 1);
        p.Do("click " + Bag + "[" + banana + "] right ctrl");
        Assert.Equal(0, Count("Banana"));
    }

    [Fact]
    public void EatingUsingAndThrowing()
    {
        Give("Coconut");
        float food = Me.GetFood(), water = Me.GetWater();
        // mouse 1 uses the selected item, slot 0 after the constructor's key 1. Eating the coconut
        // leaves a shell and an effect symbol.
        p.Do("mouse 1", "wait 1");
        Assert.Equal(1, Count("CoconutShell"));
        Assert.NotEmpty(Play.Find<EffectGUI>().GetComponentsInChildren<EffectSymbol>());
        p.Do("wait 5");
        // The effect keeps adding over the next 5 s: food and water each rise by more than 2.
        Assert.True(Me.GetFood() > food + 2 && Me.GetWater() > water + 2);
        Inv.RemoveAndDestroyItems("CoconutShell", 1);
        Give("Crate");
        // Using a crate opens it: the crate is gone, and at least one of its possible items is in
        // the bag.
        p.Do("mouse 1", "wait 1");
        Assert.Equal(0, Count("Crate"));
        Assert.True(new[] { "Rope", "BottleEmpty", "Coconut", "Stone" }.Sum(Count) > 0, "the crate's contents");
        // Every slot is emptied so the spear lands in slot 0.
        for (int i = 0; i < 21; i++) while (Box.GetItemAt(i) != null) Object.DestroyImmediate(Box.RemoveItemAt(i));
        Give("Spear");
        var spear = Box.GetItemAt(0);
        p.Do("key 1", "mouse 1", "wait 0.5");
        Assert.Equal(0, Count("Spear"));
        // The thrown spear keeps its object, which must end up more than 3 units from the sailor.
        Assert.True((spear.transform.position - Me.transform.position).magnitude > 3, "thrown away");
    }

    [Fact]
    public void HandCraftingNeedsResourcesAndUnlocksPlans()
    {
        p.Do("key C");
        // Spear is locked at first; clicking it prints the tooltip.
        Assert.Contains("TooltipPanel/Text: Not yet unlocked!", p.Do("click " + Items + "Spear", "show"));
        Give("Fiber", 2);
        // Two fibers are too few for rope. The refusal message may come later, so Until waits up
        // to 25 s.
        Assert.Contains("You don't have the resources to craft this item!", p.Do("click " + Items + "Rope") + Until("resources", 25));
        Give("Fiber", 2); Give("Stick"); Give("Stone");
        // With four fibers, a stick and a stone, both crafts succeed and use everything. The axe
        // takes one of each, so the rope took the other three fibers.
        var shown = p.Do("click " + Items + "Rope", "click " + Items + "StoneAxe", "show");
        Assert.Equal(1, Count("Rope")); Assert.Equal(1, Count("StoneAxe"));
        Assert.Equal(0, Count("Fiber") + Count("Stick") + Count("Stone"));
        Assert.Contains("Requirements: / 1 * Stick / 1 * Stone / 1 * Fiber", shown);
        // Crafting unlocks a plan; its message can come up to 25 s later.
        Assert.Contains("A new crafting plan was unlocked!", Until("new crafting plan", 25));
        // After the menu is closed and opened again, the Spear entry shows.
        Assert.Contains("Spear/Text: Spear", p.Do("key C", "wait 0.1", "key C", "show"));
    }

    [Fact]
    public void BuildingNeedsAToolAMarkerAndResources()
    {
        p.Do("key C", "click HUD/HUDCanvas/BuildGUI/BuildingsTab");
        // Without a tool the fireplace is refused.
        Assert.Contains("You need a Tool to build!", p.Do("click HUD/HUDCanvas/BuildGUI/TabPaneBuildings/Panel/Fireplace") + Until("Tool", 25));
        Give("StoneHammer"); Give("Stone", 4); Give("Stick", 3);
        p.Do("click HUD/HUDCanvas/BuildGUI/TabPaneBuildings/Panel/Fireplace", "axis Mouse Y -10 0.5", "axis Mouse Y 1 1.75");   // look 10° down
        var marker = Play.Find<BuildingMarker>();
        // Next the view turns in steps until the marker's colour is fully green. After every 18
        // turns the sailor moves forward for 0.6 s, for at most 54 steps, or three full turns.
        Assert.NotNull(marker);
        // turn until the marker is green (a free flat spot)
        for (int i = 0; i < 54 && marker.GetComponent<MeshRenderer>().material.color.g < 1; i++)
            p.Do(i % 18 == 17 ? "axis Vertical 1 0.6" : "axis Mouse X 2 0.25");   // a step on after each full turn
        // A left click places the construction site.
        p.Do("mouse 0", "wait 0.5");
        var site = Play.Find<ConstructionSite>();
        Assert.NotNull(site);
        // The site already holds one unit of its first resource, a stone taken from the bag: 4
        // became 3.
        Assert.Equal(new[] { 1, 0 }, site.GetResources());
        Assert.Equal(3, Count("Stone"));
        // E works on the site, which draws on the bag; after 3 s it holds at least 3 units.
        p.Do("goto FireplaceCS", "key E", "wait 3");
        Assert.True(site.GetResources().Sum() >= 3);
        float water = Me.GetWater();
        p.Do("key E", "wait 3", "key E", "wait 3");
        // Two more rounds of work finish the site. Unity destroys it, so it then compares equal to
        // null.
        Assert.True(site == null, "the site is done");
        Assert.True(Me.GetWater() < water - 1, "the last 45 s of building warped the sailor's thirst too");
        Assert.Matches(@"\bFireplace [1-9]", p.Do("count Fireplace"));
        Assert.Contains(40, GameController.GetRef().GetGameState().usedPlans.Cast<int>());
        Assert.Contains(20, GameController.GetRef().GetGameState().unlockedPlans.Cast<int>());
    }

    // the open container window's path
    static string OpenGui()
    {
        // Container windows are siblings under InventoryGUI. The open one is the active one, and
        // its index among them goes into the path; with none open, FindIndex gives -1.
        var all = GameObject.Find("InventoryGUI").transform.Cast<Transform>().Where(t => t.name == "ContainerGUI(Clone)").ToList();
        return "HUD/HUDCanvas/InventoryGUI/ContainerGUI(Clone)[" + all.FindIndex(t => t.gameObject.activeSelf) + "]";
    }

    /// <summary>
    /// Maps a container slot to its printed path: 0 to 8 on the first panel, 9 to 20 on the second.
    /// Example: 12 becomes the InvPanel2 slot [3].
    /// </summary>
    string Slot(int i) => (i < 9 ? Bag + "[" + i : Bag2 + "[" + (i - 9)) + "]";
    /// <summary>
    /// The first slot whose item has that name; First throws if there is none.
    /// </summary>
    static int SlotOf(string item) => Enumerable.Range(0, 21).First(i => Box.GetItemAt(i)?.GetComponent<Item>().itemName == item);

    [Fact]
    public void ContainersTakeAndGiveAndDropWhenDecayed()
    {
        var chest = Put("Prefabs/Buildings/Chest").GetComponent<Container>();
        Give("Rope"); Give("Stone", 3);
        // Standing by the chest shows no container window until E opens it.
        Assert.DoesNotContain("ContainerDesc", p.Do("goto Chest", "show"));
        p.Do("key E", "wait 1");
        string gui = OpenGui();
        // The rope goes to chest slot 5, and the three stones to slot 0 as one stack.
        var shown = p.Do("click " + Slot(SlotOf("Rope")), "click " + gui + "/Contents/InvSlot(Clone)[5]",
            "click " + Slot(SlotOf("Stone")), "click " + gui + "/Contents/InvSlot(Clone)[0]", "show");
        Assert.Contains("/ContainerDesc: Chest", shown);
        Assert.Contains("/Contents/InvSlot(Clone)[5] [Rope]", shown);
        Assert.Contains("/Contents/InvSlot(Clone)[0]/Stack: 3", shown);
        Assert.Equal(0, Count("Rope") + Count("Stone"));
        // The rope goes back to bag slot 8.
        p.Do("click " + gui + "/Contents/InvSlot(Clone)[5]", "click " + Bag + "[8]");
        Assert.Equal(1, Count("Rope"));
        Assert.Equal(3, chest.GetItemCount("Stone"));
        p.Do("click " + Bag + "[8]", "click " + gui + "/Contents/InvSlot(Clone)[0]");   // refused: the rope stays in the bag
        // The rope's parent is still the bag's transform.
        Assert.Same(Box.transform, Box.GetItemAt(8).transform.parent);
        // Walking forward for 0.2 s must close the window.
        p.Do("axis Vertical 1 0.2");
        Assert.DoesNotContain("ContainerDesc: Chest", p.Do("show"));
        // a loot crate decays and leaves what it holds on the ground
        var crate = Put("Prefabs/World/LandCrate", 2);
        crate.GetComponent<Container>().AddItem(New("Prefabs/Items/Fiber", Vector3.zero));
        // Taking 899 off the crate's time to live leaves it short enough to run out within the 2 s
        // wait.
        crate.GetComponent<TimeToLive>().RemoveTTL(899);
        p.Do("wait 2");
        Assert.True(crate == null);
        // The fiber it held must lie on the ground within 8 units.
        Assert.Contains(Object.FindObjectsOfType<Item>(), i => i.itemName == "Fiber" && (i.transform.position - Me.transform.position).magnitude < 8);
    }

    [Fact]
    public void OvenCooksWithFuel()
    {
        var oven = Put("Prefabs/Buildings/Oven").GetComponent<Container>();
        Give("RawMeat"); Give("Stick");
        p.Do("goto Oven", "key E", "wait 1");
        string gui = OpenGui();
        // Raw meat into slot 2 and the stick into slot 1, then the craft button starts cooking.
        p.Do("click " + Slot(SlotOf("RawMeat")), "click " + gui + "/Contents/InvSlot(Clone)[2]",
            "click " + Slot(SlotOf("Stick")), "click " + gui + "/Contents/InvSlot(Clone)[1]", "click " + gui + "/CraftButton", "wait 10");
        var shown = p.Do("show");
        // After 10 s the cook bar is at half, so a cook takes about 20 s, and the 11 s wait that
        // follows finishes it.
        Assert.Contains("/CraftSlider = 0.5", shown);
        Assert.Contains("/FuelSlider = 0.9", shown);
        p.Do("wait 11");
        // The cooked meat appears in slot 0, and both the meat and the stick are used up.
        Assert.Equal("CookedMeat", oven.GetItemAt(0).GetComponent<Item>().itemName);
        Assert.Equal(0, oven.GetItemCount("RawMeat") + oven.GetItemCount("Stick"));
    }

    [Fact]
    public void FireplaceBurnsOutToAshesAndSignsRaiseTheRescueChance()
    {
        var fire = Put("Prefabs/Buildings/Fireplace");
        var user = fire.GetComponent<ResourceUser>();
        Give("Stick");
        p.Do("goto Fireplace", "key E", "wait 1");
        string gui = OpenGui();
        // The stick goes into slot 0, and the craft button lights the fire.
        p.Do("click " + Slot(SlotOf("Stick")), "click " + gui + "/Contents/InvSlot(Clone)[0]", "click " + gui + "/CraftButton", "wait 0.5");
        Assert.True(user.IsActive() && fire.transform.Find("fire").gameObject.activeSelf);
        // The fuel is cut to 1 so the fire ends within 1.5 s and leaves ashes.
        user.SetResources(1);
        p.Do("wait 1.5");
        Assert.False(user.IsActive());
        Assert.Matches(@"\bAshes [1-9]", p.Do("count Ashes"));
        // a rescue sign counts more when lit
        string Chance() => System.Text.RegularExpressions.Regex.Match(p.Do("show"), @"Chance of rescue: ([\d.]+)%").Groups[1].Value;
        float F(string v) => float.Parse(v, Ci);
        string before = Chance();
        var pos = Me.transform.position;
        // 7 units toward the origin.
        var sign = Put("Prefabs/Buildings/RescueSign", 7, new Vector3(-pos.x, 0, -pos.z).normalized);   // inland
        p.Do("wait 0.5");
        float unlit = F(Chance());
        Assert.True(unlit > F(before));
        // A log as fuel, then Activate lights the sign, and the chance must rise again.
        sign.GetComponent<Container>().AddItem(New("Prefabs/Items/Log", Vector3.zero));
        sign.GetComponent<ResourceUser>().Activate();
        p.Do("wait 0.5");
        Assert.True(F(Chance()) > unlit);
    }

    [Fact]
    public void HittingARockAndATreeDropsThings()
    {
        // The axe lands in slot 0, and key 1 selects it.
        Give("StoneAxe");
        var away = Me.transform.forward;
        Put("Prefabs/World/Rock", 3, away);
        p.Do("key 1", "goto Rock");
        var rock = Nearest<ResourceActor>();
        // Swings until the rock takes damage, at most 4 times; after that its target info shows.
        for (int i = 0; i < 4 && rock.GetHealth() == 100; i++) p.Do("mouse 0", "wait 1");
        Assert.Contains("TargetInfo/Name: Rock", p.Do("show"));
        // Up to 16 more swings to break it; the broken rock must leave stones.
        for (int i = 0; i < 16 && rock != null; i++) p.Do("mouse 0", "wait 1");
        Assert.True(rock == null, "the rock broke");
        Assert.Matches(@"\bStone [1-9]", p.Do("count Stone"));
        Put("Prefabs/Plants/Palm", 3, Vector3.Cross(away, Vector3.up));   // aside, away from the stones
        p.Do("goto Palm", "axis Mouse Y -1 0.5");   // at the trunk, below the fruit
        var palm = Nearest<Tree>();
        for (int i = 0; i < 12 && palm != null; i++) p.Do("mouse 0", "wait 1");
        Assert.True(palm == null, "the palm fell");
        Assert.Matches(@"\bPalmDead [1-9]", p.Do("count PalmDead"));
        // The axe in slot 0 must have lost health from the hits.
        Assert.True(Box.GetItemAt(0).GetComponent<Item>().GetHealth() < 100, "the axe wears");
    }

    // ---- the rules ----
    static GameObject Far(string path) => New(path, new Vector3(0, 300, 0));
    /// <summary>
    /// Far puts every object at the same point, 300 above the origin, so two of them overlap; the
    /// marker test uses this to put a rock in the marker's way. It makes a loose item at the
    /// origin.
    /// </summary>
    static GameObject It(string name) => New("Prefabs/Items/" + name, Vector3.zero);

    [Fact]
    public void ContainerStacksChecksAndRemovesAcrossSlots()
    {
        var c = Far("Prefabs/World/LandCrate").GetComponent<Container>();   // 4 slots
        var events = new Events();
        c.RegisterListener(events);
        for (int i = 0; i < 12; i++) Assert.True(c.AddItem(It("Stone")));
        // Twelve stones stack ten to a slot: 10 in slot 0 and 2 in slot 1.
        Assert.Equal(10, c.GetItemCountAt(0)); Assert.Equal(2, c.GetItemCountAt(1));
        Assert.False(c.CanAddAt("Stone", 0)); Assert.True(c.CanAddAt("Stone", 1));
        // A slot holding stones refuses fiber, while an empty slot takes it.
        Assert.False(c.CanAddAt("Fiber", 1)); Assert.True(c.CanAddAt("Fiber", 2));
        Assert.False(c.AddItemAt(0, It("Stone")));   // a full stack refuses
        Assert.True(c.AddItem(It("Log"))); Assert.True(c.AddItem(It("Rope")));
        // The log and rope fill slots 2 and 3. Fiber then has no free slot, but a stone still fits
        // the stack in slot 1.
        Assert.False(c.CanAdd("Fiber")); Assert.True(c.CanAdd("Stone"));
        // Removing 11 takes all 10 from slot 0 and one from slot 1, leaving 1.
        c.RemoveAndDestroyItems("Stone", 11);
        Assert.Equal(0, c.GetItemCountAt(0)); Assert.Equal(1, c.GetItemCountAt(1));
        Assert.Equal(1, c.GetItemCount("Stone"));
        // events records only event types, in order, and Distinct keeps the first of each.
        Assert.Equal(new[] { Container.CE_ADD, Container.CE_REMOVE }, events.Distinct());   // listeners tell them apart
        Object.Destroy(c.gameObject);
    }

    /// <summary>
    /// A listener that records the type of each event it receives.
    /// </summary>
    sealed class Events : List<int>, ContainerListener { public void ContainerEvent(int type, int index) => Add(type); }

    [Fact]
    public void PlansUnlockOnlyWhenAllPrereqsAreUsed()
    {
        var gs = GameController.GetRef().GetGameState();
        // The constructor cleared usedPlans, so 140 is the only plan marked used.
        PlayerBuildControls.GetRef().AddUsedPlan(140);
        Assert.Contains(10, gs.unlockedPlans.Cast<int>());         // Chest: 140
        Assert.DoesNotContain(160, gs.unlockedPlans.Cast<int>());  // Spear: 140 and 100
        Assert.DoesNotContain(180, gs.unlockedPlans.Cast<int>());  // no prereq line: never by prereqs
    }

    [Fact]
    public void ResistancesScaleDamage()
    {
        var rock = Far("Prefabs/World/Rock").GetComponent<ResourceActor>();
        // From 100 health: cut damage is halved to 10, leaving 90; fire is fully resisted, leaving
        // 90; piercing takes all 20, leaving 70. Then 500 generic damage stops at 0 and kills.
        rock.RemoveHealth(20, Actor.DamageType.CUT, null, false);      // 50 %
        Assert.Equal(90, rock.GetHealth());
        rock.RemoveHealth(20, Actor.DamageType.FIRE, null, false);     // 100 %: none
        Assert.Equal(90, rock.GetHealth());
        rock.RemoveHealth(20, Actor.DamageType.PIERCING, null, false); // the default: all
        Assert.Equal(70, rock.GetHealth());
        rock.RemoveHealth(500, Actor.DamageType.GENERIC, null, false);
        Assert.Equal(0, rock.GetHealth()); Assert.False(rock.IsAlive());
    }

    [Fact]
    public void StatsClampWithFatigue()
    {
        Me.SetFatigue(30); Me.SetHealth(100); Me.AddStamina(100);
        p.Do("wait 0.2");
        // With fatigue at 30, health and stamina are capped at 100 - 30 = 70; the 0.2 s wait lets
        // the clamp apply.
        Assert.Equal(70, Me.GetHealth(), 1); Assert.Equal(70, Me.GetStamina(), 1);
        Me.AddFood(500); Me.AddWater(-500);
        // Food stops at 100 and water at 0.
        Assert.Equal(100, Me.GetFood()); Assert.Equal(0, Me.GetWater());
        Me.Rest(100); Assert.Equal(0, Me.GetFatigue());
        Me.SetFatigue(200); Me.Rest(0); Assert.Equal(80, Me.GetFatigue());
        Me.SetFatigue(10);
    }

    [Fact]
    public void BuildingMarkerNeedsTheRightSurfaceAndSlope()
    {
        var m = Far("Prefabs/Buildings/RescueSignBM").GetComponent<BuildingMarker>();
        p.Do("wait 0.1");
        // Down(r) casts from height 100 at x = r onto layers 4 and 8 and returns the hit. The
        // three points give the island's top at 0, sand at 155 and open sea at 300.
        RaycastHit Down(float r) { Physics.Raycast(new Vector3(r, 100, 0), Vector3.down, out RaycastHit h, 200, 1 << 4 | 1 << 8); return h; }
        RaycastHit top = Down(0), sand = Down(155), sea = Down(300);
        m.buildingType = BuildingMarker.BuildingType.GRASS;
        Assert.True(m.IsValidSpot(top)); Assert.False(m.IsValidSpot(sand)); Assert.False(m.IsValidSpot(sea));
        m.buildingType = BuildingMarker.BuildingType.SAND;
        Assert.False(m.IsValidSpot(top)); Assert.True(m.IsValidSpot(sand));
        m.buildingType = BuildingMarker.BuildingType.GROUND;
        Assert.True(m.IsValidSpot(top)); Assert.True(m.IsValidSpot(sand)); Assert.False(m.IsValidSpot(sea));
        m.buildingType = BuildingMarker.BuildingType.WATER;
        Assert.True(m.IsValidSpot(sea)); Assert.False(m.IsValidSpot(top));
        m.transform.rotation = Quaternion.Euler(30, 0, 0);   // steeper than maxAngle 20
        Assert.False(m.IsValidSpot(sea));
        m.buildingType = BuildingMarker.BuildingType.GRASS;
        m.transform.rotation = Quaternion.identity;
        // Far puts the rock at the marker's own point.
        var rock = Far("Prefabs/World/Rock");   // something in the way
        p.Do("wait 0.1");
        Assert.False(m.IsValidSpot(top));
        Object.Destroy(rock);
        Object.Destroy(m.gameObject);
    }

    [Fact]
    public void CraftingStationTakesFuelOnlyInItsSlotAndNeedsRoomForTheOutput()
    {
        var oven = Far("Prefabs/Buildings/Oven");
        var c = oven.GetComponent<Container>(); var st = oven.GetComponent<CraftingStation>(); var fuel = oven.GetComponent<ResourceUser>();
        // Slot 0 is the output and takes nothing; slot 1 takes only fuel; slot 2 takes the raw
        // meat.
        Assert.False(st.CanAdd(It("CookedMeat"), 0));   // the output slot takes nothing
        Assert.True(st.CanAdd(It("Stick"), 1)); Assert.False(st.CanAdd(It("RawMeat"), 1));
        Assert.True(st.CanAdd(It("RawMeat"), 2));
        Assert.True(c.AddItemAt(2, It("RawMeat")));
        fuel.Activate();
        // Without fuel, Activate does not start the oven.
        Assert.False(fuel.IsActive());                   // no fuel
        // The stone goes into the output slot that st.CanAdd refuses.
        c.AddItemAt(0, It("Stone"), false);              // the output slot is taken
        Assert.True(c.AddItemAt(1, It("Stick")));
        fuel.Activate();
        p.Do("wait 1");
        // The fuel burns, but with the output slot taken, progress stays at 0.
        Assert.True(fuel.IsActive()); Assert.Equal(0, st.GetProgress());
        Object.Destroy(c.RemoveItemAt(0));
        p.Do("wait 0.1");
        Assert.True(st.GetProgress() > 0);               // room again: it cooks
        Object.Destroy(oven);
    }
}
