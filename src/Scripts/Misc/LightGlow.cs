/*
 * Pulses a Light between zero and its starting intensity times baseIntensity, following a sine of
 * Time.time.
 */
using UnityEngine;

public class LightGlow : MonoBehaviour
{
    public float intensity;

    private Light glowLight;
    private float baseIntensity = 1f;

	// Use this for initialization
	private void Awake ()
    {
        glowLight = GetComponent<Light>();
        intensity = glowLight.intensity;
    }

    public void SetBaseIntensity(float i)
    {
        baseIntensity = i;
    }
	
	// Update is called once per frame
	private void Update ()
    {
        // With intensity 2 and base 1, a sine of 1 gives 2, 0 gives 1 and -1 gives 0, over a cycle
        // of about 6.3 seconds.
        glowLight.intensity = ((0.5f * intensity) + (Mathf.Sin(Time.time) * (0.5f * intensity))) * baseIntensity;
	}
}
