using UnityEngine;

public class WaterEffect : ActorEffect
{

    protected override void ApplyEffect()
    {
        PlayerActor player = (PlayerActor)actor;
        if (player == null)
        {
            return;
        }

        player.AddWater(amount);
    }
}
