using UnityEngine;
using UnityEngine.UI;

/*
 * Flashes the red damage image on the HUD when the player is hurt.
 * Priority damage (fire, hunger, poison, bleeding) comes without a camera shake, so it flashes stronger.
 */
public class HealthFlash : MonoBehaviour {
	
	private static HealthFlash instance;

	//refs
	private RawImage flashImage;
	
	//state
	private bool fading;

	private const float flashAlpha = 0.4f;
	private const float priorityAlpha = 0.6f;

	public static HealthFlash GetInstance() {
		if (instance == null) {
			instance = FindObjectOfType<HealthFlash>();
		}
		return instance;
	}
	
	void Awake () {
		flashImage = GetComponent<RawImage>();
		flashImage.enabled = false;
	}
	
	public void Flash(bool priority) {
		Color c = Color.red;
		c.a = priority ? priorityAlpha : flashAlpha;

		//don't weaken a stronger flash that is still showing
		if (fading && flashImage.color.a > c.a) {
			return;
		}

		fading = true;
		flashImage.color = c;
		flashImage.enabled = true;
	}
	
	void Update () {
		if (fading) {
			Color c = flashImage.color;
			c.a = Mathf.Lerp(c.a, 0, Time.deltaTime * 3);
			flashImage.color = c;
			if (c.a < 0.01f) {
				fading = false;
				flashImage.enabled = false;
			}
		}
	}
	
}
