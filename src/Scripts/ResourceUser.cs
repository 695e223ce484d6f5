/*
 * Burns a resource store over time while active, refilling it from an optional fuel provider,
 * toggling an effect object and sounds, and sending start and end messages to registered listener
 * objects. Update drains one unit per second of active time and deactivates once the store is
 * empty and no fuel is left. Only the active flag and the remaining resources are saved and
 * restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceUser : MonoBehaviour, Saveable
{
	protected bool active;
	public GameObject effectObject;
	public bool fullOnStart;
	public bool rotateFX = true;
	public float maxResources = 250.0f;
	protected float resources;
	public Item resourceItem;
	/// <summary>
	/// Objects that receive ResourceUserStart and ResourceUserEnd through SendMessage; nothing here
	/// removes them.
	/// </summary>
	List<GameObject> listeners = new List<GameObject> ();
	public AudioClip activateSound;
	public AudioClip deactivateSound;
	AudioSource fireAudio;
	ResUserFuelProvider fuelProvider;


	void Awake ()
	{
		Init ();

		// Points the effect object straight up in world space, whatever this object's rotation is.
		if (rotateFX) {
			effectObject.transform.LookAt (effectObject.transform.position + Vector3.up);		
		}
	}

	protected virtual void Init ()
	{
		if (fullOnStart) {
			resources = maxResources;
		}
		fireAudio = gameObject.GetComponent<AudioSource> ();
	}

	public void SetFuelProvider (ResUserFuelProvider fp)
	{
		fuelProvider = fp;
	}

	void Update ()
	{
		if (active) {
			// Refuelling comes before the empty check, so a provider item is consumed only once
			// the store is below one unit, and it restores the store to maxResources.
			if (resources<1.0f && fuelProvider != null && fuelProvider.HasFuel()) {
				fuelProvider.UseFuel ();
				resources = maxResources;
			}

			// With no fuel available, the clamp in UseResources brings the store to zero and the
			// next frame deactivates.
			if (resources <= 0) {
				Deactivate ();
				return;
			}
			UseResources (Time.deltaTime);
		}
	}

	public void AddListener (GameObject go)
	{
		listeners.Add (go);
	}

	public float GetResources ()
	{
		return resources;
	}

	public void SetResources (float r)
	{
		resources = r;
	}

	/// <summary>
	/// Activation is refused when already active, or when the store is empty and no provider has
	/// fuel; a provider with fuel allows starting from zero because Update refuels on the next
	/// frame.
	/// </summary>
	public virtual void Activate ()
	{		
		if (active) {
			return;
		}
		if ((fuelProvider == null || !fuelProvider.HasFuel ()) && resources <= 0) {
			return;
		}
		active = true;
		effectObject.SetActive (true);
		fireAudio.PlayOneShot (activateSound);

		FireEvent (true);
	}

	/// <summary>
	/// There is no active check here, so every call plays the sound and sends ResourceUserEnd.
	/// </summary>
	public virtual void Deactivate ()
	{
		active = false;
		effectObject.SetActive (false);
		fireAudio.PlayOneShot (deactivateSound);

		FireEvent (false);
	}

	public bool IsActive ()
	{
		return active;
	}

	protected void UseResources (float amount)
	{
		resources -= amount;
		// The clamp keeps resources within 0 to maxResources.
		resources = Mathf.Clamp (resources, 0.0f, maxResources);
	}

	void FireEvent (bool start)
	{
		for (int i = 0; i < listeners.Count; i++) {
			GameObject go = listeners [i];
			if (start) {
				// DontRequireReceiver lets a listener lack the handler without Unity reporting an
				// error.
				go.SendMessage ("ResourceUserStart",SendMessageOptions.DontRequireReceiver);
			} else {
				go.SendMessage ("ResourceUserEnd",SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public bool IsResource (Item it)
	{
		// Items match by itemName, not by reference.
		if (resourceItem.itemName == it.itemName) {
			return true;
		}
		return false;
	}

	#region Saveable implementation

	public Dictionary<string, object> GetSaveableProps ()
	{
		Dictionary<string, object> props = new Dictionary<string, object> ();

		props.Add ("active", IsActive ());
		props.Add ("resources", GetResources ());
		return props;
	}

	public void SetSavedProps (Dictionary<string, object> props)
	{
		// Resources are restored before Activate so that its empty check sees the saved amount;
		// the casts expect the types written by GetSaveableProps.
		float res = (float)props ["resources"];
		SetResources (res);
		bool act = (bool)props ["active"];
		if (act) {
			Activate ();
		}

	}


	#endregion
}
