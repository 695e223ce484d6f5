/*
 * A chest-like Interactable whose storage is a Container on the same object, shown in a
 * ContainerGUI panel created under the HUD's InventoryGUI. Init registers the object as the
 * container's listener and then calls InitContainer, which subclasses override to build a
 * different GUI. Finishing the action hands the container to the user's Inventory and shows the
 * panel. On destroy, unless the game is exiting, it detaches from the Inventory and destroys the
 * panel.
 */
using UnityEngine;

public class ContainerInteractable : Interactable, ContainerListener
{
    protected Container container;
    public string description;
    protected ContainerGUI containerGUI;

    public int containerRows = 1;
    public int containerColumns = 1;

	void Awake ()
    {
        Init();
	}

    protected override void Init()
    {
        base.Init();

        container = GetComponent<Container>();
        container.RegisterListener(this);

        // Runs after container is assigned, because InitContainer and its overrides pass the
        // container to the GUI.
        InitContainer();
    }

    protected virtual void InitContainer()
    {
        GameObject guiPrefab = (GameObject)Resources.Load("Prefabs/Misc/ContainerGUI");
        GameObject invGUI = GameObject.Find("HUD").transform.Find("HUDCanvas").Find("InventoryGUI").gameObject;

        GameObject cgo = Instantiate(guiPrefab, Vector3.zero, Quaternion.identity);
        cgo.transform.SetParent(invGUI.transform, false);
        cgo.transform.localPosition = new Vector3(260, -100, 0);

        containerGUI = cgo.GetComponent<ContainerGUI>();
        containerGUI.Setup(ContainerGUI.CONTAINER_TYPE_DEFAULT, containerRows, containerColumns, description, container);
    }

    void Update()
    {
        DoUpdate();
    }

    protected void DoUpdate()
    {
        UpdateGlow();
    }

    public void Deactivate()
    {
        containerGUI.gameObject.SetActive(false);
    }

    public Container GetContainer()
    {
        return container;
    }

    public override void FinishAction(GameObject user)
    {
        Inventory ic = user.GetComponent<Inventory>();
        ic.ActivateContainer(this);

        containerGUI.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        if(GameController.EXITING)
        {
            return;
        }
        Inventory ic = FindObjectOfType<Inventory>();
        if (ic != null)
        {
            ic.DeactivateContainer(this);
        }
        Destroy(containerGUI.gameObject);
    }

    //container listener interface:

    public virtual void ContainerEvent(int type, int index)
    {
        
    }

}
