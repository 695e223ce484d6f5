/*
 * Shows the health bar and screen name of the last Actor passed to ShowInfo, and hides itself four
 * seconds later or once the target is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetInfo : MonoBehaviour {
	
	
	Slider targetHealthSlider;
	Text targetDesc;

	Actor target;

	float hideTime;

	private static TargetInfo reference;
	
	public static TargetInfo GetRef()
	{
		if (reference == null)
			reference = FindObjectOfType<TargetInfo>();
		
		return reference;
	}

	void Awake ()
	{
		reference = this;

		targetHealthSlider = GetComponentInChildren<Slider>();
		targetDesc = GetComponentInChildren<Text>();

		// While the object is inactive Update does not run, so the panel stays hidden until
		// ShowInfo activates it.
		gameObject.SetActive(false);
	}

	public void ShowInfo (Actor a)
	{
		target = a;

		hideTime = Time.time + 4;

		gameObject.SetActive(true);
	}

	void Update()
	{
		if (Time.time > hideTime || target == null)
		{
			gameObject.SetActive(false);
		}
		else
		{
			targetHealthSlider.maxValue = target.maxHealth;
			targetHealthSlider.value = target.GetHealth();
			targetDesc.text = target.actorScreenName;
		}
	}
}
