/*
 * Queues messages and shows them one at a time on a Text component: each fades in, holds for a
 * time based on its length, then fades out. Whether the Text is enabled marks the display as busy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TextDisplay : MonoBehaviour
{
	Text text;

	bool fadeIn = false;
	bool fadeOut = false;
	float fadeOutDelay = 0f;
	float fadeOutStart = 0f;

	float fadeSpeed = 2f;

	List<string> que = new List<string>();
	
	
	void Awake ()
	{
		text = gameObject.GetComponent<Text>();

		text.enabled = false;
	}

	public bool IsDisplayActive()
	{
		return fadeIn || fadeOut;
	}

	public void DisplayText(string s)
	{ 
		// A message that is already queued or already on screen is dropped; the on-screen check
		// compares against the converted line breaks.
		if (que.Contains(s) || (text.enabled && text.text.Equals(s.Replace("<BR>", "\r\n"))))
			return;

		
		que.Add(s);
	}
	
	void Update ()
	{
		DoUpdate();
	}

	protected void DoUpdate()
	{
		if (!text.enabled && que.Count > 0)
		{
			string s = que[0];
			text.enabled = true;
			text.text = s.Replace("<BR>", "\r\n");
			text.color = Color.clear;
			fadeIn = true;

			// Integer division: a 20-character message holds for 20/8 + 1 = 3 seconds.
			fadeOutDelay = s.Length / 8 + 1;

			que.RemoveAt(0);
		}
		else if (fadeIn)
		{
			text.color = Color.Lerp(text.color, Color.white, fadeSpeed * 2 * Time.deltaTime);
			if (text.color.a > 0.99)
			{
				text.color = Color.white;
				fadeIn = false;

				fadeOut = true;
				fadeOutStart = Time.time + fadeOutDelay;
			}
		}
		else if (fadeOut)
		{
			if (Time.time > fadeOutStart)
			{
				text.color = Color.Lerp(text.color, Color.clear, fadeSpeed * Time.deltaTime);
				if (text.color.a < 0.01)
				{
					text.enabled = false;
					fadeOut = false;
				}
			}
		}
	}

	
}
