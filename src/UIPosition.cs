using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a UI rect over a world-space target each frame and pulses any flasher images.
/// </summary>
public class UIPosition : MonoBehaviour
{
    /// <summary>
    /// World space target
    /// </summary>
    public Transform target;
    public UnityEngine.Camera _camera;
    public RectTransform _rect;
    public RectTransform _text;
    public Vector2 _offsetWorld = Vector2.zero;
    private Vector3 p;
    public Vector3 pos;

    [Header("Flahsers")]
    public Image[] flashers;

    private void Update()
    {
        if (target == null)
            return;
        // pos is refreshed (with the x offset) only while the target sits below 0.6 world height;
        // above that the previous x is kept.
        if (target.position.y < 0.6f)
        {
            pos = target.position;
            pos.y = 0.0f;
            pos.x = pos.x + _offsetWorld.x;
        }

        pos.y = _offsetWorld.y;

        // Get 2D screen space of world position target
        p = _camera.WorldToScreenPoint(pos);
        p.z = 0.0f;
        // Set image to that position
        _rect.position = p;

        if (_text != null)
            _text.anchoredPosition = new Vector2(-_rect.anchoredPosition.x, 0.0f);

        if (flashers.Length > 0)
        {
            for (int i = 0; i < flashers.Length; i++)
            {
                if (flashers[i] != null)
                {
                    // Alpha cycles from 0.3 to 1.3 once a second; values above 1 draw as fully
                    // opaque.
                    flashers[i].color = new Color(1f, 1f, 1f, Mathf.PingPong(Time.time * 2f, 1f) + 0.3f);
                }
            }
        }
    }
}
