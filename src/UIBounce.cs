using UnityEngine;

/// <summary>
/// Draws the eye: while active it bounces its scale and, when shareBounceRenderer is set, pulses
/// that renderer's colour between colorOff and colorOn. Plays its sound on enable if playSound.
/// </summary>
public class UIBounce : MonoBehaviour
{
    public bool playSound;
    public SFXType sound = SFXType.TUTORIAL_RECURRING;
    public Renderer shareBounceRenderer;
    public Color colorOn = Color.white;
    public Color colorOff = new Color(1f, 1f, 1f, 0f);
    public float speed = 1.5f;
    public float amount = 0.15f;

    Vector3 baseScale;
    bool hasBase;

    void OnEnable()
    {
        if (!hasBase)
        {
            baseScale = transform.localScale;
            hasBase = true;
        }
        if (playSound && SM.inst != null)
            SM.inst.PlaySFX(sound);
    }

    void Update()
    {
        float f = Mathf.PingPong(Time.unscaledTime * speed * 2f, 1f);
        transform.localScale = baseScale * (1f + amount * f * f);
        if (shareBounceRenderer != null)
            shareBounceRenderer.material.color = Color.Lerp(colorOff, colorOn, f);
    }

    void OnDisable()
    {
        if (hasBase)
            transform.localScale = baseScale;
    }
}
