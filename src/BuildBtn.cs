/*
 * Build-menu button tied to one craft plan id. SetState switches it between a disabled look and an
 * active, clickable one. DoClick routes the id to building or item creation in
 * PlayerBuildControls.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildBtn : MonoBehaviour
{
    public int craftPlanID;

    private bool initialized;
    private Image img;
    private Button btn;
    private GameObject text;
    private GameObject textDisabled;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Guarded so SetState can call it even when Awake has not run yet; the button starts in the
    /// disabled look.
    /// </summary>
    private void Init()
    {
        if (initialized)
        {
            return;
        }
        this.img = this.GetComponent<Image>();
        this.btn = this.GetComponent<Button>();
        this.textDisabled = base.transform.Find("Text_disabled").gameObject;
        this.textDisabled.SetActive(true);
        this.text = base.transform.Find("Text").gameObject;
        this.text.SetActive(false);

        this.img.enabled = false;
        initialized = true;
    }

    public void SetState(bool active)
    {
        Init();
        this.textDisabled.SetActive(!active);
        this.img.enabled = active;
        this.btn.interactable = active;
        this.text.SetActive(active);
    }

    public void DoClick()
    {
        // Ids below 100 and from 1000 up create buildings; ids 100 to 999 create items, so 150
        // goes to CreateItem.
        if (craftPlanID < 100)
        {
            PlayerBuildControls.GetRef().CreateBuilding(craftPlanID);
        }
        else if(craftPlanID < 1000)
        {
            PlayerBuildControls.GetRef().CreateItem(craftPlanID);
        }
        else
        {
            PlayerBuildControls.GetRef().CreateBuilding(craftPlanID);
        }
    }
}
