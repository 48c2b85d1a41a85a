using System.Collections;
using UnityEngine;

/// <summary>
/// A container whose root fades in through its CanvasGroup when shown and fades out, then
/// deactivates, when hidden. While blockFade is set a hide leaves it shown.
/// </summary>
public class UIContainer_Fade : UIContainer
{
    public GameObject root;
    public bool blockFade;
    public float fadeTime = 0.3f;

    int fadeCount;

    CanvasGroup RootGroup()
    {
        CanvasGroup g = root.GetComponent<CanvasGroup>();
        return g != null ? g : root.AddComponent<CanvasGroup>();
    }

    public override void OnSelectStateChanged(bool state)
    {
        if (!state && blockFade)
            return;
        CanvasGroup g = RootGroup();
        Go.killAllTweensWithTarget(g);
        fadeCount++;
        g.interactable = g.blocksRaycasts = state;
        if (state)
        {
            if (!root.activeSelf)
            {
                g.alpha = 0f;
                root.SetActive(true);
            }
            g.alphaTo(fadeTime, 1f);
        }
        else if (root.activeSelf)
        {
            g.alphaTo(fadeTime, 0f);
            if (gameObject.activeInHierarchy)
                StartCoroutine(DeactivateAfterFade(fadeCount));
            else
                root.SetActive(false);
        }
    }

    IEnumerator DeactivateAfterFade(int count)
    {
        yield return new WaitForSeconds(fadeTime);
        // A show after this hide began keeps the root.
        if (count == fadeCount)
            root.SetActive(false);
    }
}
