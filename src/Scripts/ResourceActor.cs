/*
 * Extends Actor for harvestable objects: it can spawn a one-time warning effect when health first
 * falls below half, and on death it destroys itself and scatters the configured drop items around
 * its position, parented under the dynamic object root.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceActor : Actor {

	public bool damageWarning;
	public GameObject warningEffectPrefab;

	private bool warned;

	void Awake ()
	{
		Init ();
	}

	protected override void Init ()
	{
		base.Init ();
	}
		


	/// <summary>
	/// Health is sampled before and after the base call, so the warning fires only on a real
	/// decrease that leaves health below maxHealth / 2; warned limits it to once per instance.
	/// </summary>
	public override void RemoveHealth (float rem, DamageType damType, GameObject cause, bool stopAction)
	{
		float oldHealth = health;
		base.RemoveHealth (rem, damType, cause, stopAction);

		float newHealth = health;

		if (damageWarning && !warned && newHealth<oldHealth && newHealth<maxHealth / 2) {
			Debug.Log ("dmg warning! healthld:" + oldHealth + " healthnew:" + newHealth);
			Instantiate (warningEffectPrefab, transform.position, Quaternion.identity);
			warned = true;
		}
	}

	public override void Die ()
	{		
		base.Die ();

		// Destroy takes effect at the end of the frame, so transform.position is still readable
		// for the drops below.
		Destroy (gameObject);

		for (int i = 0; i < dropInfos.Count; i++) {
			DropInfo dif = dropInfos [i];

			int count = dif.count;
			// The int overload of Random.Range excludes its upper bound, hence count + 1: minCount
			// 1 and count 3 gives 1, 2 or 3 drops.
			if (dif.randomCount) {
				count = Random.Range (dif.minCount, dif.count + 1);
			}

			for (int j = 0; j < count; j++) {
				// Each drop starts two units up plus a random offset inside a unit sphere, so
				// items do not spawn stacked.
				Vector3 dropPos = transform.position + Vector3.up * 2 + Random.insideUnitSphere;
				GameObject dropGO = GameObject.Instantiate (dif.itemObject, dropPos, Random.rotation);
				//move them to dynamic object list, so they will be active on bunker
				dropGO.transform.SetParent (GameController.GetDynamicObjectParentRef ());
			}


		}


	}
	[System.Serializable]
	public struct DropInfo
	{
		public GameObject itemObject;
		public int count;
		public int minCount;
		public bool randomCount;
	}

	public List<DropInfo> dropInfos;


}
