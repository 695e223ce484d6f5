using UnityEngine;

public class FoodEffect : ActorEffect
{
    protected override void ApplyEffect()
    {
        PlayerActor player = (PlayerActor)actor;
        if (player == null)
        {
            return;
        }

        player.AddFood(amount);
    }
}
