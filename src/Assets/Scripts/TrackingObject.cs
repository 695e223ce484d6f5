using UnityEngine;

/*
 * Counts its object in the ObjectTracker while it exists, so the spawners can cap each kind
 */
public class TrackingObject : MonoBehaviour
{
	public string trackingName;

	private bool tracked;

	void Awake()
	{
		ObjectTracker.GetRef().Add(trackingName);
		tracked = true;
	}

	void OnDestroy()
	{
		if (tracked)
		{
			ObjectTracker.GetRef().Remove(trackingName);
			tracked = false;
		}
	}

	public string GetTrackingName()
	{
		return trackingName;
	}
}
