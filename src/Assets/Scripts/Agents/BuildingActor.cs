/*
 * Makes a building an Actor that runs the shared Init in Awake, starts water collection in Start
 * if a WaterInteractable is attached, and on death leaves a ruin, when one is set, before
 * destroying itself.
 */
using UnityEngine;

public class BuildingActor : Actor
{
    public GameObject ruinPrefab;

    void Awake()
    {
        Init();
    }

    protected override void Init()
    {
        base.Init();
    }

    void Start()
    {
        WaterInteractable wi = GetComponent<WaterInteractable>();
        if (wi != null)
        {
            wi.StartCollecting();
        }
    }

    public override void Die()
    {
        base.Die();
        if(ruinPrefab != null)
        {
            GameObject ruin = Instantiate(ruinPrefab, transform.position, transform.rotation);
            ruin.transform.SetParent(GameController.GetDynamicObjectParentRef());
        }
        Destroy(gameObject);
    }
}
