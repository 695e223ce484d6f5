/*
 * Trigger volume that tells floating objects when they enter or leave water. Only non-trigger
 * colliders count, and the Floater may sit on the collider's object or on any parent.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
    public Water()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        Floater floater = other.gameObject.GetComponentInParent<Floater>();
        if (floater != null)
        {
            if (!other.isTrigger)
            {
                floater.SetInWater();
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Floater floater = other.gameObject.GetComponentInParent<Floater>();
        if (floater != null)
        {
            if (!other.isTrigger)
            {
                floater.StopFloating();
            }
        }
    }
}
