/*
 * On start, adds amount to the named stat bonus of the PlayerActor this effect sits under.
 */
using UnityEngine;

public class BoostStatEffect : ActorEffect
{

    public string statType;

    protected override void StartEffect()
    {
        PlayerActor player = this.gameObject.GetComponentInParent<PlayerActor>();

        player.AddBonus(statType, amount);
    }
}
