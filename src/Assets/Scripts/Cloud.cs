using UnityEngine;

public class Cloud : MonoBehaviour {

	public float maxDistance = 900;	//distance from the island center where clouds go away

	void Update() {
		Vector3 wind = WeatherController.GetRef().windDir;
		transform.position += wind * Time.deltaTime;

		//gone past the world, downwind
		Vector3 flatPos = transform.position;
		flatPos.y = 0;
		if (flatPos.magnitude > maxDistance && Vector3.Dot(flatPos, wind) > 0) {
			Destroy(gameObject);
		}
	}

	//rain clouds are three times as big
	public void SetTripleScale() {
		transform.localScale = transform.localScale * 3;
	}
}
