/*
 * Makes the agent run at its target. InitState sets a chase deadline of chaseTime from now, sets
 * run speed and an interval of 0.5, and aims the path at once through IntervalUpdate, which points
 * the destination at the target's position. Each UpdateState drops back to idle when the target is
 * missing, dead or past the deadline. Otherwise, within actionDist, the agent stops, faces the
 * target and attacks once nextAttackTime has passed.
 */
using UnityEngine;

public class AttackState2 : LifeformState2 {

    public AttackState2(LifeformAgent2 a) : base(a) {
    }

    protected override void InitState() {
        agent.targetStopTime = Time.time + agent.chaseTime;
        agent.SetSpeed(agent.runSpeed);
        agent.Resume();
        agent.DoChase();
        interval = 0.5f;
        IntervalUpdate();
    }

    public override void UpdateState() {
        base.UpdateState();

        //give up if the target is gone, dead or out of reach for too long
        Transform t = agent.GetTarget();
        // A target whose object is inactive counts as gone, just like one that has no Actor.
        Actor target = (t != null && t.gameObject.activeInHierarchy) ? t.GetComponent<Actor>() : null;
        if(target == null || !target.IsAlive() || Time.time > agent.targetStopTime) {
            agent.SetState(LifeformAgent2.STATE_IDLE);
            return;
        }

        float dist = (t.position - agent.tf.position).magnitude;
        if(dist <= agent.actionDist) {
            agent.Stop();
            agent.FaceTarget();
            if(Time.time > agent.nextAttackTime) {
                agent.DoAttack();
            }
        } else if(agent.IsStopped()) {
            agent.Resume();
        }
    }

    protected override void IntervalUpdate() {
        //chase
        Transform t = agent.GetTarget();
        if(t != null) {
            agent.SetDestination(t.position);
        }
    }

}
