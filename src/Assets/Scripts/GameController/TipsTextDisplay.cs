/*
 * Tips text display whose scene instance is looked up once and cached.
 */
using UnityEngine;

public class TipsTextDisplay : TextDisplay 
{

	private static TipsTextDisplay reference;
	
	public static TipsTextDisplay GetRef()
	{
		if (reference == null)
			reference = FindObjectOfType<TipsTextDisplay>();
		
		return reference;
	}
	
}
