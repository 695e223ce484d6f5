/*
 * Holds an actor's health, faction and per-damage-type resistances, and is the target for damage,
 * healing and timed effects. RemoveHealth looks up the resistance for the damage type and scales
 * the damage. It may notify an AIPOI component and the target-info panel, and calls Die when
 * health reaches zero. Die spawns destroy effects, strips attached effects and notifies each
 * registered ActorListener. ApplyEffect instantiates an effect prefab under the effect anchor and
 * hands it this actor, and the Saveable members write and restore health and the alive flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class Actor : MonoBehaviour, Saveable
{

    /// <summary>
    /// Child named EffectPos, found in Init; effects are placed and parented here, or on the
    /// actor's own transform when it is absent.
    /// </summary>
    protected Transform effectPos;

    protected AudioSource audioSource;

    /// <summary>
    /// Each prefab is spawned once at the actor's position when it dies.
    /// </summary>
    public List<GameObject> destroyFX;

    /// <summary>
    /// Searched in order by GetResistance: the first entry with a matching damage type wins,
    /// otherwise defaultRes applies.
    /// </summary>
    public List<Resistance> resistances;
    public Resistance defaultRes;

    public enum DamageType
    {
        ALL, GENERIC, CUT, PIERCING, FIRE, HUNGER, POISON, CURSE, BLEEDING
    }

    public float maxHealth;

    /// <summary>
    /// Set to maxHealth in Init. RemoveHealth floors it at zero and AddHealth clamps it to
    /// 0..maxHealth, while SetHealth writes it unchecked.
    /// </summary>
    protected float health;
    /// <summary>
    /// Cleared by Die, which checks it so its work runs once; AddHealth ignores healing while it is
    /// false.
    /// </summary>
    protected bool alive;

    /// <summary>
    /// While set, RemoveHealth ignores all damage.
    /// </summary>
    private bool invulnerable;

    public string actorName;
    public string actorScreenName;

    /// <summary>
    /// Uniform local scale given to each effect instance created by ApplyEffect.
    /// </summary>
    public float effectScale = 1;
    public enum Faction
    {
        NONE, PLAYER, WILDLIFE
    }
    public Faction faction;

    public bool poiNotify;
    /// <summary>
    /// Optional AIPOI on the same object, told about the damage source when poiNotify is set.
    /// </summary>
    private AIPOI poi;

    [System.Serializable]
    public struct Resistance
    {
        public DamageType damageType;

        public GameObject hitEffect;

        /// <summary>
        /// Percent reduction: 100 blocks the hit entirely, and values above 0 scale the damage
        /// down.
        /// </summary>
        public int resistance;
    }

    private List<ActorListener> listeners = new List<ActorListener>();

    // Use this for initialization
    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Runs from Awake, so health, component lookups and the screen name are ready before
    /// Start-time code elsewhere uses this actor.
    /// </summary>
    protected virtual void Init()
    {
        alive = true;
        health = maxHealth;

        this.audioSource = this.gameObject.GetComponent<AudioSource>();
        this.effectPos = this.transform.Find("EffectPos");
        this.poi = GetComponent<AIPOI>();

        // Only a warning; initialization carries on without a default hit effect.
        if (defaultRes.hitEffect == null)
        {
            Debug.LogWarning("Default res on actor " + this.gameObject + " not initialized!");
        }

        if (actorScreenName.Equals(string.Empty))
        {
            actorScreenName = actorName;
        }
    }

    public void RegisterListener(ActorListener l)
    {
        this.listeners.Add(l);
    }

    public void RemoveListener(ActorListener l)
    {
        this.listeners.Remove(l);
    }

    public void SetInvulnerable(bool i)
    {
        invulnerable = i;
    }

    public float GetHealth()
    {
        return this.health;
    }

    public void SetAlive(bool a)
    {
        this.alive = a;
    }

    public void SetHealth(float h)
    {
        this.health = h;
    }

    /// <summary>
    /// Worked example: 20 damage against resistance 25 becomes 20 * (1 - 0.25) = 15 removed from
    /// health.
    /// </summary>
    public virtual void RemoveHealth(float rem, DamageType damType, GameObject cause, bool stopAction)
    {
        // Dead or invulnerable actors take no damage.
        if (this.health <= 0 || invulnerable)
        {
            return;
        }

        Resistance res = GetResistance(damType);
        // Full immunity returns before the target panel or the AIPOI hear about the hit.
        if (res.resistance == 100)
        {
            return;
        }

        GameObject player = GameController.GetRef().GetPlayerRef();
        // The target panel shows this actor only when the player damaged someone other than
        // themself.
        if (this.gameObject != player && cause == player)
        {
            TargetInfo.GetRef().ShowInfo(this);
        }

        // Only positive resistances scale the damage, so a negative value leaves it unchanged.
        if (res.resistance > 0)
        {
            rem *= (1 - ((float)res.resistance / 100.0f));
        }

        if (poiNotify && poi != null)
        {
            poi.DoPOINotify(cause);
        }

        this.health -= rem;
        // Health is floored at zero before Die, so the saved value is never negative.
        if (this.health <= 0)
        {
            this.health = 0;
            Die();
        }
    }

    /// <summary>
    /// Example: health 90, maxHealth 100, AddHealth(25) gives 115, clamped to 100. A negative
    /// amount stops at 0 without calling Die.
    /// </summary>
    public virtual void AddHealth(float i)
    {
        if (!alive)
        {
            return;
        }

        this.health += i;
        this.health = Mathf.Clamp(this.health, 0f, maxHealth);
    }

    /// <summary>
    /// The alive guard makes repeat calls spawn effects and notify listeners only once.
    /// </summary>
    public virtual void Die()
    {
        if (!alive)
        {
            return;
        }
        alive = false;

        if (destroyFX.Count > 0)
        {
            for (int i = 0; i < destroyFX.Count; i++)
            {
                Instantiate(destroyFX[i], transform.position, Quaternion.identity);
            }
        }

        // Destroys every ActorEffect under this actor so timed effects stop ticking on a dead
        // actor.
        RemoveEffects();

        for (int i = 0; i < this.listeners.Count; i++)
        {
            this.listeners[i].ActorDeath();
        }
    }

    public bool IsAlive()
    {
        return this.alive;
    }

    /// <summary>
    /// An existing effect whose object name starts with the prefab name is removed first, so
    /// reapplying the same effect restarts it instead of stacking.
    /// </summary>
    public void ApplyEffect(GameObject effectPrefab, int duration, float amount)
    {
        RemoveEffects(effectPrefab.name);

        ActorEffect e = effectPrefab.GetComponent<ActorEffect>();

        Transform effPos = base.transform;
        if (effectPos != null)
        {
            effPos = effectPos;
        }
        Debug.LogWarning("apply effect type: " + effectPrefab + " on " + gameObject);
        GameObject newEffect = Instantiate(effectPrefab, effPos.position, Quaternion.identity);

        e = newEffect.GetComponent<ActorEffect>();
        // Init has to run here, before the new instance's Start, because ActorEffect.Start logs an
        // error when it is uninitialized.
        e.Init(duration, amount, this);

        // Parenting makes the effect follow the anchor and lets GetComponentsInChildren in
        // RemoveEffects find it.
        newEffect.transform.parent = effPos;
        newEffect.transform.localScale = Vector3.one * effectScale;
    }

    /// <summary>
    /// Matches by prefix, so Unity's instance names, which start with the prefab name, match that
    /// prefab's name.
    /// </summary>
    public void RemoveEffects(string name)
    {

        ActorEffect[] effs = this.GetComponentsInChildren<ActorEffect>();
        for (int i = 0; i < effs.Length; i++)
        {
            GameObject o = effs[i].gameObject;
            if (o.name.StartsWith(name))
            {
                Destroy(effs[i].gameObject);
            }
        }
    }

    public void RemoveEffects()
    {

        ActorEffect[] effs = this.GetComponentsInChildren<ActorEffect>();
        for (int i = 0; i < effs.Length; i++)
        {
            Destroy(effs[i].gameObject);
        }
    }

    /// <summary>
    /// Returns defaultRes when no entry matches; DamageType.ALL gets no special handling here.
    /// </summary>
    public Resistance GetResistance(DamageType damType)
    {
        for (int i = 0; i < resistances.Count; i++)
        {
            Resistance res = resistances[i];
            if (res.damageType == damType)
            {
                return res;
            }
        }
        return defaultRes;
    }

    /// <summary>
    /// Entering a trigger collider on the layer named Water destroys each FireEffect object under
    /// the actor, which lets FireEffect.OnDisable play its extinguish sound.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.isTrigger && other.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            FireEffect[] effs = this.GetComponentsInChildren<FireEffect>();
            if (effs.Length > 0)
            {
                for (int i = 0; i < effs.Length; i++)
                {
                    Destroy(effs[i].gameObject);
                }
            }
        }
    }

    public virtual Dictionary<string, object> GetSaveableProps()
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("health", this.GetHealth());
        props.Add("alive", this.IsAlive());

        // Dead actors also get an ignore entry set to true.
        if (!IsAlive())
        {
            props.Add("ignore", true);
        }

        return props;
    }

    /// <summary>
    /// The unboxing casts need a float under health and a bool under alive, as GetSaveableProps
    /// writes them; other boxed types throw.
    /// </summary>
    public virtual void SetSavedProps(Dictionary<string, object> props)
    {
        this.SetHealth((float)props["health"]);
        this.SetAlive((bool)props["alive"]);
    }
}
