using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The game's input module: Return clicks the focused key, Escape cancels the focused container and
/// mouse presses reach the UI object under the pointer. Nothing passes while blockInput is set.
/// </summary>
public class SprocketInputModule : BaseInputModule
{
    public static SprocketInputModule inst;
    public bool blockInput;

    readonly List<RaycastResult> hits = new List<RaycastResult>();
    PointerEventData pointer;
    GameObject pressed;

    void Awake()
    {
        inst = this;
    }

    public override void Process()
    {
        if (blockInput)
        {
            pressed = null;
            return;
        }

        if (Input.GetKeyDown(KeyCode.Return) && UIKey.focused != null)
            UIKey.focused.Click();

        if (Input.GetKeyDown(KeyCode.Escape) && UIContainer.focused != null)
            UIContainer.focused.CancelInput();

        if (Input.GetMouseButtonDown(0))
        {
            GameObject hit = RaycastPointer();
            pressed = hit;
            if (hit != null)
                ExecuteEvents.ExecuteHierarchy(hit, pointer, ExecuteEvents.pointerDownHandler);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            GameObject hit = RaycastPointer();
            GameObject down = pressed;
            pressed = null;
            if (down == null)
                return;
            ExecuteEvents.ExecuteHierarchy(down, pointer, ExecuteEvents.pointerUpHandler);
            // A click needs the release over the object that was pressed.
            if (hit == down)
                ExecuteEvents.ExecuteHierarchy(down, pointer, ExecuteEvents.pointerClickHandler);
        }
    }

    /// <summary>The UI object under the pointer, or null.</summary>
    public GameObject RaycastPointer()
    {
        pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;
        hits.Clear();
        EventSystem.current.RaycastAll(pointer, hits);
        return hits.Count > 0 ? hits[0].gameObject : null;
    }
}
