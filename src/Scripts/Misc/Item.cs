/*
 * A world object that an inventory can hold, with its own health, hand offset and icon. Init
 * caches the optional colliders, floater and timer and the required "radius" child, and copies the
 * item name into the inventory name when that is empty. Deactivate puts the item into a held
 * state: kinematic, colliders off and set as triggers, object inactive. Activate restores physics
 * and moves it under the shared dynamic-object parent. RemoveHealth destroys the item when health
 * reaches zero, and health is the only value it saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour, Saveable
{
    public bool isVisible;
    public bool isEdible;
    public bool isWeapon;
    public bool isUsable;
    public bool isDestructible;
    public bool isThrowable;
    public GameObject destroyEffect;
    public AudioClip consumeSound;
    public ConsumeEffect[] consumeEffects;
    public GameObject[] consumeLeftovers;
    /// <summary>
    /// Set to 100 in Init, lowered by RemoveHealth, and replaced by SetProps or a loaded save.
    /// </summary>
    private float health;

    public string itemName;
    public string itemInvName;
    public int maxStack = 1;

    private GameObject splashEffect;
    private Interactable interact;
    private Floater floater;
    private Transform handOffset;
    public Sprite inventorySprite;
    private TimeToLive ttl;
    private GameObject radius;
    private CapsuleCollider cc;
    private BoxCollider bc;
    private MeshCollider mc;
    private SphereCollider sc;
    private Rigidbody rgb;

    private GameObject destroyFX;

    /// <summary>
    /// Holds a layer index, not a bit mask, because it is compared directly with gameObject.layer.
    /// </summary>
    private LayerMask waterMask;

    private void Awake()
    {
        Init();
    }

    protected void Init()
    {
        interact = gameObject.GetComponent<Interactable>();
        // Find returns null when no child is named radius, so this line requires that child.
        radius = transform.Find("radius").gameObject;
        cc = GetComponent<CapsuleCollider>();
        bc = GetComponent<BoxCollider>();
        mc = GetComponent<MeshCollider>();
        sc = GetComponent<SphereCollider>();
        rgb = GetComponent<Rigidbody>();
        floater = GetComponent<Floater>();
        splashEffect = (GameObject)Resources.Load("Prefabs/fx_splashsmall");
        handOffset = transform.Find("handOffset");
        waterMask = LayerMask.NameToLayer("Water");
        ttl = GetComponent<TimeToLive>();

        health = 100;
        destroyFX = (GameObject)Resources.Load("Prefabs/fxDE_weaponbreak");

        if (itemInvName == null || itemInvName.Equals(string.Empty))
            itemInvName = itemName;
    }

    private void OnDestroy()
    {
        if (GameController.EXITING) { return; }

        // If this item is the selected one in a parent inventory when it is destroyed, the
        // selection is cleared so it does not point at a destroyed object.
        Inventory inv = GetComponentInParent<Inventory>();
        if (inv != null && inv.GetSelectedItem() == gameObject)
            inv.RemoveSelectedItem();
    }

    public float GetHealth()
    {
        return health;
    }

    public void SetProps(float health)
    {
        this.health = health;
    }

    public Transform GetOffset()
    {
        return handOffset;
    }

    public Sprite GetIconSprite()
    {
        return inventorySprite;
    }

    public virtual void Deactivate()
    {
        if (floater != null) { floater.StopFloating(); }
        rgb.isKinematic = true;
        radius.SetActive(false);
        interact.DeactivateHighlight();

        // Each collider type is optional; any that exist are both disabled and made triggers, and
        // Activate reverses both steps.
        if (cc != null) { cc.enabled = false; cc.isTrigger = true; }
        if (bc != null) { bc.enabled = false; bc.isTrigger = true; }
        if (mc != null) { mc.enabled = false; mc.isTrigger = true; }
        if (sc != null) { sc.enabled = false; sc.isTrigger = true; }
        if (ttl != null)
            ttl.StopTimer();
        gameObject.SetActive(false);
    }

    public void SetVisible()
    {
        gameObject.SetActive(true);
    }

    public virtual void Activate()
    {
        rgb.isKinematic = false;
        if (cc != null) { cc.enabled = true; cc.isTrigger = false; }
        if (bc != null) { bc.enabled = true; bc.isTrigger = false; }
        if (mc != null) { mc.enabled = true; mc.isTrigger = false; }
        if (sc != null) { sc.enabled = true; sc.isTrigger = false; }
        radius.SetActive(true);
        gameObject.SetActive(true);
        // Reparenting to the shared dynamic-object parent detaches the item from its previous
        // parent.
        transform.parent = GameController.GetDynamicObjectParentRef();
        if (ttl != null)
            ttl.StartTimer();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.isTrigger && other.gameObject.layer == waterMask)
        {
            // A splash spawns only for a fast entry, above 3 units per second, into a trigger on
            // the Water layer.
            if (rgb.velocity.magnitude > 3)
                Instantiate(splashEffect, transform.position, Quaternion.identity);
        }
    }

    public virtual void Use(GameObject user)
    {

    }

    public virtual void RemoveHealth(float h)
    {
        health -= h;

        if(health <= 0)
        {
            // Inside an inventory, the selected item is removed before the object is destroyed.
            Inventory inv = GetComponentInParent<Inventory>();
            if (inv != null)
                inv.RemoveSelectedItem();
            Instantiate(destroyFX, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }

    public virtual Dictionary<string, object> GetSaveableProps()
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        // Stored as a boxed float under itemhealth; SetSavedProps unboxes it with a float cast, so
        // the stored type must stay float.
        props.Add("itemhealth", GetHealth());
        return props;
    }

    public virtual void SetSavedProps(Dictionary<string, object> props)
    {
        health = (float)props["itemhealth"];
    }

    [System.Serializable]
    public struct ConsumeEffect
    {
        public GameObject effectObject;
        public float amount;
        public int duration;
    }
}
