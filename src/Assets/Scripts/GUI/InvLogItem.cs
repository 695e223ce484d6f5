/*
 * Shows one log line in white, holds it for showTime seconds, then fades its alpha by fadeSpeed
 * per second and destroys the object once it is invisible.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvLogItem : MonoBehaviour
{
    private Text text;
    private float fadeStart;

    private const float showTime = 3f;
    private const float fadeSpeed = 2f;

    void Awake()
    {
        text = GetComponentInChildren<Text>();
        fadeStart = Time.time + showTime;
    }

    public void SetText(string txt)
    {
        text.text = txt;
        text.color = Color.white;
        // New text restarts the hold, so a line that gets reused stays fully visible again.
        fadeStart = Time.time + showTime;
    }

    void Update()
    {
        if(Time.time < fadeStart)
        {
            return;
        }

        Color c = text.color;
        c.a -= fadeSpeed * Time.deltaTime;
        text.color = c;
        if(c.a <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
