/*
 * Heals the actor by amount each tick through AddHealth, which caps at maxHealth and ignores dead
 * actors.
 */
using UnityEngine;

public class HealthEffect : ActorEffect
{
    protected override void ApplyEffect()
    {
        this.actor.AddHealth(this.amount);
    }
}
