using UnityEngine;

//spawns flotsam, stranded, and land objects
public class RandomLootSpawner : Spawner
{
    public GameObject[] flotsamPrefabs;
    public GameObject[] flotsamContentPrefabs;

    public GameObject[] strandedPrefabs;

    public GameObject[] landPrefabs;
    public GameObject[] landContentPrefabs;

    private void Awake()
    {
        Init();
    }

    public override void DoSpawn()
    {
        // The integer max is exclusive, so 0, 1 and 2 are equally likely and default is never
        // reached.
        int choice = Random.Range(0, 3);

        switch (choice)
        {
            case 0:
                DoFlotsamSpawn();
                break;

            case 1:
                DoStrandedSpawn();
                break;

            case 2:
                DoLandSpawn();
                break;

            default:
                break;
        }
    }

    private void DoFlotsamSpawn()
    {
        // Each prefab array must be non-empty. Random.Range(0, 0) returns 0, and indexing an empty
        // array then throws.
        int prefabChoice = Random.Range(0, flotsamPrefabs.Length);
        GameObject prefab = flotsamPrefabs[prefabChoice];

        RaycastHit hit;

        Vector3 origin = Vector3.zero;
        bool found = SurfaceUtil.FindRandomPos(origin, worldRadius, allLayers, "Water", SurfaceUtil.SURFACE_ANY, 40, 100, out hit);
        if (found)
        {
            Debug.Log("Spawning flotsam!");
            DrawDebugLine(hit.point);

            // Spawned one unit above the water hit with a random rotation.
            GameObject furniture = Instantiate(prefab, hit.point + Vector3.up, Random.rotation);
            furniture.transform.parent = GameController.GetDynamicObjectParentRef();

            //get container interactable
            ContainerInteractable container = furniture.GetComponent<ContainerInteractable>();
            // Prefabs without a container are valid and spawn empty.
            if (container == null)
            {
                //nothing more to do
                return;
            }

            // Flotsam uses its own content list, separate from land spawns.
            AddRamdomContents(container, flotsamContentPrefabs);
        }
    }

    private void DoStrandedSpawn()
    {
        int prefabChoice = Random.Range(0, strandedPrefabs.Length);
        GameObject prefab = strandedPrefabs[prefabChoice];

        RaycastHit hit;
        Vector3 origin = Vector3.zero;

        bool found = SurfaceUtil.FindRandomPos(origin, worldRadius, allLayers, "Ground", SurfaceUtil.SURFACE_SAND, 40, 100, out hit);
        if (found)
        {
            Debug.Log("Spawning stranded item!");
            DrawDebugLine(hit.point);

            GameObject furniture = Instantiate(prefab, hit.point + Vector3.up, Quaternion.identity);
            furniture.transform.parent = GameController.GetDynamicObjectParentRef();
        }
    }

    private void DoLandSpawn()
    {
        int prefabChoice = Random.Range(0, landPrefabs.Length);
        GameObject prefab = landPrefabs[prefabChoice];

        RaycastHit hit;
        Vector3 origin = Vector3.zero;

        bool found = SurfaceUtil.FindRandomPos(origin, worldRadius, allLayers, "Ground", SurfaceUtil.SURFACE_GRASS, 40, 100, out hit);
        if (found)
        {
            Debug.Log("Spawning land item!");
            DrawDebugLine(hit.point);

            GameObject furniture = Instantiate(prefab, hit.point + Vector3.up, Quaternion.identity);
            furniture.transform.parent = GameController.GetDynamicObjectParentRef();

            //get container interactable
            ContainerInteractable container = furniture.GetComponent<ContainerInteractable>();
            if (container == null)
            {
                //nothing more to do
                return;
            }

            AddRamdomContents(container, landContentPrefabs);
        }
    }

    /// <summary>
    /// Each content prefab is added at most once, with an independent 50% chance. Every entry needs
    /// an Item component. Items the container refuses are never instantiated.
    /// </summary>
    private void AddRamdomContents(ContainerInteractable cont, GameObject[] contentList)
    {
        for (int i = 0; i < contentList.Length; i++)
        {
            bool randomAdd = Random.Range(0, 2) > 0;
            if (randomAdd)
            {
                GameObject itemPrefab = contentList[i];
                if (cont.GetContainer().CanAdd(itemPrefab.GetComponent<Item>().itemName))
                {
                    // Created at the world origin and handed straight to the container.
                    GameObject obj = GameObject.Instantiate(itemPrefab, Vector3.zero, Quaternion.identity);
                    cont.GetContainer().AddItem(obj);
                }
            }
        }
    }

    /// <summary>
    /// Visible only in the editor Scene view, for 10 seconds.
    /// </summary>
    private void DrawDebugLine(Vector3 pos)
    {
        Debug.DrawLine(pos, pos + Vector3.up * 50.0f, Color.yellow, 10.0f);
    }
}
