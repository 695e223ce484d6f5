/*
 * Gives other code a cached, lazily found handle to the info text display in the scene; the
 * display behaviour comes from TextDisplay.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoTextDisplay : TextDisplay
{
    private static InfoTextDisplay reference;

    public static InfoTextDisplay GetRef()
    {
        if (reference == null)
        {
            reference = FindObjectOfType<InfoTextDisplay>();
        }
        return reference;
    }
}
