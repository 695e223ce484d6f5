using UnityEngine;

//the scene's directional light: shines from the sun, bright by day, dim at night
public class GlobalLight : MonoBehaviour {

	public float dayIntensity = 1.0f;
	public float nightIntensity = 0.1f;

	Light globalLight;
	Transform sun;

	void Awake() {
		globalLight = GetComponent<Light>();
	}

	void Start() {
		sun = World.GetRef().GetSunParent().Find("Sun");
	}

	void Update() {
		Vector3 sunDir = (sun.position - World.GetRef().transform.position).normalized;
		transform.rotation = Quaternion.LookRotation(-sunDir);
		globalLight.intensity = Mathf.Lerp(nightIntensity, dayIntensity, Mathf.Clamp01(sunDir.y * 3));
	}
}
