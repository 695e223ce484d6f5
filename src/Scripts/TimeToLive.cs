/*
 * Counts a lifetime down in seconds once started, six times faster in daytime when decayDaytime is
 * set; on expiry it spawns a destruction effect, drops any container contents and destroys its
 * object. The started flag and the remaining time are saved and restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeToLive : MonoBehaviour, Saveable
{
	public bool debugKill;
	GameObject fxPrefab;
	public int ttlMax;
	public bool startOnAwake = false;
	bool started;
	float ttl;
	public bool decayDaytime;


	void Awake ()
	{
		if (startOnAwake) {		
			StartTimer ();
		}

		// Fallback effect for when neither an Actor nor an Item on this object supplies one.
		fxPrefab = Resources.Load ("Prefabs/fxDE_generic") as GameObject;
	}

	public void StartTimer ()
	{		
		ttl = ttlMax;
		started = true;
	}

	public void StopTimer()
	{
		ttl = ttlMax;
		started = false;
	}

	public bool GetStarted ()
	{
		return started;
	}

	public float GetTTL ()
	{
		return ttl;
	}

	/// <summary>
	/// A lump decrease using the same daytime factor as Update, e.g. 100 in daytime removes 600.
	/// </summary>
	public void RemoveTTL (int rem)
	{
		if (World.GetRef ().Daytime () && decayDaytime) {
			rem *= 6;
		}
		ttl = ttl - rem;
	}
	void Update ()
	{
		if (started) {
			float decFactor = Time.deltaTime;
			if (World.GetRef ().Daytime () && decayDaytime) {
				decFactor *= 6;
			}
			ttl -= decFactor;
			// debugKill forces destruction on the next frame, but only once the timer has started.
			if (ttl <= 0 || debugKill) {
				GameObject sparkGo = null;
				Actor refActor = GetComponent<Actor> ();
				Item refItem = GetComponent<Item> ();
				// Effect order: the Actor's first destroyFX, then the Item's destroyEffect, then
				// the generic prefab.
				if (refActor != null && refActor.destroyFX.Count>0) {
					sparkGo = refActor.destroyFX[0];
				} else if (refItem != null) {
					sparkGo = refItem.destroyEffect;
				}
				if (sparkGo == null) {
					sparkGo = fxPrefab;
				}

				Instantiate (sparkGo, transform.position, Quaternion.identity);

				Container cont = GetComponent<Container> ();
				if (cont != null) {
					cont.DropContents ();
				}

				Destroy (gameObject);

				
			}
		}		
	}

	#region Saveable implementation

	public virtual Dictionary<string, object> GetSaveableProps ()
	{
		Dictionary<string, object> props = new Dictionary<string, object>();

		props.Add ("ttlstarted", GetStarted ());
		props.Add ("ttl", GetTTL ());
		return props;
	}

	public virtual void SetSavedProps (Dictionary<string, object> props)
	{
		bool ts = (bool)props ["ttlstarted"];

		float ttlval = (float)props ["ttl"];

		// Restoring started as true resumes the countdown from the saved ttl instead of resetting
		// to ttlMax.
		started = ts;
		ttl = ttlval;
	}

	#endregion
}
