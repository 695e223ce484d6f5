/*
 * Counts live objects per key against a fixed cap, so callers can ask whether another one may be
 * created. A single, lazily made instance holds a dictionary that maps each key to a two-element
 * array of cap and current count. Callers check CanSpawn and report objects with Add and Remove.
 * Add, Remove and CanSpawn log a warning for an unknown key and change nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectTracker
{

	public const string KEY_PLANTS = "PLANTS";
	public const string KEY_RAREPLANTS = "RAREPLANTS";
	public const string KEY_RES_STONE = "RES_STONE";
	public const string KEY_RES_IRON = "RES_IRON";
	public const string KEY_WORLDOBJECTS = "WORLDOBJECTS";

	/// <summary>
	/// Index 0 is the cap; index 1 is the current count.
	/// </summary>
	private Dictionary<string, int[]> counts = new Dictionary<string, int[]>();

	private static ObjectTracker reference;


	private ObjectTracker() 
	{ 
		Init();
	}

	private void Init()
	{
		// Clearing first is needed because Dictionary.Add throws on an existing key; it also
		// resets every count to zero on Reset.
		counts.Clear();
		counts.Add(KEY_PLANTS, new int[]{3200, 0});
		counts.Add(KEY_RAREPLANTS, new int[]{50, 0});
		counts.Add(KEY_RES_STONE, new int[]{40, 0});
		counts.Add(KEY_RES_IRON, new int[]{12, 0});
		counts.Add(KEY_WORLDOBJECTS, new int[]{20, 0}); //some cap for tracker

		counts.Add("Volcano", new int[]{3, 0});
		counts.Add("Shark", new int[]{20, 0});
		counts.Add("Crab", new int[]{10, 0});
		counts.Add("CrabBig", new int[]{5, 0});
		counts.Add("Dodo", new int[]{9, 0});
		counts.Add("DodoRaptor", new int[]{4, 0});
		counts.Add("Snake", new int[]{8, 0});
		counts.Add("SnakePoison", new int[]{6, 0});
		counts.Add("Ghost", new int[]{2, 0});

		counts.Add("AltarFire", new int[]{1, 0});
		counts.Add("AltarMoon", new int[]{1, 0});
		counts.Add("AltarJoker", new int[]{1, 0});
	}

	public static ObjectTracker GetRef ()
	{
		if (reference == null)
		{
			reference = new ObjectTracker();	
		}

		return reference;
	}

	public void Reset()
	{
		Init();
	}

	public void Add(string key)
	{
		if (!counts.ContainsKey(key))
		{
			Debug.LogWarning("Object tracking not active for key '" + key + "'");
			return;
		}

		int count = counts[key][1];
		counts[key][1] = count + 1;
	}

	public void Remove(string key)
	{
		if (!counts.ContainsKey(key))
		{
			Debug.LogWarning("Object tracking not active for key '" + key + "'");
			return;
		}

		int count = counts[key][1];
		counts[key][1] = count - 1;
	}

	public List<string> GetKeys()
	{
		return new List<string>(counts.Keys);
	}

	public int GetCount (string key)
	{
		if (!counts.ContainsKey(key))
			return 0;

		// An unknown key gives 0 here, while GetMaxCount on an unknown key throws
		// KeyNotFoundException.
		return counts[key][1];
	}

	public int GetMaxCount(string key)
	{
		return counts[key][0];
	}

	public bool CanSpawn(string key)
	{
		if (!counts.ContainsKey(key))
		{
			Debug.LogWarning("Object tracking not active for key '" + key + "'");
			return false;
		}

		// For example, Dodo has a cap of 9: after nine Adds this is false, and one Remove makes it
		// true again.
		if (GetCount(key) < GetMaxCount(key))
			return true;

		return false;
	}



}
