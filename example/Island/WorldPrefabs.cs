// World objects, animals, buildings (with their "BM" markers and construction sites) and the UI prefabs (see Prefabs.cs).
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using DT = Actor.DamageType;

static partial class Prefabs
{
    // fuel-burning parts: a Container for the slots, a ResourceUser whose effect is the inactive child "fire"
    static ResourceUser Burner(GameObject go, int slots, string fuel, float max, bool incinerate)
    {
        // The container, an audio source and the fire child, hidden and half a unit up with a
        // Light, are added for every burner; only an incinerating burner also gets a 0.8 trigger
        // ball and an Incinerator on the fire, which Fireplace asks for and Oven, RescueSign and
        // Altar do not.
        Build.Add<Container>(go).count = slots;
        Build.Add<AudioSource>(go);
        GameObject fire = Child(go, "fire", false, 0.5f);
        Build.Add<Light>(fire);
        if (incinerate) { Ball(fire, 0.8f, true); Build.Add<Incinerator>(fire); }
        ResourceUser ru = Build.Add<ResourceUser>(go);
        // The fuel is read as the Item component of an item prefab, so the named item must be
        // registered first; Items runs before World and Buildings in RegisterAll.
        ru.effectObject = fire; ru.resourceItem = Item(fuel).GetComponent<Item>(); ru.maxResources = max;
        ru.activateSound = Build.Clip("fire_start"); ru.deactivateSound = Build.Clip("fire_end");
        return ru;
    }

