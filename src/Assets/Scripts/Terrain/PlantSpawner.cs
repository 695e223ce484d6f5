/*
 * Seeds the initial plant cover at world start. First it builds one noise map per plant prefab,
 * keyed by prefab name. It then scans a 7-unit grid over the world with downward raycasts from
 * jittered points. Each grid cell's indices look up the maps to choose which plant, if any, goes
 * there.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlantSpawner : Spawner
{
    private const float gridSizePlants = 7.0f;

    private void Awake()
    {
        Init();
    }

    public override void DoInitialSpawns()
    {
        Debug.Log("Initial plant spawns!");
        CreateInitialPlants();
    }

    private void CreateInitialPlants()
    {
        //generate the plant maps
        Dictionary<string, float[,]> plantMaps = new Dictionary<string, float[,]>();
        float area = 800.0f;
        // 800 spans the world diameter: ceil(800 / 7) = 115, matching the 115 grid steps from -400
        // to 398, so xCount and yCount stay inside the map.
        int tileSize = Mathf.CeilToInt(area / gridSizePlants);
        for (int i = 0; i < spawnObjectsBase.Count; i++)
        {
            string plantName = spawnObjectsBase[i].name;
            float[,] plantMap = PlantMapUtil.CreatePlantMap(tileSize);
            // Prefabs sharing a name share the map created last.
            plantMaps[plantName] = plantMap;
        }

        Vector3 randVec;
        float range = 3.5f;

        // Passes i = 1 and 2 cast from heights 35 and 70; with a 35-unit ray they cover heights 0
        // to 35 and 35 to 70.
        for (int i = 1; i < 3; i++)
        {
            randVec = new Vector3();
            randVec.y = i * 35;

            int xCount = 0;
            for (float x = -worldRadius; x < worldRadius; x += gridSizePlants)
            {
                int yCount = 0;
                for (float y = -worldRadius; y < worldRadius; y += gridSizePlants)
                {
                    // Moves each sample by up to half a grid step on each axis.
                    randVec.x = x + Random.Range(-range, range);
                    randVec.z = y + Random.Range(-range, range);

                    RaycastHit rayHit;

                    //do a raycast to hit the terrain at a random location
                    bool hit = Physics.Raycast(randVec, Vector3.down, out rayHit, 35.0f, allLayers);

                    if (hit)
                    {
                        GameObject plant = PickInitialPlant(xCount, yCount, plantMaps);

                        if (plant != null)
                        {
                            PlantSpawnUtil.PutPlantAt(rayHit, plant, true);
                        }
                    }

                    yCount++;
                }

                xCount++;
            }
        }
    }

    private GameObject PickInitialPlant(int xIndex, int yIndex, Dictionary<string, float[,]> plantMaps)
    {
        // If no map is above 0.6 at this cell, a plant appears with chance 0.65 * 0.4 + 0.35 =
        // 0.61; if there is at least one candidate, a plant is always returned.
        if (Random.value < 0.65f)
        {
            List<GameObject> candidates = GetInitialPlantsForPos(xIndex, yIndex, plantMaps);

            if (candidates.Count > 0)
            {
                return candidates[Random.Range(0, candidates.Count)];
            }
            else if (Random.value < 0.4f)
            {
                return spawnObjectsBase[Random.Range(0, spawnObjectsBase.Count)];
            }
        }
        else
        {
            return spawnObjectsBase[Random.Range(0, spawnObjectsBase.Count)];
        }

        return null;
    }

    private List<GameObject> GetInitialPlantsForPos(int x, int y, Dictionary<string, float[,]> plantMaps)
    {
        List<GameObject> candidates = new List<GameObject>();

        for (int i = 0; i < spawnObjectsBase.Count; i++)
        {
            string plantName = spawnObjectsBase[i].name;
            float[,] map = plantMaps[plantName];

            float v = map[x, y];
            // A prefab is a candidate where its own map exceeds 0.6; overlapping high regions give
            // several candidates for the random pick.
            if (v > 0.6f)
            {
                candidates.Add(spawnObjectsBase[i]);
            }
        }

        return candidates;
    }
}
