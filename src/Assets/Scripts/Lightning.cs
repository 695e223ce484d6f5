using UnityEngine;

public class Lightning : MonoBehaviour {

	public int damage = 20;
	public int fireDuration = 20;
	public int fireDamage = 2;
	public float lifeTime = 1.0f;

	GameObject fireEffect;

	void Awake() {
		fireEffect = (GameObject)Resources.Load("Prefabs/debuff_fire");
	}

	//the bolt goes down from where it is to the target: burns the actor hit and sets it on fire
	public void StrikeTarget(Transform target) {
		transform.LookAt(target.position);

		Actor a = target.GetComponentInParent<Actor>();
		if (a != null && a.IsAlive()) {
			a.RemoveHealth(damage, Actor.DamageType.FIRE, null, false);
			if (a.IsAlive() && a.GetComponentInChildren<FireEffect>() == null) {
				a.ApplyEffect(fireEffect, fireDuration, fireDamage);
			}
		}

		Destroy(gameObject, lifeTime);
	}
}
