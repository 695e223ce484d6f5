/*
 * Shows the player's name, the current day and the rescue chance in the HUD info panel. It also
 * dresses the 3D portrait head with hair and beard prefabs chosen by the numbers stored in the
 * game state.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInfoGUI : MonoBehaviour
{
    private Text infoText;

    private const string dayPrefix = "Day ";
    private const string rescuePrefix = "Chance of rescue: ";

    private string playername;

	void Awake()
    {
        infoText = transform.Find("InfoPanel").GetComponentInChildren<Text>();
	}

    void Start()
    {
        GameState gs = GameController.GetRef().GetGameState();

        //player portrait
        Transform portrait = transform.Find("3DPortrait");
        Transform head = portrait.Find("Head");

        // The prefab name is the stored index appended to the path, e.g. playerHair 2 loads
        // Prefabs/Decals/hair2.
        string hairPath = "Prefabs/Decals/hair" + gs.playerHair;
        GameObject hairPrefab = (GameObject)Resources.Load(hairPath);
        GameObject hairGO = GameObject.Instantiate(hairPrefab);
        hairGO.layer = LayerMask.NameToLayer("UI");
        // Assigning parent this way keeps the world position, so the local position, scale and
        // rotation are reset afterwards to sit exactly on the head.
        hairGO.transform.parent = head;
        hairGO.transform.localPosition = Vector3.zero;
        hairGO.transform.localScale = Vector3.one;
        hairGO.transform.localRotation = Quaternion.identity;

        string beardPath = "Prefabs/Decals/beard" + gs.playerBeard;
        GameObject beardPrefab = (GameObject)Resources.Load(beardPath);
        GameObject beardGO = GameObject.Instantiate(beardPrefab);
        beardGO.layer = LayerMask.NameToLayer("UI");
        beardGO.transform.parent = head;
        beardGO.transform.localPosition = Vector3.zero;
        beardGO.transform.localScale = Vector3.one;
        beardGO.transform.localRotation = Quaternion.identity;

        playername = gs.playerName;
    }

    void Update()
    {
        // daysPassed counts from zero, so a fresh game shows Day 1.
        int day = GameController.GetRef().GetGameState().daysPassed + 1;
        // Rebuilt every frame; "##0.0" keeps one decimal and at least one integer digit, so 42.36
        // shows as 42.4% and 0 as 0.0%.
        infoText.text = playername + "\r\n" + dayPrefix + day + "\r\n" + rescuePrefix + GameController.GetRef().GetRecueChance().ToString("##0.0") + "%";
    }
}
