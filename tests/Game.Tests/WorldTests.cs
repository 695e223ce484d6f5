// The world's jobs (14-21, 25, 26, 28) played through the host on one new island, and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using WC = WeatherController;
using S = SurfaceUtil;
using UnityEngine.UI;
using BF = System.Reflection.BindingFlags;

// one new game for the whole class: the island takes seconds to build
public sealed class WorldGame : System.IDisposable
{
    /// <summary>
    /// One shared host for every test in the class: xUnit builds this fixture once, so NewGame runs
    /// before the first test and Dispose after the last, setting time scale back to 1 before the
    /// host goes.
    /// </summary>
    public readonly Play P = new Play();
    public WorldGame() { P.NewGame(); }
    public void Dispose() { Time.timeScale = 1; P.Dispose(); }
}

/// <summary>
/// All tests play on the same island, so what one leaves behind (put-down prefabs, weather, warped
/// time) is still there for the next. Most tests call Feed first, and the ones that change global
/// state (days, god stage, played time) put it back before asserting.
/// </summary>
public class WorldTests : IClassFixture<WorldGame>
{
    readonly Play p;
    public WorldTests(WorldGame g) { p = g.P; }
    /// <summary>
    /// Sends the commands to the host and returns its printed output; the asserts search this text
    /// for log and display lines such as "StatusTextDisplay: ...".
    /// </summary>
    string Do(params string[] commands) => p.Do(commands);
    /// <summary>
    /// Looked up by tag on each use, so it follows whatever object carries the Player tag at the
    /// time.
    /// </summary>
    static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;
    static PlayerActor Stats => Player.GetComponent<PlayerActor>();
    /// <summary>
    /// Unity's FindObjectsOfType skips inactive objects, so counts and lookups only see what is
    /// live in the scene.
    /// </summary>
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    static GameState Game => GameController.GetRef().GetGameState();
    /// <summary>
    /// Loads the prefab from Resources by path and instantiates it unrotated; a wrong path loads
    /// nothing and the Instantiate call fails.
    /// </summary>
    static GameObject New(string path, Vector3 at = default) => Object.Instantiate((GameObject)Resources.Load(path), at, Quaternion.identity);
    /// <summary>
    /// Strips "(Clone)" so scene-placed and spawned copies count alike: "Rock" and "Rock(Clone)"
    /// both count as "Rock". Every Transform is checked, child objects too. Unity destroys objects
    /// at the end of the frame, which is why the tests wait briefly after a Destroy before
    /// counting.
    /// </summary>
    static int Count(string name) => All<Transform>().Count(t => t.name.Replace("(Clone)", "") == name);
    // a sleep's time warp (the sailor fed meanwhile)
    static void Warp(int seconds) { World.GetRef().TimeWarp(seconds); Feed(false); }

    // a prefab set on the ground a few metres inland from the player (where a spawner could have put it)
    static GameObject Put(string path, float ahead = 4)
    {
        // inland points from the player towards x = z = 0 on the flat; if the player stood exactly
        // at the origin it would be the zero vector and the prefab would land under him.
        Vector3 pos = Player.position, inland = new Vector3(-pos.x, 0, -pos.z).normalized;
        // Drops a ray from 30 m above the target point, 60 m long, on layer 8 only. The hit is not
        // checked, so on a miss hit.point stays at its default (the world origin) and the prefab
        // appears there.
        Physics.Raycast(pos + inland * ahead + Vector3.up * 30, Vector3.down, out RaycastHit hit, 60, 1 << 8);
        var go = New(path, hit.point);
        // Puts it under the parent the game hands out for dynamic objects, as with the other
        // spawned objects in the scene.
        go.transform.SetParent(GameController.GetDynamicObjectParentRef());
        return go;
    }

