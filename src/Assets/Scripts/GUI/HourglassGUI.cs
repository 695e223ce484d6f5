/*
 * Shows an hourglass made of RawImages for a given number of seconds; any key press or the timeout
 * hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class HourglassGUI : MonoBehaviour
{
	private static HourglassGUI reference;
    private RawImage[] images;
    private float hideTime;

    public static HourglassGUI GetRef()
    {
        if(reference == null)
        {
            reference = FindObjectOfType<HourglassGUI>();
        }
        return reference;
    }

    void Awake()
    {
        images = transform.Find("Hourglass").GetComponentsInChildren<RawImage>();
    }

    void Update()
    {
        // && binds tighter than ||, so any key press hides at once, while the timeout only counts
        // when the first image is shown; at least one image must exist.
        if((Input.anyKeyDown || images[0].enabled && Time.time > hideTime))
        {
            HideGUI();
        }
    }

    public void HideGUI()
    {
        for(int i=0;i<images.Length;i++)
        {
            images[i].enabled = false;
        }
    }

    public void ShowGUI(int delay)
    {
		for(int i=0;i<images.Length;i++)
		{
			images[i].enabled = true;
		}
        // delay is in seconds, e.g. ShowGUI(3) at time 10 hides after time 13.
        hideTime = Time.time + delay;

    }
}
