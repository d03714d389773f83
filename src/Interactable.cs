using UnityEngine;

/// <summary>
/// An object that is highlighted while the pointer is over it and reacts to clicks
/// </summary>
public class Interactable : MonoBehaviour
{
    protected Outline outlineScript;

    /* INIT INTERACTABLE FUNCTIONS */

    protected virtual void Awake()
    {
        outlineScript = GetComponent<Outline>();
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    void OnMouseEnter()
    {
        OnMouseHover();
    }

    void OnMouseExit()
    {
        OnMouseUnHover();
    }

    void OnMouseOver()
    {
        if (Input.GetMouseButtonDown(0)) { OnLeftClick(); }
        if (Input.GetMouseButtonDown(1)) { OnRightClick(); }
    }

    /* INTERACTION FUNCTIONS */

    public virtual void OnMouseHover()
    {
        HighlightObject();
    }

    public virtual void OnMouseUnHover()
    {
        UnHighlightObject();
    }

    public virtual void OnLeftClick()
    {
    }

    public virtual void OnRightClick()
    {
    }

    protected virtual void HighlightObject()
    {
        outlineScript.enabled = true;
    }

    protected virtual void UnHighlightObject()
    {
        outlineScript.enabled = false;
    }
}