    static void World()
    {
        // Ashes has no components and is registered here, before Buildings, because Fireplace's
        // outputObject looks it up.
        P("Prefabs/World/Ashes", null);
        P("Prefabs/World/StartItemSpawner", go => {
            StartItemSpawner s = Build.Add<StartItemSpawner>(go);
            s.isStatic = true;
            // The three lists take item prefabs, all registered earlier by Items.
            foreach (string n in new[] { "Stick", "Stone", "Fiber", "Coconut" }) s.spawnObjectsBase.Add(Item(n));
            s.singleSpawnList.Add(Item("Crate")); s.singleSpawnList.Add(Item("BottleMsg"));
            s.newGameSpawnObjects.Add(Item("BottleEmpty")); s.newGameSpawnObjects.Add(Item("Banana"));
        });
        P("Prefabs/World/WaterTile", go => {
            go.layer = L("Water"); go.tag = "Water";
            // The 50 by 30 by 50 trigger is recentred to -15, so it spans from 30 units below the
            // tile's origin up to the origin.
            BoxCollider c = Box(go, 50, 30, 50, true); c.center = new Vector3(0, -15, 0);
            Build.Add<Water>(go);
        });
        P("Prefabs/World/LavaChunk", go => {
            Body(go, 10, false);
            // Two sphere colliders share the object: a solid 0.5 ball for the body and a 1.2
            // trigger ball around it, next to the Incinerator.
            Ball(go, 0.5f); Ball(go, 1.2f, true);
            Build.Add<Incinerator>(go);
            TimeToLive t = Build.Add<TimeToLive>(go); t.ttlMax = 60; t.startOnAwake = true;
        });
        P("Prefabs/World/Cloud", go => { Build.Add<MeshRenderer>(go); Build.Add<Cloud>(go); });
        P("Prefabs/World/Lightning", go => Build.Add<Lightning>(go));
        P("Prefabs/World/Volcano", go => {
            Box(go, 20, 12, 20);
            Build.Add<AudioSource>(go);
            // fire_fx is created first, hidden, which also creates EmitterPos at height 0; the
            // next call finds that EmitterPos and lifts it to 13, carrying fire_fx with it.
            Build.Add<ParticleSystem>(Child(go, "EmitterPos/fire_fx", false));
            Child(go, "EmitterPos", true, 13);
            Build.Add<VolcanoEmitter>(go).emitSound = Build.Clip("lava");
            Track(go, "Volcano");
            Save(go, "World");
        });
        P("Prefabs/World/Rock", go => {
            Box(go, 2, 1.5f, 2);
            ResourceActor r = Act<ResourceActor>(go, "Rock", 100);
            r.resistances.Add(Res(DT.CUT, 50)); r.resistances.Add(Res(DT.FIRE, 100));
            r.damageWarning = true; r.warningEffectPrefab = Get("Prefabs/fx_warning");
            // The drop gives Stone with count 4 and minCount 2, with randomCount on; the rock also
            // resists cut damage at 50 and fire at 100.
            r.dropInfos.Add(new ResourceActor.DropInfo { itemObject = Item("Stone"), count = 4, minCount = 2, randomCount = true });
            Track(go, ObjectTracker.KEY_RES_STONE);
            Save(go, "World");
        });
        P("Prefabs/World/CrabNest", go => {   // hitting the nest (poiNotify) sends its crabs to attack
            Box(go, 2, 0.8f, 2);
            ResourceActor n = Act<ResourceActor>(go, "Crab Nest", 60);
            n.poiNotify = true;
            n.dropInfos.Add(new ResourceActor.DropInfo { itemObject = Item("Fiber"), count = 3 });
            // The point of interest has a radius of 30 and a priority of 1.
            AIPOI poi = Build.Add<AIPOI>(go); poi.radius = 30; poi.priority = 1;
            Track(go, ObjectTracker.KEY_WORLDOBJECTS);
            Save(go, "World");
        });
        // Build.Prefab runs each fill at once, so the loop variable crate is read during its own
        // pass; only FlotsamCrate gets the floater.
        foreach (string crate in new[] { "FlotsamCrate", "LandCrate" })
            P("Prefabs/World/" + crate, go => {   // loot crates: the flotsam one drifts to the island; both decay, dropping what they hold
                Body(go, 20, false);
                Box(go, 1, 1, 1);
                Build.Add<Container>(go).count = 4;
                if (crate == "FlotsamCrate") Build.Add<FlotsamFloater>(go);
                ContainerInteractable ci = Build.Add<ContainerInteractable>(go);
                ci.description = "Crate"; ci.containerColumns = 4; ci.actionTime = 1;
                TimeToLive t = Build.Add<TimeToLive>(go); t.ttlMax = 900; t.startOnAwake = true;
                // The third argument marks the save record as a container, matching the four-slot
                // Container above.
                Save(go, "World", true);
            });
        P("Prefabs/World/WindPump", go => {   // fills by itself; turns to the wind
            Box(go, 1.5f, 4, 1.5f);
            Act<BuildingActor>(go, "Wind Pump", 200);
            // PumpRotor is made first, at the origin of PumpHead; PumpHead is then lifted to 5, so
            // the rotor stays at the head.
            Child(go, "PumpHead/PumpRotor");
            Child(go, "PumpHead", true, 5);
            Build.Add<WindPumpRotor>(go);
            // Unlike WaterPlant, the pump does not fill by rain; it fills itself and acts as a
            // source.
            Water(go, false, true, true);
            Track(go, ObjectTracker.KEY_WORLDOBJECTS);
            Save(go, "World");
        });
        P("Prefabs/World/BeeHive", go => {   // PlantGrowthBoost: fruit grows faster on the plants around it
            Box(go, 1, 1.5f, 1);
            // The hive is a kinematic body; its lookup child, on Unity's Ignore Raycast layer 2,
            // is a second kinematic body whose 15 unit trigger ball sets the lookup range, with
            // the items, agents, player and actors flags all off.
            Body(go, 5, true);
            GameObject look = Child(go, "lookup");
            look.layer = 2;
            Body(look, 1, true);
            Ball(look, 15, true);
            ObjectLookup ol = Build.Add<ObjectLookup>(look);
            ol.items = false; ol.agents = false; ol.player = false; ol.actors = false;
            Build.Add<PlantGrowthBoost>(go);
            Track(go, ObjectTracker.KEY_WORLDOBJECTS);
            Save(go, "World");
        });
        P("Prefabs/World/ItemGenerator", go => {   // ItemGenerator
            Box(go, 2, 0.5f, 2);
            Build.Add<Container>(go).count = 1;
            ItemGenerator g = Build.Add<ItemGenerator>(go);
            // It holds one slot and generates Herb, with a spawn delay base of 200.
            g.itemPrefab = Item("Herb"); g.spawnDelayBase = 200; g.description = "Herb Garden"; g.actionTime = 1;
            Track(go, ObjectTracker.KEY_WORLDOBJECTS);
            Save(go, "World", true);
        });
        P("Prefabs/World/Ghost", go => {   // summoned by the altar's curse: threatens and chases the sailor, flashing the cover
            // Ghost is built as an animal but gets no Corpse, so unlike Crab and Dodo it has no
            // meat pickup and no save record, only tracking.
            AvatarAgent a = Animal<AvatarAgent>(go, "Ghost", 100, 2, 5);
            a.attackDamage = 10; a.attackDelay = 1.5f; a.aggroByContact = true;
            a.threatSounds = new[] { Build.Clip("ghost_threat") };
            Track(go, "Ghost");
        });
        P("Prefabs/World/Altar", go => {
            Box(go, 2, 1.5f, 2);
            // The altar burns Coconut from one slot up to 10 and does not incinerate.
            ResourceUser ru = Burner(go, 1, "Coconut", 10, false);
            // Child on activeFX/RotatingLights also creates activeFX at the origin; the two lights
            // are children of RotatingLights.
            GameObject lights = Child(go, "activeFX/RotatingLights", true, 2);
            for (int i = 0; i < 2; i++) Build.Add<Light>(Child(lights, "light" + i));
            Build.Add<RotatingLightAnimator>(lights);
            GameObject eye = Child(go, "eye", true, 1.5f);
            Build.Add<Light>(eye); Build.Add<LightGlow>(eye);
            Child(go, "activateFXPos", true, 2);
            AltarStation a = Build.Add<AltarStation>(go);
            a.description = "Altar"; a.actionTime = 1; a.sleepTimeBase = 300;
            // The stages are added in order, each a list of prefab entries with an amount and a
            // duration, such as 5 and 5 for eff_health in the first; Herb and Ghost are listed
            // with 0 and 0, and both are registered above.
            a.stageEffects.Add(Stage(S("Prefabs/Effects/eff_health", 5, 5), S("Prefabs/Items/Herb", 0, 0)));
            a.stageEffects.Add(Stage(S("Prefabs/Effects/eff_boosthealth", 10, 1)));
            a.stageEffects.Add(Stage(S("Prefabs/Effects/debuff_curse", 1, 10), S("Prefabs/World/Ghost", 0, 0)));
            Track(go, "AltarFire");
            Save(go, "World", true);
        });
        P("Prefabs/World/Crab", go => {
            LifeformAgent2 a = Animal<LifeformAgent2>(go, "Crab", 40, 2, 5);
            // Crabs aggro on contact and on damage, deal 5 cut damage with an attack delay of 1.5,
            // and each attack applies bleeding of amount 1 for duration 4.
            a.attackDamage = 5; a.attackDelay = 1.5f; a.damageType = DT.CUT; a.aggroByContact = true; a.aggroByDamage = true;
            a.threatSounds = new[] { Build.Clip("crab_threat") }; a.noticeSounds = new[] { Build.Clip("crab_notice") };
            a.attackEffects = new[] { new LifeformAgent2.AttackEffect { effectObject = Get("Prefabs/Effects/debuff_bleeding"), amount = 1, duration = 4 } };
            Corpse(go);
        });
        P("Prefabs/World/Dodo", go => {   // runs from the sailor when he comes near or hits it
            LifeformAgent2 a = Animal<LifeformAgent2>(go, "Dodo", 30, 2, 6);
            a.scaredByContact = true; a.scaredByDamage = true;
            a.noticeSounds = new[] { Build.Clip("dodo_notice") };
            Corpse(go);
        });
        P("Prefabs/World/Shark", go => {
            go.layer = L("Actors");
            Body(go, 100, true);
            Build.Add<Floater>(go);
            // The shark's solid box is recentred to zero, replacing Box's raised centre, so it
            // lies 3 long along z around the origin.
            Box(go, 1, 1, 3).center = Vector3.zero;
            Ball(go, 20, true);   // the hunting radius (OnTriggerEnter/Exit of the player)
            Build.Add<AudioSource>(go);
            NavMeshAgent nav = Build.Add<NavMeshAgent>(go); nav.speed = 4;
            Act<SharkAgent>(go, "Shark", 200, Actor.Faction.WILDLIFE);
            Build.Add<Animator>(Child(go, "model"));
            Track(go, "Shark");
            Save(go, "World");
        });
    }

