/*
 * A container that periodically creates a copy of its item prefab and stores it in a one-slot
 * container. Init registers with the World for time warps and picks the first spawn time.
 * InitContainer makes this object the container's checker and builds the container GUI under the
 * HUD. Update spawns once that time passes and keeps the new item only if the container accepts
 * it; the remaining delay is what gets saved.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemGenerator : ContainerInteractable, ContainerChecker, TimeWarper, Saveable
{
    public GameObject itemPrefab;

    public int spawnDelayBase = 1000;

    private float nextSpawnTime;

    // Use this for initialization
    protected override void Init()
    {
        base.Init();
        World.GetRef().RegisterWarper(this);
        SetNewDelay();
    }

    private void SetNewDelay()
    {
        // Integer Range excludes the top, so a base of 1000 gives 1000 to 2999 seconds.
        nextSpawnTime = Time.time + Random.Range(spawnDelayBase, spawnDelayBase * 3);
    }

    private float GetSpawnDelay()
    {
        return nextSpawnTime - Time.time;
    }

    protected override void InitContainer()
    {
        container.SetChecker(this);
        GameObject guiPrefab = (GameObject)Resources.Load("Prefabs/Misc/ContainerGUI");
        GameObject hud = GameObject.Find("HUD").transform.Find("HUDCanvas").Find("InventoryGUI").gameObject;
        GameObject go = Instantiate(guiPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(hud.transform, false);
        go.transform.localPosition = new Vector3(260, -100, 0);
        containerGUI = go.GetComponent<ContainerGUI>();
        containerGUI.Setup(ContainerGUI.CONTAINER_TYPE_ITEMGEN, 1, 1, description, container);
    }

    private void Update()
    {
        DoUpdate();
        if(Time.time > nextSpawnTime)
        {
            // The next delay is chosen before spawning, so a rejected item still waits a full new
            // interval.
            SetNewDelay();

            GameObject newItemGO = Instantiate(itemPrefab, transform.position, Quaternion.identity);
            Item newItem = newItemGO.GetComponent<Item>();
            if (container.CanAdd(newItem.itemName))
                container.AddItem(newItemGO);
            else
                Destroy(newItemGO);

        }
    }

    public bool CanAdd(GameObject newItemGO, int index)
    {
        Item newItem = newItemGO.GetComponent<Item>();
        // Accepts only items whose itemName matches the prefab's; the slot index is ignored.
        if(newItem.itemName.Equals(itemPrefab.GetComponent<Item>().itemName))
        {
            return true;
        }
        return false;
    }

    public void TimeWarp(int seconds)
    {
        nextSpawnTime -= seconds;
    }

    public Dictionary<string, object> GetSaveableProps()
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("itemspawndelay", GetSpawnDelay());
        return props;
    }

    public void SetSavedProps(Dictionary<string, object> props)
    {
        // The save holds time remaining, not an absolute time, so loading re-anchors it to the
        // current Time.time.
        nextSpawnTime = Time.time + (float)props["itemspawndelay"];
    }
}
