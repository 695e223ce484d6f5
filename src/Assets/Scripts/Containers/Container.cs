/*
 * Slot-based item storage in which each of count slots holds a list of item GameObjects that forms
 * one stack. The first entry of a slot decides its item name and maximum stack size. An add passes
 * CanAddAt and an optional ContainerChecker, then parents the item under the container and
 * deactivates it; a remove unparents it. Each single item added or removed notifies the registered
 * ContainerListeners with CE_ADD or CE_REMOVE and the slot index. Awake must run before any slot
 * is accessed, because it builds the slot lists from count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// this class holds items
public class Container : MonoBehaviour {
    public const int CE_ADD = 0;
    public const int CE_REMOVE = 1;

    /// <summary>
    /// Number of slots. It is read once in Awake, so later changes do not resize the slots.
    /// </summary>
    public int count;
    /// <summary>
    /// One list per slot. An empty list means an empty slot.
    /// </summary>
    private List<GameObject>[] contents;
    private ContainerChecker checker;
    List<ContainerListener> listeners = new List<ContainerListener>();

    void Awake () {
        contents = new List<GameObject>[count];
        for (int i = 0; i < count; i++)
        {
            contents[i] = new List<GameObject>();
        }
    }

    //adding checker:
    public void SetChecker(ContainerChecker ch)
    {
        checker = ch;
    }

    // listeners
    public void RegisterListener(ContainerListener l)
    {
        listeners.Add(l);
    }

    public void RemoveListener(ContainerListener l)
    {
        listeners.Remove(l);
    }

    /// <summary>
    /// Returns the top of the stack without removing it, or null for an empty slot.
    /// </summary>
    public GameObject GetItemAt(int index)
    {
        List<GameObject> content = contents[index];
        if (content.Count > 0)
        {
            return content[0];
        }
        return null;
    }

    public int GetItemCountAt(int index)
    {
        return contents[index].Count;
    }

    public GameObject RemoveItemAt(int index)
    {
        List<GameObject> content = contents[index];
        if (content.Count == 0)
        {
            return null;
        }
        GameObject thing = content[0];
        content.RemoveAt(0);

        // Detaches the item only if it is still parented here, leaving items the caller has
        // already re-parented alone.
        if (thing.transform.parent == transform)
        {
            thing.transform.parent = null;
        }
        FireContainerEvent(CE_REMOVE, index);
        return thing;
    }

    public GameObject RemoveItem(GameObject itemGO)
    {
        for(int i = 0; i < contents.Length; i++)
        {
            List<GameObject> content = contents[i];
            if (content.Contains(itemGO))
            {
                // Stops at the first slot that contains the object and fires one event for that
                // slot.
                content.Remove(itemGO);

                if (itemGO.transform.parent == transform)
                {
                    itemGO.transform.parent = null;
                }

                FireContainerEvent(CE_REMOVE, i);
                return itemGO;
            }
        }
        return null;
    }

    public void RemoveAndDestroyItems(string name, int amount)
    {
        for(int i = 0; i < contents.Length; i++)
        {
            List<GameObject> content = contents[i];
            // A slot's name is judged by its first item only. Slots are drained front to back
            // until amount is used up, so asking for 5 with stacks of 3 and 4 takes 3 and then 2.
            // Each single removal fires its own event.
            if (content.Count > 0 && amount > 0 && content[0].GetComponent<Item>().itemName.Equals(name))
            {
                while(content.Count > 0 && amount > 0)
                {
                    GameObject item = content[0];
                    content.RemoveAt(0);
                    amount--;
                    FireContainerEvent(CE_REMOVE, i);
                    DestroyImmediate(item);
                }
            }
        }
    }
    
    public int GetItemCount(string name)
    {
        int res = 0;

        for(int i = 0; i < contents.Length; i++)
        {
            List<GameObject> content = contents[i];
            if (content.Count > 0)
            {
                GameObject item = content[0];
                // Adds up whole stacks whose first item matches, across all slots; a null first
                // entry is skipped.
                if (item != null && item.GetComponent<Item>().itemName.Equals(name))
                {
                    res += content.Count;
                }
            }
        }

        return res;
    }

    public bool AddItemAt(int index, GameObject newItemGO)
    {
        return AddItemAt(index, newItemGO, true);
    }

    /// <summary>
    /// Passing check=false bypasses the ContainerChecker but never the stack test in CanAddAt.
    /// </summary>
    public bool AddItemAt(int index, GameObject newItemGO, bool check)
    {
        Item newItem = newItemGO.GetComponent<Item>();

        bool canAdd = CanAddAt(newItem, index);
        if (canAdd && check && checker != null)
        {
            canAdd = checker.CanAdd(newItemGO, index);
        }
        if (canAdd)
        {
            AddAndDeactivate(newItemGO, index);
        }
        return canAdd;
    }

    public bool AddItem(GameObject newItemGO)
    {
        Item newItem = newItemGO.GetComponent<Item>();
        for (int i = 0; i < contents.Length; i++)
        {
            List<GameObject> content = GetItemsAt(i);
            // The first pass prefers slots that already hold the same name, so stacks fill before
            // empty slots are used. With slot 0 empty and slot 2 holding one matching item below
            // its max, the item goes to slot 2.
            if(content.Count > 0 && content[0] != null && content[0].GetComponent<Item>().itemName == newItem.itemName &&
                AddItemAt(i, newItemGO))
            {
                return true;
            }
        }

        // The second pass takes the first slot that accepts the item, still subject to the
        // checker.
        for (int i = 0; i < contents.Length; i++)
        {
            bool success = AddItemAt(i, newItemGO);
            if (success)
            {
                return true;
            }
        }

        return false;
    }

    private void AddAndDeactivate(GameObject newItemGO, int index)
    {
        List<GameObject> slotItems = contents[index];
        Item item = newItemGO.GetComponent<Item>();

        slotItems.Add(newItemGO);
        // Stored items sit at the container's origin as its children, and then Item.Deactivate is
        // called on them.
        newItemGO.transform.SetParent(transform);
        newItemGO.transform.localPosition = Vector3.zero;
        item.Deactivate();

        FireContainerEvent(CE_ADD, index);
    }

    /// <summary>
    /// Returns the first slot with a matching, non-full stack, or -1. Empty slots are not
    /// considered.
    /// </summary>
    private int GetStackableSlot(string name)
    {
        for (int i = 0; i < contents.Length; i++)
        {
            List<GameObject> content = contents[i];
            if (content.Count == 0)
            {
                continue;
            }

            Item content0Item = content[0].GetComponent<Item>();
            if (name.Equals(content0Item.itemName) && content.Count < content0Item.maxStack)
            {
                return i;
            }
        }

        return -1;
    }

    private bool CanAddAt(Item newItem, int index)
    {
        List<GameObject> slotItems = contents[index];

        bool canStack = false;

        // An empty slot accepts any item. A filled slot accepts only the same name, and only while
        // it is below the first item's maxStack.
        if (slotItems.Count == 0)
        {
            canStack = true;
        }
        else
        {
            Item content0Item = slotItems[0].GetComponent<Item>();
            if (newItem.itemName.Equals(content0Item.itemName) && slotItems.Count < content0Item.maxStack)
            {
                canStack = true;
            }
        }

        return canStack;
    }

    /// <summary>
    /// Name-only check that is true if any slot is empty or has room on a matching stack. No
    /// checker is consulted.
    /// </summary>
    public bool CanAdd(string name)
    {
        for (int i = 0; i < contents.Length; i++)
        {
            if (contents[i].Count == 0)
            {
                return true;
            }
            else
            {
                List<GameObject> slotItems = contents[i];

                Item item = slotItems[0].GetComponent<Item>();
                if (name.Equals(item.itemName) && slotItems.Count < item.maxStack)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool CanAddAt(string name, int index)
    {
        if(contents[index].Count == 0)
        {
            return true;
        }

        List<GameObject> slotItems = contents[index];

        Item item = slotItems[0].GetComponent<Item>();
        if (name.Equals(item.itemName) && slotItems.Count < item.maxStack)
        {
            return true;
        }

        return false;
    }

    public int GetSlotCount()
    {
        return count;
    }

    public List<GameObject> GetItemsAt(int index)
    {
        return contents[index];
    }

    // events stuff

    private void FireContainerEvent(int type, int index)
    {
        // Listeners are called in registration order, before the add or remove method returns.
        for (int i = 0; i < listeners.Count; i++)
        {
            listeners[i].ContainerEvent(type, index);
        }
    }

    // functions regarding actions players can take with a chest

    public void DropContents()
    {
        Debug.Log("container dropping contents!");
        for (int l = 0; l < contents.Length; l++)
        {
            // The count is captured first because RemoveItemAt shrinks the list during the loop.
            int count = contents[l].Count;
            for (int k = 0; k < count; k++)
            {
                // Each item lands at a random point within one unit of a spot two units above the
                // container along its up axis.
                Vector3 tsPos = this.transform.position + this.transform.up * 2f + UnityEngine.Random.insideUnitSphere;
                GameObject go = RemoveItemAt(l);
                if (go != null)
                {
                    go.transform.localPosition = Vector3.zero;
                    go.transform.position = tsPos;
                    Item item = go.GetComponent<Item>();
                    // Calls Activate on the dropped item, the counterpart of the Deactivate call
                    // made when it was stored.
                    item.Activate();
                }
            }
        }
    }
}
