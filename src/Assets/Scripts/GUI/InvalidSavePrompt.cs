/*
 * Closes the invalid-save notice and brings back the main menu object assigned in the inspector.
 */
using UnityEngine;

public class InvalidSavePrompt : MonoBehaviour
{
	public GameObject mainMenu;

	public void Close()
	{
        gameObject.SetActive(false);
		mainMenu.SetActive(true);
	}
}
