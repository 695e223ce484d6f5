/*
 * Shows a random gameplay hint whenever the inherited text display is idle. Hints start two
 * minutes into scaled game time, and the previous hint is never picked twice in a row.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintsGUI : TextDisplay
{
    private static string[] hints = {
        "Always try to stay well fed (green food bar), to restore health.",
        "When you run out of food or water, you will slowly start taking damage.",
        "Fires will extinguish when exposed to rain.",
        "Meat and some other edible items will not only provide food, but may also increase your stats permanently.",
        "To reduce fatigue, you must sleep in a shelter. The amout of fatigue removed is determined by how long you sleep, and the quality of the shelter.",
        "Fatigue will slowly build up over time, or when building things.",
        "A stroll on the beach may reward you with valuable flotsam.",
        "Always try to have bandages in your inventory, for when you run into less peaceful animals.",
        "Water catchers will only collect water during rain, and need to be out in the open",
        "Fruits will grow back over time, so you might want to leave certain plants alone",
        "Empty bottles can be filled with water. To do so, select the bottle in the quick bar, and use a filled water catcher with E.",
        "Leaving some supplies in crates might help other survivors that end up on the island...",
        "When you see a fruit on a plant, try punching it several times to get the fruit to fall down",
        "Wild animals can be scared off by fireplaces."
    };

    /// <summary>
    /// Starts at 0, so the first hint shown is never the first entry of the array.
    /// </summary>
    private int lastIndex = 0;


	void Update()
    {
        // Time.time is scaled, so time spent paused at time scale 0 does not count toward the
        // delay.
        if(Time.time < 120f) return; //2 minutes

        // Runs the base class update each frame before checking whether a new hint is needed.
        DoUpdate();

        if(!this.IsDisplayActive())
        {
            int index = -1;
            // Rerolls until the pick differs from the last one; Random.Range with ints excludes
            // the upper bound, so indexes stay within 0 to hints.Length-1.
            while(index == -1 || index == lastIndex)
            {
                index = UnityEngine.Random.Range(0, hints.Length);
            }
            DisplayText(hints[index]);
            lastIndex = index;
        }
    }
}
