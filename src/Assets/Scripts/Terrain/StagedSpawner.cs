/*
 * Extends Spawner so the spawn list grows with game progress. The stage is the number of days
 * passed, and every stage list whose minimum has been reached is appended to the base list. The
 * list is rebuilt in Init and on each stage change. GetSpawnObject then favors the least-filled
 * tracked kind.
 */
using System.Collections.Generic;
using UnityEngine;

public class StagedSpawner : Spawner, StageListener
{
    protected int currentStage;

    [System.Serializable]
    public struct SpawnList
    {
        public int minStage;
        public List<GameObject> list;
    }

    public List<SpawnList> stageObjectLists;

    protected override void Init()
    {
        base.Init();

        SetupStage();

        //registration
        GameController.GetRef().RegisterStageListener(this);
    }

    private void OnDisable()
    {
        if (GameController.EXITING)
        {
            return;
        }

        GameController.GetRef().UnregisterStageListener(this);
    }

    public void SetupStage()
    {
        // Without a game state the stage is 0, so only lists with minStage 0 or below apply.
        int days = 0;
        GameState state = GameController.GetRef().GetGameState();
        if (state != null)
        {
            days = state.daysPassed;
        }
        List<GameObject> newList = new List<GameObject>(spawnObjectsBase);

        currentStage = days;
        newList.AddRange(GetStageObjects(currentStage));
        spawnObjects = newList;
    }

    public virtual void SetupNewStage()
    {
        SetupStage();
    }

    protected virtual List<GameObject> GetStageObjects(int stage)
    {
        List<GameObject> newList = new List<GameObject>();
        for (int i = 0; i < stageObjectLists.Count; i++)
        {
            SpawnList list = stageObjectLists[i];
            // Example: on day 3, lists with minStage 0 and 2 are added, and one with minStage 5 is
            // not.
            if (list.minStage <= stage)
            {
                newList.AddRange(list.list);
            }
        }
        return newList;
    }

    protected GameObject GetSpawnObject(List<GameObject> objects)
    {
        ObjectTracker tracker = ObjectTracker.GetRef();

        // Fill is count divided by max. Starting at 1 means kinds at or over capacity are never
        // chosen here, and if all are, index 0 is used. With fills 0.2 and 0.1, index 1 wins; ties
        // keep the earlier entry.
        float minFill = 1f;
        int minFillIndex = 0;
        for (int i = 0; i < objects.Count; i++)
        {
            GameObject obj = objects[i];
            TrackingObject trackObj = obj.GetComponent<TrackingObject>();
            string trackName = trackObj.GetTrackingName();

            float fill = (float)tracker.GetCount(trackName) / (float)tracker.GetMaxCount(trackName);
            if (fill < minFill)
            {
                minFill = fill;
                minFillIndex = i;
            }
        }

        int rng = minFillIndex;
        // About one pick in five ignores fill and takes any entry at random.
        if (Random.value > 0.8f)
        {
            rng = Random.Range(0, objects.Count);
        }

        return objects[rng];
    }
}
