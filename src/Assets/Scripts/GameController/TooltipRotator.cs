/*
 * Keeps a tooltip at its parent's position plus a world-space offset, turned so its forward axis
 * points away from the main camera.
 */
using UnityEngine;

public class TooltipRotator : MonoBehaviour
{

	Transform cam;
	Vector3 offset;

	void Awake ()
	{
		Init();
	}

	void Init()
	{
		GameObject camObj = GameObject.FindGameObjectWithTag("MainCamera");
		if (camObj != null)
		{
			cam = camObj.transform;
		}
	}

	public void UpdateOffset()
	{
		offset = transform.localPosition;
	}
	
	void Update ()
	{
		DoUpdate();
	}

	public void DoUpdate()
	{
		if (cam == null)
			Init();

		if (cam == null)
			return;

		Vector3 camDir = transform.position - cam.position;

		transform.rotation = Quaternion.LookRotation(camDir);
		// The offset is zero until UpdateOffset copies the local position.
		transform.position = transform.parent.position + offset;
	}
}
