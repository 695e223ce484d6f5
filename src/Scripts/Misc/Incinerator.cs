/*
 * Sets any actor entering this trigger on fire by applying the fire debuff prefab with a random
 * duration and fixed damage, unless the actor already has a FireEffect below it.
 */
using UnityEngine;

public class Incinerator : MonoBehaviour
{
    public int fireDuration = 30;
    public int fireDamage = 2;

    private GameObject fireEffect;
    private int fireDurationMax;

    private void Awake()
    {
        fireEffect = (GameObject)Resources.Load("Prefabs/debuff_fire");
        fireDurationMax = fireDuration * 2;
    }

    private void OnTriggerEnter(Collider other)
    {
        Actor other_a = other.gameObject.GetComponentInParent<Actor>();
        if(other_a != null && other_a.gameObject.GetComponentInChildren<FireEffect>() == null)
        {
            // Integer Range excludes its maximum, so with fireDuration 30 the duration falls
            // between 30 and 59.
            int other_time = UnityEngine.Random.Range(fireDuration, fireDurationMax);
            other_a.ApplyEffect(fireEffect, other_time, fireDamage);
        }
    }
}
