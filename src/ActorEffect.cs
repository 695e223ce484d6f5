/*
 * Base class for timed effects on an actor. Actor.ApplyEffect instantiates the effect and calls
 * Init with a tick count, a per-tick amount and the owning actor. Start then runs StartEffect, and
 * DoTick calls ApplyEffect about once a second, counting ticks down until none remain. At that
 * point EndEffect runs and the object is destroyed; subclasses override these three hooks.
 */
using UnityEngine;

public class ActorEffect : MonoBehaviour
{

    protected Actor actor;
    private bool initialized;

    public Sprite icon;

    protected int ticks;
    private float nextTick;
    protected float amount;

    public void Init(int duration, float a, Actor act)
    {
        this.ticks = duration;
        this.amount = a;
        this.actor = act;
        this.initialized = true;

        // Only player actors with an icon get an entry in the effect UI.
        PlayerActor pAct = act as PlayerActor;
        if (pAct != null && icon != null)
        {
            //UI update
            EffectGUI.GetRef().AddEffect(this);
        }
    }

    void Start()
    {
        if (!this.initialized)
        {
            Debug.LogError("ActorEffect not initialized: " + this.gameObject);
        }

        StartEffect();
        // Example: duration 3 gives ApplyEffect calls about 0, 1 and 2 seconds after Start, then
        // removal.
        this.nextTick = Time.time;
    }

    void Update()
    {
        DoTick();
    }

    protected void DoTick()
    {
        if (Time.time > nextTick)
        {
            this.nextTick = Time.time + 1.0f;
            ApplyEffect();
            this.ticks--;
        }

        // A duration of zero or less ends the effect on its first Update without any ApplyEffect
        // call, since Time.time has not passed nextTick yet.
        if (this.ticks <= 0)
        {
            EndEffect();
            Destroy(this.gameObject);
        }
    }

    protected virtual void StartEffect()
    {
    }

    protected virtual void ApplyEffect()
    {
    }

    protected virtual void EndEffect()
    {
    }

}
