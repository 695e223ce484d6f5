using UnityEngine;

/*
 * The loading screen: its children are shown while a scene loads
 */
public class LoadingGUI : MonoBehaviour
{
	private static LoadingGUI reference;

	public static LoadingGUI GetRef()
	{
		if (reference == null)
			reference = FindObjectOfType<LoadingGUI>();

		return reference;
	}

	void Awake()
	{
		SetActive(false);
	}

	public void SetActive(bool active)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(active);
		}
	}
}
