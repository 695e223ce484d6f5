/*
 * On start, removes from its actor every effect whose name starts with effectToRemove.
 */
using UnityEngine;

public class EffectRemover : ActorEffect
{
    public string effectToRemove;

    protected override void StartEffect()
    {
        actor.RemoveEffects(effectToRemove);
    }

}
