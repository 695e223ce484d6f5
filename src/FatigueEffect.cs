/*
 * Each tick adds amount fatigue to a player target and shows a status line; other actors are
 * unaffected.
 */
using UnityEngine;

public class FatigueEffect : ActorEffect
{
    protected override void ApplyEffect()
    {
        PlayerActor player = actor as PlayerActor;
        if (player == null)
        {
            return;
        }

        player.AddFatigue(amount);
        StatusTextDisplay.GetRef().DisplayText("The food has a weird taste...");
    }
}
