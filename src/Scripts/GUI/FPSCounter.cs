using UnityEngine;
using UnityEngine.UI;

/*
 * FPS counter display
 */
public class FPSCounter : MonoBehaviour {
	
    public float updateInterval = 0.5f;
 
    private float accum; // FPS accumulated over the interval
    private int frames; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
	
	private Text text;
	
	// Use this for initialization
	void Awake () {
		//not used
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		
		timeleft -= Time.deltaTime;
        // This adds the instantaneous rate scaled by timeScale; a 20 ms frame at timeScale 1 adds
        // 50.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;
        
        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 )
        {
            // display two fractional digits (f2 format)
            float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			text.text = format;
	
			// The next interval starts with the accumulators cleared.
			timeleft = updateInterval;
            accum = 0f;
            frames = 0;
        }
		
	}
}
