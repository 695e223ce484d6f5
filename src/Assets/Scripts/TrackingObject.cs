using UnityEngine;

/*
 * Counts its object in the ObjectTracker while it exists, so the spawners can cap each kind;
 * one made past its kind's cap is removed
 */
public class TrackingObject : MonoBehaviour
{
	public string trackingName;

	private bool tracked;

	void Awake()
	{
		//its kind is at the cap: not kept
		if (!ObjectTracker.GetRef().CanSpawn(trackingName))
		{
			Destroy(gameObject);
			return;
		}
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
