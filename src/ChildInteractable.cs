/*
 * Forwards hover and click events to a parent Interactable, so this object reacts as part of the
 * parent. Highlighting toggles only this object's own outline.
 */
using UnityEngine;
using Mirror;

public class ChildInteractable : Interactable
{
    public Interactable parent;

    /* INIT INTERACTABLE FUNCTIONS */

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    /* INTERACTION FUNCTIONS (OVERRIDE) */

    public override void OnMouseHover()
    {
        // With no parent set, the hover logs an error and is otherwise ignored.
        if (parent == null)
        {
            Debug.LogError("(ChildInteractable) Error highlighting object. Parent object is null!");
            return;
        }
        parent.OnMouseHover();
    }

    public override void OnMouseUnHover()
    {
        if (parent == null)
        {
            Debug.LogError("(ChildInteractable) Error highlighting object. Parent object is null!");
            return;
        }
        parent.OnMouseUnHover();
    }

    public override void OnLeftClick()
    {
        parent.OnLeftClick();
    }

    public override void OnRightClick()
    {
        parent.OnRightClick();
    }

    protected override void HighlightObject()
    {
        this.outlineScript.enabled = true;
    }

    protected override void UnHighlightObject()
    {
        this.outlineScript.enabled = false;
    }
}
