/*
 * Placement preview for a building that tints and pulses its mesh and decides whether a raycast
 * hit is a legal site. Trigger callbacks keep a list of overlapping colliders that block
 * placement. IsValidSpot combines that list with the hit collider's layer, a surface check for
 * sand and grass, and the marker's own tilt. SetMarkerColor turns the mesh green or red and keeps
 * its current alpha, so a caller can pass IsValidSpot's result straight to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingMarker : MonoBehaviour {

    public enum BuildingType { GROUND, WATER, SAND, GRASS}

    public GameObject buildingPrefab;
    public BuildingType buildingType;
    public float yOffset;

    MeshRenderer rend;

    /// <summary>
    /// Set in Start, so IsValidSpot returns false for any call made before this component's Start
    /// has run.
    /// </summary>
    bool initialized;

    /// <summary>
    /// Largest angle in degrees between the marker's up axis and world up that IsValidSpot accepts.
    /// </summary>
    public int maxAngle = 20;

    /// <summary>
    /// Colliders now overlapping the marker's trigger that disqualify the spot; one entry is enough
    /// to make IsValidSpot fail.
    /// </summary>
    List<Collider> collisions = new List<Collider>();

    Color baseColor = Color.green;

	void Awake ()
    {
        rend = gameObject.GetComponent<MeshRenderer>();
        if (rend == null)
        {
            rend = gameObject.GetComponentInChildren<MeshRenderer>();
        }

        // Accessing rend.material gives this renderer its own material instance, so recolouring
        // one marker leaves other users of the asset unchanged.
        rend.material.color = baseColor;
	}

    void Start()
    {
        initialized = true;
    }

    void Update()
    {
        //pulse:
        Color col = rend.sharedMaterial.color;
        // Sin*0.5+1 runs from 0.5 to 1.5, and the clamp cuts off everything above 1. Alpha
        // therefore holds at 1 for half of each cycle and dips to 0.5 at the bottom, for example
        // when Sin is -1.
        float newAlpha = Mathf.Clamp((Mathf.Sin(Time.time * 3) * 0.5f) + 1, 0.0f, 1.0f);
        col.a = newAlpha;
        rend.material.color = col;
    }

    public GameObject GetBuildingPrefab()
    {
        return buildingPrefab;
    }

    public float GetOffset()
    {
        return yOffset;
    }

    public bool IsValidSpot(RaycastHit hit)
    {
        if(!initialized)
        {
            return false;
        }
        if(collisions.Count > 0)
        {
            return false;
        }

        bool materialMatch = false;

        Collider coll = hit.collider;

        bool isGrd = coll.gameObject.layer == LayerMask.NameToLayer("Ground");
        bool isWtr = coll.gameObject.layer == LayerMask.NameToLayer("Water");

        switch(buildingType)
        {
            case BuildingType.GROUND:
                if(isGrd)
                {
                    materialMatch = true;
                }
                break;
            case BuildingType.GRASS:
                if(isGrd && SurfaceUtil.IsValidPos(hit, SurfaceUtil.SURFACE_GRASS))
                {
                    materialMatch = true;
                }
                break;
            case BuildingType.WATER:
                if(isWtr)
                {
                    materialMatch = true;
                }
                break;
            case BuildingType.SAND:
                if(isGrd && SurfaceUtil.IsValidPos(hit, SurfaceUtil.SURFACE_SAND))
                {
                    materialMatch = true;
                }
                break;
        }

        if(!materialMatch)
        {
            return false;
        }

        // Measures the marker's own rotation, not the hit normal, so the result depends on how the
        // marker is oriented when this is called.
        float angle = Vector3.Angle(Vector3.up, transform.up);

        if(angle > maxAngle)
        {
            return false;
        }

        return true;
    }

    void OnTriggerEnter(Collider other)
    {
        bool isGround = other.gameObject.layer == LayerMask.NameToLayer("Ground");
        bool isWater = other.gameObject.layer == LayerMask.NameToLayer("Water");

        if (buildingType == BuildingType.GROUND || buildingType == BuildingType.SAND || buildingType == BuildingType.GRASS)
        {
            // For land types, any collider that is not on the Ground layer blocks placement, while
            // the ground the marker rests on does not.
            if (other.tag == null || !isGround)
            {
                Debug.Log("Adding " + other.gameObject);
                collisions.Add(other);
            }
        }else if(buildingType == BuildingType.WATER)
        {
            // For water buildings it is the reverse: any collider that is not on the Water layer
            // blocks placement.
            if (other.tag == null || !isWater)
            {
                Debug.Log("Adding " + other.gameObject);
                collisions.Add(other);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Removes one matching entry for each exit. A collider that was never added is simply not
        // found.
        collisions.Remove(other);
    }

    public void SetMarkerColor(bool valid)
    {
        // Starts from the current colour so its alpha survives, then overwrites only the RGB
        // channels.
        Color newCol = rend.sharedMaterial.color;
        if (valid)
        {
            newCol.r = 0;
            newCol.g = 1;
            newCol.b = 0;
        }
        else
        {
            newCol.r = 1;
            newCol.g = 0;
            newCol.b = 0;
        }
        rend.material.color = newCol;
    }
}
