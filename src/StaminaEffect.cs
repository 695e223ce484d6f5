using UnityEngine;

public class StaminaEffect : ActorEffect {
    protected override void ApplyEffect()
    {
        PlayerActor player = (PlayerActor)actor;
        if (player == null)
        {
            return;
        }

        player.AddStamina(amount);
    }
}
