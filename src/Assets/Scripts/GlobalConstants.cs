/*
 * Compile-time switches and limits: a demo-build flag, two day counts and a set of DEBUG_ flags,
 * all false here. Because they are const, their values are baked into each use at compile time, so
 * changing one needs a rebuild.
 */
using UnityEngine;

public class GlobalConstants
{
	public const bool DEMO_BUILD = false;

	public const int MIN_DAYS_RESCUE = 4;
	public const int MAX_DAYS_DEMO = 3;

	public const bool DEBUG_SHOWTRACKER = false;

	public const bool DEBUG_FPS 	= false;
	public const bool DEBUG_CAMERA	= false;
	public const bool DEBUG_GODMODE	= false;
	public const bool DEBUG_NOSTARTCUTSCENE = false;
	public const bool DEBUG_STARTITEMS	= false;
	public const bool DEBUG_CRAFTING	= false;
	public const bool DEBUG_BUILDING_MATERIALS	= false;
	public const bool DEBUG_WEATHER_CLEAR	= false;
	public const bool DEBUG_WEATHER_STORM	= false;

	public const bool DEBUG_VEHICLES	= false;
	public const bool DEBUG_AI 	= false;

	public const bool DEBUG_NOPLANTS	= false;
	public const bool DEBUG_NOFOLIAGE	= false;
	public const bool DEBUG_NOSHARKS	= false;
	public const bool DEBUG_NOANIMALS	= false;
	public const bool DEBUG_NOWORLDOBJECTS = false;

	public const bool DEBUG_NOHINTS		= false;
}
