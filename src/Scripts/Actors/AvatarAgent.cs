/*
 * Specialises the lifeform agent so that threatening or chasing the player also starts the cover
 * flash effect. Valid positions must be grass surfaces checked with 50, rather than the base
 * class's preferred surface and 40.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class AvatarAgent : LifeformAgent2 {

    private void Awake() {
        Init();
    }

    //attack target
    public override void DoThreat() {
        base.DoThreat();
        GameObject p = GameController.GetRef().GetPlayerRef();
        if (targetTF.gameObject == p) {
            CoverFlashControl.GetRef().StartCover();
        }
    }

    public override void DoChase() {
        base.DoChase();
        GameObject p = GameController.GetRef().GetPlayerRef();
        if (targetTF.gameObject == p) {
            CoverFlashControl.GetRef().StartCover();
        }
    }

    public override void Die() {
        base.Die();
    }

    public override bool IsValidPos(RaycastHit hit) {
        return SurfaceUtil.IsValidPos(hit, SurfaceUtil.SURFACE_GRASS, 50);
    }

}
