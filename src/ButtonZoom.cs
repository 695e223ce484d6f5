/*
 * Scales a UI element up to 1.2 times its starting x scale while MouseEnter is in effect, and back
 * after MouseExit. Update eases toward the target with unscaled time, so the motion still runs
 * when the time scale is zero.
 */
using UnityEngine;

public class ButtonZoom : MonoBehaviour
{
    private bool active;
    private float defaultScale;
    private float maxScale;

    void Awake()
    {
        // Only the x component is read, and both targets apply it to all three axes.
        defaultScale = base.transform.localScale.x;
        this.maxScale = defaultScale * 1.2f;
    }

    public void MouseEnter()
    {
        this.active = true;
    }

    public void MouseExit()
    {
        this.active = false;
    }

	void Update () {
        Vector3 curScale = base.transform.localScale;
        if (this.active)
        {
            curScale = Vector3.Lerp(base.transform.localScale, Vector3.one * this.maxScale, Time.unscaledDeltaTime * 4);
        }
        else
        {
            curScale = Vector3.Lerp(base.transform.localScale, Vector3.one * this.defaultScale, Time.unscaledDeltaTime * 4);
        }
        base.transform.localScale = curScale;
	}
}
