/*
 * At startup, lays out a 10 by 10 grid of water tiles 50 units apart, from -250 to 200 on both x
 * and z, parented to this object.
 */
using UnityEngine;

public class WaterTileCreator : MonoBehaviour
{
    public WaterTileCreator()
    {
    }

    private void Awake()
    {
        GameObject ocean = (GameObject)Resources.Load("Prefabs/World/WaterTile");

        for (int x = -5; x < 5; x++)
        {
            for (int y = -5; y < 5; y++)
            {
                Vector3 tileVec = new Vector3(50 * x, 0, 50 * y);
                GameObject tileObj = Instantiate(ocean, tileVec, Quaternion.identity);
                tileObj.transform.SetParent(transform);
            }
        }
    }
}
