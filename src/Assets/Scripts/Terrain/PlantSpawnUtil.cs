/*
 * Places a plant prefab where a downward raycast hit grass-surfaced ground. It then sizes the
 * plant and, for grown plants, primes their fruit and water parts.
 */
using UnityEngine;

public class PlantSpawnUtil
{
    public static GameObject PutPlantAt(RaycastHit hit, GameObject prefab, bool randomScale)
    {
        // A scale of 0 keeps the prefab's own size; random scales lie between 0.2 and 1.0.
        float scale = 0.0f;
        if (randomScale)
        {
            scale = Random.Range(0.2f, 1.0f);
        }

        GameObject obj = null;

        // Returns null without spawning when the ray hit nothing or hit something not tagged
        // Ground.
        if (hit.collider == null || !hit.collider.CompareTag("Ground"))
        {
            return null;
        }

        bool validPos = SurfaceUtil.IsValidPos(hit, SurfaceUtil.SURFACE_GRASS);
        if (validPos)
        {
            GameObject plantObj = SurfaceUtil.CreateGroundObjectAt(hit, prefab);
            SetupPlant(plantObj, scale);
            plantObj.transform.parent = GameController.GetDynamicObjectParentRef();
            obj = plantObj;
        }

        return obj;
    }

    private static void SetupPlant(GameObject plantGO, float scale)
    {
        Plant plant = plantGO.GetComponent<Plant>();
        if (scale > 0.0f)
        {
            plant.SetScale(scale);

            // Only plants above their adult scale start with fruit growing in a random state and a
            // water fill from 30 to 89, since the integer range excludes 90.
            if (scale > plant.adultScale)
            {
                plant.SetRandomTraceDelay();

                PlantFruitSpawn fruitSpawn = plantGO.GetComponentInChildren<PlantFruitSpawn>();
                if (fruitSpawn != null)
                {
                    fruitSpawn.StartGrowing();
                    fruitSpawn.RandomizeState();
                }

                WaterInteractable water = plantGO.GetComponentInChildren<WaterInteractable>();
                if (water != null)
                {
                    water.StartCollecting();
                    water.SetFill(Random.Range(30, 90));
                }
            }
        }
    }
}
