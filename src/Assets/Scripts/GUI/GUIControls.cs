/*
 * Routes in-game keyboard input between the pause menu, the inventory, the build panel and the
 * sleep prompt, and owns pausing. Opening the menu stops time, blurs the main camera and frees the
 * cursor; CloseActiveGUI undoes all of that and closes every other panel too. Awake caches the
 * MenuGUI child and its pages, so menu state is read straight from which children of that object
 * are active. Update handles the screenshot key first and then DoGUIControls, which ignores its
 * keys while the player is dead. F11 hides or shows the HUD elements as a group.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class GUIControls : MonoBehaviour
{
	private GameObject gameMenu;
	private GameObject mainMenu;
    private GameObject helpMenu;
    private GameObject notesMenu;

	private NoteMenu noteMenu;
	private Inventory inventory;
	private PlayerActor player;
	private PlayerControls playerControls;

    private GameObject gameInfoGUI;
    private GameObject fpsGUI;
    private GameObject hintsGUI;
    private GameObject debugTrackerGUI;
    private GameObject staticGUI;

    /// <summary>
    /// Tracks the F11 HUD toggle; it starts true, so the first F11 press hides the HUD.
    /// </summary>
    private bool guiVisible = true;

	//singleton
	private static GUIControls reference;

	void Awake()
	{		
		// The path is fixed: HUDCanvas/MenuGUI must exist under this object, and its direct
		// children are treated as the set of menu pages.
		gameMenu = transform.Find("HUDCanvas").Find("MenuGUI").gameObject;
		inventory = FindObjectOfType<Inventory>();
		player = FindObjectOfType<PlayerActor>();

		playerControls = PlayerControls.GetRef();

		mainMenu = gameMenu.transform.Find("MainMenu").gameObject;
        helpMenu = gameMenu.transform.Find("HelpMenu").gameObject;
        notesMenu = gameMenu.transform.Find("NotesMenu").gameObject;
        noteMenu = notesMenu.GetComponent<NoteMenu>();

        gameInfoGUI = FindObjectOfType<GameInfoGUI>().gameObject;
        // The FPS counter, hints and debug tracker are optional and stay null when absent, so
        // SetGUIVisible checks each one before use; GameInfoGUI must exist.
        fpsGUI = FindObjectOfType<FPSCounter>()?.gameObject;
        hintsGUI = FindObjectOfType<HintsGUI>()?.gameObject;
        debugTrackerGUI = FindObjectOfType<DebugTracker>()?.gameObject;
        staticGUI = GameObject.Find("StaticElements");

        // Hiding the pages before deactivating the container means MenuActive reports false until
        // ShowMenu runs.
        HideAllMenus();

		gameMenu.SetActive(false);
	}

	public static GUIControls GetRef()
	{
		// Unity's == null also matches a destroyed instance, so a stale cache is replaced by a
		// fresh scene lookup.
		if(reference == null)
		{
			reference = FindObjectOfType<GUIControls>();
		}
		return reference;
	}

	void Update()
	{
        if (Input.GetKeyDown(KeyCode.F12))
        {
            ScreenShotUtil.TakeScreenshot();
        }

		DoGUIControls();
	}

	/// <summary>
	/// Returns true if either inventory view, the build panel, the sleep prompt or a menu page is
	/// open; Escape uses this to choose between closing and opening.
	/// </summary>
	public bool AnyGUIVisilbe()
	{
		bool b = false;

		b = b || inventory.GUIVisible();
		b = b || inventory.InvVisible();
		b = b || PlayerBuildControls.GetRef().GUIVisible();
		b = b || SleepPrompt.GetRef().IsActive();
        b = b || MenuActive();

		return b;
	}

	public void CloseActiveGUI()
	{
		if(MenuActive())
		{
			HideAllMenus();
			// Restores normal time, undoing the zero time scale set by ShowMenu.
			Time.timeScale = 1f;
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BlurOptimized>().enabled = false;
			gameMenu.SetActive(false);
		}
		if(SleepPrompt.GetRef().IsActive()) SleepPrompt.GetRef().DeactivatePrompt();
		if(PlayerBuildControls.GetRef().GUIVisible()) PlayerBuildControls.GetRef().HideGUI();
        if (inventory.GUIVisible() || inventory.InvVisible())
        {
            inventory.SetVisible(false);
            inventory.DeactivateCurrentContainer();
        }

		// Whatever was open, control returns to the player with the cursor released and actions
		// re-enabled.
		playerControls.SetCursorMode(false);
		playerControls.SetEnabled(true);
        playerControls.SetActionsEnabled(true);
	}

	private void DoGUIControls()
	{
        // While the player is dead none of the keys below are handled, but the F12 screenshot in
        // Update still works.
        if (!player.IsAlive())
        {
            return;
        }

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(AnyGUIVisilbe())
			{
				CloseActiveGUI();
			}
			else
			{
				ShowMenu();
			}
		}
		else if(Input.GetKeyDown(KeyCode.C))
		{
			// The build panel only toggles when no menu page or inventory view is open, so C
			// cannot stack it over them.
			if(!MenuActive() && !inventory.GUIVisible() && !inventory.InvVisible())
			{
				if(!PlayerBuildControls.GetRef().GUIVisible())
				{
					PlayerBuildControls.GetRef().ShowGUI();
				}
				else
				{
					PlayerBuildControls.GetRef().HideGUI();
                    // Hiding with C re-enables player actions here, because this path does not go
                    // through CloseActiveGUI.
                    playerControls.SetActionsEnabled(true);
				}
			}
		}
		else if(Input.GetKeyDown(KeyCode.I) || Input.GetKeyDown(KeyCode.X))
		{
            if (!MenuActive() && !PlayerBuildControls.GetRef().GUIVisible())
            {
                inventory.SetVisible(!inventory.InvVisible());
            }
		}
        else if(Input.GetKeyDown(KeyCode.F11))
        {
            SetGUIVisible(!guiVisible);
        }
	}

    private void SetGUIVisible(bool b)
    {
        guiVisible = b;

        // The same flag goes to the player and the inventory, which handle their own HUD parts.
        player.SetGUIHidden(b);
        inventory.SetGUIVisible(b);

        gameInfoGUI.SetActive(b);
        
        if(fpsGUI != null) fpsGUI.SetActive(b);
        if(hintsGUI != null) hintsGUI.SetActive(b);
        if(debugTrackerGUI != null) debugTrackerGUI.SetActive(b);

        if(staticGUI != null) staticGUI.SetActive(b);
    }

	public void ShowMenu()
	{
		// Refuses to pause when the player object is inactive.
		if(!player.gameObject.activeSelf) return;

		playerControls.SetEnabled(false);
		// Time scale 0 freezes scaled time and physics until CloseActiveGUI sets it back to 1.
		Time.timeScale = 0f;
        GameObject camGO = GameObject.FindGameObjectWithTag("MainCamera");
        var image = camGO.GetComponent<BlurOptimized>();
        image.enabled = true;
		playerControls.SetCursorMode(true);
        HideAllMenus();
		gameMenu.SetActive(true);
		mainMenu.SetActive(true);
	}

	public bool MenuActive()
	{
		bool b = false;

		// Checks each child's own active flag, so a page counts as open even while the MenuGUI
		// container itself is inactive.
		for(int i=0;i<gameMenu.transform.childCount;i++)
		{
			GameObject go = gameMenu.transform.GetChild(i).gameObject;
			if(go.activeSelf) b = true;
		}

		return b;
	}

	public void HideAllMenus()
	{
		for(int i=0;i<gameMenu.transform.childCount;i++)
		{
			GameObject go = gameMenu.transform.GetChild(i).gameObject;
			go.SetActive(false);
		}
	}

	public void ShowHelpMenu()
	{
        HideAllMenus();
		helpMenu.SetActive(true);
	}

	public void ShowNotesScreen(int msgID)
	{
        HideAllMenus();
		// Activating the page first makes sure NoteMenu's Awake has run and set its references
		// before ShowNote uses them.
		notesMenu.SetActive(true);
		noteMenu.ShowNote(msgID);
	}
}
