/*
 * An actor that grows from a small seedling to full size, then fruits, collects water, seeds
 * nearby ground, and finally withers and dies. Update works only on a throttled tick of about 40
 * seconds. Growth raises scale and health, and crossing adultScale starts the fruit spawner and
 * water collector. Adult plants count down to a downward raycast that places a new plant, and
 * after full growth a wither countdown ends in Die. Time warps advance the same timers in bulk.
 */
using System.Collections.Generic;
using UnityEngine;

public class Plant : Actor, TimeWarper
{
    private World world;
    private const float GROW_SPEED = 0.00006f;
    /// <summary>
    /// Wither countdown set by SetGrown; at 40 per tick it lasts 1100 ticks.
    /// </summary>
    private const int timeToWitherMax = 44000;

    protected float timeToWither;

    // Time updates for growing/water/idle.
    private float nextUpdateTime;
    private const int updateDelay = 40;
    private const float updateDelayDev = 10;

    // Automatically seeds new plants nearby
    private float traceDelay;
    /// <summary>
    /// The seeding period, fixed at 14661 in Init; traceDelay counts down from it.
    /// </summary>
    private float traceInterval;

    protected PlantFruitSpawn fruitSpawn;
    protected LayerMask traceMask;
    private WaterInteractable water;
    private Transform plantTF;

    private GameObject plantPrefab;

    public int deathDropCount;
    public List<GameObject> deathDropObjects;

    private const float MIN_SCALE = 0.15f;
    public float scale;
    private bool growing;
    private bool adult;
    public float adultScale = 0.8f;

    public bool sway = false;
    public float swayAmplitude = 1.0f;
    public float swayAmplitudeHorizontal = 0.03f;
    public bool autoSeed = true;

    public int growthMultiplier = 1;

    // Use this for initialization
    private void Awake()
    {
        Init();
    }

    protected override void Init()
    {
        base.Init();
        // NameToLayer gives indices, so they are shifted into bits so that the raycast hits only
        // the Default and Ground layers.
        LayerMask defaultMask = 1 << LayerMask.NameToLayer("Default");
        LayerMask groundMask = 1 << LayerMask.NameToLayer("Ground");
        traceMask = defaultMask | groundMask;

        // The seed prefab is loaded by actorName, so it must share the actor's name.
        plantPrefab = (GameObject)Resources.Load("Prefabs/Plants/" + actorName);

        GameObject plant = transform.gameObject.transform.Find("plant").gameObject;
        plantTF = plant.transform;
        traceInterval = 14661;
        fruitSpawn = plant.GetComponent<PlantFruitSpawn>();
        water = GetComponentInChildren<WaterInteractable>();
        scale = MIN_SCALE;
        // The first tick comes exactly updateDelay away; later ticks add a random deviation.
        nextUpdateTime = Time.time + updateDelay;
        traceDelay = traceInterval;
        growing = true;
        plantTF.localScale = Vector3.one * scale;

        if (sway)
        {
            MeshRenderer[] renderers = transform.Find("plant").Find("plant_alive").GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material.SetFloat("_WaveAmplitude", swayAmplitude);
                renderers[i].material.SetFloat("_WaveAmplitudeH", swayAmplitudeHorizontal);
            }
        }
        effectPos = plantTF.Find("EffectPos");

