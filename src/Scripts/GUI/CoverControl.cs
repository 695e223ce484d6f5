using UnityEngine;
using UnityEngine.UI;

/*
 * Control to fade the tunnel vision image on/off with a given delay
 */
public class CoverControl : MonoBehaviour {
	
	private static CoverControl reference;

	//refs
	private RawImage coverImage;
	
	//state
	private bool fading;
	private float nextChangeTime;
	/// <summary>
	/// fadeMode 0 fades in, 1 holds for the delay, and 2 fades out.
	/// </summary>
	private int fadeMode;
	
	//settings
	private float delay;
	
	public static CoverControl GetRef() {
		if (reference == null) {
			reference = FindObjectOfType<CoverControl>();
		}
		return reference;
	}
	
	// Use this for initialization
	void Awake () {
		coverImage = transform.Find("TunnelVision").GetComponent<RawImage>();
		coverImage.enabled = false;
	}
	
	public void StartCover(float duration) {
		fading = true;
		fadeMode = 0;
		delay = duration;
		
		coverImage.color = Color.clear;
		coverImage.enabled = true;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if (fading) {
			
			if (fadeMode == 0) {
				//color fade in
				Color c = coverImage.color;
				if (c.a < 0.99f) {
					float fromA = c.a;
					// Each frame closes a fraction of the remaining gap, about 3.3% at 60 fps.
					// Alpha only approaches 1, so the 0.99 threshold is what ends this phase.
					float toA = Mathf.Lerp(fromA, 1, Time.deltaTime*2);
					Color newC = c;
					newC.a = toA;
					coverImage.color = newC;
				} else {
					fadeMode = 1;
					// The hold timer starts only once the image is opaque, so the total time is
					// fade-in plus delay plus fade-out.
					nextChangeTime = Time.time+delay;
				}
				
			} else if (fadeMode == 1) {
				
				if (Time.time > nextChangeTime) {
					fadeMode = 2;
				}
				
			} else if (fadeMode == 2) {
				//color fade out
				Color c = coverImage.color;
				if (c.a > 0.01f) {
					float fromA = c.a;
					float toA = Mathf.Lerp(fromA, 0, Time.deltaTime*2);
					Color newC = c;
					newC.a = toA;
					coverImage.color = newC;
				} else {
					fading = false;
					coverImage.enabled = false;
				}
			}
			
		}
		
	}
	
}
