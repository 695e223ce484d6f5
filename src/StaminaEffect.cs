/*
 * Each tick adds amount to a player target's stamina; other actors are unaffected.
 */
using UnityEngine;

public class StaminaEffect : ActorEffect {
    protected override void ApplyEffect()
    {
        PlayerActor player = actor as PlayerActor;
        if (player == null)
        {
            return;
        }

        player.AddStamina(amount);
    }
}
