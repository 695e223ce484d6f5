/*
 * Flashes the HUD status labels to signal changes. The Add/Remove methods and SetEnergyState set a
 * label green or red, and Update blends each label back toward its resting colour every frame:
 * white, or gray for fatigue. While the energy state is non-zero, Update re-flashes the matching
 * labels every fadeChangeDelay seconds. RemoveEnergy shares nextFadeChange with that pulse, so
 * both run on one timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusIndicator : MonoBehaviour
{


	Text healthText;
	Text energyText;
	Text waterText;
	Text fatigueText;

	/// <summary>
	/// Starts at 1, so a first SetEnergyState(1) does nothing.
	/// </summary>
	int energyState = 1;

	float nextFadeChange;
	float flashSpeed = 3f;
	float fadeChangeDelay = 1.5f;

	void Awake ()
	{
		healthText = transform.Find("LabelHealth").GetComponent<Text>();
		energyText = transform.Find("LabelFood").GetComponent<Text>();
		waterText = transform.Find("LabelWater").GetComponent<Text>();
		fatigueText = transform.Find("LabelFatigue").GetComponent<Text>();
	}

	public void AddEnergy()
	{
		energyText.color = Color.green;
	}

	public void AddWater()
	{
		waterText.color = Color.green;
	}

	public void RemoveEnergy()
	{
		if (Time.time > nextFadeChange)
		{
			nextFadeChange = Time.time + fadeChangeDelay;
			energyText.color = Color.red;
		}
	}

	public void AddFatigue()
	{
		fatigueText.color = Color.red;
	}

	public void SetEnergyState(int state)
	{
		// Repeating the current state returns early, so the pulse timer is not restarted.
		if (state == energyState)
		{
			return;
		}

		energyState = state;

		// A state of 0 only records the value: no flash is set, and Update stops pulsing.
		if (state > 0)
		{
			healthText.color = Color.green;
			nextFadeChange = Time.time + fadeChangeDelay;
		}
		else if (state < 0)
		{
			energyText.color = Color.red;
			healthText.color = Color.red;
			waterText.color = Color.red;

			nextFadeChange = Time.time + fadeChangeDelay;
		}
	}

	void Update()
	{
		if (energyState < 0)
		{
			if (Time.time > nextFadeChange)
			{
				nextFadeChange = Time.time + fadeChangeDelay;
				energyText.color = Color.red;
				healthText.color = Color.red;
				waterText.color = Color.red;
				
			}
		}
		else if (energyState > 0)
		{
			if (Time.time > nextFadeChange)
			{
				nextFadeChange = Time.time + fadeChangeDelay;
				healthText.color = Color.green;
			}
		}

		if (!energyText.color.Equals(Color.white))

		{
			// Moves deltaTime*3 of the remaining way each frame; at 60 fps that is 5% per frame,
			// so the colour nears white in about a second.
			Color colNow = Color.Lerp(energyText.color, Color.white, Time.deltaTime * flashSpeed);
			energyText.color = colNow;
		}

		if (!healthText.color.Equals(Color.white))
		{
			Color colNow = Color.Lerp(healthText.color, Color.white, Time.deltaTime * flashSpeed);
			healthText.color = colNow;
		}

		if (!waterText.color.Equals(Color.white))
		{
			Color colNow = Color.Lerp(waterText.color, Color.white, Time.deltaTime * flashSpeed);
			waterText.color = colNow;
		}

		if (!fatigueText.color.Equals(Color.gray))
		{
			Color colNow = Color.Lerp(fatigueText.color, Color.gray, Time.deltaTime * flashSpeed);
			fatigueText.color = colNow;
		}


	}
}
