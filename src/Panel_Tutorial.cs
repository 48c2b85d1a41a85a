using UnityEngine;

/// <summary>
/// On hole 2, once a piece is used up, points at its last tile until the next piece is placed.
/// </summary>
public class Panel_Tutorial : MonoBehaviour
{
    public static Panel_Tutorial inst;
    public GameObject root;
    /// <summary>Keeps the pointer over its target.</summary>
    public UIPosition pointer;

    void Awake()
    {
        inst = this;
    }

    public void ShowTutoral_Hole2_End(bool state, Transform target)
    {
        if (state == root.activeSelf && (!state || pointer.target == target))
            return;
        pointer.target = state ? target : null;
        root.SetActive(state);
        if (state)
            SM.inst.PlaySFX(SFXType.TUTORIAL_RECURRING, true);
    }
}