    // the sailor is kept fed and rested between the jobs
    static void Feed(bool emptyBag = true)
    {
        // Adds 100 to each stat to bring it back to full, and clears running effects, so one job's
        // hunger, wounds or burns don't fail the next.
        Stats.AddFood(100); Stats.AddWater(100); Stats.Rest(100); Stats.AddHealth(100); Stats.RemoveEffects();
        var bag = Player.GetComponent<Container>();   // and his bag emptied
        // Warp passes false, so a warp keeps the bag's items and any open GUI, such as the sleep
        // prompt.
        if (!emptyBag) return;
        Object.FindObjectOfType<GUIControls>().CloseActiveGUI();   // what Escape does
        // A slot can hold a stack, so the inner loop drains it one item at a time, destroying each
        // removed object: a slot with three coconuts runs three times.
        for (int i = 0; i < bag.GetSlotCount(); i++) while (bag.GetItemCountAt(i) > 0) Object.Destroy(bag.RemoveItemAt(i));
    }
    /// <summary>
    /// Velocity is zeroed so the teleported body doesn't carry its old motion to the new spot.
    /// </summary>
    static void MoveTo(Vector3 pos) { Player.position = pos; Player.GetComponent<Rigidbody>().velocity = Vector3.zero; }
    static Inventory Bag => Player.GetComponent<Inventory>();
    // the host's path of a GUI object (siblings sharing a name get [i])
    static string PathOf(Transform t)
    {
        // Builds the path root first by recursion, adding a segment per level.
        string seg = t.name;
        // Only siblings with exactly this name count, so an index is added only where the name
        // alone would be ambiguous.
        var sib = t.parent == null ? null : Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).Where(c => c.name == t.name).ToList();
        // Example: the third of five "InvSlot(Clone)" children becomes "InvSlot(Clone)[2]"; a
        // child with a unique name gets no index.
        if (sib != null && sib.Count > 1) seg += "[" + sib.IndexOf(t) + "]";
        return t.parent == null ? seg : PathOf(t.parent) + "/" + seg;
    }
    /// <summary>
    /// Reads the private containerGUI field declared on ContainerInteractable through reflection;
    /// the argument has to be that type or derived from it (altar, item generator), or the cast and
    /// GetValue fail.
    /// </summary>
    static ContainerGUI GuiOf(object c) => (ContainerGUI)typeof(ContainerInteractable).GetField("containerGUI", BF.NonPublic | BF.Instance).GetValue(c);
    /// <summary>
    /// Slot i of a container GUI is the i-th child of its "Contents" object.
    /// </summary>
    static string SlotOf(ContainerGUI gui, int i) => PathOf(gui.transform.Find("Contents").GetChild(i));
    /// <summary>
    /// Returns the HUD path of the first bag slot holding an item with this itemName, or null; the
    /// tests also use null to mean "not in the bag".
    /// </summary>
    static string BagSlot(string item)
    {
        for (int i = 0; i < Bag.GetSlotCount(); i++)
            if (Bag.GetItemsAt(i).Any(g => g.GetComponent<Item>().itemName == item)) return "HUD/HUDCanvas/InventoryGUI/InvPanel/InvSlot(Clone)[" + i + "]";
        return null;
    }

    // walks to the thing and presses E (again if something else was in the way)
    string Use(string name, System.Func<bool> done)
    {
        // Output of every try is joined, so asserts can find a line printed by any of them.
        string outp = "";
        // At most three tries; done is checked before each one, so if it already holds, nothing is
        // pressed and the result is empty.
        for (int i = 0; i < 3 && !done(); i++) outp += Do("goto " + name, "key E", "wait 1.5", "show");
        return outp;
    }
    /// <summary>
    /// Reads the single digit before the closing "]", so it covers slots 0 to 9; keys are numbered
    /// from 1. Example: "...InvSlot(Clone)[2]" gives '2' - '0' + 1 = 3, so "key 3". An item not in
    /// the bag makes BagSlot null and this throws.
    /// </summary>
    static string HotKey(string item) { string s = BagSlot(item); return "key " + (s[s.Length - 2] - '0' + 1); }   // its hot bar key

    [Fact]
    public void Job14_PlantsGrowBearFruitSeedAndWither()
    {
        Feed();
        var plants = All<Plant>().Where(x => x.actorName == "BananaPlant").ToList();
        // First throws if no banana plant is both growing and under scale 0.6.
        var young = plants.First(x => x.IsGrowing() && x.scale < 0.6f);
        float scale0 = young.scale;
        // Only fruit spawners still growing are followed, so the fruit count can rise during the
        // test.
        var spawns = plants.Select(x => x.GetComponentInChildren<PlantFruitSpawn>()).Where(f => f.IsGrowing()).ToList();
        // Unity's bool conversion treats a destroyed spawner as false, so a spawner gone with its
        // plant counts as zero instead of throwing.
        int Fruit() => spawns.Sum(f => f ? f.GetGrownFruitNum() : 0) + Count("Banana");   // on the plants and dropped
        int fruit0 = Fruit();
        Warp(1000);   // a long sleep: the young plant grows, the fruit ripens at the next tick
        Feed();
        // The warp has to add at least 0.03 to the young plant's scale.
        Assert.True(young.scale >= scale0 + 0.03f, young.scale + " from " + scale0);
        // Up to 80 adults other than the young one: the first 60 are set to seed and the rest to
        // wither.
        var grown = plants.Where(x => x.scale > x.adultScale && x != young).Take(80).ToList();
        foreach (var x in grown.Take(60)) x.SetTraceDelay(1);    // due to seed
        foreach (var x in grown.Skip(60)) { x.SetGrown(); x.SetTimeToWither(1); }  // old: due to wither
        int plants0 = Count("BananaPlant"), fiber0 = Count("Fiber");
        // A destroyed plant compares equal to null in Unity, so this counts the withered ones.
        int Withered() => grown.Skip(60).Count(x => x == null);
        // Withering removes plants from the count, so they are added back: 500 plants, 2 withered
        // and 1 seeded gives 499 + 2 = 501 > 500.
        bool Seeded() => Count("BananaPlant") + Withered() > plants0;
        bool Done() => Fruit() > fruit0 && Seeded() && Withered() > 0;
        // Up to 50 one-second waits, stopping once fruit, a seedling and a withering have all been
        // seen.
        for (int i = 0; i < 50 && !Done(); i++) Do("wait 1");   // plants look at themselves every 30-50 s
        Assert.True(Fruit() > fruit0, "no fruit grew");
        Assert.True(Seeded(), "no plant seeded");
        Assert.True(Withered() > 0 && Count("Fiber") > fiber0, "no plant withered into fiber");
        // a bee hive set down late in the game boosts what is around it once, then again ten seconds later
        var hives = All<PlantGrowthBoost>();
        // A growing fruit spawner more than 40 m from every growth booster already in the scene,
        // so no other booster can act on it.
        var lone = All<PlantFruitSpawn>().First(f => f.IsGrowing() && hives.All(h => (h.transform.position - f.transform.position).magnitude > 40));
        // Set 300 m up so its first boost reaches no plant.
        var hive = New("Prefabs/World/BeeHive", new Vector3(0, 300, 0));
        Do("wait 0.05");   // its first boost, with no plant around
        hive.transform.position = lone.transform.position + Vector3.right * 3;
        Do("wait 1");
        // The hive was moved next to the plant only a second ago, before its second boost, so this
        // delay is still unboosted.
        float delay = lone.GetGrowDelay();
        lone.TimeWarp(10);
        // Example: a delay of 100 drops to 95 over ten warped seconds.
        Assert.Equal(delay - 5, lone.GetGrowDelay(), 2);   // unboosted: half speed
        // Removed so later tests see no extra booster.
        Object.Destroy(hive);
    }

    [Fact]
    public void Job15_WaterCatcherFillsThenIsDrunkAndFillsABottle()
    {
        // After Feed, taking 50 water leaves room for a drink to raise it.
        Feed(); Stats.RemoveWater(50);
        var pump = Put("Prefabs/World/WindPump").GetComponent<WaterInteractable>();
        float water0 = Stats.GetWater();
        Do("wait 1", "goto WindPump", "key E", "wait 1.5");   // nearly empty: nothing to drink
        // With under 40 in the pump the first press must not raise the sailor's water.
        Assert.True(pump.GetFill() < 40 && Stats.GetWater() <= water0);
        Warp(1800);   // 0.05 a second, as it fills by itself
        Feed(); Stats.RemoveWater(50);
        Do("wait 1.5");
        float fill = pump.GetFill(), water = Stats.GetWater();
        // 1800 s at 0.05 a second adds 90, so the pump should be over 80.
        Assert.True(fill > 80, "fill " + fill);
        // Retries until the fill has dropped by more than 30: one drink takes 40 fill and gives 10
        // water, e.g. 90 goes to 50 and 50 water goes to 60.
        var outp = Use("WindPump", () => pump.GetFill() < fill - 30);
        Assert.Contains("StatusTextDisplay: You drink some fresh water.", outp);
        Assert.Equal(fill - 40, pump.GetFill(), 0.5f);
        Assert.Equal(water + 10, Stats.GetWater(), 0.5f);
        // The hot key then selects the bottle, so E at the pump fills it instead of drinking.
        Bag.AddItem(New("Prefabs/Items/BottleEmpty"));   // a bottle in the bag
        Do(HotKey("BottleEmpty"));
        // Filling swaps the bottle, so the water bottle appears in the bag and the empty one is
        // gone.
        Use("WindPump", () => BagSlot("BottleWater") != null);
        Assert.NotNull(BagSlot("BottleWater"));
        Assert.Null(BagSlot("BottleEmpty"));
    }

    [Fact]
    public void Job16_SleepWarpsDayToNightAndEveryWarper()
    {
        Put("Prefabs/Buildings/Shelter");
        var sun = GameObject.Find("Sun").transform;
        // Up to eight 300-second warps until the sun is over 100 m up.
        for (int i = 0; i < 8 && sun.position.y < 100; i++) Warp(300);   // start by day
        Do("wait 5.5");
        for (int i = 0; i < 25 && Stats.GetSaveBlock(); i++) Do("wait 1");   // no sleep for 20 s after a hurt
        Assert.True(World.GetRef().Daytime());
        // GameObject.Find only finds active objects, so the HUD is found that way and the possibly
        // hidden prompt through Transform.Find under it.
        var prompt = GameObject.Find("HUD").transform.Find("HUDCanvas/SleepPrompt/Prompt").gameObject;
        int played = Game.timePlayed;
        float food = Stats.GetFood();
        // Presses E at the shelter until the sleep prompt opens.
        var outp = Use("Shelter", () => prompt.activeSelf);
        Assert.True(prompt.activeSelf);
        // Slider value 12 gives 1200 seconds, so each step is 100 s; the 12-second wait lets the
        // sleep finish before the output is read.
        outp = Do("slide HUD/HUDCanvas/SleepPrompt/Prompt/Slider 12", "click HUD/HUDCanvas/SleepPrompt/Prompt/ConfirmBtn", "wait 12");
        Assert.Contains("Sleeping for 1200 seconds", outp);
        Assert.False(World.GetRef().Daytime());
        Assert.True(sun.position.y < 0);
        // Played time has to move on by the whole 1200 s sleep.
        Assert.True(Game.timePlayed >= played + 1200);
        // A 1200 s sleep has to cost more than 15 food.
        Assert.True(Stats.GetFood() < food - 15);
        Assert.Contains("Spawning", outp);
    }

    [Fact]
    public void Job17_WeatherRainStormCloudsAndLightning()
    {
        Feed();
        var wc = WeatherController.GetRef();
        var outp = "";
        // Six 700-second warps, each followed by a short wait so the change is logged; exactly six
        // changes match the 700 s interval asserted at the end of WeatherOddsFollowTheGodStage.
        for (int i = 0; i < 6; i++) { Warp(700); outp += Do("wait 0.1"); }
        Assert.Equal(6, System.Text.RegularExpressions.Regex.Matches(outp, "changing weather to state").Count);
        wc.DoWeatherChange(WC.WEATHER_STORM);
        Warp(170);   // the rain comes 160 s after the change
        Do("wait 1");
        // The private spawn timer is set to zero through reflection so a cloud spawns on the next
        // update.
        typeof(WeatherController).GetField("nextCloudSpawnTime", BF.NonPublic | BF.Instance).SetValue(wc, 0f);   // the next cloud is due
        Do("wait 0.5");
        // A storm means rain with some intensity and a wind speed of 10.
        Assert.True(wc.raining && wc.rainIntensity > 0 && wc.windSpeed == 10);
        // A rain cloud is told apart by an x scale of exactly 3.
        var cloud = All<Cloud>().First(c => c.transform.localScale.x == 3);   // a rain cloud
        Vector3 at = cloud.transform.position;
        Do("wait 1");
        // A positive dot product with the wind direction means the cloud moved along the wind.
        Assert.True(Vector3.Dot(cloud.transform.position - at, wc.windDir) > 0, "clouds drift with the wind");
        var sign = Put("Prefabs/Buildings/RescueSign").GetComponent<Actor>();
        wc.nextLightningTime = 0;   // a rescue sign or a random actor is struck
        Assert.Contains("starting Lightning on", Do("wait 0.1"));
        float h = sign.GetHealth();
        // A strike called directly on the sign must take at least 20 health.
        wc.StartLightning(sign.transform);
        Assert.True(sign.GetHealth() <= h - 20);
        // Clear weather again so later tests don't run in the storm.
        wc.DoWeatherChange(WC.WEATHER_CLEAR);
    }

    [Fact]
    public void Job18_SpawnersFillTheIslandUpToTheirCaps()
    {
        var tracker = ObjectTracker.GetRef();
        int rocks = Count("Rock"), herbs = Count("HerbPlant");
        string outp = "", rare = "Spawning rare plant at";   // some spawns find no high spot
        // Up to twelve 1500-second warps, stopping once the rare-plant line was logged and rocks
        // grew; the output is kept so a failure shows what spawned.
        for (int i = 0; i < 12 && !(outp.Contains(rare) && Count("Rock") > rocks); i++) { Warp(1500); outp += Do("wait 0.1"); }
        Feed();
        Assert.True(Count("Rock") > rocks && Count("HerbPlant") > herbs, outp);
        Assert.Contains(rare, outp);
        // The tracker's stone count must match the rocks in the scene.
        Assert.Equal(tracker.GetCount("RES_STONE"), Count("Rock"));
        // the altar is capped at one: more spawns never add another
        if (Count("Altar") == 0) Put("Prefabs/World/Altar", 8);
        // Either one altar was there or one was just put down.
        int altars = Count("Altar");
        for (int i = 0; i < 3; i++) { Warp(1500); Do("wait 0.1"); }
        Feed();
        Assert.Equal(altars, Count("Altar"));
    }

    [Fact]
    public void Job19_CrabThreatensAttacksAndDiesLeavingMeat()
    {
        Feed();
        Vector3 pl = Player.position, spot = pl;
        for (int k = 0; k < 12; k++)   // a spot 5 m away from which the crab sees the sailor
        {
            // Twelve directions 30 degrees apart, starting with the one pointing inland.
            var dir = Quaternion.Euler(0, k * 30, 0) * new Vector3(-pl.x, 0, -pl.z).normalized;
            // Finds the ground 5 m out in that direction.
            Physics.Raycast(pl + dir * 5 + Vector3.up * 20, Vector3.down, out RaycastHit g, 40, 1 << 8);
            spot = g.point;
            // A ray from 1 m above the spot to the player on layers 0, 8 and 9; if the first hit
            // is the player the crab can see him. If no direction works the last spot tried is
            // used.
            if (Physics.Raycast(spot + Vector3.up, pl - spot, out RaycastHit s, 50, 1 | 1 << 8 | 1 << 9) && s.collider.name == "Player") break;
        }
        var crab = New("Prefabs/World/Crab", spot).GetComponent<LifeformAgent2>();
        crab.sightThruObjects = true;   // no plant that grew in between hides the sailor (so for the dodo and the ghost)
        float h0 = Stats.GetHealth();
        var states = new List<string>();
        // Polls for up to 15 s until the sailor has lost 5 health, recording each change of state
        // in order.
        for (int i = 0; i < 30 && Stats.GetHealth() > h0 - 5; i++) { Do("wait 0.5"); if (states.LastOrDefault() != State(crab)) states.Add(State(crab)); }
        // The crab must threaten before it attacks.
        Assert.True(states.IndexOf("ThreatState2") >= 0 && states.IndexOf("AttackState2") > states.IndexOf("ThreatState2"), string.Join(",", states));
        Assert.True(Stats.GetHealth() <= h0 - 5, "bitten");
        crab.RemoveHealth(100, Actor.DamageType.CUT, Player.gameObject, false);   // the sailor's spear
        Do("wait 0.5");
        Use("Crab", () => BagSlot("RawMeat") != null);
        Assert.NotNull(BagSlot("RawMeat"));
        // a dodo in sight runs away from the sailor
        var dodo = New("Prefabs/World/Dodo", spot).GetComponent<LifeformAgent2>();
        dodo.sightThruObjects = true;
        float d0 = (dodo.transform.position - Player.position).magnitude;
        Do("wait 3");
        Assert.Equal("FleeState2", State(dodo));
        // The dodo must be over 5 m further away than at the start.
        Assert.True((dodo.transform.position - Player.position).magnitude > d0 + 5, "fled");
        // the altar's ghost threatens and chases him, flashing the cover; two at most
        var cover = Object.FindObjectOfType<CoverFlashControl>().transform.Find("TunnelVision").GetComponent<RawImage>();
        // Three ghosts are spawned and only the first is followed; the count later must be two.
        var ghost = Enumerable.Range(0, 3).Select(i => New("Prefabs/World/Ghost", spot)).ToList()[0].GetComponent<AvatarAgent>();
        ghost.sightThruObjects = true;
        states.Clear();
        // Polls until the ghost's latest state is attack, for at most 10 s.
        for (int i = 0; i < 20 && states.LastOrDefault() != "AttackState2"; i++) { Do("wait 0.5"); if (states.LastOrDefault() != State(ghost)) states.Add(State(ghost)); }
        // The list starts empty, so the first state seen must be threat and nothing may come
        // between it and attack.
        Assert.Equal(new[] { "ThreatState2", "AttackState2" }, states);
        Assert.True(cover.enabled && cover.color.a > 0.5f, "the cover flashes");
        Assert.Equal(2, Count("Ghost"));
        // Every ghost is removed so later tests start without them.
        foreach (var g in All<AvatarAgent>()) Object.Destroy(g.gameObject);
    }
    /// <summary>
    /// Reads the private currentState field and returns its runtime type name, or null if no state
    /// is set.
    /// </summary>
    static string State(LifeformAgent2 a) => typeof(LifeformAgent2).GetField("currentState", BF.NonPublic | BF.Instance).GetValue(a)?.GetType().Name;

    [Fact]
    public void Job20_SharkBitesASwimmerNotOnLand()
    {
        Feed();
        Vector3 land = Player.position;
        // The horizontal offset from the island centre is scaled by 1.5 at sea level.
        MoveTo(new Vector3(land.x, 0, land.z) * 1.5f);   // swum out into deep water
        // Spawned 8 m to the side and 1 m under the sailor.
        New("Prefabs/World/Shark", Player.position + new Vector3(8, -1, 0));
        float h0 = Stats.GetHealth();
        // Up to 6 s, stopping once 20 health is lost; the next assert then needs at least 29.
        for (int i = 0; i < 30 && Stats.GetHealth() > h0 - 20; i++) Do("wait 0.2");
        Assert.True(Stats.GetHealth() <= h0 - 29, "bitten");
        Assert.True(Player.GetComponent<Floater>().IsInWater(), "afloat");
        MoveTo(land);
        float h1 = Stats.GetHealth();
        Do("wait 3");
        // Allows 1 health for other loss over 3 s.
        Assert.True(Stats.GetHealth() >= h1 - 1, "safe on land");
        Feed();
    }

    [Fact]
    public void Job21_FireBurnsTheSailorUntilWaterPutsItOut()
    {
        Feed();
        var wc = WeatherController.GetRef();
        wc.DoWeatherChange(WC.WEATHER_CLEAR);
        Do("wait 1");
        // Spawned 1 m above the sailor so he catches fire.
        var lava = New("Prefabs/World/LavaChunk", Player.position + Vector3.up);
        Do("wait 1");
        Assert.NotNull(Player.GetComponentInChildren<FireEffect>());
        // The effect bar must show at least one symbol.
        Assert.True(GameObject.Find("EffectGUI").transform.childCount > 0, "an effect symbol");
        float h = Stats.GetHealth();
        Do("wait 3");
        Assert.True(Stats.GetHealth() < h - 4, "burning");
        Vector3 land = Player.position;
        // Scaling the offset from the island centre by 1.3 at height 0 puts him in the sea.
        MoveTo(new Vector3(land.x, 0, land.z) * 1.3f);   // a jump into the sea
        Do("wait 0.5");
        Assert.Null(Player.GetComponentInChildren<FireEffect>());
        Object.Destroy(lava);   // the lava chunk cooled
        Do("wait 0.1");
        MoveTo(land);
        Assert.Null(Player.GetComponentInChildren<FireEffect>());
        h = Stats.GetHealth();
        Do("wait 2");
        // Allows 0.5 health over 2 s once he is on land again.
        Assert.True(Stats.GetHealth() >= h - 0.5f, "the water put it out");
        wc.DoWeatherChange(WC.WEATHER_CLEAR);
        Feed();
        var crab = Put("Prefabs/World/Crab", 60).GetComponent<Actor>();   // the sailor's effects on an animal: nothing, and they end
        foreach (var e in new[] { "eff_water", "eff_stamina", "eff_food", "eff_fatigue" })
            crab.ApplyEffect((GameObject)Resources.Load("Prefabs/Effects/" + e), 2, 5);
        Do("wait 3");
        // None of the four effects is left on the crab after 3 s.
        Assert.Empty(crab.GetComponentsInChildren<ActorEffect>());
        Object.Destroy(crab.gameObject);
    }

    [Fact]
    public void Job25_AltarTakesOfferingsAndBottleMessages()
    {
        Feed();
        // Altar 6 m inland and a coconut 1 m inland, both in reach.
        var altar = Put("Prefabs/World/Altar", 6).GetComponent<AltarStation>();
        Put("Prefabs/Items/Coconut", 1);
        var gui = GuiOf(altar);
        Do("wait 1.5");
        // The coconut is picked up first, so there is something to offer.
        Use("Coconut", () => BagSlot("Coconut") != null);
        // E at the altar opens its container GUI.
        Use("Altar", () => gui.gameObject.activeSelf);
        var altarBox = altar.GetComponent<Container>();
        int herbs = Count("Herb");
        // The stone is only used for this check and stays in the scene.
        Assert.False(altar.CanAdd(New("Prefabs/Items/Stone"), 0));   // the altar won't take a stone
        // Clicking the bag slot and then altar slot 0 moves the coconut into the altar; the 12 s
        // wait lets the offering go through.
        var outp = Do("click " + BagSlot("Coconut"), "click " + SlotOf(gui, 0), "wait 12");
        Assert.Contains("altar stege change, stage:0", outp);
        // The offering gives one more herb.
        Assert.Equal(herbs + 1, Count("Herb"));
        // After an offering the altar sleeps.
        Assert.True(altar.GetSleepTime() > 0);
        altar.SetStage(2);
        int god = Game.godStage;
        // 1300 s is enough to end the altar's sleep, so its sleep time turns negative.
        Warp(1300);
        Do("wait 0.5");
        Assert.True(altar.GetSleepTime() < 0);
        altarBox.AddItem(New("Prefabs/Items/Coconut"));   // the next offering
        outp = Do("wait 12");
        Assert.Contains("godstage ++!", outp);
        Assert.Equal(god + 1, Game.godStage);
        Assert.NotNull(Player.GetComponentInChildren<CurseEffect>());
        // Exactly one ghost: the ones from earlier tests were destroyed.
        Assert.Equal(1, Count("Ghost"));   // the curse summons a ghost
        foreach (var g in All<AvatarAgent>()) Object.Destroy(g.gameObject);
        Feed();

        Bag.AddItem(New("Prefabs/Items/BottleMsg"));   // found on the beach
        // The id is read before the bottle is opened, to be checked against what is shown and
        // stored.
        int id = BottleMessageController.GetRef().GetNextMessage();
        outp = Do(HotKey("BottleMsg"), "wait 1", "mouse 1", "wait 1", "show");
        // The first 20 characters of that message's text have to be on screen.
        Assert.Contains(BottleMessageController.GetRef().GetMessage(id).Substring(0, 20), outp);
        Assert.Contains(id, Game.collectedMsgIDs);
        int plan = BottleMessageController.GetRef().GetPlan(id);
        // A negative plan means the message unlocks nothing.
        if (plan >= 0) Assert.Contains(plan, Game.unlockedPlans.Cast<int>());
        // Escape closes the message.
        Do("key Escape");
    }

    [Fact]
    public void Job26_ItemGeneratorFillsItsContainer()
    {
        Feed();
        foreach (var g in All<ItemGenerator>()) Object.Destroy(g.gameObject);   // this one alone
        var gen = Put("Prefabs/World/ItemGenerator").GetComponent<ItemGenerator>();
        var box = gen.GetComponent<Container>();
        Do("wait 0.5");
        // A fresh generator holds no herb.
        Assert.Equal(0, box.GetItemCount("Herb"));
        // One 600-second warp makes one herb, and the next makes a second.
        Warp(600); Feed();
        var gui = GuiOf(gen);
        Do("wait 0.5");
        var outp = Use("ItemGenerator", () => gui.gameObject.activeSelf);
        Assert.Equal(1, box.GetItemCount("Herb"));
        // The host's show output lists the slot path with the item name in brackets.
        Assert.Contains(PathOf(gui.transform) + "/Contents/InvSlot(Clone) [Herb]", outp);
        Warp(600);
        Do("wait 0.5");
        Assert.Equal(2, box.GetItemCount("Herb"));
    }

    [Fact]
    public void Job28_MessagesQueueAndFade()
    {
        Feed();
        var info = GameObject.Find("InfoTextDisplay").GetComponent<Text>();
        // Three messages are queued, the last two the same.
        InfoTextDisplay.GetRef().DisplayText("one");
        InfoTextDisplay.GetRef().DisplayText("two");
        InfoTextDisplay.GetRef().DisplayText("two");
        // Waits up to 30 s for "one".
        for (int i = 0; i < 60 && info.text != "one"; i++) Do("wait 0.5");   // after what was already queued
        Assert.Contains("InfoTextDisplay: one", Do("show"));
        Do("wait 4");
        // Roughly five seconds after "one", "two" must be the displayed line.
        Assert.Contains("InfoTextDisplay: two", Do("wait 1", "show"));
        // Up to 8 s for the display to fade and turn off.
        for (int i = 0; i < 16 && info.enabled; i++) Do("wait 0.5");
        Assert.False(info.enabled);   // faded out
        var glass = GameObject.Find("HUD").transform.Find("HUDCanvas/HourglassGUI/Hourglass/Top").GetComponent<RawImage>();
        // Shown for 2 s: visible at 1.5 s, gone by 2.5 s.
        HourglassGUI.GetRef().ShowGUI(2);   // as a construction site does while the sailor builds
        Do("wait 1.5");
        Assert.True(glass.enabled);
        Do("wait 1");
        Assert.False(glass.enabled);
    }

    // ---- the rules the jobs rest on ----

    [Fact]
    public void TrackerCountsTrackingObjectsAgainstTheirCaps()
    {
        var tracker = ObjectTracker.GetRef();
        // Every altar is removed; the wait lets Unity's deferred Destroy finish before the count
        // is read.
        foreach (var a in All<AltarStation>()) Object.Destroy(a.gameObject);
        Do("wait 0.1");
        Assert.Equal(0, tracker.GetCount("AltarFire"));
        Assert.True(tracker.CanSpawn("AltarFire"));
        // The altar counts under the tracker kind "AltarFire".
        var altar = Put("Prefabs/World/Altar", 10);   // its TrackingObject counts it
        Assert.Equal(1, tracker.GetCount("AltarFire"));
        Assert.False(tracker.CanSpawn("AltarFire"));   // capped at one
        Object.Destroy(altar);
        // The count drops only after the deferred Destroy has run.
        Do("wait 0.1");
        Assert.Equal(0, tracker.GetCount("AltarFire"));
        Assert.False(tracker.CanSpawn("NoSuchKind"));   // untracked kinds never spawn
        Assert.Equal(0, tracker.GetCount("NoSuchKind"));
    }

    [Fact]
    public void StagedSpawnListsGrowWithTheDays()
    {
        var spawner = Object.FindObjectOfType<WorldObjectSpawner>();
        var state = Game;
        int days = state.daysPassed;
        // spawnObjects is a private field of the Spawner base type, read through reflection.
        var field = typeof(Spawner).GetField("spawnObjects", BF.NonPublic | BF.Instance);
        // Sets the day count and rebuilds the spawner's stage, then returns the names of what it
        // may spawn.
        string[] Kinds(int day)
        {
            state.daysPassed = day;
            spawner.SetupStage();
            return ((List<GameObject>)field.GetValue(spawner)).Select(g => g.name).ToArray();
        }
        var day0 = Kinds(0);
        var day1 = Kinds(1);
        var day5 = Kinds(5);
        // Days and stage are restored before the asserts, so a failure leaves the game as it was.
        state.daysPassed = days; spawner.SetupStage();
        Assert.DoesNotContain("Altar", day0);
        // Day one adds ItemGenerator and Altar, in that order, to the end of day zero's list;
        // nothing changes from day one to day five.
        Assert.Equal(day0.Concat(new[] { "ItemGenerator", "Altar" }), day1);
        Assert.Equal(day1, day5);
    }

    [Fact]
    public void PlantMapIsNormalisedForEachIsland()
    {
        // A 64-sized map; Cast<float> walks every cell of the multidimensional array.
        var map = PlantMapUtil.CreatePlantMap(64);
        var all = map.Cast<float>().ToList();
        Assert.Equal(0f, all.Min(), 4);
        Assert.Equal(1f, all.Max(), 4);
        // A second map built the same way must differ, so each call makes a new map.
        Assert.NotEqual(all, PlantMapUtil.CreatePlantMap(64).Cast<float>());   // each island its own
    }

    [Fact]
    public void SurfaceChecksHeightSlopeAndSky()
    {
        // Builds a hit at height y whose normal is tilted by slope degrees about the x axis.
        static RaycastHit At(float y, float slope) => new RaycastHit { point = new Vector3(0, y, 0), normal = Quaternion.Euler(slope, 0, 0) * Vector3.up };
        // sand below 4 m above the sea, grass above; no steeper than 40 degrees
        foreach (var (y, slope, surface, ok) in new[] { (2f, 0f, 0, true), (2f, 0f, 1, false), (10f, 30f, 1, true), (10f, 0f, 0, false), (-1f, 0f, 0, false), (-1f, 0f, 99, true), (10f, 45f, 1, false) })
            Assert.Equal(ok, S.IsValidPos(At(y, slope), surface));
        // A third argument of 50 raises the slope limit, so 45 degrees passes.
        Assert.True(S.IsValidPos(At(10, 45), S.SURFACE_GRASS, 50));
        int mask = 1 << 8;
        // The hit must then be at least 35 m up, at least 100 m from the centre on the flat, and
        // on an object tagged Ground.
        Assert.True(S.FindRandomPos(Vector3.zero, 400, 100, 200, mask, "Ground", 1, 40, 0, 35, 1000, out RaycastHit hit));
        Assert.True(hit.point.y >= 35 && new Vector3(hit.point.x, 0, hit.point.z).magnitude >= 100 && hit.collider.CompareTag("Ground"));
        Assert.False(S.FindRandomPos(Vector3.zero, 400, 100, 200, mask, "Ground", 1, 40, 0, 80, 30, out hit));   // no ground that high
        // An empty object marks the point where the ashes were put down.
        var spot = new GameObject("spot").transform;
        spot.position = Put("Prefabs/World/Ashes", 6).transform.position;
        Assert.True(S.HasSkySight(spot));
        // The shelter is lifted 4 m so it covers the spot from above.
        Put("Prefabs/Buildings/Shelter", 6).transform.position += Vector3.up * 4;   // a roof over it
        Assert.False(S.HasSkySight(spot));
    }

    [Fact]
    public void AgentStatesFollowThreatsPoisAndDeath()
    {
        // Crab, nest and dodo are put close together far inland, away from the sailor.
        var crab = Put("Prefabs/World/Crab", 60).GetComponent<LifeformAgent2>();
        var nest = Put("Prefabs/World/CrabNest", 62).GetComponent<AIPOI>();
        var dodo = Put("Prefabs/World/Dodo", 58).GetComponent<LifeformAgent2>();
        // 2.5 s lets the crab settle and the nest scan its area.
        Do("wait 2.5");
        Assert.Equal("IdleState2", State(crab));
        dodo.RemoveHealth(1, Actor.DamageType.CUT, Player.gameObject, false);   // a hit scares it off
        Assert.Equal("FleeState2", State(dodo));
        Assert.Equal(nest, crab.GetCurrentPOI());   // the nest's scan took it in
        // The crab now treats threat type 1 as a threat.
        crab.threatTypes.Add(1);
        crab.NotifyyThreat(Player, 2);   // not a threat it knows
        Assert.Equal("IdleState2", State(crab));
        crab.NotifyyThreat(Player, 1);
        // A known threat sends the crab into flee.
        Assert.Equal("FleeState2", State(crab));
        nest.DoPOINotify(Player.gameObject);   // the nest was hit
        Assert.Equal("AttackState2", State(crab));
        // The crab is set to turn aggressive by contact and not to be scared by damage.
        Assert.True(crab.aggroByContact && !crab.scaredByDamage);
        // A POI event with no source leaves the attack running.
        crab.NotifyPOIEvent(null);
        Assert.Equal("AttackState2", State(crab));
        // Death with no attacker.
        crab.RemoveHealth(100, Actor.DamageType.CUT, null, false);
        Assert.Equal("DeathState", State(crab));
        crab.SetState(LifeformAgent2.STATE_IDLE);   // the dead stay dead
        Assert.Equal("DeathState", State(crab));
    }

    [Fact]
    public void WeatherOddsFollowTheGodStage()
    {
        var wc = WeatherController.GetRef();
        var state = Game;
        int god = state.godStage, played = state.timePlayed;
        // Runs 300 changes from clear, each made due at once, and counts which state each lands
        // in; the three counters are indexed by the weather constants.
        int[] Roll(int godStage, int timePlayed)
        {
            state.godStage = godStage; state.timePlayed = timePlayed;
            var n = new int[3];
            for (int i = 0; i < 300; i++)
            {
                wc.currentWeatherState = WC.WEATHER_CLEAR; wc.nextWeatherChangeTime = 0;
                wc.UpdateWeatherState();
                n[wc.currentWeatherState]++;
            }
            return n;
        }
        var wild = Roll(0, 5000);    // half the changes bring rain, 80% of those storms
        var early = Roll(0, 100);    // the first 20 minutes are calmer
        var calm = Roll(8, 5000);    // the god appeased: no storms
        // God stage and played time are put back before the asserts.
        state.godStage = god; state.timePlayed = played;
        // Expected storms: 300 x 0.5 x 0.8 = 120, with a margin on either side.
        Assert.InRange(wild[WC.WEATHER_STORM], 85, 155);
        Assert.InRange(early[WC.WEATHER_STORM], 20, 75);
        Assert.Equal(0, calm[WC.WEATHER_STORM]);
        // With storms off, half the changes bring rain: about 150 of 300.
        Assert.InRange(calm[WC.WEATHER_RAIN], 115, 185);
        // Rain with the next change still 10 s away.
        wc.currentWeatherState = WC.WEATHER_RAIN; wc.nextWeatherChangeTime = Time.time + 10;
        wc.UpdateWeatherState();   // not yet
        Assert.Equal(WC.WEATHER_RAIN, wc.currentWeatherState);
        wc.nextWeatherChangeTime = 0;
        wc.UpdateWeatherState();   // rain always clears
        Assert.Equal(WC.WEATHER_CLEAR, wc.currentWeatherState);
        // After a change the next one is due 700 s later.
        Assert.Equal(Time.time + 700, wc.nextWeatherChangeTime, 0.1f);
    }

    [Fact]
    public void BottleMessagesComeInOrderForTheDay()
    {
        var msgs = BottleMessageController.GetRef();
        var state = Game;
        // The collected ids are copied so the game's list can be restored afterwards.
        var saved = state.collectedMsgIDs.ToList();
        int days = state.daysPassed;
        state.collectedMsgIDs.Clear(); state.daysPassed = 0;
        var seen = new List<int>();
        // Records each id handed out; every id except 9000 is marked collected, as picking a
        // bottle up does, so the next call moves on.
        int Next() { int id = msgs.GetNextMessage(); seen.Add(id); if (id != 9000) state.collectedMsgIDs.Add(id); return id; }
        Next(); Next(); Next();
        state.daysPassed = 1; Next(); Next(); Next();
        state.daysPassed = 3; Next(); Next(); Next();
        // Restored before the assert, so a failure leaves the game's list and days as they were.
        state.collectedMsgIDs.Clear(); state.collectedMsgIDs.AddRange(saved); state.daysPassed = days;
        // Day 0 gives 0 and 1, then 9000; day 1 gives 100 and 101, then 9000; day 3 gives 200 and
        // 300, then 9000.
        Assert.Equal(new[] { 0, 1, 9000, 100, 101, 9000, 200, 300, 9000 }, seen);
    }
}
