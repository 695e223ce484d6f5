/*
 * Runs the sleep dialog. ActivatePrompt pauses time, frees the cursor and remembers the
 * SaveInteractable, and the slider picks the hours. Confirm hands them to the SaveInteractable,
 * then DeactivatePrompt restores play.
 */
using UnityEngine;
using UnityEngine.UI;

public class SleepPrompt : MonoBehaviour
{
    private PlayerControls pControls;
    private GameObject promptGO;
    private Slider hourSlider;
    private Text hourText;

	private static SleepPrompt reference;

    private SaveInteractable currentSIA;

	public static SleepPrompt GetRef()
	{
		if(reference == null)
		{
			reference = FindObjectOfType<SleepPrompt>();
		}
		return reference;
	}

    void Awake()
    {
        pControls = FindObjectOfType<PlayerControls>();
        // The component stays disabled while the prompt is hidden, so the Escape check in Update
        // only runs while it is shown.
        this.enabled = false;

        promptGO = transform.Find("Prompt").gameObject;
		hourText = promptGO.transform.Find("Hours").GetComponent<Text>();
		hourSlider = promptGO.transform.Find("Slider").GetComponent<Slider>();
    }

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			DeactivatePrompt();
		}
	}

	public void ChangeValue()
	{
		// The label truncates, e.g. a slider value of 7.8 reads 7 hours, while Confirm passes the
		// raw float.
		int hours = (int)hourSlider.value;
		hourText.text = hours + " hours";
	}

	public bool IsActive()
	{
		return promptGO.activeSelf;
	}

    public void ActivatePrompt(SaveInteractable sia)
    {
        pControls.SetEnabled(false);
        PlayerControls.GetRef().SetCursorMode(true);
        promptGO.SetActive(true);
        currentSIA = sia;
        this.enabled = true;
        Time.timeScale = 0f;

		// Every opening starts the slider at 0.
		hourSlider.value = 0f;
    }

    public void DeactivatePrompt()
    {
        promptGO.SetActive(false);
        currentSIA = null;
        this.enabled = false;
        pControls.SetEnabled(true);
        PlayerControls.GetRef().SetCursorMode(false);
        Time.timeScale = 1f;
    }

    public void Confirm()
    {
        // Needs a prior ActivatePrompt; otherwise currentSIA is null.
        currentSIA.DoSleep(hourSlider.value);
        DeactivatePrompt();
    }
}
