/*
 * Static store of crafting plans, read once from the craftingplans text resource. Every public
 * accessor calls Initialize first, which parses name.attribute=value lines into per-id tables.
 * These hold names, material prefab types, material display names, material counts, tooltips and
 * prerequisite plan ids. UpdateAvailablePlans walks the plans in file order and offers each one
 * whose prerequisites have all been used to PlayerBuildControls. Lookups return null for unknown
 * ids, and GetId returns -1 for an unknown name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class CraftPlanResource
{
    private static bool initialized;

    /// <summary>
    /// Plan ids in the order their .id lines appear; UpdateAvailablePlans and GetId iterate in this
    /// order.
    /// </summary>
    private static List<int> idList;
    private static Dictionary<int,string> namesTable;
    private static Dictionary<int, string[]> resTypesTable;
    private static Dictionary<int, string[]> resNamesTable;
    private static Dictionary<int, int[]> resTable;
    private static Dictionary<int, string> tooltipTable;
    /// <summary>
    /// A plan with no prereq line is absent here, so UpdateAvailablePlans never adds it. An empty
    /// prereq value stores an empty array, which always passes.
    /// </summary>
    private static Dictionary<int, int[]> prereqTable;

    public static void UpdateAvailablePlans()
    {
        Initialize();

        //load saved plans
        ArrayList usedPlans = GameController.GetRef().GetGameState().usedPlans;

        // Only the first plan that AddPlan accepts gets true as its second argument; later calls
        // pass false.
        bool activatedPlan = false;

        for (int i = 0; i < idList.Count; i++)
        {
            int id = idList[i];

            int[] prereqs;
            bool hasPrereq;

            hasPrereq = prereqTable.TryGetValue(id, out prereqs);

            if (hasPrereq)
            {
                //check if has needed prereq plans to unlock recipe
                bool add = true;
                for (int j = 0; j < prereqs.Length; j++)
                {
                    // Every prerequisite must be in usedPlans. With prereqs 3;7 and only 3 used,
                    // the plan is left out.
                    if (!usedPlans.Contains(prereqs[j]))
                    {
                        add = false;
                    }
                }
                if (add)
                {
                    bool success = PlayerBuildControls.GetRef().AddPlan(id, !activatedPlan);
                    if (success)
                    {
                        activatedPlan = true;
                    }
                }
            }
        }
    }

    public static int GetId(string name)
    {
        Initialize();

        // Returns the first id, in file order, whose name matches exactly.
        for (int i = 0; i < namesTable.Count; i++)
        {
            int id = idList[i];

            if (namesTable[id].Equals(name))
            {
                return id;
            }
        }

        return -1;
    }

    public static string GetName(int id)
    {
        Initialize();

        string name = null;
        namesTable.TryGetValue(id, out name);
        return name;

    }

    public static string[] GetResTypes(int id)
    {
        Initialize();

        string[] resTypes = null;
        resTypesTable.TryGetValue(id, out resTypes);
        return resTypes;

    }

    public static string[] GetResNames(int id)
    {
        Initialize();

        string[] resNames = null;
        resNamesTable.TryGetValue(id, out resNames);
        return resNames;
    }

    public static int[] GetResNums(int id)
    {
        Initialize();

        int[] resNums = null;
        resTable.TryGetValue(id, out resNums);
        return resNums;
    }

    public static string GetTooltip(int id)
    {
        Initialize();

        string tt = null;
        tooltipTable.TryGetValue(id, out tt);
        return tt;
    }

    /// <summary>
    /// Runs once. The flag is set only after the whole file parses, so a parse exception leaves it
    /// false and the next accessor starts over with fresh tables.
    /// </summary>
    private static void Initialize()
    {
        if (initialized)
        {
            return;
        }

        idList = new List<int>();
        namesTable = new Dictionary<int,string>();
        resTypesTable = new Dictionary<int,string[]>();
        resNamesTable = new Dictionary<int,string[]>();
        resTable = new Dictionary<int,int[]>();
        tooltipTable = new Dictionary<int, string>();
        prereqTable = new Dictionary<int, int[]>();

        TextAsset txt = (TextAsset)Resources.Load("craftingplans", typeof(TextAsset));

        StringReader reader = new StringReader(txt.text);

        string line = reader.ReadLine();
        // Every attribute line is stored under the plan opened by the latest .id line; lines
        // before any .id land under -1.
        int curId = -1;
        while (line != null)
        {
            line = line.Trim();
            if (line.Length <= 0 || line.StartsWith("#"))
            {
                line = reader.ReadLine();
                continue;
            }

            // Only the first two parts of the split are used, so an = inside a value cuts the
            // value off.
            string[] parts = line.Split('=');

            string attr = parts[0];
            string valStr = parts[1];

            
            // Example: torch.id=12 names plan 12 torch and appends 12 to idList. A repeated id
            // overwrites the name but is appended again.
            if (attr.EndsWith(".id"))
            {
                string[] attrParts = attr.Split('.');
                string name = attrParts[0];
                curId = int.Parse(valStr);
                namesTable[curId] = name;
                idList.Add(curId);
            }
            else if (attr.EndsWith(".restypes"))
            {
                // Each material type names a prefab under Prefabs/Items. Its Item component
                // supplies the display name, preferring itemInvName and falling back to itemName.
                string[] restypesParts = valStr.Split(';');
                resTypesTable[curId] = restypesParts;
                
                string[] resnamesParts = new string[restypesParts.Length];
                for (int i = 0; i < restypesParts.Length; i++)
                {
                    string type = restypesParts[i];

                    GameObject go = (GameObject)Resources.Load("Prefabs/Items/" + type);
                    Item item = go.GetComponent<Item>();
                    if (item.itemInvName != null && !item.itemInvName.Equals(string.Empty))
                    {
                        resnamesParts[i] = item.itemInvName;
                    }
                    else
                    {
                        resnamesParts[i] = item.itemName;
                    }

                }
                resNamesTable[curId] = resnamesParts;
            }
            else if (attr.EndsWith(".res"))
            {
                // Counts line up by position with the restypes list, so res=2;5 means 2 of the
                // first material and 5 of the second.
                string[] resMaxStrs = valStr.Split(';');
                int[] resMax = new int[resMaxStrs.Length];
                for (int i = 0; i < resMaxStrs.Length; i++)
                {
                    resMax[i] = int.Parse(resMaxStrs[i]);
                }
                resTable[curId] = resMax;
            }
            else if (attr.EndsWith("tooltip"))
            {
                // <BR> markers in the file become line breaks.
                tooltipTable[curId] = valStr.Replace("<BR>", "\r\n");
            }
            else if (attr.EndsWith("prereq"))
            {
                if (valStr.Equals(string.Empty))
                {
                    prereqTable[curId] = new int[0];
                }
                else
                {
                    string[] preRs = valStr.Split(';');
                    int[] preqs = new int[preRs.Length];
                    for (int i = 0; i < preRs.Length; i++)
                    {
                        preqs[i] = int.Parse(preRs[i]);
                    }
                    prereqTable[curId] = preqs;
                }
            }
            
            line = reader.ReadLine();
        }

        reader.Close();

        initialized = true;
    }
}
