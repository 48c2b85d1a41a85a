/*
 * Shows frame time and FPS from Time.unscaledDeltaTime, refreshed every updateFrequency seconds.
 * It re-activates its own root each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class Panel_FrameCounter : MonoBehaviour
{
    public GameObject _root;
    public Text frameText;
    public Text perSecond;
    public float updateFrequency = 0.25f;
    private float nextUpdate = 0f;

    private void Update()
    {
        if (!_root.activeSelf)
        {
            _root.SetActive(true);
        }

        if(Time.unscaledTime > nextUpdate && _root.activeInHierarchy)
        {
            // Example: a delta of 0.016 s gives "16ms" and 1/0.016 = 62.5, shown as "62FPS"; both
            // values are truncated by the int cast.
            frameText.text = string.Format("{0}ms", (int)(Time.unscaledDeltaTime * 1000));
            perSecond.text = string.Format("{0}FPS", (int)(1f / Time.unscaledDeltaTime));
            nextUpdate = updateFrequency + Time.unscaledTime;
        }
    }
}
