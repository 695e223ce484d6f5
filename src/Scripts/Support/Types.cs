/*
 * Declares small interfaces that components implement so others can call them for fuel, actor
 * death, stage setup, container checks and events, time warps, and saving and loading properties
 * as string-keyed dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ResUserFuelProvider {
	bool HasFuel();
	void UseFuel();
}

public interface ActorListener {
	void ActorDeath();
}

public interface StageListener {
	void SetupNewStage();
}

public interface ContainerChecker {
	bool CanAdd(GameObject newItemGO, int index);
}

public interface ContainerListener {
	void ContainerEvent(int type, int index);
}

public interface TimeWarper {
	void TimeWarp(int seconds);
}

public interface Saveable {
	Dictionary<string, object> GetSaveableProps();	
	void SetSavedProps(Dictionary<string, object> props);	
}
