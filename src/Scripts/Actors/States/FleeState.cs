/*
 * Runs the flee behaviour. On entry it plays the notice sound, switches to run speed and picks a
 * ground point ten units away from the target. It repeats the pick every two seconds until
 * fleeTime has passed, then returns to idle.
 */
using UnityEngine;

public class FleeState2 : LifeformState2 {

    private float fleeStopTime;

    public FleeState2(LifeformAgent2 a) : base(a) {
    }

    protected override void InitState() {
        fleeStopTime = Time.time + agent.fleeTime;
        agent.DoNotice();

        agent.SetSpeed( agent.runSpeed );
        StartFleeMovement();
        interval = 2.0f;
    }

    public override void UpdateState() {
        base.UpdateState();
        if(Time.time > fleeStopTime) {
            agent.SetState(LifeformAgent2.STATE_IDLE);
        }
    }

    /// <summary>
    /// Restarts the agent if it was stopped and picks a fresh point, so the path keeps pointing
    /// away from a moving threat.
    /// </summary>
    protected override void IntervalUpdate() {
        if(agent.IsStopped()) {
            agent.Resume();
        }
        StartFleeMovement();
    }

    /// <summary>
    /// Fans out from the direction straight away from the threat, alternating sides. With a fresh
    /// integer offset r in [-10, 9] each try, the angles are r, -(20+r), 40+r, -(60+r) and so on.
    /// Each candidate lies 10 units out and is probed downward 30 units from 15 units above. It is
    /// used only when it lands on the Ground layer and passes the agent's IsValidPos.
    /// </summary>
    private void StartFleeMovement() {

        bool found = false;
        Vector3 threatDir = agent.tf.position-agent.GetTarget().position;
        threatDir.y = 0;
        int tries = 0;
        bool neg = false;
        int mult = 0;

        while(!found) {
           
            float range = Random.Range(-10, 10);

            //variables to help toggle between pos and neg angles
            float testAngle = mult+range;
            if(neg) {
                testAngle = -testAngle;
            }
            Vector3 awayDir = (Quaternion.Euler(0, testAngle, 0) * threatDir).normalized;

            Vector3 destPos = agent.tf.position + awayDir*10;
            Vector3 findPos = destPos;
            findPos.y += 15;

            //find hit on ground
            RaycastHit hit;
            bool didHit = Physics.Raycast(findPos, Vector3.down, out hit, 30, layerMask);
            if(didHit && hit.collider.gameObject.layer == groundLayerNum && agent.IsValidPos(hit)) {
                Debug.DrawLine(findPos, hit.point, Color.magenta, 2);

                //set dest
                agent.SetDestination(hit.point);
                found = true;
            } 

            // After 61 samples the search stops with a warning, and the next interval update tries
            // again.
            mult += 20;
            tries++;
            neg = !neg;
            //abort
            if(tries > 60) {
                Debug.DrawLine(agent.tf.position + Vector3.up*200, agent.tf.position, Color.red, 2);
                Debug.LogWarning("flee point search aborted at: "+agent.transform.position);
                return;
            }
        }
    }

}
