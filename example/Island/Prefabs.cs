// The prefabs and resources the scripts load with Resources.Load, and the kinds the scene's spawners list, built as
// the game's prefabs would be (components, child objects, layers, fields). Art (effects, decals, sounds, sprites)
// is a blank placeholder. WorldPrefabs.cs holds the world objects, buildings and UI prefabs.
using System;
using UnityEngine;
using DT = Actor.DamageType;

static partial class Prefabs
{
    /// <summary>
    /// Loads a prefab by its full resource path; every cross-reference below goes through it while
    /// the prefab is being built, so a prefab must be registered before any prefab whose fill looks
    /// it up.
    /// </summary>
    public static GameObject Get(string path) { return (GameObject)Resources.Load(path); }

    /// <summary>
    /// Registers every prefab in dependency order: the sound, the bare effect prefabs and BloodHit
    /// come first because Act and the items look them up. Effects come before the items whose
    /// consume and hit effects name them, and items come before the plants, world objects and
    /// buildings that drop, spawn or burn them. Reordering these calls makes those lookups run
    /// before their targets exist.
    /// </summary>
    public static void RegisterAll()
    {
        Engine.RegisterResource("Sounds/earthquake", Build.Clip("earthquake"));
        foreach (string fx in new[] { "fx_splashsmall", "fxDE_weaponbreak", "fxDE_generic", "fx_altarinout", "fx_buildingcomplete", "fx_warning" })
            P("Prefabs/" + fx, null);
        // Registers beard1 to beard13 and, through the guard, only hair1 to hair12.
        for (int i = 1; i <= 13; i++) { P("Prefabs/Decals/beard" + i, null); if (i <= 12) P("Prefabs/Decals/hair" + i, null); }
        P("Prefabs/Effects/BloodHit", null);
        Effects();
        Items();
        Plants();
        World();
        Buildings();
        UI();
    }

    /// <summary>
    /// Returns the layer index for a name defined in the project's layer settings.
    /// </summary>
    static int L(string n) { return LayerMask.NameToLayer(n); }
    static GameObject Item(string n) { return Get("Prefabs/Items/" + n); }

    // a prefab: its root is named after the path's last part (the save code finds the prefab by that name)
    static GameObject P(string path, Action<GameObject> fill, bool ui = false)
    {
        // Build.Prefab runs this builder at once inside the asset scope and registers the result
        // under path; the returned root is what callers wire into other prefabs.
        return Build.Prefab(path, () => {
            // Takes the text after the last slash, so Prefabs/Items/Stone gives Stone; with no
            // slash, LastIndexOf gives -1, plus one is 0, and the whole path becomes the name.
            string name = path.Substring(path.LastIndexOf('/') + 1);
            // UI prefabs get a RectTransform root, all others a plain object.
            GameObject go = ui ? Build.UI(name, null) : Build.Obj(name);
            // The fill runs after the root exists and is named, so fills can read go.name, as Eff
            // and Corpse do.
            if (fill != null) fill(go);
            return go;
        });
    }

    // child by path a/b/c, made where missing
    static GameObject Child(GameObject go, string path, bool active = true, float y = 0)
    {
        Transform t = go.transform;
        // Walks the segments, reusing any child that Find locates and creating the rest with a
        // zero local pose, so repeated calls on a shared prefix extend the same branch instead of
        // duplicating it.
        foreach (string n in path.Split('/')) { Transform c = t.Find(n); t = c != null ? c : Build.Obj(n, t).transform; }
        // Only the last segment gets the height and active state; calling Child again on an
        // existing path overwrites both, which Volcano and Shelter rely on when they first create
        // a nested child and then set its parent.
        t.localPosition = new Vector3(0, y, 0);
        t.gameObject.SetActive(active);
        return t.gameObject;
    }

