/*
 * Timed effect that deals amount damage of its damageType to the actor each tick, passing no cause
 * object.
 */
using UnityEngine;

public class DamageEffect : ActorEffect
{

    public Actor.DamageType damageType = Actor.DamageType.GENERIC;

    protected override void ApplyEffect()
    {
        // A fully resistant actor loses the effect on its first tick.
        if (actor.GetResistance(damageType).resistance == 100)
        {
            Destroy(this.gameObject);
            return;
        }

        actor.RemoveHealth(amount, damageType, null, false);
    }
}
