/*
 * Turns hard collisions on the player into generic damage: when the relative impact speed exceeds
 * 20, it removes health from the sibling PlayerActor and spawns that actor's generic-resistance
 * hit effect 1.5 units above its position.
 */
using UnityEngine;

public class FallDamage : MonoBehaviour
{

	PlayerActor playerActor;


	void Awake ()
	{
		playerActor = GetComponent<PlayerActor> ();
	}

	void OnCollisionEnter (Collision coll)
	{
		Vector3 collForce = coll.relativeVelocity;

		// The threshold is on the speed difference between the two bodies at contact.
		if (collForce.magnitude > 20.0f) {
			Debug.Log ("player fall damage! collider: " + coll.gameObject);

			// Damage grows linearly with speed: at 25 it is (50 - 20) / 10 * 40 = 120, and just
			// above 20 it is about 80.
			float dam = ((collForce.magnitude * 2 - 20.0f)) / 10.0f * 40;


			playerActor.RemoveHealth (dam, Actor.DamageType.GENERIC, null, true);
			Actor.Resistance refRes = playerActor.GetResistance (Actor.DamageType.GENERIC);
			GameObject hitEffectPrefab = refRes.hitEffect;
			Instantiate (hitEffectPrefab, playerActor.transform.position + Vector3.up * 1.5f, Quaternion.identity);
		}
	}



}
