/*
 * Receives animation events on a child object and forwards each to the parent PlayerControls;
 * eating and using both consume the selected item.
 */
using UnityEngine;

public class PlayerAnimCallback : MonoBehaviour {

	PlayerControls controls;

	// Use this for initialization
	void Awake () {
		controls = GetComponentInParent<PlayerControls>();
	}

	private void AnimAttackActive()
	{
		controls.ActivateAttack();
	}

	private void AnimThrow()
	{
		controls.ThrowItem();
	}

	private void AnimEat()
	{
		controls.ConsumeSelectedItem();
	}

	private void AnimUse()
	{
		controls.ConsumeSelectedItem();
	}
}
