using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places a score label at a world point and shrinks it as the orthographic camera zooms out.
/// </summary>
public class UITextPosition : MonoBehaviour
{
    /// <summary>
    /// World space target
    /// </summary>
    public Vector3 worldTarget;
    public UnityEngine.Camera _camera;
    /// <summary>
    /// Given From Editor.
    /// </summary>
    public Transform _transform;
    /// <summary>
    /// RectTransform attached to this gameObject.
    /// </summary>
    public RectTransform _rect;
    public RectTransform _rectCanvas;
    public Canvas _canvas;
    public Text uiText;

    public Vector3 pos;

    public void ShowScore(Vector3 target, string score, int fontSize, float alpha = 0.5f, bool flash = false)
    {
        worldTarget = target;
        // The screen point is used as anchoredPosition, which matches only if the rect's anchors
        // sit at the canvas's bottom-left and the canvas is unscaled.
        _rect.anchoredPosition = RectTransformUtility.WorldToScreenPoint(_camera, worldTarget);
        uiText.text = score;
        uiText.fontSize = fontSize;
        if (flash)
        {
            uiText.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            // Without flash the label starts invisible and fades up to alpha over one second; with
            // flash it starts opaque and fades down.
            uiText.color = new Color(1f, 1f, 1f, 0f);
        }
        this.gameObject.SetActive(true);
        uiText.colorTo(1f, new Color(1f, 1f, 1f, alpha));
    }

    private void Update()
    {
        _rect.anchoredPosition = RectTransformUtility.WorldToScreenPoint(_camera, worldTarget);

        // Scale target follows the zoom, e.g. size 12 gives 1 - 4 * 0.083 = 0.67, clamped to 0.7.
        // At size 8 or below it is 1.
        float scaleVal = Mathf.Clamp(1f - ((_camera.orthographicSize - 8f) * (5f / 60f)), 0.7f, 1f);
        // Lerping by deltaTime eases the scale over roughly a second rather than snapping.
        _rect.localScale = Vector3.Lerp(_rect.localScale, new Vector3(scaleVal, scaleVal, scaleVal), Time.deltaTime);
    }

    /// <summary>
    /// Editor menu action that copies _transform's position into worldTarget.
    /// </summary>
    [ContextMenu("SetWorldtarget")]
    public void SetWorldTarget()
    {
        worldTarget = this._transform.position;
    }
}
