/*
 * Each tick adds amount to a player target's water; other actors are unaffected.
 */
using UnityEngine;

public class WaterEffect : ActorEffect
{

    protected override void ApplyEffect()
    {
        PlayerActor player = actor as PlayerActor;
        if (player == null)
        {
            return;
        }

        player.AddWater(amount);
    }
}
