using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A clickable key. A pointer click or Return (while it is the focused key) invokes click unless the
/// key is disabled or hidden, or a CanvasGroup on it or above it is not interactable (as for a
/// Selectable). Disabled keys are dimmed through their CanvasGroup.
/// </summary>
public class UIKey : MonoBehaviour, IPointerClickHandler
{
    public static UIKey focused;

    public UnityEvent click = new UnityEvent();
    public bool disabled;

    public void SetDisabled(bool state)
    {
        disabled = state;
        Selectable s = GetComponent<Selectable>();
        if (s != null)
            s.interactable = !state;
        CanvasGroup g = GetComponent<CanvasGroup>();
        if (g == null)
            g = gameObject.AddComponent<CanvasGroup>();
        g.alpha = state ? 0.4f : 1f;
        g.interactable = !state;
    }

    public void FocusOnThis()
    {
        focused = this;
    }

    public void Click()
    {
        if (!disabled && enabled && gameObject.activeInHierarchy && GroupsAllowInteraction())
            click.Invoke();
    }

    bool GroupsAllowInteraction()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.enabled && !g.interactable)
                return false;
        }
        return true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Click();
    }
}
