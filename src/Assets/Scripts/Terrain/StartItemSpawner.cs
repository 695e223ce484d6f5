/*
 * Runs once at world start. It places the broken boat on sand near this object, drops starting
 * items around it and then destroys itself. Items come from eight round-robin picks of the base
 * list and one random singleSpawnList entry. On a new game, every newGameSpawnObjects entry is
 * added as well.
 */
using System.Collections.Generic;
using UnityEngine;

public class StartItemSpawner : Spawner
{
    public List<GameObject> singleSpawnList;
    public List<GameObject> newGameSpawnObjects;

    public override void DoInitialSpawns()
    {
        SpawnBoat();

        GameState state = GameController.GetRef().GetGameState();

        int numWaves = 8;
        // With three base prefabs, the eight picks are 0, 1, 2, 0, 1, 2, 0, 1.
        int roundRobin = 0;
        for (int i = 0; i < numWaves; i++)
        {
            if (roundRobin >= spawnObjectsBase.Count)
            {
                roundRobin = 0;
            }

            GameObject prefab = spawnObjectsBase[roundRobin];
            SpawnObject(prefab);
            roundRobin += 1;
        }

        roundRobin = Random.Range(0, singleSpawnList.Count);
        SpawnObject(singleSpawnList[roundRobin]);

        //new game path
        if (state.newGame)
        {
            for (int i = 0; i < newGameSpawnObjects.Count; i++)
            {
                SpawnObject(newGameSpawnObjects[i]);
            }
        }

        Destroy(gameObject);
    }

    private void SpawnBoat()
    {
        GameObject prefab = (GameObject)Resources.Load("Prefabs/Buildings/BrokenBoat");

        RaycastHit hit;
        Vector3 origin = transform.position;
        bool found = SurfaceUtil.FindRandomPos(origin, 5, allLayers, "Ground", SurfaceUtil.SURFACE_SAND, 60, 0, out hit);
        if (found)
        {
            GameObject furniture = Instantiate(prefab, hit.point, Quaternion.identity);

            // Turns the boat to face the point 10 units above the world origin.
            furniture.transform.LookAt(Vector3.up * 10.0f);
        }
    }

    private void SpawnObject(GameObject prefab)
    {
        GameObject pickupMarkerPrefab = (GameObject)Resources.Load("Prefabs/Misc/PickupMarker");

        RaycastHit hit;
        // Searches from a point 10 units closer to the world origin than this object.
        Vector3 dir = -transform.position.normalized;
        Vector3 origin = transform.position + dir * 10.0f;
        bool found = SurfaceUtil.FindRandomPos(origin, 25, allLayers, "Ground", SurfaceUtil.SURFACE_ANY, 60, 0, out hit);
        if (found)
        {
            // Spawned one unit above the ground and activated through its Item component, which
            // each prefab must carry.
            GameObject obj = Instantiate(prefab, hit.point + Vector3.up, Quaternion.identity);
            Item item = obj.GetComponent<Item>();
            item.Activate();

            GameObject pickupMarkerObj = Instantiate(pickupMarkerPrefab, hit.point, Quaternion.identity);
            PickupMarker marker = pickupMarkerObj.GetComponent<PickupMarker>();
            marker.SetTarget(obj.transform, new Vector3(0.0f, 5.0f, 0.0f));
            // The marker follows the item 5 units above it and is removed after 200 seconds.
            Destroy(pickupMarkerObj, 200.0f);
        }
    }
}
