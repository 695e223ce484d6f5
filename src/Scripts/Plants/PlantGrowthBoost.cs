/*
 * Every 10 seconds, boosts fruit growth on each object the child ObjectLookup reports that has a
 * PlantFruitSpawn below it. A boost lasts 15 seconds, so the 10-second refresh keeps plants in
 * range boosted without a gap. nextUpdateTime starts at zero, so the first frame already applies a
 * boost.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlantGrowthBoost : MonoBehaviour
{
    private ObjectLookup lookup;
    private float nextUpdateTime;

    // Use this for initialization
    private void Awake()
    {
        lookup = GetComponentInChildren<ObjectLookup>();
    }
	
	// Update is called once per frame
	private void Update ()
    {
	if(Time.time > nextUpdateTime)
        {
            nextUpdateTime = Time.time + 10;
            List<GameObject> touchPlants = lookup.GetObjectsInRadius();
            for (int i = 0; i < touchPlants.Count; i++)
            {
                GameObject plant = touchPlants[i];
                PlantFruitSpawn fruitSpawn = plant.GetComponentInChildren<PlantFruitSpawn>();
                if (fruitSpawn != null)
                    fruitSpawn.ApplyBoost();
            }
        }
	}
}
