/*
 * Wanders the agent between random ground points near itself or near its current point of
 * interest. After each arrival it pauses for 3, 4 or 5 seconds. Every interval update checks for
 * threats, which can hand control to the flee or threat state.
 */
using UnityEngine;

public class IdleState2 : LifeformState2 {

    private bool pausing;
    private float resumeTime;

    public IdleState2(LifeformAgent2 a) : base(a) {}

    protected override void InitState() {
        agent.SetTarget(null);
        agent.SetSpeed(agent.walkSpeed);
        agent.Resume();
        StartIdleMovement();
    }

    public override void UpdateState() {
        base.UpdateState();

        if(!pausing) {
            //path completed
            if(agent.PathCompleted()) {
                agent.Stop();
                pausing = true;
                resumeTime = Time.time + Random.Range(3, 6);
            }

        } else {
            //resume
            if(Time.time > resumeTime) {
                pausing = false;
                agent.Resume();
                StartIdleMovement();
            }
        }
    }

    protected override void IntervalUpdate() {
        CheckThreat();
    }

    /// <summary>
    /// Searches a radius of at least 30, or the POI radius if larger, centred on the POI when one
    /// is set. If that fails it retries with double the radius. If both fail, the destination stays
    /// unchanged.
    /// </summary>
    private void StartIdleMovement() {

        //data
        int range = 30;
        Vector3 pos = agent.tf.position;
        AIPOI poi = agent.GetCurrentPOI();
        if(poi != null) {
            pos = poi.transform.position;
            if(range < poi.radius) {
                range = poi.radius;
            }            
        }

        //find spot
        RaycastHit hit;
        bool f = SurfaceUtil.FindRandomPos(pos, range, range, 50, layerMask, "Ground", agent.preferredSurface, 40, 0, 0, 100, out hit);
        if(!f) {
            f = SurfaceUtil.FindRandomPos(pos, range*2, range*2, 50, layerMask, "Ground", agent.preferredSurface, 40, 0, 0, 100, out hit);
        }

        if(f) {
            Debug.DrawLine(hit.point, hit.point + Vector3.up*50, Color.magenta, 2);
            agent.SetDestination(hit.point);
            agent.SetAnimBool("isWalking", true);
        } 
    }

}
