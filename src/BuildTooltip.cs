/*
 * Singleton tooltip that shows a craft plan's description and its material list, or a locked
 * message when the plan is not in the game state's unlocked list. The text comes from
 * CraftPlanResource.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BuildTooltip : MonoBehaviour
{

    private static BuildTooltip reference;

    private Text ttext;

    void Awake()
    {
        this.ttext = base.transform.Find("TooltipPanel").Find("Text").GetComponent<Text>();
    }

    public static BuildTooltip GetRef()
    {
        if (reference == null)
        {
            reference = FindObjectOfType<BuildTooltip>();
        }
        return reference;
    }

    public void ShowTooltip(int type)
    {
        string toolTipText = "Not yet unlocked!";

        // unlockedPlans is an ArrayList, so Contains compares the boxed int against each element
        // with Equals.
        ArrayList unlocked = GameController.GetRef().GetGameState().unlockedPlans;
        if (!unlocked.Contains(type))
        {
            this.ttext.text = toolTipText;
            return;
        }

        toolTipText = CraftPlanResource.GetTooltip(type);

        string matText = string.Empty;
        string[] resNames = CraftPlanResource.GetResNames(type);
        int[] resNums = CraftPlanResource.GetResNums(type);
        
        // Iterates resNames, so resNums needs at least as many entries. Counts 3 with name Rope
        // give the line "3 * Rope".
        for (int i = 0; i < resNames.Length; i++)
        {
            matText += "\r\n" ;
            matText += resNums[i] + " * ";
            matText += resNames[i];
        }

        toolTipText += "\r\n\r\nRequirements:";

        toolTipText += matText;

        this.ttext.text = toolTipText;
    }

    public void HideTooltip()
    {
        this.ttext.text = string.Empty;
    }
}