        world = World.GetRef();
        world.RegisterWarper(this);
    }

    public void SetTimeToWither(float w)
    {
        timeToWither = w;
    }

    public void SetGrowing(bool g)
    {
        growing = g;
    }

    public float GetTimeToWither()
    {
        return timeToWither;
    }

    public bool IsGrowing()
    {
        return growing;
    }

    public float GetTraceDelay()
    {
        return traceDelay;
    }

    public void SetTraceDelay(float d)
    {
        traceDelay = d;
    }

    public void SetRandomTraceDelay()
    {
        traceDelay = Random.Range(30f, traceInterval);
    }

    public void SetScale(float offsetScale)
    {
        scale = offsetScale;
        plantTF.localScale = Vector3.one * scale;
    }

    public virtual void SetGrown()
    {
        growing = false;
        plantTF.localScale = Vector3.one;
        timeToWither = timeToWitherMax;
    }

    private void Update()
    {
        if (Time.time < nextUpdateTime) { return; }

        // Ticks land 30 to 50 seconds apart, but every countdown below subtracts a fixed 40 per
        // tick.
        nextUpdateTime = Time.time + updateDelay + Random.Range(-updateDelayDev, updateDelayDev);

        if (growing)
            DoGrow();

        // Since adult is not saved, a restored plant passes this check again; the IsGrowing and
        // CollectStarted checks stop fruiting and collecting from restarting.
        if (!adult && scale > adultScale)
        {
            if (fruitSpawn != null && !fruitSpawn.IsGrowing())
                fruitSpawn.StartGrowing();
            if(water != null && !water.CollectStarted())
                water.StartCollecting();
            adult = true;
        }

        if (adult && autoSeed)
        {
            traceDelay -= updateDelay;
            // The countdown resets before tracing, so a failed attempt waits a full interval.
            if(traceDelay <= 0)
            {
                traceDelay = traceInterval;
                DoTrace();
            }
        }

        if (!growing)
        {
            timeToWither -= updateDelay;
            if (timeToWither <= 0)
                Die();
        }
    }

    private void DoTrace()
    {
        // No seeding happens once the tracker refuses more plants.
        if (!ObjectTracker.GetRef().CanSpawn(ObjectTracker.KEY_PLANTS)) { return; }

        // Rays start 18 units up along the plant's up axis and point downward at y -0.5 with
        // random x and z. Rays within 40 degrees of straight down are skipped: x 0.3, z 0 gives
        // about 31 degrees and is dropped, while x 1, z 1 gives about 70. Only a hit within 50
        // units on a non-trigger collider tagged Ground places a plant.
        RaycastHit hit;
        Vector3 origin = transform.position + transform.up * 18;
        Vector3 dir = new Vector3();
        dir.y = -0.5f;
        dir.x = Random.Range(-1.0f, 1.0f);
        dir.z = Random.Range(-1.0f, 1.0f);
        float angle = Vector3.Angle(-Vector3.up, dir);

        if (angle < 40f) { return; }

        if (Physics.Raycast(origin, dir, out hit, 50, traceMask))
        {
            Collider c = hit.collider;
            if (!c.isTrigger && c.gameObject.CompareTag("Ground"))
            {
                PlantSpawnUtil.PutPlantAt(hit, plantPrefab, false);
            }
        }
    }

    protected virtual void DoGrow()
    {
        AddHealth(1);
        // At multiplier 1 each tick adds 0.00006 × 40 = 0.0024, so growing from 0.15 to 1 takes
        // 355 ticks.
        float dGrow = GROW_SPEED * updateDelay * growthMultiplier;
        scale += dGrow;
        plantTF.localScale = Vector3.one * scale;
        // SetGrown snaps the transform to full size and starts the wither countdown.
        if (scale >= 1f)
            SetGrown();
    }

    public override void RemoveHealth(float i, DamageType damType, GameObject cause, bool stopAction)
    {
        base.RemoveHealth(i, damType, cause, stopAction);
        // Random.Range(0, 2) yields 0 or 1, so half of all hits knock a fruit down.
        if (fruitSpawn != null && Random.Range(0, 2) > 0)
            fruitSpawn.DropFruit();
    }

    public void TimeWarp(int seconds)
    {
        // Warped seeding uses the full seconds, while warped growth runs at half speed.
        if (scale > adultScale)
            traceDelay -= seconds;
        if (growing)
        {
            float dGrow = GROW_SPEED * seconds * 0.5f * growthMultiplier;
            scale += dGrow;
            // Clamping stops at 1 without calling SetGrown; the next regular DoGrow ends growth.
            scale = Mathf.Clamp(scale, 0, 1);
            plantTF.localScale = Vector3.one * scale;
        }
        else
        {
            timeToWither -= seconds;
        }

    }

    public override void Die()
    {
        base.Die();
        // Drops scale with size: deathDropCount 4 at scale 0.5 yields 2 objects.
        int dropCount = Mathf.RoundToInt(deathDropCount * scale);
        for (int i = 0; i < dropCount; i++)
        {
            Vector3 deathSpawnPos = transform.position + Vector3.up * 2f + Random.insideUnitSphere;
            GameObject dropType = deathDropObjects[Random.Range(0, deathDropObjects.Count)];
            GameObject drop = Instantiate(dropType, deathSpawnPos, Random.rotation);
            drop.transform.SetParent(GameController.GetDynamicObjectParentRef());
        }
        Destroy(gameObject);
    }

    public override Dictionary<string, object> GetSaveableProps()
    {
        Dictionary<string, object> props = base.GetSaveableProps();
        props.Add("scale", scale);
        props.Add("growing", IsGrowing());
        props.Add("traceDelay", GetTraceDelay());
        props.Add("timeToWither", GetTimeToWither());
        return props;
    }

    public override void SetSavedProps(Dictionary<string, object> props)
    {
        base.SetSavedProps(props);
        float scaleSave = (float)props["scale"];
        SetScale(scaleSave);
        SetGrowing((bool)props["growing"]);
        SetTraceDelay((float)props["traceDelay"]);
        SetTimeToWither((float)props["timeToWither"]);
    }
}
