/*
 * Base class for the world's spawners. Init builds the raycast layer masks, schedules the first
 * timed spawn, copies the designer list and registers with World for time warps. Update
 * reschedules and then calls the overridable DoSpawn each time the schedule passes. Save data
 * holds the delay left rather than an absolute time, because Time.time restarts each session.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour, TimeWarper, Saveable
{
    public bool debugSpawn;

    protected LayerMask allLayers;
    protected LayerMask groundLayerMask;

    public const int worldRadius = 400;

    public List<GameObject> spawnObjectsBase;
    protected List<GameObject> spawnObjects;

    public bool isStatic = false;           //set for objects that only spawn once

    protected float nextSpawnTime = 0.0f;
    public int checkDelayBase = 300;        //how many seconds between spawns

    public virtual void DoInitialSpawns()
    {
    }

    private void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        // Each mask is one bit for a named layer; allLayers ORs five of them for spawn raycasts.
        int defaultLayer = 1 << LayerMask.NameToLayer("Default");
        int waterLayer = 1 << LayerMask.NameToLayer("Water");
        int groundLayer = 1 << LayerMask.NameToLayer("Ground");
        int actorsLayer = 1 << LayerMask.NameToLayer("Actors");
        int objectsLayer = 1 << LayerMask.NameToLayer("ObjectRadius");
        allLayers = defaultLayer | waterLayer | groundLayer | actorsLayer | objectsLayer;
        groundLayerMask = 256;

        // A nonzero schedule set before Init is kept rather than replaced.
        if (nextSpawnTime == 0.0f)
        {
            SetNextSpawnTime();
        }

        spawnObjects = new List<GameObject>(spawnObjectsBase);
        World.GetRef().RegisterWarper(this);
    }

    private void Update()
    {
        if (isStatic)
        {
            return;
        }

        if (Time.time > nextSpawnTime || debugSpawn)
        {
            debugSpawn = false;
            SetNextSpawnTime();
            DoSpawn();
        }
    }

    public float GetSpawnDelay()
    {
        return nextSpawnTime - Time.time;
    }

    protected virtual void SetNextSpawnTime()
    {
        // Integer Random.Range: with the default 300, the delay is a whole number from 300 to 899
        // seconds.
        nextSpawnTime = Time.time + Random.Range(checkDelayBase, checkDelayBase * 3);
    }

    //from TimeWarper
    public void TimeWarp(int seconds)
    {
        if (isStatic)
        {
            return;
        }

        // Warping 400 seconds with 300 left makes the spawn due on the next Update.
        nextSpawnTime -= seconds;
    }

    public virtual void DoSpawn()
    {
    }

    //from Saveable
    public virtual Dictionary<string, object> GetSaveableProps()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();

        float spawnDelay = GetSpawnDelay();
        dict.Add("spawnDelay", spawnDelay);

        return dict;
    }

    //from Saveable
    public virtual void SetSavedProps(Dictionary<string, object> props)
    {
        // The stored value must be a boxed float; restoring 120 schedules the spawn 120 seconds
        // after load.
        float spawnDelay = (float)props["spawnDelay"];
        nextSpawnTime = Time.time + spawnDelay;
    }
}
