/*
 * Status-message text display with a lazily found, cached scene instance.
 */
using UnityEngine;

public class StatusTextDisplay : TextDisplay 
{

	private static StatusTextDisplay reference;

	public static StatusTextDisplay GetRef()
	{
		if (reference == null)
			reference = FindObjectOfType<StatusTextDisplay>();

		return reference;
	}

}
