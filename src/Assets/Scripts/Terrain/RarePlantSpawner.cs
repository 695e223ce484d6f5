using UnityEngine;

public class RarePlantSpawner : StagedSpawner
{
    public RarePlantSpawner()
    {
    }

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Runs a spawn on every stage change, so a newly unlocked rare plant can appear right away,
    /// not at the next timer tick.
    /// </summary>
    public override void SetupNewStage()
    {
        //update spawn objects
        SetupStage();

        //we extend from staged spawner to support only new objcets, but we do the spawn for each new unlocked plant type
        //since we want to spawn as soon as we see the plant
        DoSpawn();
    }

    public override void DoSpawn()
    {
        //pick a rare plant to spawn
        if (spawnObjects.Count <= 0)
        {
            return;
        }

        // One candidate is drawn. If the tracker says it is at its limit, this call spawns nothing
        // and does not retry another type.
        int rng = Random.Range(0, spawnObjects.Count);
        GameObject prefab = spawnObjects[rng];

        TrackingObject trackObj = prefab.GetComponent<TrackingObject>();
        if (!ObjectTracker.GetRef().CanSpawn(trackObj.GetTrackingName()))
        {
            return;
        }

        int minRadius = 100;
        RaycastHit hit;
        bool found = SurfaceUtil.FindRandomPos(Vector3.zero, worldRadius, minRadius, 200, allLayers, "Ground", SurfaceUtil.SURFACE_GRASS, 40, 50, 35, 100, out hit);
        if (found)
        {
            Debug.Log("Spawning rare plant at: " + hit.point);

            Vector3 tmpPoint = new Vector3(hit.point.x, 200.0f, hit.point.z);
            Debug.DrawLine(tmpPoint, hit.point, Color.yellow, 10.0f);

            // Passing false leaves the plant at prefab scale, with no pre-filled fruit or water.
            PlantSpawnUtil.PutPlantAt(hit, prefab, false);
        }
    }
}
