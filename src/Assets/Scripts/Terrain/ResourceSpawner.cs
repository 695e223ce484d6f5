/*
 * Spawns resource objects on grass ground. At world start it scatters them over the whole world.
 * After that it spawns one at a time whenever the base timer fires or a new stage unlocks more
 * objects. Timed spawns pick the least-filled tracked kind through GetSpawnObject and respect the
 * tracker's spawn limit. The initial scatter picks kinds at random and skips that check.
 */
using UnityEngine;

public class ResourceSpawner : StagedSpawner
{
    /// <summary>
    /// Spacing of the initial scatter grid: 800 / 70 gives 12 columns and 12 rows, starting at -400
    /// and ending at 370.
    /// </summary>
    private int gridSizeRes = 70;

    public ResourceSpawner()
    {
    }

    public override void SetupNewStage()
    {
        //update spawn objects
        SetupStage();

        // Spawns right after the stage update, so a newly unlocked kind can appear without waiting
        // for the timer.
        DoSpawn();
    }

    public override void DoSpawn()
    {
        GameObject prefab = GetSpawnObject(spawnObjects);
        DoSpawn(prefab);
    }

    private void DoSpawn(GameObject prefab)
    {
        TrackingObject trackObj = prefab.GetComponent<TrackingObject>();
        if (!ObjectTracker.GetRef().CanSpawn(trackObj.GetTrackingName()))
        {
            return;
        }

        //pick a random point along the aoe surface
        RaycastHit hit;
        bool found = SurfaceUtil.FindRandomPos(Vector3.zero, worldRadius, allLayers, "Ground", SurfaceUtil.SURFACE_GRASS, 25, 150, out hit);
        if (found)
        {
            Vector3 tmpPoint = new Vector3(hit.point.x, 200.0f, hit.point.z);
            Debug.DrawLine(tmpPoint, hit.point, Color.yellow, 10.0f);

            //spawn new object
            GameObject newObj = GameObject.Instantiate(prefab, hit.point, Quaternion.identity);
            newObj.transform.SetParent(GameController.GetDynamicObjectParentRef());
        }
    }

    public override void DoInitialSpawns()
    {
        CreateInitialResources();
    }

    private void CreateInitialResources()
    {
        Vector3 randVec = new Vector3();
        randVec.y = 100;

        // Integer division: 70 / 2 = 35, so each sample moves up to 35 units, half a cell, on each
        // axis.
        float gridHalf = gridSizeRes / 2;

        for (int x = -worldRadius; x < worldRadius; x += gridSizeRes)
        {
            for (int y = -worldRadius; y < worldRadius; y += gridSizeRes)
            {
                randVec.x = x + Random.Range(-gridHalf, gridHalf);
                randVec.z = y + Random.Range(-gridHalf, gridHalf);

                RaycastHit rayHit;

                int rIndex = Random.Range(0, spawnObjectsBase.Count);

                //do a raycast to hit the terrain at a temporary random location
                bool hit = Physics.Raycast(randVec, Vector3.down, out rayHit, 110.0f, allLayers);

                if (hit)
                {
                    PutResourceAt(rayHit, spawnObjectsBase[rIndex]);
                }
            }
        }
    }

    private GameObject PutResourceAt(RaycastHit hit, GameObject prefab)
    {
        GameObject obj = null;

        // Same ground filter as plants, without any scaling or setup of the new object.
        if (hit.collider == null || !hit.collider.CompareTag("Ground"))
        {
            return null;
        }

        bool validPos = SurfaceUtil.IsValidPos(hit, SurfaceUtil.SURFACE_GRASS);
        if (validPos)
        {
            GameObject resObj = SurfaceUtil.CreateGroundObjectAt(hit, prefab);
            resObj.transform.SetParent(GameController.GetDynamicObjectParentRef());
            obj = resObj;
        }

        return obj;
    }
}
