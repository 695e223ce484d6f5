/*
 * Damage effect that, on start, covers the screen for two seconds, shows one of two fixed lines
 * and plays a random voice clip globally. Each tick it deals its damage through DamageEffect and
 * adds fatigue to a player target.
 */
using UnityEngine;

public class CurseEffect : DamageEffect
{

    public AudioClip[] voices;

    private static readonly string[] texts = new string[] { "You summoned me, and now you want to leave so quickly?!\r\nI'm afraid i can't let you do that!", "As long as i am here, you will be too!" };

    protected override void StartEffect()
    {
        CoverControl.GetRef().StartCover(2f);

        InfoTextDisplay it = InfoTextDisplay.GetRef();
        int i = UnityEngine.Random.Range(0, texts.Length);
        it.DisplayText(texts[i]);

        AmbientSoundController sound = AmbientSoundController.GetRef();
        sound.PlayGlobal(voices[UnityEngine.Random.Range(0, voices.Length)]);
    }

    protected override void ApplyEffect()
    {
        base.ApplyEffect();

        PlayerActor pAct = actor as PlayerActor;
        if (pAct != null)
        {
            // Adds the current frame's Time.deltaTime as fatigue, not the effect's amount.
            pAct.AddFatigue(Time.deltaTime);
        }
    }

}
