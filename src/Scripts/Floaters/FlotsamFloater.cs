/*
 * Pulls a floating object toward the nearest island while it is in water. Awake gathers the
 * transform of every IslandSound in the scene and removes this component when there are none. Each
 * Update picks the shortest distance among them and adds a fixed acceleration along that
 * direction.
 */
using UnityEngine;

public class FlotsamFloater : Floater
{
    private Transform[] islands;

    private void Awake()
    {
        Init();
        IslandSound[] islandObjects = FindObjectsOfType<IslandSound>();
        islands = new Transform[islandObjects.Length];
        if (islands.Length <= 0)
            Destroy(this);
        for (int i = 0; i < islandObjects.Length; i++)
        {
            Transform i_tf = islandObjects[i].transform;
            islands[i] = i_tf;
        }
    }

    private void Update()
    {
        if(inWater)
        {
            // Zero means no island has been measured yet, so the first island always wins the
            // comparison.
            float closest = 0;
            int index = 0;
            for (int i = 0; i < islands.Length; i++)
            {
                float i_mag = (islands[i].position - transform.position).magnitude;
                if (closest == 0 || i_mag < closest)
                {
                    closest = i_mag;
                    index = i;
                }
            }

            Vector3 closestDir = islands[index].position - transform.position;
            closestDir.Normalize();
            rgb.AddForce(closestDir * 12 * Time.deltaTime, ForceMode.Acceleration);

        }
    }
}
