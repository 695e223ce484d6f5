/*
 * Burning effect that deals fire damage each tick and plays ignition and extinguish sounds through
 * the first AudioSource found upward from it. Its own Update runs the normal tick and also drains
 * heat while it rains, so rain can end the fire before its ticks run out.
 */
using UnityEngine;

public class FireEffect : ActorEffect {

    public AudioClip catchFireSound;
    public AudioClip extinguishSound;
    private float heat;

    private bool instaDelete;

    protected override void StartEffect()
    {
        // Heat starts at the tick count. With 10 ticks and rainIntensity 1, heat drops 2 per
        // second, so rain ends the fire after about 5 seconds.
        this.heat = ticks;
        
        if (actor.GetResistance(Actor.DamageType.FIRE).resistance == 100)
        {
            // Marks the removal so OnDisable plays no extinguish sound for a fire that never
            // caught.
            instaDelete = true;
            DestroyImmediate(this.gameObject);
            return;
        }

        AudioSource audioSource = this.GetComponentInParent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.PlayOneShot(catchFireSound);
        }
        
    }

    protected override void ApplyEffect()
    {
        //apply tick damage
        actor.RemoveHealth(amount, Actor.DamageType.FIRE, null, false);
    }

    void Update()
    {
        DoTick();

        WeatherController wc = WeatherController.GetRef();
        if (wc.raining)
        {
            this.heat -= Time.deltaTime * wc.rainIntensity * 2;
            if (heat <= 0)
            {
                Destroy(this.gameObject);
                return;
            }
        }
    }

    void OnDisable()
    {
        // OnDisable also runs when the fire ends by ticks, rain or water, so each of those plays
        // the sound; game exit and instant removal are skipped.
        if (GameController.EXITING || instaDelete)
        {
            return;
        }
        AudioSource audioSource = this.GetComponentInParent<AudioSource>();
        if (audioSource != null && audioSource.enabled)
        {
            audioSource.PlayOneShot(extinguishSound);
        }
    }
}
