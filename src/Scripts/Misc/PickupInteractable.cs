/*
 * Lets a user collect items from a dead actor. The action can start only if the actor on this
 * object is dead and the user's inventory can take the pickup item. Finishing adds up to pickupNum
 * copies, calls ActivateItem on the player's controls and destroys this object.
 */
using UnityEngine;

public class PickupInteractable : Interactable
{
    public GameObject pickupPrefab;
    public int pickupNum = 1;

    // Use this for initialization
    private void Awake()
    {
        base.Init();
        // Starts non-interactable, so FinishAction does nothing until SetInteractable(true) is
        // called.
        SetInteractable(false);
    }

    public override bool StartAction(GameObject user)
    {
        Actor actor = GetComponent<Actor>();
        Inventory inv = user.GetComponent<Inventory>();
        bool canAddItem = inv.CanAdd(pickupPrefab.GetComponent<Item>().itemName);
        return !actor.IsAlive() && canAddItem;
    }

    public override void FinishAction(GameObject user)
    {
        if (!interactable) { return; }
        Inventory inv = user.GetComponent<Inventory>();
        int num = pickupNum;
        // Each copy is checked separately: with pickupNum 3 and room for 2, two are added and the
        // third is never created.
        while (num > 0)
        {
            num--;
            if (inv.CanAdd(pickupPrefab.GetComponent<Item>().itemName))
            {
                GameObject pickupInst = Instantiate(pickupPrefab, transform.position, Quaternion.identity);
                inv.AddItem(pickupInst);
            }
        }
        user.GetComponent<PlayerControls>().ActivateItem();
        Destroy(gameObject);
    }
}
