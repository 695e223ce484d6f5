/*
 * Places land objects at random ground points within the world radius, as a staged spawner.
 * Setting up each new stage spawns one random prefab that the object tracker still allows. The
 * initial spawn places three prefabs from the base list without asking the tracker. Each placed
 * object is parented under the dynamic object parent, tilted partway toward the ground normal and
 * spun randomly about that axis.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



public class WorldObjectSpawner : StagedSpawner {

	public override void SetupNewStage() {
		SetupStage();		
		DoSpawn();
	}

	public override void DoSpawn() {
		List<GameObject> possibleObjects = new List<GameObject>();

		for (int i=0; i<spawnObjects.Count; i++) {
			GameObject spawnItem = spawnObjects[i];
			TrackingObject to = spawnItem.GetComponent<TrackingObject>();

			if (ObjectTracker.GetRef().CanSpawn(to.GetTrackingName())) {
				possibleObjects.Add(spawnItem);
			}
		}

		// If the tracker refuses every prefab, nothing spawns this time.
		if (possibleObjects.Count > 0) {
			int randomObj = UnityEngine.Random.Range(0, possibleObjects.Count); 
			GameObject obj = possibleObjects[randomObj];

			CreateLandObject(obj, true);
		}
	}

	public override void DoInitialSpawns() {
		const int NUM = 3;
		for (int i=0; i<NUM; i++) {
			CreateLandObject(spawnObjectsBase[UnityEngine.Random.Range(0, spawnObjectsBase.Count)], true);
		}
	}

	void CreateLandObject(GameObject prefab, bool keepDistance) {
		RaycastHit hit;
		int type = GetSurfaceType(prefab.name);
		// Nothing is created when no matching surface point is found.
		if (SurfaceUtil.FindRandomPos(Vector3.zero, worldRadius, allLayers, "Ground", type, 30, 100, out hit)) {
			Vector3 v3 = new Vector3(hit.point.x, 200, hit.point.z);
			Debug.DrawLine(v3, hit.point, Color.yellow, 10.0f);
			
			GameObject spawnedObj = Instantiate(prefab, hit.point, Quaternion.identity);
			spawnedObj.transform.parent = GameController.GetDynamicObjectParentRef();

			// Averaging up with the surface normal gives their bisector, so the object tilts half
			// the slope; a 40 degree slope tilts it 20 degrees.
			Vector3 norm = (Vector3.up+hit.normal)/2f;
			Quaternion q1 = Quaternion.LookRotation(Vector3.forward, norm);
            Quaternion q2 = Quaternion.LookRotation(Vector3.right, norm);					
			Quaternion qrot = q1 * q2;
            spawnedObj.transform.localRotation = qrot;
			spawnedObj.transform.RotateAround(hit.point, norm, UnityEngine.Random.Range(0f, 360f));			
		}
	}


	/// <summary>
	/// Matches the exact prefab name: "CrabNest" goes on sand and every other name on grass.
	/// </summary>
	int GetSurfaceType(string objectName) {
		int type = SurfaceUtil.SURFACE_GRASS;

		switch(objectName) {
		case "CrabNest":
			type = SurfaceUtil.SURFACE_SAND;
			break;
		default:
			type = SurfaceUtil.SURFACE_GRASS;
			break;

		}

		return type;
	}

}
