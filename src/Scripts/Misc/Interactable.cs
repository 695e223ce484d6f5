/*
 * Gives an object a floating tooltip with the [E] key hint, plus interaction hooks that subclasses
 * override. Init builds the tooltip as a child, fills in its text and hides it. DoHighlight shows
 * it and sets an expiry 0.25 seconds away, and Update hides it once that time passes, so a caller
 * must keep highlighting to keep it visible. StartAction, FinishAction and the description and
 * time getters return defaults that subclasses replace.
 */
using UnityEngine;

public class Interactable : MonoBehaviour
{
    public bool delayedAction;
    public string actionDesc;
    public float actionTime;

    public float tooltipYPos = 2f;

    protected GameObject tooltipGO;
    protected bool interactable;
    private GameObject ttPrefab;
    protected TextMesh tooltipTextMesh;
    protected TooltipRotator ttRotator;
    protected int currentAction = -1;

    public string tooltipText = string.Empty;

    private float tooltipUpdate = -1;

    // Use this for initialization
    private void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        ttPrefab = (GameObject)Resources.Load("Prefabs/Misc/tooltip");
        tooltipGO = Instantiate(ttPrefab, transform.position, transform.rotation);
        tooltipGO.transform.SetParent(transform);
        tooltipGO.transform.localPosition = new Vector3(0, tooltipYPos, 0);
        tooltipTextMesh = tooltipGO.GetComponentInChildren<TextMesh>();
        ttRotator = tooltipGO.GetComponent<TooltipRotator>();
        ttRotator.UpdateOffset();
        string tooltipStr = string.Empty;
        // Text priority is the explicit tooltipText, then the Item's inventory name with its item
        // name as fallback, then the parent Actor's name; the key hint is appended in every case.
        if (tooltipText != string.Empty)
            tooltipStr = tooltipText;
        else if (GetComponent<Item>() != null)
            tooltipStr = GetComponent<Item>().itemInvName != string.Empty ? GetComponent<Item>().itemInvName : GetComponent<Item>().itemName;
        else if (GetComponentInParent<Actor>() != null)
            tooltipStr = GetComponentInParent<Actor>().actorName;
        tooltipStr += "\n [E]";
        tooltipTextMesh.text = tooltipStr;
        interactable = true;
        // Starts out interactable but hidden; only highlighting reveals the tooltip.
        tooltipGO.SetActive(false);
    }

    public virtual void SetInteractable(bool i)
    {
        interactable = i;
        if(!interactable)
        {
            // Only disabling hides the tooltip; re-enabling leaves it hidden until the next
            // highlight.
            tooltipGO.SetActive(interactable);
        }
    }

    private void Update()
    {
        UpdateGlow();
    }

    protected void UpdateGlow()
    {
        if(interactable)
        {
            if (tooltipGO.activeSelf && Time.time > tooltipUpdate)
                tooltipGO.SetActive(false);
        }
    }

    public virtual void DeactivateHighlight()
    {
        if (!interactable) { return; }
        tooltipGO.SetActive(false);
    }

    public virtual void DoHighlight(GameObject user)
    {
        if (!interactable) { return; }
        tooltipGO.SetActive(true);
        // UpdateGlow reads this expiry, and each repeated call pushes it forward.
        tooltipUpdate = Time.time + 0.25f;
        ttRotator.DoUpdate();
    }

    protected virtual int GetActionType(GameObject user)
    {
        return -1;
    }

    public virtual bool StartAction(GameObject user)
    {
        return interactable;
    }

    public virtual void FinishAction(GameObject user)
    {
    }

    public virtual string GetActionDesc()
    {
        return actionDesc;
    }

    public virtual float GetActionTime()
    {
        return actionTime;
    }
}