    // an animal of the wildlife: a kinematic body below its eyes (1 m), a NavMeshAgent, its sight (the "lookup" ball) and a model
    static T Animal<T>(GameObject go, string name, float hp, float walk, float run) where T : LifeformAgent2
    {
        go.layer = L("Actors");
        Body(go, 5, true);
        // The capsule of radius 0.4 and height 0.8, centred at 0.4, spans 0 to 0.8 above the
        // origin.
        CapsuleCollider c = Build.Add<CapsuleCollider>(go); c.radius = 0.4f; c.height = 0.8f; c.center = new Vector3(0, 0.4f, 0);
        Build.Add<AudioSource>(go);
        // The agent starts at walking speed and stops 1 unit short of its destination.
        NavMeshAgent nav = Build.Add<NavMeshAgent>(go); nav.speed = walk; nav.stoppingDistance = 1;
        T a = Act<T>(go, name, hp, Actor.Faction.WILDLIFE);
        // prefabName is set to the display name, which for every caller here also matches the
        // prefab's root name.
        a.prefabName = name; a.walkSpeed = walk; a.runSpeed = run; a.actionDist = 2; a.sightRange = 15;
        GameObject look = Child(go, "lookup");
        look.layer = 2;
        Body(look, 1, true);
        // The lookup ball's radius is read from sightRange at this point, so a caller that changes
        // sightRange later leaves the ball at 15.
        Ball(look, a.sightRange, true);
        Build.Add<ObjectLookup>(look);
        Build.Add<Animator>(Child(go, "model"));
        return a;
    }

