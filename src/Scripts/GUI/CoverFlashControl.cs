using UnityEngine;
using UnityEngine.UI;

/*
 * Control to fade the damage cover image when the player is damaged
 */
public class CoverFlashControl : MonoBehaviour {
	
	private static CoverFlashControl reference;

	//refs
	private RawImage coverImage;
	
	//state
	private bool fading;

	public static CoverFlashControl GetRef() {
		if (reference == null) {
			reference = FindObjectOfType<CoverFlashControl>();
		}
		return reference;
	}
	
	// Use this for initialization
	void Awake () {
		coverImage = transform.Find("TunnelVision").GetComponent<RawImage>();
		coverImage.enabled = false;
	}
	
	public void StartCover() {
		fading = true;
		
		// The image starts fully opaque; only its alpha is faded afterwards.
		coverImage.color = Color.black;
		coverImage.enabled = true;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if (fading) {
			
			Color c = coverImage.color;
			if (c.a > 0.01f) {
				float fromA = c.a;
				// Dividing by 3 removes about 0.56% of the remaining alpha per frame at 60 fps.
				// The image stays enabled once alpha reaches 0.01.
				float toA = Mathf.Lerp(fromA, 0, Time.deltaTime/3);
				Color newC = c;
				newC.a = toA;
				coverImage.color = newC;
			} else {
				fading = false;
			}
			
		}
		
	}
	
}