    static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false)
    {
        BoxCollider c = Build.Add<BoxCollider>(go);
        // The centre is raised by half the height so the box stands on the origin: a height of 1.5
        // gives a centre of 0.75 and spans 0 to 1.5. Callers that need another placement set
        // center on the returned collider.
        c.size = new Vector3(x, y, z); c.center = new Vector3(0, y / 2, 0); c.isTrigger = trigger;
        return c;
    }

    static SphereCollider Ball(GameObject go, float r, bool trigger = false)
    {
        SphereCollider c = Build.Add<SphereCollider>(go);
        c.radius = r; c.isTrigger = trigger;
        return c;
    }

    static Rigidbody Body(GameObject go, float mass, bool kinematic)
    {
        Rigidbody r = Build.Add<Rigidbody>(go);
        r.mass = mass; r.isKinematic = kinematic;
        return r;
    }

    static void Save(GameObject go, string folder, bool container = false)
    {
        SaveInfoControl s = Build.Add<SaveInfoControl>(go);
        // prefabPath receives a folder name such as Items or World, not a full path.
        s.prefabPath = folder; s.isContainer = container;
    }

    /// <summary>
    /// Adds a TrackingObject under the given key, an ObjectTracker constant or a plain name such as
    /// Volcano.
    /// </summary>
    static void Track(GameObject go, string key) { Build.Add<TrackingObject>(go).trackingName = key; }

    static T Act<T>(GameObject go, string name, float hp, Actor.Faction f = Actor.Faction.NONE) where T : Actor
    {
        // The actor gets a default resistance of 0 to all damage types and an EffectPos child one
        // unit up; callers add specific resistances on top of that default.
        T a = Build.Add<T>(go);
        a.actorName = name; a.maxHealth = hp; a.faction = f;
        // Res looks up BloodHit, so Act only works after BloodHit has been registered at the start
        // of RegisterAll.
        a.defaultRes = Res(DT.ALL, 0);
        Child(go, "EffectPos", true, 1);
        return a;
    }

    static Actor.Resistance Res(DT t, int r) { return new Actor.Resistance { damageType = t, resistance = r, hitEffect = Get("Prefabs/Effects/BloodHit") }; }

    // ---------------- effects: ActorEffect prefabs that Actor.ApplyEffect instantiates under the actor
    static GameObject Eff<T>(string path, Action<T> set = null) where T : ActorEffect
    {
        // Each effect gets a sprite named after its prefab, read from go.name, which P has already
        // set; the optional setter then fills the type-specific fields.
        return P(path, go => { T e = Build.Add<T>(go); e.icon = Build.Sprite(go.name); if (set != null) set(e); });
    }

    static void Effects()
    {
        Eff<FoodEffect>("Prefabs/Effects/eff_food");
        Eff<WaterEffect>("Prefabs/Effects/eff_water");
        Eff<HealthEffect>("Prefabs/Effects/eff_health");
        Eff<StaminaEffect>("Prefabs/Effects/eff_stamina");
        Eff<FatigueEffect>("Prefabs/Effects/eff_fatigue");
        Eff<BoostStatEffect>("Prefabs/Effects/eff_boosthealth", e => e.statType = PlayerActor.BOOST_MAXHEALTH);
        // The cure names the debuff_ prefix that the poison, bleeding, curse and fire prefabs
        // below share.
        Eff<EffectRemover>("Prefabs/Effects/eff_cure", e => e.effectToRemove = "debuff_");
        Eff<DamageEffect>("Prefabs/Effects/debuff_poison", e => e.damageType = DT.POISON);
        Eff<DamageEffect>("Prefabs/Effects/debuff_bleeding", e => e.damageType = DT.BLEEDING);
        Eff<CurseEffect>("Prefabs/Effects/debuff_curse", e => { e.damageType = DT.CURSE; e.voices = new[] { Build.Clip("curse") }; });
        // This one is registered under Prefabs rather than Prefabs/Effects, so E, which prefixes
        // Prefabs/Effects/, cannot reach it.
        Eff<FireEffect>("Prefabs/debuff_fire", e => { e.catchFireSound = Build.Clip("catchfire"); e.extinguishSound = Build.Clip("extinguish"); });
    }

    static Item.ConsumeEffect E(string eff, float amount, int duration)
    {
        // Amount comes before duration here, but ConsumeItem in PlayerControls passes duration and
        // then amount to ApplyEffect; E("eff_food", 3, 5) stores amount 3 and duration 5.
        return new Item.ConsumeEffect { effectObject = Get("Prefabs/Effects/" + eff), amount = amount, duration = duration };
    }

    // ---------------- items (names of common.md)
    static GameObject ItemKind<T>(string name, string inv, int stack, Action<GameObject, T> set = null) where T : Item
    {
        return P("Prefabs/Items/" + name, go => {
            // Every item gets a physical body with a 0.4 unit box, a 0.5 radius trigger child on
            // the ObjectRadius layer, a handOffset child at its origin, an Interactable and a save
            // record under Items.
            Body(go, 1, false);
            Box(go, 0.4f, 0.4f, 0.4f);
            GameObject radius = Child(go, "radius");
            radius.layer = L("ObjectRadius");
            Ball(radius, 0.5f, true);
            Child(go, "handOffset");
            Build.Add<Interactable>(go).tooltipYPos = 1;
            Save(go, "Items");
            // The item component is added after the physics and children and is then named and
            // given its stack size; the optional setter runs last, so it can rely on all of them.
            T it = Build.Add<T>(go);
            it.itemName = name; it.itemInvName = inv; it.maxStack = stack;
            it.inventorySprite = Build.Sprite(name);
            it.destroyEffect = Get("Prefabs/fxDE_generic");
            if (set != null) set(go, it);
        });
    }

    static void Edible(GameObject go, Item it, string leftover, params Item.ConsumeEffect[] effects)
    {
        it.isEdible = true;
        it.consumeEffects = effects;
        // A null leftover yields an empty array rather than null, since ConsumeItem loops over its
        // length; Coconut leaves a CoconutShell and BottleWater a BottleEmpty.
        it.consumeLeftovers = leftover == null ? new GameObject[0] : new[] { Item(leftover) };
        it.consumeSound = Build.Clip("eat");
        TimeToLive ttl = Build.Add<TimeToLive>(go);   // food rots where it lies, not in a bag
        ttl.ttlMax = 1800; ttl.startOnAwake = true;
    }

    static void Weapon(GameObject go, Item it, DT type, int damage, int thrown, float decay)
    {
        // The thrown damage decides throwing: Spear, with 35, becomes throwable, flies straight
        // and inflicts bleeding of amount 1 for duration 5 on a hit, while StoneAxe and
        // StoneHammer, with 0, get none of this.
        it.isWeapon = true; it.isDestructible = true; it.isThrowable = thrown > 0;
        Child(go, "HitFXPos", true, 0.8f);
        // The trigger box is recentred to z 0.25, replacing the height-based centre that Box sets,
        // so it sits forward along z instead of raised by half its height.
        Box(Child(go, "weaponColl"), 0.5f, 1.6f, 1, true).center = new Vector3(0, 0, 0.25f);
        WeaponTracer w = Build.Add<WeaponTracer>(go);
        w.damageType = type; w.damage = damage; w.damageThrown = thrown; w.canThrow = thrown > 0; w.flyStraight = thrown > 0; w.weaponDecay = decay;
        if (thrown > 0) w.hitEffects.Add(new WeaponTracer.HitEffect { hitEffect = Get("Prefabs/Effects/debuff_bleeding"), amount = 1, duration = 5 });
    }

    static void Items()
    {
        // Plain resources come first because later kinds name them as leftovers or contents.
        ItemKind<Item>("Stone", "Stone", 10);
        ItemKind<Item>("Stick", "Stick", 10);
        ItemKind<Item>("Fiber", "Fiber", 10);
        ItemKind<Item>("Log", "Log", 5);
        ItemKind<Item>("Rope", "Rope", 5);
        ItemKind<Item>("CoconutShell", "Coconut Shell", 5);
        ItemKind<Item>("BottleEmpty", "Empty Bottle", 3);
        ItemKind<Item>("Coconut", "Coconut", 5, (go, it) => Edible(go, it, "CoconutShell", E("eff_food", 3, 5), E("eff_water", 3, 5)));
        ItemKind<Item>("Banana", "Banana", 5, (go, it) => Edible(go, it, null, E("eff_food", 4, 5), E("eff_stamina", 5, 4)));
        ItemKind<Item>("BottleWater", "Bottle of Water", 3, (go, it) => Edible(go, it, "BottleEmpty", E("eff_water", 5, 6)));
        ItemKind<Item>("RawMeat", "Raw Meat", 5, (go, it) => Edible(go, it, null, E("eff_food", 2, 5), E("debuff_poison", 1, 5), E("eff_fatigue", 1, 3)));
        ItemKind<Item>("CookedMeat", "Cooked Meat", 5, (go, it) => Edible(go, it, null, E("eff_food", 6, 5), E("eff_health", 2, 5)));
        ItemKind<Item>("Herb", "Healing Herb", 5, (go, it) => Edible(go, it, null, E("eff_boosthealth", 5, 1), E("eff_cure", 0, 1)));
        ItemKind<Item>("StoneAxe", "Stone Axe", 1, (go, it) => Weapon(go, it, DT.CUT, 20, 0, 4));
        ItemKind<Item>("StoneHammer", "Stone Hammer", 1, (go, it) => Weapon(go, it, DT.GENERIC, 12, 0, 2));
        ItemKind<Item>("Spear", "Spear", 1, (go, it) => Weapon(go, it, DT.PIERCING, 15, 35, 5));
        // The crate's contents and chances pair by index: Rope 20, BottleEmpty 20, Coconut 30 and
        // Stone 30; the crate and BottleMsg are the only items that get a FlotsamFloater.
        ItemKind<ContainerItem>("Crate", "Crate", 1, (go, it) => {
            it.isUsable = true;
            it.contents = new[] { Item("Rope"), Item("BottleEmpty"), Item("Coconut"), Item("Stone") };
            it.chances = new[] { 20, 20, 30, 30 };
            Build.Add<FlotsamFloater>(go);
        });
        ItemKind<BottleMsgItem>("BottleMsg", "Message in a Bottle", 1, (go, it) => { it.isUsable = true; Build.Add<FlotsamFloater>(go); });
    }

    // ---------------- plants: Plant (or Tree) with plant/plant_alive, plant/EffectPos and the fruit spawns
    static GameObject PlantKind<T>(string name, string track, string fruit, float hp, Action<GameObject, T> set = null) where T : Plant
    {
        return P("Prefabs/Plants/" + name, go => {
            // The capsule of radius 0.5 and height 3, centred at 1.5, spans the plant from its
            // base to 3 units up.
            CapsuleCollider c = Build.Add<CapsuleCollider>(go);
            c.radius = 0.5f; c.height = 3; c.center = new Vector3(0, 1.5f, 0);
            T p = Act<T>(go, name, hp);
            // Plants take fire damage at resistance 0 and drop two Fiber on death; Palm replaces
            // this drop list.
            p.resistances.Add(Res(DT.FIRE, 0));
            p.deathDropCount = 2; p.deathDropObjects.Add(Item("Fiber"));
            Save(go, "Plants");
            Track(go, track);
            GameObject plant = Child(go, "plant");
            Build.Add<MeshRenderer>(Child(go, "plant/plant_alive"));
            Child(go, "plant/EffectPos", true, 1);
            // Only plants with a fruit get a PlantFruitSpawn on the plant child, with three hidden
            // spawn points; HerbPlant's setter finds it there, so the setter must run after this
            // block, as it does.
            if (fruit != null) {
                PlantFruitSpawn fs = Build.Add<PlantFruitSpawn>(plant);
                fs.fruitPrefab = Item(fruit); fs.GROW_TIME = 120;
                fs.spawns = new GameObject[3];
                // Each spawn is made at height 2.5 and then moved along x by i minus 1, giving -1,
                // 0 and 1, half a unit forward.
                for (int i = 0; i < 3; i++) { fs.spawns[i] = Child(go, "plant/fruit" + i, false, 2.5f); fs.spawns[i].transform.localPosition = new Vector3(i - 1, 2.5f, 0.5f); }
            }
            if (set != null) set(go, p);
        });
    }

    static void Plants()
    {
        // PalmDead is registered before Palm, whose treeDeadPrefab looks it up.
        P("Prefabs/World/PalmDead", go => {
            Box(go, 4, 0.6f, 0.6f);
            Build.Add<TreeDead>(go);
            Save(go, "World");
        });
        PlantKind<Plant>("BananaPlant", ObjectTracker.KEY_PLANTS, "Banana", 40);
        PlantKind<Plant>("HerbPlant", ObjectTracker.KEY_RAREPLANTS, "Herb", 30, (go, p) => {
            p.autoSeed = false;
            go.transform.Find("plant").GetComponent<PlantFruitSpawn>().nocturnal = true;
        });
        // WaterPlant has no fruit, so it gets no PlantFruitSpawn, and its catcher fills by rain
        // only.
        PlantKind<Plant>("WaterPlant", ObjectTracker.KEY_PLANTS, null, 30, (go, p) => Water(go, true, false, false));
        PlantKind<Tree>("Palm", ObjectTracker.KEY_PLANTS, "Coconut", 120, (go, t) => {
            t.resistances.Add(Res(DT.PIERCING, 80));
            t.deathDropCount = 3; t.deathDropObjects.Clear(); t.deathDropObjects.Add(Item("Log")); t.deathDropObjects.Add(Item("Stick"));
            t.treeDeadPrefab = Get("Prefabs/World/PalmDead");
        });
    }

    // a water catcher (WaterInteractable; started by its Plant when adult or by BuildingActor.Start)
    static WaterInteractable Water(GameObject go, bool rain, bool auto, bool source)
    {
        WaterInteractable w = Build.Add<WaterInteractable>(go);
        // The level marker is a child at the origin; minPos and maxPos give it the range 0 to 0.5.
        w.waterLevel = Child(go, "waterLevel").transform;
        w.minPos = 0; w.maxPos = 0.5f;
        w.fillByRain = rain; w.autoFill = auto; w.fillSource = source;
        w.actionTime = 1; w.actionDesc = "Drinking water";
        w.drinkText = "You drink some fresh water.";
        w.collectSound = Build.Clip("drink"); w.fillSound = Build.Clip("fillbottle");
        return w;
    }
}
