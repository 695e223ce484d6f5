/*
 * Reports ground contact to the parent PlayerControls: a collider staying inside this trigger sets
 * grounded, and a collider leaving clears it.
 */
using UnityEngine;

public class GroundCheck : MonoBehaviour {

	private PlayerControls pControls;

	// Use this for initialization
	void Awake () {
		pControls = GetComponentInParent<PlayerControls>();
	}

    private void OnTriggerStay(Collider other)
    {
		pControls.SetGrounded(true);
    }

    private void OnTriggerExit(Collider other)
    {
		pControls.SetGrounded(false);
    }
}
