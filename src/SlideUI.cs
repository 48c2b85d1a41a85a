using UnityEngine;

/// <summary>
/// Slides its RectTransform from slidePositionOut to slidePositionIn each time it is enabled.
/// </summary>
public class SlideUI : MonoBehaviour
{
    public Vector2 slidePositionIn = Vector2.zero;
    public Vector2 slidePositionOut = new Vector2(0f, -200f);
    public float slideTime = 0.5f;

    void OnEnable()
    {
        RectTransform rect = GetComponent<RectTransform>();
        if (rect == null)
            return;
        Go.killAllTweensWithTarget(rect);
        rect.anchoredPosition = slidePositionOut;
        Go.to(rect, slideTime, new GoTweenConfig().anchoredPosition(slidePositionIn).setEaseType(GoEaseType.QuadOut));
    }
}
