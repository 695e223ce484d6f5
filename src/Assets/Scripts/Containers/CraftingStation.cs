/*
 * A crafting container in which slot 0 is the output, slot 1 is fuel and any further slots accept
 * any item, powered by a ResourceUser that burns the fuel. While the resource user is active and
 * the contents cover a plan in itemTypes, a timed craft runs. Update finishes it after craftTime
 * seconds: it places the product in slot 0 or spawns a world object, consumes the inputs and looks
 * for the next job. Container events cancel or restart crafting as items come and go. The crafting
 * state and remaining time are saved and restored.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CraftingStation : ContainerInteractable, ContainerChecker, ResUserFuelProvider, Saveable
{
    //config:
    public int[] itemTypes;

    public int craftTime;

    /// <summary>
    /// The Time.time value at which the current job completes.
    /// </summary>
    private float craftEndTime;
    /// <summary>
    /// Craft plan id of the running job, or -1 when idle.
    /// </summary>
    private int currentItem;

    // resources needed for the current craft job
    private string[] currentResTypes;
    /// <summary>
    /// Set by every CheckResources call and reused by CreateOutput to remove ingredients, so it
    /// always reflects the last plan checked.
    /// </summary>
    private int[] currentResNeeded;

    private ResourceUser resUser;

    private bool crafting;

    private GameObject craftFX;

    private Slider craftSlider;
    private Slider fuelSlider;

    void Awake()
    {
        Init();
    }

    protected override void Init()
    {
        // resUser must be set before base.Init, because base.Init calls the overridden
        // InitContainer, which registers resUser with the GUI.
        resUser = GetComponent<ResourceUser>();
        resUser.AddListener(gameObject);
        resUser.SetFuelProvider(this);

        base.Init();

        // The sliders can only be found after base.Init has created containerGUI.
        GameObject craftSliderGO = containerGUI.transform.Find("CraftSlider").gameObject;
        craftSlider = craftSliderGO.GetComponent<Slider>();

        GameObject fuelSliderGO = containerGUI.transform.Find("FuelSlider").gameObject;
        fuelSlider = fuelSliderGO.GetComponent<Slider>();

        craftFX = transform.Find("craftFX").gameObject;
        craftFX.SetActive(false);
    }

    protected override void InitContainer()
    {
        container.SetChecker(this);

        GameObject guiPrefab = (GameObject)Resources.Load("Prefabs/Misc/ContainerGUI");
        GameObject invGUI = GameObject.Find("HUD").transform.Find("HUDCanvas").Find("InventoryGUI").gameObject;

        GameObject cgo = Instantiate(guiPrefab, Vector3.zero, Quaternion.identity);
        cgo.transform.SetParent(invGUI.transform, false);
        cgo.transform.localPosition = new Vector3(260, -100, 0);

        containerGUI = cgo.GetComponent<ContainerGUI>();
        containerGUI.Setup(ContainerGUI.CONTAINER_TYPE_CRAFTSTATION, 1, 1, description, container);
        containerGUI.RegisterResUser(resUser);
    }

    public float GetProgress()
    {
        if(!crafting)
        {
            return 0f;
        }
        // Fraction of craftTime that has passed. With craftTime 10 and 4 seconds left, the result
        // is 1 - 4/10 = 0.6.
        return 1f - ((craftEndTime - Time.time) / craftTime);
    }

    private void StartCrafting(int type)
    {
        if (!resUser.IsActive())
        {
            resUser.Activate();
        }
        crafting = true;
        currentItem = type;
        craftEndTime = Time.time + craftTime;
        craftFX.SetActive(true);
    }

    private void StopCrafting()
    {
        crafting = false;
        currentItem = -1;
        craftFX.SetActive(false);
    }

    void Update()
    {
        DoUpdate();

        // Completion is checked each frame, not scheduled.
        if (crafting && Time.time > craftEndTime)
        {
            CreateOutput();
        }
        if(containerGUI.gameObject.activeSelf)
        {
            craftSlider.value = GetProgress();
            fuelSlider.value = resUser.GetResources() / resUser.maxResources;
        }
    }

    /////fuel:
    
    public bool HasFuel()
    {
        // Slot 1 is the fuel slot.
        List<GameObject> fuelItems = container.GetItemsAt(1);
        return fuelItems.Count > 0;
    }

    public void UseFuel()
    {
        List<GameObject> fuelItems = container.GetItemsAt(1);
        if (fuelItems.Count > 0)
        {
            GameObject fuelGO = container.RemoveItemAt(1);
            Destroy(fuelGO);
        }
    }

    //////////////////////// logic:
    
    protected bool CheckResources(int itemType)
    {
        bool craftable = false;

        currentResTypes = CraftPlanResource.GetResTypes(itemType);
        currentResNeeded = CraftPlanResource.GetResNums(itemType);
        // Every requirement must be met, and the first shortfall returns false. A plan with no
        // requirements also gives false, because craftable is never set.
        for (int i = 0; i < currentResTypes.Length; i++)
        {
            string name = currentResTypes[i];
            // Counts matching stacks in every slot, including output slot 0.
            int count = container.GetItemCount(name);
            if (count >= currentResNeeded[i])
            {
                craftable = true;
            }else
            {
                return false;
            }
        }

        return craftable;
    }


    public void CheckInput()
    {
        // While a job runs, this only re-checks that its ingredients are still present and cancels
        // the job if not.
        if(crafting)
        {
            Debug.Log("Check input aborted, crafting: " + crafting);
            if(!CheckResources(currentItem))
            {
                StopCrafting();
            }
            return;
        }

        Debug.Log("Checking input on " + gameObject);
        currentItem = -1;

        int foundPlan = CheckCraftablePlans();
        if(foundPlan != -1)
        {
            StartCrafting(foundPlan);
        }
    }

    private int CheckCraftablePlans()
    {
        // Plans are tried in itemTypes order, so the first affordable one wins even when later
        // ones are also affordable.
        for(int i = 0; i < itemTypes.Length; i++)
        {
            int type = itemTypes[i];
            bool canCraftThis = CheckCraft(type);
            if(canCraftThis)
            {
                Debug.Log("Resources found for type: " + type);
                StartCrafting(type);
                return type;
            }
        }

        return -1;
    }

    private bool CheckCraft(int type)
    {
        string name = CraftPlanResource.GetName(type);
        // The output slot must be able to take the product: either it is empty, or it holds the
        // same name below max stack.
        bool canAdd = container.CanAddAt(name, 0);

        bool craftable = CheckResources(type);

        if (craftable && canAdd)
        {
            return true;
        }
        return false;
    }

    protected void CreateOutput()
    {
        if(currentItem == -1)
        {
            return;
        }

        // Ingredients are checked again at completion, since the contents may have changed during
        // the craft.
        bool craftable = CheckResources(currentItem);
        if(craftable)
        {
            string name = CraftPlanResource.GetName(currentItem);
            Debug.Log("creating output - id: " + currentItem + " name: " + name);

            bool isItem = true;

            string loadPath = "Prefabs/Items/";
            // Ids of 500 and above are world objects loaded from Prefabs/World and spawned at the
            // station. Lower ids are items placed into slot 0.
            if (currentItem >= 500)
            {
                loadPath = "Prefabs/World/";
                isItem = false;
            }

            GameObject nextItemGO = (GameObject)Resources.Load(loadPath + name);
            bool success = false;

            if (isItem && container.CanAddAt(name, 0))
            {
                GameObject resGO = Instantiate(nextItemGO, transform.position, Quaternion.identity);
                // check=false bypasses this station's own CanAdd, which refuses every addition to
                // slot 0.
                container.AddItemAt(0, resGO, false);
                success = true;
            }else if(!isItem)
            {
                Instantiate(nextItemGO, transform.position, Quaternion.identity);
                success = true;
            }

            if (success)
            {
                for (int i = 0; i < currentResTypes.Length; i++)
                {
                    string itemName = currentResTypes[i];
                    int amount = currentResNeeded[i];
                    // Each removal fires a container event while crafting is still true, so
                    // ContainerEvent may stop crafting during this loop.
                    container.RemoveAndDestroyItems(itemName, amount);
                }
            }
        }
        // Crafting stops whether or not output was produced, and CheckInput then looks for the
        // next job right away.
        StopCrafting();

        CheckInput();
    }

    ////container listener methods

    public void ResourceUserStart()
    {
        // The resource user has started, so the station tries to begin a job.
        CheckInput();
    }

    public void ResourceUserEnd()
    {
        // The resource user has ended, so the running job is dropped without output.
        StopCrafting();
    }

    public override void ContainerEvent(int type, int index)
    {
        // While crafting, a change that removes ingredients or blocks the output cancels the job.
        // While idle with the resource user active, a change may make a plan craftable.
        if(crafting && !CheckCraft(currentItem))
        {
            StopCrafting();
        }else if(!crafting && resUser.IsActive())
        {
            CheckInput();
        }
    }

    /// <summary>
    /// Checker for additions made with check enabled. Slot 0 refuses everything, slot 1 takes only
    /// items the ResourceUser counts as resources, and other slots take anything.
    /// </summary>
    public bool CanAdd(GameObject newItemGO, int index)
    {
        //never accept output-items:
        if(index == 0)
        {
            return false;
        }

        if(index == 1)
        {
            Item item = newItemGO.GetComponent<Item>();
            if (resUser.IsResource(item))
            {
                return true;
            }
            return false;
        }

        //let certain materials go through:
        return true;
    }

    public Dictionary<string, object> GetSaveableProps()
    {
        Debug.Log("saving craft!");
        Dictionary<string, object> save = new Dictionary<string, object>();
        save.Add("crafting", crafting);
        save.Add("currentitem", currentItem);
        // Stores the seconds remaining rather than an absolute Time.time value.
        float leftToCraft = craftEndTime - Time.time;
        save.Add("crafttime", leftToCraft);
        return save;
    }

    public void SetSavedProps(Dictionary<string, object> props)
    {
        bool crafting = (bool)props["crafting"];
        Debug.Log("loading craft: " + crafting);

        if (crafting)
        {
            int type = (int)props["currentitem"];
            // StartCrafting activates the resource user and sets a full craftTime, which the next
            // lines replace with the saved remainder.
            StartCrafting(type);
            float timeLeft = (float)(props["crafttime"]);
            craftEndTime = Time.time + timeLeft;
        }
    }
}
