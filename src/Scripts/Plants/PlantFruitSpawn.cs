/*
 * Grows fruit on a plant by enabling child spawn points and drops them as real fruit objects. Once
 * StartGrowing runs, Update ticks every 30 seconds. A grow delay enables the next empty spawn, and
 * a drop delay turns the first filled spawn into a fruit instance. ApplyBoost speeds growth for 15
 * seconds, time warps shorten the grow delay, and saves store both delays and the fruit count.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlantFruitSpawn : MonoBehaviour, TimeWarper, Saveable
{
    public GameObject fruitPrefab;
    /// <summary>
    /// An active spawn object stands for a grown fruit; array order decides which slot fills and
    /// drops first.
    /// </summary>
    public GameObject[] spawns;

    private bool fruitsGrowing;
    public float GROW_TIME;
    private float growDelay;
    private float dropDelay;
    private bool growthBoost;
    private float boostResetTime;

    public bool nocturnal;

    private float nextGrowTime;
    private const int growTickDuration = 30;

    // Use this for initialization
    private void Awake()
    {
        nextGrowTime = Time.time + growTickDuration;
        World.GetRef().RegisterWarper(this);
    }

    public bool IsGrowing()
    {
        return fruitsGrowing;
    }

    public void StartGrowing()
    {
        fruitsGrowing = true;
        SetNewGrowDelay();
        SetNewDropDelay();
    }

    public void ApplyBoost()
    {
        growthBoost = true;
        boostResetTime = Time.time + 15;
    }

    private void SetNewGrowDelay()
    {
        // Float Range, so with GROW_TIME 300 the delay falls anywhere from 300 to 900 seconds.
        growDelay = Random.Range(GROW_TIME, GROW_TIME * 3);
    }

    private void SetNewDropDelay()
    {
        dropDelay = Random.Range(GROW_TIME, GROW_TIME * 3);
    }

    public float GetGrowDelay()
    {
        return growDelay;
    }

    public float GetDropDelay()
    {
        return dropDelay;
    }

    public int GetGrownFruitNum()
    {
        int fruitNum = 0;
        for (int i = 0; i < spawns.Length; i++)
        {
            if (spawns[i].activeSelf)
            {
                fruitNum++;
            }
        }
        return fruitNum;
    }

    public void RandomizeState()
    {
        bool addFruit = Random.value < 0.2f;
        if (addFruit)
            AddFruit();
        SetNewGrowDelay();
        SetNewDropDelay();
    }

    public void TimeWarp(int sec)
    {
        if(fruitsGrowing)
        {
            float fruitGrowSpeedMod = 0.5f;
            if (growthBoost)
                fruitGrowSpeedMod = 1.5f;
            // Only growth advances here, at half speed or 1.5 when boosted; a 3600-second warp
            // cuts 1800, and the next tick still adds at most one fruit.
            growDelay = growDelay - sec * fruitGrowSpeedMod;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (fruitsGrowing && Time.time > nextGrowTime)
        {
            nextGrowTime = Time.time + growTickDuration;
            float boost = 1;
            // A boost counts only if a tick lands within 15 seconds of ApplyBoost; after that the
            // flag is cleared.
            if (growthBoost)
            {
                if (Time.time > boostResetTime)
                {
                    growthBoost = false;
                }
                else
                {
                    boost = 1.5f;
                }
            }
            // Nocturnal plants grow nothing in daytime but lose 360 of drop delay per tick, twelve
            // times the normal rate.
            if(nocturnal && World.GetRef().Daytime())
            {
                dropDelay -= 60 * 6;
            }
            else
            {
                growDelay -= growTickDuration * boost;
                dropDelay -= growTickDuration;
            }
            if (growDelay <= 0)
            {
                AddFruit();
            }
            if (dropDelay <= 0)
            {
                DropFruit();
            }
        }
    }

    private void AddFruit()
    {
        for (int i = 0; i < spawns.Length; i++)
        {
            GameObject spawn = spawns[i];
            // When every slot is full nothing changes and growDelay stays at or below zero, so a
            // fruit appears on the first tick after a slot empties.
            if (!spawn.activeSelf)
            {
                spawn.SetActive(true);
                SetNewGrowDelay();
                return;
            }
        }
    }

    public void DropFruit()
    {
        // With no grown fruit the drop delay is not renewed, so a drop is retried on each tick.
        for (int i = 0; i < spawns.Length; i++)
        {
            if (spawns[i].activeSelf)
            {
                DropFruit(i);
                return;
            }
        }
    }

    private void DropFruit(int index)
    {
        GameObject spawn = spawns[index];
        if(spawn.activeSelf)
        {
            GameObject fruit = Instantiate(fruitPrefab, spawn.transform.position, spawn.transform.rotation);
            fruit.transform.SetParent(GameController.GetDynamicObjectParentRef());
            spawn.SetActive(false);
        }
        SetNewDropDelay();
    }

    public virtual Dictionary<string, object> GetSaveableProps()
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("fsgrowing", IsGrowing());
        props.Add("fsgrowdelay", GetGrowDelay());
        props.Add("fsdropdelay", GetDropDelay());
        props.Add("fsnum", GetGrownFruitNum());
        return props;
    }

    public virtual void SetSavedProps(Dictionary<string, object> props)
    {
        bool isGrowing = (bool)props["fsgrowing"];
        if(isGrowing)
        {
            // StartGrowing randomizes both delays, so the saved values are assigned after it.
            StartGrowing();
        }
        float growDelayVal = (float)props["fsgrowdelay"];
        float dropDelayVal = (float)props["fsdropdelay"];
        int fruitNum = (int)props["fsnum"];
        growDelay = growDelayVal;
        dropDelay = dropDelayVal;
        // Only the count is saved, so the first fsnum slots are refilled, whichever slots held
        // fruit before.
        for (int i = 0; i < fruitNum; i++)
        {
            spawns[i].SetActive(true);
        }
    }
}
