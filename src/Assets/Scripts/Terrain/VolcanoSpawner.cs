/*
 * Timed spawner that raises a volcano on grass ground, starts its eruption and shakes the player's
 * camera with a sound and a message. Spawns are held back during the first 10 seconds and while
 * the player object is inactive.
 */
using UnityEngine;

public class VolcanoSpawner : Spawner
{
    //must be volcano emitter

    AudioClip spawnSound;

    public VolcanoSpawner()
    {
    }

    private void Awake()
    {
        Init();
        spawnSound = (AudioClip)Resources.Load("Sounds/earthquake");
    }

    public void DoQuake()
    {
        GameObject obj = GameController.GetRef().GetPlayerRef();
        AmbientSoundController.GetRef().PlayGlobal(spawnSound);
        PlayerControls controls = obj.GetComponent<PlayerControls>();
        controls.StartCamShake(6.0f, 0.7f, 0.2f);
        InfoTextDisplay.GetRef().DisplayText("The ground beneath your feet starts shaking...");
    }

    public override void DoSpawn()
    {
        GameObject playerRef = GameController.GetRef().GetPlayerRef();

        //don't spawn for 10 seconds, or if we're dead
        if (Time.time < 10.0f || !playerRef.activeSelf)
        {
            // Update has already rescheduled before calling DoSpawn; this replaces that schedule
            // with a retry 10 seconds later.
            nextSpawnTime = Time.time + 10.0f;
            return;
        }

        int indexRng = Random.Range(0, spawnObjects.Count);
        GameObject prefab = spawnObjects[indexRng];

        if (!ObjectTracker.GetRef().CanSpawn(prefab.GetComponent<TrackingObject>().GetTrackingName()))
        {
            return;
        }

        RaycastHit hit;
        bool found = SurfaceUtil.FindRandomPos(Vector3.zero, worldRadius, 100, 200, allLayers, "Ground", SurfaceUtil.SURFACE_GRASS, 20, 50, 0, 40, out hit);
        if (found)
        {
            Debug.Log("Spawning volcano!");

            Vector3 tmpPoint = new Vector3(hit.point.x, 150.0f, hit.point.z);
            Debug.DrawLine(tmpPoint, hit.point, Color.yellow, 12.0f);

            // The sum of two unit vectors bisects their angle, so a volcano on a slope tilts half
            // as much as the ground; on flat ground this is simply up.
            Vector3 tmpNormal = (Vector3.up + hit.normal) / 2.0f;

            Quaternion normalRot = Quaternion.LookRotation(Vector3.forward, tmpNormal);
            Quaternion upRot = Quaternion.LookRotation(Vector3.right, tmpNormal);

            Quaternion rot = normalRot * upRot;

            GameObject newObj = Instantiate(prefab, hit.point, rot);
            // A random turn about the tilted up axis varies each volcano's facing.
            newObj.transform.RotateAround(hit.point, tmpNormal, Random.Range(0.0f, 360.0f));
            newObj.transform.parent = GameController.GetDynamicObjectParentRef();

            VolcanoEmitter emitter = newObj.GetComponent<VolcanoEmitter>();
            emitter.StartEmit();
            DoQuake();
        }
    }
}