    // a dead animal gives raw meat; tracked and saved under its name
    static void Corpse(GameObject go)
    {
        // Each corpse yields two RawMeat with an action time of 1.
        PickupInteractable pu = Build.Add<PickupInteractable>(go);
        pu.pickupPrefab = Item("RawMeat"); pu.pickupNum = 2; pu.actionTime = 1;
        // go.name is the name P gave the root, so Crab tracks under Crab and Dodo under Dodo.
        Track(go, go.name);
        Save(go, "World");
    }

    static AltarStation.StageEffect S(string path, float amount, int duration)
    {
        return new AltarStation.StageEffect { effectObject = Get(path), amount = amount, duration = duration };
    }

    static AltarStation.StageEffectList Stage(params AltarStation.StageEffect[] effects)
    {
        // The params array is copied into a new list, giving one StageEffectList per altar stage.
        return new AltarStation.StageEffectList { effectsList = new System.Collections.Generic.List<AltarStation.StageEffect>(effects) };
    }

    // ---------------- buildings: "<Name>" (the building), "<Name>CS" (its ConstructionSite), "<Name>BM" (its BuildingMarker)
    static void Building(string name, BuildingMarker.BuildingType? type, float x, float y, float z, Action<GameObject> fill)
    {
        // The building is registered first because its construction site points at it, and the
        // site comes before the marker for the same reason.
        GameObject b = P("Prefabs/Buildings/" + name, go => {
            Box(go, x, y, z);
            // Every building has 200 health and full resistance, 100, to poison and hunger.
            BuildingActor a = Act<BuildingActor>(go, name, 200);
            a.resistances.Add(Res(DT.POISON, 100)); a.resistances.Add(Res(DT.HUNGER, 100));
            if (fill != null) fill(go);
            // The container flag is read after fill, so Chest and every building with a Burner are
            // saved as containers while Shelter is not.
            Save(go, "Buildings", go.GetComponent<Container>() != null);
        });
        // Only BrokenBoat passes null here.
        if (type == null) return;   // not a plan: no site, no marker
        GameObject cs = P("Prefabs/Buildings/" + name + "CS", go => {
            // The site's box is a third of the building's height: Shelter's 2.5 gives about 0.83.
            Box(go, x, y / 3, z);
            Build.Add<AudioSource>(go);
            ConstructionSite c = Build.Add<ConstructionSite>(go);
            c.buildingPrefab = b; c.buildSound = Build.Clip("build"); c.actionTime = 2; c.actionDesc = "Building";
            Build.Add<TimeToLive>(go).ttlMax = 2400;
            Save(go, "Buildings");
        });
        P("Prefabs/Buildings/" + name + "BM", go => {
            go.layer = 2;   // Ignore Raycast: the placing ray must hit the ground under it
            Body(go, 1, true);
            // The marker's trigger is 90 percent of the building on each axis, so the 3 by 2.5 by
            // 3 Shelter gives 2.7 by 2.25 by 2.7.
            Box(go, x * 0.9f, y * 0.9f, z * 0.9f, true);
            Build.Add<MeshRenderer>(go);
            BuildingMarker m = Build.Add<BuildingMarker>(go);
            // type is not null here because of the early return above.
            m.buildingPrefab = cs; m.buildingType = type.Value;
        });
    }

