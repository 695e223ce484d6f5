/*
 * Turns a swung or thrown weapon into a hit detector: ActivateTracer enables the weaponColl child,
 * and the first solid trigger contact damages any Actor it belongs to, applies the configured hit
 * effects and a resistance-based hit effect, then ends tracing and wears down the weapon item.
 * Thrown weapons set to fly straight are aligned to the throw direction and keep turning toward
 * their velocity while active.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WeaponTracer : MonoBehaviour
{

	GameObject coll;
	public bool canThrow;
	bool throwing;
	Rigidbody rgb;
	public bool flyStraight;
	Transform hitFXPos;
	public Actor.DamageType damageType;

	GameObject attacker;
	Item item;

	public int damage;
	public int damageThrown;
	public float weaponDecay = 0.5f;

	[Serializable]
	public struct HitEffect
	{
		public GameObject hitEffect;
		public float amount;
		public int duration;
	}


	/// <summary>
	/// Every entry is applied with its own duration and amount on each Actor hit.
	/// </summary>
	public List<HitEffect> hitEffects;			

	void Awake ()
	{
		Init ();
	}

	protected void Init ()
	{
		item = GetComponent<Item> ();
		hitFXPos = transform.Find ("HitFXPos").transform;
		rgb = GetComponent<Rigidbody> ();
		coll = transform.Find ("weaponColl").gameObject;
		coll.SetActive (false);
	}



	public void ActivateTracer (GameObject owner, bool thrown, Transform dir)
	{
		coll.SetActive (true);
		attacker = owner;

		throwing = thrown;

		if (thrown && flyStraight) {

			transform.rotation = dir.rotation;
			// A 90 degree turn about local X makes the weapon's up axis, which Update steers along
			// velocity, point along the throw direction's forward.
			Vector3 rotVec = new Vector3 (90, 0, 0);
			transform.Rotate (rotVec);
		}

	}

	public void DeactivateTracer ()
	{
		coll.SetActive (false);
		throwing = false;
	}

	void Update ()
	{
		if (!coll.activeSelf || !flyStraight) {
			return;
		}
		// The factor 5 * deltaTime moves up about 8% of the way to the velocity direction per
		// frame at 60 fps.
		transform.up = Vector3.Lerp(transform.up,rgb.velocity.normalized,Time.deltaTime*5.0f);
	}

	void OnTriggerEnter (Collider other)
	{

		// Contacts are ignored while tracing is off and for objects named BoundingBox.
		if (!coll.activeSelf || other.name.Equals ("BoundingBox")) {
			return;
		}

		GameObject hitGO = other.gameObject;

		string tag = other.gameObject.tag;

		// Other triggers and the player never count as hits.
		if (other.isTrigger || tag.Equals("Player")) {
			return;
		}

		// The ground halves a thrown weapon's speed and ends tracing; a swung weapon ignores the
		// ground and keeps tracing.
		if (tag.Equals ("Ground")) {
			if (throwing) {
				rgb.velocity = rgb.velocity/2;
				DeactivateTracer ();		
			}
			return;
		}


		// A hit counts as an Actor hit if the Actor sits on the struck object or any of its
		// parents.
		if (hitGO.GetComponentInParent<Actor> () != null) {

			float dmg = throwing ? damageThrown : damage;

			PlayerActor attackerActor = attacker.GetComponent<PlayerActor> ();
			if (attackerActor != null) {
				float atPower = attackerActor.GetATPower ();
				// AT power works as a percentage: damage 20 at power 150 deals 30; attackers
				// without a PlayerActor deal the base value.
				dmg *= atPower / 100;
			}


			Actor hitActor = hitGO.GetComponentInParent<Actor> ();
			hitActor.RemoveHealth (dmg, damageType, attacker, true);

			for (int i = 0; i < hitEffects.Count; i++) {
				HitEffect effect = hitEffects [i];
				hitActor.ApplyEffect (effect.hitEffect, effect.duration, effect.amount);
			}
			Actor.Resistance refRes = hitActor.GetResistance (damageType);
			GameObject hitEffectPrefab = refRes.hitEffect;
			Instantiate (hitEffectPrefab, hitFXPos.position, Quaternion.identity);



		}
		// Any other solid contact, whether or not it hit an Actor, ends the swing or throw and
		// costs weaponDecay item health; for a held weapon the parent Inventory's active slot is
		// refreshed first.
		if (!throwing) {
			GetComponentInParent<Inventory> ().UpdateActiveSlot ();
		}
		DeactivateTracer ();
		item.RemoveHealth (weaponDecay);

	}

}
