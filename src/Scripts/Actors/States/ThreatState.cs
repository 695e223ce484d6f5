/*
 * Holds the agent in place facing its target and repeats the threat call every three seconds. It
 * escalates to attack once aggroDelay seconds pass or the threat comes within 4 units. If no
 * visible threat remains at an interval check, it returns to idle and heads for the target's last
 * seen position.
 */
using UnityEngine;

public class ThreatState2 : LifeformState2 {

    private float nextThreatTime;
    private float attackTime;
    private const int minAttackDist = 4;

    private Vector3 lastThreatPos;

    public ThreatState2(LifeformAgent2 a) : base(a) {
    }

    protected override void InitState() {

        agent.Stop();
        agent.DoThreat();
        nextThreatTime = Time.time + 3;
        attackTime = Time.time + agent.aggroDelay;

        agent.SetSpeed(agent.runSpeed);
        interval = 1.0f;
    }

    public override void UpdateState() {
        base.UpdateState();

        //look at target
        Vector3 targetDir = agent.GetTarget().position - agent.tf.position;
        targetDir.y = 0;
        Quaternion rot = Quaternion.LookRotation(targetDir);
        agent.tf.rotation = rot;

        //threaten
        if(Time.time > nextThreatTime) {
            nextThreatTime = Time.time + 3;
            agent.DoThreat();
        }

        //update pos
        lastThreatPos = agent.GetTarget().position;
    }

    /// <summary>
    /// lastThreatPos is refreshed every frame in UpdateState, so the fallback destination is where
    /// the target stood on the latest frame.
    /// </summary>
    protected override void IntervalUpdate() {
        
        //check if threat is gone
        Transform t = GetClosestThreat();
        if(t == null) {
            agent.SetState(LifeformAgent2.STATE_IDLE);

            Debug.DrawLine(lastThreatPos + Vector3.up*20, lastThreatPos, Color.yellow, 10);
            agent.SetDestination(lastThreatPos);
            return;
        }

        // The distance is measured to the closest visible threat, which may differ from the stored
        // target.
        float dist = (t.position-agent.tf.position).magnitude;

        if(t != null) {
            if(Time.time > attackTime || dist < minAttackDist) {
                agent.SetState(LifeformAgent2.STATE_ATTACK);
            }
        }
    }

}
