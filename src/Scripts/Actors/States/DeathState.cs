/*
 * On entering, clears the target, zeroes the speed and halts the nav agent.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathState : LifeformState2 {

    public DeathState(LifeformAgent2 a) : base(a) {
    }

    protected override void InitState() {
        agent.SetTarget( null );
        agent.SetSpeed( 0.0f );
        agent.Stop();
    }

}
