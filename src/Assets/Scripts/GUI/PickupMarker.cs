/*
 * Floats a camera-facing marker sprite with a bobbing arrow above a target. It destroys itself
 * when the target is gone, inactive or parented under the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickupMarker : MonoBehaviour
{
	private Transform tf;
	private Transform cam;
	private Transform target;
    private Transform arrow;
	private Vector3 offset;
	private SpriteRenderer sprite;
    
    private float fadeInTime;

	void Awake()
	{
        Init();
	}

	private void Init()
    {
		tf = transform;

		GameObject camGO = GameObject.FindGameObjectWithTag("MainCamera");
		if(camGO != null) cam = camGO.transform;
        arrow = transform.Find("arrow");

		sprite = GetComponentInChildren<SpriteRenderer>();
		sprite.enabled = false;
	}

	public void SetTarget(Transform t, Vector3 off)
	{
		offset = off;
		target = t;

        // The sprite is enabled but fully transparent, and stays that way for 15 seconds before it
        // fades in.
        fadeInTime = Time.time + 15f;

        sprite.color = Color.clear;
		sprite.enabled = true;
	}

	void Update()
	{
        //precaution for editor
        if(cam == null) Init();
        if(cam == null) return;

        //delete if target is destroyed or picked up
		if(target == null || !target.gameObject.activeSelf || target.GetComponentInParent<PlayerActor>() != null)
		{
			Destroy(gameObject);
			return;
		}

        //fade in
        if(Time.time < fadeInTime)
        {
            // During the delay the marker is neither faded nor moved.
            return;
        }
        Color c = sprite.color;
        // Lerping by deltaTime closes a fraction of the remaining gap each frame, so the colour
        // nears white gradually rather than at a fixed time.
        c = Color.Lerp(c, Color.white, Time.deltaTime);
        sprite.color = c;

        //keep above target
		Vector3 pos = target.position + offset;
		tf.position = pos;

        //keep looking at camera
		Vector3 dir = tf.position - cam.position;
		// Forward points along the line from the camera to the marker, keeping the marker turned
		// toward the view.
		tf.rotation = Quaternion.LookRotation(dir);

        //make the arrow bob
        Vector3 arrowPos = arrow.localPosition;
        float sin = Mathf.Sin(Time.time * 2f);
        // The arrow bobs between y -10 and -8, with a period of about 3.14 seconds.
        arrowPos.y = -9f + sin;
        arrow.localPosition = arrowPos;
	}
}