    static void Buildings()
    {
        var G = BuildingMarker.BuildingType.GROUND;
        Building("BrokenBoat", null, 4, 1, 2, null);
        Building("Shelter", G, 3, 2.5f, 3, go => {
            // CamPos is created under CamParent at height 3, then CamParent is set inactive at the
            // origin; CamPos keeps its height but is inactive in the hierarchy through its parent.
            Child(go, "CamParent/CamPos", true, 3);
            Child(go, "CamParent", false);
            SaveInteractable s = Build.Add<SaveInteractable>(go);
            s.sleepQuality = 1; s.actionTime = 1; s.actionDesc = "Sleeping";
        });
        Building("Fireplace", G, 1.5f, 0.5f, 1.5f, go => {
            // The fireplace burns Stick from one slot up to 120 and incinerates, and its station
            // outputs Ashes.
            Burner(go, 1, "Stick", 120, true);
            ResourceUserStation s = Build.Add<ResourceUserStation>(go);
            s.description = "Fireplace"; s.actionTime = 0.5f; s.outputObject = Get("Prefabs/World/Ashes");
            Build.Add<Fireplace>(go);
        });
        Building("Chest", G, 1.5f, 1, 1, go => {
            Build.Add<Container>(go).count = 8;
            ContainerInteractable c = Build.Add<ContainerInteractable>(go);
            c.description = "Chest"; c.containerRows = 2; c.containerColumns = 4; c.actionTime = 0.5f;
        });
        Building("Oven", G, 2, 1.5f, 2, go => {
            // The oven's three fuel slots take Stick up to 200; craftFX is a hidden child one unit
            // up.
            Burner(go, 3, "Stick", 200, false);
            Child(go, "craftFX", false, 1);
            CraftingStation c = Build.Add<CraftingStation>(go);
            c.description = "Oven"; c.itemTypes = new[] { 180 }; c.craftTime = 20; c.actionTime = 0.5f;
        });
        Building("RescueSign", BuildingMarker.BuildingType.GRASS, 1, 4, 1, go => {
            // The rescue sign burns Log from one slot up to 300 and is placed with GRASS rather
            // than GROUND.
            Burner(go, 1, "Log", 300, false);
            ResourceUserStation s = Build.Add<ResourceUserStation>(go);
            s.description = "Rescue Sign"; s.actionTime = 0.5f;
            RescueSign r = Build.Add<RescueSign>(go);
            r.signType = RescueSign.SignType.FIRE; r.heightMulti = true; r.rescueValueBase = 2; r.rescueValueActive = 5;
        });
    }

    // ---------------- UI prefabs, their children as the GUI scripts find them
    static void UI()
    {
        P("Prefabs/Misc/InvSlot", go => {
            Build.Add<Image>(go);
            Build.Add<ContainerSlot>(go).backgroundSprite = Build.Sprite("slot");
            Build.Label("SlotNum", go.transform);
            Build.Label("Stack", go.transform);
            Build.Slider("Slider", go.transform).maxValue = 100;   // an item's health
            Build.Add<Image>(Build.UI("Icon", go.transform));
        }, true);
        P("Prefabs/Misc/ContainerGUI", go => {
            ContainerGUI g = Build.Add<ContainerGUI>(go);
            g.emtpySprite = Build.Sprite("empty");
            Build.UI("Contents", go.transform);
            Build.Slider("CraftSlider", go.transform);
            Build.Slider("FuelSlider", go.transform);
            // The button's listener is the StartResUser method of this prefab's own ContainerGUI.
            Build.Button("CraftButton", go.transform, g.StartResUser, "Start");
            Build.Label("ContainerDesc", go.transform);
            go.SetActive(false);   // shown when the container is opened
        }, true);
        // The tooltip is not a UI prefab: its root is a plain object with a TextMesh child.
        P("Prefabs/Misc/tooltip", go => { Build.Add<TooltipRotator>(go); Build.Add<TextMesh>(Child(go, "text")); });
        P("Prefabs/Misc/EffectSymbol", go => { Build.Add<Image>(go); Build.Add<EffectSymbol>(go); }, true);
        P("Prefabs/Misc/InvLogItem", go => { Build.Add<Text>(go); Build.Add<InvLogItem>(go); }, true);
        P("Prefabs/Misc/DeadTextItem", go => {
            Build.Label("Name", go.transform);
            // playerhead sits under item, which sits under the root, each with a RectTransform.
            Build.UI("playerhead", Build.UI("item", go.transform).transform);
        }, true);
        P("Prefabs/Misc/PickupMarker", go => { Build.Add<PickupMarker>(go); Build.Add<SpriteRenderer>(Child(go, "arrow")); });
        P("Prefabs/Misc/CutSceneShip", null);
        // PlayerControls binds E to interact, as the first text says.
        P("Prefabs/Misc/Tutorial", go => Build.Add<Tutorial>(go).texts = new[] {
            "Look at an item and press [E] to pick it up.",
            "Press [C] to open the crafting menu, [I] to open your bag.",
            "Sleep in a shelter to save the game." });
    }
}
