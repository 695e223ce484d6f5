/*
 * An unfinished building that players fill with resources until it turns into its building prefab.
 * Awake looks up the craft plan by the prefab's name and makes a delivered-count array that lines
 * up with the plan's type, name and needed-count arrays. StartAction only checks for a tool and
 * one still-needed resource in hand, then shows an hourglass. FinishAction moves up to three
 * items, warps world time, and on completion spawns the effect and the building, marks the plan as
 * used and removes the site. Only the delivered counts are saved and restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstructionSite : Interactable, Saveable
{
    public GameObject buildingPrefab;
    private GameObject fxPrefab;

    private string[] resTypes;
    private string[] resNames;
    private int[] resNeeded;
    /// <summary>
    /// Delivered counts, indexed the same way as resTypes, resNames and resNeeded.
    /// </summary>
    private int[] resources;

    private int craftPlanID = -1;

    private AudioSource csAudio;
    public AudioClip buildSound;

    private TimeToLive ttl;

    void Awake()
    {
        Init();

        csAudio = GetComponent<AudioSource>();

        craftPlanID = CraftPlanResource.GetId(buildingPrefab.name);

        resTypes = CraftPlanResource.GetResTypes(craftPlanID);
        resNames = CraftPlanResource.GetResNames(craftPlanID);
        resNeeded = CraftPlanResource.GetResNums(craftPlanID);

        // Starts at all zeros. SetResources can later replace it with saved counts, which must
        // have the same length as resNeeded.
        resources = new int[resNeeded.Length];
        fxPrefab = (GameObject)Resources.Load("Prefabs/fx_buildingcomplete");

        ttl = GetComponent<TimeToLive>();
    }

    void Update()
    {
        UpdateGlow();
    }

    public int[] GetResources()
    {
        return resources;
    }

    public void SetResources(int[] res)
    {
        resources = res;
    }

    public override void DoHighlight(GameObject user)
    {
        base.DoHighlight(user);
        // Builds one line per requirement in the form name: delivered/needed, for example 2/5.
        string info = "Build\r\n";
        for(int i = 0; i < resNeeded.Length; i++)
        {
            info += resNames[i] + ": " + resources[i] + "/" + resNeeded[i] + "\r\n";
        }

        tooltipTextMesh.text = info;
    }

    public override bool StartAction(GameObject user)
    {
        bool canAdd = false;
        Inventory ci = user.GetComponent<Inventory>();
        bool hasTool = ci.HasTool();

        if (!hasTool)
        {
            InfoTextDisplay.GetRef().DisplayText("You need a Tool to build!");
            return false;
        }

        for (int i = 0; i < resNeeded.Length; i++)
        {
            string resName = resTypes[i];
            int resCount = ci.GetItemCount(resName);
            // The check resources[i] < resNeeded[i] skips requirements already met, so a user who
            // holds only surplus materials is refused.
            if (resCount > 0 && resources[i] < resNeeded[i])
            {
                canAdd = true;
                break;
            }
        }

        if(canAdd)
        {
            HourglassGUI.GetRef().ShowGUI(2);
        }

        return canAdd;
    }

    public override void FinishAction(GameObject user)
    {
        Inventory ci = user.GetComponent<Inventory>();
        int addCount = 0;

        // Three passes, each moving at most one item. The inner loop breaks after the first
        // requirement that still needs something the user has, so one material can take all three
        // passes. For example, needing 5 stone and holding 4 adds 3 stone.
        for (int run = 0; run < 3; run++)
        {
            for (int i = 0; i < resNeeded.Length; i++)
            {
                string resName = resTypes[i];
                int resCount = ci.GetItemCount(resName);

                if (resNeeded[i] > resources[i] && resCount > 0)
                {
                    ci.RemoveAndDestroyItems(resName, 1);
                    resources[i]++;
                    addCount++;
                    break;
                }
            }
        }

        if (addCount <= 0)
        {
            return;
        }

        csAudio.PlayOneShot(buildSound);
        // The warp scales with the items delivered: three items pass 45 to TimeWarpAsync.
        World.GetRef().StartCoroutine(World.GetRef().TimeWarpAsync(15 * addCount));
        
        bool isComplete = true;
        for (int i = 0; i < resNeeded.Length; i++)
        {
            if (resources[i] < resNeeded[i])
            {
                isComplete = false;
            }
        }

        // The timer restarts after every delivery that added something, not only on completion.
        if(ttl != null)
        {
            ttl.StartTimer();
        }

        if (isComplete)
        {
            Instantiate(fxPrefab, transform.position, transform.rotation);
            GameObject building = Instantiate(buildingPrefab, transform.position, transform.rotation);
            building.transform.SetParent(GameController.GetDynamicObjectParentRef());
            if (craftPlanID == -1)
            {
                Debug.LogError("Craft plan id für CS nicht gesetzt!");
            }
            PlayerBuildControls.GetRef().AddUsedPlan(craftPlanID);
       
            // DestroyImmediate removes the site within this call instead of at the end of the
            // frame.
            DestroyImmediate(gameObject);
        }
    }

    public Dictionary<string, object> GetSaveableProps()
    {
        Dictionary<string, object> res = new Dictionary<string, object>();
        res.Add("resources", GetResources());
        return res;
    }

    public void SetSavedProps(Dictionary<string, object> props)
    {
        // Expects an int array under "resources", matching what GetSaveableProps stores.
        SetResources((int[])props["resources"]);
    }
}
