/*
 * Drives the title screen: starting, continuing or resetting a save, the volume and mouse
 * sensitivity sliders, and quitting. Each button handler toggles one of the child screens found
 * under the MainMenu object in Awake. Both game paths show the loading screen before loading the
 * island scene. Settings are kept in PlayerPrefs under audiovolume and mousesens, each defaulting
 * to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{

	private static MainMenu reference;

    private GameObject menuButtons;
    private GameObject newGamePrompt;
    private GameObject loadScreen;
    private GameObject invalidSaveScreen;
    private GameObject settingsScreen;
    private Slider audioSlider;
    private Slider mouseSlider;
    private Button continueBtn;
    private GameObject deadTextGUI;

	public static MainMenu GetRef()
	{
		if(reference == null)
		{
			reference = FindObjectOfType<MainMenu>();
		}
		return reference;
	}

    void Awake ()
    {
        // Requires a scene object named MainMenu with these exact child names; a missing one fails
        // here.
        GameObject mainMenu = GameObject.Find("MainMenu");

        menuButtons = mainMenu.transform.Find("MenuButtons").gameObject;
        newGamePrompt = mainMenu.transform.Find("NewGamePrompt").gameObject;
        loadScreen = mainMenu.transform.Find("LoadingScreen").gameObject;
        invalidSaveScreen = mainMenu.transform.Find("InvalidSavePrompt").gameObject;
        settingsScreen = mainMenu.transform.Find("SettingsScreen").gameObject;

        audioSlider = settingsScreen.transform.Find("SliderAudio").GetComponent<Slider>();
        mouseSlider = settingsScreen.transform.Find("SliderMouse").GetComponent<Slider>();

        deadTextGUI = GameObject.Find("DeadTextCanvas");
        
        continueBtn = menuButtons.transform.Find("ContinueBtn").GetComponentInChildren<Button>();
    }

    void Start()
    {
        // Time.timeScale persists across scene loads, so a 0 left by the in-game pause would
        // otherwise freeze this scene.
        Time.timeScale = 1f;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Without a save file the Continue button cannot be clicked.
        if(!SerialisazionUtil.SaveGameExists())
        {
            DisableContinue();
        }

		float audiovol = PlayerPrefs.GetFloat("audiovolume", 1f);
        AudioListener.volume = audiovol;
    }
    
    public void DisableContinue()
    {
        continueBtn.interactable = false;
    }

    public void DoStartGame()
    {
        // With an existing save, starting anew asks for confirmation and hides the dead text;
        // DoStartNewGame or DoCloseNGPrompt answers the prompt.
        if(SerialisazionUtil.SaveGameExists())
        {
            //show confirmation before deleting
            newGamePrompt.SetActive(true);
            deadTextGUI.SetActive(false);
        }
        else
        {
            StartGame();
        }
    }

    public void DoStartNewGame()
    {
        // The save is deleted before loading, so Continue is disabled at once.
        SerialisazionUtil.ResetGame();
        DisableContinue();

        DeadTextControl.GetRef().Reset();

        loadScreen.SetActive(true);
        SceneManager.LoadScene(GameController.SCENE_INDEX_ISLAND);
    }

    public void DoCloseNGPrompt()
    {
        newGamePrompt.SetActive(false);
        deadTextGUI.SetActive(true);
    }

    void StartGame()
    {
        loadScreen.SetActive(true);
        SceneManager.LoadScene(GameController.SCENE_INDEX_ISLAND);
    }

    public void DoContinueGame()
    {
        loadScreen.SetActive(true);

        // LoadGame may throw on a bad save; the scene only loads when it returns, otherwise the
        // message is logged, the loading screen is hidden and the invalid-save prompt is shown.
        try
        {
            SerialisazionUtil.LoadGame();
            SceneManager.LoadScene(GameController.SCENE_INDEX_ISLAND);
        }
        catch(System.Exception e)
        {
            Debug.Log(e.Message);
            loadScreen.SetActive(false);
            invalidSaveScreen.SetActive(true);
        }
    }

    public void DoSettings()
    {
        settingsScreen.SetActive(true);
		// Slider values are read from PlayerPrefs each time the screen opens, so they match what
		// is stored.
		float audiovol = PlayerPrefs.GetFloat("audiovolume", 1f);
        audioSlider.value = audiovol;
        
        float mousesens = PlayerPrefs.GetFloat("mousesens", 1f);
        mouseSlider.value = mousesens;
    }

    public void CloseSettings()
    {
        settingsScreen.SetActive(false);
    }

    public void SetAudioVolume()
    {
        float vol = audioSlider.value;
        PlayerPrefs.SetFloat("audiovolume", vol);
        // The volume takes effect at once and is applied again from PlayerPrefs in Start.
        AudioListener.volume = vol;
    }

    public void SetMouseSens()
    {
        float sens = mouseSlider.value;
        // Only stored here; nothing in this class applies the sensitivity.
        PlayerPrefs.SetFloat("mousesens", sens);
    }

    public void DoQuitGame()
    {
        Application.Quit();
    }
}
