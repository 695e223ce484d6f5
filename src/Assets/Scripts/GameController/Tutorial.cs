/*
 * After 40 seconds of game time, queues every tip text, then destroys itself.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour 
{

	public string[] texts;

	void Update ()
	{
		if (Time.time < 40)
			return;

		for (int i = 0; i < texts.Length; i++) 
		{
			TipsTextDisplay.GetRef().DisplayText(texts[i]);
		}

		Destroy(gameObject);
	}
}
