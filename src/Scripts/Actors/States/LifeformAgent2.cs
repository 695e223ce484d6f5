/*
 * Holds a lifeform's stats and its nav, animation and sound helpers, and runs a small state
 * machine of idle, flee, attack, threat and death states that share this agent. SetState swaps the
 * current state but only marks it as starting; the state's InitState runs on the next Update.
 * Update skips everything while the nav agent is disabled or off the navmesh. Damage, threat
 * notices and POI events feed SetState, and Die locks the machine in the death state. Init must
 * run before Start enters idle, because the states and components are created there.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class LifeformAgent2 : Actor {

    //stats
    [System.Serializable]
    public struct AttackEffect {
        /// <summary>
        /// An effect DoAttack may apply to the target, passing this object, amount and duration to
        /// ApplyEffect.
        /// </summary>
        public GameObject effectObject;
        public float amount;
        public int duration;
    }

    public float actionDist = 2.5f;
    public int preferredSurface = SurfaceUtil.SURFACE_GRASS;
    public int sightRange = 40;
    public int chaseTime = 10;
    public int fleeTime = 10;
    public int attackDamage = 5;
    public DamageType damageType = DamageType.GENERIC;
    public float attackDelay = 1.0f;
    public int aggroDelay = 5;
    public float walkSpeed;
    public float runSpeed;
    public string prefabName;

    /// <summary>
    /// Cached transform that the states read for the agent's position and rotation.
    /// </summary>
    [HideInInspector]
    public Transform tf;

    [HideInInspector]
    public ObjectLookup lookup;

    //sounds
    public AudioClip[] noticeSounds;
    public AudioClip[] threatSounds;

    //components
    protected Rigidbody rgb;
    protected UnityEngine.AI.NavMeshAgent navAgent;
    private Animator anim;
    protected PickupInteractable pui;

    //data
    protected Transform targetTF;
    protected AIPOI currentPOI;
    public bool sightThruObjects;
    /// <summary>
    /// Both are written by DoAttack: the earliest next attack time, and a deadline pushed chaseTime
    /// seconds past each hit.
    /// </summary>
    [HideInInspector]
    public float nextAttackTime;
    [HideInInspector]
    public float targetStopTime;
    public AttackEffect[] attackEffects;

    //aggro logic
    public bool scaredByContact;
    /// <summary>
    /// If both contact flags are set, a visible enemy makes the agent flee rather than threaten.
    /// Damage flags work the same way, with flee checked first. threatTypes lists the notify types
    /// that cause fleeing.
    /// </summary>
    public bool scaredByDamage;
    public bool aggroByDamage;
    public bool aggroByContact;
    public List<int> threatTypes;

    //state helpers
    private LifeformState2 currentState;
    private LifeformState2 idleState;
    private LifeformState2 fleeState;
    private LifeformState2 attackState;
    private LifeformState2 threatState;
    private LifeformState2 deathState;

    /// <summary>
    /// Ids accepted by SetState; any other id logs and pauses the editor.
    /// </summary>
    public const int STATE_IDLE = 0;
    public const int STATE_FLEE = 1;
    public const int STATE_ATTACK = 5;
    public const int STATE_THREAT = 6;
    public const int STATE_DEATH = 99;

    protected override void Init() {
        
        base.Init();
        tf = base.transform;

        //helpers
        idleState = new IdleState2(this);
        fleeState = new FleeState2(this);
        attackState = new AttackState2(this);
        threatState = new ThreatState2(this);
        deathState = new DeathState(this);

        //components
        rgb = base.GetComponent<Rigidbody>();
        lookup = base.GetComponentInChildren<ObjectLookup>();
        navAgent = base.GetComponent<NavMeshAgent>();
        anim = base.GetComponentInChildren<Animator>();
        pui = base.GetComponent<PickupInteractable>();

        //data
        nextAttackTime = Time.time;

    }

    void Start() {
        SetState(STATE_IDLE);
    }

    #region simple nav methods

    public void SetTarget(Transform t) {
        targetTF = t;
    }

    public Transform GetTarget() {
        return targetTF;
    }

    /// <summary>
    /// A request made while a path is still being computed is dropped rather than queued, so the
    /// earlier destination stands.
    /// </summary>
    public void SetDestination(Vector3 v) {
        if(!navAgent.pathPending) {
            navAgent.destination = v;
        }
    }

    public void Stop() {
        navAgent.isStopped = true;
    }

    public void Resume() {
        navAgent.isStopped = false;
    }

    public bool IsStopped() {
        return navAgent.isStopped;
    }

    public void SetSpeed(float s) {
        navAgent.speed = s;
    }

    /// <summary>
    /// A path still being computed never counts as complete, even if the remaining distance reads
    /// small.
    /// </summary>
    public bool PathCompleted() {
        return !navAgent.pathPending && navAgent.remainingDistance <= navAgent.stoppingDistance;
    }

    #endregion

    #region POI (Points of Interest)

    public AIPOI GetCurrentPOI() {
        return currentPOI;
    }

    /// <summary>
    /// Replaces the current POI only with a different one of strictly higher priority. Example:
    /// with current priority 2, an offer of 2 keeps the current POI and an offer of 3 replaces it.
    /// </summary>
    public void SetPOI(AIPOI poi) {

        //only set if current is null, poi is different or priority is higher
        if(currentPOI == null || (currentPOI != poi && currentPOI.priority < poi.priority)) {
            currentPOI = poi;
        }
    }

    #endregion

    #region player notifications

    /// <summary>
    /// Flees only when the type is listed in threatTypes and the source is not already the target.
    /// Repeated notices from the same source therefore do not restart the flee state and its timer.
    /// </summary>
    public void NotifyyThreat(Transform th, int type) {

        //prevent constant notifying
        if(threatTypes.Contains(type) && targetTF != th) {
            SetTarget(th);
            SetState(LifeformAgent2.STATE_FLEE);
        }

    }

    //generic poi event
    public virtual void NotifyPOIEvent(GameObject cause) {

        // Turns the agent on the cause. After the flag changes, damage no longer causes flight,
        // and later sightings lead to the threat state instead of fleeing.
        if(cause == null) {
            return;
        }

        Debug.Log("poi notify for agent: "+actorName+" target: "+cause);

        SetTarget(cause.transform);
        SetState(LifeformAgent2.STATE_ATTACK);
        scaredByDamage = false;
        scaredByContact = false;
        aggroByContact = true;
    }

    #endregion

    #region shared actor methods

	/// <summary>
	/// Animation flags are set after the state update, and speed counts as zero while stopped, so a
	/// state that stops the agent shows idle this frame. Example: with walkSpeed 3, a speed of 4.5
	/// sets both walking and running, while 3.5 sets walking only.
	/// </summary>
	void Update () {

        if(!navAgent.isActiveAndEnabled || !navAgent.isOnNavMesh) {
            return;
        }

        currentState.UpdateState();

        //anim
        float curSpeed = navAgent.velocity.magnitude;
        if(navAgent.isStopped) {
            curSpeed = 0;
        }

        if(curSpeed > 0.2f) {
            SetAnimBool("isWalking", true);
            if(curSpeed > walkSpeed+1) {
                SetAnimBool("isRunning", true);
            } else {
                SetAnimBool("isRunning", false);
            }
        
        } else {
            SetAnimBool("isWalking", false);
            SetAnimBool("isRunning", false);
        }
	}

    //state
    public void SetState(int id) {

        //lock if dead
        if(!alive && id != STATE_DEATH) {
            // A dead agent accepts only the death state, so late damage or notices cannot restart
            // its behaviour.
            return;
        }

        //get state
        LifeformState2 nextState = null;

        switch(id) {
            case STATE_IDLE: 
                nextState = idleState; 
                break;

            case STATE_FLEE:
                nextState = fleeState; 
                break;

            case STATE_ATTACK: 
                nextState = attackState; 
                break;

            case STATE_THREAT: 
                nextState = threatState; 
                break;

            case STATE_DEATH:
                nextState = deathState;
                break;
        }

        //error
        if(nextState == null) {
            Debug.Log("lf agent setting state to null!");
            Debug.Break();
        }

        //swap
        currentState = nextState;
        // StartState only flags the new state; its InitState runs on that state's first
        // UpdateState.
        currentState.StartState();

    }

    public virtual bool IsValidPos(RaycastHit hit) {
        return SurfaceUtil.IsValidPos(hit, preferredSurface, 40);
    }

    /// <summary>
    /// Turns toward the target on the horizontal plane, closing Time.deltaTime*4 of the remaining
    /// angle per call, about 6.7% per frame at 60 fps.
    /// </summary>
    public void FaceTarget() {
        Vector3 lookDir = targetTF.position - transform.position;
        lookDir.y = 0.0f;
        lookDir.Normalize();
        Quaternion lookQuat = Quaternion.LookRotation(lookDir);
        Quaternion lerpRot = Quaternion.Lerp(transform.rotation, lookQuat, Time.deltaTime*4);
        transform.rotation = lerpRot;
    }

    /// <summary>
    /// Sets the cooldown and chase deadline, deals attackDamage with stun forced, and spawns the
    /// resistance's hit effect one unit above the target. When effects exist, there is a 40% chance
    /// of applying one, chosen uniformly.
    /// </summary>
    public virtual void DoAttack() {

        nextAttackTime = Time.time + attackDelay;
        targetStopTime = Time.time + chaseTime;

        Actor act = targetTF.GetComponent<Actor>();
        act.RemoveHealth(attackDamage, damageType, gameObject, true ); //force stun here

        //hit effect
        Actor.Resistance r = act.GetResistance(damageType);
        GameObject h = r.hitEffect;
        Instantiate(h, act.transform.position + Vector3.up, Quaternion.identity);

        //anim
        SetAnimTrigger("attack");

        //attack effect
        if(attackEffects.Length > 0 && Random.value < 0.4f) {
            int atInd = Random.Range(0, attackEffects.Length);
            AttackEffect ef = attackEffects[atInd];
            GameObject efObj = ef.effectObject;
            int duration = ef.duration;
            float amount = ef.amount;
            act.ApplyEffect(efObj, duration, amount);
        }
    }

    public virtual void DoThreat() {
        if(threatSounds.Length > 0) {
            audioSource.PlayOneShot( threatSounds[Random.Range(0, threatSounds.Length)] );
        }
    }

    public virtual void DoChase() {
        if(threatSounds.Length > 0) {
            audioSource.PlayOneShot( threatSounds[Random.Range(0, threatSounds.Length)] );
        }
    }

    public virtual void DoNotice() {
        if(noticeSounds.Length > 0) {
            audioSource.PlayOneShot( noticeSounds[Random.Range(0, noticeSounds.Length)] );
        }
    }

    /// <summary>
    /// Ignored once dead. Flee wins over attack when both damage flags are set, and damage without
    /// a cause changes no state.
    /// </summary>
    public override void RemoveHealth(float i, DamageType damType, GameObject cause, bool stopAction) {
        
        if(!alive) {
            return;
        }

        base.RemoveHealth(i, damType, cause, stopAction);

        //flee on damage if flagged
        if(scaredByDamage && cause != null) {
            SetTarget(cause.transform);
            SetState(STATE_FLEE);

        } else if(aggroByDamage && cause != null) {
            SetTarget(cause.transform);
            SetState(STATE_ATTACK);
        }
    }

    /// <summary>
    /// The alive guard makes a repeated call do nothing. The pickup component, if present, becomes
    /// interactable, and the body is removed 300 seconds later.
    /// </summary>
    public override void Die() {
        
        if(!alive) {
            return;
        }

        base.Die();

        //anim
        SetAnimTrigger("die");

        //pickup
        if(pui != null) {
            pui.SetInteractable(true);
        }

        SetState(STATE_DEATH);

        //destroy after long delay
        Destroy(gameObject, 300);
    }

    //component methods

    public void SetAnimTrigger(string name) {
        // The animator is optional, and both animation helpers do nothing without one.
        if(anim == null) {
            return;
        }
        anim.SetTrigger(name);
    }

    public void SetAnimBool(string name, bool b) {
        if(anim == null) {
            return;
        }
        anim.SetBool(name, b);
    }

    #endregion

}
