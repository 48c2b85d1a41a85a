// Stand-in for Unity's UI components (UnityEngine.UI): graphics that keep their colour, text
// and images, and buttons whose clicks reach their onClick listeners. Nothing is drawn.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Graphic : UIBehaviour
{
    Color c = Color.white;
    public virtual Color color { get => c; set => c = value; }
    public virtual Material material { get; set; }
}
public class MaskableGraphic : Graphic { }
public enum HorizontalWrapMode { Wrap, Overflow }
public class Text : MaskableGraphic
{
    public string text = "";
    public int fontSize = 14;
    public Font font;
    public HorizontalWrapMode horizontalOverflow;
}
public class Image : MaskableGraphic
{
    float fill = 1f;
    public Sprite sprite;
    public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
}
public class RawImage : MaskableGraphic { public Texture texture; }

public class Selectable : UIBehaviour
{
    public bool interactable = true;
    // Interactable and no CanvasGroup on it or above it turns interaction off.
    public virtual bool IsInteractable()
    {
        if (!interactable) return false;
        for (Transform t = transform; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.enabled && !g.interactable) return false;
        }
        return true;
    }
}
public class Button : Selectable, IPointerClickHandler
{
    [Serializable] public class ButtonClickedEvent : UnityEvent { }
    public ButtonClickedEvent onClick = new();
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
    }
}
