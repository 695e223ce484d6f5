/*
 * Places eight sharks from the first base prefab at random water positions at startup; no timed
 * spawns are made.
 */
using UnityEngine;

public class SharkSpawner : Spawner
{
    const int startSharks = 8;

    private void Awake()
    {
        Init();
    }

    public override void DoInitialSpawns()
    {
        CreateWaterAgents(spawnObjectsBase[0], startSharks);
    }

    private void CreateWaterAgents(GameObject prefab, int num)
    {
        // The count drops only on a successful placement, so failed searches retry until all are
        // placed.
        while (num > 0)
        {
            RaycastHit hit;
            bool found = SurfaceUtil.FindRandomPos(Vector3.zero, worldRadius, allLayers, "Water", SurfaceUtil.SURFACE_ANY, 40, 100, out hit);
            if (found)
            {
                GameObject obj = Instantiate(prefab, hit.point, Quaternion.identity);
                obj.transform.parent = GameController.GetDynamicObjectParentRef();
                num--;
            }
        }
    }
}
