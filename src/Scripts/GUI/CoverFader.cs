using UnityEngine;
using UnityEngine.UI;

/*
 * Control to fade the coverImage texture out or in
 */
public class CoverFader : MonoBehaviour {
	
	private static CoverFader reference;

	//refs
	private RawImage fadeImage;

	//fade target color
	private Color fadeTarget;
	private float fadeStartTime;
	private float fadeSpeed = 0.8f;

	//states
	private bool fading = true;
	/// <summary>
	/// The object starts in fade-in mode with fadeTarget at its default transparent black. The
	/// cover therefore clears and disables itself even if FadeIn is never called.
	/// </summary>
	private bool fadeIn = true;
	
	/*
	 * Get ref to control
	 */
	public static CoverFader GetRef() {
		if (reference == null) {
			reference = FindObjectOfType<CoverFader>();
		}
		return reference;
	}
	
	// Use this for initialization
	void Awake () {
		fadeImage = transform.Find("Cover").GetComponent<RawImage>();
	}
	
	// Update is called once per frame
	void Update () {
		if (fading && Time.time >= fadeStartTime) {
			//lerp the color to the target
			fadeImage.color = Color.Lerp(fadeImage.color, fadeTarget, fadeSpeed * Time.deltaTime);
			//destination check
			if (fadeIn) {
				//color check
				if (fadeImage.color.a <= 0.01f) {
					fadeImage.color = Color.clear;
					fadeImage.enabled = false;
					fading = false;
				}
			} else if (!fadeIn) {
				//color check
				if (fadeImage.color.a >= 0.99f) {
					fadeImage.color = Color.black;
					fading = false;
					// SceneFader is notified only when the fade to black completes.
					SceneFader.GetRef().FadeOutFinished();
				}
			}
		}
	}
	
	/*
	 * Start a fade in
	 */
	public void FadeIn() {
		//set state
		fadeImage.color = Color.black;
		fadeImage.enabled = true;
		// The image stays fully black for 2 seconds before it starts clearing.
		fadeStartTime = Time.time+2;
		fadeIn = true;
		fading = true;
		fadeTarget = Color.clear;
	}
	
	/*
	 * Start a fade out
	 */
	public void FadeOut() {
		FadeOut(2);
	}
	
	/// <summary>
	/// The delay is in whole seconds before the fade to black begins.
	/// </summary>
	public void FadeOut(int delay) {
		fadeImage.color = Color.clear;
		fadeImage.enabled = true;
		fadeStartTime = Time.time+delay;
		fadeIn = false;
		fading = true;
		fadeTarget = Color.black;
		
	}
	
}
