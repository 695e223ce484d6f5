using UnityEngine;

// a container that holds more items (think of box or something like that)
public class ContainerItem : Item {	
	public GameObject[] contents;
    /// <summary>
    /// Weights, not percentages. Entry i is the weight of contents[i].
    /// </summary>
    public int[] chances; //same amount as contents
    public bool dropAll; //Don't pick a single random item, but all of them!

	void Awake () {
        Init();
	}
	
	public override void Use(GameObject user) {
		Inventory ic = user.GetComponent<Inventory>();
		// The box leaves the inventory first, which can free a slot for what it holds.
		ic.RemoveItem(this.gameObject); // remove the chest itself from the players inventory
        if (dropAll)
        {
            for (int i = 0; i < contents.Length; i++)
            {
                AddOrDropItem(user, contents[i]);
            }
        }else
        {
            GameObject go = PickItem();
            AddOrDropItem(user, go);
        }     
	}

    private void AddOrDropItem(GameObject user, GameObject prefab)
    {
        Inventory ic = user.GetComponent<Inventory>();
        GameObject newItemGO = Instantiate(prefab, user.transform.position, Quaternion.identity);
        bool success = ic.AddItem(newItemGO);

        // If the inventory is full, the item is placed 2 units up and 2 units forward of the user.
        if (!success)
        {
            Vector3 dropPos = user.transform.position + Vector3.up * 2 + user.transform.forward * 2;
            newItemGO.transform.parent = GameController.GetDynamicObjectParentRef();
            newItemGO.transform.position = dropPos;
        }

        user.GetComponent<PlayerControls>().ActivateItem();
        Destroy(gameObject);
    }

    private GameObject PickItem()
    {
        int chancesSum = 0;
        for(int i = 0; i < chances.Length; i++)
        {
            chancesSum += chances[i];
        }

        // Example: weights 1 and 3 give a sum of 4. A pick up to 1 chooses the first item, and a
        // pick up to 4 chooses the second.
        float pick = UnityEngine.Random.Range(0, (float)chancesSum);

        int val = 0;

        for(int i = 0; i < chances.Length; i++)
        {
            val += chances[i];
            if(pick <= val)
            {
                return contents[i];
            }
        }

        // Reached when chances is empty.
        return null;
    }
}
