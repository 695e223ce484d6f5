/*
 * Base class for the agent's states. Each holds the agent, a raycast mask and the Ground layer
 * index, and uses a two-phase update: StartState sets a flag, the next UpdateState calls InitState
 * and returns, and later calls run IntervalUpdate at most once per interval seconds. It also
 * supplies the sight check for a visible enemy and the contact reaction that switches to flee or
 * threat.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class LifeformState2 {

    protected LifeformAgent2 agent;
    private float nextPathUpdate;
    protected LayerMask layerMask;
    /// <summary>
    /// Holds a layer index rather than a mask, because it is compared with GameObject.layer.
    /// </summary>
    protected LayerMask groundLayerNum;
    protected bool stateStarting;
    protected float interval = 0.5f;

    public LifeformState2(LifeformAgent2 a) {
        
        LayerMask lDef = 1 << LayerMask.NameToLayer("Default");
        LayerMask lGround = 1 << LayerMask.NameToLayer("Ground");
        LayerMask lActors = 1 << LayerMask.NameToLayer("Actors");
        LayerMask lwater = 1 << LayerMask.NameToLayer("Water");

        layerMask = lDef | lGround | lActors | lwater;
        groundLayerNum = LayerMask.NameToLayer("Ground");
        agent = a;
    }

    //lookup
    public Transform GetClosestThreat() {

        //check all objects in the lookup that are actors
        List<GameObject> objs = agent.lookup.GetObjectsInRadius();

        // Returns the first qualifying actor in lookup order, not the nearest. The actor must be
        // alive and in a faction other than NONE and the agent's own. It must be within
        // sightRange, and either the agent sees through objects or a 50-unit ray from one unit up
        // hits that object first.
        for(int i = 0; i < objs.Count; i++) {
            GameObject go = objs[i];
            Actor act = go.GetComponent<Actor>();

            //has to be a threat
            if(act != null && act.IsAlive() && act.faction != Actor.Faction.NONE && act.faction != agent.faction) {

                //check if enemy is in sight line
                Vector3 sp = agent.tf.position + Vector3.up*1; //eye level
                Vector3 tp = act.transform.position + Vector3.up*1; //target center
                Vector3 dir = tp - sp;

                RaycastHit hit;
                bool didHit = agent.sightThruObjects || (Physics.Raycast(sp, dir, out hit, 50, layerMask) && hit.collider.gameObject == go);

                if(didHit) {

                    //check range
                    float dist = (go.transform.position - agent.tf.position).magnitude;
                    float rangeMax = agent.sightRange;

                    if(dist < rangeMax) {
                        return act.transform;
                    }
                }
            }
        }

        //can't find any
        return null;
    }

    /// <summary>
    /// Returns true when a threat was found and a state change was requested; scaredByContact takes
    /// priority over aggroByContact.
    /// </summary>
    protected bool CheckThreat() {

        if(agent.scaredByContact || agent.aggroByContact) {
            Transform t = GetClosestThreat();
            if(t != null) {
                agent.SetTarget(t);

                //run or fight
                if(agent.scaredByContact) {
                    agent.SetState(LifeformAgent2.STATE_FLEE);

                } else if(agent.aggroByContact) {
                    agent.SetState(LifeformAgent2.STATE_THREAT);
                }
                return true;
            }
        }
        return false;
    }

    public virtual void StartState() {
        stateStarting = true;
    }

    /// <summary>
    /// The return means the first frame of a state never runs IntervalUpdate. nextPathUpdate
    /// persists across re-entries of the same state object, so on re-entry the first interval check
    /// can fire immediately.
    /// </summary>
    public virtual void UpdateState() {
        
        //init
        if(stateStarting) {
            InitState();
            stateStarting = false;
            return;
        }

        //path routine
        if(Time.time > nextPathUpdate) {
            nextPathUpdate = Time.time + interval;
            IntervalUpdate();
        }
    }

    protected virtual void InitState() {

    }

    protected virtual void IntervalUpdate() {
    
    }

}
