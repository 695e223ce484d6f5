/*
 * Each tick adds amount to a player target's food; other actors are unaffected.
 */
using UnityEngine;

public class FoodEffect : ActorEffect
{
    protected override void ApplyEffect()
    {
        PlayerActor player = actor as PlayerActor;
        if (player == null)
        {
            return;
        }

        player.AddFood(amount);
    }
}
