using UnityEngine;

public class SurfaceUtil
{
    public const int SURFACE_SAND = 0;  //beach, low by the sea
    public const int SURFACE_GRASS = 1; //higher up
    public const int SURFACE_ANY = 99;

    public const float SAND_HEIGHT = 4.0f; //ground below this height is sand, above it grass

    private const float DEFAULT_MAX_ANGLE = 40.0f;
    private const float DEFAULT_RAY_HEIGHT = 200.0f;
    private const int DEFAULT_TRIES = 30;

    public static bool IsValidPos(RaycastHit hit, int surface)
    {
        return IsValidPos(hit, surface, DEFAULT_MAX_ANGLE);
    }

    public static bool IsValidPos(RaycastHit hit, int surface, float maxAngle)
    {
        if (Vector3.Angle(Vector3.up, hit.normal) > maxAngle)
        {
            return false;
        }

        float height = hit.point.y;
        switch (surface)
        {
            case SURFACE_SAND:
                return height >= 0.0f && height < SAND_HEIGHT;
            case SURFACE_GRASS:
                return height >= SAND_HEIGHT;
            default:
                return true;
        }
    }

    public static bool FindRandomPos(Vector3 origin, float radius, LayerMask mask, string tag, int surface, float maxAngle, float minPlayerDist, out RaycastHit hit)
    {
        return FindRandomPos(origin, radius, 0, DEFAULT_RAY_HEIGHT, mask, tag, surface, maxAngle, minPlayerDist, float.MinValue, DEFAULT_TRIES, out hit);
    }

    /* Casts rays down at random points between minRadius and maxRadius around the origin
     * until one hits a collider with the tag on a valid surface and slope, not below minHeight
     * and at least minPlayerDist away from the player.
     */
    public static bool FindRandomPos(Vector3 origin, float maxRadius, float minRadius, float rayHeight, LayerMask mask, string tag, int surface, float maxAngle, float minPlayerDist, float minHeight, int tries, out RaycastHit hit)
    {
        GameObject player = null;
        if (minPlayerDist > 0)
        {
            player = GameController.GetRef().GetPlayerRef();
        }

        for (int i = 0; i < tries; i++)
        {
            float angle = Random.Range(0.0f, Mathf.PI * 2);
            float dist = Mathf.Sqrt(Random.Range(minRadius * minRadius, maxRadius * maxRadius));
            Vector3 rayStart = new Vector3(origin.x + Mathf.Cos(angle) * dist, origin.y + rayHeight, origin.z + Mathf.Sin(angle) * dist);

            if (!Physics.Raycast(rayStart, Vector3.down, out hit, rayHeight * 2, mask))
            {
                continue;
            }
            if (!hit.collider.CompareTag(tag) || hit.point.y < minHeight || !IsValidPos(hit, surface, maxAngle))
            {
                continue;
            }
            if (player != null && (hit.point - player.transform.position).magnitude < minPlayerDist)
            {
                continue;
            }
            return true;
        }

        hit = new RaycastHit();
        return false;
    }

    //instantiates the prefab on the ground, turned to the ground's normal and a random heading
    public static GameObject CreateGroundObjectAt(RaycastHit hit, GameObject prefab)
    {
        Quaternion normalRot = Quaternion.LookRotation(Vector3.Cross(Vector3.right, hit.normal), hit.normal);
        Quaternion rot = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), hit.normal) * normalRot;
        return GameObject.Instantiate(prefab, hit.point, rot);
    }

    //true if nothing but the object itself (or triggers) is above it
    public static bool HasSkySight(Transform tf)
    {
        int mask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Ground"));
        Vector3 start = tf.position + Vector3.up * 0.5f;

        for (int i = 0; i < 10; i++)
        {
            RaycastHit hit;
            if (!Physics.Raycast(start, Vector3.up, out hit, 300.0f, mask))
            {
                return true;
            }
            if (!hit.collider.isTrigger && !IsRelated(hit.collider.transform, tf))
            {
                return false;
            }
            start = hit.point + Vector3.up * 0.1f;
        }
        return false;
    }

    //is a the same as b, or one of its parents or children
    private static bool IsRelated(Transform a, Transform b)
    {
        for (Transform t = a; t != null; t = t.parent)
        {
            if (t == b)
            {
                return true;
            }
        }
        for (Transform t = b; t != null; t = t.parent)
        {
            if (t == a)
            {
                return true;
            }
        }
        return false;
    }
}
